/*
 * Operating room with a required description and the reservations booked against it.
 */
namespace GestioHospitalaria.Models
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    
    public class Quirofan
    {
        public Quirofan()
        {
            // An empty set here means a new room has no bookings yet.
            this.Reserva = new HashSet<Reserva>();
        }
    
        [Display(Name = "ID")]
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        public int ID_Quirofan { get; set; }
        [Display(Name = "Descripció")]
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        public string Descripcio { get; set; }
    
        public virtual ICollection<Reserva> Reserva { get; set; }
    }
}

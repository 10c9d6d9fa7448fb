/*
 * Order-type lookup with a required description and the orders grouped under that type.
 */
namespace GestioHospitalaria.Models
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    
    public class TipusOrdre
    {
        public TipusOrdre()
        {
            // Begins empty so orders can be added to a new type without a null check.
            this.Ordre = new HashSet<Ordre>();
        }
    
        [Display(Name = "ID")]
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        public int ID_TipusOrdre { get; set; }
        [Display(Name = "Descripció")]
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        public string Descripcio { get; set; }
    
        public virtual ICollection<Ordre> Ordre { get; set; }
    }
}

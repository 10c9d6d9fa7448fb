/*
 * Operating-room booking that links a room, a booking state, a user and an order by their int ids,
 * and holds a start and an end date-time.
 */
namespace GestioHospitalaria.Models
{
    using System;
    using System.ComponentModel.DataAnnotations;
    
    public class Reserva
    {
        [Display(Name = "ID")]
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        public int ID_Reserva { get; set; }
        /// <summary>
        /// Each ID_ field pairs with the virtual property below for the same entity, for example
        /// ID_Quirofan with Quirofan. The int carries the key and the property carries the linked
        /// object.
        /// </summary>
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        [Display(Name = "Quiròfan")]
        public int ID_Quirofan { get; set; }
        [Display(Name = "Estat de la reserva")]
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        public int ID_EstatReserva { get; set; }
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        [Display(Name = "Usuari")]
        public int ID_Usuari { get; set; }
        [Display(Name = "Ordre")]
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        public int ID_Ordre { get; set; }
        /// <summary>
        /// DateTime is a value type, so both times always hold a value; an unset one stays at
        /// DateTime.MinValue.
        /// </summary>
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        [Display(Name = "Data i hora d'inici")]
        public System.DateTime DataHoraInici { get; set; }
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        [Display(Name = "Data i hora fi")]
        public System.DateTime DataHoraFi { get; set; }
    
        public virtual EstatReserva EstatReserva { get; set; }
        public virtual Quirofan Quirofan { get; set; }
        public virtual Usuari Usuari { get; set; }
        public virtual Ordre Ordre { get; set; }
    }
}

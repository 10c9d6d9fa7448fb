/*
 * Booking state: a description and the reservations in that state. ListCTRLS.EstatReservaList
 * filters these by Descripcio, ignoring case through ToUpper.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace GestioHospitalaria.Models
{
    public class EstatReserva
    {
        private int id_estatreserva;
        private string descripcio;
        private ICollection<Reserva> reserva;

        /// <summary>
        /// Reserva starts as an empty HashSet, so the collection is not null on a new state.
        /// </summary>
        public EstatReserva()
        {
            this.Reserva = new HashSet<Reserva>();
        }

        [Display(Name = "ID")]
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        public int ID_EstatReserva
        {
            get { return id_estatreserva; }
            set { id_estatreserva = value; }
        }

        [Display(Name = "Descripció")]
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        public string Descripcio
        {
            get { return descripcio; }
            set { descripcio = value; }
        }

        public virtual ICollection<Reserva> Reserva
        {
            get { return reserva; }
            set { reserva = value; }
        }
    }
}

/*
 * Employee-type lookup with a required description and the users assigned to that type.
 */
namespace GestioHospitalaria.Models
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    
    public class TipusEmpleat
    {
        public TipusEmpleat()
        {
            this.Usuari = new HashSet<Usuari>();
        }
    
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        [Display(Name = "ID")]
        public int ID_TipusEmpleat { get; set; }
        [Display(Name = "Descripció")]
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        public string Descripcio { get; set; }
    
        /// <summary>
        /// Usuari.ID_TipusEmpleat points at ID_TipusEmpleat here, and this set gathers those users
        /// from the other side.
        /// </summary>
        public virtual ICollection<Usuari> Usuari { get; set; }
    }
}

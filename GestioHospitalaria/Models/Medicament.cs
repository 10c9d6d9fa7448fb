/*
 * Holds one Medicament row with an ID and a required description, plus the AdministrarFarmac and
 * Tractament rows that reference it. Both collections start as empty HashSets in the constructor,
 * so they are never null on a new instance.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace GestioHospitalaria.Models
{
    public class Medicament
    {
        private int id_medicament;
        private string descripcio;
        private ICollection<AdministrarFarmac> administrarfarmac;
        private ICollection<Tractament> tractament;

        public Medicament()
        {
            this.AdministrarFarmac = new HashSet<AdministrarFarmac>();
            this.Tractament = new HashSet<Tractament>();
        }

        /// <summary>
        /// ID_Medicament is an int, so an unset value reads as 0 and Required is always met on an
        /// existing object.
        /// </summary>
        [Display(Name = "ID")]
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        public int ID_Medicament
        {
            get { return id_medicament; }
            set { id_medicament = value; }
        }

        [Required(ErrorMessage = "El camp {0} és obligatori")]
        [Display(Name = "Descripció")]
        public string Descripcio
        {
            get { return descripcio; }
            set { descripcio = value; }
        }

        public virtual ICollection<AdministrarFarmac> AdministrarFarmac
        {
            get { return administrarfarmac; }
            set { administrarfarmac = value; }
        }
        public virtual ICollection<Tractament> Tractament
        {
            get { return tractament; }
            set { tractament = value; }
        }
    }
}

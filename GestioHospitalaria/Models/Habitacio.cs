/*
 * Holds one Habitacio row with an ID and a required description, plus the AdministrarFarmac and
 * Ingres rows that reference it. The constructor fills both collections with empty HashSets, so
 * they are never null before EF loads or replaces them.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace GestioHospitalaria.Models
{
    public class Habitacio
    {
        private int id_habitacio;
        private string descripcio;
        private ICollection<AdministrarFarmac> administrarFarmac;
        private ICollection<Ingres> ingres;

        public Habitacio()
        {
            this.AdministrarFarmac = new HashSet<AdministrarFarmac>();
            this.Ingres = new HashSet<Ingres>();
        }

        [Required(ErrorMessage = "El camp {0} és obligatori")]
        [Display(Name = "ID")]
        public int ID_Habitacio
        {
            get { return id_habitacio; }
            set { id_habitacio = value; }
        }

        [Display(Name = "Descripció")]
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        public string Descripcio
        {
            get { return descripcio; }
            set { descripcio = value; }
        }

        /// <summary>
        /// Being virtual lets EF's proxy types override these collections, so related rows can be
        /// loaded on first access.
        /// </summary>
        public virtual ICollection<AdministrarFarmac> AdministrarFarmac
        {
            get { return administrarFarmac; }
            set { administrarFarmac = value; }
        }
        public virtual ICollection<Ingres> Ingres
        {
            get { return ingres; }
            set { ingres = value; }
        }
    }
}

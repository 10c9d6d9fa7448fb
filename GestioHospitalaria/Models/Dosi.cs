/*
 * Dose of a medicine, a number with its unit, together with the administrations and treatments
 * that use it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace GestioHospitalaria.Models
{
    public class Dosi
    {
        private int id_dosi;
        private int valor;
        private string unitat;
        private ICollection<AdministrarFarmac> administrarfarmac;
        private ICollection<Tractament> tractament;

        /// <summary>
        /// Both collections start as empty HashSets, so a new Dosi can be enumerated or added to
        /// before Entity Framework loads anything.
        /// </summary>
        public Dosi()
        {
            this.AdministrarFarmac = new HashSet<AdministrarFarmac>();
            this.Tractament = new HashSet<Tractament>();
        }

        [Display(Name = "ID")]
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        public int ID_Dosi
        {
            get { return id_dosi; }
            set { id_dosi = value; }
        }

        /// <summary>
        /// Required on an int only fails when the field is missing from the posted form; a zero
        /// value passes.
        /// </summary>
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        public int Valor
        {
            get { return valor; }
            set { valor = value; }
        }

        [Required(ErrorMessage = "El camp {0} és obligatori")]
        public string Unitat
        {
            get { return unitat; }
            set { unitat = value; }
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

/*
 * Holds one Ingres row that links an Ordre, a Habitacio and a Usuari by their integer IDs, with a
 * start date and an optional end date. Each ID sits beside a virtual navigation property for the
 * same row, so code can work with either the key or the loaded object.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace GestioHospitalaria.Models
{
    public class Ingres
    {
        private int id_ingres;
        private int id_ordre;
        private int id_habitacio;
        private int id_usuari;
        private DateTime datainici;
        /// <summary>
        /// DateTime? lets the end date stay null, and the property carries no Required attribute,
        /// so a row can be saved with no end date.
        /// </summary>
        private DateTime? datafi;
        private Habitacio habitacio;
        private Usuari usuari;
        private Ordre ordre;

        [Display(Name = "ID")]
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        public int ID_Ingres
        {
            get { return id_ingres; }
            set { id_ingres = value; }
        }

        [Required(ErrorMessage = "El camp {0} és obligatori")]
        [Display(Name = "Ordre")]
        public int ID_Ordre
        {
            get { return id_ordre; }
            set { id_ordre = value; }
        }
        [Display(Name = "Habitació")]
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        public int ID_Habitacio
        {
            get { return id_habitacio; }
            set { id_habitacio = value; }
        }
        [Display(Name = "Usuari")]
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        public int ID_Usuari
        {
            get { return id_usuari; }
            set { id_usuari = value; }
        }

        /// <summary>
        /// A non-nullable DateTime that is never set holds DateTime.MinValue rather than null, so
        /// Required does not catch a missing date once the object exists.
        /// </summary>
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        [Display(Name = "Data d'inici")]
        public DateTime DataInici
        {
            get { return datainici; }
            set { datainici = value; }
        }
        [Display(Name = "Data fi")]
        public DateTime? DataFi
        {
            get { return datafi; }
            set { datafi = value; }
        }

        public virtual Habitacio Habitacio
        {
            get { return habitacio; }
            set { habitacio = value; }
        }
        public virtual Usuari Usuari
        {
            get { return usuari; }
            set { usuari = value; }
        }
        public virtual Ordre Ordre
        {
            get { return ordre; }
            set { ordre = value; }
        }
    }
}

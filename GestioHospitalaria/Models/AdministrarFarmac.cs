/*
 * Record of one drug administration: which room, medicine, dose and user, and when. It carries
 * navigation properties to each related entity. The tests build it and pass it to
 * AdministrarFarmacController, whose tractamentOK checks DataHora against the patient's treatment
 * schedule.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace GestioHospitalaria.Models
{
    public class AdministrarFarmac
    {
        private int id_administrarfarmac;
        private int id_habitacio;
        private int id_medicament;
        private int id_dosi;
        private int id_usuari;
        private DateTime datahora;
        private Dosi dosi;
        private Habitacio habitacio;
        private Medicament medicament;
        private Usuari usuari;

        /// <summary>
        /// An int is never null, so these Required attributes can only fail when model binding
        /// finds the field missing, and then they supply the Catalan message.
        /// </summary>
        [Display(Name = "ID")]
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        public int ID_AdministrarFarmac
        {
            get { return id_administrarfarmac; }
            set { id_administrarfarmac = value; }
        }

        [Display(Name = "Habitació")]
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        public int ID_Habitacio
        {
            get { return id_habitacio; }
            set { id_habitacio = value; }
        }

        [Display(Name = "Medicament")]
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        public int ID_Medicament
        {
            get { return id_medicament; }
            set { id_medicament = value; }
        }

        [Display(Name = "Dosi")]
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        public int ID_Dosi
        {
            get { return id_dosi; }
            set { id_dosi = value; }
        }

        [Display(Name = "Usuari")]
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        public int ID_Usuari
        {
            get { return id_usuari; }
            set { id_usuari = value; }
        }

        /// <summary>
        /// Compared with the treatment's times; in the tests, five minutes off passes and thirty
        /// does not.
        /// </summary>
        [Display(Name = "Data i hora")]
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        public DateTime DataHora
        {
            get { return datahora; }
            set { datahora = value; }
        }

        /// <summary>
        /// Virtual, so Entity Framework can override these navigation properties in proxies for
        /// lazy loading.
        /// </summary>
        public virtual Dosi Dosi
        {
            get { return dosi; }
            set { dosi = value; }
        }

        public virtual Habitacio Habitacio
        {
            get { return habitacio; }
            set { habitacio = value; }
        }

        public virtual Medicament Medicament
        {
            get { return medicament; }
            set { medicament = value; }
        }

        public virtual Usuari Usuari
        {
            get { return usuari; }
            set { usuari = value; }
        }
    }
}

/*
 * Holds one Frequencia row: an ID, a required description and five integer counts (Dies, Hores,
 * Mesos, Minuts, Setmanes). Each count is limited by a Range attribute that MVC validation checks
 * on the bound object. Tractament collects the rows that use this Frequencia.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace GestioHospitalaria.Models
{
    public class Frequencia
    {
        private int id_frequencia;
        private string descripcio;
        private int dies; 
        private int hores;
        private int mesos;
        private int minuts;
        private int setmanes;
        private ICollection<Tractament> tractament;

        /// <summary>
        /// Starting with an empty HashSet means Tractament is never null on a new instance, so code
        /// can add to it before EF has loaded anything.
        /// </summary>
        public Frequencia()
        {
            this.Tractament = new HashSet<Tractament>();
        }

        [Display(Name="ID")]
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        public int ID_Frequencia
        {
            get { return id_frequencia; }
            set { id_frequencia = value; }
        }

        [Required(ErrorMessage = "El camp {0} és obligatori")]
        [Display(Name = "Descripció")]
        public string Descripcio
        {
            get { return descripcio; }
            set { descripcio = value; }
        }
        
        /// <summary>
        /// Range bounds are inclusive, so Dies = 31 passes and 32 fails. The {0} in the message is
        /// replaced by the property's display name, which is "Dies" here because no Display
        /// attribute is set.
        /// </summary>
        [Range(0, 31, ErrorMessage = "El valor de {0} ha d'estat compres entre 0 i 31")]
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        public int Dies
        {
            get { return dies; }
            set { dies = value; }
        }
        
        [Range(0, 23, ErrorMessage = "El valor de {0} ha d'estat compres entre 0 i 23")]
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        public int Hores 
        {
            get { return hores; }
            set { hores = value; }
        }
        
        [Range(0, 12, ErrorMessage = "El valor de {0} ha d'estat compres entre 0 i 12")]
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        public int Mesos { 
            get { return mesos; }
            set { mesos = value; }
        }
        
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        [Range(0, 59, ErrorMessage = "El valor de {0} ha d'estat compres entre 0 i 59")]
        public int Minuts
        {
            get { return minuts; }
            set { minuts = value; }
        }

        /// <summary>
        /// Setmanes = 52 passes and 53 fails. Each field is checked on its own, so no combination
        /// of the fields is limited as a whole.
        /// </summary>
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        [Range(0,52,ErrorMessage="El valor de {0} ha d'estat compres entre 0 i 52")]
        public int Setmanes
        {
            get { return setmanes; }
            set { setmanes = value; }
        }

        public virtual ICollection<Tractament> Tractament
        {
            get { return tractament; }
            set { tractament = value; }
        }
    }
}

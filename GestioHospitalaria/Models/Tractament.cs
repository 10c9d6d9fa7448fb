namespace GestioHospitalaria.Models
{
    using System;
    using System.ComponentModel.DataAnnotations;
    
    /// <summary>
    /// Medication treatment for one patient. It ties a patient, the user in charge, a medicament, a
    /// frequency and a dose by int ids over a start-to-end date range.
    /// </summary>
    public class Tractament
    {
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        [Display(Name = "ID")]
        public int ID_Tractament { get; set; }
        /// <summary>
        /// Matches Pacient.ID_Pacient. Pacient.Tractament collects these same treatments from the
        /// patient's side.
        /// </summary>
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        [Display(Name = "Pacient")]
        public int ID_Pacient { get; set; }
        [Display(Name = "Usuari")]
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        public int ID_Usuari { get; set; }
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        [Display(Name = "Medicament")]
        public int ID_Medicament { get; set; }
        /// <summary>
        /// Like the other DateTime fields, DataInici and DataFi are non-nullable. An unset one
        /// reads as DateTime.MinValue rather than null.
        /// </summary>
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        [Display(Name = "Data d'inici")]
        public System.DateTime DataInici { get; set; }
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        [Display(Name = "Data fi")]
        public System.DateTime DataFi { get; set; }
        [Display(Name = "Freqüència")]
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        public int ID_Frequencia { get; set; }
        [Display(Name = "Dosi")]
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        public int ID_Dosi { get; set; }
    
        /// <summary>
        /// Each navigation property here pairs with the ID_ field of the same entity name above,
        /// for example Dosi with ID_Dosi.
        /// </summary>
        public virtual Dosi Dosi { get; set; }
        public virtual Frequencia Frequencia { get; set; }
        public virtual Medicament Medicament { get; set; }
        public virtual Pacient Pacient { get; set; }
        public virtual Usuari Usuari { get; set; }
    }
}

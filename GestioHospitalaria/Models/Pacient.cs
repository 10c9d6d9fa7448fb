/*
 * Patient record with a required name and health-card number, optional surnames and address
 * fields, and the treatments and orders linked to the patient.
 */
namespace GestioHospitalaria.Models
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    
    public class Pacient
    {
        /// <summary>
        /// Starts both collections empty, so code can add related items at once without a null
        /// check.
        /// </summary>
        public Pacient()
        {
            this.Tractament = new HashSet<Tractament>();
            this.Ordre = new HashSet<Ordre>();
        }
    

        /// <summary>
        /// The {0} in each ErrorMessage is filled with the field's display name. That is "ID" here,
        /// or the bare property name where no Display is given, as for Nom.
        /// </summary>
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        [Display(Name = "ID")]
        public int ID_Pacient { get; set; }
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        public string Nom { get; set; }
        public string Cognom1 { get; set; }
        public string Cognom2 { get; set; }
        [Display(Name = "Direcció")]
        public string Direccio { get; set; }
        public string Ciutat { get; set; }
        [Display(Name = "Codi Postal")]
        public string CodiPostal { get; set; }
        public string Nif { get; set; }
        [Display(Name = "Número de Targeta Sanitària")]
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        public string Targeta { get; set; }
    
        public virtual ICollection<Tractament> Tractament { get; set; }
        public virtual ICollection<Ordre> Ordre { get; set; }
    }
}

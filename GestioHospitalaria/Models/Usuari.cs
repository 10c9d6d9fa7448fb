/*
 * Staff account with a required login name, password and employee type, optional name and address
 * fields, and collections of the records the user is linked to. These include reservations,
 * treatments and orders.
 */
namespace GestioHospitalaria.Models
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    
    public class Usuari
    {
        /// <summary>
        /// All five collections start empty, so a new user can have related records added without
        /// null checks.
        /// </summary>
        public Usuari()
        {
            this.AdministrarFarmac = new HashSet<AdministrarFarmac>();
            this.Reserva = new HashSet<Reserva>();
            this.Tractament = new HashSet<Tractament>();
            this.Ingres = new HashSet<Ingres>();
            this.Ordre = new HashSet<Ordre>();
        }
    
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        [Display(Name = "ID")]
        public int ID_Usuari { get; set; }
        /// <summary>
        /// Key of the employee type. It pairs with the TipusEmpleat navigation property further
        /// down.
        /// </summary>
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        [Display(Name = "Tipus d'empleat")]
        public int ID_TipusEmpleat { get; set; }
        [Display(Name = "Nom d'usuari")]
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        public string NomUsuari { get; set; }
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        public string Contrasenya { get; set; }
        /// <summary>
        /// Unlike NomUsuari and Contrasenya, the personal and address fields carry no Required
        /// attribute and may be left empty.
        /// </summary>
        public string Nom { get; set; }
        public string Cognom1 { get; set; }
        public string Cognom2 { get; set; }
        [Display(Name = "Direcció")]
        public string Direccio { get; set; }
        public string Ciutat { get; set; }
        [Display(Name = "Codi Postal")]
        public string CodiPostal { get; set; }
        public string Nif { get; set; }
    
        /// <summary>
        /// Reserva.ID_Usuari and Tractament.ID_Usuari point back at ID_Usuari, and the sets here
        /// collect those rows.
        /// </summary>
        public virtual ICollection<AdministrarFarmac> AdministrarFarmac { get; set; }
        public virtual ICollection<Reserva> Reserva { get; set; }
        public virtual TipusEmpleat TipusEmpleat { get; set; }
        public virtual ICollection<Tractament> Tractament { get; set; }
        public virtual ICollection<Ingres> Ingres { get; set; }
        public virtual ICollection<Ordre> Ordre { get; set; }
    }
}

/*
 * Holds one Ordre row: its TipusOrdre, start date and time, estimated duration, and the Usuari and
 * Pacient it belongs to. Each of these is referenced by an integer ID beside a virtual navigation
 * property. Ingres and Reserva collect the rows that point back at this Ordre and start as empty
 * HashSets.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace GestioHospitalaria.Models
{
    public class Ordre
    {
        private int id_ordre;
        private int id_tipusordre;
        private DateTime datahorainici;
        private int durada;
        private int id_usuari;
        private int id_pacient;
        private ICollection<Ingres> ingres;
        private Pacient pacient;
        private TipusOrdre tipusordre;
        private Usuari usuari;
        private ICollection<Reserva> reserva;

        /// <summary>
        /// Only the two collections are created here. The single-object navigation properties stay
        /// null until EF loads them or code assigns them.
        /// </summary>
        public Ordre()
        {
            this.Ingres = new HashSet<Ingres>();
            this.Reserva = new HashSet<Reserva>();
        }

        [Display(Name = "ID")]
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        public int ID_Ordre {
            get { return id_ordre; }
            set { id_ordre = value; }
        }
        [Display(Name = "Tipus d'ordre")]
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        public int ID_TipusOrdre { 
            get { return id_tipusordre; }
            set { id_tipusordre = value; }
        }
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        [Display(Name = "Data i hora d'inici")]
        public DateTime DataHoraInici
        {
            get { return datahorainici; }
            set { datahorainici = value; }
        }
        /// <summary>
        /// The Range is inclusive, so 0 and 1000 pass and 1001 fails. The message uses the display
        /// name, which gives "El valor de Durada estimada ..." for that failure.
        /// </summary>
        [Display(Name = "Durada estimada")]
        [Range(0,1000, ErrorMessage="El valor de {0} ha d'estat compres entre 0 i 1000")]
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        public int Durada
        {
            get { return durada; }
            set { durada = value; }
        }
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        [Display(Name = "Usuari")]
        public int ID_Usuari
        {
            get { return id_usuari; }
            set { id_usuari = value; }
        }
        /// <summary>
        /// These int keys default to 0 when not set, so Required never fails for them on an
        /// existing object, and ID_Pacient = 0 passes validation.
        /// </summary>
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        [Display(Name = "Pacient")]
        public int ID_Pacient
        {
            get { return id_pacient; }
            set { id_pacient = value; }
        }



        public virtual ICollection<Ingres> Ingres
        {
            get { return ingres; }
            set { ingres = value; }
        }
        public virtual Pacient Pacient
        {
            get { return pacient; }
            set { pacient = value; }
        }
        public virtual TipusOrdre TipusOrdre
        {
            get { return tipusordre; }
            set { tipusordre = value; }
        }
        public virtual Usuari Usuari
        {
            get { return usuari; }
            set { usuari = value; }
        }
        public virtual ICollection<Reserva> Reserva
        {
            get { return reserva; }
            set { reserva = value; }
        }
    }
}

/*
 * View model for the login form. IsValidEntity finds the user whose name and stored MD5 password
 * hash match the given credentials.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace GestioHospitalaria.Models
{
    public class AccountModel
    {
        private BD_GestioHospitalariaEntities db;
        private string username;
        private string password;
        private bool rememberme;

        [Required(ErrorMessage = "El camp {0} és obligatori")]
        [Display(Name = "Nom d'Usuari")]
        public string UserName
        {
            get { return username; }
            set { username = value; }
        }

        [Required(ErrorMessage = "El camp {0} és obligatori")]
        [Display(Name = "Contrasenya")]
        [DataType(DataType.Password)]
        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        [Display(Name = "Recorda'm")]
        public bool RememberMe
        {
            get { return rememberme; }
            set { rememberme = value; }
        }

        /// <summary>
        /// Hashes the password with Auxiliar.EncodeMD5 and compares it with Contrasenya. It opens a
        /// new context per call, kept in db and disposed before returning. It returns null when
        /// nothing matches and the first user when several do.
        /// </summary>
        public Usuari IsValidEntity(String _NomUsuari, String _pwd)
        {
            _pwd = Auxiliar.Auxiliar.EncodeMD5(_pwd);
            using (db = new BD_GestioHospitalariaEntities())
            {
                return (from u in db.Usuari where u.NomUsuari == _NomUsuari && u.Contrasenya == _pwd select u).FirstOrDefault();
            }
        }
    }
}

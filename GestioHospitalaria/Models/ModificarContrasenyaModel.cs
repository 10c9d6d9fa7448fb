/*
 * Changes a user's stored password after checking the old one, in two ways: IsValid uses raw
 * ADO.NET queries and IsValidEntity goes through the Entity Framework context. Both first require
 * the new password and its confirmation to be equal. They then match the user name and the
 * Auxiliar.EncodeMD5 value of the old password against the stored row, and return that Usuari or
 * null. When test is true they only check and write nothing. The methods take their inputs as
 * arguments rather than reading the properties.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web.Mvc;

namespace GestioHospitalaria.Models
{
    public class ModificarContrasenyaModel
    {
        private BD_GestioHospitalariaEntities db;

        private string username;
        private string olduserpwd;
        private string newuserpassword;
        private string confnewuserpassword;

        [Required(ErrorMessage = "El camp {0} és obligatori")]
        [Display(Name="Nom d'Usuari")]
        public string UserName
        {
            get { return username; }
            set { username = value; }
        }

        [Display(Name = "Antiga Contrasenya")]
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        [DataType(DataType.Password)]
        public string AntigaContraseny
        {
            get { return olduserpwd; }
            set { olduserpwd = value; }
        }

        [Display(Name = "Nova Contrasenya")]
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        [DataType(DataType.Password)]
        public string NovaContraseny {
            get { return newuserpassword; }
            set { newuserpassword = value; }
        }

        [Display(Name = "Confirmar nova Contrasenya")]
        [Required(ErrorMessage = "El camp {0} és obligatori")]
        [DataType(DataType.Password)]
        public  string ConfNovaContraseny
        {
            get { return confnewuserpassword; }
            set { confnewuserpassword = value; }
        }

        public Usuari IsValid(String _newPassword, String _confNewPassword, String _pwd, String _NomUsuari, Boolean test)
        {

            // This is plain string equality, so two nulls count as equal. A mismatch returns null
            // without touching the database.
            if (_newPassword == _confNewPassword)
            {
                string _sql;
                SqlConnection conn;
                SqlCommand cmd;
                SqlDataReader dr;

                Usuari resultat;

                _sql = "Select * From Usuari Where NomUsuari=@NomUsuari And Contrasenya=@Contrasenya";

                // This reads the connection string named BD_GestioHospitalaria, not the one the
                // context class uses.
                conn = new
                        SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["BD_GestioHospitalaria"].ConnectionString);
                conn.Open(); 
                cmd = new SqlCommand(_sql, conn);
                // A null name or encoded password is sent as an empty string, because ADO.NET
                // treats a null parameter value as not supplied and the query would fail.
                cmd.Parameters.AddWithValue("@NomUsuari", _NomUsuari ?? "");
                cmd.Parameters.AddWithValue("@Contrasenya", Auxiliar.Auxiliar.EncodeMD5(_pwd) ?? "");
                dr = cmd.ExecuteReader();


                if (dr.Read())  // Existeix l'usuari i compleix la contrasenya
                {
                    resultat = new Usuari();

                    // A DBNull column turns into an empty string here, and Convert.ToInt32 then
                    // throws a FormatException.
                    resultat.ID_Usuari = Convert.ToInt32((dr["ID_Usuari"]).ToString());
                    resultat.ID_TipusEmpleat = Convert.ToInt32((dr["ID_TipusEmpleat"]).ToString());
                    resultat.NomUsuari = (dr["NomUsuari"]).ToString();
                    // The returned object holds the encoded old password, not the new one, even
                    // when the update below runs.
                    resultat.Contrasenya = Auxiliar.Auxiliar.EncodeMD5(_pwd);
                    resultat.Nom = (dr["Nom"]).ToString();
                    resultat.Cognom1 = (dr["Cognom1"]).ToString();
                    resultat.Cognom2 = (dr["Cognom2"]).ToString();
                    resultat.Direccio = (dr["Direccio"]).ToString();
                    resultat.Ciutat = (dr["Ciutat"]).ToString();
                    resultat.CodiPostal = (dr["CodiPostal"]).ToString();
                    resultat.Nif = (dr["Nif"]).ToString();

                    // The reader is still open on this connection, so it is closed first to let
                    // the update run. A connection without multiple active result sets cannot take
                    // a second command while a reader is open.
                    conn.Close();

                    if (!test)  // Si no estem en mode test s'actualitza la contrasenya a la BD
                    {
                        // Matching on the encoded old password as well means the row changes only
                        // if it still has that password.
                        _sql = "Update Usuari Set Contrasenya=@NovaContrasenya Where NomUsuari=@NomUsuari and Contrasenya =@Contrasenya ";

                        conn.Open();
                        cmd=new SqlCommand(_sql, conn);
                        cmd.Parameters.AddWithValue("@NovaContrasenya", Auxiliar.Auxiliar.EncodeMD5(_confNewPassword) ?? "");
                        cmd.Parameters.AddWithValue("@NomUsuari", _NomUsuari ?? "");
                        cmd.Parameters.AddWithValue("@Contrasenya", Auxiliar.Auxiliar.EncodeMD5(_pwd) ?? "");
                        dr = cmd.ExecuteReader();
                        conn.Close();
                    }
                    return resultat;
                }
                conn.Close();
                return null;
            }
            return null;
        }


        public Usuari IsValidEntity(String _newPassword, String _confNewPassword, String _pwd, String _NomUsuari, Boolean test)
        {

            IQueryable<Usuari> existentReg;
            Usuari resultat;


            if (_newPassword == _confNewPassword )
            {
                // The password is encoded before the query because LINQ to Entities cannot
                // translate a call to EncodeMD5 into SQL.
                _pwd = Auxiliar.Auxiliar.EncodeMD5(_pwd);
                db = new BD_GestioHospitalariaEntities();

                existentReg = from u in db.Usuari where u.NomUsuari == _NomUsuari && u.Contrasenya == _pwd select u;
                if (existentReg.Count() > 0)
                {
            
                    resultat = existentReg.First();

                    if (!test)
                    {
                        resultat.Contrasenya = Auxiliar.Auxiliar.EncodeMD5(_confNewPassword);

                        // Setting Modified marks every column as changed, so SaveChanges writes
                        // the whole row and not just Contrasenya.
                        db.Entry(resultat).State = System.Data.Entity.EntityState.Modified;
                        db.SaveChanges();
                    }
                    db.Dispose();
                    return resultat;
                }
                db.Dispose();
                return null;
            }
            return null;
        }
    }
}

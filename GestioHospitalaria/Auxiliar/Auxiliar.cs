using System;
using System.Web;
using System.Security.Cryptography;
using GestioHospitalaria.Models;
using System.Data.SQLite;
using System.Configuration;

namespace GestioHospitalaria.Auxiliar
{
    /// <summary>
    /// Static helpers for session checks and raw SQLite reads, plus factories that build in-memory
    /// model objects with fixed values. The factories never touch the database, and every call
    /// builds a fresh object graph, so no instances are shared between results.
    /// </summary>
    public class Auxiliar
    {
        /// <summary>
        /// Returns 32 uppercase hex characters. BitConverter yields 16 bytes as "AB-CD-…" (47
        /// characters), and removing the dashes leaves 32. Encoding.Default is the machine's ANSI
        /// code page on .NET Framework, so non-ASCII input can hash differently on machines with
        /// different code pages. A null argument throws from GetBytes.
        /// </summary>
        public static String EncodeMD5(String cadena)
        {
            Byte[] encodedBytes, resultBytes;
            MD5CryptoServiceProvider md5;
            md5 = new MD5CryptoServiceProvider();
            encodedBytes = System.Text.Encoding.Default.GetBytes(cadena);
            resultBytes = md5.ComputeHash(encodedBytes);
            return BitConverter.ToString(resultBytes).Replace("-", "");
        }

        /// <summary>
        /// The session value is stored as an int at login and compared here as a string, so the
        /// required type must be passed as digits, e.g. "3". The comparison is exact and ordinal.
        /// </summary>
        public static bool is_Authorized(System.Web.HttpSessionStateBase Session,String TipusUsuariNecessari)
        {
            String TipusUsuariSessio;

            // A missing entry (no login, or an abandoned session) becomes an empty type, so the
            // check fails for every type the controllers ask for.
            if (Session["IDTipusEmpleat"] != null)
                TipusUsuariSessio = Session["IDTipusEmpleat"].ToString();
            else TipusUsuariSessio = "";

            if (TipusUsuariSessio == TipusUsuariNecessari)
                return true;
            else return false;
        }

        /// <summary>
        /// Never returns null; an absent "Direccio" entry yields an empty string.
        /// </summary>
        public static String getDireccio(System.Web.HttpSessionStateBase Session)
        {
            String DireccioPerCrear;
            if (Session["Direccio"] != null)
                DireccioPerCrear = Session["Direccio"].ToString();
            else DireccioPerCrear = "";

            return DireccioPerCrear;
        }

        /// <summary>
        /// The caller owns the returned reader and must close or dispose it. The connection stays
        /// open until then. A missing "BD_GestioHospitalaria" connection string makes the lookup
        /// throw before any connection is opened.
        /// </summary>
        public static SQLiteDataReader findRecord(String consultaSql) 
        {
            String connectionString = ConfigurationManager.ConnectionStrings["BD_GestioHospitalaria"].ConnectionString;
            SQLiteConnection connection = new SQLiteConnection(connectionString);
            connection.Open();
            var selectCommand = new SQLiteCommand(consultaSql, connection); 
            // Closing the reader closes its connection too.
            return selectCommand.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
        }


        /// <summary>
        /// The ...ID_1 methods are shorthands for the matching ...F factory with 1 as the argument.
        /// </summary>
        public static AdministrarFarmac GetAdministrarFarmacID_1()
        {
            return GetAdministrarFarmacF(1);
        }

        public static Dosi GetDosiID_1()
        {
            return GetDosiF(1);
        }

        public static EstatReserva GetEstatReservaID_1()
        {
            return GetEstatReservaF(1);
        }

        public static Frequencia GetFrequenciaID_1()
        {
            return GetFrequenciaF(1);
        }
        
        public static Habitacio GetHabitacioID_1()
        {
            return GetHabitacioF(1);
        }

        public static Medicament GetMedicamentID_1()
        {
            return GetMedicamentF(1);
        }

        public static Pacient GetPacientID_1()
        {
            return GetPacientF(1);
        }

        public static Quirofan GetQuirofanID_1()
        {
            return GetQuirofanF(1);
        }

        public static Reserva GetReservaID_1()
        {
            return GetReservaF(1);
        }

        public static TipusEmpleat GetTipusEmpleatID_1()
        {
            return GetTipusEmpleatF(1);
        }

        public static TipusOrdre GetTipusOrdreID_1()
        {
            return GetTipusOrdreF(1);
        }

        public static Tractament GetTractamentID_1()
        {
            return GetTractamentF(1);
        }

        public static Usuari GetUsuariID_1()
        {
            return GetUsuariF(1);
        }

        public static Ingres GetIngresID_1()
        {
            return GetIngresF(1);
        }

        public static Ordre GetOrdreID_1()
        {
            return GetOrdreF(1);
        }


        /// <summary>
        /// Only the key takes the argument. Every foreign key is 1 and matches the key of the
        /// navigation object built for it, so ID_Dosi and Dosi.ID_Dosi agree. DataHora is the time
        /// of the call, so two results never compare equal on it.
        /// </summary>
        public static AdministrarFarmac GetAdministrarFarmacF(int id)
        {
            AdministrarFarmac administrarFarmac = new AdministrarFarmac();
            administrarFarmac.ID_AdministrarFarmac = id;
            administrarFarmac.ID_Dosi = 1;
            administrarFarmac.ID_Habitacio = 1;
            administrarFarmac.ID_Medicament = 1;
            administrarFarmac.ID_Usuari = 1;
            administrarFarmac.DataHora = DateTime.Now;
            administrarFarmac.Dosi = Auxiliar.GetDosiF(1);
            administrarFarmac.Habitacio = Auxiliar.GetHabitacioF(1);
            administrarFarmac.Medicament = Auxiliar.GetMedicamentF(1);
            administrarFarmac.Usuari = Auxiliar.GetUsuariF(1);
            return administrarFarmac;
        }

        public static Dosi GetDosiF(int id)
        {
            Dosi dosi = new Dosi();
            dosi.ID_Dosi = id;
            dosi.Unitat = "cm3";
            dosi.Valor = 1;
            return dosi;
        }

        public static Quirofan GetQuirofanF(int id)
        {
            Quirofan quirofan = new Quirofan();
            quirofan.ID_Quirofan = id;
            quirofan.Descripcio = "Quiròfan 1";
            return quirofan;
        }

        public static Habitacio GetHabitacioF(int id)
        {
            Habitacio habitacio = new Habitacio();
            habitacio.ID_Habitacio = id;
            habitacio.Descripcio = "Habitació 1-1";
            return habitacio;
        }

        public static EstatReserva GetEstatReservaF(int id)
        {
            EstatReserva estatReserva = new EstatReserva();
            estatReserva.ID_EstatReserva = 1;
            estatReserva.Descripcio = "Reservat";
            return estatReserva;
        }

        /// <summary>
        /// DateTime.Now is read twice, so DataHoraFi is at least one day after DataHoraInici, not
        /// exactly one day.
        /// </summary>
        public static Reserva GetReservaF(int id)
        {
            Reserva reserva = new Reserva();
            reserva.ID_Reserva = 1;
            reserva.ID_EstatReserva = 1;
            reserva.ID_Ordre = 1;
            reserva.ID_Quirofan = 1;
            reserva.ID_Usuari = 1;
            reserva.DataHoraInici = DateTime.Now;
            reserva.DataHoraFi = DateTime.Now.AddDays(1);
            reserva.Usuari = Auxiliar.GetUsuariF(1);
            reserva.Ordre = Auxiliar.GetOrdreF(1);
            reserva.Quirofan = Auxiliar.GetQuirofanF(1);
            reserva.EstatReserva = Auxiliar.GetEstatReservaF(1);
            return reserva;
        }

        public static TipusEmpleat GetTipusEmpleatF(int id)
        {
            TipusEmpleat tipusEmpleat = new TipusEmpleat();
            tipusEmpleat.ID_TipusEmpleat = 1;
            tipusEmpleat.Descripcio = "Admin";
            return tipusEmpleat;
        }

        public static TipusOrdre GetTipusOrdreF(int id)
        {
            TipusOrdre tipusOrdre = new TipusOrdre();
            tipusOrdre.ID_TipusOrdre = 1;
            tipusOrdre.Descripcio = "Hospitalitzacio";
            return tipusOrdre;
        }

        /// <summary>
        /// DataFi is set, so this admission counts as closed. A lookup for open admissions (DataFi
        /// == null) would not match it.
        /// </summary>
        public static Ingres GetIngresF(int id)
        {
            Ingres ingres = new Ingres();
            ingres.ID_Ingres = 1; 
            ingres.ID_Habitacio = 1; 
            ingres.ID_Ordre = 1; 
            ingres.ID_Usuari = 1; 
            ingres.DataInici = DateTime.Now; 
            ingres.DataFi = DateTime.Now.AddDays(1); 
            ingres.Habitacio = Auxiliar.GetHabitacioF(1);
            ingres.Usuari = Auxiliar.GetUsuariF(1);
            ingres.Ordre = Auxiliar.GetOrdreF(1);
            return ingres;
        }

        /// <summary>
        /// The medicament and dose keys (1) match those of GetAdministrarFarmacF, and the frequency
        /// steps every 8 hours.
        /// </summary>
        public static Tractament GetTractamentF(int id)
        {
            Tractament tractament = new Tractament();
            tractament.ID_Tractament = 1;
            tractament.ID_Dosi = 1;
            tractament.ID_Frequencia = 1;
            tractament.ID_Medicament = 1;
            tractament.DataInici = DateTime.Now;
            tractament.DataFi = DateTime.Now.AddDays(1);
            tractament.ID_Usuari = 1;
            tractament.Pacient = Auxiliar.GetPacientF(1);
            tractament.Usuari = Auxiliar.GetUsuariF(1);
            tractament.ID_Pacient = 1;
            tractament.Dosi = Auxiliar.GetDosiF(1);
            tractament.Frequencia = Auxiliar.GetFrequenciaF(1);
            tractament.Medicament = Auxiliar.GetMedicamentF(1);
            return tractament;
        }
        
        public static Ordre GetOrdreF(int id)
        {
            Ordre ordre = new Ordre();
            ordre.ID_Ordre = 1;
            ordre.DataHoraInici = DateTime.Now;
            ordre.Durada = 24;
            ordre.ID_Pacient = 1;
            ordre.ID_TipusOrdre = 1;
            ordre.ID_Usuari = 1;
            ordre.Pacient = Auxiliar.GetPacientF(1);
            ordre.TipusOrdre = Auxiliar.GetTipusOrdreF(1);
            return ordre;
        }

        /// <summary>
        /// Only Hores is non-zero, so a schedule walk from DataInici steps 8 hours at a time, e.g.
        /// 08:00, 16:00, 00:00.
        /// </summary>
        public static Frequencia GetFrequenciaF(int id)
        {
            Frequencia frequencia = new Frequencia();
            frequencia.ID_Frequencia = 1;
            frequencia.Descripcio = "Cada 8 hores";
            frequencia.Dies = 0;
            frequencia.Hores = 8;
            frequencia.Mesos = 0;
            frequencia.Minuts = 0;
            frequencia.Setmanes = 0;
            return frequencia;
        }

        public static Medicament GetMedicamentF(int id)
        {
            Medicament medicament = new Medicament();
            medicament.ID_Medicament = id;
            medicament.Descripcio = "Aspirina";
            return medicament;
        }

        /// <summary>
        /// ID_TipusEmpleat 1 is the type that login sends to HomeAdministrador.
        /// </summary>
        public static Usuari GetUsuariF(int id)
        {
            Usuari usuari = new Usuari();
            usuari.ID_Usuari = id;
            usuari.NomUsuari = "Admin";
            usuari.Contrasenya = "Admin";
            usuari.ID_TipusEmpleat = 1;
            return usuari;
        }

        public static Pacient GetPacientF(int id)
        {
            Pacient pacient = new Pacient(); 
            pacient.ID_Pacient = id; 
            pacient.Nom = "Pacient1";
            pacient.Targeta = "AAA000";
            return pacient;
        }

        public static AccountModel GetAccountModel()
        {
            AccountModel accountModel = new AccountModel();
            accountModel.UserName = "Administrador";
            accountModel.Password = "Administrador";
            accountModel.RememberMe = false;
            return accountModel;
        }

        /// <summary>
        /// Differs from GetAccountModel only in Password.
        /// </summary>
        public static AccountModel GetAccountModelError()
        {
            AccountModel accountModel = new AccountModel();
            accountModel.UserName = "Administrador";
            accountModel.Password = "Admin";
            accountModel.RememberMe = false;
            return accountModel;
        }

        public static ModificarContrasenyaModel GetModificarContrasenyaModel()
        {
            ModificarContrasenyaModel mcm = new ModificarContrasenyaModel();
            mcm.UserName = "Administrador";
            mcm.AntigaContraseny = "Administrador";
            mcm.NovaContraseny = "Administrador1";
            mcm.ConfNovaContraseny = "Administrador1";
            return mcm;
        }

        /// <summary>
        /// Old password as in GetModificarContrasenyaModel. The new password and its confirmation
        /// differ ("Administrador2" vs "Administrador1").
        /// </summary>
        public static ModificarContrasenyaModel GetModificarContrasenyaModelError()
        {
            ModificarContrasenyaModel mcm = new ModificarContrasenyaModel();
            mcm.UserName = "Administrador";
            mcm.AntigaContraseny = "Administrador";
            mcm.NovaContraseny = "Administrador2";
            mcm.ConfNovaContraseny = "Administrador1";
            return mcm;
        }


    }
}

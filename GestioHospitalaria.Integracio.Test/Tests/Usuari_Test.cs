using System;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using MvcContrib.TestHelper;
using GestioHospitalaria.Controllers;
using GestioHospitalaria.Models;
using System.Data.SQLite;
using System.Web.Mvc;
using GestioHospitalaria.Auxiliar;

namespace GestioHospitalaria.Integracio.Test.Tests
{
    /// <summary>
    /// The create and delete steps are split into two tests that share a row: DeleteUser finds the
    /// user left behind by CreateUser, or makes it through CreateUser when that has not run first.
    /// </summary>
    [TestClass]
    public class Usuari_Test
    {
        EntityGestioHospitalariaManagerRepository EDB = new EntityGestioHospitalariaManagerRepository();

        /// <summary>
        /// This test leaves the user in the database; DeleteUser is the one that removes it.
        /// </summary>
        [TestMethod]
        public void CreateUser()
        {
            //Preparant el Mock Context
            UsuariController controller = new UsuariController(EDB);
            var builder = new TestControllerBuilder();
            builder.InitializeController(controller);

            //Creant un nou Objecte
            Usuari n = new Usuari
            {
                ID_Usuari = 0,
                NomUsuari = "ProvaTest001",
                Contrasenya = "ProvaTest001",
                ID_TipusEmpleat = 1
            };
            //Creant un Mock Session
            controller.HttpContext.Session["IDTipusEmpleat"] = 1;
            
            //Operació crear
            RedirectToRouteResult result = (RedirectToRouteResult)controller.Create(n);

            //Comprovant element creat
            string sql = "Select * from Usuari where NomUsuari ='ProvaTest001' and Contrasenya = '" + Auxiliar.Auxiliar.EncodeMD5("ProvaTest001") + "'";
            SQLiteDataReader registres;
            // The row is looked up by name and MD5 of the password, so the check assumes Create
            // stores the password as its EncodeMD5 result.
            registres = Auxiliar.Auxiliar.findRecord(sql);

            Assert.AreEqual("Index", result.RouteValues["action"]);
            Assert.AreEqual(true, registres.HasRows);
            registres.Close();
        }

        /// <summary>
        /// This test deletes the ProvaTest001 user; when CreateUser has not left it (MSTest keeps no
        /// order between tests), it makes it through CreateUser first.
        /// </summary>
        [TestMethod]
        public void DeleteUser()
        {
            ////Preparant el Mock Context
            UsuariController controller = new UsuariController(EDB);
            var builder = new TestControllerBuilder();
            builder.InitializeController(controller);

            //Comprovant element creat
            string sql = "Select * from Usuari where NomUsuari ='ProvaTest001' and Contrasenya = '" + Auxiliar.Auxiliar.EncodeMD5("ProvaTest001") + "'";
            SQLiteDataReader registres;
            // The query uses the same name and MD5 password that CreateUser wrote.
            registres = Auxiliar.Auxiliar.findRecord(sql);
            if (!registres.HasRows)
            {
                registres.Close();
                CreateUser();
                registres = Auxiliar.Auxiliar.findRecord(sql);
            }
            //Creant un Mock Session
            controller.HttpContext.Session["IDTipusEmpleat"] = 1;
            // Read moves the reader to the first row; if there is no matching row, reading
            // ID_Usuari below throws.
            registres.Read();
            int idUsuari = Convert.ToInt32(registres["ID_Usuari"].ToString());
            registres.Close();

            //Operació Esborrar
            RedirectToRouteResult result = (RedirectToRouteResult)controller.DeleteConfirmed(idUsuari);
            Assert.AreEqual("Index", result.RouteValues["action"]);

            //Comprovant element esborrat
            registres = Auxiliar.Auxiliar.findRecord(sql);
            // Running the query again confirms that no user with this name and password hash
            // remains.
            Assert.AreEqual(false, registres.HasRows);
            registres.Close();

        }

    }
}

/*
 * Creates a Tractament through TractamentController and deletes it, with a fake principal on the
 * request and session value 2. Both steps are checked by their Index redirect and by querying the
 * Tractament table through Auxiliar findRecord. The new Tractament uses ID 1 for patient, dose,
 * frequency, medicine and user. It runs from now until one day later.
 */
using System;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using MvcContrib.TestHelper;
using GestioHospitalaria.Controllers;
using GestioHospitalaria.Models;
using System.Data.SQLite;
using System.Web.Mvc;
using GestioHospitalaria.Auxiliar;
using MvcContrib.TestHelper.Fakes;

namespace GestioHospitalaria.Integracio.Test.Tests
{
    [TestClass]
    public class Tractament_Test
    {
        EntityGestioHospitalariaManagerRepository EDB = new EntityGestioHospitalariaManagerRepository();
        
        [TestMethod]
        public void CreateTractament_DeleteTractament()
        {
            //Preparant el Mock Context
            TractamentController controller = new TractamentController(EDB);
            var builder = new TestControllerBuilder();
            // The principal goes onto builder.HttpContext before InitializeController so that the
            // controller is given a context that already has a user. That user has the identity
            // name Metge and the role Role.
            builder.HttpContext.User = new FakePrincipal(new FakeIdentity("Metge"), new string[] { "Role" });
            builder.InitializeController(controller);
            
            //Creant un nou Objecte
            Tractament n = new Tractament
            {
                ID_Tractament=0,
                ID_Pacient=1,
                DataInici=DateTime.Now,
                DataFi=DateTime.Now.AddDays(1),
                ID_Dosi=1,
                ID_Frequencia=1,
                ID_Medicament=1,
                ID_Usuari=1
                
            };
            //Creant un Mock Session
            controller.HttpContext.Session["IDTipusEmpleat"]=2; 
            
            //Operació crear
            RedirectToRouteResult result = (RedirectToRouteResult)controller.Create(n);

            //Comprovant element creat
            string sql = "Select * from Tractament where ID_Tractament=" + n.ID_Tractament;
            // DataFi comes from a second DateTime.Now call, so it lies at least a full day after
            // DataInici, possibly by a few ticks more. The query uses n.ID_Tractament after
            // Create, so it finds the row only if Create stored the new key in n; otherwise it
            // looks up ID 0.
            SQLiteDataReader registres;
            registres = Auxiliar.Auxiliar.findRecord(sql);
            
            Assert.AreEqual("Index", result.RouteValues["action"]);
            Assert.AreEqual(true, registres.HasRows);
            // The reader is closed before the delete; the absence check reopens the same SQL and
            // expects HasRows to be false.
            registres.Close();
            
            //Operació Esborrar
            result = (RedirectToRouteResult)controller.DeleteConfirmed(n.ID_Tractament);
            // If DeleteConfirmed returned anything other than a redirect, the cast on the line
            // above would already have thrown.
            Assert.AreEqual("Index", result.RouteValues["action"]);

            //Comprovant element esborrat
            registres = Auxiliar.Auxiliar.findRecord(sql);
            
            Assert.AreEqual(false, registres.HasRows);
            registres.Close();
        }
    }
}

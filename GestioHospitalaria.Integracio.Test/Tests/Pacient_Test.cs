/*
 * Runs PacientController through the create and delete of a patient, with session value 4. The
 * Index redirect is asserted after each call, and the Pacient table is queried with Auxiliar
 * findRecord to confirm the row exists and then is gone. Both Nom and Targeta carry the same
 * marker text, and the lookup itself matches only on ID.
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

namespace GestioHospitalaria.Integracio.Test.Tests
{
    [TestClass]
    public class Pacient_Test
    {
        EntityGestioHospitalariaManagerRepository EDB = new EntityGestioHospitalariaManagerRepository();
        
        [TestMethod]
        public void CreatePacient_DeletePacient()
        {
            //Preparant el Mock Context
            PacientController controller = new PacientController(EDB);
            // Only after InitializeController does the controller expose the fake HttpContext and
            // Session that the session assignment below writes into.
            var builder = new TestControllerBuilder();
            builder.InitializeController(controller);

            //Creant un nou Objecte

            Pacient n = new Pacient
            {
                ID_Pacient=0,
                Nom = "ProvaTest001",
                Targeta = "ProvaTest001"
            };
            //Creant un Mock Session
            controller.HttpContext.Session["IDTipusEmpleat"] = 4; 
            
            //Operació crear
            RedirectToRouteResult result = (RedirectToRouteResult)controller.Create(n);

            //Comprovant element creat
            string sql = "Select * from Pacient where ID_Pacient=" + n.ID_Pacient;
            // The query takes n.ID_Pacient after Create. A row is found only if Create leaves the
            // stored key in n; an ID still at 0 would query ID_Pacient=0.
            SQLiteDataReader registres;
            registres = Auxiliar.Auxiliar.findRecord(sql);
            
            Assert.AreEqual("Index", result.RouteValues["action"]);
            Assert.AreEqual(true, registres.HasRows);
            // The reader is closed before DeleteConfirmed runs, and the later absence check
            // reopens it with the unchanged SQL.
            registres.Close();
            
            //Operació Esborrar
            result = (RedirectToRouteResult)controller.DeleteConfirmed(n.ID_Pacient);
            // The cast to RedirectToRouteResult would have thrown for any other result type, so
            // this assert compares only the action name.
            Assert.AreEqual("Index", result.RouteValues["action"]);

            //Comprovant element esborrat
            registres = Auxiliar.Auxiliar.findRecord(sql);
            
            Assert.AreEqual(false, registres.HasRows);
            registres.Close();
        }
    }
}

/*
 * Exercises MedicamentController end to end: it creates a Medicament, confirms it, deletes it and
 * confirms it is gone. Each controller call is checked by its Index redirect, and each table state
 * by a direct Medicament query through Auxiliar findRecord. The query is built once, after Create,
 * from n.ID_Medicament.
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
    public class Medicament_Test
    {
        EntityGestioHospitalariaManagerRepository EDB = new EntityGestioHospitalariaManagerRepository();
        
        [TestMethod]
        public void CreateMedicament_DeleteMedicament()
        {
            //Preparant el Mock Context
            MedicamentController controller = new MedicamentController(EDB);
            // The test builder wires a fake HttpContext with Session into the controller. This
            // must happen before controller.HttpContext.Session is assigned below, which uses 3
            // here.
            var builder = new TestControllerBuilder();
            builder.InitializeController(controller);

            //Creant un nou Objecte
            Medicament n = new Medicament
            {
                ID_Medicament=0,
                Descripcio = "ProvaTest001",
            };
            //Creant un Mock Session
            controller.HttpContext.Session["IDTipusEmpleat"]=3;  
            
            //Operació crear
            RedirectToRouteResult result = (RedirectToRouteResult)controller.Create(n);

            //Comprovant element creat
            string sql = "Select * from Medicament where ID_Medicament=" + n.ID_Medicament;
            // The SQL uses n.ID_Medicament only after Create has returned. If Create did not place
            // the new key into n, the value would still be 0 and the query would look up
            // ID_Medicament=0.
            SQLiteDataReader registres;
            registres = Auxiliar.Auxiliar.findRecord(sql);
            
            Assert.AreEqual("Index", result.RouteValues["action"]);
            Assert.AreEqual(true, registres.HasRows);
            // Closing the reader here keeps it from staying open across the delete. A new reader
            // from the same SQL is used for the absence check.
            registres.Close();
            
            //Operació Esborrar
            result = (RedirectToRouteResult)controller.DeleteConfirmed(n.ID_Medicament);
            // The cast to RedirectToRouteResult throws on any other result type, so only a
            // redirect gets this far to have its action compared.
            Assert.AreEqual("Index", result.RouteValues["action"]);

            //Comprovant element esborrat
            registres = Auxiliar.Auxiliar.findRecord(sql);
            
            Assert.AreEqual(false, registres.HasRows);
            registres.Close();
        }
    }
}

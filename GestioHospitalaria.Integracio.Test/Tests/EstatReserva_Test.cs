/*
 * Creates an EstatReserva through its controller, then deletes it. After each step it checks both
 * the redirect target and the EstatReserva table, reading the table through Auxiliar findRecord
 * with one SQL string. That string is built from n.ID_EstatReserva only after Create has run, so
 * both the create and delete checks point at the same ID.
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
    public class EstatReserva_Test
    {
        EntityGestioHospitalariaManagerRepository EDB = new EntityGestioHospitalariaManagerRepository();
        
        [TestMethod]
        public void CreateEstatReserva_DeleteEstatReserva()
        {
            //Preparant el Mock Context
            EstatReservaController controller = new EstatReservaController(EDB);
            // The builder gives the controller a test HttpContext with a working Session; without
            // this, controller.HttpContext would not be available for the session assignment
            // below.
            var builder = new TestControllerBuilder();
            builder.InitializeController(controller);

            //Creant un nou Objecte
            EstatReserva n = new EstatReserva
            {
                ID_EstatReserva = 0,
                Descripcio = "ProvaTest001"
            };
            //Creant un Mock Session
            controller.HttpContext.Session["IDTipusEmpleat"]=1;  
            
            //Operació crear
            RedirectToRouteResult result = (RedirectToRouteResult)controller.Create(n);

            //Comprovant element creat
            string sql = "Select * from EstatReserva where ID_EstatReserva=" + n.ID_EstatReserva;
            // Because the SQL uses n.ID_EstatReserva as it stands after Create, the HasRows check
            // hits the new row only when Create has written the stored key back into n. A value
            // left at 0 would query ID_EstatReserva=0.
            SQLiteDataReader registres;
            registres = Auxiliar.Auxiliar.findRecord(sql);
            
            Assert.AreEqual("Index", result.RouteValues["action"]);
            Assert.AreEqual(true, registres.HasRows);
            registres.Close();
            
            //Operació Esborrar
            result = (RedirectToRouteResult)controller.DeleteConfirmed(n.ID_EstatReserva);
            // DeleteConfirmed must also answer with a redirect to Index; any other result type
            // fails the cast on the line above before this assert runs.
            Assert.AreEqual("Index", result.RouteValues["action"]);

            //Comprovant element esborrat
            registres = Auxiliar.Auxiliar.findRecord(sql);
            
            Assert.AreEqual(false, registres.HasRows);
            // The absence check reuses the creation query unchanged, so it looks for exactly the
            // ID that was created.
            registres.Close();
        }
    }
}

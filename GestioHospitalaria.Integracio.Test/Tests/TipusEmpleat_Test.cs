/*
 * Checks that TipusEmpleatController can create and delete a TipusEmpleat, with session value 1.
 * After each call the Index redirect is asserted, and the TipusEmpleat table is read directly
 * through Auxiliar findRecord. The SQL text is fixed after Create from n.ID_TipusEmpleat and
 * reused unchanged, so creation and deletion are checked against one ID.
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
    public class TipusEmpleat_Test
    {
        EntityGestioHospitalariaManagerRepository EDB = new EntityGestioHospitalariaManagerRepository();
        
        [TestMethod]
        public void CreateTipusEmpleat_DeleteTipusEmpleat()
        {
            //Preparant el Mock Context
            TipusEmpleatController controller = new TipusEmpleatController(EDB);
            // The builder's fake HttpContext and Session reach the controller only through
            // InitializeController, and the session write below needs them in place.
            var builder = new TestControllerBuilder();
            builder.InitializeController(controller);

            //Creant un nou Objecte
            TipusEmpleat n = new TipusEmpleat
            {
                ID_TipusEmpleat = 0,
                Descripcio = "ProvaTest001"
            };
            //Creant un Mock Session
            controller.HttpContext.Session["IDTipusEmpleat"]=1; 
            
            //Operació crear
            RedirectToRouteResult result = (RedirectToRouteResult)controller.Create(n);

            //Comprovant element creat
            string sql = "Select * from TipusEmpleat where ID_TipusEmpleat=" + n.ID_TipusEmpleat;
            // n.ID_TipusEmpleat is read after Create, so the query reaches the new row only if
            // Create placed the stored key in n. With the ID still 0, it would select
            // ID_TipusEmpleat=0.
            SQLiteDataReader registres;
            registres = Auxiliar.Auxiliar.findRecord(sql);
            
            Assert.AreEqual("Index", result.RouteValues["action"]);
            Assert.AreEqual(true, registres.HasRows);
            // The reader is closed before the delete runs; the later check opens a new reader from
            // the same SQL.
            registres.Close();
            
            //Operació Esborrar
            result = (RedirectToRouteResult)controller.DeleteConfirmed(n.ID_TipusEmpleat);
            // Any result type other than a redirect would have failed the cast on the previous
            // line.
            Assert.AreEqual("Index", result.RouteValues["action"]);

            //Comprovant element esborrat
            registres = Auxiliar.Auxiliar.findRecord(sql);
            
            Assert.AreEqual(false, registres.HasRows);
            registres.Close();
        }
    }
}

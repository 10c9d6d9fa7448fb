/*
 * Creates a Quirofan through QuirofanController and removes it with DeleteConfirmed. Each
 * controller response is checked for a redirect to Index, and each database state by querying the
 * Quirofan table through Auxiliar findRecord. The single SQL string is formed after Create from
 * n.ID_Quirofan and is used again after the delete.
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
    public class Quirofan_Test
    {
        EntityGestioHospitalariaManagerRepository EDB = new EntityGestioHospitalariaManagerRepository();
        
        [TestMethod]
        public void CreateQuirofan_DeleteQuirofan()
        {
            //Preparant el Mock Context
            QuirofanController controller = new QuirofanController(EDB);
            // InitializeController gives the controller a test HttpContext and Session. The
            // session entry set to 1 below depends on this having run first.
            var builder = new TestControllerBuilder();
            builder.InitializeController(controller);

            //Creant un nou Objecte
            Quirofan n = new Quirofan
            {
                ID_Quirofan=0,
                Descripcio = "ProvaTest001",
            };
            //Creant un Mock Session
            controller.HttpContext.Session["IDTipusEmpleat"]=1; 
            
            //Operació crear
            RedirectToRouteResult result = (RedirectToRouteResult)controller.Create(n);

            //Comprovant element creat
            string sql = "Select * from Quirofan where ID_Quirofan=" + n.ID_Quirofan;
            // The ID embedded in the query is whatever n.ID_Quirofan holds after Create. The
            // existence check works only if Create stored the new key there; otherwise the query
            // asks for ID 0.
            SQLiteDataReader registres;
            registres = Auxiliar.Auxiliar.findRecord(sql);
            
            Assert.AreEqual("Index", result.RouteValues["action"]);
            Assert.AreEqual(true, registres.HasRows);
            // Closed before the delete, so the only reader open afterwards is the fresh one from
            // the absence check.
            registres.Close();
            
            //Operació Esborrar
            result = (RedirectToRouteResult)controller.DeleteConfirmed(n.ID_Quirofan);
            // Getting past the cast above means DeleteConfirmed answered with a redirect.
            Assert.AreEqual("Index", result.RouteValues["action"]);

            //Comprovant element esborrat
            registres = Auxiliar.Auxiliar.findRecord(sql);
            
            Assert.AreEqual(false, registres.HasRows);
            registres.Close();
        }
    }
}

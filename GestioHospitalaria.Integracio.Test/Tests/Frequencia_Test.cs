/*
 * Runs a create-then-delete cycle for Frequencia through FrequenciaController, backed by a new
 * repository instance. The redirect action is checked for each step, and the Frequencia table is
 * queried via Auxiliar findRecord to confirm the row appears and then disappears. The query string
 * is fixed once after Create and reused for both lookups.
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
    public class Frequencia_Test
    {
        EntityGestioHospitalariaManagerRepository EDB = new EntityGestioHospitalariaManagerRepository();
        
        [TestMethod]
        public void CreateFrequencia_DeleteFrequencia()
        {
            //Preparant el Mock Context
            FrequenciaController controller = new FrequenciaController(EDB);
            // Session and HttpContext are test objects supplied by the builder, and they are
            // attached only by InitializeController. That is why the session entry is set after
            // this call.
            var builder = new TestControllerBuilder();
            builder.InitializeController(controller);

            //Creant un nou Objecte
            Frequencia n = new Frequencia
            {
                ID_Frequencia=0,
                Descripcio = "ProvaTest001",
            };
            //Creant un Mock Session
            controller.HttpContext.Session["IDTipusEmpleat"]=2;  
            
            //Operació crear
            RedirectToRouteResult result = (RedirectToRouteResult)controller.Create(n);

            //Comprovant element creat
            string sql = "Select * from Frequencia where ID_Frequencia=" + n.ID_Frequencia;
            // The SQL text embeds n.ID_Frequencia as it is after Create. The existence check
            // therefore depends on Create having filled in the stored key; if it were still 0, the
            // query would look for ID 0.
            SQLiteDataReader registres;
            registres = Auxiliar.Auxiliar.findRecord(sql);
            
            Assert.AreEqual("Index", result.RouteValues["action"]);
            Assert.AreEqual(true, registres.HasRows);
            // The reader is closed here so that no open reader remains while DeleteConfirmed runs.
            // The check after the delete opens a fresh one with the same SQL.
            registres.Close();
            
            //Operació Esborrar
            result = (RedirectToRouteResult)controller.DeleteConfirmed(n.ID_Frequencia);
            // The cast before this line throws InvalidCastException for any non-redirect result,
            // so the test fails there rather than at this assert.
            Assert.AreEqual("Index", result.RouteValues["action"]);

            //Comprovant element esborrat
            registres = Auxiliar.Auxiliar.findRecord(sql);
            
            Assert.AreEqual(false, registres.HasRows);
            registres.Close();
        }
    }
}

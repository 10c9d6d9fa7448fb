/*
 * Runs TipusOrdreController through creating and then deleting a TipusOrdre. Each controller call
 * is checked by its Index redirect, and each table state by a direct TipusOrdre query through
 * Auxiliar findRecord. One SQL string, built after Create from the object's ID, serves for both
 * the present and the absent check.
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
    public class TipusOrdre_Test
    {
        EntityGestioHospitalariaManagerRepository EDB = new EntityGestioHospitalariaManagerRepository();
        
        [TestMethod]
        public void CreateTipusOrdre_DeleteTipusOrdre()
        {
            //Preparant el Mock Context
            TipusOrdreController controller = new TipusOrdreController(EDB);
            // InitializeController is what gives the controller its test HttpContext and Session.
            // The session value set below can only be stored after this call.
            var builder = new TestControllerBuilder();
            builder.InitializeController(controller);

            //Creant un nou Objecte
            TipusOrdre n = new TipusOrdre
            {
                ID_TipusOrdre = 0,
                Descripcio = "ProvaTest001"
            };
            //Creant un Mock Session
            controller.HttpContext.Session["IDTipusEmpleat"]=1; 
            
            //Operació crear
            RedirectToRouteResult result = (RedirectToRouteResult)controller.Create(n);

            //Comprovant element creat
            string sql = "Select * from TipusOrdre where ID_TipusOrdre=" + n.ID_TipusOrdre;
            // The SQL picks up n.ID_TipusOrdre as it is after Create, so HasRows is true only if
            // Create wrote the stored key back into n. Otherwise the query looks for ID 0.
            SQLiteDataReader registres;
            registres = Auxiliar.Auxiliar.findRecord(sql);
            
            Assert.AreEqual("Index", result.RouteValues["action"]);
            Assert.AreEqual(true, registres.HasRows);
            // Closing here leaves no reader open while DeleteConfirmed runs. The absence check
            // reopens the same query.
            registres.Close();
            
            //Operació Esborrar
            result = (RedirectToRouteResult)controller.DeleteConfirmed(n.ID_TipusOrdre);
            // Only a redirect survives the cast above, and this assert pins its action to Index.
            Assert.AreEqual("Index", result.RouteValues["action"]);

            //Comprovant element esborrat
            registres = Auxiliar.Auxiliar.findRecord(sql);
            
            Assert.AreEqual(false, registres.HasRows);
            registres.Close();
        }
    }
}

/*
 * Runs the Dosi controller through a create and then a delete against a live repository. Each step
 * is checked twice: once by the redirect it returns and once by querying the Dosi table directly
 * through the Auxiliar findRecord helper. One SQL string, built from the object's ID right after
 * creation, serves both the existence check and the absence check.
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
    public class Dosi_Test
    {
        EntityGestioHospitalariaManagerRepository EDB = new EntityGestioHospitalariaManagerRepository();
        
        [TestMethod]
        public void CreateDosi_DeleteDosi()
        {
            //Preparant el Mock Context
            DosiController controller = new DosiController(EDB);
            // The controller has an HttpContext and Session only after InitializeController, so
            // the session value set further down must come after this call.
            var builder = new TestControllerBuilder();
            builder.InitializeController(controller);

            //Creant un nou Objecte
            Dosi n = new Dosi
            {
                ID_Dosi=0,
                Unitat = "ProvaTest001",
                Valor = 999
            };
            //Creant un Mock Session
            controller.HttpContext.Session["IDTipusEmpleat"]=2;  
            
            //Operació crear
            RedirectToRouteResult result = (RedirectToRouteResult)controller.Create(n);

            //Comprovant element creat
            string sql = "Select * from Dosi where ID_Dosi=" + n.ID_Dosi;
            // The query above reads n.ID_Dosi after Create returns. It finds the new row only if
            // Create has left the stored key in n; if the ID were still 0, it would look up
            // ID_Dosi=0 instead.
            SQLiteDataReader registres;
            registres = Auxiliar.Auxiliar.findRecord(sql);
            
            // The cast to RedirectToRouteResult throws if Create returns any other result type, so
            // reaching this assert already means a redirect came back.
            Assert.AreEqual("Index", result.RouteValues["action"]);
            Assert.AreEqual(true, registres.HasRows);
            // The reader is closed before the delete, and the same query is reopened afterwards to
            // check for absence.
            registres.Close();
            
            //Operació Esborrar
            result = (RedirectToRouteResult)controller.DeleteConfirmed(n.ID_Dosi);
            Assert.AreEqual("Index", result.RouteValues["action"]);

            //Comprovant element esborrat
            registres = Auxiliar.Auxiliar.findRecord(sql);
            
            Assert.AreEqual(false, registres.HasRows);
            registres.Close();
        }
    }
}

/*
 * Checks that HabitacioController can create a Habitacio and then delete it. The redirect each
 * action returns is verified, and the Habitacio table is read directly through Auxiliar findRecord
 * to confirm the row before and after the delete. One SQL string, formed from the object's ID
 * after Create, drives both table checks.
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
    public class Habitacio_Test
    {
        EntityGestioHospitalariaManagerRepository EDB = new EntityGestioHospitalariaManagerRepository();
        
        [TestMethod]
        public void CreateHabitacio_DeleteHabitacio()
        {
            //Preparant el Mock Context
            HabitacioController controller = new HabitacioController(EDB);
            // InitializeController attaches a test HttpContext, including Session, to the
            // controller. The session write below would have no context to write to if it ran
            // before this.
            var builder = new TestControllerBuilder();
            builder.InitializeController(controller);

            //Creant un nou Objecte
            Habitacio n = new Habitacio
            {
                ID_Habitacio = 0,
                Descripcio = "ProvaTest001"
            };
            //Creant un Mock Session
            controller.HttpContext.Session["IDTipusEmpleat"]=1;  
            
            //Operació crear
            RedirectToRouteResult result = (RedirectToRouteResult)controller.Create(n);

            //Comprovant element creat
            string sql = "Select * from Habitacio where ID_Habitacio=" + n.ID_Habitacio;
            // The ID in the query is taken from n after Create, so the row is found only if Create
            // stored the generated key in n. With ID_Habitacio still 0, the lookup would target
            // row 0.
            SQLiteDataReader registres;
            registres = Auxiliar.Auxiliar.findRecord(sql);
            
            Assert.AreEqual("Index", result.RouteValues["action"]);
            Assert.AreEqual(true, registres.HasRows);
            registres.Close();
            
            //Operació Esborrar
            result = (RedirectToRouteResult)controller.DeleteConfirmed(n.ID_Habitacio);
            // Reaching this assert means the cast succeeded, so DeleteConfirmed returned a
            // redirect; the assert then pins its action to Index.
            Assert.AreEqual("Index", result.RouteValues["action"]);

            //Comprovant element esborrat
            registres = Auxiliar.Auxiliar.findRecord(sql);
            
            Assert.AreEqual(false, registres.HasRows);
            // Closes the second reader; the absence check above reused the exact SQL used to
            // confirm creation.
            registres.Close();
        }
    }
}

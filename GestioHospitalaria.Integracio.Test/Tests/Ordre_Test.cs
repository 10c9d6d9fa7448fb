/*
 * Creates an Ordre through OrdreController and deletes it again, this time with a fake signed-in
 * user on the request as well as a session value. Both steps are checked by their Index redirect
 * and by direct queries on the Ordre table through Auxiliar findRecord. The new Ordre refers to ID
 * 1 for patient, order type and user, and it starts at the current time with a Durada of 24.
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
    public class Ordre_Test
    {
        EntityGestioHospitalariaManagerRepository EDB = new EntityGestioHospitalariaManagerRepository();
        
        [TestMethod]
        public void CreateOrdre_DeleteOrdre()
        {
            //Preparant el Mock Context
            OrdreController controller = new OrdreController(EDB);
            var builder = new TestControllerBuilder();
            // The user has to be placed on builder.HttpContext before InitializeController so that
            // the controller receives a context that already carries the principal. That principal
            // has the identity name Metge and the single role Role.
            builder.HttpContext.User = new FakePrincipal(new FakeIdentity("Metge"), new string[] { "Role" });
            builder.InitializeController(controller);
            
            //Creant un nou Objecte
            Ordre n = new Ordre
            {
                ID_Ordre=0,
                ID_Pacient=1,
                ID_TipusOrdre=1,
                ID_Usuari=1,
                DataHoraInici=DateTime.Now,
                Durada=24
            };
            //Creant un Mock Session
            controller.HttpContext.Session["IDTipusEmpleat"]=2; 
            
            //Operació crear
            RedirectToRouteResult result = (RedirectToRouteResult)controller.Create(n);

            //Comprovant element creat
            string sql = "Select * from Ordre where ID_Ordre=" + n.ID_Ordre;
            // n.ID_Ordre is read into the query only after Create, so the check finds the row only
            // if Create has set the stored key on n. If it stayed 0, the query would be
            // ID_Ordre=0.
            SQLiteDataReader registres;
            registres = Auxiliar.Auxiliar.findRecord(sql);
            
            // DataHoraInici is DateTime.Now, so each run stores a different start time. The checks
            // match on the ID alone and are unaffected by it.
            Assert.AreEqual("Index", result.RouteValues["action"]);
            Assert.AreEqual(true, registres.HasRows);
            registres.Close();
            
            //Operació Esborrar
            result = (RedirectToRouteResult)controller.DeleteConfirmed(n.ID_Ordre);
            // A non-redirect result from DeleteConfirmed would already have failed in the cast
            // above.
            Assert.AreEqual("Index", result.RouteValues["action"]);

            //Comprovant element esborrat
            registres = Auxiliar.Auxiliar.findRecord(sql);
            
            Assert.AreEqual(false, registres.HasRows);
            registres.Close();
        }
    }
}

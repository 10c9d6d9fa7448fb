/*
 * Tests that HomeAdministradorController.Index either admits or turns away a caller based on the
 * IDTipusEmpleat value in session. Each test builds its own controller, in-memory repository and
 * MvcContrib fake context, so no state is shared between tests. With value 1, Index must return a
 * view whose ViewBag.MessageOK is "Usuari OK". With value 2, it must redirect to the Logout
 * action.
 */
using System;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Security.Principal;
using GestioHospitalaria.Controllers;
using GestioHospitalaria.Models;
using GestioHospitalaria.Tests.Models;
using MvcContrib.TestHelper;

namespace GestioHospitalaria.Tests.Controllers
{
    [TestClass]
    public class HomeAdministradorControllerTest
    {
        [TestMethod]
        public void Index_Ask_For_UserSessionOK()
        {
            HomeAdministradorController controller = new HomeAdministradorController(new InMemoryGestioHospitalariaRepository());
            TestControllerBuilder builder = new TestControllerBuilder();
            // InitializeController gives the controller a fake HttpContext with a session store,
            // which the session write below depends on.
            builder.InitializeController(controller);

            controller.HttpContext.Session["IDTipusEmpleat"] = 1;

            // The as-cast yields null for any non-view result, so a redirect here fails the
            // assertion with a NullReferenceException rather than a value mismatch.
            var result = controller.Index() as ViewResult;

            Assert.AreEqual("Usuari OK", result.ViewBag.MessageOK);
        }

        [TestMethod]
        public void Index_Ask_For_UserSessionNoOK()
        {
            HomeAdministradorController controller = new HomeAdministradorController(new InMemoryGestioHospitalariaRepository());
            TestControllerBuilder builder = new TestControllerBuilder();
            builder.InitializeController(controller);

            controller.HttpContext.Session["IDTipusEmpleat"] = 2;
            // This direct cast throws InvalidCastException if Index returns a view instead, so the
            // test fails before the assertion.
            var result = (RedirectToRouteResult)controller.Index();
            Assert.AreEqual("Logout", result.RouteValues["action"]);
        }
    }
}

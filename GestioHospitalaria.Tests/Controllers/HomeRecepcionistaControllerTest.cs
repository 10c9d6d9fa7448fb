/*
 * Tests HomeRecepcionistaController.Index for the two outcomes of its session check. An
 * IDTipusEmpleat of 4 must give a view carrying "Usuari OK" in ViewBag.MessageOK. A value of 2
 * must give a RedirectToRouteResult to the Logout action. Both tests use a new in-memory
 * repository and their own MvcContrib-built context.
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
    public class HomeRecepcionistaControllerTest
    {
        [TestMethod]
        public void Index_Ask_For_UserSessionOK()
        {
            HomeRecepcionistaController controller = new HomeRecepcionistaController(new InMemoryGestioHospitalariaRepository());
            TestControllerBuilder builder = new TestControllerBuilder();
            // The session written below only exists after the builder has initialized the
            // controller's context.
            builder.InitializeController(controller);

            controller.HttpContext.Session["IDTipusEmpleat"] = 4;

            // A non-view result leaves result null, so the assertion then throws instead of
            // comparing messages.
            var result = controller.Index() as ViewResult;

            Assert.AreEqual("Usuari OK", result.ViewBag.MessageOK);
        }

        [TestMethod]
        public void Index_Ask_For_UserSessionNoOK()
        {
            HomeRecepcionistaController controller = new HomeRecepcionistaController(new InMemoryGestioHospitalariaRepository());
            TestControllerBuilder builder = new TestControllerBuilder();
            builder.InitializeController(controller);

            controller.HttpContext.Session["IDTipusEmpleat"] = 2;

            var result = (RedirectToRouteResult)controller.Index();
            Assert.AreEqual("Logout", result.RouteValues["action"]);
        }
    }
}

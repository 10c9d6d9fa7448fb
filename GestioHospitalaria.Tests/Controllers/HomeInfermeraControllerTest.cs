/*
 * Tests HomeInfermeraController.Index against the IDTipusEmpleat session value. A value of 3 must
 * produce a view with ViewBag.MessageOK set to "Usuari OK". A value of 2 must produce a redirect
 * whose action route value is "Logout". Each test initializes its own controller through
 * MvcContrib's TestControllerBuilder.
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
    public class HomeInfermeraControllerTest
    {
        [TestMethod]
        public void Index_Ask_For_UserSessionOK()
        {
            HomeInfermeraController controller = new HomeInfermeraController(new InMemoryGestioHospitalariaRepository());
            TestControllerBuilder builder = new TestControllerBuilder();
            // Without this builder call the controller's HttpContext, and so its Session, would
            // not be available for the write that follows.
            builder.InitializeController(controller);

            controller.HttpContext.Session["IDTipusEmpleat"] = 3;

            var result = controller.Index() as ViewResult;
            
            Assert.AreEqual("Usuari OK", result.ViewBag.MessageOK);
        }

        [TestMethod]
        public void Index_Ask_For_UserSessionNoOK()
        {
            HomeInfermeraController controller = new HomeInfermeraController(new InMemoryGestioHospitalariaRepository());
            TestControllerBuilder builder = new TestControllerBuilder();
            builder.InitializeController(controller);

            controller.HttpContext.Session["IDTipusEmpleat"] = 2;
                        
            // A view result here makes the cast throw InvalidCastException before the Logout check
            // runs.
            var result = (RedirectToRouteResult)controller.Index();
            Assert.AreEqual("Logout", result.RouteValues["action"]);
        }
    }
}

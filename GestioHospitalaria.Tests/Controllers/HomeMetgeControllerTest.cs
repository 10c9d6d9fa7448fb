/*
 * Tests HomeMetgeController.Index by placing an IDTipusEmpleat value in a fake session. Here 2 is
 * the accepted value, which the other controllers' tests use as a rejected one, and it must yield
 * "Usuari OK" in ViewBag.MessageOK. A value of 1 must redirect to the Logout action.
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
    public class HomeMetgeControllerTest
    {
        [TestMethod]
        public void Index_Ask_For_UserSessionOK()
        {
            HomeMetgeController controller = new HomeMetgeController(new InMemoryGestioHospitalariaRepository());
            TestControllerBuilder builder = new TestControllerBuilder();
            // The builder supplies the mocked HttpContext and session that the next line writes
            // into.
            builder.InitializeController(controller);

            controller.HttpContext.Session["IDTipusEmpleat"] = 2;

            var result = controller.Index() as ViewResult;
            
            Assert.AreEqual("Usuari OK", result.ViewBag.MessageOK);
        }

        [TestMethod]
        public void Index_Ask_For_UserSessionNoOK()
        {
            HomeMetgeController controller = new HomeMetgeController(new InMemoryGestioHospitalariaRepository());
            TestControllerBuilder builder = new TestControllerBuilder();
            builder.InitializeController(controller);

            controller.HttpContext.Session["IDTipusEmpleat"] = 1;
                        
            // If Index returned a view instead of a redirect, this cast would throw
            // InvalidCastException and fail the test.
            var result = (RedirectToRouteResult)controller.Index();
            Assert.AreEqual("Logout", result.RouteValues["action"]);
        }
    }
}

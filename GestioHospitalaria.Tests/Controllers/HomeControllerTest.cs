/*
 * Tests that HomeController.Index puts the welcome text in ViewBag.Message. This file does not use
 * MvcContrib: a private helper wires the controller to a hand-written HttpContextBase. That
 * context overrides only User, returning a fixed principal named "someUser" with no roles, and no
 * session is set up.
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

namespace GestioHospitalaria.Tests.Controllers
{
    [TestClass]
    public class HomeControllerTest
    {
        [TestMethod]
        public void Index_Get_AsksForIndexViewMessage()
        {
            HomeController controller = GetHomeController(new InMemoryGestioHospitalariaRepository());
            ViewResult result = controller.Index() as ViewResult;
            Assert.AreEqual("Benvingut al sistema de Gestió Hospitalària", result.ViewBag.Message);
        }

        private static HomeController GetHomeController(IGestioHospitalariaRepository repository)
        {
            HomeController controller = new HomeController(repository);
            // Assigning ControllerContext by hand attaches the mock context and empty route data,
            // so HttpContext and User resolve inside the controller.
            controller.ControllerContext = new ControllerContext()
            {
                Controller = controller,
                RequestContext = new RequestContext(new MockHttpContext(), new RouteData())
            };
            return controller;
        }

        private class MockHttpContext : HttpContextBase
        {
            /// <summary>
            /// The null roles array makes IsInRole return false for every role name.
            /// </summary>
            private readonly IPrincipal _user = new GenericPrincipal(new GenericIdentity("someUser"), null);
            public override IPrincipal User
            {
                get
                {
                    return _user;
                }
                // Assignments go to HttpContextBase, whose default member throws
                // NotImplementedException; the getter above keeps returning _user either way.
                set
                {
                    base.User = value;
                }
            }
        }        
    }
}

/*
 * Scans every Controller subclass in the application's assembly. For each public method ending in
 * Test, it asserts that the method carries NonAction and that MVC's action lookup by that name
 * finds nothing.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using GestioHospitalaria.Controllers;

namespace GestioHospitalaria.Tests.Controllers
{
    /// <summary>
    /// The *Test actions (IndexListTest, CreateTest, EditTest, DeleteTest) skip the session's role
    /// check and serve the controller tests alone, so no request may reach them.
    /// </summary>
    [TestClass]
    public class TestActionsControllerTest
    {
        [TestMethod]
        public void TestActions_NoRequestReachesThem()
        {
            // FindAction needs a controller context, so one is built once over a real HttpContext
            // with an empty local request.
            var peticio = new ControllerContext(new HttpContextWrapper(new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(TextWriter.Null))), new RouteData(), new AccountController());
            var controladors = typeof(AccountController).Assembly.GetTypes().Where(t => typeof(Controller).IsAssignableFrom(t)).ToList();

            foreach (Type controlador in controladors)
            {
                var descriptor = new ReflectedControllerDescriptor(controlador);
                foreach (MethodInfo accio in controlador.GetMethods().Where(m => m.Name.EndsWith("Test")))
                {
                    Assert.IsTrue(accio.IsDefined(typeof(NonActionAttribute), true), controlador.Name + "." + accio.Name);
                    Assert.IsNull(descriptor.FindAction(peticio, accio.Name), controlador.Name + "." + accio.Name);
                }
            }
            // If the scan found too few controllers, the loops above would pass without checking
            // anything, so this count must change whenever a controller with IndexListTest is
            // added or removed.
            Assert.AreEqual(15, controladors.Count(c => c.GetMethod("IndexListTest") != null));
        }
    }
}

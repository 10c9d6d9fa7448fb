/*
 * Tests the password-change controller's Index action with a valid and an invalid model from the
 * Auxiliar helpers. Each test wires the controller to MvcContrib's TestControllerBuilder, calls
 * Index with the second argument true, casts the result and checks it: a redirect to the Index
 * action on success, or a view with an unset ViewBag.Message on error.
 */
using GestioHospitalaria.Auxiliar;
using GestioHospitalaria.Controllers;
using GestioHospitalaria.Models;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using MvcContrib.TestHelper;
using System;
using System.Linq;
using System.Web.Mvc;

namespace GestioHospitalaria.Tests.Controllers
{
    /// <summary>
    /// Summary description for ModificarContrasenyaControllerTest
    /// </summary>
    [TestClass]
    public class ModificarContrasenyaControllerTest
    {
        public ModificarContrasenyaControllerTest()
        {
        }

        [TestMethod]
        public void ChangePassword_LoginAdminOK()
        {
            //Arrange
            ModificarContrasenyaController controller = new ModificarContrasenyaController();
            TestControllerBuilder builder = new TestControllerBuilder();

            // Gives the controller the faked HTTP context it needs, so this must run before Index
            // is called.
            builder.InitializeController(controller);
            
            // If Index returns anything but a redirect, the cast below throws and fails the test.
            ModificarContrasenyaModel account = Auxiliar.Auxiliar.GetModificarContrasenyaModel();

            //Act
            RedirectToRouteResult login = (RedirectToRouteResult)controller.Index(account, true);

            //Assert
            Assert.AreEqual("Index", login.RouteValues["action"]);
        }

        [TestMethod]
        public void ChangePassword_LoginAdminNoOK()
        {
            //Arrange
            ModificarContrasenyaController controller = new ModificarContrasenyaController();
            TestControllerBuilder builder = new TestControllerBuilder();

            builder.InitializeController(controller);
            
            // The cast below requires Index to return a view for this model.
            ModificarContrasenyaModel account = Auxiliar.Auxiliar.GetModificarContrasenyaModelError();

            //Act
            ViewResult login = (ViewResult)controller.Index(account, true);

            //Assert
            Assert.AreEqual(null, login.ViewBag.Message);
        }
    }
}

/*
 * Tests the account controller's login and logout actions with MSTest and MvcContrib. Each test
 * builds a new controller, gives it a fake request context through TestControllerBuilder, calls
 * one action, casts the result to the expected type and checks either the route's action name or a
 * ViewBag value. The login tests take their AccountModel from the Auxiliar helper.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System.Web.Mvc;
using GestioHospitalaria.Controllers;
using GestioHospitalaria.Models;
using GestioHospitalaria.Auxiliar;
using MvcContrib.TestHelper;
using System.Security.Principal;
using System.Web.Security;

namespace GestioHospitalaria.Tests.Controllers
{
    [TestClass]
    public class AccountControllerTest
    {
        [TestMethod]
        public void Acces_LoginAdminOK()
        {
            AccountController accountController = new AccountController();
            TestControllerBuilder builder = new TestControllerBuilder();
            // This attaches fake HTTP context objects, so the action's use of the request, session
            // or response does not meet a null context.
            builder.InitializeController(accountController);
            AccountModel accountModel = Auxiliar.Auxiliar.GetAccountModel();

            // If Login returns a view instead of a redirect, this cast throws and the test fails
            // before the assertion runs.
            RedirectToRouteResult result = (RedirectToRouteResult)accountController.Login(accountModel);

            // The test passes only when the redirect's action route value is exactly "Logout".
            Assert.AreEqual("Logout", result.RouteValues["action"]);
        }

        [TestMethod]
        public void Acces_LoginAdminNoOK()
        {
            AccountController accountController = new AccountController();
            TestControllerBuilder builder = new TestControllerBuilder();
            builder.InitializeController(accountController);
            AccountModel accountModel = Auxiliar.Auxiliar.GetAccountModelError();

            // The cast expects a ViewResult, so a redirect would throw here.
            ViewResult result = (ViewResult)accountController.Login(accountModel);
            // ViewBag is dynamic, so a Message that was never set reads as null and the test
            // passes.
            Assert.AreEqual(null, result.ViewBag.Message);
        }

        [TestMethod]
        public void Logout_ExitError()
        {
            AccountController accountController = new AccountController();
            TestControllerBuilder builder = new TestControllerBuilder();
            builder.InitializeController(accountController);

            // The controller is new and has not logged in, yet the test still expects a redirect
            // whose action is "Logout".
            RedirectToRouteResult result = (RedirectToRouteResult)accountController.Logout();
            Assert.AreEqual("Logout", result.RouteValues["action"]);
        }
    }
}

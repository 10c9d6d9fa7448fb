/*
 * Unit tests for UsuariController, run with MSTest against an
 * InMemoryGestioHospitalariaRepository. Most tests build the controller through
 * GetUsuariController, which attaches a minimal MockHttpContext. They then call the controller's
 * ...Test actions and check the result type, the ViewBag.Message text, the redirect action or what
 * the repository holds. Failure paths are driven either by adding a ModelState error before the
 * call or by setting the repository's ExceptionToThrow. The two session tests use MvcContrib's
 * TestControllerBuilder instead, so that the IDTipusEmpleat session value can steer the regular
 * actions to the Logout redirect.
 */
using System;
using GestioHospitalaria.Controllers;
using GestioHospitalaria.Models;
using GestioHospitalaria.Tests.Models;
using System.Web.Routing;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using MvcContrib.TestHelper;
using System.Web; 
using System.Web.Mvc;
using System.Collections.Generic;
using System.Linq;

namespace GestioHospitalaria.Tests.Controllers 
{
    using Auxiliar = GestioHospitalaria.Auxiliar.Auxiliar;

    /// <summary>
    /// Each test creates its own repository and controller, so no state is shared between tests and
    /// their order does not matter.
    /// </summary>
    [TestClass]
    public class UsuariControllerTest
    {
        [TestMethod]
        public void Index_Get_AsksForIndexViewMessage()
        {
            // An empty repository is enough here, since only the ViewBag message is checked.
            var controller = GetUsuariController(new InMemoryGestioHospitalariaRepository());

            var result = controller.IndexListTest();

            Assert.AreEqual("Index List Test", result.ViewBag.Message);
        }

        [TestMethod]
        public void Index_Get_RetrievesAllUsuariFromRepository()
        {
            var usuari = Auxiliar.GetUsuariF(1);

            var repository = new InMemoryGestioHospitalariaRepository();
            // The same usuari instance is added here and later searched for in the model, so
            // Contains finds it even if Usuari does not override Equals.
            repository.AddUsuari(usuari);

            var controller = GetUsuariController(repository);

            var result = controller.IndexListTest();

            // The cast to IEnumerable<Usuari> also checks the model type: any other model makes it
            // throw, and the test fails.
            var model = (IEnumerable<Usuari>)result.ViewData.Model;

            CollectionAssert.Contains(model.ToList(), usuari);
        }

        [TestMethod]
        public void Create_Post_PutsValidElementIntoRepository()
        {
            var repository = new InMemoryGestioHospitalariaRepository();
            var controller = GetUsuariController(repository);

            var u = Auxiliar.GetUsuariID_1();

            // The return value is ignored; the test only checks that the posted usuari reached the
            // repository, read back through GetAllUsuari.
            controller.CreateTest(u);

            var allUsuari = repository.GetAllUsuari();

            Assert.IsTrue(allUsuari.Contains(u));
        }

        [TestMethod]
        public void Create_Post_ReturnsRedirectOnSuccess()
        {
            var controller = GetUsuariController(new InMemoryGestioHospitalariaRepository());

            var usuari = Auxiliar.GetUsuariID_1();

            // The explicit cast is itself an assertion: if CreateTest returned a view instead of a
            // redirect, the cast would throw InvalidCastException and the test would fail.
            var result = (RedirectToRouteResult)controller.CreateTest(usuari);

            Assert.AreEqual("IndexListTest", result.RouteValues["action"]);
        }

        [TestMethod]
        public void Create_Post_ReturnsViewIfModelStateIsNotValid()
        {
            var controller = GetUsuariController(new InMemoryGestioHospitalariaRepository());
            // A model error under the empty key makes ModelState.IsValid false, which the test
            // expects to produce the creation-error view.
            controller.ModelState.AddModelError("", "mock error message");

            var usuari = Auxiliar.GetUsuariF(1);

            var result = (ViewResult)controller.CreateTest(usuari);

            Assert.AreEqual("Error en la creació", result.ViewBag.Message);
        }

        [TestMethod]
        public void Create_Post_ReturnsViewIfRepositoryThrowsException()
        {
            var repository = new InMemoryGestioHospitalariaRepository();
            var expectedException = new Exception();
            // The assertions below expect that, with ExceptionToThrow set, the controller catches
            // the repository's exception and records that same instance as a ModelState error
            // under the empty key, instead of letting it propagate.
            repository.ExceptionToThrow = expectedException;

            var controller = GetUsuariController(repository);

            var usuari = Auxiliar.GetUsuariID_1();

            var result = (ViewResult)controller.CreateTest(usuari);

            Assert.AreEqual("Error en la creació", result.ViewBag.Message);

            // Indexing ModelState with the empty key returns null when nothing was stored there,
            // hence the IsNotNull check before Errors is read.
            var modelState = result.ViewData.ModelState[""];
            Assert.IsNotNull(modelState);
            Assert.IsTrue(modelState.Errors.Any());
            // Exception does not override Equals, so AreEqual compares references here and proves
            // that the very exception from the repository was kept, not a wrapper.
            Assert.AreEqual(expectedException, modelState.Errors[0].Exception);
        }

        [TestMethod]
        public void Edit_Get_ReturnsRedirectOnSuccess()
        {
            var controller = GetUsuariController(new InMemoryGestioHospitalariaRepository());

            // EditTest(int) is the GET overload; with an empty repository, the test still expects
            // a view carrying the edit-entry message.
            var result = (ViewResult)controller.EditTest(1);

            Assert.AreEqual("Entrada Edició", result.ViewBag.Message);
        }


        [TestMethod]
        public void Edit_Post_ReturnsRedirectOnSuccess()
        {
            var controller = GetUsuariController(new InMemoryGestioHospitalariaRepository());

            var usuari = Auxiliar.GetUsuariID_1();

            // EditTest(Usuari) is the POST overload; the usuari need not exist in the empty
            // repository for the redirect to IndexListTest to be expected.
            var result = (RedirectToRouteResult)controller.EditTest(usuari);

            Assert.AreEqual("IndexListTest", result.RouteValues["action"]);
        }

        [TestMethod]
        public void Edit_Post_ReturnsViewIfModelStateIsNotValid()
        {
            var controller = GetUsuariController(new InMemoryGestioHospitalariaRepository());
            // As in the create case, the empty-key error invalidates ModelState; the edit path has
            // its own message text.
            controller.ModelState.AddModelError("", "mock error message");

            var usuari = Auxiliar.GetUsuariF(1);

            var result = (ViewResult)controller.EditTest(usuari);

            Assert.AreEqual("Error en la Edició", result.ViewBag.Message);
        }

        [TestMethod]
        public void Edit_Post_ReturnsViewIfRepositoryThrowsException()
        {
            var repository = new InMemoryGestioHospitalariaRepository();
            var expectedException = new Exception();
            repository.ExceptionToThrow = expectedException;

            var controller = GetUsuariController(repository);

            var usuari = Auxiliar.GetUsuariID_1();

            var result = (ViewResult)controller.EditTest(usuari);

            // The edit failure message differs from the create one in wording and capitalisation,
            // so each must match the controller's text exactly.
            Assert.AreEqual("Error en la Edició", result.ViewBag.Message);

            var modelState = result.ViewData.ModelState[""];
            Assert.IsNotNull(modelState);
            Assert.IsTrue(modelState.Errors.Any());
            Assert.AreEqual(expectedException, modelState.Errors[0].Exception);
        }

        [TestMethod]
        public void Delete_Get_ReturnsRedirectOnSuccess()
        {
            var controller = GetUsuariController(new InMemoryGestioHospitalariaRepository());

            // DeleteTest(int) is the GET overload and is expected to return the confirmation view.
            var result = (ViewResult)controller.DeleteTest(1);

            Assert.AreEqual("Eliminació", result.ViewBag.Message);
        }

        [TestMethod]
        public void Delete_Post_ReturnsRedirectOnSuccess()
        {
            var controller = GetUsuariController(new InMemoryGestioHospitalariaRepository());

            var usuari = Auxiliar.GetUsuariID_1();

            // DeleteTest(Usuari) is the POST overload; as with create and edit, success is
            // expected to redirect to IndexListTest.
            var result = (RedirectToRouteResult)controller.DeleteTest(usuari);

            Assert.AreEqual("IndexListTest", result.RouteValues["action"]);
        }

        [TestMethod]
        public void Delete_Post_ReturnsViewIfModelStateIsNotValid()
        {
            var controller = GetUsuariController(new InMemoryGestioHospitalariaRepository());
            controller.ModelState.AddModelError("", "mock error message");

            var usuari = Auxiliar.GetUsuariF(1);

            // The cast to ViewResult asserts that an invalid ModelState keeps the user on the page
            // instead of redirecting.
            var result = (ViewResult)controller.DeleteTest(usuari);

            Assert.AreEqual("Error en l'eliminació", result.ViewBag.Message);
        }

        [TestMethod]
        public void Ask_For_UserSessionNoOK()
        {
            var repository = new InMemoryGestioHospitalariaRepository();
            var controller = new UsuariController(repository);
            var testControllerBuilder = new TestControllerBuilder();
            // InitializeController gives the controller a fake HttpContext with a working Session,
            // which MockHttpContext lacks; without it, the Session write below would fail.
            testControllerBuilder.InitializeController(controller);

            var testObject = Auxiliar.GetUsuariID_1();
            // The test expects an IDTipusEmpleat of 5 to be refused by every action, each
            // answering with a redirect to Logout; testObject only serves as the posted model and
            // the id.
            controller.HttpContext.Session["IDTipusEmpleat"] = 5;
            // Each call is cast to RedirectToRouteResult, so an action that returned a view would
            // fail the test at the cast, before any assertion runs.
            var result = (RedirectToRouteResult)controller.Index(null, null, null, 0);
            var rtr_Details = (RedirectToRouteResult)controller.Details(0);
            var rtr_Create = (RedirectToRouteResult)controller.Create();
            var rtr_Create_Usuari = (RedirectToRouteResult)controller.Create(testObject);
            var rtr_Edit = (RedirectToRouteResult)controller.Edit(0);
            var rtr_Edit_Usuari = (RedirectToRouteResult)controller.Edit(testObject);
            var rtr_Delete = (RedirectToRouteResult)controller.Delete(0);
            // DeleteConfirmed is the POST of Delete, and it must refuse the session too.
            var rtr_Delete_Consiergeria = (RedirectToRouteResult)controller.DeleteConfirmed(testObject.ID_Usuari);

            Assert.AreEqual("Logout", result.RouteValues["action"]);
            Assert.AreEqual("Logout", rtr_Details.RouteValues["action"]);
            Assert.AreEqual("Logout", rtr_Create.RouteValues["action"]);
            Assert.AreEqual("Logout", rtr_Create_Usuari.RouteValues["action"]);
            Assert.AreEqual("Logout", rtr_Edit.RouteValues["action"]);
            Assert.AreEqual("Logout", rtr_Edit_Usuari.RouteValues["action"]);
            Assert.AreEqual("Logout", rtr_Delete.RouteValues["action"]);
            Assert.AreEqual("Logout", rtr_Delete_Consiergeria.RouteValues["action"]);
        }

        [TestMethod]
        public void Ask_For_UserSessionOKAndErrorEntityGestioHospitalariaManagerRepository()
        {
            var repository = new InMemoryGestioHospitalariaRepository();
            var controller = new UsuariController(repository);
            var testControllerBuilder = new TestControllerBuilder();
            testControllerBuilder.InitializeController(controller);

            var testObject = Auxiliar.GetUsuariID_1();
            // With IDTipusEmpleat set to 1, the session check is expected to pass, so the Logout
            // redirect here comes from the repository failure described below, not from the
            // session.
            controller.HttpContext.Session["IDTipusEmpleat"] = 1;
            var result = (RedirectToRouteResult)controller.Index(null, null, null, 0);
            Assert.AreEqual("Logout", result.RouteValues["action"]);
            // The expected text is the message of the cast failure raised when the controller
            // treats its repository as EntityGestioHospitalariaManagerRepository; the in-memory
            // repository cannot be cast, so every action fails, stores this message in
            // Session["ErrorMes"] and redirects to Logout. The wording comes from the runtime
            // (Mono), so this assertion depends on it.
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);
            // Each action is checked right after its call because each one overwrites
            // Session["ErrorMes"]; a single check at the end would only prove the last action.
            var rtr_Details = (RedirectToRouteResult)controller.Details(0);
            Assert.AreEqual("Logout", rtr_Details.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);
            var rtr_Create = (RedirectToRouteResult)controller.Create();
            Assert.AreEqual("Logout", rtr_Create.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);
            var rtr_Create_Usuari = (RedirectToRouteResult)controller.Create(testObject);
            Assert.AreEqual("Logout", rtr_Create_Usuari.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);
            var rtr_Edit = (RedirectToRouteResult)controller.Edit(0);
            Assert.AreEqual("Logout", rtr_Edit.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);
            var rtr_Edit_Usuari = (RedirectToRouteResult)controller.Edit(testObject);
            Assert.AreEqual("Logout", rtr_Edit_Usuari.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);
            var rtr_Delete = (RedirectToRouteResult)controller.Delete(0);
            Assert.AreEqual("Logout", rtr_Delete.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);
            var rtr_Delete_Consiergeria = (RedirectToRouteResult)controller.DeleteConfirmed(testObject.ID_Usuari);
            Assert.AreEqual("Logout", rtr_Delete_Consiergeria.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);
        }

        /// <summary>
        /// Minimal HttpContextBase for the ...Test actions. Only User is overridden, returning a
        /// fixed authenticated principal named someUser with no roles. Every other member keeps the
        /// base implementation, which throws NotImplementedException.
        /// </summary>
        private class MockHttpContext : HttpContextBase
        {
            public override System.Security.Principal.IPrincipal User
            {
                get
                {
                    return _user;
                }
                set
                {
                    // The assignment goes to HttpContextBase.User, which throws
                    // NotImplementedException, so User is effectively read-only here.
                    base.User = value;
                }
            }

            /// <summary>
            /// The principal is created once per context, so every read of User returns the same
            /// instance.
            /// </summary>
            private readonly System.Security.Principal.IPrincipal _user =
                new System.Security.Principal.GenericPrincipal(
                    new System.Security.Principal.GenericIdentity("someUser"), null);
        }

        /// <summary>
        /// Wires the controller to the given repository and to a MockHttpContext with empty
        /// RouteData. No Session or Request is provided, so it suits only actions that read at most
        /// User from the context.
        /// </summary>
        private static UsuariController GetUsuariController(IGestioHospitalariaRepository repository)
        {
            var controller = new UsuariController(repository);

            var context = new MockHttpContext();
            var routeData = new RouteData();

            // Setting ControllerContext directly makes controller.HttpContext the mock context.
            // ModelState still lives on the controller, so tests can add errors to it before
            // calling an action.
            controller.ControllerContext = new ControllerContext
            {
                Controller = controller,
                RequestContext = new System.Web.Routing.RequestContext(context, routeData)
            };

            return controller;
        }
    }
}

/*
 * Unit tests for FrequenciaController, written in two styles. Most tests call the controller's
 * *Test actions against an InMemoryGestioHospitalariaRepository. Their controller comes from
 * GetFrequenciaController, whose MockHttpContext supplies only a fixed user. Those tests check the
 * ViewBag message, the view model, the redirect target or the model-state error. The last two
 * tests call the regular actions through MvcContrib's TestControllerBuilder so the controller has
 * a working session, then expect each of those actions to redirect to Logout. Each test builds its
 * own repository and controller, so tests share no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using GestioHospitalaria.Controllers;
using GestioHospitalaria.Models;
using System.Security.Principal;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using GestioHospitalaria.Auxiliar;
using GestioHospitalaria.Tests.Models;
using MvcContrib.TestHelper;


namespace GestioHospitalaria.Tests.Controllers
{
    [TestClass]
    public class FrequenciaControllerTest
    {
        /// <summary>
        /// IndexListTest needs no repository data to set its message, so an empty in-memory
        /// repository is enough here.
        /// </summary>
        [TestMethod]
        public void Index_Get_AsksForIndexViewMessage()
        {
            FrequenciaController controller =
                GetFrequenciaController(new InMemoryGestioHospitalariaRepository());

            ViewResult result = controller.IndexListTest();

            Assert.AreEqual("Index List Test", result.ViewBag.Message);
        }
        [TestMethod]
        public void Index_Get_RetrievesAllFrequenciaFromRepository()
        {
            // The entity is kept in a local so the same object can be looked for in the view
            // model; the Contains check depends on how Frequencia defines equality.
            Frequencia Frequencia = Auxiliar.Auxiliar.GetFrequenciaF(1);
            InMemoryGestioHospitalariaRepository repository =
                new InMemoryGestioHospitalariaRepository();
            repository.AddFrequencia(Frequencia);
            FrequenciaController controller = GetFrequenciaController(repository);

            ViewResult result = controller.IndexListTest();

            // A model of another type makes this cast throw InvalidCastException. A null model
            // makes ToList throw. Either way the test fails.
            IEnumerable<Frequencia> Frequencias =
                ((IEnumerable<Frequencia>)result.ViewData.Model);
            CollectionAssert.Contains(Frequencias.ToList(), Frequencia);
        }

        /// <summary>
        /// This test checks the side effect rather than the result: after CreateTest, the entity
        /// must be readable through GetAllFrequencia on the same repository instance that was
        /// handed to the controller.
        /// </summary>
        [TestMethod]
        public void Create_Post_PutsValidElementIntoRepository()
        {
            // Arrange
            InMemoryGestioHospitalariaRepository repository =
                new InMemoryGestioHospitalariaRepository();
            FrequenciaController controller = GetFrequenciaController(repository);
            Frequencia Frequencia = Auxiliar.Auxiliar.GetFrequenciaID_1();

            // Act
            controller.CreateTest(Frequencia);

            // Assert
            IEnumerable<Frequencia> Frequencias = repository.GetAllFrequencia();
            Assert.IsTrue(Frequencias.Contains(Frequencia));
        }

        [TestMethod]
        public void Create_Post_ReturnsRedirectOnSuccess()
        {
            // Arrange
            FrequenciaController controller =
                GetFrequenciaController(new InMemoryGestioHospitalariaRepository());
            // The as cast yields null when the action returns a view instead of a redirect, so a
            // failed create shows up as a NullReferenceException on RouteValues rather than as an
            // assertion message.
            Frequencia Frequencia = Auxiliar.Auxiliar.GetFrequenciaID_1();

            // Act
            RedirectToRouteResult result = controller.CreateTest(Frequencia) as RedirectToRouteResult;

            // Assert
            Assert.AreEqual("IndexListTest", result.RouteValues["action"]);
        }

        [TestMethod]
        public void Create_Post_ReturnsViewIfModelStateIsNotValid()
        {
            // Arrange
            FrequenciaController controller =
                GetFrequenciaController(new InMemoryGestioHospitalariaRepository());
            // An error under the empty key makes ModelState.IsValid false before the action runs,
            // so CreateTest must take its invalid branch whatever the entity contains.
            controller.ModelState.AddModelError("", "mock error message");

            Frequencia Frequencia= Auxiliar.Auxiliar.GetFrequenciaF(1);

            // Act
            ViewResult result = controller.CreateTest(Frequencia) as ViewResult;

            // Assert
            Assert.AreEqual("Error en la creació", result.ViewBag.Message);
        }

        [TestMethod]
        public void Create_Post_ReturnsViewIfRepositoryThrowsException()
        {
            // Arrange
            InMemoryGestioHospitalariaRepository repository =
                new InMemoryGestioHospitalariaRepository();
            // The exception instance is kept in a local so the final assert can compare it with
            // the exact object that ends up in ModelState.
            Exception exceptionToThrow = new Exception();
            // Setting ExceptionToThrow makes the in-memory repository fail when the controller
            // uses it. Because the model state starts valid, only this failure can send CreateTest
            // to the error view.
            repository.ExceptionToThrow = exceptionToThrow;
            FrequenciaController controller = GetFrequenciaController(repository);

            Frequencia Frequencia = Auxiliar.Auxiliar.GetFrequenciaID_1();

            // Act
            ViewResult result = controller.CreateTest(Frequencia) as ViewResult;
            // The ModelStateDictionary indexer returns null when no entry exists under the empty
            // key, which the IsNotNull assert below then reports.
            ModelState modelState = result.ViewData.ModelState[""];

            // Assert
            Assert.AreEqual("Error en la creació", result.ViewBag.Message);
            Assert.IsNotNull(modelState);
            Assert.IsTrue(modelState.Errors.Any());
            // Assert.AreEqual relies on Equals, which Exception does not override. The test
            // therefore passes only when the controller stored the very instance that was thrown,
            // not a copy or a wrapper.
            Assert.AreEqual(
                exceptionToThrow,
                modelState.Errors[0].Exception);
        }

        /// <summary>
        /// EditTest(1) runs against an empty repository, so this test expects the edit view and its
        /// message even though no entity with ID 1 was ever added.
        /// </summary>
        [TestMethod]
        public void Edit_Get_ReturnsRedirectOnSuccess()
        {
            // Arrange
            FrequenciaController controller =
                GetFrequenciaController(new InMemoryGestioHospitalariaRepository());

            // Act
            ViewResult result = (controller.EditTest(1) as ViewResult);

            // Assert
            Assert.AreEqual("Entrada Edició", result.ViewBag.Message);
        }
        /// <summary>
        /// With a valid model state and a repository that does not throw, EditTest must redirect to
        /// IndexListTest, the same target that create and delete use.
        /// </summary>
        [TestMethod]
        public void Edit_Post_ReturnsRedirectOnSuccess()
        {
            // Arrange
            FrequenciaController controller =
                GetFrequenciaController(new InMemoryGestioHospitalariaRepository());
            Frequencia Frequencia = Auxiliar.Auxiliar.GetFrequenciaID_1();

            // Act
            RedirectToRouteResult result = controller.EditTest(Frequencia) as RedirectToRouteResult;

            // Assert
            Assert.AreEqual("IndexListTest", result.RouteValues["action"]);
        }
        [TestMethod]
        public void Edit_Post_ReturnsViewIfModelStateIsNotValid()
        {
            // Arrange
            FrequenciaController controller =
                GetFrequenciaController(new InMemoryGestioHospitalariaRepository());
            Frequencia Frequencia = Auxiliar.Auxiliar.GetFrequenciaF(1);

            // The error is added after the entity is built; all that matters is that it exists
            // before EditTest is called.
            controller.ModelState.AddModelError("", "mock error message");

            // Act
            ViewResult result = controller.EditTest(Frequencia) as ViewResult;

            // Assert
            Assert.AreEqual("Error en la Edició", result.ViewBag.Message);
        }

        [TestMethod]
        public void Edit_Post_ReturnsViewIfRepositoryThrowsException()
        {
            // Arrange
            InMemoryGestioHospitalariaRepository repository =new InMemoryGestioHospitalariaRepository();
            Exception exceptionToThrow = new Exception();

            // This mirrors the create failure test. The expected ViewBag text differs, so each
            // action's own error message is checked separately.
            repository.ExceptionToThrow = exceptionToThrow;
            FrequenciaController controller = GetFrequenciaController(repository);

            Frequencia Frequencia = Auxiliar.Auxiliar.GetFrequenciaID_1();

            // Act
            ViewResult result = controller.EditTest(Frequencia) as ViewResult;

            ModelState modelState = result.ViewData.ModelState[""];

            // Assert
            Assert.AreEqual("Error en la Edició", result.ViewBag.Message);
            Assert.IsNotNull(modelState);
            Assert.IsTrue(modelState.Errors.Any());
            Assert.AreEqual(
                exceptionToThrow,
                modelState.Errors[0].Exception);
        }
        /// <summary>
        /// DeleteTest(1) also runs on an empty repository, and the assert expects a view carrying
        /// the delete message.
        /// </summary>
        [TestMethod]
        public void Delete_Get_ReturnsRedirectOnSuccess()
        {
            // Arrange
            FrequenciaController controller =
                GetFrequenciaController(new InMemoryGestioHospitalariaRepository());

            // Act
            ViewResult result = (controller.DeleteTest(1) as ViewResult);

            // Assert
            Assert.AreEqual("Eliminació", result.ViewBag.Message);
        }

        [TestMethod]
        public void Delete_Post_ReturnsRedirectOnSuccess()
        {
            // Arrange
            FrequenciaController controller =
                GetFrequenciaController(new InMemoryGestioHospitalariaRepository());
            // This entity was never added to the repository, yet the test expects a redirect, so
            // the delete path must succeed without the entity existing first.
            Frequencia Frequencia = Auxiliar.Auxiliar.GetFrequenciaID_1();

            // Act
            RedirectToRouteResult result = controller.DeleteTest(Frequencia) as RedirectToRouteResult;

            // Assert
            Assert.AreEqual("IndexListTest", result.RouteValues["action"]);
        }
        [TestMethod]
        public void Delete_Post_ReturnsViewIfModelStateIsNotValid()
        {
            // Arrange
            FrequenciaController controller =
                GetFrequenciaController(new InMemoryGestioHospitalariaRepository());
            Frequencia Frequencia = Auxiliar.Auxiliar.GetFrequenciaF(1);

            // The forced model error must make DeleteTest return a view instead of the redirect,
            // with the delete error message in ViewBag.
            controller.ModelState.AddModelError("", "mock error message");

            // Act
            ViewResult result = controller.DeleteTest(Frequencia) as ViewResult;

            // Assert
            Assert.AreEqual("Error en l'eliminació", result.ViewBag.Message);
        }

        [TestMethod]
        public void Ask_For_UserSessionNoOK()
        {
            // The controller is built directly, not through GetFrequenciaController, because these
            // tests need HttpContext.Session, which MockHttpContext does not override.
            var controller = new FrequenciaController(new InMemoryGestioHospitalariaRepository()) as FrequenciaController;
            var testControllerBuilder = new TestControllerBuilder();

            // InitializeController gives the controller a fake HttpContext backed by a working
            // session dictionary, so the session writes below reach the controller.
            testControllerBuilder.InitializeController(controller);

            Frequencia Frequencia = Auxiliar.Auxiliar.GetFrequenciaID_1();

            //Act Fals
            controller.HttpContext.Session["IDTipusEmpleat"] = 5;
            // Null filters and zero IDs are passed because the asserts expect the session check
            // alone to turn each call into a Logout redirect, whatever the arguments.
            var result = controller.Index(null, null, null, 0) as RedirectToRouteResult;
            var result1 = controller.Details(0) as RedirectToRouteResult;
            var result2 = controller.Create() as RedirectToRouteResult;
            var result3 = controller.Create(Frequencia) as RedirectToRouteResult;
            var result4 = controller.Edit(0) as RedirectToRouteResult;
            var result5 = controller.Edit(Frequencia) as RedirectToRouteResult;
            var result9 = controller.Delete(0) as RedirectToRouteResult;
            // DeleteConfirmed is the POST of Delete, and it must refuse the session too.
            var result8 = controller.DeleteConfirmed(Frequencia.ID_Frequencia) as RedirectToRouteResult;

            // The results are gathered first and asserted afterwards. The first failing assert
            // ends the test, so any later actions that also fail go unreported.
            Assert.AreEqual("Logout", result.RouteValues["action"]);
            Assert.AreEqual("Logout", result1.RouteValues["action"]);
            Assert.AreEqual("Logout", result2.RouteValues["action"]);
            Assert.AreEqual("Logout", result3.RouteValues["action"]);
            Assert.AreEqual("Logout", result4.RouteValues["action"]);
            Assert.AreEqual("Logout", result5.RouteValues["action"]);
            Assert.AreEqual("Logout", result9.RouteValues["action"]);
            Assert.AreEqual("Logout", result8.RouteValues["action"]);
            
        }

        [TestMethod]
        public void Ask_For_UserSessionOKAndErrorEntityGestioHospitalariaManagerRepository()
        {
            // The setup matches the previous test, but with the session value 3 the asserts expect
            // a Logout redirect and also a message in Session["ErrorMes"].
            var controller = new FrequenciaController(new InMemoryGestioHospitalariaRepository()) as FrequenciaController;
            var testControllerBuilder = new TestControllerBuilder();

            testControllerBuilder.InitializeController(controller);

            Frequencia Frequencia = Auxiliar.Auxiliar.GetFrequenciaID_1();

            //Act Fals
            controller.HttpContext.Session["IDTipusEmpleat"] = 3;
            // The asserts follow each call instead of being gathered at the end. Every action
            // writes ErrorMes again, so checking only once would hide which action failed to set
            // it.
            var result = controller.Index(null, null, null, 0) as RedirectToRouteResult;
            Assert.AreEqual("Logout", result.RouteValues["action"]);
            // Every action in this test must record the same conversion error in
            // Session["ErrorMes"], so the controller evidently casts the injected repository to
            // EntityGestioHospitalariaManagerRepository; the text is Mono's runtime message.
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);
            var result11 = controller.Details(0) as RedirectToRouteResult;
            Assert.AreEqual("Logout", result11.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);
            var result21 = controller.Create() as RedirectToRouteResult;
            Assert.AreEqual("Logout", result21.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);
            var result31 = controller.Create(Frequencia) as RedirectToRouteResult;
            Assert.AreEqual("Logout", result31.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);
            var result41 = controller.Edit(0) as RedirectToRouteResult;
            Assert.AreEqual("Logout", result41.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);
            var result51 = controller.Edit(Frequencia) as RedirectToRouteResult;
            Assert.AreEqual("Logout", result51.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);
            var result91 = controller.Delete(0) as RedirectToRouteResult;
            Assert.AreEqual("Logout", result91.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);
            // DeleteConfirmed receives only the helper entity's ID_Frequencia, not the entity
            // itself.
            var result81 = controller.DeleteConfirmed(Frequencia.ID_Frequencia) as RedirectToRouteResult;
            Assert.AreEqual("Logout", result81.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

        }

        /// <summary>
        /// Builds a controller for the *Test actions. The ControllerContext ties the controller to
        /// a request made from a MockHttpContext and empty RouteData, so controller code can reach
        /// HttpContext and User without a web server.
        /// </summary>
        private static FrequenciaController GetFrequenciaController(
            IGestioHospitalariaRepository repository)
        {
            // Normal path
            FrequenciaController controller = new FrequenciaController(repository);
            controller.ControllerContext = new ControllerContext
            {
                Controller = controller,
                RequestContext = new RequestContext(new MockHttpContext(), new RouteData())
            };

            return controller;
        }

        /// <summary>
        /// Overrides only User. Every other HttpContextBase member keeps its base implementation,
        /// which throws NotImplementedException, so code run through this context must not touch
        /// Session, Request or Response.
        /// </summary>
        private class MockHttpContext : HttpContextBase
        {
            /// <summary>
            /// A GenericIdentity with a non-empty name counts as authenticated. The null roles
            /// leave the principal in no role, so IsInRole returns false for any role.
            /// </summary>
            private readonly IPrincipal _user = new GenericPrincipal(
                new GenericIdentity("someUser"), null /* roles */);

            /// <summary>
            /// The getter always returns the fixed principal. The setter hands values to the base
            /// class and never changes what the getter returns.
            /// </summary>
            public override IPrincipal User
            {
                get
                {
                    return _user;
                }
                set
                {
                    base.User = value;
                }
            }
        }
    }
}

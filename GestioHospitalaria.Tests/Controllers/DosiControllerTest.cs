/*
 * Unit tests for DosiController run against an in-memory repository. Most tests build the
 * controller through GetDosiController, which attaches a ControllerContext with a fake HttpContext
 * so the *Test action variants can run without a web server. They check the ViewBag message, the
 * model handed to the view, or the redirect target. Failure paths are forced either by adding a
 * model-state error before the call or by setting the repository's ExceptionToThrow. The two
 * session tests instead use MvcContrib's TestControllerBuilder so that a session exists, store
 * IDTipusEmpleat in it, and expect every real action to redirect to Logout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GestioHospitalaria.Controllers;
using GestioHospitalaria.Models;
using GestioHospitalaria.Auxiliar;
using GestioHospitalaria.Tests.Models;
using MvcContrib.TestHelper;
using System.Web.Mvc;
using System.Collections;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System.Web;
using System.Security.Principal;


namespace GestioHospitalaria.Tests.Controllers
{
    /// <summary>
    /// Each test creates its own repository and controller, so no state is shared between tests and
    /// they can run in any order.
    /// </summary>
    [TestClass]
    public class DosiControllerTest
    {
        /// <summary>
        /// IndexListTest is called here with an empty repository, and only the ViewBag message is
        /// checked.
        /// </summary>
        [TestMethod]
        public void Index_Get_AsksForIndexViewMessage()
        {
            // Arrange
            var controller = GetDosiController(new InMemoryGestioHospitalariaRepository());
            // Act
            ViewResult result = controller.IndexListTest();

            // Assert
            Assert.AreEqual("Index List Test", result.ViewBag.Message);
        }

        [TestMethod]
        public void Index_Get_RetrievesAllDosiFromRepository()
        {
            // Arrange
            Dosi a1 = Auxiliar.Auxiliar.GetDosiF(1);
            // Arrange
            var repository = new InMemoryGestioHospitalariaRepository();
            // The entity is added before the action runs so that it can appear in the model the
            // view receives.
            repository.AddDosi(a1);
            var controller = GetDosiController(repository);

            // Act
            ViewResult result = controller.IndexListTest();

            // The cast throws InvalidCastException if the view's model is not an
            // IEnumerable<Dosi>, which fails the test. CollectionAssert.Contains compares with
            // Equals.
            IEnumerable<Dosi> a = (IEnumerable<Dosi>)result.ViewData.Model;

            // Assert
            CollectionAssert.Contains(a.ToList(), a1);
        }

        [TestMethod]
        public void Create_Post_PutsValidElementIntoRepository()
        {
            // Arrange
            var repository = new InMemoryGestioHospitalariaRepository();
            // The test keeps its own reference to the repository so it can inspect it after
            // CreateTest.
            var controller = GetDosiController(repository);
            Dosi dosi = Auxiliar.Auxiliar.GetDosiID_1();

            // Act
            controller.CreateTest(dosi);

            // The entity is read back from the repository rather than from the view, so this
            // checks that it was stored.
            var dosis = repository.GetAllDosi();

            // Assert
            Assert.IsTrue(dosis.Contains(dosi));
        }

        [TestMethod]
        public void Create_Post_ReturnsRedirectOnSuccess()
        {
            // Arrange
            var controller = GetDosiController(new InMemoryGestioHospitalariaRepository());
            // With `as`, a ViewResult from CreateTest becomes null, and reading RouteValues then
            // throws NullReferenceException, so a failed create shows up as a test error.
            Dosi dosi = Auxiliar.Auxiliar.GetDosiID_1();

            // Act
            RedirectToRouteResult result =
                controller.CreateTest(dosi)
                as RedirectToRouteResult;

            // Assert
            Assert.AreEqual("IndexListTest", result.RouteValues["action"]);
        }

        [TestMethod]
        public void Create_Post_ReturnsViewIfModelStateIsNotValid()
        {
            // Arrange
            var controller = GetDosiController(new InMemoryGestioHospitalariaRepository());
            // An error under the empty key makes ModelState.IsValid false before the action runs,
            // which simulates failed model binding. Because of that, the data from GetDosiF(1)
            // never has to be valid.
            controller.ModelState.AddModelError("", "mock error message");
            Dosi dosi = Auxiliar.Auxiliar.GetDosiF(1);

            // Act
            var result = (ViewResult)controller.CreateTest(dosi);

            // Assert
            Assert.AreEqual("Error en la creació", result.ViewBag.Message);
        }

        [TestMethod]
        public void Create_Post_ReturnsViewIfRepositoryThrowsException()
        {
            // Arrange
            var repository = new InMemoryGestioHospitalariaRepository();
            var exception = new Exception();
            // The test expects the repository to throw this exception during the write and the
            // controller to catch it and return the view instead of propagating it.
            repository.ExceptionToThrow = exception;

            var controller = GetDosiController(repository);

            Dosi dosi = Auxiliar.Auxiliar.GetDosiID_1();

            // Act
            var result =
                (ViewResult)controller.CreateTest(dosi);

            Assert.AreEqual("Error en la creació", result.ViewBag.Message);

            // The indexer returns null when the key is missing, which IsNotNull guards against;
            // the controller is expected to record the caught exception under the empty key.
            var modelState = result.ViewData.ModelState[""];

            Assert.IsNotNull(modelState);
            Assert.IsTrue(modelState.Errors.Any());
            // Exception does not override Equals, so this is a reference comparison: it proves the
            // original instance was stored.
            Assert.AreEqual(exception, modelState.Errors[0].Exception);
        }


        /// <summary>
        /// The result is cast to ViewResult, so a redirect from the GET edit would throw
        /// InvalidCastException. Id 1 is requested from an empty repository, and only the message
        /// "Entrada Edició" is checked.
        /// </summary>
        [TestMethod]
        public void Edit_Get_ReturnsRedirectOnSuccess()
        {
            // Arrange
            var controller = GetDosiController(new InMemoryGestioHospitalariaRepository());

            // Act
            var result =
                (ViewResult)controller.EditTest(1);

            Assert.AreEqual("Entrada Edició", result.ViewBag.Message);

        }

        [TestMethod]
        public void Edit_Post_ReturnsRedirectOnSuccess()
        {
            // Arrange
            var controller = GetDosiController(new InMemoryGestioHospitalariaRepository());
            // The repository is empty, so this expects the redirect whether or not an entity with
            // this ID already exists.
            Dosi dosi = Auxiliar.Auxiliar.GetDosiID_1();

            // Act
            RedirectToRouteResult result =
                controller.EditTest(dosi)
                as RedirectToRouteResult;

            // Assert
            Assert.AreEqual("IndexListTest", result.RouteValues["action"]);
        }

        [TestMethod]
        public void Edit_Post_ReturnsViewIfModelStateIsNotValid()
        {
            // Arrange
            var controller = GetDosiController(new InMemoryGestioHospitalariaRepository());
            // The same pre-set model-state error as in the create test, which leads the edit
            // action to its own error message.
            controller.ModelState.AddModelError("", "mock error message");

            Dosi dosi = Auxiliar.Auxiliar.GetDosiF(1);

            // Act
            var result = (ViewResult)controller.EditTest(dosi);

            // Assert
            Assert.AreEqual("Error en la Edició", result.ViewBag.Message);
        }


        [TestMethod]
        public void Edit_Post_ReturnsViewIfRepositoryThrowsException()
        {
            // Arrange
            var repository = new InMemoryGestioHospitalariaRepository();
            var exception = new Exception();
            // The same exception mechanism as the create test; only the expected ViewBag message
            // differs.
            repository.ExceptionToThrow = exception;

            var controller = GetDosiController(repository);

            Dosi dosi = Auxiliar.Auxiliar.GetDosiID_1();

            // Act
            var result =
                (ViewResult)controller.EditTest(dosi);

            Assert.AreEqual("Error en la Edició", result.ViewBag.Message);

            var modelState = result.ViewData.ModelState[""];

            Assert.IsNotNull(modelState);
            Assert.IsTrue(modelState.Errors.Any());
            Assert.AreEqual(exception, modelState.Errors[0].Exception);
        }

        /// <summary>
        /// The GET delete with id 1 on an empty repository is cast to ViewResult and expected to
        /// carry the message "Eliminació".
        /// </summary>
        [TestMethod]
        public void Delete_Get_ReturnsRedirectOnSuccess()
        {
            // Arrange
            var controller = GetDosiController(new InMemoryGestioHospitalariaRepository());

            // Act
            var result =
                (ViewResult)controller.DeleteTest(1);

            Assert.AreEqual("Eliminació", result.ViewBag.Message);

        }

        [TestMethod]
        public void Delete_Post_ReturnsRedirectOnSuccess()
        {
            // Arrange
            var controller = GetDosiController(new InMemoryGestioHospitalariaRepository());
            // DeleteTest with an entity argument is the POST overload; it is expected to redirect
            // to IndexListTest.
            Dosi dosi = Auxiliar.Auxiliar.GetDosiID_1();

            // Act
            RedirectToRouteResult result =
                controller.DeleteTest(dosi)
                as RedirectToRouteResult;

            // Assert
            Assert.AreEqual("IndexListTest", result.RouteValues["action"]);
        }

        [TestMethod]
        public void Delete_Post_ReturnsViewIfModelStateIsNotValid()
        {
            // Arrange
            var controller = GetDosiController(new InMemoryGestioHospitalariaRepository());
            // An invalid model state is expected to make the delete POST return the view with its
            // error message.
            controller.ModelState.AddModelError("", "mock error message");

            Dosi dosi = Auxiliar.Auxiliar.GetDosiF(1);

            // Act
            var result = (ViewResult)controller.DeleteTest(dosi);

            // Assert
            Assert.AreEqual("Error en l'eliminació", result.ViewBag.Message);
        }

        /// <summary>
        /// This test calls the real actions, which read the session, instead of the *Test variants.
        /// A session value of 5 for IDTipusEmpleat is expected to be refused by every action.
        /// </summary>
        [TestMethod]
        public void Ask_For_UserSessionNoOK()
        {
            // Arrange
            DosiController controller = new DosiController(new InMemoryGestioHospitalariaRepository());
            // InitializeController replaces the ControllerContext with MvcContrib fakes that
            // include a writable session. MockHttpContext cannot serve here because it does not
            // override Session, and HttpContextBase members that are not overridden throw
            // NotImplementedException.
            var builder = new TestControllerBuilder();
            builder.InitializeController(controller);

            Dosi dosi = Auxiliar.Auxiliar.GetDosiID_1();

            // This must come after InitializeController, because the session only exists from that
            // point.
            controller.HttpContext.Session["IDTipusEmpleat"] = 5;

            // Act
            RedirectToRouteResult result = controller.Index(null, null, null, 0)
                as RedirectToRouteResult;

            // The id 0 does not matter: the session check is expected to reject the call before
            // any lookup.
            RedirectToRouteResult result1 = controller.Details(0)
                as RedirectToRouteResult;

            RedirectToRouteResult result2 = controller.Create()
                as RedirectToRouteResult;

            RedirectToRouteResult result3 = controller.Create(dosi)
                as RedirectToRouteResult;

            RedirectToRouteResult result4 = controller.Edit(0)
                as RedirectToRouteResult;

            RedirectToRouteResult result5 = controller.Edit(dosi)
                as RedirectToRouteResult;

            RedirectToRouteResult result6 = controller.Delete(0)
                as RedirectToRouteResult;

            // DeleteConfirmed is the POST of Delete, and it must refuse the session too.
            RedirectToRouteResult result7 = controller.DeleteConfirmed(dosi.ID_Dosi)
                as RedirectToRouteResult;
            // Assert
            Assert.AreEqual("Logout", result.RouteValues["action"]);
            // Each action is asserted separately, so a single action without the session check
            // fails the test. A non-redirect result becomes null and makes RouteValues throw.
            Assert.AreEqual("Logout", result1.RouteValues["action"]);
            Assert.AreEqual("Logout", result2.RouteValues["action"]);
            Assert.AreEqual("Logout", result3.RouteValues["action"]);
            Assert.AreEqual("Logout", result4.RouteValues["action"]);
            Assert.AreEqual("Logout", result5.RouteValues["action"]);
            Assert.AreEqual("Logout", result6.RouteValues["action"]);
            Assert.AreEqual("Logout", result7.RouteValues["action"]);
        }

        /// <summary>
        /// With a session value of 3, the test expects each action to hit a cast failure, store its
        /// message in ErrorMes and redirect to Logout.
        /// </summary>
        [TestMethod]
        public void Ask_For_UserSessionOKAndErrorEntityGestioHospitalariaManagerRepository()
        {
            // Arrange
            DosiController controller = new DosiController(new InMemoryGestioHospitalariaRepository());
            var builder = new TestControllerBuilder();
            builder.InitializeController(controller);

            Dosi dosi = Auxiliar.Auxiliar.GetDosiID_1();

            // The value is stored as a boxed int.
            controller.HttpContext.Session["IDTipusEmpleat"] = 3;

            // Act
            RedirectToRouteResult result = controller.Index(null, null, null, 0)
                as RedirectToRouteResult;

            Assert.AreEqual("Logout", result.RouteValues["action"]);
            // The expected text is the runtime's cast message as Mono words it; on a runtime with
            // another language the text differs and the test fails.
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

            // The Logout redirect and ErrorMes are checked after every call rather than once at
            // the end.
            RedirectToRouteResult result1 = controller.Details(0)
                as RedirectToRouteResult;

            Assert.AreEqual("Logout", result1.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

            RedirectToRouteResult result2 = controller.Create()
                as RedirectToRouteResult;

            Assert.AreEqual("Logout", result2.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

            RedirectToRouteResult result3 = controller.Create(dosi)
                as RedirectToRouteResult;

            Assert.AreEqual("Logout", result3.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

            RedirectToRouteResult result4 = controller.Edit(0)
                as RedirectToRouteResult;

            Assert.AreEqual("Logout", result4.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

            RedirectToRouteResult result5 = controller.Edit(dosi)
                as RedirectToRouteResult;

            Assert.AreEqual("Logout", result5.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

            RedirectToRouteResult result6 = controller.Delete(0)
                as RedirectToRouteResult;

            Assert.AreEqual("Logout", result6.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);


            // DeleteConfirmed takes an id, so the ID of the sample entity is passed instead of the
            // entity itself.
            RedirectToRouteResult result7 = controller.DeleteConfirmed(dosi.ID_Dosi)
                as RedirectToRouteResult;

            Assert.AreEqual("Logout", result7.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

        }


        #region Helpers

        /// <summary>
        /// Builds a controller over the given repository. Its RequestContext carries
        /// MockHttpContext and empty RouteData, which is enough for actions that read
        /// HttpContext.User, but not for ones that use Session.
        /// </summary>
        private static DosiController GetDosiController(IGestioHospitalariaRepository repository)
        {
            // dummy controller
            DosiController controller = new DosiController(repository);

            // http://stackoverflow.com/questions/4293936/asp-net-mvc-tdd-controller-referencing-httpcontext
            controller.ControllerContext = new ControllerContext
            {
                Controller = controller,
                RequestContext = new System.Web.Routing.RequestContext(
                    new MockHttpContext(), new System.Web.Routing.RouteData())
            };

            // The caller keeps its own reference to the repository it passed in, so it can inspect
            // stored data after the action.
            return controller;
        }
        /// <summary>
        /// Only User is overridden; every other HttpContextBase member keeps its base behavior.
        /// </summary>
        private class MockHttpContext : HttpContextBase
        {
            /// <summary>
            /// With null roles, IsInRole returns false for any role, so the principal is
            /// authenticated but belongs to no role.
            /// </summary>
            private readonly IPrincipal _user = new GenericPrincipal(
                new GenericIdentity("someUser"), null);
            public override IPrincipal User
            {
                get
                {
                    return _user;
                }
                // The setter defers to HttpContextBase, whose setter throws
                // NotImplementedException, so the user cannot be replaced and the getter keeps
                // returning _user.
                set
                {
                    base.User = value;
                }
            }
        }
        #endregion
    }
}

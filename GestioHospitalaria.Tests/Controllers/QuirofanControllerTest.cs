/*
 * Unit tests for QuirofanController, each run against a fresh InMemoryGestioHospitalariaRepository
 * so no test sees another's data. Most tests call the controller's *Test actions (IndexListTest,
 * CreateTest, EditTest, DeleteTest) through GetQuirofanController, which gives the controller a
 * ControllerContext over MockHttpContext and empty RouteData. They check ViewBag messages,
 * redirects back to IndexListTest and errors recorded in ModelState. Failure paths come from
 * pre-loading a ModelState error or from setting ExceptionToThrow on the repository. The session
 * tests use MvcContrib's TestControllerBuilder instead, because they need a working
 * HttpContext.Session, and expect every production action to end in a redirect to Logout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using GestioHospitalaria.Controllers;
using GestioHospitalaria.Models;
using GestioHospitalaria.Tests.Models;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using MvcContrib.TestHelper;
using GestioHospitalaria.Auxiliar;

namespace GestioHospitalaria.Tests.Controllers
{
    /// <summary>
    /// MSTest creates a new instance for each test method, and no field is shared, so tests can run
    /// in any order.
    /// </summary>
    [TestClass]
    public class QuirofanControllerTest
    {
        #region "TESTS Proves inicials"

        /// <summary>
        /// The ViewBag message alone tells apart which view IndexListTest produced, even with an
        /// empty repository.
        /// </summary>
        [TestMethod]
        public void Index_Get_AsksForIndexViewMessage()
        {
            // Arrange
            QuirofanController controller = GetQuirofanController(new InMemoryGestioHospitalariaRepository());

            // Act
            ViewResult result = controller.IndexListTest();

            // Assert
            Assert.AreEqual("Index List Test", result.ViewBag.Message);
        }

        /// <summary>
        /// The list action must pass the repository contents to the view as its model.
        /// </summary>
        [TestMethod]
        public void Index_Get_RetrievesAllQuirofanFromRepository()
        {
            // Arrange
            Quirofan testQ1 = Auxiliar.Auxiliar.GetQuirofanF(1);

            // Seeding happens before the controller is built, so the controller reads a repository
            // that already holds the record.
            InMemoryGestioHospitalariaRepository repository = new InMemoryGestioHospitalariaRepository();
            repository.AddQuirofan(testQ1);

            QuirofanController controller = GetQuirofanController(repository);

            // Act
            ViewResult result = controller.IndexListTest();

            // Assert
            IEnumerable<Quirofan> viewData = (IEnumerable<Quirofan>)result.ViewData.Model;
            // The model is cast to IEnumerable<Quirofan> and materialised with ToList, because
            // CollectionAssert works on an ICollection.
            CollectionAssert.Contains(viewData.ToList(), testQ1);
        }

        /// <summary>
        /// The test checks the repository afterwards, not the action's result, so it proves the
        /// controller really stored the element.
        /// </summary>
        [TestMethod]
        public void Create_Post_PutsValidElementIntoRepository()
        {
            InMemoryGestioHospitalariaRepository repository = new InMemoryGestioHospitalariaRepository();
            QuirofanController controller = GetQuirofanController(repository);

            // Act
            Quirofan TestQ1 = Auxiliar.Auxiliar.GetQuirofanID_1();
            // The returned ActionResult is ignored here; redirect behaviour is covered by
            // Create_Post_ReturnsRedirectOnSuccess.
            controller.CreateTest(TestQ1);

            // Assert
            IEnumerable<Quirofan> result = repository.GetAllQuirofan();
            // The very instance passed to CreateTest is looked up, so the check passes even if
            // Quirofan compares by reference.
            Assert.IsTrue(result.Contains(TestQ1));
        }

        #endregion

        #region "TESTS CRUD inicials"

        /// <summary>
        /// A successful create must redirect to the IndexListTest action, read from the "action"
        /// route value.
        /// </summary>
        [TestMethod]
        public void Create_Post_ReturnsRedirectOnSuccess()
        {
            // Arrange
            QuirofanController controller = GetQuirofanController(new InMemoryGestioHospitalariaRepository());

            // Act
            Quirofan testQ1 = Auxiliar.Auxiliar.GetQuirofanID_1();
            // The direct cast throws InvalidCastException, failing the test, if the action returns
            // a view instead of a redirect.
            RedirectToRouteResult redirectToRouteResult = (RedirectToRouteResult)controller.CreateTest(testQ1);

            // Assert
            Assert.AreEqual("IndexListTest", redirectToRouteResult.RouteValues["action"]);
        }

        /// <summary>
        /// With invalid model state, the create action must return a view carrying an error message
        /// instead of redirecting.
        /// </summary>
        [TestMethod]
        public void Create_Post_ReturnsViewIfModelStateIsNotValid()
        {
            // Arrange
            QuirofanController controller = GetQuirofanController(new InMemoryGestioHospitalariaRepository());
            // A model-level error makes ModelState.IsValid false before the action runs, without
            // depending on any validation attributes of Quirofan.
            controller.ModelState.AddModelError("", "mock error message");

            // Act
            Quirofan testQ1 = Auxiliar.Auxiliar.GetQuirofanF(1);
            // Casting to ViewResult also asserts that no redirect happened.
            ViewResult result = (ViewResult)controller.CreateTest(testQ1);

            // Assert
            Assert.AreEqual("Error en la creació", result.ViewBag.Message);
        }

        /// <summary>
        /// A repository failure during create must be caught and reported in ModelState, not
        /// propagated out of the action.
        /// </summary>
        [TestMethod]
        public void Create_Post_ReturnsViewIfRepositoryThrowsException()
        {
            // Arrange
            InMemoryGestioHospitalariaRepository repository = new InMemoryGestioHospitalariaRepository();
            Exception exceptionToThrow = new Exception();
            // Setting ExceptionToThrow makes the in-memory repository throw this instance, keeping
            // the reference for the later identity check.
            repository.ExceptionToThrow = exceptionToThrow;
            QuirofanController controller = GetQuirofanController(repository);

            // Act
            Quirofan testQ1 = Auxiliar.Auxiliar.GetQuirofanID_1();
            ViewResult result = (ViewResult)controller.CreateTest(testQ1);

            // Assert
            Assert.AreEqual("Error en la creació", result.ViewBag.Message);
            // The controller is expected to record the caught exception under the model-level key
            // of ModelState.
            ModelState modelState = result.ViewData.ModelState[""];
            Assert.IsNotNull(modelState);
            Assert.IsTrue(modelState.Errors.Any());
            // AreEqual on an Exception compares the same instance, so the controller must store
            // the original exception, not a wrapped or new one.
            Assert.AreEqual(exceptionToThrow, modelState.Errors[0].Exception);
        }

        /// <summary>
        /// The GET edit action for id 1 must return a view with the edit-entry message even though
        /// the repository is empty.
        /// </summary>
        [TestMethod]
        public void Edit_Get_ReturnsRedirectOnSuccess()
        {
            // Arrange
            QuirofanController controller = GetQuirofanController(new InMemoryGestioHospitalariaRepository());

            // Act
            ViewResult result = (ViewResult)controller.EditTest(1);

            // Assert
            Assert.AreEqual("Entrada Edició", result.ViewBag.Message);
        }

        /// <summary>
        /// A valid edit must redirect to IndexListTest, like a successful create.
        /// </summary>
        [TestMethod]
        public void Edit_Post_ReturnsRedirectOnSuccess()
        {
            // Arrange
            QuirofanController controller = GetQuirofanController(new InMemoryGestioHospitalariaRepository());

            // Act
            Quirofan testQ1 = Auxiliar.Auxiliar.GetQuirofanID_1();
            // Edit has an id overload and a Quirofan overload; passing the entity selects the POST
            // path.
            RedirectToRouteResult redirectToRouteResult = (RedirectToRouteResult)controller.EditTest(testQ1);

            // Assert
            Assert.AreEqual("IndexListTest", redirectToRouteResult.RouteValues["action"]);
        }

        /// <summary>
        /// Invalid model state on edit must yield a view with the edit error message.
        /// </summary>
        [TestMethod]
        public void Edit_Post_ReturnsViewIfModelStateIsNotValid()
        {
            // Arrange
            QuirofanController controller = GetQuirofanController(new InMemoryGestioHospitalariaRepository());
            controller.ModelState.AddModelError("", "mock error message");

            // Act
            Quirofan testQ1 = Auxiliar.Auxiliar.GetQuirofanF(1);
            // As in the create case, the cast to ViewResult doubles as a check that the action did
            // not redirect.
            ViewResult result = (ViewResult)controller.EditTest(testQ1);

            // Assert
            Assert.AreEqual("Error en la Edició", result.ViewBag.Message);
        }

        /// <summary>
        /// A repository exception during edit must be caught and stored in ModelState with the
        /// original exception.
        /// </summary>
        [TestMethod]
        public void Edit_Post_ReturnsViewIfRepositoryThrowsException()
        {
            // Arrange
            InMemoryGestioHospitalariaRepository repository = new InMemoryGestioHospitalariaRepository();
            Exception exceptionToThrow = new Exception();
            repository.ExceptionToThrow = exceptionToThrow;
            QuirofanController controller = GetQuirofanController(repository);

            // Act
            Quirofan testQ1 = Auxiliar.Auxiliar.GetQuirofanID_1();
            ViewResult result = (ViewResult)controller.EditTest(testQ1);

            // Assert
            Assert.AreEqual("Error en la Edició", result.ViewBag.Message);
            // The same three checks as the create case: an entry exists, it holds errors, and its
            // first error carries the thrown exception.
            ModelState modelState = result.ViewData.ModelState[""];
            Assert.IsNotNull(modelState);
            Assert.IsTrue(modelState.Errors.Any());
            Assert.AreEqual(exceptionToThrow, modelState.Errors[0].Exception);
        }

        /// <summary>
        /// The GET delete action for id 1 must return a view with the deletion message, with no
        /// data in the repository.
        /// </summary>
        [TestMethod]
        public void Delete_Get_ReturnsRedirectOnSuccess()
        {
            //Arrange
            QuirofanController controller = GetQuirofanController(new InMemoryGestioHospitalariaRepository());

            //Act
            ViewResult result = (ViewResult)controller.DeleteTest(1);

            //Assert
            Assert.AreEqual("Eliminació", result.ViewBag.Message);
        }

        /// <summary>
        /// Posting an entity to DeleteTest must redirect to IndexListTest on success.
        /// </summary>
        [TestMethod]
        public void Delete_Post_ReturnsRedirectOnSuccess()
        {
            // Arrange
            QuirofanController controller = GetQuirofanController(new InMemoryGestioHospitalariaRepository());

            // Act
            Quirofan testQ1 = Auxiliar.Auxiliar.GetQuirofanID_1();
            // The entity overload of DeleteTest is the POST path; the int overload is the GET path
            // tested above.
            RedirectToRouteResult result = (RedirectToRouteResult)controller.DeleteTest(testQ1);

            // Assert
            Assert.AreEqual("IndexListTest", result.RouteValues["action"]);
        }

        /// <summary>
        /// Invalid model state on delete must return a view with the deletion error message.
        /// </summary>
        [TestMethod]
        public void Delete_Post_ReturnsViewIfModelStateIsNotValid()
        {
            // Arrange
            QuirofanController controller = GetQuirofanController(new InMemoryGestioHospitalariaRepository());
            controller.ModelState.AddModelError("", "mock error message");

            // Act
            Quirofan testQ1 = Auxiliar.Auxiliar.GetQuirofanF(1);
            // Only the message is asserted here; no repository exception case is tested for
            // delete.
            ViewResult result = (ViewResult)controller.DeleteTest(testQ1);

            // Assert
            Assert.AreEqual("Error en l'eliminació", result.ViewBag.Message);
        }

        #endregion

        #region "Ask For Session"

        /// <summary>
        /// A session value of 5 for IDTipusEmpleat must be refused by all eight production actions,
        /// each answering with a redirect to Logout.
        /// </summary>
        [TestMethod]
        public void Ask_For_UserSessionNoOK()
        {
            QuirofanController controller = new QuirofanController(new InMemoryGestioHospitalariaRepository());
            // TestControllerBuilder supplies a controller context with a usable Session, which
            // MockHttpContext does not, since it overrides only User.
            TestControllerBuilder builder = new TestControllerBuilder();
            builder.InitializeController(controller);
            Quirofan testQ1 = Auxiliar.Auxiliar.GetQuirofanID_1();

            // The value is stored as a boxed int, so the controller's session check sees an int,
            // not a string.
            controller.HttpContext.Session["IDTipusEmpleat"] = 5;

            // Each result is cast to RedirectToRouteResult, so any action that returns a view
            // instead fails the test at the cast.
            RedirectToRouteResult result1 = (RedirectToRouteResult)controller.Index(null, null, null, 0);
            RedirectToRouteResult result2 = (RedirectToRouteResult)controller.Details(0);
            RedirectToRouteResult result3 = (RedirectToRouteResult)controller.Create();
            RedirectToRouteResult result4 = (RedirectToRouteResult)controller.Create(testQ1);
            RedirectToRouteResult result5 = (RedirectToRouteResult)controller.Edit(0);
            RedirectToRouteResult result6 = (RedirectToRouteResult)controller.Edit(testQ1);
            RedirectToRouteResult result7 = (RedirectToRouteResult)controller.Delete(0);
            // DeleteConfirmed is the POST of Delete, and it must refuse the session too.
            RedirectToRouteResult result8 = (RedirectToRouteResult)controller.DeleteConfirmed(testQ1.ID_Quirofan);
            Assert.AreEqual("Logout", result1.RouteValues["action"]);
            Assert.AreEqual("Logout", result2.RouteValues["action"]);
            Assert.AreEqual("Logout", result3.RouteValues["action"]);
            Assert.AreEqual("Logout", result4.RouteValues["action"]);
            Assert.AreEqual("Logout", result5.RouteValues["action"]);
            Assert.AreEqual("Logout", result6.RouteValues["action"]);
            Assert.AreEqual("Logout", result7.RouteValues["action"]);
            Assert.AreEqual("Logout", result8.RouteValues["action"]);
        }

        /// <summary>
        /// With an accepted session value, each action gets past the session check but still must
        /// fail and redirect to Logout, leaving the error text in Session["ErrorMes"].
        /// </summary>
        [TestMethod]
        public void Ask_For_UserSessionOKAndErrorEntityGestioHospitalariaManagerRepository()
        {
            QuirofanController controller = new QuirofanController(new InMemoryGestioHospitalariaRepository());
            TestControllerBuilder builder = new TestControllerBuilder();
            builder.InitializeController(controller);
            Quirofan testQ1 = Auxiliar.Auxiliar.GetQuirofanID_1();

            // The value 1 is the one this test expects the controller to accept, unlike 5 in the
            // previous test.
            controller.HttpContext.Session["IDTipusEmpleat"] = 1;
            RedirectToRouteResult result1 = (RedirectToRouteResult)controller.Index(null, null, null, 0);
            Assert.AreEqual("Logout", result1.RouteValues["action"]);
            // The expected text is the runtime's message (Mono's) for a failed cast from the
            // in-memory repository to EntityGestioHospitalariaManagerRepository.
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);
            // ErrorMes is checked after every call, because each action must catch the failure on
            // its own and write the message to the session.
            RedirectToRouteResult result2 = (RedirectToRouteResult)controller.Details(0);
            Assert.AreEqual("Logout", result2.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);
            RedirectToRouteResult result3 = (RedirectToRouteResult)controller.Create();
            Assert.AreEqual("Logout", result3.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);
            RedirectToRouteResult result4 = (RedirectToRouteResult)controller.Create(testQ1);
            Assert.AreEqual("Logout", result4.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);
            RedirectToRouteResult result5 = (RedirectToRouteResult)controller.Edit(0);
            Assert.AreEqual("Logout", result5.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);
            RedirectToRouteResult result6 = (RedirectToRouteResult)controller.Edit(testQ1);
            Assert.AreEqual("Logout", result6.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);
            RedirectToRouteResult result7 = (RedirectToRouteResult)controller.Delete(0);
            Assert.AreEqual("Logout", result7.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);
            RedirectToRouteResult result8 = (RedirectToRouteResult)controller.DeleteConfirmed(testQ1.ID_Quirofan);
            Assert.AreEqual("Logout", result8.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);
        }

        #endregion

        #region Tools
        /// <summary>
        /// Builds a controller whose context suits the *Test actions: it has a user and route data
        /// but no session.
        /// </summary>
        private static QuirofanController GetQuirofanController(IGestioHospitalariaRepository repository)
        {
            QuirofanController quirofanController = new QuirofanController(repository);
            // Without a ControllerContext, properties such as HttpContext, User and
            // ModelState-backed results have no request to read from; empty RouteData gives the
            // controller a routing context without matched values.
            quirofanController.ControllerContext = new ControllerContext()
            {
                Controller = quirofanController,
                RequestContext = new RequestContext(new MockHttpContext(), new RouteData())
            };

            return quirofanController;
        }

        /// <summary>
        /// Minimal HttpContextBase: only User is overridden, so any other member the controller
        /// touched would fall back to the base class.
        /// </summary>
        private class MockHttpContext : HttpContextBase
        {
            /// <summary>
            /// GenericPrincipal with null roles gives an authenticated-looking identity that
            /// belongs to no role.
            /// </summary>
            private readonly IPrincipal _user = new GenericPrincipal(new GenericIdentity("someUser"), null);
            /// <summary>
            /// The getter always returns the fixed principal, so code reading User gets the same
            /// user on every call.
            /// </summary>
            public override IPrincipal User
            {
                get
                {
                    return this._user;
                }
                // A value set here is passed to the base class and never read back by the getter.
                set
                {
                    base.User = value;
                }
            }
        }

        #endregion
    }
}

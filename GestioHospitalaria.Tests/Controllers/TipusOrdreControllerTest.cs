/*
 * Unit tests for TipusOrdreController, in two styles. The "...Test" actions run on a controller
 * built by GetTipusOrdreController over an InMemoryGestioHospitalariaRepository and a minimal
 * mocked HttpContext; their tests check ViewBag messages, the list model and redirect targets. The
 * regular actions run on a controller prepared by MvcContrib's TestControllerBuilder, which
 * supplies a working Session, and their tests check the redirect to Logout and the "ErrorMes"
 * session entry. Setting the repository's ExceptionToThrow simulates a storage failure, which the
 * controller is expected to record in ModelState. Every test creates its own repository and
 * controller, so no state passes between tests.
 */
using GestioHospitalaria.Controllers;
using GestioHospitalaria.Models;
using GestioHospitalaria.Tests.Models;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using GestioHospitalaria.Auxiliar;
using MvcContrib.TestHelper;

namespace GestioHospitalaria.Tests.Controllers
{
    [TestClass]
    public class TipusOrdreControllerTest
    {
        /// <summary>
        /// Only the ViewBag message is checked, so a repository with nothing added is enough here.
        /// </summary>
        [TestMethod]
        public void Index_Get_AsksForIndexViewMessage()
        {
            // arrange
            TipusOrdreController controller = GetTipusOrdreController(new InMemoryGestioHospitalariaRepository());

            // act
            ViewResult result = controller.IndexListTest() as ViewResult;

            // assert
            Assert.AreEqual("Index List Test", result.ViewBag.Message);
        }

        [TestMethod]
        public void Index_Get_RetrievesAllTipusOrdreFromRepository()
        {
            // arrange
            TipusOrdre element1 = Auxiliar.Auxiliar.GetTipusOrdreF(1);

            // The element is added before the controller is built, so IndexListTest can read it as
            // part of its model.
            InMemoryGestioHospitalariaRepository repository = new InMemoryGestioHospitalariaRepository();
            repository.AddTipusOrdre(element1);

            TipusOrdreController controller = GetTipusOrdreController(repository);

            // act
            ViewResult result = controller.IndexListTest() as ViewResult;
            // The model is cast to IEnumerable<TipusOrdre>; a different model type makes the test
            // fail with an InvalidCastException rather than an assertion message.
            var viewData = (System.Collections.Generic.IEnumerable<TipusOrdre>)result.ViewData.Model;

            // assert
            CollectionAssert.Contains(viewData.ToList(), element1);
        }

        [TestMethod]
        public void Create_Post_PutsValidElementIntoRepository()
        {
            // arrange
            InMemoryGestioHospitalariaRepository repository = new InMemoryGestioHospitalariaRepository();

            // The test keeps its own repository reference so that it can read back, after the
            // action, what the controller stored.
            TipusOrdreController controller = GetTipusOrdreController(repository);
            TipusOrdre element = Auxiliar.Auxiliar.GetTipusOrdreID_1();

            // act
            controller.CreateTest(element);

            // assert
            var databaseData = repository.GetAllTipusOrdre();
            // Contains compares with TipusOrdre's Equals, so it passes when the repository returns
            // an element equal to the one that was passed in.
            Assert.IsTrue(databaseData.Contains(element));
        }

        [TestMethod]
        public void Create_Post_ReturnsRedirectOnSuccess()
        {
            // arrange
            TipusOrdreController controller = GetTipusOrdreController(new InMemoryGestioHospitalariaRepository());
            // The hard cast to RedirectToRouteResult below is itself part of the check: if the
            // action returns a view instead, the cast throws and the test fails.
            TipusOrdre element = Auxiliar.Auxiliar.GetTipusOrdreID_1();

            // act
            RedirectToRouteResult result = (RedirectToRouteResult)controller.CreateTest(element);

            // assert
            Assert.AreEqual("IndexListTest", result.RouteValues["action"]);
        }

        [TestMethod]
        public void Create_Post_ReturnsViewIfModelStateIsNotValid()
        {
            // arrange
            TipusOrdreController controller = GetTipusOrdreController(new InMemoryGestioHospitalariaRepository());

            // An error under the empty key makes ModelState.IsValid false before the action runs,
            // forcing the invalid-input branch.
            controller.ModelState.AddModelError("", "mock error message");
            TipusOrdre element = Auxiliar.Auxiliar.GetTipusOrdreF(1);

            // act
            ViewResult result = (ViewResult)controller.CreateTest(element);

            // assert
            Assert.AreEqual("Error en la creació", result.ViewBag.Message);
        }

        [TestMethod]
        public void Create_Post_ReturnsViewIfRepositoryThrowsException()
        {
            // arrange
            InMemoryGestioHospitalariaRepository repository = new InMemoryGestioHospitalariaRepository();
            Exception exceptionToThrow = new Exception();
            // The exception instance is kept so that it can be compared by reference with the one
            // the controller records.
            repository.ExceptionToThrow = exceptionToThrow;

            // The repository is configured before the controller is built; the controller receives
            // the repository that is already set to throw.
            TipusOrdreController controller = GetTipusOrdreController(repository);

            TipusOrdre element = Auxiliar.Auxiliar.GetTipusOrdreID_1();

            // act
            var result = (ViewResult)controller.CreateTest(element);

            // assert
            Assert.AreEqual("Error en la creació", result.ViewBag.Message);

            // ModelStateDictionary's indexer returns null when there is no entry for the key,
            // which the IsNotNull check below catches.
            var modelState = result.ViewData.ModelState[""];
            Assert.IsNotNull(modelState);
            Assert.IsTrue(modelState.Errors.Any());
            // Exception does not override Equals, so this asserts that the controller stored the
            // very instance thrown by the repository, not a copy or a wrapper.
            Assert.AreEqual(exceptionToThrow, modelState.Errors[0].Exception);
        }

        /// <summary>
        /// Despite the name, the test expects a ViewResult carrying the edit entry message for id
        /// 1, requested from a repository to which nothing was added.
        /// </summary>
        [TestMethod]
        public void Edit_Get_ReturnsRedirectOnSuccess()
        {
            // arrange
            TipusOrdreController controller = GetTipusOrdreController(new InMemoryGestioHospitalariaRepository());

            // act
            ViewResult result = (ViewResult)controller.EditTest(1);

            // assert
            Assert.AreEqual("Entrada Edició", result.ViewBag.Message);
        }

        [TestMethod]
        public void Edit_Post_ReturnsRedirectOnSuccess()
        {
            // arrange
            TipusOrdreController controller = GetTipusOrdreController(new InMemoryGestioHospitalariaRepository());
            // The element was never added to this repository, yet the post is still expected to
            // redirect to IndexListTest.
            TipusOrdre element = Auxiliar.Auxiliar.GetTipusOrdreID_1();
            // act
            RedirectToRouteResult result = (RedirectToRouteResult)controller.EditTest(element);

            // assert
            Assert.AreEqual("IndexListTest", result.RouteValues["action"]);
        }

        [TestMethod]
        public void Edit_Post_ReturnsViewIfModelStateIsNotValid()
        {
            // arrange
            TipusOrdreController controller = GetTipusOrdreController(new InMemoryGestioHospitalariaRepository());

            // Same invalid-state setup as for Create, but the expected message is the
            // edit-specific one.
            controller.ModelState.AddModelError("", "mock error message");
            TipusOrdre element = Auxiliar.Auxiliar.GetTipusOrdreF(1);

            // act
            ViewResult result = (ViewResult)controller.EditTest(element);

            // assert
            Assert.AreEqual("Error en la Edició", result.ViewBag.Message);
        }

        [TestMethod]
        public void Edit_Post_ReturnsViewIfRepositoryThrowsException()
        {
            // arrange
            InMemoryGestioHospitalariaRepository repository = new InMemoryGestioHospitalariaRepository();
            Exception exceptionToThrow = new Exception();
            repository.ExceptionToThrow = exceptionToThrow;

            // As in the Create failure test, ExceptionToThrow is set before the controller is
            // built, and the exception is expected under the empty ModelState key.
            TipusOrdreController controller = GetTipusOrdreController(repository);
            TipusOrdre element = Auxiliar.Auxiliar.GetTipusOrdreID_1();
            // act
            var result = (ViewResult)controller.EditTest(element);

            // assert
            Assert.AreEqual("Error en la Edició", result.ViewBag.Message);

            var modelState = result.ViewData.ModelState[""];
            Assert.IsNotNull(modelState);
            Assert.IsTrue(modelState.Errors.Any());
            Assert.AreEqual(exceptionToThrow, modelState.Errors[0].Exception);
        }

        /// <summary>
        /// Despite the name, this expects a ViewResult with the deletion message for id 1.
        /// </summary>
        [TestMethod]
        public void Delete_Get_ReturnsRedirectOnSuccess()
        {
            // arrange
            TipusOrdreController controller = GetTipusOrdreController(new InMemoryGestioHospitalariaRepository());

            // act
            ViewResult result = (ViewResult)controller.DeleteTest(1);

            // assert
            Assert.AreEqual("Eliminació", result.ViewBag.Message);
        }

        [TestMethod]
        public void Delete_Post_ReturnsRedirectOnSuccess()
        {
            // arrange
            TipusOrdreController controller = GetTipusOrdreController(new InMemoryGestioHospitalariaRepository());

            // The delete post is expected to redirect to IndexListTest even though nothing was
            // added to the repository first.
            TipusOrdre element = Auxiliar.Auxiliar.GetTipusOrdreID_1();
            // act
            RedirectToRouteResult result = (RedirectToRouteResult)controller.DeleteTest(element);

            // assert
            Assert.AreEqual("IndexListTest", result.RouteValues["action"]);
        }

        [TestMethod]
        public void Delete_Post_ReturnsViewIfModelStateIsNotValid()
        {
            // arrange
            TipusOrdreController controller = GetTipusOrdreController(new InMemoryGestioHospitalariaRepository());

            // An invalid ModelState must make the delete post return the view with its own error
            // message instead of redirecting.
            controller.ModelState.AddModelError("", "mock error message");
            TipusOrdre element = Auxiliar.Auxiliar.GetTipusOrdreF(1);
            // act
            ViewResult result = (ViewResult)controller.DeleteTest(element);

            // assert
            Assert.AreEqual("Error en l'eliminació", result.ViewBag.Message);
        }



        [TestMethod]
        public void Ask_For_UserSessionNoOK()
        {
            // arrange
            TipusOrdreController controller = new TipusOrdreController(new InMemoryGestioHospitalariaRepository());
            // TestControllerBuilder is used here instead of GetTipusOrdreController because the
            // regular actions read Session, which MockHttpContext does not provide.
            TestControllerBuilder builder = new TestControllerBuilder();
            builder.InitializeController(controller);

            TipusOrdre elementOK = Auxiliar.Auxiliar.GetTipusOrdreID_1();
            // With "IDTipusEmpleat" set to 5, every action below, GET and POST alike, is expected
            // to redirect to Logout.
            controller.HttpContext.Session["IDTipusEmpleat"] = 5;
            // act
            RedirectToRouteResult result1 = (RedirectToRouteResult)controller.Index();
            // The id 0 and elementOK are only placeholders; the expected result is the same
            // redirect whatever is passed.
            RedirectToRouteResult result4 = (RedirectToRouteResult)controller.Details(0);

            RedirectToRouteResult result5 = (RedirectToRouteResult)controller.Create();
            RedirectToRouteResult result6 = (RedirectToRouteResult)controller.Create(elementOK);

            RedirectToRouteResult result8 = (RedirectToRouteResult)controller.Edit(0);
            RedirectToRouteResult result9 = (RedirectToRouteResult)controller.Edit(elementOK);

            RedirectToRouteResult result11  = (RedirectToRouteResult)controller.Delete(0);
            // DeleteConfirmed is the POST of Delete, and it must refuse the session too.
            RedirectToRouteResult result12 = (RedirectToRouteResult)controller.DeleteConfirmed(elementOK.ID_TipusOrdre);

            // assert
            
            Assert.AreEqual("Logout", result1.RouteValues["action"]);

            Assert.AreEqual("Logout", result4.RouteValues["action"]);

            Assert.AreEqual("Logout", result5.RouteValues["action"]);
            Assert.AreEqual("Logout", result6.RouteValues["action"]);

            Assert.AreEqual("Logout", result8.RouteValues["action"]);
            Assert.AreEqual("Logout", result9.RouteValues["action"]);

            Assert.AreEqual("Logout", result11.RouteValues["action"]);
            Assert.AreEqual("Logout", result12.RouteValues["action"]);
        }
        /// <summary>
        /// With "IDTipusEmpleat" set to 1 the actions still redirect to Logout, and each one is
        /// also expected to store an error message in Session["ErrorMes"].
        /// </summary>
        [TestMethod]
        public void Ask_For_UserSessionOKAndErrorEntityGestioHospitalariaManagerRepository()
        {
            // arrange
            TipusOrdreController controller = new TipusOrdreController(new InMemoryGestioHospitalariaRepository());
            TestControllerBuilder builder = new TestControllerBuilder();
            builder.InitializeController(controller);

            TipusOrdre elementOK = Auxiliar.Auxiliar.GetTipusOrdreID_1();
            // Each call below is followed at once by its own asserts, because every action writes
            // "ErrorMes" again; checking only at the end would not show which actions set it.
            controller.HttpContext.Session["IDTipusEmpleat"] = 1;
            // act
            RedirectToRouteResult result1 = (RedirectToRouteResult)controller.Index();
            Assert.AreEqual("Logout", result1.RouteValues["action"]);
            // The expected text is the message of the InvalidCastException raised when the
            // in-memory repository is cast to EntityGestioHospitalariaManagerRepository, as Mono
            // words it.
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

            RedirectToRouteResult result4 = (RedirectToRouteResult)controller.Details(0);
            Assert.AreEqual("Logout", result4.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

            RedirectToRouteResult result5 = (RedirectToRouteResult)controller.Create();
            Assert.AreEqual("Logout", result5.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

            RedirectToRouteResult result6 = (RedirectToRouteResult)controller.Create(elementOK);
            Assert.AreEqual("Logout", result6.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

            RedirectToRouteResult result8 = (RedirectToRouteResult)controller.Edit(0);
            Assert.AreEqual("Logout", result8.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

            RedirectToRouteResult result9 = (RedirectToRouteResult)controller.Edit(elementOK);
            Assert.AreEqual("Logout", result9.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

            RedirectToRouteResult result11 = (RedirectToRouteResult)controller.Delete(0);
            Assert.AreEqual("Logout", result11.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

            RedirectToRouteResult result12 = (RedirectToRouteResult)controller.DeleteConfirmed(elementOK.ID_TipusOrdre);
            Assert.AreEqual("Logout", result12.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);
        }


        /// <summary>
        /// The context pairs MockHttpContext with empty RouteData, which is enough for the
        /// "...Test" actions these tests call; HttpContextBase members that MockHttpContext does
        /// not override, such as Session, throw NotImplementedException.
        /// </summary>
        private static TipusOrdreController GetTipusOrdreController(IGestioHospitalariaRepository repository)
        {
            // arrange
            TipusOrdreController controller = new TipusOrdreController(repository);
            // Setting Controller links the context back to this controller, so the controller's
            // HttpContext and User resolve through MockHttpContext.
            controller.ControllerContext = new ControllerContext
            {
                Controller = controller,
                RequestContext = new RequestContext(new MockHttpContext(), new RouteData())
            };
            return controller;
        }
        /// <summary>
        /// Overrides only User, so code that reaches any other HttpContextBase member through this
        /// context gets NotImplementedException.
        /// </summary>
        private class MockHttpContext : HttpContextBase
        {
            /// <summary>
            /// Passing null roles gives a principal that is authenticated by name but for which
            /// IsInRole returns false for any role.
            /// </summary>
            private readonly IPrincipal _user = new GenericPrincipal(new GenericIdentity("someUser"), null);
            public override IPrincipal User
            {
                get
                {
                    return _user;
                }
                // Assignments go to HttpContextBase, and the getter returns the fixed _user
                // whatever is assigned.
                set
                {
                    base.User = value;
                }
            }
        }
    }
}

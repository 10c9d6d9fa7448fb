/*
 * MSTest unit tests that drive HabitacioController against an InMemoryGestioHospitalariaRepository
 * and check the result type, ViewBag message, model, redirect route values and ModelState of each
 * action. Most tests build the controller through GetHabitacioController and call its *Test action
 * variants. They force failure paths in two ways: by seeding a ModelState error before the call,
 * or by setting the repository's ExceptionToThrow. The two session tests instead use MvcContrib's
 * TestControllerBuilder, which supplies a working Session. They write IDTipusEmpleat into it and
 * expect every regular action to redirect to Logout.
 */
using GestioHospitalaria.Controllers;
using GestioHospitalaria.Models;
using GestioHospitalaria.Tests.Models;
using GestioHospitalaria.Auxiliar;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Security.Principal;
using System.Web.Routing;
using MvcContrib.TestHelper;

namespace GestioHospitalaria.Tests.Controllers
{
    /// <summary>
    /// TestController is a test class for Habitacio Controller
    /// </summary>
    [TestClass]
    public class HabitacioControllerTest
    {
        /// <summary>
        /// Uses an empty repository, so only the ViewBag message set by IndexListTest is checked,
        /// not the listed items.
        /// </summary>
        [TestMethod]
        public void Index_Get_AsksForIndexViewMessage()
        {
            // Arrange
             HabitacioController controller = GetHabitacioController(new InMemoryGestioHospitalariaRepository());

            // Act
            ViewResult result = controller.IndexListTest();

            // Assert
            Assert.AreEqual("Index List Test", result.ViewBag.Message);
        }

        [TestMethod]
        public void Index_Get_RetrievesAllHabitacioFromRepository()
        {
            // Arrange
            Habitacio NewObject = Auxiliar.Auxiliar.GetHabitacioF(1);
            // A fresh repository per test keeps stored rooms from leaking between tests.
            InMemoryGestioHospitalariaRepository repository = new InMemoryGestioHospitalariaRepository() { };
            repository.AddHabitacio(NewObject);
            HabitacioController controller = GetHabitacioController(repository);

            // Act
            ViewResult result = controller.IndexListTest();

            // Assert
            IEnumerable<Habitacio> ItemList = (IEnumerable<Habitacio>)result.ViewData.Model;

            // Passes when the exact object added at arrange time is among the items that
            // IndexListTest put in ViewData.Model.
            CollectionAssert.Contains(ItemList.ToList(), NewObject);
        }

        /// <summary>
        /// Checks the side effect rather than the returned result: after CreateTest, the item must
        /// be found by reading the repository back through GetAllHabitacio.
        /// </summary>
        [TestMethod]
        public void Create_Post_PutsValidElementIntoRepository()
        {
            // Arrange
            var repository = new InMemoryGestioHospitalariaRepository();
            var controller = GetHabitacioController(repository);
            Habitacio newItem = Auxiliar.Auxiliar.GetHabitacioID_1();

            // Act
            controller.CreateTest(newItem);

            // Assert
            var allObjects = repository.GetAllHabitacio();

            Assert.IsTrue(allObjects.Contains(newItem));

        }

        /// <summary>
        /// Same input as the previous test, but this one asserts that success redirects to the
        /// IndexListTest action. The cast throws if CreateTest returns anything other than a
        /// RedirectToRouteResult.
        /// </summary>
        [TestMethod]
        public void Create_Post_ReturnsRedirectOnSuccess()
        {
            // Arrange
            var controller = GetHabitacioController(new InMemoryGestioHospitalariaRepository());

            Habitacio newItem = Auxiliar.Auxiliar.GetHabitacioID_1();

            // Act
            var result = (RedirectToRouteResult)controller.CreateTest(newItem);

            // Assert
            Assert.AreEqual("IndexListTest", result.RouteValues["action"]);
        }

        [TestMethod]
        public void Create_Post_ReturnsViewIfModelStateIsNotValid()
        {
            // Arrange
            var controller = GetHabitacioController(new InMemoryGestioHospitalariaRepository());

            // Any model error, even under the empty key, makes ModelState.IsValid false, so
            // CreateTest is expected to return a view instead of saving.
            controller.ModelState.AddModelError("", "mock error message");

            Habitacio newItem = Auxiliar.Auxiliar.GetHabitacioF(1);
            // Act
            var result = (ViewResult) controller.CreateTest(newItem);

            // Assert
            Assert.AreEqual("Error en la creació", result.ViewBag.Message);

        }

        [TestMethod]
        public void Create_Post_ReturnsViewIfRepositoryThrowsException()
        {
            // Arrange
            var badRepository = new InMemoryGestioHospitalariaRepository();
            // The Exception instance is kept so the final assertion can compare it by identity
            // with the one recorded in ModelState.
            var exceptionMessage = new Exception();
            badRepository.ExceptionToThrow = exceptionMessage;
            var controller = GetHabitacioController(badRepository);

           Habitacio newItem = Auxiliar.Auxiliar.GetHabitacioID_1();

            // Act
            var result = (ViewResult)controller.CreateTest(newItem);

            // Assert
            Assert.AreEqual("Error en la creació", result.ViewBag.Message);
            // The test expects the controller to catch the repository exception and record it as a
            // model error under the empty key. Errors[0] must carry that same instance.
            ModelState modelState = result.ViewData.ModelState[""];
            Assert.IsNotNull(modelState);
            Assert.IsTrue(modelState.Errors.Any());
            Assert.AreEqual(exceptionMessage, modelState.Errors[0].Exception);
        }
       
        /// <summary>
        /// Asks for room 1 from an empty repository and still expects a ViewResult with the
        /// edit-entry message, not a redirect.
        /// </summary>
        [TestMethod]
        public void Edit_Get_ReturnsRedirectOnSuccess()
        {
            // Arrange
            HabitacioController controller = GetHabitacioController(new InMemoryGestioHospitalariaRepository() { }
);

            // Act
            var result = (ViewResult)controller.EditTest(1);

            // Assert
            Assert.AreEqual("Entrada Edició", result.ViewBag.Message);
        }

        /// <summary>
        /// EditTest on an empty repository is expected to redirect to IndexListTest, so a missing
        /// room must not stop the post path.
        /// </summary>
        [TestMethod]
        public void Edit_Post_ReturnsRedirectOnSuccess()
        {
            // Arrange
            HabitacioController controller = GetHabitacioController(new InMemoryGestioHospitalariaRepository() { });

            Habitacio leftItem = Auxiliar.Auxiliar.GetHabitacioID_1();
            // Act
            var result = (RedirectToRouteResult)controller.EditTest(leftItem);

            // Assert
            Assert.AreEqual("IndexListTest", result.RouteValues["action"]);

        }

        [TestMethod]
        public void Edit_Post_ReturnsViewIfModelStateIsNotValid()
        {
            // Arrange
            var controller = GetHabitacioController(new InMemoryGestioHospitalariaRepository());

            // Seeding a model error makes EditTest take its invalid branch, which is expected to
            // set the edit error message.
            controller.ModelState.AddModelError("", "mock error message");

            Habitacio leftItem = Auxiliar.Auxiliar.GetHabitacioF(1);
            // Act
            var result = (ViewResult)controller.EditTest(leftItem);

            // Assert
            Assert.AreEqual("Error en la Edició", result.ViewBag.Message);
        }

        [TestMethod]
        public void Edit_Post_ReturnsViewIfRepositoryThrowsException()
        {
            // Arrange
            var badRepository = new InMemoryGestioHospitalariaRepository();
            // Mirrors the create exception test for EditTest: the same Exception instance must
            // come back in ModelState[""].Errors[0].
            var exceptionMessage = new Exception();
            badRepository.ExceptionToThrow = exceptionMessage;
            var controller = GetHabitacioController(badRepository);

            Habitacio newItem = Auxiliar.Auxiliar.GetHabitacioID_1();

            // Act
            var result = (ViewResult)controller.EditTest(newItem);

            // Assert
            Assert.AreEqual("Error en la Edició", result.ViewBag.Message);
            ModelState modelState = result.ViewData.ModelState[""];
            Assert.IsNotNull(modelState);
            Assert.IsTrue(modelState.Errors.Any());
            Assert.AreEqual(exceptionMessage, modelState.Errors[0].Exception);
        }
       
        /// <summary>
        /// DeleteTest(1) on an empty repository is expected to return the confirmation view with
        /// its message.
        /// </summary>
        [TestMethod]
        public void Delete_Get_ReturnsRedirectOnSuccess()
        {
            // Arrange
            HabitacioController controller = GetHabitacioController(new InMemoryGestioHospitalariaRepository());
            // Act
            var result = (ViewResult)controller.DeleteTest(1);

            // Assert
            Assert.AreEqual("Eliminació", result.ViewBag.Message);

        }

        /// <summary>
        /// The deletion post is expected to redirect to IndexListTest even though the repository
        /// holds no matching room.
        /// </summary>
        [TestMethod]
        public void Delete_Post_ReturnsRedirectOnSuccess()
        {

            // Arrange
            HabitacioController controller = GetHabitacioController(new InMemoryGestioHospitalariaRepository() { }
                               );
            Habitacio daretedItem = Auxiliar.Auxiliar.GetHabitacioID_1();

            // Act
            var result = (RedirectToRouteResult)controller.DeleteTest(daretedItem);

            // Assert
            Assert.AreEqual("IndexListTest", result.RouteValues["action"]);
             
        }


        [TestMethod]
        public void Delete_Post_ReturnsViewIfModelStateIsNotValid()
        {
            // Arrange
            var controller = GetHabitacioController(new InMemoryGestioHospitalariaRepository());

            // With ModelState invalid, the DeleteTest post is expected to return a view carrying
            // the deletion error message.
            controller.ModelState.AddModelError("", "mock error message");

            Habitacio deletedItem = Auxiliar.Auxiliar.GetHabitacioF(1);
            // Act
            var result = (ViewResult)controller.DeleteTest(deletedItem);

            // Assert
            Assert.AreEqual("Error en l'eliminació", result.ViewBag.Message);
        }


        /// <summary>
        /// Builds the controller without GetHabitacioController because its MockHttpContext has no
        /// usable Session. TestControllerBuilder supplies one that the actions can read.
        /// </summary>
        [TestMethod]
        public void Ask_For_UserSessionNoOK()
        {
            // Arrange
            var controller = new HabitacioController(new InMemoryGestioHospitalariaRepository());

            // Initialize the controller and sets all its dependencies
            new MvcContrib.TestHelper.TestControllerBuilder().InitializeController(controller);

            Habitacio TempObject = Auxiliar.Auxiliar.GetHabitacioID_1();
            // Stores 5 as the employee type, a value every action here is expected to reject by
            // redirecting to Logout.
            controller.HttpContext.Session["IDTipusEmpleat"] = 5;

         

            // Ask for redirection
            RedirectToRouteResult Res = (RedirectToRouteResult)controller.Index(null, null, null, 0);
            // Each cast throws InvalidCastException if an action returns anything other than a
            // redirect, so the casts themselves form part of the check.
            RedirectToRouteResult Res1 = (RedirectToRouteResult)controller.Details(0);
            RedirectToRouteResult Res2 = (RedirectToRouteResult)controller.Create();
            RedirectToRouteResult Res3 = (RedirectToRouteResult)controller.Create(TempObject);
            RedirectToRouteResult Res4 = (RedirectToRouteResult)controller.Edit(0);
            RedirectToRouteResult Res5 = (RedirectToRouteResult)controller.Edit(TempObject);
            RedirectToRouteResult Res6 = (RedirectToRouteResult)controller.Delete(0);
            // DeleteConfirmed is the POST of Delete, and it must refuse the session too.
            RedirectToRouteResult Res7 = (RedirectToRouteResult)controller.DeleteConfirmed(TempObject.ID_Habitacio);

            // assert
            Assert.AreEqual("Logout", Res.RouteValues["action"]);
            // Each action is asserted separately, so one that skipped the session check would fail
            // its own assertion.
            Assert.AreEqual("Logout", Res1.RouteValues["action"]);
            Assert.AreEqual("Logout", Res2.RouteValues["action"]);
            Assert.AreEqual("Logout", Res3.RouteValues["action"]);
            Assert.AreEqual("Logout", Res4.RouteValues["action"]);
            Assert.AreEqual("Logout", Res5.RouteValues["action"]);
            Assert.AreEqual("Logout", Res6.RouteValues["action"]);
            Assert.AreEqual("Logout", Res7.RouteValues["action"]);
        }

        /// <summary>
        /// Same setup as the previous test, but with a different employee type stored in the
        /// session. Here each action is also expected to leave an error text in
        /// Session["ErrorMes"].
        /// </summary>
        [TestMethod]
        public void Ask_For_UserSessionOKAndErrorEntityGestioHospitalariaManagerRepository()
        {
            // Arrange
            var controller = new HabitacioController(new InMemoryGestioHospitalariaRepository());

            // Initialize the controller and sets all its dependencies
            new TestControllerBuilder().InitializeController(controller);

            Habitacio TempObject =  Auxiliar.Auxiliar.GetHabitacioID_1();
        
            // With 1 stored, the actions are still expected to redirect to Logout. ErrorMes must
            // now hold the default message of .NET's InvalidCastException.
            controller.HttpContext.Session["IDTipusEmpleat"] = 1;

       
                   // Ask for redirection
            RedirectToRouteResult Res = (RedirectToRouteResult)controller.Index(null, null, null, 0);

            Assert.AreEqual("Logout", Res.RouteValues["action"]);
            // The session object persists across these calls, so an ErrorMes written by an earlier
            // action is still present when a later assertion runs.
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);


            RedirectToRouteResult Res1 = (RedirectToRouteResult)controller.Details(0);
            Assert.AreEqual("Logout", Res1.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

            RedirectToRouteResult Res2 = (RedirectToRouteResult)controller.Create();
            Assert.AreEqual("Logout", Res2.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

            RedirectToRouteResult Res3 = (RedirectToRouteResult)controller.Create(TempObject);
            Assert.AreEqual("Logout", Res3.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

            RedirectToRouteResult Res4 = (RedirectToRouteResult)controller.Edit(0);
            Assert.AreEqual("Logout", Res4.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

            RedirectToRouteResult Res5 = (RedirectToRouteResult)controller.Edit(TempObject);
            Assert.AreEqual("Logout", Res5.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

            RedirectToRouteResult Res6 = (RedirectToRouteResult)controller.Delete(0);

            Assert.AreEqual("Logout", Res6.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

            // DeleteConfirmed takes the room ID rather than the object, so the ID is read from the
            // same test room.
            RedirectToRouteResult Res7 = (RedirectToRouteResult)controller.DeleteConfirmed(TempObject.ID_Habitacio);

            Assert.AreEqual("Logout", Res7.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);
        }

        #region Helper methods

        /// <summary>
        /// Wires the controller to a ControllerContext built from MockHttpContext and empty
        /// RouteData. This is enough for actions that use ModelState, ViewBag and the request user.
        /// </summary>
        private static HabitacioController GetHabitacioController(IGestioHospitalariaRepository repository)
        {
             // Arrange
             var controller = new HabitacioController(repository);

            // HttpContextBase's members throw NotImplementedException unless overridden. Actions
            // run through this context therefore must not touch Session or other HttpContext
            // members, only User.
            var mockControllerContext = new ControllerContext
            {
                Controller = controller,
                RequestContext = new RequestContext(
                    new MockHttpContext(), new RouteData())
            };

            controller.ControllerContext = mockControllerContext;

            return controller;
        }


        /// <summary>
        /// Overrides only User, so any other HttpContext access by the controller fails in these
        /// tests.
        /// </summary>
        private class MockHttpContext : HttpContextBase
        {
            /// <summary>
            /// A null roles array gives a principal that belongs to no role; only the name someUser
            /// is set.
            /// </summary>
            private readonly IPrincipal _user = new GenericPrincipal(
            new GenericIdentity("someUser"), null);

            public override IPrincipal User
            {
                get
                {
                    return _user;
                }
                // The getter always returns the fixed principal, so a value set here never changes
                // what User returns.
                set
                {
                    base.User = value;
                }
            }
        }
        #endregion
    }
}

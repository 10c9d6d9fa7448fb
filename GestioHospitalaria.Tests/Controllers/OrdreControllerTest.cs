/*
 * Unit tests for OrdreController, which drive its actions directly and check the returned
 * ActionResult, ViewBag.Message, ModelState and session values. The first group calls the *Test
 * actions on a controller built by GetOrdreController, whose context only fakes the signed-in
 * user. Each test gets a fresh InMemoryGestioHospitalariaRepository, which can be seeded or set to
 * throw. The session tests use MvcContrib's TestControllerBuilder so the controller has a working
 * Session. They write IDTipusEmpleat before calling the real actions, then check the Logout or
 * Index redirect and the ErrorMes text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using GestioHospitalaria.Controllers;
using GestioHospitalaria.Models;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using GestioHospitalaria.Tests.Models;
using System.Web.Routing;
using System.Security.Principal;
using System.Web.Mvc;
using GestioHospitalaria.Auxiliar;
using MvcContrib.TestHelper;


namespace GestioHospitalaria.Tests.Controllers
{
    /// <summary>
    /// Holds no shared fields; each test builds its own repository and controller, so no state
    /// carries from one test to the next.
    /// </summary>
    [TestClass]
    public class OrdreControllerTest
    {
        /// <summary>
        /// An empty repository is enough here, because only the ViewBag message of IndexListTest is
        /// checked, not its model.
        /// </summary>
        [TestMethod]
        public void Index_Get_AsksForIndexViewMessage()
        {
            // Arrange
            var controller = GetOrdreController(new InMemoryGestioHospitalariaRepository());
            var expected = controller.IndexListTest() as ViewResult;

            // Assert
            Assert.AreEqual("Index List Test", expected.ViewBag.Message);

        }

        /// <summary>
        /// Seeds one Ordre and expects IndexListTest to pass the repository's contents to the view
        /// as its model.
        /// </summary>
        [TestMethod]
        public void Index_Get_RetrievesAllOrdreFromRepository()
        {
            //Arrange
            var element = Auxiliar.Auxiliar.GetOrdreF(1);
            // The element must be added before the controller is built and called, or the list
            // handed to the view would not contain it.
            var rep = new InMemoryGestioHospitalariaRepository();
            rep.AddOrdre(element);
            var controller = GetOrdreController(rep);

            // Act
            var result = controller.IndexListTest() as ViewResult;
            // The as cast yields null if the model is not an IEnumerable<Ordre>, and the ToList
            // call below then throws, which fails the test.
            var modelResult = result.ViewData.Model as IEnumerable<Ordre>;

            // Assert
            CollectionAssert.Contains(modelResult.ToList(), element);

        }

        /// <summary>
        /// Checks that a CreateTest post with valid data reaches the repository, by reading the
        /// repository afterwards.
        /// </summary>
        [TestMethod]
        public void Create_Post_PutsValidElementIntoRepository()
        {

            // Arrange
            var repository = new InMemoryGestioHospitalariaRepository();
            var controller = GetOrdreController(repository);
            var newData = Auxiliar.Auxiliar.GetOrdreID_1();

            // Act
            controller.CreateTest(newData);

            // Assert
            var result = repository.GetAllOrdre();

            // Contains finds the item because GetAllOrdre returns objects matched to newData,
            // either the same instance or one Ordre.Equals accepts.
            Assert.IsTrue(result.Contains(newData));
        }

        /// <summary>
        /// A successful create is expected to redirect to the IndexListTest action, read from the
        /// route values of the RedirectToRouteResult.
        /// </summary>
        [TestMethod]
        public void Create_Post_ReturnsRedirectOnSuccess()
        {
            // Arrange
            var controller = GetOrdreController(new InMemoryGestioHospitalariaRepository());
            var newData = Auxiliar.Auxiliar.GetOrdreID_1();

            // Act
            RedirectToRouteResult result = controller.CreateTest(newData) as RedirectToRouteResult;


            //Assert
            Assert.AreEqual("IndexListTest", result.RouteValues["action"]);

        }

        /// <summary>
        /// Shows the invalid-model path: instead of redirecting, CreateTest must return a view with
        /// the creation error message.
        /// </summary>
        [TestMethod]
        public void Create_Post_ReturnsViewIfModelStateIsNotValid()
        {
            //Arrange
            var repository = new InMemoryGestioHospitalariaRepository();
            var controller = GetOrdreController(repository);
            // Adding any error, here under the empty key, makes ModelState.IsValid false, whatever
            // data is posted below.
            controller.ModelState.AddModelError(string.Empty, "mock error message");

            var newData = Auxiliar.Auxiliar.GetOrdreF(1);


            // Act
            var result = controller.CreateTest(newData) as ViewResult;


            //Assert
            Assert.AreEqual("Error en la creació", result.ViewBag.Message);
        }

        /// <summary>
        /// The model state stays valid here, so the failure comes only from the repository, which
        /// is set to throw.
        /// </summary>
        [TestMethod]
        public void Create_Post_ReturnsViewIfRepositoryThrowsException()
        {

            //Arrange
            var repository = new InMemoryGestioHospitalariaRepository();
            var expectedError = new Exception();
            // Setting ExceptionToThrow makes the in-memory repository throw this exact instance,
            // so the assertions below can compare by reference.
            repository.ExceptionToThrow = expectedError;
            var controller = GetOrdreController(repository);
            var newData = Auxiliar.Auxiliar.GetOrdreID_1();

            //Act
            var result = controller.CreateTest(newData) as ViewResult;


            //Assert
            Assert.AreEqual("Error en la creació", result.ViewBag.Message);
            // The controller is expected to record the caught exception as a model error under the
            // empty key. The first error must carry the same Exception object that was thrown.
            var entry = result.ViewData.ModelState[string.Empty];
            Assert.IsNotNull(entry);
            Assert.IsTrue(entry.Errors.Any());
            Assert.AreEqual(expectedError, entry.Errors[0].Exception);
        }

        /// <summary>
        /// Despite the name, a GET of EditTest with id 1 on an empty repository is expected to
        /// return a ViewResult with the edit entry message, not a redirect.
        /// </summary>
        [TestMethod]
        public void Edit_Get_ReturnsRedirectOnSuccess()
        {
            // Arrange
            var controller = GetOrdreController(new InMemoryGestioHospitalariaRepository());

            // Act
            var result = controller.EditTest(1) as ViewResult;

            // Assert
            Assert.AreEqual("Entrada Edició", result.ViewBag.Message);
        }


        /// <summary>
        /// Posting EditTest with valid data and a repository that does not throw should redirect to
        /// IndexListTest, like a successful create.
        /// </summary>
        [TestMethod]
        public void Edit_Post_ReturnsRedirectOnSuccess()
        {
            // Arrange
            var controller = GetOrdreController(new InMemoryGestioHospitalariaRepository());
            var newData = Auxiliar.Auxiliar.GetOrdreID_1();

            // Act
            RedirectToRouteResult result = controller.EditTest(newData) as RedirectToRouteResult;


            //Assert
            Assert.AreEqual("IndexListTest", result.RouteValues["action"]);

        }

        /// <summary>
        /// Same invalid-model setup as the create test, but the edit path has its own message,
        /// "Error en la Edició".
        /// </summary>
        [TestMethod]
        public void Edit_Post_ReturnsViewIfModelStateIsNotValid()
        {
            //Arrange
            var repository = new InMemoryGestioHospitalariaRepository();
            var controller = GetOrdreController(repository);
            controller.ModelState.AddModelError(string.Empty, "mock error message");

            var newData = Auxiliar.Auxiliar.GetOrdreF(1);
            

            // Act
            var result = controller.EditTest(newData) as ViewResult;


            //Assert
            Assert.AreEqual("Error en la Edició", result.ViewBag.Message);
        }

        /// <summary>
        /// Mirrors the create exception test for EditTest: the thrown instance must end up as the
        /// first error under the empty ModelState key.
        /// </summary>
        [TestMethod]
        public void Edit_Post_ReturnsViewIfRepositoryThrowsException()
        {
            
            //Arrange
            var repository = new InMemoryGestioHospitalariaRepository();
            var expectedError = new Exception();
            repository.ExceptionToThrow = expectedError;
            var controller = GetOrdreController(repository);            
            var newData = Auxiliar.Auxiliar.GetOrdreID_1();


            //Act
            var result = controller.EditTest(newData) as ViewResult;


            //Assert
            Assert.AreEqual("Error en la Edició", result.ViewBag.Message);
            var entry = result.ViewData.ModelState[string.Empty];
            Assert.IsNotNull(entry);
            Assert.IsTrue(entry.Errors.Any());
            Assert.AreEqual(expectedError, entry.Errors[0].Exception);
        }



        /// <summary>
        /// The GET of DeleteTest with id 1 is expected to return a view carrying the "Eliminació"
        /// message.
        /// </summary>
        [TestMethod]
        public void Delete_Get_ReturnsRedirectOnSuccess()
        {
            // Arrange
            var controller = GetOrdreController(new InMemoryGestioHospitalariaRepository());

            // Act
            var result = controller.DeleteTest(1) as ViewResult;

            // Assert
            Assert.AreEqual("Eliminació", result.ViewBag.Message);
        }


        /// <summary>
        /// A DeleteTest post with valid data is expected to redirect to IndexListTest.
        /// </summary>
        [TestMethod]
        public void Delete_Post_ReturnsRedirectOnSuccess()
        {
            // Arrange
            var controller = GetOrdreController(new InMemoryGestioHospitalariaRepository());
            var newData = Auxiliar.Auxiliar.GetOrdreID_1();

            // Act
            RedirectToRouteResult result = controller.DeleteTest(newData) as RedirectToRouteResult;


            //Assert
            Assert.AreEqual("IndexListTest", result.RouteValues["action"]);

        }

        /// <summary>
        /// With a forced model error, the DeleteTest post must return a view with "Error en
        /// l'eliminació" instead of redirecting.
        /// </summary>
        [TestMethod]
        public void Delete_Post_ReturnsViewIfModelStateIsNotValid()
        {
            //Arrange
            var repository = new InMemoryGestioHospitalariaRepository();
            var controller = GetOrdreController(repository);
            controller.ModelState.AddModelError(string.Empty, "mock error message");

            var newData = Auxiliar.Auxiliar.GetOrdreF(1);


            // Act
            var result = controller.DeleteTest(newData) as ViewResult;


            //Assert
            Assert.AreEqual("Error en l'eliminació", result.ViewBag.Message);
        }




        ////EntityGestioHospitalariaManagerRepository

        [TestMethod]
        public void Ask_For_UserSessionNoOK()
        {
            //Arrange
            var mockRepository = new InMemoryGestioHospitalariaRepository();
            // Built directly rather than through GetOrdreController, because these tests need a
            // real Session, which MockHttpContext does not give.
            var controller = new OrdreController(mockRepository);

            var mockContext = new TestControllerBuilder();
            // InitializeController attaches MvcContrib's fake HTTP context, with session, request
            // and response, to the controller. It must run before controller.HttpContext.Session
            // is written below.
            mockContext.InitializeController(controller);

            var newData = Auxiliar.Auxiliar.GetOrdreID_1();

            ////Act
            controller.HttpContext.Session["IDTipusEmpleat"] = 5;


            // With IDTipusEmpleat set to 5, every action, GET and POST alike, is expected to
            // return a redirect to Logout. Index is called with null filters and 0 as its last
            // argument.
            var redirectIndex = controller.Index(null, null, null, 0) as RedirectToRouteResult;

            // The two filtered order lists take the same refusal path; null and zeros are enough,
            // since only the redirect is checked.
            var redirectOrdresHospitalitzacio = controller.OrdresHospitalitzacio(null, 0, 0) as RedirectToRouteResult;

            var redirectOrdresOperacio = controller.OrdresOperacio(null, 0, 0) as RedirectToRouteResult;


            var redirectDetails = controller.Details(0) as RedirectToRouteResult;


            // Create has a string overload (GET) and an Ordre overload (POST); both are expected
            // to reject this session value.
            var redirecCreate = controller.Create("1") as RedirectToRouteResult;
            var redirecCreateOrdre = controller.Create(newData) as RedirectToRouteResult;

            var redirecEdit = controller.Edit(0) as RedirectToRouteResult;
            var redirecEditOrdre = controller.Edit(newData) as RedirectToRouteResult;

            var redirecDelete = controller.Delete(0) as RedirectToRouteResult;
            // DeleteConfirmed is the POST of Delete, and it must refuse the session too.
            var redirecDeleteOrdre = controller.DeleteConfirmed(newData.ID_Ordre) as RedirectToRouteResult;


            // Assert
            Assert.AreEqual("Logout", redirectIndex.RouteValues["action"]);
            // If any action returned something other than a RedirectToRouteResult, its variable
            // would be null and this line would throw, which also fails the test.
            Assert.AreEqual("Logout", redirectOrdresHospitalitzacio.RouteValues["action"]);
            Assert.AreEqual("Logout", redirectOrdresOperacio.RouteValues["action"]);
            Assert.AreEqual("Logout", redirectDetails.RouteValues["action"]);
            Assert.AreEqual("Logout", redirecCreate.RouteValues["action"]);
            Assert.AreEqual("Logout", redirecCreateOrdre.RouteValues["action"]);
            Assert.AreEqual("Logout", redirecEdit.RouteValues["action"]);
            Assert.AreEqual("Logout", redirecEditOrdre.RouteValues["action"]);
            Assert.AreEqual("Logout", redirecDelete.RouteValues["action"]);
            Assert.AreEqual("Logout", redirecDeleteOrdre.RouteValues["action"]);

        }

     
        /// <summary>
        /// With IDTipusEmpleat set to 2, the session check is expected to pass, yet each action
        /// still redirects to Logout and stores an error message in session.
        /// </summary>
        [TestMethod]
        public void Ask_For_UserSessionOKAndErrorEntityGestioHospitalariaManagerRepository()
        {
            //Arrange
            var mockRepository = new InMemoryGestioHospitalariaRepository();
            var controller = new OrdreController(mockRepository);

            var mockContext = new TestControllerBuilder();
            mockContext.InitializeController(controller);

            var newData = Auxiliar.Auxiliar.GetOrdreID_1();

            ////Act
            controller.HttpContext.Session["IDTipusEmpleat"] = 2;


            ////Assert
            var redirectIndex = controller.Index(null, null, null, 0) as RedirectToRouteResult;
            Assert.AreEqual("Logout", redirectIndex.RouteValues["action"]);
            // "Specified cast is not valid." is the default text of an InvalidCastException. The
            // test expects the controller to catch it and copy its message into
            // Session["ErrorMes"].
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);


            // The session persists between calls in this test, so each pair of asserts reads the
            // same session after one more action has run.
            var redirectDetails = controller.Details(0) as RedirectToRouteResult;
            Assert.AreEqual("Logout", redirectDetails.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);


            // Create("1") is the GET overload with a non-empty string, and it takes the same error
            // path as the other actions for this session value.
            var redirecCreate = controller.Create("1") as RedirectToRouteResult;
            Assert.AreEqual("Logout", redirecCreate.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

            var redirecCreateOrdre = controller.Create(newData) as RedirectToRouteResult;
            Assert.AreEqual("Logout", redirecCreateOrdre.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

            var redirecEdit = controller.Edit(0) as RedirectToRouteResult;
            Assert.AreEqual("Logout", redirecEdit.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

            var redirecEditOrdre = controller.Edit(newData) as RedirectToRouteResult;
            Assert.AreEqual("Logout", redirecEditOrdre.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

            var redirecDelete = controller.Delete(0) as RedirectToRouteResult;
            Assert.AreEqual("Logout", redirecDelete.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

            // DeleteConfirmed takes the order's ID_Ordre, not the whole Ordre, so it is called
            // with the id of the same sample order.
            var redirecDeleteOrdre = controller.DeleteConfirmed(newData.ID_Ordre) as RedirectToRouteResult;
            Assert.AreEqual("Logout", redirecDeleteOrdre.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

        }

        /// <summary>
        /// Covers only OrdresHospitalitzacio and OrdresOperacio, with IDTipusEmpleat set to 4. Both
        /// are expected to get past the session check and then hit the same error-and-Logout path.
        /// </summary>
        [TestMethod]
        public void Ask_For_UserSessionOKAndErrorEntityGestioHospitalariaManagerRepository_OrdreHospitalitzacioAndOrdreOperacio()
        {
            //Arrange
            var mockRepository = new InMemoryGestioHospitalariaRepository();
            var controller = new OrdreController(mockRepository);

            var mockContext = new TestControllerBuilder();
            mockContext.InitializeController(controller);

            var newData = Auxiliar.Auxiliar.GetOrdreID_1();

            ////Act
            controller.HttpContext.Session["IDTipusEmpleat"] = 4;


            ////Assert
            var redirectOrdresHospitalitzacio = controller.OrdresHospitalitzacio(null, 0, 0) as RedirectToRouteResult;
            Assert.AreEqual("Logout", redirectOrdresHospitalitzacio.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

            // Reads the ErrorMes again after the second call; the value written by the first call
            // is still in the session at this point.
            var redirectOrdresOperacio = controller.OrdresOperacio(null, 0, 0) as RedirectToRouteResult;
            Assert.AreEqual("Logout", redirectOrdresOperacio.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

        }


        /// <summary>
        /// With IDTipusEmpleat set to 2, Create is called with an empty string and is expected to
        /// redirect to Index rather than Logout.
        /// </summary>
        [TestMethod]
        public void Ask_UserToSelect()
        {
            //Arrange
            var mockRepository = new InMemoryGestioHospitalariaRepository();
            var controller = new OrdreController(mockRepository);

            var mockContext = new TestControllerBuilder();
            mockContext.InitializeController(controller);

            var newData = Auxiliar.Auxiliar.GetOrdreID_1();

            ////Act
            controller.HttpContext.Session["IDTipusEmpleat"] = 2;


            ////Assert
            var redirectOrdresCreate = controller.Create("")  as RedirectToRouteResult;
            
            // Only the action name is checked; no ErrorMes assertion is made on this path.
            Assert.AreEqual("Index", redirectOrdresCreate.RouteValues["action"]);
           

        }



        /// <summary>
        /// Builds a controller over the given repository with a minimal ControllerContext, enough
        /// for the *Test actions used above. Only User is faked through MockHttpContext; tests that
        /// touch Session use TestControllerBuilder instead.
        /// </summary>
        private static OrdreController GetOrdreController(IGestioHospitalariaRepository repository)
        {
            // The same controller is set as ControllerContext.Controller below, so the context and
            // the controller point at each other.
            var controller = new OrdreController(repository);

            //  http://stackoverflow.com/questions/6116419/how-to-unit-test-an-asp-net-mvc-application
            controller.ControllerContext = new ControllerContext() { 
                Controller = controller,
                RequestContext = new RequestContext(new MockHttpContext(), new RouteData())
            };


            return controller;
        }

        /// <summary>
        /// Minimal HttpContextBase for the *Test actions; User is the only member it overrides.
        /// </summary>
        private class MockHttpContext : HttpContextBase
        {
            /// <summary>
            /// A GenericPrincipal with null roles has an identity named "someUser" and belongs to
            /// no role, so IsInRole returns false for any name.
            /// </summary>
            private readonly IPrincipal _user = new GenericPrincipal(new GenericIdentity("someUser"), null /* roles */);

            public override IPrincipal User
            {
                get { return _user; }
                // The setter hands the value to the base class and never changes _user, so the
                // getter always returns the same principal.
                set { base.User = value; }
            }
        }



    }
}

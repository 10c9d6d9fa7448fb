/*
 * Unit tests for TractamentController that drive its actions against an in-memory repository and
 * check the views, redirects and messages it returns. Most tests build the controller through
 * GetTractamentController, which supplies a fixed user but no session, and call the controller's
 * *Test actions. The last three tests use MvcContrib's TestControllerBuilder instead, because they
 * must put an employee type into Session["IDTipusEmpleat"] before calling the regular actions.
 * Setting the repository's ExceptionToThrow before building the controller makes the tests reach
 * the controller's error paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Security.Principal;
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
    [TestClass]
    public class TractamentControllerTest
    {
        /// <summary>
        /// Minimal HttpContextBase that answers only User, so the controller sees an identity
        /// without a real web request.
        /// </summary>
        private class MockHttpContext : HttpContextBase 
        {
            /// <summary>
            /// GenericPrincipal with null roles carries no roles, so IsInRole is false for any role
            /// name.
            /// </summary>
            private readonly IPrincipal _user = new GenericPrincipal(new GenericIdentity("someUser"), null);
            public override IPrincipal User
            {
                get { return _user; }
                // Assignments go to the base class; the getter above keeps returning the same
                // fixed principal.
                set { base.User = value; }
            }
        }
        /// <summary>
        /// Builds a controller over the given repository with a ControllerContext around
        /// MockHttpContext and empty RouteData; nothing here sets up a session.
        /// </summary>
        private static TractamentController GetTractamentController(IGestioHospitalariaRepository repository)
        {
            TractamentController controller = new TractamentController(repository);

            // Mock request
            controller.ControllerContext = new ControllerContext()
            {
                Controller = controller,
                RequestContext = new RequestContext(new MockHttpContext(), new RouteData())
            };

            return controller;
        }

        [TestMethod]
        public void Index_Get_AsksForIndexViewMessage()
        {
            TractamentController controller = GetTractamentController(new InMemoryGestioHospitalariaRepository());
            
            // IndexListTest is expected to set ViewBag.Message even when the repository holds no
            // Tractament.
            ViewResult result = controller.IndexListTest();

            Assert.AreEqual("Index List Test", result.ViewBag.Message);     
        }

        [TestMethod]
        public void Index_Get_RetrievesAllTractamentFromRepository()
        {

            InMemoryGestioHospitalariaRepository repository = new InMemoryGestioHospitalariaRepository();

            // The same instance is added and later looked for, so Contains can find this exact
            // object in the model.
            Tractament i = Auxiliar.Auxiliar.GetTractamentF(1);
            repository.AddTractament(i);

            TractamentController controller = GetTractamentController(repository);

            ViewResult result = controller.IndexListTest();
            // A model that is not an IEnumerable<Tractament> becomes null here, and ToList below
            // then throws, failing the test.
            var tractament = result.ViewData.Model as IEnumerable<Tractament>;

            CollectionAssert.Contains(tractament.ToList(), i);
        }


        [TestMethod]
        public void Create_Post_PutsValidElementIntoRepository()
        {
            InMemoryGestioHospitalariaRepository repository = new InMemoryGestioHospitalariaRepository();
            
            TractamentController controller = GetTractamentController(repository);
            
            Tractament i = Auxiliar.Auxiliar.GetTractamentID_1();
            // Checks the repository contents directly, not the action result.
            controller.CreateTest(i);

            IEnumerable<Tractament> all = repository.GetAllTractament();
            Assert.IsTrue(all.Contains(i));
        }

        [TestMethod]
        public void Create_Post_ReturnsRedirectOnSuccess()
        {
            TractamentController controller = GetTractamentController(new InMemoryGestioHospitalariaRepository());

            Tractament i = Auxiliar.Auxiliar.GetTractamentID_1();

            // With "as", any result that is not a RedirectToRouteResult gives null, and reading
            // RouteValues then fails the test with a NullReferenceException.
            RedirectToRouteResult result = controller.CreateTest(i) as RedirectToRouteResult;
            Assert.AreEqual("IndexListTest", result.RouteValues["action"]);
        }

        [TestMethod]
        public void Create_Post_ReturnsViewIfModelStateIsNotValid()
        {
            TractamentController controller = GetTractamentController(new InMemoryGestioHospitalariaRepository());
            // One model error under the empty key is enough to make ModelState.IsValid false.
            controller.ModelState.AddModelError("", "mock error message");

            Tractament i = Auxiliar.Auxiliar.GetTractamentF(1);

            // The expected message differs from the exception test's path only by how it is
            // reached; both must produce the same ViewBag text.
            ViewResult result = controller.CreateTest(i) as ViewResult;
            Assert.AreEqual("Error en la creació", result.ViewBag.Message);
        }

        [TestMethod]
        public void Create_Post_ReturnsViewIfRepositoryThrowsException()
        {

            InMemoryGestioHospitalariaRepository repository = new InMemoryGestioHospitalariaRepository();

            Exception exceptionToThrow = new Exception();
            // Once set, the in-memory repository raises this exception, which sends CreateTest
            // into its error path.
            repository.ExceptionToThrow = exceptionToThrow;

            TractamentController controller = GetTractamentController(repository);
     
            Tractament i = Auxiliar.Auxiliar.GetTractamentID_1();

            ViewResult result = controller.CreateTest(i) as ViewResult;
            Assert.AreEqual("Error en la creació", result.ViewBag.Message);
            // The empty key holds model-level errors; the test expects the caught exception to be
            // stored there.
            var actualModelState = result.ViewData.ModelState[""];
            Assert.IsNotNull(actualModelState);
            Assert.IsTrue(actualModelState.Errors.Any());
            // Exception does not override Equals, so this passes only if the very same exception
            // object was recorded.
            Assert.AreEqual(exceptionToThrow, actualModelState.Errors[0].Exception);
        }

        [TestMethod]
        public void Edit_Get_ReturnsRedirectOnSuccess()
        {
            TractamentController controller = GetTractamentController(new InMemoryGestioHospitalariaRepository());
            // The GET overload takes an id; the empty repository is enough for the view and its
            // message to come back.
            ViewResult result = controller.EditTest(1) as ViewResult;
            Assert.AreEqual("Entrada Edició", result.ViewBag.Message);     
        }  
        
        [TestMethod]
        public void Edit_Post_ReturnsRedirectOnSuccess()
        {
            TractamentController controller = GetTractamentController(new InMemoryGestioHospitalariaRepository());

            Tractament i = Auxiliar.Auxiliar.GetTractamentID_1();

            // Even with an empty repository, a valid model is expected to end in a redirect to
            // IndexListTest.
            RedirectToRouteResult result = controller.EditTest(i) as RedirectToRouteResult;
            Assert.AreEqual("IndexListTest", result.RouteValues["action"]);
        }

        [TestMethod]
        public void Edit_Post_ReturnsViewIfModelStateIsNotValid()
        {
            TractamentController controller = GetTractamentController(new InMemoryGestioHospitalariaRepository());
            // Same invalid-state setup as the Create test, but the Edit path has its own message
            // text.
            controller.ModelState.AddModelError("", "mock error message");

            Tractament i = Auxiliar.Auxiliar.GetTractamentF(1);

            ViewResult result = controller.EditTest(i) as ViewResult;
            Assert.AreEqual("Error en la Edició", result.ViewBag.Message);
        }

        [TestMethod]
        public void Edit_Post_ReturnsViewIfRepositoryThrowsException()
        {

            InMemoryGestioHospitalariaRepository repository = new InMemoryGestioHospitalariaRepository();

            Exception exceptionToThrow = new Exception();
            // The same throwing repository setup, here reaching EditTest's error path; the message
            // and the recorded exception object are both checked.
            repository.ExceptionToThrow = exceptionToThrow;

            TractamentController controller = GetTractamentController(repository);

            Tractament i = Auxiliar.Auxiliar.GetTractamentID_1();

            ViewResult result = controller.EditTest(i) as ViewResult;
            Assert.AreEqual("Error en la Edició", result.ViewBag.Message);
            var actualModelState = result.ViewData.ModelState[""];
            Assert.IsNotNull(actualModelState);
            Assert.IsTrue(actualModelState.Errors.Any());
            Assert.AreEqual(exceptionToThrow, actualModelState.Errors[0].Exception);
        }  
        
        [TestMethod]
        public void Delete_Get_ReturnsRedirectOnSuccess()
        {
            TractamentController controller = GetTractamentController(new InMemoryGestioHospitalariaRepository());
            // GET Delete with an id is expected to return a view with the message below, not a
            // redirect.
            ViewResult result = controller.DeleteTest(1) as ViewResult;
            Assert.AreEqual("Eliminació", result.ViewBag.Message);      
        }  
        
        [TestMethod]
        public void Delete_Post_ReturnsRedirectOnSuccess()
        {
            TractamentController controller = GetTractamentController(new InMemoryGestioHospitalariaRepository());

            Tractament i = Auxiliar.Auxiliar.GetTractamentID_1();

            // DeleteTest with a model is the POST path and, on success, redirects to the same
            // listing action as Create and Edit.
            RedirectToRouteResult result = controller.DeleteTest(i) as RedirectToRouteResult;
            Assert.AreEqual("IndexListTest", result.RouteValues["action"]);
        }

        [TestMethod]
        public void Delete_Post_ReturnsViewIfModelStateIsNotValid()
        {
            TractamentController controller = GetTractamentController(new InMemoryGestioHospitalariaRepository());
            controller.ModelState.AddModelError("", "mock error message");

            Tractament i = Auxiliar.Auxiliar.GetTractamentF(1);

            // Unlike Create and Edit, Delete has no test here with a throwing repository.
            ViewResult result = controller.DeleteTest(i) as ViewResult;
            Assert.AreEqual("Error en l'eliminació", result.ViewBag.Message);
        }

        /// <summary>
        /// Each action, GET and POST, must send a session whose employee type is not permitted to
        /// the Logout action.
        /// </summary>
        [TestMethod]
        public void Ask_For_UserSessionNoOK()
        {
            TractamentController controller = new TractamentController(new InMemoryGestioHospitalariaRepository());
            TestControllerBuilder builder = new TestControllerBuilder();

            // TestControllerBuilder gives the controller a fake HttpContext with a working
            // Session, which GetTractamentController does not provide.
            builder.InitializeController(controller);

            Tractament i = Auxiliar.Auxiliar.GetTractamentID_1();
            // Written after InitializeController so that it lands in the builder's session.
            controller.HttpContext.Session["IDTipusEmpleat"] = 5; //tipus no permès    
        
            // The four arguments are passed as they stand; only the redirect target is checked.
            RedirectToRouteResult result = controller.Index(null, null, null, 0) as RedirectToRouteResult;
            Assert.AreEqual("Logout", result.RouteValues["action"]);

            result = controller.Details(0) as RedirectToRouteResult;
            Assert.AreEqual("Logout", result.RouteValues["action"]);

            result = controller.Create("1") as RedirectToRouteResult;
            Assert.AreEqual("Logout", result.RouteValues["action"]);

            result = controller.Create(i) as RedirectToRouteResult;
            Assert.AreEqual("Logout", result.RouteValues["action"]);

            result = controller.Edit(0) as RedirectToRouteResult;
            Assert.AreEqual("Logout", result.RouteValues["action"]);

            result = controller.Edit(i) as RedirectToRouteResult;
            Assert.AreEqual("Logout", result.RouteValues["action"]);

            result = controller.Delete(0) as RedirectToRouteResult;
            Assert.AreEqual("Logout", result.RouteValues["action"]);

            // DeleteConfirmed is the POST of Delete, and it must refuse the session too.
            result = controller.DeleteConfirmed(i.ID_Tractament) as RedirectToRouteResult;
            Assert.AreEqual("Logout", result.RouteValues["action"]);
        }



        /// <summary>
        /// With a permitted type stored, every action is still expected to redirect to Logout and
        /// leave an error text in Session["ErrorMes"].
        /// </summary>
        [TestMethod]
        public void Ask_For_UserSessionOKAndErrorEntityGestioHospitalariaManagerRepository()
        {
            TractamentController controller = new TractamentController(new InMemoryGestioHospitalariaRepository());
            TestControllerBuilder builder = new TestControllerBuilder();

            builder.InitializeController(controller);

            Tractament i = Auxiliar.Auxiliar.GetTractamentID_1();
            // Stored as a boxed int; the permitted value differs from the refused value 5 in the
            // previous test.
            controller.HttpContext.Session["IDTipusEmpleat"] = 2; //tipus permès
            
            RedirectToRouteResult result = controller.Index(null, null, null, 0) as RedirectToRouteResult;
            Assert.AreEqual("Logout", result.RouteValues["action"]);
            // This text is the default message of InvalidCastException, so the test expects the
            // controller to catch such an exception and store its Message in the session.
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

            result = controller.Details(0) as RedirectToRouteResult;
            Assert.AreEqual("Logout", result.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

            result = controller.Create("1") as RedirectToRouteResult;
            Assert.AreEqual("Logout", result.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

            result = controller.Create(i) as RedirectToRouteResult;
            Assert.AreEqual("Logout", result.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

            result = controller.Edit(0) as RedirectToRouteResult;
            Assert.AreEqual("Logout", result.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

            result = controller.Edit(i) as RedirectToRouteResult;
            Assert.AreEqual("Logout", result.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);
            
            result = controller.Delete(0) as RedirectToRouteResult;
            Assert.AreEqual("Logout", result.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

            // The session value is never cleared between calls, so each check reads what is in
            // Session["ErrorMes"] after that call.
            result = controller.DeleteConfirmed(i.ID_Tractament) as RedirectToRouteResult;
            Assert.AreEqual("Logout", result.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);
        }

        /// <summary>
        /// With a permitted session, the string overload of Create given an empty string is
        /// expected to redirect to Index.
        /// </summary>
        [TestMethod]
        public void Ask_UserToSelect()
        {
            TractamentController controller = new TractamentController(new InMemoryGestioHospitalariaRepository());
            TestControllerBuilder builder = new TestControllerBuilder();

            builder.InitializeController(controller);

            Tractament i = Auxiliar.Auxiliar.GetTractamentID_1();
            controller.HttpContext.Session["IDTipusEmpleat"] = 2; //tipus permès

            // Compare with Create("1") above, which under the same permitted type ended at Logout
            // with an error stored.
            RedirectToRouteResult result = controller.Create("") as RedirectToRouteResult;
            Assert.AreEqual("Index", result.RouteValues["action"]);
        }

    }
}

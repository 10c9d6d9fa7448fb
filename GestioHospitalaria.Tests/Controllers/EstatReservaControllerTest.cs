/*
 * Unit tests for EstatReservaController, run against an InMemoryGestioHospitalariaRepository so
 * that no database is needed. Most tests call the controller's *Test actions (IndexListTest,
 * CreateTest, EditTest, DeleteTest) and check the ViewBag message, the redirect target or the
 * model errors they produce. Those controllers are built by GetEstatReservaController, whose
 * context fixes the User but not the Session. The last two tests call the real actions instead, so
 * they use MvcContrib's TestControllerBuilder to get a working Session and set IDTipusEmpleat in
 * it before any call.
 */
using GestioHospitalaria.Controllers;
using System.Security.Principal;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using GestioHospitalaria.Tests.Models;
using GestioHospitalaria.Auxiliar;
using GestioHospitalaria.Models;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Data.Entity.Validation;
using System.Data.Entity;
using System.Web.Security;
using System.IO;
using System.Activities.Expressions;
using MvcContrib.TestHelper;



namespace GestioHospitalaria.Tests.Controllers
{
    /// <summary>
    /// Each test builds its own repository and controller, so no state is carried from one test to
    /// the next.
    /// </summary>
    [TestClass]
    public class EstatReservaControllerTest
    {
        /// <summary>
        /// With an empty repository the listing still returns a ViewResult, and its ViewBag.Message
        /// must be exactly "Index List Test".
        /// </summary>
        [TestMethod]
        public void Index_Get_AsksForIndexViewMessage()
        {

            //arrange
            EstatReservaController controller = GetEstatReservaController(new InMemoryGestioHospitalariaRepository());
            //act
            ViewResult result = controller.IndexListTest();
            //assert
            Assert.AreEqual("Index List Test", result.ViewBag.Message);
        }

        /// <summary>
        /// A single element added to the repository must show up in the model handed to the list
        /// view.
        /// </summary>
        [TestMethod]
        public void Index_Get_RetrievesAllEstatReservaFromRepository()
        {

            //arrange
            EstatReserva A = Auxiliar.Auxiliar.GetEstatReservaF(1);
            // The repository is filled before the controller is built, so the controller reads
            // from a repository that already holds A.
            InMemoryGestioHospitalariaRepository repository = new InMemoryGestioHospitalariaRepository();
            repository.AddEstatReserva(A);

            EstatReservaController controller = GetEstatReservaController(repository);

            //act
            ViewResult result = controller.IndexListTest();
            // The cast throws InvalidCastException, failing the test, if the model is anything
            // other than a sequence of EstatReserva.
            IEnumerable<EstatReserva> t = (IEnumerable<EstatReserva>)result.ViewData.Model;
            //assert
            CollectionAssert.Contains(t.ToList(), A);
        }


        /// <summary>
        /// Checks the repository after CreateTest rather than the action's result, so the test
        /// covers only the storing side of a successful create.
        /// </summary>
        [TestMethod]
        public void Create_Post_PutsValidElementIntoRepository()
        {
            //arrange
            InMemoryGestioHospitalariaRepository repository = new InMemoryGestioHospitalariaRepository();
            EstatReservaController controller = GetEstatReservaController(repository);
            EstatReserva A = Auxiliar.Auxiliar.GetEstatReservaID_1();


            //act
            controller.CreateTest(A);
            //assert

            IEnumerable<EstatReserva> listReturn = repository.GetAllEstatReserva();
            // Contains uses EstatReserva's equality, so passing the same instance A that was
            // created always satisfies it.
            Assert.IsTrue(listReturn.Contains(A));
            
        }



        /// <summary>
        /// The cast to RedirectToRouteResult makes the test fail if a valid create returns a view
        /// instead of redirecting.
        /// </summary>
        [TestMethod]
        public void Create_Post_ReturnsRedirectOnSuccess()
        {
            //arrange
            EstatReservaController controller = GetEstatReservaController(new InMemoryGestioHospitalariaRepository());
            EstatReserva A = Auxiliar.Auxiliar.GetEstatReservaID_1();
            //act
            RedirectToRouteResult redirectResult = (RedirectToRouteResult)controller.CreateTest(A);

            //assert

            Assert.AreEqual("IndexListTest", redirectResult.RouteValues["action"]);

        }

        /// <summary>
        /// Adding any model error makes ModelState.IsValid false, which must send CreateTest down
        /// its failure branch.
        /// </summary>
        [TestMethod]
        public void Create_Post_ReturnsViewIfModelStateIsNotValid()
        {
            //arrange
            EstatReservaController controller = GetEstatReservaController(new InMemoryGestioHospitalariaRepository());
            // The empty key registers the error at model level rather than against a property.
            controller.ModelState.AddModelError("", "mock error message");

            EstatReserva A = Auxiliar.Auxiliar.GetEstatReservaF(1);
            //act
            ViewResult viewResult = (ViewResult)controller.CreateTest(A);

            //assert
            Assert.AreEqual("Error en la creació", viewResult.ViewBag.Message);
        }

        /// <summary>
        /// Error en la creació del objecte
        /// </summary>
        [TestMethod]
        public void Create_Post_ReturnsViewIfRepositoryThrowsException()
        {
            //arrange
            InMemoryGestioHospitalariaRepository repository = new InMemoryGestioHospitalariaRepository();
            // A plain Exception is enough, because the test only checks that this same object ends
            // up in the model state.
            Exception exception = new Exception();
            // Setting ExceptionToThrow before the controller is built makes the repository fail on
            // the write that CreateTest triggers.
            repository.ExceptionToThrow = exception;


            EstatReservaController controller = GetEstatReservaController(repository);
            EstatReserva A = Auxiliar.Auxiliar.GetEstatReservaID_1();

            //act
            ViewResult viewResult = (ViewResult)controller.CreateTest(A);

            //assert
            Assert.AreEqual("Error en la creació", viewResult.ViewBag.Message);

            // ModelStateDictionary's indexer returns null when the key has no entry, which is what
            // the IsNotNull check below detects.
            ModelState modelState = viewResult.ViewData.ModelState[""];

            Assert.IsNotNull(modelState);

            Assert.IsTrue(modelState.Errors.Any());

            // Exception does not override Equals, so this compares references and proves the
            // caught exception itself was stored, not a copy or a new one.
            Assert.AreEqual(exception, modelState.Errors[0].Exception);

        }


        /// <summary>
        /// The repository is empty, yet EditTest(1) is expected to return a view with "Entrada
        /// Edició", so the GET result does not depend on an element with ID 1 existing.
        /// </summary>
        [TestMethod]
        public void Edit_Get_ReturnsRedirectOnSuccess()
        {
            //arrange
            EstatReservaController controller = GetEstatReservaController(new InMemoryGestioHospitalariaRepository());


            //act
            ViewResult viewResult = (ViewResult)controller.EditTest(1);

            //assert
            Assert.AreEqual("Entrada Edició",viewResult.ViewBag.Message);
            

        }


        /// <summary>
        /// A valid element posted to EditTest must redirect to the IndexListTest action, even
        /// though it was never added to the repository.
        /// </summary>
        [TestMethod]
        public void Edit_Post_ReturnsRedirectOnSuccess()
        {
            //arrange
            EstatReservaController controller = GetEstatReservaController(new InMemoryGestioHospitalariaRepository());
            EstatReserva A = Auxiliar.Auxiliar.GetEstatReservaID_1();

            //act
            RedirectToRouteResult redirectResult = (RedirectToRouteResult)controller.EditTest(A);

            //assert
            Assert.AreEqual("IndexListTest", redirectResult.RouteValues["action"]);

        }

        /// <summary>
        /// Same invalid-model setup as the create case; the edit failure message is "Error en la
        /// Edició", with a capital E.
        /// </summary>
        [TestMethod]
        public void Edit_Post_ReturnsViewIfModelStateIsNotValid()
        {
            //arrange
            EstatReservaController controller = GetEstatReservaController(new InMemoryGestioHospitalariaRepository());
            controller.ModelState.AddModelError("", "mock error message");
            EstatReserva A = Auxiliar.Auxiliar.GetEstatReservaF(1);

            //act
            ViewResult viewResult = (ViewResult)controller.EditTest(A);

            //assert
            Assert.AreEqual("Error en la Edició", viewResult.ViewBag.Message);
        }

        /// <summary>
        /// Error en la edició del objecte
        /// </summary>
        [TestMethod]
        public void Edit_Post_ReturnsViewIfRepositoryThrowsException()
        {
            //arrange
            InMemoryGestioHospitalariaRepository repository = new InMemoryGestioHospitalariaRepository();
            // Same exception path as the create test, but for EditTest, and with the edit failure
            // message.
            Exception exception = new Exception();
            repository.ExceptionToThrow = exception;


            EstatReservaController controller = GetEstatReservaController(repository);
            EstatReserva A = Auxiliar.Auxiliar.GetEstatReservaID_1();

            //act
            ViewResult viewResult = (ViewResult)controller.EditTest(A);

            //assert
            Assert.AreEqual("Error en la Edició", viewResult.ViewBag.Message);

            // The caught exception is expected under the model-level key "" as its first error.
            ModelState modelState = viewResult.ViewData.ModelState[""];

            Assert.IsNotNull(modelState);

            Assert.IsTrue(modelState.Errors.Any());

            Assert.AreEqual(exception, modelState.Errors[0].Exception);

        }


        /// <summary>
        /// As for edit, DeleteTest(1) on an empty repository must still return the confirmation
        /// view with "Eliminació".
        /// </summary>
        [TestMethod]
        public void Delete_Get_ReturnsRedirectOnSuccess()
        {
            //arrange
            EstatReservaController controller = GetEstatReservaController(new InMemoryGestioHospitalariaRepository());


            //act
            ViewResult viewResult = (ViewResult)controller.DeleteTest(1);

            //assert
            Assert.AreEqual("Eliminació", viewResult.ViewBag.Message);
        }


        /// <summary>
        /// A valid element posted to DeleteTest must redirect back to IndexListTest.
        /// </summary>
        [TestMethod]
        public void Delete_Post_ReturnsRedirectOnSuccess()
        {
            //arrange
            EstatReservaController controller = GetEstatReservaController(new InMemoryGestioHospitalariaRepository());
            EstatReserva A = Auxiliar.Auxiliar.GetEstatReservaID_1();

            //act
            RedirectToRouteResult redirectResult = (RedirectToRouteResult)controller.DeleteTest(A);

            //assert
            Assert.AreEqual("IndexListTest", redirectResult.RouteValues["action"]);

        }

        /// <summary>
        /// An invalid model state must stop the delete and return a view with "Error en
        /// l'eliminació".
        /// </summary>
        [TestMethod]
        public void Delete_Post_ReturnsViewIfModelStateIsNotValid()
        {
            //arrange
            EstatReservaController controller = GetEstatReservaController(new InMemoryGestioHospitalariaRepository());
            controller.ModelState.AddModelError("", "mock error message");

            EstatReserva A = Auxiliar.Auxiliar.GetEstatReservaF(1);
            //act
            ViewResult viewResult = (ViewResult)controller.DeleteTest(A);

            //assert
            Assert.AreEqual("Error en l'eliminació", viewResult.ViewBag.Message);
        }


        /// <summary>
        /// With IDTipusEmpleat set to 5 in the session, every real action, GET and POST alike, must
        /// redirect to the Logout action.
        /// </summary>
        [TestMethod]
        public void Ask_For_UserSessionNoOK()
        {
            //arrange
            EstatReservaController controller = new EstatReservaController(new InMemoryGestioHospitalariaRepository());
            // TestControllerBuilder gives the controller an HttpContext with a usable Session.
            // GetEstatReservaController's context does not provide one.
            TestControllerBuilder builder = new TestControllerBuilder();
            builder.InitializeController(controller);
            EstatReserva A = Auxiliar.Auxiliar.GetEstatReservaID_1();

            // The session value must be written before any action runs, since each action reads it
            // when called.
            controller.HttpContext.Session["IDTipusEmpleat"] = 5;
            //act            
            var result1 = (RedirectToRouteResult)controller.Index(null, null,null,0);
            var result2 = (RedirectToRouteResult)controller.Details(0);
            var result3 = (RedirectToRouteResult)controller.Create();
            var result4 = (RedirectToRouteResult)controller.Create(A);
            var result5 = (RedirectToRouteResult)controller.Edit(0);
            var result6 = (RedirectToRouteResult)controller.Edit(A);
            var result8 = (RedirectToRouteResult)controller.Delete(0);
            // DeleteConfirmed is the POST of Delete, and it must refuse the session too.
            var result9 = (RedirectToRouteResult)controller.DeleteConfirmed(A.ID_EstatReserva);
            //assert 
           
            Assert.AreEqual("Logout", result1.RouteValues["action"]);
            Assert.AreEqual("Logout", result2.RouteValues["action"]);
            Assert.AreEqual("Logout", result3.RouteValues["action"]);
            Assert.AreEqual("Logout", result4.RouteValues["action"]);
            Assert.AreEqual("Logout", result5.RouteValues["action"]);
            Assert.AreEqual("Logout", result6.RouteValues["action"]);
            Assert.AreEqual("Logout", result8.RouteValues["action"]);
            Assert.AreEqual("Logout", result9.RouteValues["action"]);
            

           
        }


        /// <summary>
        /// With IDTipusEmpleat set to 1, each action is expected to redirect to Logout and leave
        /// the InvalidCastException message in Session["ErrorMes"]. Each check is made right after
        /// its own call.
        /// </summary>
        [TestMethod]
        public void Ask_For_UserSessionOKAndErrorEntityGestioHospitalariaManagerRepository()
        {
            //arrange
            EstatReservaController controller = new EstatReservaController(new InMemoryGestioHospitalariaRepository());
            TestControllerBuilder builder = new TestControllerBuilder();
            builder.InitializeController(controller);
            EstatReserva A = Auxiliar.Auxiliar.GetEstatReservaID_1();

            // Unlike the test above, this value is expected to get past the session check, so the
            // later failure is what ends each action.
            controller.HttpContext.Session["IDTipusEmpleat"] = 1;
            //act
            var result1 = (RedirectToRouteResult)controller.Index(null, null, null,0);
            // The action name is checked first; the session message is checked on the next line.
            Assert.AreEqual("Logout", result1.RouteValues["action"]);
            // The expected text is the runtime's InvalidCastException message as Mono words it.
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);
            var result2 = (RedirectToRouteResult)controller.Details(0);
            Assert.AreEqual("Logout", result2.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);
            var result3 = (RedirectToRouteResult)controller.Create();
            Assert.AreEqual("Logout", result3.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);
            var result4 = (RedirectToRouteResult)controller.Create(A);
            Assert.AreEqual("Logout", result4.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);
            var result5 = (RedirectToRouteResult)controller.Edit(0);
            Assert.AreEqual("Logout", result5.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);
            var result6 = (RedirectToRouteResult)controller.Edit(A);
            Assert.AreEqual("Logout", result6.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);
            var result8 = (RedirectToRouteResult)controller.Delete(0);
            Assert.AreEqual("Logout", result8.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);
            var result9 = (RedirectToRouteResult)controller.DeleteConfirmed(A.ID_EstatReserva);
            Assert.AreEqual("Logout", result9.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

        }
        
         




        /// <summary>
        /// Instancia el Controllador que executem
        /// </summary>
        private static EstatReservaController GetEstatReservaController(IGestioHospitalariaRepository repository)
        {


            // The repository is passed in so that a test can prepare it first, for example by
            // adding elements or setting ExceptionToThrow.
            EstatReservaController controller = new EstatReservaController(repository);

            // Controller is set on the context as well, so the context and the controller point at
            // each other.
            controller.ControllerContext = new ControllerContext()
            {
                Controller = controller,
                RequestContext = new RequestContext(new MockHttpContext(), new RouteData())
            };
            return controller;

        }


        /// <summary>
        /// An HttpContextBase whose only override is User. Every other member keeps the base class
        /// behaviour, so Session is not available through this context.
        /// </summary>
        private class MockHttpContext : HttpContextBase
        {
            /// <summary>
            /// GenericIdentity with a non-empty name reports IsAuthenticated as true. The null
            /// roles array means the user belongs to no role.
            /// </summary>
            private readonly IPrincipal _user = new GenericPrincipal(new GenericIdentity("someUser"), null);

            /// <summary>
            /// The getter always returns the same fixed principal, whatever has been assigned.
            /// </summary>
            public override IPrincipal User
            {
                get
                {
                    return _user;
                }
                // An assignment is passed to the base setter and never changes what the getter
                // returns.
                set
                {
                    base.User = value;
                }
            }
        }
    }
}

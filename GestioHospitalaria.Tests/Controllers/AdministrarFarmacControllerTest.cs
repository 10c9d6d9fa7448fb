/*
 * Unit tests for the pharmacy-administration controller, run against an in-memory repository so
 * that no database is involved. Most tests build the controller through
 * GetAdministrarFarmacController, which attaches a fake HttpContext. They then call the
 * controller's *Test action variants and check ViewBag messages, redirect targets, repository
 * contents and ModelState errors. Failures are forced either by adding a ModelState error before
 * the call or by setting the repository's ExceptionToThrow. The two session tests use MvcContrib's
 * TestControllerBuilder instead, so that Session works: they put an employee-type value in
 * Session["IDTipusEmpleat"] and expect each real action they call to redirect to Logout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using GestioHospitalaria.Controllers;
using GestioHospitalaria.Models;
using GestioHospitalaria.Tests.Models;
using MvcContrib.TestHelper;
using System.Web;
using System.Web.Mvc;
using GestioHospitalaria.Auxiliar;


namespace GestioHospitalaria.Tests.Controllers
{
    /// <summary>
    /// Each test creates its own repository and controller, so no state is shared between tests and
    /// they can run in any order.
    /// </summary>
    [TestClass]
    public class AdministrarFarmacControllerTest
    {

        /// <summary>
        /// An empty repository is enough here, because only the ViewBag message of the list action
        /// is checked.
        /// </summary>
        [TestMethod]
        public void Index_Get_AsksForIndexViewMessage()
        {
            AdministrarFarmacController controller = GetAdministrarFarmacController(new InMemoryGestioHospitalariaRepository());

            var result = controller.IndexListTest();

            Assert.AreEqual("Index List Test", result.ViewBag.Message);
        }


        [TestMethod]
        public void Index_Get_RetrievesAllAdministrarFarmacFromRepository()
        {

            // One record is added before the controller is built, so the list action has something
            // to return.
            AdministrarFarmac testAdministrarFarmac = Auxiliar.Auxiliar.GetAdministrarFarmacF(1);
            InMemoryGestioHospitalariaRepository repository = new InMemoryGestioHospitalariaRepository();
            repository.AddAdministrarFarmac(testAdministrarFarmac);
            AdministrarFarmacController controller = GetAdministrarFarmacController(repository);

            var result = controller.IndexListTest();

            // The `as` cast yields null if the model is not an IEnumerable<AdministrarFarmac>, and
            // then ToList below throws instead of the assertion failing.
            var model = result.ViewData.Model as IEnumerable<AdministrarFarmac>;

            // CollectionAssert.Contains compares with Equals, so it passes when the model holds
            // this same object or one equal to it.
            CollectionAssert.Contains(model.ToList(), testAdministrarFarmac);
        }



        /// <summary>
        /// Checks the repository after the call rather than the result, so the record must be
        /// stored even though the action redirects.
        /// </summary>
        [TestMethod]
        public void Create_Post_PutsValidElementIntoRepository()
        {
            InMemoryGestioHospitalariaRepository repository = new InMemoryGestioHospitalariaRepository();
            AdministrarFarmacController controller = GetAdministrarFarmacController(repository);
            AdministrarFarmac administrarfarmac = Auxiliar.Auxiliar.GetAdministrarFarmacID_1();

            // The result is ignored; only the side effect on the shared repository object matters.
            var result = controller.CreateTest(administrarfarmac);
            var AdministrarFarmacList = repository.GetAllAdministrarFarmac();

            Assert.IsTrue(AdministrarFarmacList.Contains(administrarfarmac));
        }

        /// <summary>
        /// If CreateTest returns anything other than a RedirectToRouteResult, result is null and
        /// reading RouteValues throws NullReferenceException, which fails the test.
        /// </summary>
        [TestMethod]
        public void Create_Post_ReturnsRedirectOnSuccess()
        {
            AdministrarFarmacController controller = GetAdministrarFarmacController(new InMemoryGestioHospitalariaRepository());
            AdministrarFarmac administrarfarmac = Auxiliar.Auxiliar.GetAdministrarFarmacID_1();

            var result = controller.CreateTest(administrarfarmac) as RedirectToRouteResult;

            Assert.AreEqual("IndexListTest", result.RouteValues["action"]);
        }


        [TestMethod]
        public void Create_Post_ReturnsViewIfModelStateIsNotValid()
        {
            AdministrarFarmacController controller = GetAdministrarFarmacController(new InMemoryGestioHospitalariaRepository());
            // An error under the empty key is a model-level error; it makes ModelState.IsValid
            // false before the action runs.
            controller.ModelState.AddModelError("", "mock error message");
            AdministrarFarmac administrarfarmac = Auxiliar.Auxiliar.GetAdministrarFarmacF(1);

            var result = controller.CreateTest(administrarfarmac) as ViewResult;

            Assert.AreEqual("Error en la creació", result.ViewBag.Message);
        }

        [TestMethod]
        public void Create_Post_ReturnsViewIfRepositoryThrowsException()
        {
            InMemoryGestioHospitalariaRepository repository = new InMemoryGestioHospitalariaRepository();
            Exception ex = new Exception();
            // The repository is set to throw this exact instance, so the assertions below can
            // check that the controller puts it into ModelState.
            repository.ExceptionToThrow = ex;
            AdministrarFarmacController controller = GetAdministrarFarmacController(repository);
            AdministrarFarmac administrarfarmac = Auxiliar.Auxiliar.GetAdministrarFarmacID_1();

            var result = controller.CreateTest(administrarfarmac) as ViewResult;

            Assert.AreEqual("Error en la creació", result.ViewBag.Message);

            // The ModelStateDictionary indexer returns null for a missing key, which is why the
            // entry is checked for null first.
            var modelState = result.ViewData.ModelState[""];
            Assert.IsNotNull(modelState);
            Assert.IsTrue(modelState.Errors.Any());
            // Exception does not override Equals, so this is a reference comparison: the recorded
            // error must carry the very instance set on the repository.
            Assert.AreEqual(ex, modelState.Errors[0].Exception);
        }

        /// <summary>
        /// The repository is empty, yet EditTest(1) is still expected to return a view carrying the
        /// edit-entry message.
        /// </summary>
        [TestMethod]
        public void Edit_Get_ReturnsRedirectOnSuccess()
        {
            AdministrarFarmacController controller = GetAdministrarFarmacController(new InMemoryGestioHospitalariaRepository());

            var result = controller.EditTest(1) as ViewResult;

            Assert.AreEqual("Entrada Edició", result.ViewBag.Message);

        }

        [TestMethod]
        public void Edit_Post_ReturnsRedirectOnSuccess()
        {
            AdministrarFarmacController controller = GetAdministrarFarmacController(new InMemoryGestioHospitalariaRepository());
            AdministrarFarmac administrarfarmac = Auxiliar.Auxiliar.GetAdministrarFarmacID_1();

            // The repository is empty, so the edited record does not exist; the expected outcome
            // is still a redirect to IndexListTest.
            var result = controller.EditTest(administrarfarmac) as RedirectToRouteResult;

            Assert.AreEqual("IndexListTest", result.RouteValues["action"]);
        }

        [TestMethod]
        public void Edit_Post_ReturnsViewIfModelStateIsNotValid()
        {
            AdministrarFarmacController controller = GetAdministrarFarmacController(new InMemoryGestioHospitalariaRepository());
            // The same model-level error as in the Create test; here it leads to the edit error
            // message.
            controller.ModelState.AddModelError("", "mock error message");
            AdministrarFarmac administrarfarmac = Auxiliar.Auxiliar.GetAdministrarFarmacF(1);

            var result = controller.EditTest(administrarfarmac) as ViewResult;

            Assert.AreEqual("Error en la Edició", result.ViewBag.Message);
        }

        [TestMethod]
        public void Edit_Post_ReturnsViewIfRepositoryThrowsException()
        {
            InMemoryGestioHospitalariaRepository repository = new InMemoryGestioHospitalariaRepository();
            Exception ex = new Exception();
            // As in the Create test, the thrown instance must reappear as the first error under
            // the empty ModelState key.
            repository.ExceptionToThrow = ex;
            AdministrarFarmacController controller = GetAdministrarFarmacController(repository);
            AdministrarFarmac administrarfarmac = Auxiliar.Auxiliar.GetAdministrarFarmacID_1();

            var result = controller.EditTest(administrarfarmac) as ViewResult;

            Assert.AreEqual("Error en la Edició", result.ViewBag.Message);

            var modelState = result.ViewData.ModelState[""];
            Assert.IsNotNull(modelState);
            Assert.IsTrue(modelState.Errors.Any());
            Assert.AreEqual(ex, modelState.Errors[0].Exception);
        }

        [TestMethod]
        public void Delete_Get_ReturnsRedirectOnSuccess()
        {
            AdministrarFarmacController controller = GetAdministrarFarmacController(new InMemoryGestioHospitalariaRepository());

            // Like the Edit GET test, this asks for ID 1 from an empty repository and expects a
            // view with the delete message.
            var result = controller.DeleteTest(1) as ViewResult;

            Assert.AreEqual("Eliminació", result.ViewBag.Message);

        }

        [TestMethod]
        public void Delete_Post_ReturnsRedirectOnSuccess()
        {
            AdministrarFarmacController controller = GetAdministrarFarmacController(new InMemoryGestioHospitalariaRepository());
            AdministrarFarmac administrarfarmac = Auxiliar.Auxiliar.GetAdministrarFarmacID_1();

            // The delete POST is expected to redirect to the list action even though nothing was
            // stored.
            var result = controller.DeleteTest(administrarfarmac) as RedirectToRouteResult;

            Assert.AreEqual("IndexListTest", result.RouteValues["action"]);
        }

        [TestMethod]
        public void Delete_Post_ReturnsViewIfModelStateIsNotValid()
        {
            AdministrarFarmacController controller = GetAdministrarFarmacController(new InMemoryGestioHospitalariaRepository());
            // A model-level error must make the delete POST return a view with the delete error
            // message rather than redirect.
            controller.ModelState.AddModelError("", "mock error message");
            AdministrarFarmac administrarfarmac = Auxiliar.Auxiliar.GetAdministrarFarmacF(1);

            var result = controller.DeleteTest(administrarfarmac) as ViewResult;

            Assert.AreEqual("Error en l'eliminació", result.ViewBag.Message);
        }

        [TestMethod]
        public void Ask_For_UserSessionNoOK()
        {


            // The controller is built directly, not through the helper, because MockHttpContext
            // does not override Session; TestControllerBuilder supplies a context whose Session
            // can be read and written.
            AdministrarFarmacController controller = new AdministrarFarmacController(new InMemoryGestioHospitalariaRepository());
            TestControllerBuilder builder = new TestControllerBuilder();
            builder.InitializeController(controller);

            AdministrarFarmac administrarfarmac = Auxiliar.Auxiliar.GetAdministrarFarmacID_1();
            //Valor asociado al tipus d'empleat
            controller.ControllerContext.HttpContext.Session["IDTipusEmpleat"] = 5;
            // Each call is cast to RedirectToRouteResult; a null here means the action did not
            // redirect, and the matching assertion below then throws.
            var TestManteniment = controller.Index(null, null, null, 0) as RedirectToRouteResult;
            var TestDetails = controller.Details(0) as RedirectToRouteResult;
            var TestCreateGET = controller.Create() as RedirectToRouteResult;
            var TestCreatePOST = controller.Create(administrarfarmac) as RedirectToRouteResult;
            var TestEditGET = controller.Edit(0) as RedirectToRouteResult;
            var TestEditPOST = controller.Edit(administrarfarmac) as RedirectToRouteResult;
            var TestDeleteGET = controller.Delete(0) as RedirectToRouteResult;
            // DeleteConfirmed is the POST of Delete, and it must refuse the session too.
            var TestDeletePOST = controller.DeleteConfirmed(administrarfarmac.ID_AdministrarFarmac) as RedirectToRouteResult;

            // With employee type 5 in the session, each action, GET and POST alike, must send the
            // user to the Logout action.
            Assert.AreEqual("Logout", TestManteniment.RouteValues["action"]);
            Assert.AreEqual("Logout", TestDetails.RouteValues["action"]);
            Assert.AreEqual("Logout", TestCreateGET.RouteValues["action"]);
            Assert.AreEqual("Logout", TestCreatePOST.RouteValues["action"]);
            Assert.AreEqual("Logout", TestEditGET.RouteValues["action"]);
            Assert.AreEqual("Logout", TestEditPOST.RouteValues["action"]);
            Assert.AreEqual("Logout", TestDeleteGET.RouteValues["action"]);
            Assert.AreEqual("Logout", TestDeletePOST.RouteValues["action"]);


        }

        [TestMethod]
        public void Ask_For_UserSessionOKAndErrorEntityGestioHospitalariaManagerRepository()
        {


            // Same setup as the previous test, but with a different employee type in the session.
            AdministrarFarmacController controller = new AdministrarFarmacController(new InMemoryGestioHospitalariaRepository());
            TestControllerBuilder builder = new TestControllerBuilder();
            builder.InitializeController(controller);

            AdministrarFarmac administrarfarmac = Auxiliar.Auxiliar.GetAdministrarFarmacID_1();
            //Valor asociado al tipus d'empleat
            controller.ControllerContext.HttpContext.Session["IDTipusEmpleat"] = 3;
            // After each call the test checks both the redirect and the message left in
            // Session["ErrorMes"]. The session is shared by all the calls, so the check follows
            // every call in turn.
            var TestManteniment = controller.Index(null, null, null, 0) as RedirectToRouteResult;
            Assert.AreEqual("Logout", TestManteniment.RouteValues["action"]);
            // The Session error text is the platform's InvalidCastException message, as Mono words
            // it; the exact wording comes from the runtime resources.
            Assert.AreEqual("Specified cast is not valid.", controller.ControllerContext.HttpContext.Session["ErrorMes"]);
            var TestDetails = controller.Details(0) as RedirectToRouteResult;
            Assert.AreEqual("Logout", TestDetails.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.ControllerContext.HttpContext.Session["ErrorMes"]);
            var TestCreateGET = controller.Create() as RedirectToRouteResult;
            Assert.AreEqual("Logout", TestCreateGET.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.ControllerContext.HttpContext.Session["ErrorMes"]);
            var TestCreatePOST = controller.Create(administrarfarmac) as RedirectToRouteResult;
            Assert.AreEqual("Logout", TestCreatePOST.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.ControllerContext.HttpContext.Session["ErrorMes"]);
            var TestEditGET = controller.Edit(0) as RedirectToRouteResult;
            Assert.AreEqual("Logout", TestEditGET.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.ControllerContext.HttpContext.Session["ErrorMes"]);
            var TestEditPOST = controller.Edit(administrarfarmac) as RedirectToRouteResult;
            Assert.AreEqual("Logout", TestEditPOST.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.ControllerContext.HttpContext.Session["ErrorMes"]);
            var TestDeleteGET = controller.Delete(0) as RedirectToRouteResult;
            Assert.AreEqual("Logout", TestDeleteGET.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.ControllerContext.HttpContext.Session["ErrorMes"]);
            // DeleteConfirmed takes the record's ID rather than the object.
            var TestDeletePOST = controller.DeleteConfirmed(administrarfarmac.ID_AdministrarFarmac) as RedirectToRouteResult;
            Assert.AreEqual("Logout", TestDeletePOST.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.ControllerContext.HttpContext.Session["ErrorMes"]);



        }






        /// <summary>
        /// Controller.HttpContext comes from ControllerContext, so without this assignment the
        /// controller would see no HttpContext or User. RouteData is left empty because the tests
        /// read only the route values of the results.
        /// </summary>
        private static AdministrarFarmacController GetAdministrarFarmacController(IGestioHospitalariaRepository repository)
        {
            AdministrarFarmacController controller = new AdministrarFarmacController(repository);
            controller.ControllerContext = new ControllerContext
            {
                Controller = controller,
                RequestContext = new System.Web.Routing.RequestContext(new MockHttpContext(), new System.Web.Routing.RouteData())
            };

            return controller;
        }

        //Mock of HttpContext.
        private class MockHttpContext : HttpContextBase
        {
            /// <summary>
            /// A GenericPrincipal with null roles answers false to IsInRole for every role, so this
            /// user is named but has no roles.
            /// </summary>
            private readonly System.Security.Principal.IPrincipal _user = new System.Security.Principal.GenericPrincipal(new System.Security.Principal.GenericIdentity("someUser"), null);

            public override System.Security.Principal.IPrincipal User
            {
                get { return _user; }
                // The setter forwards to HttpContextBase, while the getter always returns the
                // fixed principal above, so an assigned user is never returned.
                set
                {
                    base.User = value;
                }
            }
        }

    }

}

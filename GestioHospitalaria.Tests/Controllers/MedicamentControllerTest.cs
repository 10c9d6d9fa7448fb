/*
 * Unit tests for MedicamentController: its test actions (IndexListTest, CreateTest, EditTest,
 * DeleteTest) and its session-checked actions. The test actions run against an in-memory
 * repository and are checked by the ViewBag messages, redirect targets and ModelState errors they
 * produce. GetMedicamentController and MockHttpContext give those controllers a fixed user and
 * empty route data. The session tests use MvcContrib's TestControllerBuilder instead, which
 * provides a working Session to write IDTipusEmpleat into. Each test builds its own repository and
 * controller, so no state is shared between tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using GestioHospitalaria.Controllers;
using GestioHospitalaria.Tests.Models;
using GestioHospitalaria.Models;
using GestioHospitalaria.Auxiliar;
using System.Web.Routing;
using System.Security.Principal;
using System.Web;
using MvcContrib.TestHelper;

namespace GestioHospitalaria.Tests.Controllers
{
    [TestClass]
    public class MedicamentControllerTest
    {
        //Proves que el IndexListTest mostra la vista correcta
        [TestMethod]
        public void Index_Get_AsksForIndexViewMessage()
        {
            // Arrange
            var controller = GetMedicamentController(new InMemoryGestioHospitalariaRepository());
            // Act
            var result = controller.IndexListTest();

            // Assert
            Assert.AreEqual("Index List Test", result.ViewBag.Message);
        }

        /// <summary>
        /// Lists the repository's contents through IndexListTest and expects a medicament added
        /// beforehand to be among them.
        /// </summary>
        [TestMethod]
        public void Index_Get_RetrievesAllMedicamentFromRepository()
        {
            // Arrange
            Medicament bp = Auxiliar.Auxiliar.GetMedicamentF(1);
            var repository = new InMemoryGestioHospitalariaRepository();
            repository.AddMedicament(bp);
            var controller = GetMedicamentController(repository);

            // Act
            var result = controller.IndexListTest();

            // Assert
            var list = result.ViewData.Model as IEnumerable<Medicament>;
            // If the model is not an IEnumerable<Medicament>, list is null and ToList throws,
            // failing the test. Otherwise Contains matches by Equals, so the same instance that
            // was added is found.
            CollectionAssert.Contains(list.ToList(), bp);
        }

        /// <summary>
        /// Reads the repository back after CreateTest to show the valid medicament was stored, not
        /// just accepted.
        /// </summary>
        [TestMethod]
        public void Create_Post_PutsValidElementIntoRepository()
        {
            // Arrange
            var repository = new InMemoryGestioHospitalariaRepository();
            var controller = GetMedicamentController(repository);
            var bp = Auxiliar.Auxiliar.GetMedicamentID_1();

            // Act
            controller.CreateTest(bp);

            // Assert
            var bplist = repository.GetAllMedicament();

            Assert.IsTrue(bplist.Contains(bp));
        }

        /// <summary>
        /// The cast fails the test with InvalidCastException if CreateTest returns anything other
        /// than a redirect; on success it must point to the IndexListTest action.
        /// </summary>
        [TestMethod]
        public void Create_Post_ReturnsRedirectOnSuccess()
        {
            // Arrange
            var controller = GetMedicamentController(new InMemoryGestioHospitalariaRepository());
            var bp = Auxiliar.Auxiliar.GetMedicamentID_1();

            // Act
            var result = (RedirectToRouteResult)controller.CreateTest(bp);

            // Assert
            Assert.AreEqual("IndexListTest", result.RouteValues["action"]);
        }

        [TestMethod]
        public void Create_Post_ReturnsViewIfModelStateIsNotValid()
        {
            // Arrange
            var controller = GetMedicamentController(new InMemoryGestioHospitalariaRepository());
            // Any error, even under the empty key, makes ModelState.IsValid false. CreateTest is
            // then expected to return a view with the creation error message instead of
            // redirecting.
            controller.ModelState.AddModelError("", "mock error message");

            var bp = Auxiliar.Auxiliar.GetMedicamentF(1);

            // Act
            var result = (ViewResult)controller.CreateTest(bp);

            // Assert
            Assert.AreEqual("Error en la creació", result.ViewBag.Message);
        }

        [TestMethod]
        public void Create_Post_ReturnsViewIfRepositoryThrowsException()
        {
            // Arrange
            var repository = new InMemoryGestioHospitalariaRepository();
            var exception = new Exception();
            // The repository holds this exact instance. The assertions below expect CreateTest to
            // catch the failure and return a view rather than letting it propagate.
            repository.ExceptionToThrow = exception;
            var controller = GetMedicamentController(repository);

            var bp = Auxiliar.Auxiliar.GetMedicamentID_1();

            // Act
            var result = (ViewResult)controller.CreateTest(bp);

            // Assert
            Assert.AreEqual("Error en la creació", result.ViewBag.Message);
            // The empty key is where the test expects the caught exception to be recorded. The
            // lookup returns null if nothing was added there, which the next assertion catches.
            var modelErrors = result.ViewData.ModelState[""];
            Assert.IsNotNull(modelErrors);
            Assert.IsTrue(modelErrors.Errors.Any());
            // Exception does not override Equals, so this compares by reference and proves the
            // stored error carries the very object the repository held.
            Assert.AreEqual(exception, modelErrors.Errors[0].Exception);

        }

        /*=============== EDIT ================*/


        [TestMethod]
        public void Edit_Get_ReturnsRedirectOnSuccess()
        {
            // Arrange
            var controller = GetMedicamentController(new InMemoryGestioHospitalariaRepository());

            // Act
            var result = (ViewResult)controller.EditTest(1);

            // Assert
            Assert.AreEqual("Entrada Edició", result.ViewBag.Message);

        }

        /// <summary>
        /// The medicament is never added to the repository before EditTest is called. A successful
        /// edit is still expected to redirect to IndexListTest.
        /// </summary>
        [TestMethod]
        public void Edit_Post_ReturnsRedirectOnSuccess()
        {
            // Arrange
            var controller = GetMedicamentController(new InMemoryGestioHospitalariaRepository());
            var bp = Auxiliar.Auxiliar.GetMedicamentID_1();

            // Act
            var result = (RedirectToRouteResult)controller.EditTest(bp);

            // Assert
            Assert.AreEqual("IndexListTest", result.RouteValues["action"]);
        }

        /// <summary>
        /// Same ModelState setup as the create case, but EditTest must answer with its own
        /// edit-specific message.
        /// </summary>
        [TestMethod]
        public void Edit_Post_ReturnsViewIfModelStateIsNotValid()
        {
            // Arrange
            var controller = GetMedicamentController(new InMemoryGestioHospitalariaRepository());
            controller.ModelState.AddModelError("", "mock error message");

            var gh = Auxiliar.Auxiliar.GetMedicamentF(1);

            // Act
            var result = (ViewResult)controller.EditTest(gh);

            // Assert
            Assert.AreEqual("Error en la Edició", result.ViewBag.Message);
        }

        /// <summary>
        /// Mirrors the create exception test. The repository's exception must end up as the first
        /// error under the empty ModelState key, next to the edit error message.
        /// </summary>
        [TestMethod]
        public void Edit_Post_ReturnsViewIfRepositoryThrowsException()
        {
            // Arrange
            var repository = new InMemoryGestioHospitalariaRepository();
            var exception = new Exception();
            repository.ExceptionToThrow = exception;
            var controller = GetMedicamentController(repository);

            var bp = Auxiliar.Auxiliar.GetMedicamentID_1();

            // Act
            var result = (ViewResult)controller.EditTest(bp);

            // Assert

            Assert.AreEqual("Error en la Edició", result.ViewBag.Message);

            var modelErrors = result.ViewData.ModelState[""];
            Assert.IsNotNull(modelErrors);
            Assert.IsTrue(modelErrors.Errors.Any());
            Assert.AreEqual(exception, modelErrors.Errors[0].Exception);

        }

        /*=============== DELETE ================*/


        [TestMethod]
        public void Delete_Get_ReturnsRedirectOnSuccess()
        {
            // Arrange
            var controller = GetMedicamentController(new InMemoryGestioHospitalariaRepository());

            // Act
            var result = (ViewResult)controller.DeleteTest(1);

            // Assert
            Assert.AreEqual("Eliminació", result.ViewBag.Message);

        }

        /// <summary>
        /// DeleteTest is called with an entity the repository never held, and the test still
        /// expects a redirect to IndexListTest.
        /// </summary>
        [TestMethod]
        public void Delete_Post_ReturnsRedirectOnSuccess()
        {
            // Arrange
            var controller = GetMedicamentController(new InMemoryGestioHospitalariaRepository());
            var bp = Auxiliar.Auxiliar.GetMedicamentID_1();

            // Act
            var result = (RedirectToRouteResult)controller.DeleteTest(bp);

            // Assert
            Assert.AreEqual("IndexListTest", result.RouteValues["action"]);
        }

        /// <summary>
        /// An invalid ModelState must stop DeleteTest and return a view with the deletion error
        /// message.
        /// </summary>
        [TestMethod]
        public void Delete_Post_ReturnsViewIfModelStateIsNotValid()
        {
            // Arrange
            var controller = GetMedicamentController(new InMemoryGestioHospitalariaRepository());
            controller.ModelState.AddModelError("", "mock error message");

            var gh = Auxiliar.Auxiliar.GetMedicamentF(1);

            // Act
            var result = (ViewResult)controller.DeleteTest(gh);

            // Assert
            Assert.AreEqual("Error en l'eliminació", result.ViewBag.Message);
        }


        /// <summary>
        /// Supplies an HttpContext whose User is a fixed authenticated identity, so controller code
        /// that reads User does not get null.
        /// </summary>
        private class MockHttpContext : HttpContextBase
        {
            /// <summary>
            /// A GenericPrincipal with a null roles array belongs to no role, so any role check on
            /// it fails.
            /// </summary>
            private readonly IPrincipal _user = new GenericPrincipal(new GenericIdentity("someUser"), null);

            /// <summary>
            /// The getter ignores anything assigned through the setter and always returns _user.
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

        /// <summary>
        /// Builds the controller used by the test-action tests. It sets ControllerContext by hand,
        /// linking it back to the controller and to a request that uses MockHttpContext and empty
        /// RouteData.
        /// </summary>
        private static MedicamentController GetMedicamentController(IGestioHospitalariaRepository repository)
        {
            var result = new MedicamentController(repository);
            // Controller.HttpContext and User are read through ControllerContext, so without this
            // assignment they would be null.
            result.ControllerContext = new ControllerContext() { Controller = result, RequestContext = new RequestContext(new MockHttpContext(), new RouteData()) };
            return result;
        }


        //Test respecte la sessió del controlador del medicament
        [TestMethod]
        public void Ask_For_UserSessionNoOK()
        {
            //Arrange
            MedicamentController pc = new MedicamentController(new InMemoryGestioHospitalariaRepository());
            // InitializeController must run before the session write at 276, because
            // pc.HttpContext has no Session until the builder sets one up.
            TestControllerBuilder builder = new TestControllerBuilder();
            builder.InitializeController(pc);
            Medicament bp = Auxiliar.Auxiliar.GetMedicamentID_1();

            // With this session value, every action below, GET or POST, is expected to redirect to
            // Logout.
            pc.HttpContext.Session["IDTipusEmpleat"] = 5;
            

            //act
            RedirectToRouteResult ResultIndex = (RedirectToRouteResult)pc.Index(null,null,null,0);
            // Each cast throws InvalidCastException, failing the test, if an action returns a view
            // instead of a redirect.
            RedirectToRouteResult ResultDetails = (RedirectToRouteResult)pc.Details(0);
            RedirectToRouteResult ResultCreate = (RedirectToRouteResult)pc.Create();
            RedirectToRouteResult ResultCreatePost = (RedirectToRouteResult)pc.Create(bp);
            RedirectToRouteResult ResultEdit = (RedirectToRouteResult)pc.Edit(0);
            RedirectToRouteResult ResultEditPost = (RedirectToRouteResult)pc.Edit(bp);
            RedirectToRouteResult ResultDelete = (RedirectToRouteResult)pc.Delete(0);
            // DeleteConfirmed is the POST of Delete, and it must refuse the session too.
            RedirectToRouteResult ResultDeleteConfirmed = (RedirectToRouteResult)pc.DeleteConfirmed(bp.ID_Medicament);


            //Assert
            Assert.AreEqual("Logout", ResultIndex.RouteValues["action"]);
            Assert.AreEqual("Logout", ResultDetails.RouteValues["action"]);
            Assert.AreEqual("Logout", ResultCreate.RouteValues["action"]);
            Assert.AreEqual("Logout", ResultCreatePost.RouteValues["action"]);
            Assert.AreEqual("Logout", ResultEdit.RouteValues["action"]);
            Assert.AreEqual("Logout", ResultEditPost.RouteValues["action"]);
            Assert.AreEqual("Logout", ResultDelete.RouteValues["action"]);
            Assert.AreEqual("Logout", ResultDeleteConfirmed.RouteValues["action"]);
        }

        /// <summary>
        /// With a session value of 3 the actions get past the session check used above, but each
        /// still ends at Logout because the in-memory repository leads to an error. That error text
        /// is stored in Session["ErrorMes"].
        /// </summary>
        [TestMethod]
        public void Ask_For_UserSessionOKAndErrorEntityGestioHospitalariaManagerRepository()
        {
            //Arrange
            MedicamentController pc = new MedicamentController(new InMemoryGestioHospitalariaRepository());
            TestControllerBuilder builder = new TestControllerBuilder();
            builder.InitializeController(pc);
            Medicament bp = Auxiliar.Auxiliar.GetMedicamentID_1();

            // Only this value differs from the previous test, so the different outcome comes from
            // this session entry alone.
            pc.HttpContext.Session["IDTipusEmpleat"] = 3;


            //act
            RedirectToRouteResult ResultIndex = (RedirectToRouteResult)pc.Index(null, null, null, 0);
            Assert.AreEqual("Logout", ResultIndex.RouteValues["action"]);
            // The expected ErrorMes is the runtime's cast-failure message as Mono words it; it
            // also shows the controller casts
            // its repository to EntityGestioHospitalariaManagerRepository, and the in-memory one
            // fails that cast.
            Assert.AreEqual("Specified cast is not valid.", pc.HttpContext.Session["ErrorMes"]);

            // Session persists across calls on the same controller. From here on, the ErrorMes
            // check also holds if the value written by an earlier call is still there, so only the
            // check after Index proves that one particular call wrote it.
            RedirectToRouteResult ResultDetails = (RedirectToRouteResult)pc.Details(0);
            Assert.AreEqual("Logout", ResultDetails.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", pc.HttpContext.Session["ErrorMes"]);

            RedirectToRouteResult ResultCreate = (RedirectToRouteResult)pc.Create();
            Assert.AreEqual("Logout", ResultCreate.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", pc.HttpContext.Session["ErrorMes"]);

            RedirectToRouteResult ResultCreatePost = (RedirectToRouteResult)pc.Create(bp);
            Assert.AreEqual("Logout", ResultCreatePost.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", pc.HttpContext.Session["ErrorMes"]);

            RedirectToRouteResult ResultEdit = (RedirectToRouteResult)pc.Edit(0);
            Assert.AreEqual("Logout", ResultEdit.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", pc.HttpContext.Session["ErrorMes"]);

            RedirectToRouteResult ResultEditPost = (RedirectToRouteResult)pc.Edit(bp);
            Assert.AreEqual("Logout", ResultEditPost.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", pc.HttpContext.Session["ErrorMes"]);

            RedirectToRouteResult ResultDelete = (RedirectToRouteResult)pc.Delete(0);
            Assert.AreEqual("Logout", ResultDelete.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", pc.HttpContext.Session["ErrorMes"]);

            // The id comes from the same medicament passed to the Create and Edit posts, so every
            // action is exercised with consistent input.
            RedirectToRouteResult ResultDeleteConfirmed = (RedirectToRouteResult)pc.DeleteConfirmed(bp.ID_Medicament);
            Assert.AreEqual("Logout", ResultDeleteConfirmed.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", pc.HttpContext.Session["ErrorMes"]);
        }
    }
}

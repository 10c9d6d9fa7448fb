/*
 * Unit tests for ReservaController, run against an InMemoryGestioHospitalariaRepository in place
 * of a database. Two setups are used. GetReservaController wires a ControllerContext around
 * MockHttpContext for the test actions (IndexListTest, CreateTest, EditTest and DeleteTest), which
 * are checked through ViewBag.Message, redirect route values, repository contents and ModelState.
 * The session-guarded actions (Index, Details, Create, Edit, Delete and DeleteConfirmed) are set
 * up with MvcContrib's TestControllerBuilder instead, so that a session value can be written. The
 * value in Session["IDTipusEmpleat"] picks the path: with 5 every guarded action ends at Logout,
 * and with 4 the actions reach a step that fails with an invalid cast, except Create with an empty
 * string, which goes to Index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Hosting;
using System.Web.Mvc;
using System.Web.Routing;
using System.Security.Principal;
using MvcContrib.TestHelper;
using GestioHospitalaria.Controllers;
using GestioHospitalaria.Models;
using GestioHospitalaria.Auxiliar;
using GestioHospitalaria.Tests.Models;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System.Web;

namespace GestioHospitalaria.Tests.Controllers
{
    
    /// <summary>
    ///This is a test class for ReservaControllerTest and is intended
    ///to contain all ReservaControllerTest Unit Tests
    ///</summary>
    [TestClass()]
    public class ReservaControllerTest
    {
        /// <summary>
        /// Minimal HttpContextBase whose only override is User, which is enough for the test
        /// actions that GetReservaController wires it into; every other member keeps the base class
        /// behaviour.
        /// </summary>
        private class MockHttpContext : HttpContextBase
        {
            /// <summary>
            /// A fixed principal whose identity is named "someUser" and whose role array is null;
            /// it is created once for each MockHttpContext instance.
            /// </summary>
            private readonly IPrincipal _user = new GenericPrincipal(
                                                    new GenericIdentity("someUser"), null);

            public override IPrincipal User
            {
                get
                {
                    return _user;
                }
                // The setter passes the value to the base class, but the getter keeps returning
                // _user, so a test cannot swap the user through this property.
                set
                {
                    base.User = value;
                }
            }
        }
        /// <summary>
        /// Checks only the message that IndexListTest sets; the model is not inspected, so an empty
        /// repository is enough.
        /// </summary>
        [TestMethod()]
        public void Index_Get_AsksForIndexViewMessage()
        {
            //Arrange
            
            ReservaController controller = GetReservaController(new InMemoryGestioHospitalariaRepository());
            //Act
            ViewResult result = controller.IndexListTest();
            //Assert 
            Assert.AreEqual("Index List Test", result.ViewBag.Message);
        }
        [TestMethod()]
        public void Index_Get_RetrievesAllReservaFromRepository()
        {
            Reserva val = Auxiliar.Auxiliar.GetReservaF(1);
            //Arrange
            InMemoryGestioHospitalariaRepository reservaRepository = new InMemoryGestioHospitalariaRepository();
            // The controller reads from this same repository instance, so the reserva added here
            // is what IndexListTest is expected to list.
            reservaRepository.AddReserva(val);
            ReservaController controller = GetReservaController(reservaRepository);
            //Act
            ViewResult result = controller.IndexListTest();
            // The cast throws InvalidCastException, and so fails the test, if IndexListTest puts
            // anything other than an IEnumerable<Reserva> into the model.
            // CollectionAssert.Contains compares with Equals, so one listed item must equal val.
            var reservaList = (IEnumerable<Reserva>)result.ViewData.Model;
            //Assert 
            CollectionAssert.Contains(reservaList.ToList(), val);
        }
        [TestMethod()]
        public void Create_Post_PutsValidElementIntoRepository()
        {
            //Arrange 
            InMemoryGestioHospitalariaRepository reservaRepository = new InMemoryGestioHospitalariaRepository();
            ReservaController controller = GetReservaController(reservaRepository);
            // The repository is kept in a local variable so the assertion can read back what
            // CreateTest stored through the controller.
            Reserva valid1 = Auxiliar.Auxiliar.GetReservaID_1();
            //Act
            controller.CreateTest(valid1);
            //Assert
            var reservas = reservaRepository.GetAllReserva();
            // Contains uses the default equality for Reserva, so this passes when CreateTest hands
            // the repository the same instance, or one equal to it.
            Assert.IsTrue(reservas.Contains(valid1));
        }
        [TestMethod()]
        public void Create_Post_ReturnsRedirectOnSuccess()
        {
            //Arrange 
            ReservaController controller = GetReservaController(new InMemoryGestioHospitalariaRepository());
            // The cast of CreateTest's result below is itself part of the check: a ViewResult
            // there would throw and fail the test before the assertion runs.
            Reserva val = Auxiliar.Auxiliar.GetReservaID_1();
            //Act
            RedirectToRouteResult redirectResult = (RedirectToRouteResult)controller.CreateTest(val);
            //Assert
            Assert.AreEqual("IndexListTest", redirectResult.RouteValues["action"]);
        }
        [TestMethod()]
        public void Create_Post_ReturnsViewIfModelStateIsNotValid()
        {
            //Arrange 
            ReservaController controller = GetReservaController(new InMemoryGestioHospitalariaRepository());
            // One error is enough, even under the empty key, to make ModelState.IsValid false.
            // CreateTest should then return its view with the creation error message instead of
            // redirecting.
            controller.ModelState.AddModelError("", "mock error message");
            Reserva val = Auxiliar.Auxiliar.GetReservaF(1);
            //Act
            ViewResult result = (ViewResult)controller.CreateTest(val);
            //Assert
            Assert.AreEqual("Error en la creació", result.ViewBag.Message);
        }
        [TestMethod()]
        public void Create_Post_ReturnsViewIfRepositoryThrowsException()
        {
            //Arrange
            InMemoryGestioHospitalariaRepository reservaRepository = new InMemoryGestioHospitalariaRepository();
            // A fresh Exception instance is kept in a local so the last assertion can compare
            // against this exact object.
            Exception exceptionToThrow = new Exception();
            // Arms the in-memory repository to throw this exception instead of completing the
            // operation that CreateTest calls.
            reservaRepository.ExceptionToThrow = exceptionToThrow;
            ReservaController controller = GetReservaController(reservaRepository);
            Reserva val = Auxiliar.Auxiliar.GetReservaID_1();
            //Act
            ViewResult result = (ViewResult)controller.CreateTest(val);
            // Reads the entry that the controller should have added under the empty key. The
            // following checks require it to exist and to hold at least one error whose Exception
            // is the thrown instance.
            ModelState modelState = result.ViewData.ModelState[""];
            //Assert
            Assert.AreEqual("Error en la creació",
                result.ViewBag.Message);
            Assert.IsNotNull(modelState);
            Assert.IsTrue(modelState.Errors.Any());
            // Assert.AreEqual uses Equals, which is reference equality for a plain Exception, so
            // the controller must record the very object the repository threw rather than a new
            // one.
            Assert.AreEqual(exceptionToThrow, modelState.Errors[0].Exception);
        }
        /// <summary>
        /// EditTest(1) is called on an empty repository, and the test still expects a ViewResult
        /// that carries the edit-entry message.
        /// </summary>
        [TestMethod()]
        public void Edit_Get_ReturnsRedirectOnSuccess()
        {
            //Arrange 
            ReservaController controller = GetReservaController(new InMemoryGestioHospitalariaRepository());
            //Act
            ViewResult redirectResult = (ViewResult)controller.EditTest(1);
            //Assert
            Assert.AreEqual("Entrada Edició", redirectResult.ViewBag.Message);
           
        }
        [TestMethod()]
        public void Edit_Post_ReturnsRedirectOnSuccess()
        {
            //Arrange 
            ReservaController controller = GetReservaController(new InMemoryGestioHospitalariaRepository());
            // The repository is empty, yet EditTest is expected to redirect to IndexListTest for
            // this reserva.
            Reserva val = Auxiliar.Auxiliar.GetReservaID_1();
            //Act
            RedirectToRouteResult redirectResult = (RedirectToRouteResult)controller.EditTest(val);
            //Assert
            Assert.AreEqual("IndexListTest", redirectResult.RouteValues["action"]);
        }
        [TestMethod()]
        public void Edit_Post_ReturnsViewIfModelStateIsNotValid()
        {
            //Arrange 
            ReservaController controller = GetReservaController(new InMemoryGestioHospitalariaRepository());
            // An invalid ModelState should make EditTest return its view with the edit error
            // message instead of redirecting.
            controller.ModelState.AddModelError("", "mock error message");
            Reserva val = Auxiliar.Auxiliar.GetReservaF(1);
            //Act
            ViewResult result = (ViewResult)controller.EditTest(val);
            //Assert
            Assert.AreEqual("Error en la Edició", result.ViewBag.Message);
        }
       [TestMethod()]
       public void Edit_Post_ReturnsViewIfRepositoryThrowsException()
       {
           //Arrange
           InMemoryGestioHospitalariaRepository reservaRepository = new InMemoryGestioHospitalariaRepository();
           Exception exceptionToThrow = new Exception();
           // The edit path must catch the repository failure the same way the create path does,
           // with the same ModelState checks but its own message.
           reservaRepository.ExceptionToThrow = exceptionToThrow;
           ReservaController controller = GetReservaController(reservaRepository);
           Reserva val = Auxiliar.Auxiliar.GetReservaID_1();
           //Act
           ViewResult result = (ViewResult)controller.EditTest(val);
           ModelState modelState = result.ViewData.ModelState[""];
           //Assert
           Assert.AreEqual("Error en la Edició",
               result.ViewBag.Message);
           Assert.IsNotNull(modelState);
           Assert.IsTrue(modelState.Errors.Any());
           Assert.AreEqual(exceptionToThrow, modelState.Errors[0].Exception);
       }
       /// <summary>
       /// Like the edit GET, the delete GET is called with id 1 against an empty repository and is
       /// expected to return a view with the deletion message.
       /// </summary>
       [TestMethod()]
       public void Delete_Get_ReturnsRedirectOnSuccess()
       {
           //Arrange 
           ReservaController controller = GetReservaController(new InMemoryGestioHospitalariaRepository());
           //Act
           ViewResult redirectResult = (ViewResult)controller.DeleteTest(1);
           //Assert
           Assert.AreEqual("Eliminació", redirectResult.ViewBag.Message);

       }
       [TestMethod()]
       public void Delete_Post_ReturnsRedirectOnSuccess()
       {
           //Arrange 
           ReservaController controller = GetReservaController(new InMemoryGestioHospitalariaRepository());
           // A successful DeleteTest post must redirect to IndexListTest, the same target as
           // create and edit.
           Reserva val = Auxiliar.Auxiliar.GetReservaID_1();
           //Act
           RedirectToRouteResult redirectResult = (RedirectToRouteResult)controller.DeleteTest(val);
           //Assert
           Assert.AreEqual("IndexListTest", redirectResult.RouteValues["action"]);
       }
       [TestMethod()]
       public void Delete_Post_ReturnsViewIfModelStateIsNotValid()
       {
           //Arrange 
           ReservaController controller = GetReservaController(new InMemoryGestioHospitalariaRepository());
           // With ModelState invalid, DeleteTest is expected to stay on its view and show the
           // deletion error message.
           controller.ModelState.AddModelError("", "mock error message");
           Reserva val = Auxiliar.Auxiliar.GetReservaF(1);
           //Act
           ViewResult result = (ViewResult)controller.DeleteTest(val);
           //Assert
           Assert.AreEqual("Error en l'eliminació", result.ViewBag.Message);
       }
       [TestMethod()]
       public void Ask_For_UserSessionNoOK()
       {
           //Arrange
           ReservaController controller = new ReservaController(new InMemoryGestioHospitalariaRepository());
           // TestControllerBuilder gives the controller a mocked HttpContext with a session
           // dictionary, which the following lines write to before any action runs.
           TestControllerBuilder builder = new TestControllerBuilder();
           builder.InitializeController(controller);
           Reserva valid1 = Auxiliar.Auxiliar.GetReservaID_1();

           // The value is stored as a boxed int. With 5, every guarded action below is expected to
           // redirect to Logout.
           controller.HttpContext.Session["IDTipusEmpleat"] = 5;

           //Act
           RedirectToRouteResult result1 = (RedirectToRouteResult)controller.Index(null, null, null, 0);
           RedirectToRouteResult result2 = (RedirectToRouteResult)controller.Details(0);
           // Create has a string overload, called here with an empty string, and a Reserva
           // overload for the post. Both are covered, as are the int and Reserva overloads of
           // Edit.
           RedirectToRouteResult result3 = (RedirectToRouteResult)controller.Create("");
           RedirectToRouteResult result3_1 = (RedirectToRouteResult)controller.Create(valid1);
           RedirectToRouteResult result5 = (RedirectToRouteResult)controller.Edit(0);
           RedirectToRouteResult result5_1 = (RedirectToRouteResult)controller.Edit(valid1);
           RedirectToRouteResult result7 = (RedirectToRouteResult)controller.Delete(0);
           // DeleteConfirmed is the POST of Delete, and it must refuse the session too.
           RedirectToRouteResult result7_1 = (RedirectToRouteResult)controller.DeleteConfirmed(valid1.ID_Reserva);

           Assert.AreEqual("Logout", result1.RouteValues["action"]);
           Assert.AreEqual("Logout", result2.RouteValues["action"]);
           Assert.AreEqual("Logout", result3.RouteValues["action"]);
           Assert.AreEqual("Logout", result3_1.RouteValues["action"]);
           Assert.AreEqual("Logout", result5.RouteValues["action"]);
           Assert.AreEqual("Logout", result5_1.RouteValues["action"]);
           Assert.AreEqual("Logout", result7.RouteValues["action"]);
           Assert.AreEqual("Logout", result7_1.RouteValues["action"]);
       }
       [TestMethod()]
       public void Ask_For_UserSessionOKAndErrorEntityGestioHospitalariaManagerRepository()
       {
           //Arrange
           ReservaController controller = new ReservaController(new InMemoryGestioHospitalariaRepository());
           TestControllerBuilder builder = new TestControllerBuilder();
           builder.InitializeController(controller);
           Reserva valid1 = Auxiliar.Auxiliar.GetReservaID_1();
           // With 4 the actions go past the Logout redirect that 5 produces. Each call is still
           // expected to end at Logout, with the cast error message stored in Session["ErrorMes"].
           controller.HttpContext.Session["IDTipusEmpleat"] = 4;

           //Act
           RedirectToRouteResult result1 = (RedirectToRouteResult)controller.Index(null, null, null, 0);
           Assert.AreEqual("Logout", result1.RouteValues["action"]);
           // The expected text is the runtime's InvalidCastException message as Mono words it, so
           // this assertion depends on the runtime.
           Assert.AreEqual("Specified cast is not valid.",
            controller.HttpContext.Session["ErrorMes"]);

           RedirectToRouteResult result2 = (RedirectToRouteResult)controller.Details(0);
           Assert.AreEqual("Logout", result2.RouteValues["action"]);
           Assert.AreEqual("Specified cast is not valid.",
            controller.HttpContext.Session["ErrorMes"]);

           // Create gets "1" here rather than an empty string. In Ask_UserToSelect, an empty
           // string with type 4 goes to Index instead of reaching the failing step.
           RedirectToRouteResult result3 = (RedirectToRouteResult)controller.Create("1");
           Assert.AreEqual("Logout", result3.RouteValues["action"]);
           Assert.AreEqual("Specified cast is not valid.",
            controller.HttpContext.Session["ErrorMes"]);

           RedirectToRouteResult result3_1 = (RedirectToRouteResult)controller.Create(valid1);
           Assert.AreEqual("Logout", result3_1.RouteValues["action"]);
           Assert.AreEqual("Specified cast is not valid.",
            controller.HttpContext.Session["ErrorMes"]);

           RedirectToRouteResult result5 = (RedirectToRouteResult)controller.Edit(0);
           Assert.AreEqual("Logout", result5.RouteValues["action"]);
           Assert.AreEqual("Specified cast is not valid.",
            controller.HttpContext.Session["ErrorMes"]);

           RedirectToRouteResult result5_1 = (RedirectToRouteResult)controller.Edit(valid1);
           Assert.AreEqual("Logout", result5_1.RouteValues["action"]);
           Assert.AreEqual("Specified cast is not valid.",
            controller.HttpContext.Session["ErrorMes"]);

           RedirectToRouteResult result7 = (RedirectToRouteResult)controller.Delete(0);
           Assert.AreEqual("Logout", result7.RouteValues["action"]);
           Assert.AreEqual("Specified cast is not valid.",
            controller.HttpContext.Session["ErrorMes"]);

           // DeleteConfirmed receives the fixture's ID_Reserva rather than 0, yet it must fail the
           // same way as the other actions.
           RedirectToRouteResult result7_1 = (RedirectToRouteResult)controller.DeleteConfirmed(valid1.ID_Reserva);
           Assert.AreEqual("Logout", result7_1.RouteValues["action"]);
           Assert.AreEqual("Specified cast is not valid.",
            controller.HttpContext.Session["ErrorMes"]);
       }
       [TestMethod()]
       public void Ask_UserToSelect()
       {
           //Arrange
           ReservaController controller = new ReservaController(new InMemoryGestioHospitalariaRepository());
           TestControllerBuilder builder = new TestControllerBuilder();
           builder.InitializeController(controller);
           Reserva valid1 = Auxiliar.Auxiliar.GetReservaID_1();
           // The same employee type as in the previous test, where Create("1") ended at Logout
           // with an error message.
           controller.HttpContext.Session["IDTipusEmpleat"] = 4;

           //Act
           RedirectToRouteResult result3 = (RedirectToRouteResult)controller.Create("");
           Assert.AreEqual("Index", result3.RouteValues["action"]);
       }

        /// <summary>
        /// Builds a controller for the test actions. It sets a ControllerContext around
        /// MockHttpContext and an empty RouteData, so User is available without a session or
        /// routes. The repository passed in is shared with the caller, which can seed it or inspect
        /// it.
        /// </summary>
        private static ReservaController GetReservaController(IGestioHospitalariaRepository repository) 
        {
            var controller = new ReservaController(repository);

            // Controller points back to the same instance, so the context and the controller refer
            // to each other.
            controller.ControllerContext = new ControllerContext
            {
                Controller = controller,
                RequestContext = new RequestContext(new MockHttpContext(),
                                                    new RouteData())
            };

            return controller;
        }
    }
}

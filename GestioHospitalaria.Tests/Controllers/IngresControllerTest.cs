/*
 * Unit tests for IngresController, each run against its own InMemoryGestioHospitalariaRepository,
 * so tests share no stored data. Two setups are used. GetIngresController attaches a hand-built
 * context with a fixed user, and drives the IndexListTest, CreateTest, EditTest and DeleteTest
 * actions. MvcContrib's TestControllerBuilder supplies a working Session, and drives the
 * session-gated actions after "IDTipusEmpleat" is written into it. Failure branches are forced
 * either by adding a model-state error before the call or by setting the repository's
 * ExceptionToThrow.
 */
using System.Collections.Generic;
using System.Security.Principal;
using System.Web;
using System.Linq;
using System;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System.Web.Mvc;
using GestioHospitalaria.Controllers;
using GestioHospitalaria.Models;
using GestioHospitalaria.Tests.Models;
using MvcContrib.TestHelper;
using System.Web.Routing;
using GestioHospitalaria.Auxiliar;

namespace GestioHospitalaria.Tests.Controllers
{
    [TestClass]
    public class IngresControllerTest
    {
        /// <summary>
        /// Runs on an empty repository, so it checks only that IndexListTest sets ViewBag.Message,
        /// not what the model holds.
        /// </summary>
        [TestMethod]
        public void Index_Get_AsksForIndexViewMessage()
        {
            // Arrange
            var controller = GetIngresController( new InMemoryGestioHospitalariaRepository() );

            // Act
            ViewResult result = controller.IndexListTest();

            // Assert
            Assert.AreEqual( "Index List Test", result.ViewBag.Message );
        }

        [TestMethod]
        public void Index_Get_RetrievesAllIngresFromRepository()
        {
            // Arrange
            Ingres ingres = Auxiliar.Auxiliar.GetIngresF(1);
            // The record is added before the controller is built, and both share one repository
            // instance, so the index must read from that same store.
            var repository = new InMemoryGestioHospitalariaRepository();
            repository.AddIngres( ingres );
            var controller = GetIngresController( repository );

            // Act
            ViewResult result = controller.IndexListTest();
            
            // Assert
            IEnumerable<Ingres> ingreses = (IEnumerable<Ingres>) result.ViewData.Model;
            // ToList is needed because CollectionAssert.Contains takes an ICollection, not an
            // IEnumerable; it matches elements with Equals.
            CollectionAssert.Contains(ingreses.ToList(),  ingres);
        }

        [TestMethod]
        public void Create_Post_PutsValidElementIntoRepository()
        {
            // Arrange
            var repository = new InMemoryGestioHospitalariaRepository();
            // The assertion reads back through the same repository object passed here, so
            // CreateTest must write into the injected repository for Contains to succeed.
            var controller = GetIngresController(repository);
            Ingres ingres = Auxiliar.Auxiliar.GetIngresID_1();
            
            // Act
            controller.CreateTest(ingres);

            // Assert
            IEnumerable<Ingres> ingresos = repository.GetAllIngres();
            Assert.IsTrue(ingresos.Contains(ingres));
        }

        [TestMethod]
        public void Create_Post_ReturnsRedirectOnSuccess()
        {
            // Arrange
            var controller = GetIngresController(new InMemoryGestioHospitalariaRepository());
            // On a valid save the redirect must target the IndexListTest action; a redirect to any
            // other action name fails the test.
            Ingres ingres = Auxiliar.Auxiliar.GetIngresID_1();
            
            // Act
            RedirectToRouteResult result = (RedirectToRouteResult) controller.CreateTest(ingres);
            
            // Assert
            Assert.AreEqual( "IndexListTest", result.RouteValues[ "action" ] );
        }

        [TestMethod]
        public void Create_Post_ReturnsViewIfModelStateIsNotValid()
        {
            // Arrange
            var controller = GetIngresController(new InMemoryGestioHospitalariaRepository());
            // An error under the empty key makes ModelState.IsValid false before the action runs,
            // so CreateTest takes its invalid branch even though the record itself is fine.
            controller.ModelState.AddModelError( "", "mock error message" );
            Ingres ingres = Auxiliar.Auxiliar.GetIngresF(1);
            
            // Act
            ViewResult result = (ViewResult) controller.CreateTest(ingres);
            
            // Assert
            Assert.AreEqual( "Error en la creació", result.ViewBag.Message );
        }

        [TestMethod]
        public void Create_Post_ReturnsViewIfRepositoryThrowsException()
        {
            // Arrange
            InMemoryGestioHospitalariaRepository repository = new InMemoryGestioHospitalariaRepository();
            // The exception is kept in a variable so that the very object the repository was told
            // to throw can be compared later.
            Exception exceptionToThrow = new Exception();
            repository.ExceptionToThrow = exceptionToThrow;
            var controller = GetIngresController(repository);
            Ingres ingres = Auxiliar.Auxiliar.GetIngresID_1();
            
            // Act
            ViewResult result = (ViewResult) controller.CreateTest(ingres);
            // The controller is expected to record the failure under the empty key; the
            // ModelStateDictionary indexer returns null for a key it lacks, which is what the
            // IsNotNull check below guards.
            ModelState modelState = result.ViewData.ModelState[ "" ];
            
            // Assert
            Assert.AreEqual( "Error en la creació", result.ViewBag.Message );
            Assert.IsNotNull( modelState );
            Assert.IsTrue( modelState.Errors.Any() );
            // Exception does not override Equals, so this passes only if the same exception
            // instance was stored, not a new one with a similar message.
            Assert.AreEqual( exceptionToThrow, modelState.Errors[ 0 ].Exception );
        }

        /// <summary>
        /// Despite the name, the result is cast to ViewResult; EditTest(1) must return the edit
        /// view with "Entrada Edició" even though the repository is empty.
        /// </summary>
        [TestMethod]
        public void Edit_Get_ReturnsRedirectOnSuccess()
        {
            // Arrange
            var controller = GetIngresController( new InMemoryGestioHospitalariaRepository() );

            // Act
            ViewResult result = (ViewResult) controller.EditTest(1);
            
            // Assert
            Assert.AreEqual( "Entrada Edició", result.ViewBag.Message );
        }

        [TestMethod]
        public void Edit_Post_ReturnsRedirectOnSuccess()
        {
            // Arrange
            var controller = GetIngresController(new InMemoryGestioHospitalariaRepository());
            // The record was never added to this fresh repository, yet the edit is still expected
            // to redirect to IndexListTest.
            Ingres ingres = Auxiliar.Auxiliar.GetIngresID_1();
            
            // Act
            RedirectToRouteResult result = (RedirectToRouteResult) controller.EditTest(ingres);
            
            // Assert
            Assert.AreEqual( "IndexListTest", result.RouteValues[ "action" ] );
        }

        [TestMethod]
        public void Edit_Post_ReturnsViewIfModelStateIsNotValid()
        {
            // Arrange
            var controller = GetIngresController(new InMemoryGestioHospitalariaRepository());
            // As in the Create case, the injected model error alone must divert EditTest to its
            // error view with "Error en la Edició".
            controller.ModelState.AddModelError( "", "mock error message" );
            Ingres ingres = Auxiliar.Auxiliar.GetIngresF(1);
            
            // Act
            ViewResult result = (ViewResult) controller.EditTest(ingres);
            
            // Assert
            Assert.AreEqual( "Error en la Edició", result.ViewBag.Message );
        }

        [TestMethod]
        public void Edit_Post_ReturnsViewIfRepositoryThrowsException()
        {
            // Arrange
            InMemoryGestioHospitalariaRepository repository = new InMemoryGestioHospitalariaRepository();
            Exception exceptionToThrow = new Exception();
            // Same pattern as the Create exception test: the thrown instance must end up as the
            // first error under the empty model-state key.
            repository.ExceptionToThrow = exceptionToThrow;
            var controller = GetIngresController(repository);
            Ingres ingres = Auxiliar.Auxiliar.GetIngresID_1();
            
            // Act
            ViewResult result = (ViewResult) controller.EditTest(ingres);
            ModelState modelState = result.ViewData.ModelState[ "" ];
            
            // Assert
            Assert.AreEqual( "Error en la Edició", result.ViewBag.Message );
            Assert.IsNotNull( modelState );
            Assert.IsTrue( modelState.Errors.Any() );
            Assert.AreEqual( exceptionToThrow, modelState.Errors[ 0 ].Exception );
        }

        /// <summary>
        /// DeleteTest(1) on an empty repository is expected to return a view with "Eliminació", not
        /// a redirect.
        /// </summary>
        [TestMethod]
        public void Delete_Get_ReturnsRedirectOnSuccess()
        {
            // Arrange
            var controller = GetIngresController( new InMemoryGestioHospitalariaRepository() );

            // Act
            ViewResult result = (ViewResult) controller.DeleteTest(1);
            
            // Assert
            Assert.AreEqual( "Eliminació", result.ViewBag.Message );
        }

        [TestMethod]
        public void Delete_Post_ReturnsRedirectOnSuccess()
        {
            // Arrange
            var controller = GetIngresController(new InMemoryGestioHospitalariaRepository());
            // Deleting a record that was never stored is still expected to redirect to
            // IndexListTest.
            Ingres ingres = Auxiliar.Auxiliar.GetIngresID_1();
            
            // Act
            RedirectToRouteResult result = (RedirectToRouteResult) controller.DeleteTest(ingres);
            
            // Assert
            Assert.AreEqual( "IndexListTest", result.RouteValues[ "action" ] );
        }

        [TestMethod]
        public void Delete_Post_ReturnsViewIfModelStateIsNotValid()
        {
            // Arrange
            var controller = GetIngresController(new InMemoryGestioHospitalariaRepository());
            // The model error must send DeleteTest to a view with "Error en l'eliminació".
            controller.ModelState.AddModelError( "", "mock error message" );
            Ingres ingres = Auxiliar.Auxiliar.GetIngresF(1);
            
            // Act
            ViewResult result = (ViewResult) controller.DeleteTest(ingres);
            
            // Assert
            Assert.AreEqual( "Error en l'eliminació", result.ViewBag.Message );
        }
        
        /************************
         * Helpers
         ***********************/
        private static IngresController GetIngresController(IGestioHospitalariaRepository repository)
        {

            // Manually build the controller and its context
            IngresController controller = new IngresController( repository );
            // The context links back to the same controller and carries a RequestContext built
            // from the mock HttpContext and empty RouteData, so the Test actions have a request
            // and a user to read.
            controller.ControllerContext = new ControllerContext { 
                            Controller = controller,
                            RequestContext = new RequestContext( new MockHttpContext(), new RouteData() )
            };
            return controller;
        }

        /// <summary>
        /// Only User is overridden; every other HttpContextBase member, Session included, keeps the
        /// base behaviour of throwing NotImplementedException. The Test actions must therefore not
        /// touch those members, which is why the session tests use TestControllerBuilder instead.
        /// </summary>
        private class MockHttpContext : HttpContextBase {
            /// <summary>
            /// Null roles give a principal with no roles, so IsInRole returns false for any role
            /// name.
            /// </summary>
            private readonly IPrincipal _user = new GenericPrincipal( new GenericIdentity( "someUser" ), null );
            public override IPrincipal User {
                get {
                    return _user;
                }
                // Setting goes to the base implementation, which throws NotImplementedException;
                // the getter keeps returning _user regardless.
                set {
                    base.User = value;
                }
            }
        }

        [TestMethod]
        public void Ask_For_UserSessionNoOK()
        {
            // Arrange
            var controller = new IngresController( new InMemoryGestioHospitalariaRepository() );
            // InitializeController gives the controller a mocked HttpContext with a usable Session
            // dictionary, which the session-gated actions below read.
            var testControllerBuilder = new TestControllerBuilder();
            testControllerBuilder.InitializeController(controller);
            Ingres ingres = Auxiliar.Auxiliar.GetIngresID_1();
            
            // Act 
            controller.HttpContext.Session["IDTipusEmpleat"]=5;
            RedirectToRouteResult result1 = (RedirectToRouteResult) controller.Index(null,null,null,0);
            RedirectToRouteResult result2 = (RedirectToRouteResult) controller.IndexOpen(null,null,null,0);
            RedirectToRouteResult result3 = (RedirectToRouteResult) controller.Details(0);
            // Contrast with Ask_UserToSelect: there the same empty argument with session value 4
            // leads to Index, so here the session check must come before the argument is examined.
            RedirectToRouteResult result4 = (RedirectToRouteResult) controller.Create("");
            RedirectToRouteResult result5 = (RedirectToRouteResult) controller.Create(ingres);
            RedirectToRouteResult result6 = (RedirectToRouteResult) controller.Edit(0); 
            RedirectToRouteResult result7 = (RedirectToRouteResult) controller.Edit(ingres); 
            RedirectToRouteResult result8 = (RedirectToRouteResult) controller.Delete(0);
            // DeleteConfirmed is the POST of Delete, and it must refuse the session too.
            RedirectToRouteResult result9 = (RedirectToRouteResult) controller.DeleteConfirmed(ingres.ID_Ingres);
            
            //Assert
            Assert.AreEqual( "Logout", result1.RouteValues[ "action" ] ); 
            Assert.AreEqual( "Logout", result2.RouteValues[ "action" ] ); 
            Assert.AreEqual( "Logout", result3.RouteValues[ "action" ] ); 
            Assert.AreEqual( "Logout", result4.RouteValues[ "action" ] ); 
            Assert.AreEqual( "Logout", result5.RouteValues[ "action" ] ); 
            Assert.AreEqual( "Logout", result6.RouteValues[ "action" ] );
            Assert.AreEqual( "Logout", result7.RouteValues[ "action" ] );
            Assert.AreEqual( "Logout", result8.RouteValues[ "action" ] ); 
            Assert.AreEqual( "Logout", result9.RouteValues[ "action" ] ); 

        }

        [TestMethod]
        public void Ask_For_UserSessionOKAndErrorEntityGestioHospitalariaManagerRepository()
        {
            // Arrange
            var controller = new IngresController( new InMemoryGestioHospitalariaRepository() );
            var testControllerBuilder = new TestControllerBuilder();
            testControllerBuilder.InitializeController(controller);
            Ingres ingres = Auxiliar.Auxiliar.GetIngresID_1();

            // Act
            controller.HttpContext.Session["IDTipusEmpleat"]=4;
            RedirectToRouteResult result1 = (RedirectToRouteResult) controller.Index(null,null,null,0);
            Assert.AreEqual( "Logout", result1.RouteValues[ "action" ] );
            // The expected text is the framework's InvalidCastException message (Mono's), raised
            // because the controller casts its repository to
            // EntityGestioHospitalariaManagerRepository and the in-memory store is a different
            // type. Under another runtime's wording the session value differs and every ErrorMes
            // assertion in this test fails.
            Assert.AreEqual( "Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"] );

            // Session persists across these calls, so from here on each ErrorMes assertion holds
            // as long as no action clears or overwrites the text left by the earlier ones.
            RedirectToRouteResult result2 = (RedirectToRouteResult) controller.IndexOpen(null,null,null,0);
            Assert.AreEqual( "Logout", result2.RouteValues[ "action" ] );
            Assert.AreEqual( "Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"] );

            RedirectToRouteResult result3 = (RedirectToRouteResult) controller.Details(0);
            Assert.AreEqual( "Logout", result3.RouteValues[ "action" ] ); 
            Assert.AreEqual( "Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"] ); 

            // A non-empty argument is used because Create("") with session value 4 redirects to
            // Index (see Ask_UserToSelect) and would never reach the repository error path.
            RedirectToRouteResult result4 = (RedirectToRouteResult) controller.Create("1");
            Assert.AreEqual( "Logout", result4.RouteValues[ "action" ] );
            Assert.AreEqual( "Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"] );

            RedirectToRouteResult result5 = (RedirectToRouteResult) controller.Create(ingres);
            Assert.AreEqual( "Logout", result5.RouteValues[ "action" ] ); 
            Assert.AreEqual( "Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"] ); 

            RedirectToRouteResult result6 = (RedirectToRouteResult) controller.Edit(0); 
            Assert.AreEqual( "Logout", result6.RouteValues[ "action" ] ); 
            Assert.AreEqual( "Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"] ); 

            RedirectToRouteResult result7 = (RedirectToRouteResult) controller.Edit(ingres); 
            Assert.AreEqual( "Logout", result7.RouteValues[ "action" ] ); 
            Assert.AreEqual( "Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"] ); 

            RedirectToRouteResult result8 = (RedirectToRouteResult) controller.Delete(0); 
            Assert.AreEqual( "Logout", result8.RouteValues[ "action" ] ); 
            Assert.AreEqual( "Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"] ); 

            // The ID is taken from the sample record, but with the error path expected, no record
            // needs to exist for the call.
            RedirectToRouteResult result9 = (RedirectToRouteResult) controller.DeleteConfirmed(ingres.ID_Ingres);
            Assert.AreEqual( "Logout", result9.RouteValues[ "action" ] );
            Assert.AreEqual( "Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"] ); 

        }

        /// <summary>
        /// With session value 4 and an empty argument, the GET Create is expected to send the user
        /// back to the Index action instead of opening the form.
        /// </summary>
        [TestMethod]
        public void Ask_UserToSelect()
        {
            // Arrange
            var controller = new IngresController( new InMemoryGestioHospitalariaRepository() );
            var testControllerBuilder = new TestControllerBuilder();
            testControllerBuilder.InitializeController(controller);
            Ingres ingres = Auxiliar.Auxiliar.GetIngresID_1();
            
            // Act 
            controller.HttpContext.Session["IDTipusEmpleat"]=4;
            RedirectToRouteResult result1 = (RedirectToRouteResult) controller.Create("");
            
            //Assert
            Assert.AreEqual( "Index", result1.RouteValues[ "action" ] ); 

        }
    }
}

using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Security.Principal;
using GestioHospitalaria.Auxiliar;
using GestioHospitalaria.Controllers;
using GestioHospitalaria.Tests.Models;
using GestioHospitalaria.Models;

using Microsoft.VisualStudio.TestTools.UnitTesting;
using MvcContrib.TestHelper;
using System.Dynamic;
using System.Runtime.CompilerServices;
using System;


namespace GestioHospitalaria.Tests.Controllers
{
    /// <summary>
    /// Most tests call the *Test actions, which skip the session checks; the tests in Supports Test
    /// call the real actions to check the redirect to Logout.
    /// </summary>
    [TestClass]
    public class TipusEmpleatControllerTest
    {
        // Utilitzant repositori mock initialitzat a l'ordre de creació (en memòria, llista de objectes)
        // Comprovem que aquest test "passa" (es retorna la vista corresponent al Index                
        [TestMethod]
        public void Index_Get_AsksForIndexViewMessage()
        {
            // Arrange            
            TipusEmpleatController controller = GetTipusEmpleatController(new InMemoryGestioHospitalariaRepository());

            // Act
            var result = controller.IndexListTest();
            // Assert            
            dynamic viewBag = result.ViewBag;

            // Assert 
            
            Assert.AreEqual("Index List Test", viewBag.Message);
        }


        // Utilitzant repositori en memòria, Inicialitzat amb un objecte propi
        // Comprovem que aquest test passa (el que retorna el controlador rebut és la llista de tipus d'empleat creada)
        [TestMethod]
        public void Index_Get_RetrievesAllTipusEmpleatFromRepository()
        {
            // Arrange
            TipusEmpleat TipusEmpleatTest = Auxiliar.Auxiliar.GetTipusEmpleatF(1);
            // A fresh store per test keeps each test independent of the data added by other tests.
            var repository = new InMemoryGestioHospitalariaRepository();
            repository.AddTipusEmpleat(TipusEmpleatTest);

            TipusEmpleatController controller = GetTipusEmpleatController(repository);

            // Act
            var result = controller.IndexListTest();

            // Assert 
            var actual = (IEnumerable<TipusEmpleat>)result.ViewData.Model;
            // Contains compares items with Equals, so this passes only if the listing returns the
            // same object or one TipusEmpleat treats as equal.
            CollectionAssert.Contains(actual.ToList(), TipusEmpleatTest);
        }

        #region Create Test
               

        // Utilitzant repositori en memòria
        // Comprovem que create (put) es realitza coŕrectament
        [TestMethod]
        public void Create_Post_PutsValidElementIntoRepository()
        {
            // Arrange
            InMemoryGestioHospitalariaRepository repository = new InMemoryGestioHospitalariaRepository();
            TipusEmpleatController controller = GetTipusEmpleatController(repository);

            // estat anterior a executar creació

            TipusEmpleat newTipusEmpleat = Auxiliar.Auxiliar.GetTipusEmpleatID_1();

            // Act
            controller.CreateTest(newTipusEmpleat);

            // Assert
            IEnumerable<TipusEmpleat> todosTipusEmpleat = repository.GetAllTipusEmpleat();
            // Checked against the repository, not the result, so this proves the item was actually
            // stored and not only that a redirect happened.
            Assert.IsTrue(todosTipusEmpleat.Contains(newTipusEmpleat));
        }


        // Utilitzant repositori en memòria
        // Comprovem que create (put) es realitza coŕrectament, i torna a vista de Index
        [TestMethod]
        public void Create_Post_ReturnsRedirectOnSuccess()
        {
            // Arrange
            TipusEmpleatController controller = GetTipusEmpleatController(new InMemoryGestioHospitalariaRepository());

            // On success the action redirects to IndexListTest, not Index, so these tests stay on
            // the test actions that skip the session check.
            TipusEmpleat newTipusEmpleat = Auxiliar.Auxiliar.GetTipusEmpleatID_1();

            // Act
            var result = (RedirectToRouteResult)controller.CreateTest(newTipusEmpleat);

            // Assert

            Assert.AreEqual("IndexListTest", result.RouteValues["action"]);
        }



        // Utilitzant repositori Mock
        // Comprovem que create (put) falla a causa del ModelState, i torna a la vista de View
        [TestMethod]
        public void Create_Post_ReturnsViewIfModelStateIsNotValid()
        {
            // Arrange
            TipusEmpleatController controller = GetTipusEmpleatController(new InMemoryGestioHospitalariaRepository());
            // One model error is enough to make ModelState invalid, so the action must return the
            // view before touching the repository.
            controller.ModelState.AddModelError("", "mock error message");

            // Any item will do, since the invalid ModelState is meant to stop the action before
            // the item is used.
            TipusEmpleat newTipusEmpleat = Auxiliar.Auxiliar.GetTipusEmpleatF(1);

            // Act
            var result = (ViewResult)controller.CreateTest(newTipusEmpleat);

            // Assert
            dynamic viewBag = result.ViewBag;

            // Assert 

            Assert.AreEqual("Error en la creació", viewBag.Message);
        }

        // Utilitzant repositori InMemory
        // Comprovem que create (put) falla a causa del llançament d'una excepció desde el repositori, i torna a la vista de View
        [TestMethod]
        public void Create_Post_ReturnsViewIfRepositoryThrowsException()
        {
            // Arrange
            InMemoryGestioHospitalariaRepository repository = new InMemoryGestioHospitalariaRepository();
            // Setting ExceptionToThrow before the controller is built makes the repository fail on
            // the next write, so the catch path in the action is what gets tested.
            Exception exceptionToReturn = new Exception();
            repository.ExceptionToThrow = exceptionToReturn;


            TipusEmpleatController controller = GetTipusEmpleatController(repository);

            TipusEmpleat newTipusEmpleat = Auxiliar.Auxiliar.GetTipusEmpleatID_1();

            // Act
            var result = (ViewResult)controller.CreateTest(newTipusEmpleat);

            // Assert 

            // Comprovar resultats
            dynamic viewBag = result.ViewBag;

            // Assert 

            Assert.AreEqual("Error en la creació", viewBag.Message);

            // Comprovar errors generats per excepció
            ModelState actualModelState = result.ViewData.ModelState[""]; 

            // The controller is expected to attach the caught exception to the model-level key "",
            // not to a property key, so looking it up by "" must find it.
            Assert.IsNotNull(actualModelState);
            Assert.IsTrue(actualModelState.Errors.Any());  
            // Reference equality: the exact exception object thrown by the repository must be the
            // one stored, not a copy or a wrapper.
            Assert.AreEqual(exceptionToReturn, actualModelState.Errors[0].Exception);
        }

        #endregion

        #region Edit Test

        // Utilitzant Mock, demanar modificació de element, i retorna vista corresponent (es suposa que es then rebota a view d'edició)
        // Comprovem que retorna la vista coŕrecta
       

        [TestMethod]
        public void Edit_Get_ReturnsRedirectOnSuccess()
        {
            // Arrange
            TipusEmpleatController controller = GetTipusEmpleatController(new InMemoryGestioHospitalariaRepository());

           

            // Act
            var result = (ViewResult)controller.EditTest(1);

            // Assert 
            dynamic viewBag = result.ViewBag;

            // Assert 

            Assert.AreEqual("Entrada Edició",
                           viewBag.Message);
        }


        // Utilitzant repositori en memòria
        // Comprovem que modifica la entrada es realitza correctament, i torna a la vista d'Index
        [TestMethod]
        public void Edit_Post_ReturnsRedirectOnSuccess()
        {
            // Arrange
            TipusEmpleatController controller = GetTipusEmpleatController(new InMemoryGestioHospitalariaRepository());

            // The store is empty here, so the redirect on success does not depend on the item
            // already existing in the repository.
            TipusEmpleat newTipusEmpleat = Auxiliar.Auxiliar.GetTipusEmpleatID_1();
            
            // Act
            var result = (RedirectToRouteResult)controller.EditTest(newTipusEmpleat);

            // Assert
            Assert.AreEqual("IndexListTest", result.RouteValues["action"]);
        }


        // Utilitzant Mock, demanar modificació de element, i retorna vista corresponent (es suposa que es then rebota a view d'edició)
        // Comprovem que torna a vista Edit
        [TestMethod]
        public void Edit_Post_ReturnsViewIfModelStateIsNotValid()
        {
            // Arrange
            TipusEmpleatController controller = GetTipusEmpleatController(new InMemoryGestioHospitalariaRepository());
            // An invalid ModelState must stop the edit before saving and show the error message in
            // the view.
            controller.ModelState.AddModelError("", "mock error message");

            // As in Create, the item's content does not matter once ModelState is invalid.
            TipusEmpleat newTipusEmpleat = Auxiliar.Auxiliar.GetTipusEmpleatF(1);

            // Act
            var result = (ViewResult)controller.EditTest(newTipusEmpleat);

            // Assert

            dynamic viewBag = result.ViewBag;

            // Assert 

            Assert.AreEqual("Error en la Edició", viewBag.Message);
        }

        // Utilitzant repositori en memòria
        // Comprovem que torna a la vista coŕrecta,si falla la modificació degut a una excepció,
        [TestMethod]
        public void Edit_Post_ReturnsViewIfRepositoryThrowsException()
        {
            // Arrange
            InMemoryGestioHospitalariaRepository repository = new InMemoryGestioHospitalariaRepository();
            // Same setup as the Create case: the repository throws this instance, and the Edit
            // action must report it under the "" key.
            Exception exceptionToReturn = new Exception();
            repository.ExceptionToThrow = exceptionToReturn;


            TipusEmpleatController controller = GetTipusEmpleatController(repository);

            TipusEmpleat newTipusEmpleat = Auxiliar.Auxiliar.GetTipusEmpleatID_1();

            // Act
            var result = (ViewResult)controller.EditTest(newTipusEmpleat);

            // Assert

            dynamic viewBag = result.ViewBag;

            // Assert 

            Assert.AreEqual("Error en la Edició", viewBag.Message);

            // Comprovar errors generats per excepció
            ModelState actualModelState = result.ViewData.ModelState[""];

            // A missing "" entry would make Errors throw a NullReferenceException, so the null
            // check gives a clearer failure first.
            Assert.IsNotNull(actualModelState);
            Assert.IsTrue(actualModelState.Errors.Any());
            Assert.AreEqual(exceptionToReturn, actualModelState.Errors[0].Exception);
        }

        #endregion


        #region Delete Test

        // Utilitzant Mock, demanar eliminació de element, i retorna vista corresponent (es suposa que es then rebota a view d'edició)
        // Comprovem que retorna la vista coŕrecta

        [TestMethod]
        public void Delete_Get_ReturnsRedirectOnSuccess()
        {
            // Arrange
            TipusEmpleatController controller = GetTipusEmpleatController(new InMemoryGestioHospitalariaRepository());



            // Act
            var result = (ViewResult)controller.DeleteTest(1);

            // Assert
            dynamic viewBag = result.ViewBag;

            // Assert 

            Assert.AreEqual("Eliminació",
                           viewBag.Message);
        }

        // Utilitzant repositori en memòria
        // Comprovem que Elimina la entrada es realitza correctament, i torna a la vista d'Index
        [TestMethod]
        public void Delete_Post_ReturnsRedirectOnSuccess()
        {
            // Arrange
            TipusEmpleatController controller = GetTipusEmpleatController(new InMemoryGestioHospitalariaRepository());

            // As with Edit, the store is empty, so success does not require the item to be found
            // first.
            TipusEmpleat newTipusEmpleat = Auxiliar.Auxiliar.GetTipusEmpleatID_1();

            // Act
            var result = (RedirectToRouteResult)controller.DeleteTest(newTipusEmpleat);

            // Assert
            Assert.AreEqual("IndexListTest", result.RouteValues["action"]);
        }


        // Utilitzant Mock, demanar eliminació de element, i retorna vista corresponent (es suposa que es then rebota a view d'edició)
        // Comprovem que torna a vista Delete
        [TestMethod]
        public void Delete_Post_ReturnsViewIfModelStateIsNotValid()
        {
            // Arrange
            TipusEmpleatController controller = GetTipusEmpleatController(new InMemoryGestioHospitalariaRepository());
            // With an invalid ModelState the delete must not go ahead and the Delete view comes
            // back with its error message.
            controller.ModelState.AddModelError("", "mock error message");

            // The item's content does not matter; only the invalid ModelState decides the result.
            TipusEmpleat newTipusEmpleat = Auxiliar.Auxiliar.GetTipusEmpleatF(1);

            // Act
            var result = (ViewResult)controller.DeleteTest(newTipusEmpleat);

            // Assert

            dynamic viewBag = result.ViewBag;

            // Assert 

            Assert.AreEqual("Error en l'eliminació", viewBag.Message);
        }
        #endregion


        #region Supports Test

        /// <summary>
        /// Built with TestControllerBuilder rather than GetTipusEmpleatController because these
        /// actions read HttpContext.Session, and the mock context used by the helper provides no
        /// session.
        /// </summary>
        [TestMethod]
        public void Ask_For_UserSessionNoOK()
        {
            // fake TestControllerBuilder and its HttpContext object 
            TipusEmpleatController controller = new TipusEmpleatController(new InMemoryGestioHospitalariaRepository());
            TestControllerBuilder builder = new TestControllerBuilder();
            builder.InitializeController(controller);

            // Arrange 
            TipusEmpleat p = Auxiliar.Auxiliar.GetTipusEmpleatID_1();
    
            // rellevant
            controller.HttpContext.Session["IDTipusEmpleat"] = 5;   // no hi ha cap tipus Empleat amb ID=5 en el repositori de proves

            // Act
            var result1 = (RedirectToRouteResult)controller.Index(null,null,null,0);  
            // Every action casts its result to RedirectToRouteResult, so an action that returns a
            // view instead fails with an InvalidCastException before any assertion runs.
            var result2 = (RedirectToRouteResult)controller.Details(0);
            var result3 = (RedirectToRouteResult)controller.Create();
            var result4 = (RedirectToRouteResult)controller.Create(p);
            var result5 = (RedirectToRouteResult)controller.Edit(0);
            var result6 = (RedirectToRouteResult)controller.Edit(p);
            var result7 = (RedirectToRouteResult)controller.Delete(0);
            // DeleteConfirmed is the POST of Delete, and it must refuse the session too.
            var result8 = (RedirectToRouteResult)controller.DeleteConfirmed(p.ID_TipusEmpleat);

            // Assert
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
        /// The session holds a valid ID, so the redirect to Logout is expected to come from the
        /// controller needing an EntityGestioHospitalariaManagerRepository and being given the
        /// in-memory one, with the cast error stored in Session["ErrorMes"].
        /// </summary>
        [TestMethod]
        public void Ask_For_UserSessionOKAndErrorEntityGestioHospitalariaManagerRepository()
        {
            // fake TestControllerBuilder and its HttpContext object 
            TipusEmpleatController controller = new TipusEmpleatController(new InMemoryGestioHospitalariaRepository());
            TestControllerBuilder builder = new TestControllerBuilder();
            builder.InitializeController(controller);

            // Arrange 
            TipusEmpleat p = Auxiliar.Auxiliar.GetTipusEmpleatID_1();
            
            // rellevant
            controller.HttpContext.Session["IDTipusEmpleat"] = 1;   // hi ha un tipus Empleat amb ID=1 en el repositori de proves

            // Act
            var result1 = (RedirectToRouteResult)controller.Index(null, null, null, 0);
            Assert.AreEqual("Logout", result1.RouteValues["action"]);
            // The expected text is the runtime's own cast-failure message, as Mono words it; under
            // another runtime the wording differs
            // and every ErrorMes assertion here fails even though the controller behaves the same.
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

            // ErrorMes is asserted after each call, so each action must write the message itself;
            // a value left over from the earlier call would also match, so these checks cannot
            // tell a stale message from a fresh one.
            var result2 = (RedirectToRouteResult)controller.Details(0);   
            Assert.AreEqual("Logout", result2.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

            var result3 = (RedirectToRouteResult)controller.Create();
            Assert.AreEqual("Logout", result3.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

            var result4 = (RedirectToRouteResult)controller.Create(p);
            Assert.AreEqual("Logout", result4.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

            var result5 = (RedirectToRouteResult)controller.Edit(0);
            Assert.AreEqual("Logout", result5.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

            var result6 = (RedirectToRouteResult)controller.Edit(p);
            Assert.AreEqual("Logout", result6.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

            var result7 = (RedirectToRouteResult)controller.Delete(0);
            Assert.AreEqual("Logout", result7.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

            var result8 = (RedirectToRouteResult)controller.DeleteConfirmed(p.ID_TipusEmpleat);
            Assert.AreEqual("Logout", result8.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);
        }
        #endregion



        #region Helpers

        // ajuda aprevaler excepcions al MOCK (turn off custom errors, so Application_Error event won’t be
        // called causing an infinite loop)
        private class MockHttpContext : HttpContextBase
        {
            /// <summary>
            /// The principal is created once, so User always returns the same identity; the setter
            /// hands the value to the base class and never replaces it.
            /// </summary>
            private readonly IPrincipal _user = new GenericPrincipal(
                  new GenericIdentity("someUser"), null);

            public override IPrincipal User
            {
                get { return _user; }
                // HttpContextBase's own setter is not implemented, so assigning User on this mock
                // throws instead of changing the identity.
                set
                {
                    base.User = value;
                }
            }
        }


        // ajuda com a repositori los parámetres del controlador 
        private static TipusEmpleatController GetTipusEmpleatController(IGestioHospitalariaRepository repository)
        {
            // The controller receives the repository directly, so tests control the store, and the
            // same instance can be inspected after the action.
            var controller = new TipusEmpleatController(repository);

            // aprovar excepcions
            controller.ControllerContext = new ControllerContext
            {
                Controller = controller,
                RequestContext = new RequestContext(new MockHttpContext(), new RouteData())
            };

            return controller;
        }

        #endregion
    }
}

namespace GestioHospitalaria.Tests.Controllers {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Principal;
    using System.Web;
    using System.Web.Mvc;
    using System.Web.Routing;
    using Microsoft.VisualStudio.TestTools.UnitTesting;
    using MvcContrib.TestHelper;
    using GestioHospitalaria.Controllers;
    using GestioHospitalaria.Models;
    using GestioHospitalaria.Auxiliar;

    [TestClass]
    public class PacientControllerTest {

        [TestMethod]
        public void Index_Get_AsksForIndexViewMessage() {
            //Obtenemos el controlador, amb un repositori que pot treballar à MEMORIA
            PacientController controller = GetPacientController(new Models.InMemoryGestioHospitalariaRepository() );

            //Executem l'accio del controlador [Index]
            ViewResult result = controller.IndexListTest();
            
            //Comprovem els valors obtingut del Controlador versus els esperats, en aquest cas es el missatge
            Assert.AreEqual("Index List Test", result.ViewBag.Message);

        }

        [TestMethod]
        public void Index_Get_RetrievesAllPacientFromRepository() {
            //Creem pacient i l'afegim al repositori que treballem en MEMORIA
            Pacient pacientTest = Auxiliar.GetPacientF(1);
            Models.InMemoryGestioHospitalariaRepository repository = new Models.InMemoryGestioHospitalariaRepository();
            // The same instance is checked with Contains, so it passes even when Pacient does not
            // override Equals, provided the repository returns the stored references.
            repository.AddPacient(pacientTest);

            //Obtenim els controlador, amb dades del què treballa
            PacientController controller = GetPacientController(repository);
            
            //Executem l'accio del controlador [Index]
            ViewResult result = controller.IndexListTest();
            // The cast assumes that IndexListTest passes a sequence of Pacient as the model. Any
            // other model type throws here.
            IEnumerable<Pacient> pacients = (IEnumerable<Pacient>)result.ViewData.Model;
            
            //Comprovem els valors obtingut del Controlador versus els esperats, en aquest cas contenció del pacient anterior
            CollectionAssert.Contains(pacients.ToList(), pacientTest);
        }

        [TestMethod]
        public void Create_Post_PutsValidElementIntoRepository() {
            //Preparem repositori i obtenim els controlador, amb dades del què treballa
            var repository = new Models.InMemoryGestioHospitalariaRepository();
            // The test keeps its own reference to the repository so it can read it back after the
            // action. A fresh repository here would hide whether Create saved anything.
            PacientController controller = GetPacientController(repository);
            
            //Creem pacient
            Pacient newPacient = Auxiliar.GetPacientID_1();

            //Executem l'accio del controlador [Create]
            controller.CreateTest(newPacient);

            //Obtenim els pacients del repositori
            IEnumerable<Pacient> pacients = repository.GetAllPacient();
            
            //Competem si el pacient està en la llista recuperada.
            Assert.IsTrue(pacients.Contains(newPacient));
        }

        [TestMethod]
        public void Create_Post_ReturnsRedirectOnSuccess() {
            //Preparem repositori i obtenim els controlador, amb dades del què treballa
            PacientController controller = GetPacientController(new Models.InMemoryGestioHospitalariaRepository());
            
            //Creem pacient
            Pacient newPacient = Auxiliar.GetPacientID_1();
            
            //Executem l'accio del controlador [Create]
            RedirectToRouteResult redirectToRouteResult = (RedirectToRouteResult)controller.CreateTest(newPacient);

            //Comprovem els valors obtingut del Controlador versus els esperats, en aquest cas redireccio a IndexListTest
            Assert.AreEqual("IndexListTest", redirectToRouteResult.RouteValues["action"]);
        }

        [TestMethod]
        public void Create_Post_ReturnsViewIfModelStateIsNotValid() {
            //Preparem repositori i obtenim els controlador, amb dades del què treballa
            PacientController controller = GetPacientController(new Models.InMemoryGestioHospitalariaRepository());
            
            //Introduim un error manualment al ModelState
            controller.ModelState.AddModelError("", "mock error message");

            //Creem pacient
            Pacient newPacient = Auxiliar.GetPacientF(1);
            
            //Executem l'accio del controlador [Create]
            var redirectToRouteResult = (ViewResult)controller.CreateTest(newPacient);

            //Comprovem redireccio valors obtingut del Controlador versus els esperats
            Assert.AreEqual("Error en la creació", redirectToRouteResult.ViewBag.Message);
        }

        [TestMethod]
        public void Create_Post_ReturnsViewIfRepositoryThrowsException() {
            //Preparem repositori en el que llençarem exepció i obtenim els controlador, amb dades del què treballa
            var repository = new Models.InMemoryGestioHospitalariaRepository();
            var exception = new Exception();
            // The same instance is kept so the assertion further down compares by reference. It
            // proves that the controller stores the original exception in ModelState and does not
            // wrap it or create a new one.
            repository.ExceptionToThrow = exception;
            PacientController controller = GetPacientController(repository);
            
            //Creem pacient
            Pacient newPacient = Auxiliar.GetPacientID_1();
            
            //Executem l'accio del controlador [Create]
            var redirectToRouteResult = (ViewResult)controller.CreateTest(newPacient);
            
            //Obtenim si a excistit un error, i competem amb l'esperant, redirecio de pagina al missatge Error en creació
            System.Web.Mvc.ModelState modelState = redirectToRouteResult.ViewData.ModelState[""];
            // The error is recorded under the empty key "", so it is a model-level error, not one
            // tied to a field.
            Assert.AreEqual("Error en la creació", redirectToRouteResult.ViewBag.Message);
            
            //Comprovem si l'estat del model no es nullt i que hi han errors
            Assert.IsNotNull(modelState);
            // Errors must not be empty before index 0 is read. Otherwise the next assertion would
            // fail with an out-of-range exception instead of a clear message.
            Assert.IsTrue(modelState.Errors.Any());
            
            //Comprovem els valor de l'exepcio llençada per la classe del repositori
            Assert.AreEqual(exception, modelState.Errors[0].Exception);
        }

        /// <summary>
        /// Edit with an ID on an empty repository must still return a view, not a redirect. The
        /// cast throws if the action redirects.
        /// </summary>
        [TestMethod]
        public void Edit_Get_ReturnsRedirectOnSuccess() {

            //Preparem repositori i obtenim els controlador, amb dades del què treballa
            PacientController controller = GetPacientController(new Models.InMemoryGestioHospitalariaRepository());
            
            //Executem l'accio del controlador [Edit]
            var redirectToRouteResult = (ViewResult)controller.EditTest(1);

            //Comprovem els valors obtingut del Controlador versus els esperats, en aquest cas redireccio a la entrada del
            //Edit
            Assert.AreEqual("Entrada Edició", redirectToRouteResult.ViewBag.Message);
        }

        [TestMethod]
        public void Edit_Post_ReturnsRedirectOnSuccess() {
            //Preparem repositori i obtenim els controlador, amb dades del què treballa
            PacientController controller = GetPacientController(new Models.InMemoryGestioHospitalariaRepository() );
            
            //Creem pacient per editar
            Pacient editPacient = Auxiliar.GetPacientID_1();
            
            //Executem l'accio [Edit]
            var redirectToRouteResult = (RedirectToRouteResult)controller.EditTest(editPacient);
            
            //Obtenim el resultat de l'edició i comprovem el resultat esperat, en aquest cas redireccio a IndexListTest
            Assert.AreEqual("IndexListTest", redirectToRouteResult.RouteValues["action"]);
        }

        [TestMethod]
        public void Edit_Post_ReturnsViewIfModelStateIsNotValid() {
            //Preparem repositori i obtenim els controlador, amb dades del què treballa
            PacientController controller = GetPacientController(new Models.InMemoryGestioHospitalariaRepository());
            
            //Introduim un error manualment al ModelState
            controller.ModelState.AddModelError("", "mock error message");

            //Obtenim pacient per editar
            Pacient newPacient = Auxiliar.GetPacientF(1);
            
            //Executem l'accio [Edit]
            var redirectToRouteResult = (ViewResult)controller.EditTest(newPacient);

            //Competem els valors de resposta amb els obtinguts en redireccio del controlador
            Assert.AreEqual("Error en la Edició", redirectToRouteResult.ViewBag.Message);
        }

        [TestMethod]
        public void Edit_Post_ReturnsViewIfRepositoryThrowsException() {
            //Preparem repositori en el que llençarem exepció i obtenim els controlador, amb dades del què treballa
            var repository = new Models.InMemoryGestioHospitalariaRepository();
            var exception = new Exception();
            // As in the create case, this same instance is compared by reference with the one
            // stored in ModelState.
            repository.ExceptionToThrow = exception;
            PacientController controller = GetPacientController(repository);
            
            //Obtenim pacient per editar
            Pacient newPacient = Auxiliar.GetPacientID_1();
            
            //Executem l'accio [Edit]
            var redirectToRouteResult = (ViewResult)controller.EditTest(newPacient);

            //Obtenim l'estat del model en diagnostic d'errors
            System.Web.Mvc.ModelState modelState = redirectToRouteResult.ViewData.ModelState[""];
            
            //Competem els valors de resposta amb els obtinguts en redireccio del controlador
            Assert.AreEqual("Error en la Edició", redirectToRouteResult.ViewBag.Message);

            //Comprovem si l'estat del model no es nullt i que hi han errors
            Assert.IsNotNull(modelState);
            // Errors must not be empty before index 0 is read.
            Assert.IsTrue(modelState.Errors.Any());
            
            //Comprovem els valor de l'exepcio llençada per la classe del repositori
            Assert.AreEqual(exception, modelState.Errors[0].Exception);
        }

        [TestMethod]
        public void Delete_Get_ReturnsRedirectOnSuccess(){
            //Preparem repositori i obtenim els controlador, amb dades del què treballa
            PacientController controller = GetPacientController(new Models.InMemoryGestioHospitalariaRepository());

            //Executem accio [Delete]
            var redirectToRouteResult = (ViewResult)controller.DeleteTest(1);
            
            //Competem els valors esperats amb els obtinguts del controlador
            Assert.AreEqual("Eliminació", redirectToRouteResult.ViewBag.Message);
        }

        [TestMethod]
        public void Delete_Post_ReturnsRedirectOnSuccess() {
            //Preparem repositori i obtenim els controlador, amb dades del què treballa
            PacientController controller = GetPacientController(new Models.InMemoryGestioHospitalariaRepository());
            
            //Obtenim el pacient i l'eborrem
            Pacient newPacient = Auxiliar.GetPacientID_1();
            
            //Executem l'accio [Delete] per borrar pacient
            var redirectToRouteResult = (RedirectToRouteResult)controller.DeleteTest(newPacient);

            //Competem el resultat esperat amb l'acció IndexListTest que es correspon amb un borrar amb exit
            Assert.AreEqual("IndexListTest", redirectToRouteResult.RouteValues["action"]);
        }

        [TestMethod]
        public void Delete_Post_ReturnsViewIfModelStateIsNotValid() {
            //Preparem repositori i obtenim els controlador, amb dades del què treballa
            PacientController controller = GetPacientController(new Models.InMemoryGestioHospitalariaRepository());
            
            //Introduim un error manualment al ModelState
            controller.ModelState.AddModelError("", "mock error message");

            //Obtenim el pacient i l'eborrem
            Pacient newPacient = Auxiliar.GetPacientF(1);
            
            //Executem la acció per borrar
            var redirectToRouteResult = (ViewResult)controller.DeleteTest(newPacient);
            
            //Competem els valors de resposta amb els obtinguts en redireccio del controlador
            Assert.AreEqual("Error en l'eliminació", redirectToRouteResult.ViewBag.Message);
        }

        [TestMethod]
        public void Ask_For_UserSessionNoOK() {

            //Obtenim el controlador, repositiri i afegim l'estat controlador
            PacientController controller = new PacientController(new Models.InMemoryGestioHospitalariaRepository());
            TestControllerBuilder builder = new TestControllerBuilder();
            builder.InitializeController(controller);

            //Obtenim un pacient
            Pacient newPacient = Auxiliar.GetPacientID_1();
            
            //Preparem la sessio amb un tipus d'empleat no apropiat per accedir als procediments comprovats
            controller.HttpContext.Session["IDTipusEmpleat"] = 5;
            
            //Executem cadascun dels procediments comprovant el resultat sigui Logout en tots els casos
            var indexUS = (RedirectToRouteResult)controller.Index(null,null,null,0);
            var detailsUS = (RedirectToRouteResult)controller.Details(0);
            var createUS = (RedirectToRouteResult)controller.Create();
            var createPacientUS = (RedirectToRouteResult)controller.Create(newPacient);
            var editUS = (RedirectToRouteResult)controller.Edit(0);
            var editPacientUS = (RedirectToRouteResult)controller.Edit(newPacient);
            var deleteUS = (RedirectToRouteResult)controller.Delete(0);
            // DeleteConfirmed is the POST of Delete, and it must refuse the session too.
            var deleteWithParamUS = (RedirectToRouteResult)controller.DeleteConfirmed(newPacient.ID_Pacient);
            
            Assert.AreEqual("Logout", indexUS.RouteValues["action"]);
            Assert.AreEqual("Logout", detailsUS.RouteValues["action"]);
            Assert.AreEqual("Logout", createUS.RouteValues["action"]);
            Assert.AreEqual("Logout", createPacientUS.RouteValues["action"]);
            Assert.AreEqual("Logout", editUS.RouteValues["action"]);
            Assert.AreEqual("Logout", editPacientUS.RouteValues["action"]);
            Assert.AreEqual("Logout", deleteUS.RouteValues["action"]);
            Assert.AreEqual("Logout", deleteWithParamUS.RouteValues["action"]);
        }

        [TestMethod]
        public void Ask_For_UserSessionOKAndErrorEntityGestioHospitalariaManagerRepository() {
            //Obtenim el controlador, repositiri i afegim l'estat controlador, aquest repositori al ser en memoria provocarà
            //un error pare voler convertor al objecte repositori, però l'event de mostrar una página d'error es prou test per comprovar execució correcte.
            PacientController controller = new PacientController(new Models.InMemoryGestioHospitalariaRepository());
            // TestControllerBuilder supplies a working Session, which the role check reads. The
            // helper's MockHttpContext would throw on Session.
            TestControllerBuilder builder = new TestControllerBuilder();
            builder.InitializeController(controller);

            //Obtenim un pacient
            Pacient newPacient = Auxiliar.GetPacientID_1();

            //Preparem la sessio amb un tipus d'empleat que es pasarà el primer test de las funcions i provocarem l'error
            controller.HttpContext.Session["IDTipusEmpleat"] = 4;

            //Executem cadascun dels procediments comprovant el resultat sigui Logout i guardant en la session l'explicacio de l'error, en tots els casos
            var indexUS = (RedirectToRouteResult)controller.Index(null, null, null, 0);
            // Each action is asserted straight after its call because ErrorMes is overwritten on
            // every failure. Asserting only at the end would check just the last action.
            Assert.AreEqual("Logout", indexUS.RouteValues["action"]);
            // The expected text is the .NET invalid cast message, so it must match the runtime
            // language and the full type names exactly. Running under another culture, or renaming
            // or moving either repository class, changes the message and fails every assertion of
            // this kind.
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);


            var detailsUS = (RedirectToRouteResult)controller.Details(0);
            Assert.AreEqual("Logout", detailsUS.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);


            var createUS = (RedirectToRouteResult)controller.Create();
            Assert.AreEqual("Logout", createUS.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

            var createPacientUS = (RedirectToRouteResult)controller.Create(newPacient);
            Assert.AreEqual("Logout", createPacientUS.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

            var editUS = (RedirectToRouteResult)controller.Edit(0);
            Assert.AreEqual("Logout", editUS.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

            var editPacientUS = (RedirectToRouteResult)controller.Edit(newPacient);
            Assert.AreEqual("Logout", editPacientUS.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);


            var deleteUS = (RedirectToRouteResult)controller.Delete(0);
            Assert.AreEqual("Logout", deleteUS.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

            var deleteWithParamUS = (RedirectToRouteResult)controller.DeleteConfirmed(newPacient.ID_Pacient);
            Assert.AreEqual("Logout", deleteWithParamUS.RouteValues["action"]);
            Assert.AreEqual("Specified cast is not valid.", controller.HttpContext.Session["ErrorMes"]);

        }

        /// <summary>
        /// Every test that goes through this helper gets its own controller and context. Repository
        /// state therefore never leaks between tests unless the same repository instance is passed
        /// in.
        /// </summary>
        private static PacientController GetPacientController(IGestioHospitalariaRepository repository) {
            //Obtenim el controlador i afegim l'estat del controlador, mock de context i necesari en algun test.
            var controller = new PacientController(repository);
            // ControllerContext is set by hand so that User and RouteData are available to the
            // actions. The RouteData is empty, so nothing may depend on route values of the
            // incoming request.
            controller.ControllerContext = new ControllerContext {Controller = controller, RequestContext = new RequestContext(new MockHttpContext(), new RouteData())};
            return controller;
        }

        //Class implementada per preparar un context que es necesari en algun test, encara que no en aquest ccontroller
        private class MockHttpContext : HttpContextBase {
            /// <summary>
            /// The getter always returns the same fixed principal. The setter passes the value to
            /// the base class, which throws, so code under test must not assign User on this
            /// context.
            /// </summary>
            public override IPrincipal User {
                get { return _user; }
                set { base.User = value; }
            }

            /// <summary>
            /// The roles argument is null, so IsInRole returns false for every role. Authentication
            /// in these tests therefore rests on the identity name alone, never on roles.
            /// </summary>
            private readonly IPrincipal _user = new GenericPrincipal(
                new GenericIdentity("someUser"), null
            );
        }
    }
}

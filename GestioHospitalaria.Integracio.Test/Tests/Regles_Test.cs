/*
 * Integration tests that call controller actions and AccountModel directly against the seeded
 * database, with no web server. Each test builds its controller through Controller, which supplies
 * a fake HTTP context and puts the employee type in the session. It then checks the action's
 * result: model-state errors under the empty key, redirect route values, or the paged model. Where
 * rows matter, it also queries the table itself through Existeix. Tests that add rows remove them
 * again through the controller's DeleteConfirmed, and the password test restores the old password,
 * so later tests still find the seeded rows.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using MvcContrib.TestHelper;
using MvcContrib.TestHelper.Fakes;
using GestioHospitalaria.Controllers;
using GestioHospitalaria.Models;
using PagedList;

namespace GestioHospitalaria.Integracio.Test.Tests
{
    /// <summary>
    /// The rules that the jobs rest on, through the controllers and the database. The rows they
    /// use come from the tests' data script: an open admission of patient 1 in room 1 (order 1),
    /// and patient 1's treatment with medicine 1 and dose 1 every 8 hours from 2026-01-01 08:00.
    /// </summary>
    [TestClass]
    public class Regles_Test
    {
        /// <summary>
        /// Wires the controller to a fake HTTP context whose user is named Metge and stores
        /// tipusEmpleat under the session key IDTipusEmpleat. The numbers the tests pass follow
        /// TipusUsuari, for example 3 for EnfermerSala and 1 for Administrador.
        /// </summary>
        private static T Controller<T>(T controller, int tipusEmpleat) where T : Controller
        {
            var builder = new TestControllerBuilder();
            builder.HttpContext.User = new FakePrincipal(new FakeIdentity("Metge"), new string[] { "Role" });
            builder.InitializeController(controller);
            // This must come after InitializeController, because controller.HttpContext is taken
            // from the ControllerContext set there and is null before it.
            controller.HttpContext.Session["IDTipusEmpleat"] = tipusEmpleat;
            return controller;
        }

        /// <summary>
        /// True when the SQL returns at least one row. The result of Auxiliar.Auxiliar.findRecord
        /// is disposed before returning, so it can be called any number of times.
        /// </summary>
        private static bool Existeix(string sql)
        {
            using (var registres = Auxiliar.Auxiliar.findRecord(sql))
            {
                return registres.HasRows;
            }
        }

        /// <summary>
        /// Medicine 1, dose 1 and user 1 match the seeded treatment, so only the room and the time
        /// decide what tractamentOK answers.
        /// </summary>
        private static AdministrarFarmac Administracio(int habitacio, DateTime dataHora)
        {
            return new AdministrarFarmac { ID_Habitacio = habitacio, ID_Medicament = 1, ID_Dosi = 1, ID_Usuari = 1, DataHora = dataHora };
        }

        [TestMethod]
        public void TractamentOK_AcceptsOnlyAScheduledTimeInAnOccupiedRoom()
        {
            var controller = Controller(new AdministrarFarmacController(new EntityGestioHospitalariaManagerRepository()), 3);

            // With doses every 8 hours from 08:00, the scheduled times are 08:00, 16:00 and 00:00.
            // An empty string means no objection, so 16:05 counts as on time while 16:30 does not:
            // the accepted window lies between five and thirty minutes.
            Assert.AreEqual("", controller.tractamentOK(Administracio(1, new DateTime(2026, 1, 1, 16, 5, 0))));
            Assert.AreEqual("S'ha administrat el fàrmac fora de la temporització establerta",
                controller.tractamentOK(Administracio(1, new DateTime(2026, 1, 1, 16, 30, 0))));
            // Room 2 has no open admission, so the room check answers even though 16:05 is on
            // schedule.
            Assert.AreEqual("Actualment no hi ha cap pacient assignat a aquesta habitació",
                controller.tractamentOK(Administracio(2, new DateTime(2026, 1, 1, 16, 5, 0))));
        }

        [TestMethod]
        public void AdministrarFarmac_Create_StoresAScheduledDoseAndRefusesAnother()
        {
            // 12:00 is four hours from both 08:00 and 16:00, so Create adds the schedule error to
            // the model state and returns the form instead of redirecting.
            var fora = (ViewResult)Controller(new AdministrarFarmacController(new EntityGestioHospitalariaManagerRepository()), 3)
                .Create(Administracio(1, new DateTime(2026, 1, 1, 12, 0, 0)));
            Assert.AreEqual("S'ha administrat el fàrmac fora de la temporització establerta",
                fora.ViewData.ModelState[""].Errors.Last().ErrorMessage);

            var controller = Controller(new AdministrarFarmacController(new EntityGestioHospitalariaManagerRepository()), 3);
            // 2026-01-02 00:00 is 08:00 plus 16 hours, the third dose of the day, so this one is
            // accepted.
            var administracio = Administracio(1, new DateTime(2026, 1, 2, 0, 0, 0));
            var result = (RedirectToRouteResult)controller.Create(administracio);
            Assert.AreEqual("Index", result.RouteValues["action"]);
            // ID_AdministrarFarmac is read only after Create, once saving has filled in the
            // generated key.
            Assert.IsTrue(Existeix("Select * from AdministrarFarmac where ID_AdministrarFarmac=" + administracio.ID_AdministrarFarmac));
            // Removes the new row so the seeded data stays as the other tests expect it.
            controller.DeleteConfirmed(administracio.ID_AdministrarFarmac);
        }

        [TestMethod]
        public void Ingres_Create_RefusesAPatientAlreadyAdmitted()
        {
            var controller = Controller(new IngresController(new EntityGestioHospitalariaManagerRepository()), 4);
            // Order 1 already has an open admission in room 1, so a second admission for it, in
            // another room, must be refused.
            var segon = new Ingres { ID_Ordre = 1, ID_Habitacio = 2, ID_Usuari = 1, DataInici = DateTime.Now };

            var result = (ViewResult)controller.Create(segon);

            Assert.AreEqual("El pacient ja es troba ingressat", result.ViewData.ModelState[""].Errors[0].ErrorMessage);
            // Confirms the refusal wrote nothing, not just that it reported an error.
            Assert.IsFalse(Existeix("Select * from Ingres where ID_Ordre=1 and ID_Habitacio=2"));
        }

        [TestMethod]
        public void Ingres_CreateThenIndexOpen_ListsOnlyOpenAdmissions()
        {
            var controller = Controller(new IngresController(new EntityGestioHospitalariaManagerRepository()), 4);
            var ingres = new Ingres { ID_Ordre = 2, ID_Habitacio = 3, ID_Usuari = 1, DataInici = DateTime.Now };

            var result = (RedirectToRouteResult)controller.Create(ingres);
            Assert.AreEqual("Index", result.RouteValues["action"]);

            // With every argument null, IndexOpen gives the first page. It must hold exactly the
            // seeded admission 1 and the one just created.
            var oberts = (IPagedList<Ingres>)((ViewResult)controller.IndexOpen(null, null, null, null)).Model;
            CollectionAssert.AreEquivalent(new[] { 1, ingres.ID_Ingres }, oberts.Select(i => i.ID_Ingres).ToArray());
            controller.DeleteConfirmed(ingres.ID_Ingres);
        }

        [TestMethod]
        public void Ordre_EditAndDelete_RefuseAnOrderInUse()
        {
            var repository = new EntityGestioHospitalariaManagerRepository();
            var controller = Controller(new OrdreController(repository), 2);
            // Read without tracking, so changing Durada alters a detached copy, not the entity the
            // repository's context holds. Edit then receives it as it would a posted model.
            Ordre ordre = repository.getDB().Ordre.AsNoTracking().First(o => o.ID_Ordre == 1);
            ordre.Durada = 99;

            var edit = (ViewResult)controller.Edit(ordre);
            var delete = (ViewResult)controller.DeleteConfirmed(1);

            Assert.AreEqual("No es pot modificar el registre, està en us", edit.ViewData.ModelState[""].Errors[0].ErrorMessage);
            Assert.AreEqual("No es pot eliminar el registre, està en us", delete.ViewData.ModelState[""].Errors.Last().ErrorMessage);
            // The order keeps its seeded duration of 24, so neither the edit nor the delete
            // reached the database.
            Assert.IsTrue(Existeix("Select * from Ordre where ID_Ordre=1 and Durada=24"));
        }

        [TestMethod]
        public void Ordre_Create_ListsPatientsAsIdAndName()
        {
            var controller = Controller(new OrdreController(new EntityGestioHospitalariaManagerRepository()), 2);

            var result = (ViewResult)controller.Create("1");

            // Create("1") preselects patient 1 in the list, whose text is the ID and the name
            // joined by a hyphen.
            var pacients = ((SelectList)result.ViewBag.ID_Pacient).ToList();
            Assert.AreEqual("1-Pacient1", pacients.Single(p => p.Value == "1").Text);
            Assert.IsTrue(pacients.Single(p => p.Value == "1").Selected);
        }

        [TestMethod]
        public void Reserva_Create_BooksAFreeTheatreForTheOrdersTimes()
        {
            var controller = Controller(new ReservaController(new EntityGestioHospitalariaManagerRepository()), 4);

            var form = (ViewResult)controller.Create("3");
            // Create("3") fills ViewBag.DataInici and DataFi with order 3's times as strings, so
            // they are compared through DateTime.ToString in the current culture.
            Assert.AreEqual(new DateTime(2026, 1, 5, 9, 0, 0).ToString(), form.ViewBag.DataInici);
            Assert.AreEqual(new DateTime(2026, 1, 5, 12, 0, 0).ToString(), form.ViewBag.DataFi);

            var reserva = new Reserva { ID_Ordre = 3, ID_Quirofan = 1, ID_EstatReserva = 1, ID_Usuari = 1,
                DataHoraInici = new DateTime(2026, 1, 5, 9, 0, 0), DataHoraFi = new DateTime(2026, 1, 5, 12, 0, 0) };
            var result = (RedirectToRouteResult)controller.Create(reserva);
            Assert.AreEqual("Index", result.RouteValues["action"]);
            Assert.IsTrue(Existeix("Select * from Reserva where ID_Ordre=3"));
            controller.DeleteConfirmed(reserva.ID_Reserva);
        }

        [TestMethod]
        public void Habitacio_Index_SearchesAndPages()
        {
            var controller = Controller(new HabitacioController(new EntityGestioHospitalariaManagerRepository()), 1);

            // Sorted by Descripcio as text, "Habitació 1-10" and "1-11" come before "1-2". That is
            // how a page of 10 is full and "Habitació 1-9" falls on page 2.
            var primera = (IPagedList<Habitacio>)((ViewResult)controller.Index("Descripcio", null, null, null)).Model;
            var segona = (IPagedList<Habitacio>)((ViewResult)controller.Index("Descripcio", null, null, 2)).Model;
            // The search matches substrings, so "1-1" also finds 1-10 and 1-11.
            var cercades = (IPagedList<Habitacio>)((ViewResult)controller.Index(null, null, "1-1", null)).Model;

            Assert.AreEqual(10, primera.Count());
            Assert.IsTrue(primera.HasNextPage);
            Assert.AreEqual("Habitació 1-9", segona.Last().Descripcio);
            CollectionAssert.AreEquivalent(new[] { "Habitació 1-1", "Habitació 1-10", "Habitació 1-11" }, cercades.Select(h => h.Descripcio).ToArray());
        }

        [TestMethod]
        public void AccountModel_IsValidEntity_ChecksTheStoredHashOfThePassword()
        {
            Assert.AreEqual(1, new AccountModel().IsValidEntity("Administrador", "Administrador").ID_TipusEmpleat);
            // Only the case differs, but the MD5 hash differs too, so no user matches.
            Assert.IsNull(new AccountModel().IsValidEntity("Administrador", "administrador"));
        }

        [TestMethod]
        public void ModificarContrasenya_Index_ChangesThePassword()
        {
            var controller = Controller(new ModificarContrasenyaController(), 2);
            var canvi = new ModificarContrasenyaModel { UserName = "Metge", AntigaContraseny = "Metge", NovaContraseny = "Metge2", ConfNovaContraseny = "Metge2" };

            var result = (RedirectToRouteResult)controller.Index(canvi, false);

            Assert.AreEqual("ContrasenyaCanviada", result.RouteValues["controller"]);
            Assert.IsNull(new AccountModel().IsValidEntity("Metge", "Metge"));
            Assert.IsNotNull(new AccountModel().IsValidEntity("Metge", "Metge2"));
            // Sets the password back to Metge so other tests that sign in as Metge still work.
            controller.Index(new ModificarContrasenyaModel { UserName = "Metge", AntigaContraseny = "Metge2", NovaContraseny = "Metge", ConfNovaContraseny = "Metge" }, false);
        }

        [TestMethod]
        public void Usuari_Edit_KeepsTheFirstAdministrator()
        {
            var repository = new EntityGestioHospitalariaManagerRepository();
            var controller = Controller(new UsuariController(repository), 1);
            Usuari administrador = repository.getDB().Usuari.AsNoTracking().First(u => u.ID_Usuari == 1);
            administrador.ID_TipusEmpleat = 4;
            administrador.NomUsuari = "Altre";
            administrador.Nom = "Editat";

            controller.Edit(administrador);

            // After Edit, Nom holds the new value while ID_TipusEmpleat and NomUsuari keep their
            // stored ones, so user 1 stays an administrator under its name.
            Assert.IsTrue(Existeix("Select * from Usuari where ID_Usuari=1 and ID_TipusEmpleat=1 and NomUsuari='Administrador' and Nom='Editat'"));
        }
    }
}

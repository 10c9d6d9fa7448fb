/*
 * Serves the list, detail, create, edit and delete pages for TipusOrdre records. Each routed
 * action first runs Auxiliar.is_Authorized on the session with "1" and redirects to Account/Logout
 * when it fails. Any exception inside an action also ends in that redirect, with its message
 * stored in Session["ErrorMes"]. The CRUD actions reach the Entity Framework context by casting
 * the injected repository to EntityGestioHospitalariaManagerRepository and calling getDB(),
 * keeping it in the db field that Dispose later disposes. The Test methods use the repository
 * interface instead and are marked NonAction, so routing does not reach them. Records with
 * ID_TipusOrdre of 2 or less are refused on edit and delete.
 */
using GestioHospitalaria.Auxiliar;
using GestioHospitalaria.Models;
using PagedList;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace GestioHospitalaria.Controllers
{
    public class TipusOrdreController : Controller
    {
        /// <summary>
        /// Reassigned from getDB() at the start of every CRUD action; Dispose fetches it again the
        /// same way before disposing it.
        /// </summary>
        private BD_GestioHospitalariaEntities db;
        /// <summary>
        /// Injected through the constructor. The CRUD actions cast it to
        /// EntityGestioHospitalariaManagerRepository, so with another implementation the cast
        /// throws and the request ends in the logout redirect.
        /// </summary>
        private IGestioHospitalariaRepository _repository;


        // Constructor Delegació d'Entity Manager per IOC (Inversió de control)
        public TipusOrdreController(IGestioHospitalariaRepository repository)
        {

            _repository = repository;

        }

        //Test

        [NonAction]
        public ViewResult IndexListTest()
        {
            ViewBag.Message = "Index List Test";

            // Renders the IndexListTest view with every record GetAllTipusOrdre returns, with no
            // paging or filtering.
            return View("IndexListTest", _repository.GetAllTipusOrdre());
        }

        // GET CreateTest

        [NonAction]
        public ActionResult CreateTest()
        {

            ViewBag.Message = "Entrada Creació";


            return View("CreateTest");
        }

        // POST: /TipusOrdre/CreateTest

        [HttpPost]
        [ValidateAntiForgeryToken]
        [NonAction]
        public ActionResult CreateTest(GestioHospitalaria.Models.TipusOrdre TipusOrdre)
        {
            try
            {
                // A valid model is added through the repository and saved, then the browser goes
                // to IndexListTest. An invalid model skips straight to redisplaying the form.
                if (ModelState.IsValid)
                {
                    _repository.CreateNewTipusOrdre(TipusOrdre);
                    _repository.SaveChanges();

                    return RedirectToAction("IndexListTest");
                }
            }
            catch (Exception ex)
            {
                // The exception is attached as a model-level error (empty key). Execution then
                // falls through to the same redisplay used for an invalid model.
                ModelState.AddModelError("", ex);
                ViewBag.Message = "Error en la creació";
            }

            ViewBag.Message = "Error en la creació";
            return View(TipusOrdre);

        }

        // GET: /TipusOrdre/EditTest/5

        [NonAction]
        public ActionResult EditTest(int id)
        {

            // The record comes from the repository by id and goes to the view as returned.
            GestioHospitalaria.Models.TipusOrdre Escola = _repository.GetTipusOrdreByID(id);

            ViewBag.Message = "Entrada Edició";


            return View(Escola);
        }

        // POST: /TipusOrdre/EditTest

        [HttpPost]
        [ValidateAntiForgeryToken]
        [NonAction]
        public ActionResult EditTest(GestioHospitalaria.Models.TipusOrdre TipusOrdre)
        {
            try
            {
                // Updates by deleting the record with the posted ID_TipusOrdre and adding the
                // posted object. A single SaveChanges call follows both steps.
                if (ModelState.IsValid)
                {
                    _repository.DeleteTipusOrdre(TipusOrdre.ID_TipusOrdre);
                    _repository.CreateNewTipusOrdre(TipusOrdre);
                    _repository.SaveChanges();

                    return RedirectToAction("IndexListTest");
                }
            }
            catch (Exception ex)
            {
                ModelState.AddModelError("", ex);
                ViewBag.Message = "Error en la Edició";
            }

            ViewBag.Message = "Error en la Edició";
            return View(TipusOrdre);

        }

        // GET: /TipusOrdre/DeleteTest/5

        [NonAction]
        public ActionResult DeleteTest(int id)
        {
            GestioHospitalaria.Models.TipusOrdre Escola = _repository.GetTipusOrdreByID(id);

            ViewBag.Message = "Eliminació";

            return View(Escola);
        }

        // POST: /TipusOrdre/DeleteTest/5
        [HttpPost]
        [NonAction]
        public ActionResult DeleteTest(GestioHospitalaria.Models.TipusOrdre TipusOrdre)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    // Removes the record whose ID_TipusOrdre came back in the posted form, then
                    // saves and returns to the test list.
                    _repository.DeleteTipusOrdre(TipusOrdre.ID_TipusOrdre);
                    _repository.SaveChanges();

                    return RedirectToAction("IndexListTest");
                }
            }
            catch (Exception ex)
            {
                ModelState.AddModelError("", ex);
                ViewBag.Message = "Error en l'eliminació";
            }

            ViewBag.Message = "Error en l'eliminació";
            return View(TipusOrdre);

        }

        /////////////////////////////////////////////////////////////////////////////
        ///Crud

        // GET: /TipusOrdre/

        public ActionResult Index(string sortOrder = null, string currentFilter = null, string searchString = null, int? page = null)
        {
            // Builds a filtered, sorted, paged list. The query stays unexecuted until ToPagedList
            // reads it, so filter, order and page are applied together.
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "1"))
                {

                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();

                    ViewBag.CurrentSort = sortOrder;
                    // NameSortParm echoes the current sortOrder, or an empty string when none is
                    // given.
                    ViewBag.NameSortParm = string.IsNullOrEmpty(sortOrder) ? "" : sortOrder;


                    var tipusordre = from s in db.TipusOrdre select s;

                    // A new search (searchString not null, even empty) restarts at page 1.
                    // Otherwise currentFilter from the previous request is reused, so paging keeps
                    // the same results. Example: page=3, searchString=null, currentFilter="rx"
                    // gives page 3 of the descriptions containing "RX".
                    if (searchString != null)
                    {
                        page = 1;
                    }
                    else
                    {
                        searchString = currentFilter;
                    }
                    if (!String.IsNullOrEmpty(searchString))
                    {
                        // Matching ignores case because both sides are uppercased; "ab" matches
                        // "Lab" and "ABC".
                        tipusordre = tipusordre.Where(s => s.Descripcio.ToUpper().Contains(searchString.ToUpper()));
                    }

                    // Only "Descripcio" orders by description. "ID_TipusOrdre", null or any other
                    // value order by ID ascending.
                    switch (sortOrder)
                    {
                        case "ID_TipusOrdre":
                            tipusordre = tipusordre.OrderBy(s => s.ID_TipusOrdre);
                            break;
                        case "Descripcio":
                            tipusordre = tipusordre.OrderBy(s => s.Descripcio);
                            break;
                       
                        default:
                            tipusordre = tipusordre.OrderBy(s => s.ID_TipusOrdre);
                            break;


                    }

                        // PagedList pages start at 1. With 25 matches, page 1 holds items 1–10 and
                        // page 3 holds items 21–25; a missing page means page 1.
                        int pageSize = 10;


                    int pageNumber = (page ?? 1);
                    return View(tipusordre.ToPagedList(pageNumber, pageSize));
                }
                else
                {
                    return RedirectToAction("Logout", "Account");
                }

            }
            catch (Exception ex)
            {
                // ViewBag does not survive a redirect, so Session["ErrorMes"] is what carries the
                // message onward. The same handling is repeated in every action below.
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = ex.Message;
                return RedirectToAction("Logout", "Account");
            }
        }

        // GET: /TipusOrdre/Details/5

        public ActionResult Details(int id = 0)
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "1"))
                {

                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                    // Find looks the record up by primary key. The id defaults to 0 when the route
                    // has none, and a missing record gives a 404.
                    GestioHospitalaria.Models.TipusOrdre tipusordre = db.TipusOrdre.Find(id);
                    if (tipusordre == null)
                    {
                        return HttpNotFound();
                    }
                    return View(tipusordre);
                }
                else { return RedirectToAction("Logout", "Account"); }

            }
            catch (Exception ex)
            {
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = ex.Message;
                return RedirectToAction("Logout", "Account");
            }
        }


        // GET: /TipusOrdre/Create

        public ActionResult Create()
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "1"))
                {

                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                    return View();
                }
                else { return RedirectToAction("Logout", "Account"); }

            }
            catch (Exception ex)
            {
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = ex.Message;
                return RedirectToAction("Logout", "Account");
            }
        }

        // POST: /TipusOrdre/Create

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create(GestioHospitalaria.Models.TipusOrdre tipusordre)
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "1"))
                {

                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                    // An invalid model redisplays the form with the posted values and its
                    // validation errors. A valid one is inserted, saved, and the browser returns
                    // to Index.
                    if (ModelState.IsValid)
                    {
                        db.TipusOrdre.Add(tipusordre);
                        db.SaveChanges();
                        return RedirectToAction("Index");
                    }

                    return View(tipusordre);
                }
                else { return RedirectToAction("Logout", "Account"); }

            }
            catch (Exception ex)
            {
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = ex.Message;
                return RedirectToAction("Logout", "Account");
            }
        }

        // GET: /TipusOrdre/Edit/5

        public ActionResult Edit(int id = 0)
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "1"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                    // Same lookup as Details: a missing id returns 404 before any form is shown.
                    GestioHospitalaria.Models.TipusOrdre tipusordre = db.TipusOrdre.Find(id);
                    if (tipusordre == null)
                    {
                        return HttpNotFound();
                    }

                    return View(tipusordre);
                }
                else { return RedirectToAction("Logout", "Account"); }
            }
            catch (Exception ex)
            {
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = ex.Message;
                return RedirectToAction("Logout", "Account");
            }
        }

        // POST: /TipusOrdre/Edit/5

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit(GestioHospitalaria.Models.TipusOrdre tipusordre)
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "1"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                    // IDs 1 and 2 are reserved. For ID 2 the update is skipped and an error is
                    // added. ID 3 with a valid model is attached as Modified and saved, which
                    // writes all of its mapped columns.
                    if (ModelState.IsValid && tipusordre.ID_TipusOrdre > 2)
                    {
                        db.Entry(tipusordre).State = System.Data.Entity.EntityState.Modified;
                        db.SaveChanges();
                        return RedirectToAction("Index");
                    }

                    // Reached for an invalid model or a reserved ID. The message is added only in
                    // the reserved case, so an invalid model with an ID above 2 shows just its own
                    // validation errors.
                    if (tipusordre.ID_TipusOrdre <= 2)
                        ModelState.AddModelError("", "No es pot modificar una dada reservada del sistema");
                    return View(tipusordre);
                }
                else { return RedirectToAction("Logout", "Account"); }
            }
            catch (Exception ex)
            {
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = ex.Message;
                return RedirectToAction("Logout", "Account");
            }
        }

        // GET: /TipusOrdre/Delete/5

        public ActionResult Delete(int id = 0)
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "1"))
                {

                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                    // Loads the record for the confirmation view. Reserved IDs are still shown
                    // here and are refused only on POST.
                    GestioHospitalaria.Models.TipusOrdre tipusordre = db.TipusOrdre.Find(id);
                    if (tipusordre == null)
                    {
                        return HttpNotFound();
                    }
                    return View(tipusordre);
                }
                else { return RedirectToAction("Logout", "Account"); }
            }
            catch (Exception ex)
            {
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = ex.Message;
                return RedirectToAction("Logout", "Account");
            }
        }

        // POST: /TipusOrdre/Delete/5

        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(int id)
        {
            // ActionName("Delete") lets this POST answer at the Delete URL under a different C#
            // name, since a second Delete(int) would clash with the GET method's signature.
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "1"))
                {

                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                    GestioHospitalaria.Models.TipusOrdre tipusordre = db.TipusOrdre.Find(id);
                    if (tipusordre == null)
                    {
                        return HttpNotFound();
                    }
                    // Removal happens only for IDs above 2. ID 1 or 2 redisplays the Delete view
                    // with the error message instead.
                    if (tipusordre.ID_TipusOrdre > 2)
                    {
                        db.TipusOrdre.Remove(tipusordre);
                        db.SaveChanges();
                        return RedirectToAction("Index");
                    }

                    ModelState.AddModelError("", "No es pot esborrar una dada reservada del sistema");
                    return View(tipusordre);
                }
                else { return RedirectToAction("Logout", "Account"); }
            }
            catch (Exception ex)
            {
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = ex.Message;
                return RedirectToAction("Logout", "Account");
            }
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                // Fetches the context again through the same cast and disposes it. Any exception
                // here, including one from the cast, is swallowed so base.Dispose still runs.
                db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                db.Dispose();
            }
            catch { }
            base.Dispose(disposing);
        }
    }
}

/*
 * Handles list, details, create, edit and delete pages for EstatReserva rows. The public actions
 * each check the session with Auxiliar.is_Authorized, fetch the context from the injected
 * repository into the shared db field, and send the user to Account/Logout on refusal or on any
 * exception. Edit and delete refuse rows whose ID_EstatReserva is 3 or less. The [NonAction] *Test
 * methods work only through the repository interface, and MVC never routes to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Data;
using GestioHospitalaria.Models;

using PagedList;

namespace GestioHospitalaria.Controllers
{
    public class EstatReservaController : Controller
    {
        /// <summary>
        /// Set again at the start of each guarded action and in Dispose by casting _repository, so
        /// it always points at the repository's own context and is never created here.
        /// </summary>
        private BD_GestioHospitalariaEntities db;
        private IGestioHospitalariaRepository _repository;

        /// <summary>
        /// The repository comes from outside. The guarded actions cast it to
        /// EntityGestioHospitalariaManagerRepository, so any other implementation throws
        /// InvalidCastException, which ends in the Logout redirect.
        /// </summary>
        public EstatReservaController(IGestioHospitalariaRepository repository)
        {
            _repository = repository;
        }

        /// <summary>
        /// [NonAction] keeps MVC routing away from this and the other *Test methods. They run only
        /// when called directly on a controller instance, and they use the repository interface
        /// rather than the db field.
        /// </summary>
        [NonAction]
        public ViewResult IndexListTest() { ViewBag.Message = "Index List Test"; return View("IndexListTest", _repository.GetAllEstatReserva()); }
        [NonAction]
        public ActionResult CreateTest() { ViewBag.Message = "Entrada Creació"; return View("CreateTest"); }

        [ValidateAntiForgeryToken]
        [HttpPost]
        [NonAction]
        public ActionResult CreateTest(EstatReserva EstatReserva)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    // The create is only staged until SaveChanges on the next line commits it; the
                    // redirect happens only after both succeed.
                    _repository.CreateNewEstatReserva(EstatReserva);
                    _repository.SaveChanges();

                    return RedirectToAction("IndexListTest");
                }
            }
            catch (Exception e) { ModelState.AddModelError("", e); ViewBag.Message = "Error en la creació"; }

            ViewBag.Message = "Error en la creació";
            return View(EstatReserva);
        }

        [NonAction]
        public ActionResult EditTest(int id)
        {
            EstatReserva EstatReserva = _repository.GetEstatReservaByID(id);
            ViewBag.Message = "Entrada Edició";
            return View(EstatReserva);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [NonAction]
        public ActionResult EditTest(EstatReserva EstatReserva)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    // The old row is deleted by ID and the posted entity is added again. Both
                    // changes go to the database in the single SaveChanges below.
                    _repository.DeleteEstatReserva(EstatReserva.ID_EstatReserva);

                    _repository.CreateNewEstatReserva(EstatReserva);
                    _repository.SaveChanges();

                    return RedirectToAction("IndexListTest");
                }
            }
            catch (Exception e) { ModelState.AddModelError("", e); ViewBag.Message = "Error en la Edició"; }

            ViewBag.Message = "Error en la Edició";
            return View(EstatReserva);
        }

        [NonAction]
        public ActionResult DeleteTest(int id)
        {
            EstatReserva EstatReserva = _repository.GetEstatReservaByID(id);
            ViewBag.Message = "Eliminació";
            return View(EstatReserva);
        }

        [HttpPost]
        [NonAction]
        public ActionResult DeleteTest(EstatReserva EstatReserva)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    // Only the posted ID is used. The other posted fields matter only insofar as
                    // they make ModelState valid.
                    _repository.DeleteEstatReserva(EstatReserva.ID_EstatReserva);
                    _repository.SaveChanges();

                    return RedirectToAction("IndexListTest");
                }
            }
            catch (Exception e) { ModelState.AddModelError("", e); ViewBag.Message = "Error en l'eliminació"; }

            ViewBag.Message = "Error en l'eliminació";
            return View(EstatReserva);
        }

        //
        // GET: /EstatReserva/
        public ActionResult Index(string sortOrder, string currentFilter, string searchString, int? page)
        {
            try
            {
                // Every public action repeats this gate with the same argument; a false result
                // goes straight to the Logout redirect.
                if (Auxiliar.Auxiliar.is_Authorized(Session, "1"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();

                    ViewBag.CurrentSort = sortOrder;
                    // The sort key is kept as it is for the view, with null turned into "". The
                    // switch below reads sortOrder directly.
                    ViewBag.NameSortParm = String.IsNullOrEmpty(sortOrder) ? "" : sortOrder;

                    var query = from s in db.EstatReserva
                                select s;

                    // A non-null searchString means a new search was submitted, so paging restarts
                    // at page 1. Otherwise the filter carried in currentFilter from the paging
                    // links is reused. For example, a search for "ana" from page 4 shows page 1 of
                    // the matches.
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
                        // Both sides are upper-cased, so the match ignores case. "ana" matches a
                        // Descripcio of "Cancel·lada Anàlisi" through "ANA".
                        query = query.Where(s => s.Descripcio.ToUpper().Contains(searchString.ToUpper()));
                    }

                    // Any key other than the two column names, including null, falls to ordering
                    // by ID. That gives a stable order, so pages do not shift between requests.
                    switch (sortOrder)
                    {
                        case "ID_EstatReserva":
                            query = query.OrderBy(s => s.ID_EstatReserva);
                            break;
                        case "Descripcio":
                            query = query.OrderBy(s => s.Descripcio);
                            break;
                        default:
                            query = query.OrderBy(s => s.ID_EstatReserva);
                            break;
                    }

                    // With 10 rows per page, page 3 shows rows 21–30. A missing page means page 1.
                    int pageSize = 10;
                    int pageNumber = (page ?? 1);
                    // The query goes through ListCTRLS.EstatReservaList before paging. PagedList
                    // then takes only the requested page and records the total count for the
                    // pager.
                    return View(view_controls.ListCTRLS.EstatReservaList(query, null).ToPagedList(pageNumber, pageSize));
                }
                else
                {
                    return RedirectToAction("Logout", "Account");
                }
            }
            catch (Exception ex)
            {
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = ex.Message;
                return RedirectToAction("Logout", "Account");
            }
        }

        //
        // GET: /EstatReserva/Details/5
        public ActionResult Details(int id = 0)
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "1"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();

                    // Find looks the row up by primary key and returns null when none exists,
                    // which leads to the HttpNotFound below.
                    EstatReserva estatreserva = db.EstatReserva.Find(id);
                    if (estatreserva == null)
                    {
                        return HttpNotFound();
                    }

                    return View(estatreserva);
                }
                else
                {
                    return RedirectToAction("Logout", "Account");
                }
            }
            catch (Exception ex)
            {
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = ex.Message;
                return RedirectToAction("Logout", "Account");
            }
        }

        //
        // GET: /EstatReserva/Create
        public ActionResult Create()
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "1"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                    return View();
                }
                else
                {
                    return RedirectToAction("Logout", "Account");
                }
            }
            catch (Exception ex)
            {
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = ex.Message;
                return RedirectToAction("Logout", "Account");
            }
        }

        //
        // POST: /EstatReserva/Create
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create(EstatReserva estatReserva)
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "1"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();

                    if (ModelState.IsValid)
                    {
                        // Add and SaveChanges run only for a valid model. An invalid model
                        // re-renders the form with its validation messages.
                        db.EstatReserva.Add(estatReserva);
                        db.SaveChanges();

                        return RedirectToAction("Index");
                    }
                    else
                    {
                        return View(estatReserva);
                    }
                }
                else
                {
                    return RedirectToAction("Logout", "Account");
                }
            }
            catch (Exception ex)
            {
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = ex.Message;
                return RedirectToAction("Logout", "Account");
            }
        }

        //
        // GET: /EstatReserva/Edit/5
        public ActionResult Edit(int id = 0)
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "1"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();

                    EstatReserva estatreserva = db.EstatReserva.Find(id);
                    if (estatreserva == null)
                    {
                        return HttpNotFound();
                    }

                    return View(estatreserva);
                }
                else
                {
                    return RedirectToAction("Logout", "Account");
                }
            }
            catch (Exception ex)
            {
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = ex.Message;
                return RedirectToAction("Logout", "Account");
            }
        }

        //
        // POST: /EstatReserva/Edit/5
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit(EstatReserva estatReserva)
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "1"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();

                    // Both conditions must hold. For example, ID 4 with valid fields is saved,
                    // while ID 2 is refused even if valid.
                    if (ModelState.IsValid && estatReserva.ID_EstatReserva > 3)
                    {
                        // Attaching the posted entity as Modified makes SaveChanges write every
                        // mapped column from the form. Fields missing from the post are written as
                        // their default values.
                        db.Entry(estatReserva).State = System.Data.Entity.EntityState.Modified;
                        db.SaveChanges();
                        return RedirectToAction("Index");
                    }
                    else
                    {
                        // The reserved-row message is added only for IDs of 3 or less. A plain
                        // validation failure on a higher ID re-renders the form with its own
                        // messages.
                        if (estatReserva.ID_EstatReserva <= 3)
                            ModelState.AddModelError("", "No es pot modificar una dada reservada del sistema");
                        return View(estatReserva);
                    }
                }
                else
                {
                    return RedirectToAction("Logout", "Account");
                }
            }
            catch (Exception ex)
            {
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = ex.Message;
                return RedirectToAction("Logout", "Account");
            }
        }

        //
        // GET: /EstatReserva/Delete/5
        public ActionResult Delete(int id = 0)
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "1"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();

                    // This GET only shows the confirmation page. Nothing is removed until the POST
                    // below.
                    EstatReserva estatreserva = db.EstatReserva.Find(id);
                    if (estatreserva == null)
                    {
                        return HttpNotFound();
                    }

                    return View(estatreserva);
                }
                else
                {
                    return RedirectToAction("Logout", "Account");
                }
            }
            catch (Exception ex)
            {
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = ex.Message;
                return RedirectToAction("Logout", "Account");
            }
        }

        //
        // POST: /EstatReserva/Delete/5
        [ActionName("Delete")]
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(int id)
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "1"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();

                    EstatReserva estatreserva = db.EstatReserva.Find(id);
                    if (estatreserva == null)
                    {
                        return HttpNotFound();
                    }

                    // The same bound as in Edit applies here. IDs 1–3 return the confirmation view
                    // with an error, and nothing is removed.
                    if (estatreserva.ID_EstatReserva > 3)
                    {
                        db.EstatReserva.Remove(estatreserva);
                        db.SaveChanges();
                        return RedirectToAction("Index");
                    }
                    else
                    {
                        ModelState.AddModelError("", "No es pot esborrar una dada reservada del sistema");
                        return View(estatreserva);
                    }
                }
                else
                {
                    return RedirectToAction("Logout", "Account");
                }
            }
            catch (Exception ex)
            {
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = ex.Message;
                return RedirectToAction("Logout", "Account");
            }
        }

        /// <summary>
        /// The context is fetched from the repository again, not from the field, so it is disposed
        /// even when no action ran. Any exception during that lookup or disposal is swallowed, so
        /// base.Dispose always runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                db.Dispose();
            }
            catch (Exception) { }
            base.Dispose(disposing);
        }
    }
}

/*
 * Serves list, detail, create, edit and delete pages for Habitacio records in ASP.NET MVC, plus a
 * second set of Test methods that work only through the injected repository. Every routable action
 * first checks the session with Auxiliar.is_Authorized and otherwise redirects to Account/Logout.
 * It then gets the Entity Framework context by casting the repository to
 * EntityGestioHospitalariaManagerRepository and calling getDB. That context is kept in the db
 * field, which each action overwrites before use and Dispose releases. Any exception in a routable
 * action stores its message in Session["ErrorMes"] and redirects to Logout.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using GestioHospitalaria.Models;
using PagedList;

namespace GestioHospitalaria.Controllers
{
    public class HabitacioController : Controller
    {
        /// <summary>
        /// Context shared by the routable actions. Each action reassigns it from the repository
        /// before reading it, and Dispose fetches it again for itself.
        /// </summary>
        private BD_GestioHospitalariaEntities db;

        /// <summary>
        /// The controller's only dependency, set once by the constructor. The Test methods use it
        /// directly, and the routable actions reach the context through it with getDB.
        /// </summary>
        private IGestioHospitalariaRepository _repository;

        //
        // Dependency Injection enabled constructors
        public HabitacioController(IGestioHospitalariaRepository repository)
        {
            _repository = repository;
        }

        /// <summary>
        /// NonAction keeps this and the other Test methods out of routing, so they run only when
        /// code calls them on a controller built with its own repository. This one shows everything
        /// GetAllHabitacio returns in the IndexListTest view.
        /// </summary>
        [NonAction]
        public ViewResult IndexListTest()
        {
          ViewBag.Message = "Index List Test";

          return View("IndexListTest", _repository.GetAllHabitacio());
        }

        [NonAction]
        public ActionResult CreateTest()
        {
            ViewBag.Message = "Entrada Creació";
            return View("CreateTest");
        }

        /// <summary>
        /// Saves through the repository only when model binding validated the posted object. On
        /// invalid input or a thrown exception it shows the same object again with an error
        /// message. The exception is added to ModelState under the empty key, so it appears as a
        /// model-level error.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [NonAction]
        public ActionResult CreateTest(Habitacio Habitacio)
        {
            try
            {
                if (ModelState.IsValid)
                {
                  _repository.CreateNewHabitacio(Habitacio);
                  _repository.SaveChanges();
                  return RedirectToAction("IndexListTest");
                }
            }
            catch (Exception eError)
            {
                ModelState.AddModelError("", eError);
                ViewBag.Message = "Error en la creació";
            }
            ViewBag.Message = "Error en la creació";
            return View(Habitacio);
        }
        //
        // GET: /Habitacio/EditTest/5

        [NonAction]
        public ActionResult EditTest(int id)
        {
            // Loads the record through GetHabitacioByID and passes it to the edit view as it is.
            Habitacio Habitacio = _repository.GetHabitacioByID(id);
            ViewBag.Message = "Entrada Edició";
            return View(Habitacio);
        }
        //
        // POST: /Habitacio/EditTest/5

        [ValidateAntiForgeryToken]
        [HttpPost]
        [NonAction]
        public ActionResult EditTest(Habitacio Habitacio)
        {
            try {
                if (ModelState.IsValid)
                {
                    // The record is replaced rather than updated: the row with this ID is deleted
                    // and the posted object is created, followed by one SaveChanges call.
                    _repository.DeleteHabitacio(Habitacio.ID_Habitacio);
                    _repository.CreateNewHabitacio(Habitacio);
                    _repository.SaveChanges();
                    return RedirectToAction("IndexListTest");
                }
            }
            catch (Exception eError)
            {
                ModelState.AddModelError("", eError);
                ViewBag.Message = "Error en la Edició";
            }
            ViewBag.Message = "Error en la Edició";
            return View(Habitacio);
        }

        //
        // GET: /Habitacio/DeleteTest/5

        [NonAction]
        public ActionResult DeleteTest(int id)
        {
            Habitacio Habitacio = _repository.GetHabitacioByID(id);
            ViewBag.Message = "Eliminació";

            return View(Habitacio);
        }

        //
        // POST: /Habitacio/DeleteTest/5

        [HttpPost]
        [ValidateAntiForgeryToken]
        [NonAction]
        public ActionResult DeleteTest(Habitacio Habitacio)
        {
            try {
                if (ModelState.IsValid)
                {
                    // The row removed is chosen by ID_Habitacio alone, although the whole posted
                    // object must still pass validation first.
                    _repository.DeleteHabitacio(Habitacio.ID_Habitacio);
                    _repository.SaveChanges();
                    return RedirectToAction("IndexListTest");
                }
            }
            catch (Exception eError) {
                ModelState.AddModelError("", eError);
                ViewBag.Message = "Error en l'eliminació";
            }
            ViewBag.Message = "Error en l'eliminació";
            return View(Habitacio);
        }


        //
        // GET: /Habitacio/

        public ActionResult Index(string sortOrder, string currentFilter, string searchString, int? page)
        {
            try
            {
                // When is_Authorized returns false the user is sent to Account/Logout; every
                // routable action below uses the same gate.
                if (GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "1"))
                {
                    // The cast throws InvalidCastException if the injected repository is of
                    // another type, and the catch below turns that into a Logout redirect.
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                    ViewBag.CurrentSort = sortOrder;
                    // Echoes the current sort key, or the empty string when sortOrder is null or
                    // empty.
                    ViewBag.NameSortParm = string.IsNullOrEmpty(sortOrder) ? "" : sortOrder;

                    var Habitacio = from s1 in db.Habitacio
                                    select s1;
                    // A non-null searchString starts a new filter, so paging restarts at page 1.
                    // Otherwise the previous filter in currentFilter is reused, so moving between
                    // pages keeps the same results.
                    if (searchString != null)
                    {
                        page = 1;
                    }
                    else {
                        searchString = currentFilter;
                    }
                    if (!String.IsNullOrEmpty(searchString))
                    {
                        // The match ignores case because both Descripcio and the search text are
                        // upper-cased before Contains; "suite" matches "Suite 2".
                        Habitacio = Habitacio.Where(s1 => s1.Descripcio.ToUpper().Contains(searchString.ToUpper()));
                    }
                    // Only "ID_Habitacio" and "Descripcio" are recognised, and any other value,
                    // null included, orders by ID. An ordering is always applied because
                    // ToPagedList pages with Skip, which Entity Framework rejects on an unordered
                    // query.
                    switch (sortOrder)
                    {
                        case "ID_Habitacio":
                            Habitacio = Habitacio.OrderBy(s1 => s1.ID_Habitacio);
                            break;
                        case "Descripcio":
                            Habitacio = Habitacio.OrderBy(s1 => s1.Descripcio);
                            break;
                        default:
                            Habitacio = Habitacio.OrderBy(s1 => s1.ID_Habitacio);
                            break;
                    }


           



                    // Ten rows per page, and a null page becomes 1. For example, page 3 shows rows
                    // 21 to 30 of the filtered, sorted result.
                    int pageSize = 10;
                    int pageNumber = (page ?? 1);
                    return View(Habitacio.ToPagedList(pageNumber, pageSize));
                }
                else return RedirectToAction("Logout", "Account");
            }
            catch (Exception e)
            {
                // The exception message goes into the session under ErrorMes before the redirect
                // to Logout.
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = e.Message;
                return RedirectToAction("Logout", "Account");
            }
        }

        //
        // GET: /Habitacio/Details/5

        public ActionResult Details(int id = 0)
        {
            try
            {
                if (GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "1"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                    // id defaults to 0 when the URL gives none. Find returns null when no row has
                    // that key, and that becomes a 404.
                    Habitacio habitacio = db.Habitacio.Find(id);
                    if (habitacio == null)
                    {
                        return HttpNotFound();
                    }
                    return View(habitacio);
                }
                else return RedirectToAction("Logout", "Account");
            }
            catch (Exception e)
            {
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = e.Message;
                return RedirectToAction("Logout", "Account");
            }
        }

        //
        // GET: /Habitacio/Create
        public ActionResult Create()
        {
            try
            {
                if (GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "1"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                    // Shows the empty creation form; the context fetched above is not used on this
                    // path.
                    return View();
                }
                else return RedirectToAction("Logout", "Account");
            }
            catch (Exception e)
            {
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = e.Message;
                return RedirectToAction("Logout", "Account");
            }
        }

        //
        // POST: /Habitacio/Create

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create(Habitacio habitacio)
        {
            try
            {
                if (GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "1"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                    // Adds and saves only a model that passed validation. Otherwise the form is
                    // shown again with the posted values.
                    if (ModelState.IsValid)
                    {
                        db.Habitacio.Add(habitacio);
                        db.SaveChanges();
                        return RedirectToAction("Index");
                    }

                    return View(habitacio);
                }
                else return RedirectToAction("Logout", "Account");

            }
            catch (Exception e)
            {
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = e.Message;
                return RedirectToAction("Logout", "Account");
            }
        }

        //
        // GET: /Habitacio/Edit/5

        public ActionResult Edit(int id = 0)
        {
            try
            {
                if (GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "1"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                    Habitacio habitacio = db.Habitacio.Find(id);
                    if (habitacio == null)
                    {
                        return HttpNotFound();
                    }
                    return View(habitacio);
                }
                else return RedirectToAction("Logout", "Account");
            }
            catch (Exception e)
            {
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = e.Message;
                return RedirectToAction("Logout", "Account");
            }
        }

        //
        // POST: /Habitacio/Edit/5

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit(Habitacio habitacio)
        {
            try
            {
                if (GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "1"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                    if (ModelState.IsValid)
                    {
                        // Attaches the posted object and marks it Modified. SaveChanges then
                        // updates every column of the row with its key, without loading that row
                        // first.
                        db.Entry(habitacio).State = System.Data.Entity.EntityState.Modified;
                        db.SaveChanges();
                        return RedirectToAction("Index");
                    }
                    return View(habitacio);
                }
                else return RedirectToAction("Logout", "Account");
            }
            catch (Exception e)
            {
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = e.Message;
                return RedirectToAction("Logout", "Account");
            }
        }

        //
        // GET: /Habitacio/Delete/5

        public ActionResult Delete(int id = 0)
        {
            try
            {
                if (GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "1"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                    Habitacio habitacio = db.Habitacio.Find(id);
                    if (habitacio == null)
                    {
                        return HttpNotFound();
                    }
                    return View(habitacio);
                }
                else return RedirectToAction("Logout", "Account");
            }
            catch (Exception e)
            {
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = e.Message;
                return RedirectToAction("Logout", "Account");
            }
        }

        //
        // POST: /Habitacio/Delete/5

        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(int id)
        {
            // ActionName("Delete") maps POST /Habitacio/Delete/5 to this method. It needs its own
            // C# name because a second Delete(int) would clash with the GET method's signature.
            try
            {
                if (GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "1"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                    Habitacio habitacio = db.Habitacio.Find(id);
                    if (habitacio == null)
                    {
                        return HttpNotFound();
                    }
                    // If the row disappeared between the GET and this POST, Find returned null
                    // above and a 404 was sent before reaching this removal.
                    db.Habitacio.Remove(habitacio);
                    db.SaveChanges();
                    return RedirectToAction("Index");
                }
                else return RedirectToAction("Logout", "Account");
            }
            catch (Exception e)
            {
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = e.Message;
                return RedirectToAction("Logout", "Account");
            }
        }

        /// <summary>
        /// Disposes the context fetched from the repository, then the controller itself. Any
        /// failure in getting or disposing the context, including a failed cast, is ignored so that
        /// base.Dispose still runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                db.Dispose();
            }
            catch {
            }
            base.Dispose(disposing);
        }
    }
}

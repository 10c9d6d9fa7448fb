/*
 * This MVC controller lists, shows, creates, edits and deletes Pacient records in two groups. The
 * methods marked NonAction work only through the injected repository interface. The routable
 * actions first check the session with Auxiliar.is_Authorized. They then cast the repository to
 * EntityGestioHospitalariaManagerRepository to reach its Entity Framework context and work on
 * db.Pacient directly. If access is refused or any exception is thrown inside an action, the user
 * is redirected to Account/Logout, and on an exception its message is kept in Session["ErrorMes"].
 * Dispose fetches the same context from the repository again and disposes it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using GestioHospitalaria.Models;
using PagedList;
using GestioHospitalaria.Controllers;
using GestioHospitalaria.Auxiliar;

namespace GestioHospitalaria.Controllers
{
    public class PacientController : Controller
    {
        /// <summary>
        /// The constructor never sets this field. Each routable action assigns it from the
        /// repository before using it, and Dispose reads the context from the repository again
        /// instead of relying on this field.
        /// </summary>
        BD_GestioHospitalariaEntities db;
        private IGestioHospitalariaRepository _repository;

        /// <summary>
        /// The routable actions need this instance to actually be an
        /// EntityGestioHospitalariaManagerRepository. With any other implementation the cast throws
        /// InvalidCastException, the catch block handles it, and the user is sent to logout.
        /// </summary>
        public PacientController(IGestioHospitalariaRepository repository)
        {
            _repository = repository;
        }

        /// <summary>
        /// NonAction stops MVC from routing requests to this method and to the other Test methods.
        /// They can still be called directly from code, and they use only interface members, so any
        /// IGestioHospitalariaRepository implementation works with them.
        /// </summary>
        [NonAction]
        public ViewResult IndexListTest()
        {
            ViewBag.Message = "Index List Test";
            return View("IndexListTest", _repository.GetAllPacient());
        }

        [NonAction]
        public ActionResult CreateTest()
        {
            ViewBag.Message = "Entrada Creació";
            return View("CreateTest");
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [NonAction]
        public ActionResult CreateTest(Pacient Pacient)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    _repository.CreateNewPacient(Pacient);
                    _repository.SaveChanges();
                    return RedirectToAction("IndexListTest");
                }
            }
            catch (Exception e)
            {
                // The exception object is added under the empty key, so it counts as a model-level
                // error rather than an error on one property.
                ModelState.AddModelError("", e);
                ViewBag.Message = "Error en la creació";
            }
            // The message is set again after the try block, so both the invalid-model path and the
            // exception path show the same text and redisplay the posted Pacient.
            ViewBag.Message = "Error en la creació";
            return View(Pacient);
        }


        [NonAction]
        public ActionResult EditTest(int id)
        {
            Pacient Selected_Pacient = _repository.GetPacientByID(id);

            ViewBag.Message = "Entrada Edició";
            return View(Selected_Pacient);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [NonAction]
        public ActionResult EditTest(Pacient Pacient)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    // An edit is done as a delete by ID followed by an insert of the posted
                    // object. Both are queued before a single SaveChanges, so they are committed
                    // in the same call.
                    _repository.DeletePacient(Pacient.ID_Pacient);
                    _repository.CreateNewPacient(Pacient);
                    _repository.SaveChanges();
                    return RedirectToAction("IndexListTest");
                }
            }
            catch (Exception e)
            {
                ModelState.AddModelError("", e);
                ViewBag.Message = "Error en la Edició";
            }
            ViewBag.Message = "Error en la Edició";
            return View(Pacient);
        }

        [NonAction]
        public ActionResult DeleteTest(int id)
        {
            Pacient Selected_Pacient = _repository.GetPacientByID(id);
            ViewBag.Message = "Eliminació";
            return View(Selected_Pacient);
        }


        [HttpPost]
        [NonAction]
        public ActionResult DeleteTest(Pacient Pacient)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    // Only ID_Pacient from the posted object is used here. The other bound
                    // properties play no part in the delete.
                    _repository.DeletePacient(Pacient.ID_Pacient);
                    _repository.SaveChanges();

                    return RedirectToAction("IndexListTest");
                }
            }
            catch (Exception e)
            {
                ModelState.AddModelError("", e);
                ViewBag.Message = "Error en l'eliminació";
            }
            ViewBag.Message = "Error en l'eliminació";
            return View(Pacient);
        }

        //
        // GET: /Pacient/

        public ActionResult Index(string sortOrder, string currentFilter, string searchString, int? page)
        {
            ActionResult Accio;


            try
            {

                // The listing accepts a session authorized for "4" or "2", while every other
                // routable action here accepts only "4".
                if (Auxiliar.Auxiliar.is_Authorized(Session, "4") || Auxiliar.Auxiliar.is_Authorized(Session, "2"))
                {

                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();

                    ViewBag.CurrentSort = sortOrder;

                    ViewBag.Direccio = Auxiliar.Auxiliar.getDireccio(Session);
                    // Null or empty sortOrder becomes "", and any other value is passed back to
                    // the view unchanged.
                    ViewBag.NameSortParm = String.IsNullOrEmpty(sortOrder) ? "" : sortOrder;

                    var pacients = from s in db.Pacient
                                   select s;

                    // A new search resets paging to page 1. Otherwise the previous filter carried
                    // in currentFilter is reused. For example, searching "gar" on page 3 shows
                    // page 1. A later link to page 2 sends searchString=null and
                    // currentFilter=gar, so the filter stays "gar" and page 2 is kept.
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
                        // Both sides are upper-cased, so the match ignores case. A patient is kept
                        // if the text occurs in any one of Nom, Cognom1 or Cognom2. The query is
                        // still an IQueryable at this point, so Entity Framework translates the
                        // filter into SQL.
                        pacients = pacients.Where(s => s.Nom.ToUpper().Contains(searchString.ToUpper())
                            || s.Cognom1.ToUpper().Contains(searchString.ToUpper())
                            || s.Cognom2.ToUpper().Contains(searchString.ToUpper()));
                    }
                    // Every ordering is ascending. A null or unknown sortOrder falls back to
                    // ID_Pacient, so the query is always ordered before ToPagedList pages it with
                    // Skip/Take, which Entity Framework requires on ordered queries.
                    switch (sortOrder)
                    {
                        case "ID_Pacient":
                            pacients = pacients.OrderBy(s => s.ID_Pacient);
                            break;
                        case "Nom":
                            pacients = pacients.OrderBy(s => s.Nom);
                            break;
                        case "Cognom1":
                            pacients = pacients.OrderBy(s => s.Cognom1);
                            break;
                        case "Cognom2":
                            pacients = pacients.OrderBy(s => s.Cognom2);
                            break;
                        default:
                            pacients = pacients.OrderBy(s => s.ID_Pacient);
                            break;
                    }

                    int pageSize = 10;
                    // A missing page means page 1. With pageSize 10, page 3 shows rows 21 to 30 of
                    // the filtered, sorted set.
                    int pageNumber = (page ?? 1);
                    // ToPagedList runs the query here, inside the try block. The view itself is
                    // rendered only after the action returns, so rendering errors are not caught
                    // below.
                    Accio=View(pacients.ToPagedList(pageNumber, pageSize));
                    
                }
                else
                {
                    Accio=RedirectToAction("Logout", "Account");
                }

            }
            catch (Exception ex)
            {
                ViewBag.Message = "Error no controlat";
                // The message is stored in the session rather than in ViewBag because ViewBag does
                // not survive the redirect that follows.
                Session["ErrorMes"] = ex.Message;
                Accio=RedirectToAction("Logout", "Account");
            }

           return Accio;
        }

        //
        // GET: /Pacient/Details/5

        public ActionResult Details(int id = 0)
        {
            try
            {

                if (Auxiliar.Auxiliar.is_Authorized(Session, "4"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();

                    // Find looks first in the context's tracked entities and then in the database
                    // by primary key. id defaults to 0 when the route has none, which gives 404
                    // unless a Pacient with key 0 exists.
                    GestioHospitalaria.Models.Pacient pacient = db.Pacient.Find(id);
                    if (pacient == null)
                    {
                        return HttpNotFound();
                    }
                    return View(pacient);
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
        // GET: /Pacient/Create

        public ActionResult Create()
        {

            try
            {

                if (Auxiliar.Auxiliar.is_Authorized(Session, "4"))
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
        // POST: /Pacient/Create

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create(GestioHospitalaria.Models.Pacient pacient)
        {
            try
            {

                if (Auxiliar.Auxiliar.is_Authorized(Session, "4"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                    // An invalid model redisplays the form with the posted values and validation
                    // messages. Success redirects to Index, so refreshing the page does not repost
                    // the form.
                    if (ModelState.IsValid)
                    {
                        db.Pacient.Add(pacient);
                        db.SaveChanges();
                        return RedirectToAction("Index");
                    }

                    return View(pacient);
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
        // GET: /Pacient/Edit/5

        public ActionResult Edit(int id = 0)
        {
            try
            {

                if (Auxiliar.Auxiliar.is_Authorized(Session, "4"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                    GestioHospitalaria.Models.Pacient pacient = db.Pacient.Find(id);
                    if (pacient == null)
                    {
                        return HttpNotFound();
                    }
                    return View(pacient);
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
        // POST: /Pacient/Edit/5

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit(GestioHospitalaria.Models.Pacient pacient)
        {
            try
            {

                if (Auxiliar.Auxiliar.is_Authorized(Session, "4"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                    if (ModelState.IsValid)
                    {
                        // Marking the detached entity as Modified makes SaveChanges update every
                        // mapped column of the row with the same key. If no row matches, Entity
                        // Framework throws a concurrency exception, which the catch turns into a
                        // logout redirect.
                        db.Entry(pacient).State = System.Data.Entity.EntityState.Modified;
                        db.SaveChanges();
                        return RedirectToAction("Index");
                    }
                    return View(pacient);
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
        // GET: /Pacient/Delete/5

        public ActionResult Delete(int id = 0)
        {
            try
            {

                if (Auxiliar.Auxiliar.is_Authorized(Session, "4"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                    GestioHospitalaria.Models.Pacient pacient = db.Pacient.Find(id);
                    if (pacient == null)
                    {
                        return HttpNotFound();
                    }
                    return View(pacient);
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
        // POST: /Pacient/Delete/5

        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(int id)
        {
            try
            {

                if (Auxiliar.Auxiliar.is_Authorized(Session, "4"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                    // The entity is reloaded so that Remove gets an entity the context is
                    // tracking. A stale or unknown id returns 404 instead of failing on save.
                    GestioHospitalaria.Models.Pacient pacient = db.Pacient.Find(id);
                    if (pacient == null)
                    {
                        return HttpNotFound();
                    }
                    db.Pacient.Remove(pacient);
                    db.SaveChanges();
                    return RedirectToAction("Index");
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
        /// The context is taken from the repository again instead of from the db field, which stays
        /// null if no routable action ran. The empty catch lets failures, such as a failed cast,
        /// pass silently so that base.Dispose still runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                db.Dispose();
            }
            catch
            {
            }
            base.Dispose(disposing);

        }
    }
}

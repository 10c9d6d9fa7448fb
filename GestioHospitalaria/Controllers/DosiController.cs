/*
 * Serves the Dosi records over MVC: a paged, filtered and sorted list, plus details, create, edit
 * and delete. Every routable action first checks that the session is authorized for "2" or "3". If
 * that check fails, or any exception is thrown, the action redirects to Account/Logout; on an
 * exception it also stores the message in Session["ErrorMes"]. The routable actions reach the
 * Entity Framework context by casting the injected repository to
 * EntityGestioHospitalariaManagerRepository and calling getDB(), keeping the result in the db
 * field. Dispose fetches the context the same way and disposes it. The methods marked [NonAction]
 * work only through the repository interface and cannot be reached by any route.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using GestioHospitalaria.Models;
using PagedList;

namespace GestioHospitalaria.Controllers
{
    public class DosiController : Controller
    {
        /// <summary>
        /// Reassigned at the start of each routable action. If the repository is not an
        /// EntityGestioHospitalariaManagerRepository, the cast throws inside the action's try, and
        /// the catch turns that into a redirect to Logout.
        /// </summary>
        private BD_GestioHospitalariaEntities db;
        private IGestioHospitalariaRepository _repository;

        /// <summary>
        /// The injected repository is the only source of data for both the NonAction test methods
        /// and, through getDB(), the db context.
        /// </summary>
        public DosiController(IGestioHospitalariaRepository repository)
        {
            _repository = repository;
        }

        [NonAction]
        public ViewResult IndexListTest()
        {
            ViewBag.Message = "Index List Test";

            // Passes every Dosi the repository returns, with no paging, filtering or authorization
            // check.
            return View("IndexListTest", _repository.GetAllDosi());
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
        public ActionResult CreateTest(Dosi Dosi)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    // The new record is committed by SaveChanges before the redirect, so a failed
                    // save lands in the catch instead of redirecting.
                    _repository.CreateNewDosi(Dosi);
                    _repository.SaveChanges();
                    return RedirectToAction("IndexListTest");
                }

            }
            catch (Exception e)
            {
                // Reached when the repository throws. Control then falls through, just like an
                // invalid ModelState, and the posted Dosi is shown again with the error message.
                ModelState.AddModelError("", e);
                ViewBag.Message = "Error en la creació";
            }

            ViewBag.Message = "Error en la creació";
            return View(Dosi);
        }

        [NonAction]
        public ActionResult EditTest(int id)
        {
            Dosi Dosi = _repository.GetDosiByID(id);
            ViewBag.Message = "Entrada Edició";

            return View(Dosi);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [NonAction]
        public ActionResult EditTest(Dosi Dosi)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    // The edit is a delete by ID followed by a create with the posted values. A
                    // single SaveChanges commits both steps together.
                    _repository.DeleteDosi(Dosi.ID_Dosi);
                    _repository.CreateNewDosi(Dosi);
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
            return View(Dosi);
        }

        [NonAction]
        public ActionResult DeleteTest(int id)
        {
            Dosi Dosi = _repository.GetDosiByID(id);
            ViewBag.Message = "Eliminació";

            return View(Dosi);
        }
        
        [HttpPost]
        [NonAction]
        public ActionResult DeleteTest(Dosi Dosi)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    // Only the posted ID_Dosi is used to find the record to delete; the other
                    // posted fields are ignored.
                    _repository.DeleteDosi(Dosi.ID_Dosi);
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
            return View(Dosi);
        }
        
        // GET: /Dosi/
        // Paginació
        public ActionResult Index(string sortOrder, string currentFilter, string searchString, int? page)
        {
            try
            {
                // Authorization passes if either check succeeds. The same two-value check is
                // repeated in every routable action below.
                if (GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "2")
                    || GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "3"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                   
                    ViewBag.CurrentSort = sortOrder;
                    // Keeps the incoming sort key for the view, turning null into an empty string.
                    ViewBag.NameSortParm = string.IsNullOrEmpty(sortOrder) ? "" : sortOrder;

                    var Dosi = from s in db.Dosi
                                   select s;

                    //Paginació
                    if (searchString != null)
                    {
                        // A new search string resets paging to page 1, because the filtered result
                        // may have fewer pages. Without a new search, the filter is taken from
                        // currentFilter, so paging links keep the active filter. For example,
                        // searchString null, currentFilter "mg" and page 3 shows page 3 of the
                        // rows matching "mg".
                        page = 1;
                    }
                    else
                    {
                        searchString = currentFilter;
                    }

                    if (!String.IsNullOrEmpty(searchString))
                    {
                        // Upper-cases both sides so the match on Unitat ignores case. The query is
                        // only built here; it runs when ToPagedList enumerates it.
                        Dosi = Dosi.Where(s => s.Unitat.ToUpper().Contains(searchString.ToUpper()));
                    }

                    // A null or unrecognized sortOrder falls to the default ascending ID_Dosi
                    // order. Some ordering is always applied because LINQ to Entities refuses
                    // Skip, which paging uses, on an unordered query.
                    switch (sortOrder)
                    {
                        case "ID_Dosi":
                            Dosi = Dosi.OrderBy(s => s.ID_Dosi);
                            break;
                        case "Unitat":
                            Dosi = Dosi.OrderBy(s => s.Unitat);
                            break;
                        case "Valor":
                            Dosi = Dosi.OrderBy(s => s.Valor);
                            break;
                        default:
                            Dosi = Dosi.OrderBy(s => s.ID_Dosi);
                            break;
                    }

                    //Paginació
                    int pageSize = 10;
                    // A missing page means page 1. With pageSize 10, page 3 covers rows 21 to 30
                    // of the filtered, sorted sequence.
                    int pageNumber = (page ?? 1);

                    // ToPagedList runs the query here, and a count is taken so the view can show
                    // the page links.
                    return View(Dosi.ToPagedList(pageNumber, pageSize));
                }
                else
                {
                    // An unauthorized session is sent to Logout and is not shown an error page.
                    return RedirectToAction("Logout", "Account");
                }
            }
            catch (Exception e)
            {
                ViewBag.Message = "Error no controlat";
                // The exception message is kept in the session so it survives the redirect to
                // Logout. The ViewBag message on the line above does not, because a redirect
                // renders no view.
                Session["ErrorMes"] = e.Message;
                return RedirectToAction("Logout", "Account");
            }
        }

        // GET: /Dosi/Details/5

        public ActionResult Details(int id = 0)
        {
            try
            {
                if (GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "2")
                    || GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "3"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                
                    // Find looks up by primary key. A request without an id binds to 0, and a key
                    // with no row yields null, which is answered with 404.
                    Dosi Dosi = db.Dosi.Find(id);
                    if (Dosi == null)
                    {
                        return HttpNotFound();
                    }
                    return View(Dosi);
                }
                else
                {
                    return RedirectToAction("Logout", "Account");
                }
            }
            catch (Exception e)
            {
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = e.Message;
                return RedirectToAction("Logout", "Account");
            }
        }

        // GET: /Dosi/Create

        public ActionResult Create()
        {
            try
            {
                if (GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "2")
                    || GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "3"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                
                    return View();
                }
                else
                {
                    return RedirectToAction("Logout", "Account");
                }
            }
            catch (Exception e)
            {
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = e.Message;
                return RedirectToAction("Logout", "Account");
            }
        }

        // POST: /Dosi/Create

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create(Dosi dosi)
        {
            try
            {
                if (GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "2")
                    || GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "3"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                
                    if (ModelState.IsValid)
                    {
                        // Adds the bound entity and saves it at once. A database error goes to the
                        // catch and ends in Logout, so the form is not shown again.
                        db.Dosi.Add(dosi);
                        db.SaveChanges();
                        return RedirectToAction("Index");
                    }

                    // An invalid model shows the form again with the posted values and the
                    // validation messages.
                    return View(dosi);
                }
                else
                {
                    return RedirectToAction("Logout", "Account");
                }
            }
            catch (Exception e)
            {
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = e.Message;
                return RedirectToAction("Logout", "Account");
            }
        }

        // GET: /Dosi/Edit/5
 
        public ActionResult Edit(int id = 0)
        {
            try
            {
                if (GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "2")
                    || GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "3"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                
                    // Loads the current row so the edit form starts from the stored values; a
                    // missing key returns 404.
                    Dosi dosi = db.Dosi.Find(id);
                    if (dosi == null)
                    {
                        return HttpNotFound();
                    }
                    return View(dosi);
                }
                else
                {
                    return RedirectToAction("Logout", "Account");
                }
            }
            catch (Exception e)
            {
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = e.Message;
                return RedirectToAction("Logout", "Account");
            }
        }

        // POST: /Dosi/Edit/5

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit(Dosi dosi)
        {
            try
            {
                if (GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "2")
                    || GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "3"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                
                    if (ModelState.IsValid)
                    {
                        // Marking the detached entity Modified attaches it and makes SaveChanges
                        // write every mapped column from the posted values, without reading the
                        // row first. Fields the form does not post are therefore saved with
                        // whatever the binder put in them.
                        db.Entry(dosi).State = System.Data.Entity.EntityState.Modified;
                        db.SaveChanges();
                        return RedirectToAction("Index");
                    }
                    return View(dosi);
                }
                else
                {
                    return RedirectToAction("Logout", "Account");
                }
            }
            catch (Exception e)
            {
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = e.Message;
                return RedirectToAction("Logout", "Account");
            }
        }

        // GET: /Dosi/Delete/5
 
        public ActionResult Delete(int id = 0)
        {
            try
            {
                if (GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "2")
                    || GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "3"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                
                    // Only shows the confirmation page; nothing is removed until the POST below.
                    Dosi dosi = db.Dosi.Find(id);
                    if (dosi == null)
                    {
                        return HttpNotFound();
                    }
                    return View(dosi);
                }
                else
                {
                    return RedirectToAction("Logout", "Account");
                }   
            }
            catch (Exception e)
            {
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = e.Message;
                return RedirectToAction("Logout", "Account");
            }
        }

        // POST: /Dosi/Delete/5

        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(int id)
        {
            try
            {
                if (GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "2")
                    || GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "3"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                
                    // Mapped to POST Delete by ActionName, because it cannot share the GET
                    // action's (int id) signature. The row is loaded again, so if it was removed
                    // in the meantime the result is 404 and no exception is thrown.
                    Dosi dosi = db.Dosi.Find(id);
                    if (dosi == null)
                    {
                        return HttpNotFound();
                    }
                    // Remove followed by SaveChanges issues the delete. A failure, such as a row
                    // that other data still refers to, is handled by the catch and ends in Logout.
                    db.Dosi.Remove(dosi);
                    db.SaveChanges();
                    return RedirectToAction("Index");
                }
                else
                {
                    return RedirectToAction("Logout", "Account");
                }
            }
            catch (Exception e)
            {
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = e.Message;
                return RedirectToAction("Logout", "Account");
            }
        }

        /// <summary>
        /// Gets the context again through the same cast and disposes it. The empty catch swallows
        /// any failure, such as a failed cast, so that base.Dispose always runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                db.Dispose();
            }
            catch { }
            base.Dispose(disposing);
        }
    }
}

/*
 * Serves list, detail, create, edit and delete pages for Quirofan records in an ASP.NET MVC app.
 * Every routed action first checks the session with Auxiliar.Auxiliar.is_Authorized(Session, "1").
 * If that check fails, or any exception escapes, the user is sent to Account/Logout, and a caught
 * exception's message is first stored in Session["ErrorMes"]. Routed actions query the Entity
 * Framework context obtained by casting the injected repository to
 * EntityGestioHospitalariaManagerRepository and calling getDB(). The [NonAction] "Test" methods go
 * through the repository interface instead, and routing never exposes them.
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
    public class QuirofanController : Controller
    {
        /// <summary>
        /// Context reassigned from the repository at the start of each routed action and again in
        /// Dispose, so it does not keep its value from one request to the next.
        /// </summary>
        private BD_GestioHospitalariaEntities db;
        /// <summary>
        /// Injected repository; the routed actions also cast it to
        /// EntityGestioHospitalariaManagerRepository, and if it is any other type that cast throws
        /// and the user ends up at Logout.
        /// </summary>
        private IGestioHospitalariaRepository _repository;
        public QuirofanController(IGestioHospitalariaRepository repository)
        {
            _repository = repository;
        }

        /// <summary>
        /// NonAction keeps this and the other Test methods from being routed; they can only be
        /// called directly, for example from code that supplies its own repository.
        /// </summary>
        [NonAction]
        public ViewResult IndexListTest() //start to accept repository strategy
        {
            ViewBag.Message = "Index List Test";
            return View("IndexListTest", _repository.GetAllQuirofan());

        }


        [NonAction]
        public ActionResult CreateTest()
        {
            ViewBag.Message = "Entrada Creació";
            return View("CreateTest");

        }

        [HttpPost]
        [ValidateAntiForgeryToken()]
        [NonAction]
        public ActionResult CreateTest(Quirofan Quirofan)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    // The new entity is only saved when SaveChanges runs on the next line; the
                    // redirect happens only after both calls succeed.
                    _repository.CreateNewQuirofan(Quirofan);
                    _repository.SaveChanges();

                    return RedirectToAction("IndexListTest");
                }
            }
            catch (Exception ex)
            {
                // The exception is added as a model-level error (empty key), so a validation
                // summary on the redisplayed form can show it.
                ModelState.AddModelError("", ex);
                ViewBag.Message = "Error en la creació";
            }
            ViewBag.Message = "Error en la creació";
            return View(Quirofan);
        }

        [NonAction]
        public ActionResult EditTest(int id)
        {
            Quirofan Quirofan = _repository.GetQuirofanByID(id);
            ViewBag.Message = "Entrada Edició";
            return View(Quirofan);

        }

        [HttpPost]
        [ValidateAntiForgeryToken()]
        [NonAction]
        public ActionResult EditTest(Quirofan Quirofan)
        {

            try
            {
                if (ModelState.IsValid)
                {
                    // Edits by removing the stored row with this key and adding the posted object
                    // as a new one, then saving both changes in a single SaveChanges call.
                    _repository.DeleteQuirofan(Quirofan.ID_Quirofan);
                    _repository.CreateNewQuirofan(Quirofan);
                    _repository.SaveChanges();
                    return RedirectToAction("IndexListTest");
                }
            }
            catch (Exception ex)
            {
                ModelState.AddModelError("", ex);
                ViewBag.Message = "Error en la Edició"; ;
            }
            ViewBag.Message = "Error en la Edició";
            return View(Quirofan);
        }

         [NonAction]
         public ActionResult DeleteTest(int id)
         {
             Quirofan Quirofan = _repository.GetQuirofanByID(id);
             ViewBag.Message = "Eliminació";
             return View(Quirofan);
         }

         [HttpPost]
         [NonAction]
         public ActionResult DeleteTest(Quirofan Quirofan)
         {
             try
             {
                 if (ModelState.IsValid)
                 {
                     // Only the key of the posted object is used; its other fields play no part in
                     // the delete.
                     _repository.DeleteQuirofan(Quirofan.ID_Quirofan);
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
             return View(Quirofan);
         }
        //end to accept repository strategy
        public ActionResult Index(string sortOrder, string currentFilter, string searchString, int? page)
        {
            try
            {
                // Every routed action begins with this check; when it returns false the request
                // goes straight to Logout without touching the database.
                if (Auxiliar.Auxiliar.is_Authorized(Session, "1"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                    ViewBag.CurrentSort = sortOrder;

                    // Passes the sort key back to the view: null or empty becomes "", anything
                    // else is returned unchanged.
                    ViewBag.NameSortParm = String.IsNullOrEmpty(sortOrder) ? "" : sortOrder;

                    // Builds a deferred query; filtering, ordering and paging below are composed
                    // onto it, and nothing reaches the database until ToPagedList runs.
                    var quirofan = from s in db.Quirofan
                                       select s;

                    // A new search string sends the user back to page 1. When it is null, which is
                    // the case on paging links, the filter previously carried in currentFilter is
                    // reused so the results stay filtered.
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
                        // Case-insensitive match because both sides are upper-cased; for example
                        // "sala" keeps rows whose Descripcio contains "SALA", "Sala" or "sala".
                        quirofan = quirofan.Where(s => s.Descripcio.ToUpper().Contains(searchString.ToUpper()));
                    }
                    // Only "ID_Quirofan" and "Descripcio" are recognised; any other value,
                    // including null, sorts by ID_Quirofan. A stable order is needed before paging
                    // so pages don't overlap.
                    switch (sortOrder)
                    {
                        case "ID_Quirofan":
                            quirofan = quirofan.OrderBy(s => s.ID_Quirofan);
                            break;
                        case "Descripcio":
                            quirofan = quirofan.OrderBy(s => s.Descripcio);
                            break;
                        
                        default:
                            quirofan = quirofan.OrderBy(s => s.ID_Quirofan);
                            break;

                    }

                    // Ten rows per page; for example page 3 shows rows 21–30 of the filtered,
                    // ordered result, and a missing page number means page 1.
                    int pageSize = 10;
                    int pageNumber = (page ?? 1);
                    return View(quirofan.ToPagedList(pageNumber, pageSize));
                }
                return RedirectToAction("Logout", "Account");
            }
            catch (Exception e)
            {
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = e.Message;
                return RedirectToAction("Logout", "Account");
            }
            
        }


        /// <summary>
        /// When no id arrives the default 0 is looked up; HttpNotFound is returned unless a row
        /// with key 0 exists.
        /// </summary>
        public ActionResult Details(int id = 0)
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "1"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();

                    Quirofan quirofan = db.Quirofan.Find(id);
                    if (quirofan == null)
                    {
                        return HttpNotFound();
                    }
                    return View(quirofan);
                }
                return RedirectToAction("Logout", "Account");
            }
            catch (Exception e)
            {
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = e.Message;
                return RedirectToAction("Logout", "Account");
            }

        }

        // GET: /Quirofan/Create

        public ActionResult Create()
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "1"))
                {
                    // Fetches the context although this GET only renders an empty form; any
                    // failure here still leads to Logout through the catch below.
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();

                    return View();
                }
                return RedirectToAction("Logout", "Account");
            }
            catch (Exception e)
            {
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = e.Message;
                return RedirectToAction("Logout", "Account");
            }
            }

        // POST: /Quirofan/Create

        [HttpPost]
        [ValidateAntiForgeryToken()]
        public ActionResult Create(Quirofan quirofan)
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "1"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();

                    // When validation fails, the posted object is shown again in the form so the
                    // user can correct it without losing input.
                    if (ModelState.IsValid)
                    {

                        // Adds the posted entity and writes it with SaveChanges; a database error
                        // goes to the outer catch, which ends at Logout rather than the form.
                        db.Quirofan.Add(quirofan);
                        db.SaveChanges();
                        return RedirectToAction("Index");
                    }

                    return View(quirofan);
                }
                return RedirectToAction("Logout", "Account");
            }
            catch (Exception e)
            {
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = e.Message;
                return RedirectToAction("Logout", "Account");
            }
            
        }

        // GET: /Quirofan/Edit/5

        public ActionResult Edit(int id = 0)
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "1"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();

                    Quirofan quirofan = db.Quirofan.Find(id);
                    if (quirofan == null)
                    {
                        return HttpNotFound();
                    }
                    return View(quirofan);
                }
                return RedirectToAction("Logout", "Account");
            }
            catch (Exception e)
            {
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = e.Message;
                return RedirectToAction("Logout", "Account");
            }
            
        }

        // POST: /Quirofan/Edit/5

        [ValidateAntiForgeryToken()]
        [HttpPost]
        public ActionResult Edit(Quirofan quirofan)
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "1"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                    if (ModelState.IsValid)
                    {
                        // Attaches the posted, detached entity and marks it Modified, so
                        // SaveChanges issues an update of all its mapped columns for the row with
                        // its key.
                        db.Entry(quirofan).State = System.Data.Entity.EntityState.Modified;

                        db.SaveChanges();
                        return RedirectToAction("Index");
                    }
                    return View(quirofan);
                }
                return RedirectToAction("Logout", "Account");
            }
            catch (Exception e)
            {
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = e.Message;
                return RedirectToAction("Logout", "Account");
            }
            
        }

        // GET: /Quirofan/Delete/5

        public ActionResult Delete(int id = 0)
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "1"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();

                    // The GET only loads and shows the row for confirmation; nothing is removed
                    // until the POST below.
                    Quirofan quirofan = db.Quirofan.Find(id);
                    if (quirofan == null)
                    {
                        return HttpNotFound();
                    }
                    return View(quirofan);
                }
                return RedirectToAction("Logout", "Account");
            }
            catch (Exception e)
            {
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = e.Message;
                return RedirectToAction("Logout", "Account");
            }
        }

        // POST: /Quirofan/Delete/5

        [HttpPost]
        [ValidateAntiForgeryToken()]
        [ActionName("Delete")]
        public ActionResult DeleteConfirmed(int id)
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "1"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();

                    Quirofan quirofan = db.Quirofan.Find(id);
                    if (quirofan == null)
                    {
                        return HttpNotFound();
                    }
                    // Remove only marks the entity for deletion; the actual DELETE runs in
                    // SaveChanges inside the inner try.
                    db.Quirofan.Remove(quirofan);
                    try
                    {
                        db.SaveChanges();
                        return RedirectToAction("Index");
                    }
                    catch
                    {
                        ModelState.AddModelError("", "No es pot esborrar, la dada està en ús");
                        return View(quirofan);
                    }

                }
                return RedirectToAction("Logout", "Account");
            }
            catch (Exception e)
            {
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = e.Message;
                return RedirectToAction("Logout", "Account");
            }
            
        }

        /// <summary>
        /// Disposes the context held by the repository. The empty catch stops any failure in the
        /// cast, getDB or Dispose from escaping, so base.Dispose always runs.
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

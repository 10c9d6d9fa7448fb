/*
 * Manages medicament records in an ASP.NET MVC controller, with paged, searchable and sortable
 * listing plus detail, create, edit and delete pages. The routed actions first check the session
 * with Auxiliar.is_Authorized and the code "3". They then take the Entity Framework context from
 * the injected repository, cast to its concrete type, and query it directly. Any exception stores
 * its message in the session and redirects to Account/Logout. A parallel set of [NonAction]
 * methods does the same work through the repository interface, but routing never reaches them, so
 * only direct calls run them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using GestioHospitalaria.Models;
using PagedList;

namespace GestioHospitalaria.Controllers
{
    public class MedicamentController : Controller
    {
        /// <summary>
        /// Reassigned from the repository at the start of each routed action and again in Dispose,
        /// so it always holds whatever context getDB returns at that moment.
        /// </summary>
        private BD_GestioHospitalariaEntities db;
        private IGestioHospitalariaRepository _repository;

        public MedicamentController(IGestioHospitalariaRepository repository)
        {
            _repository = repository;
        }

        /// <summary>
        /// [NonAction] keeps this and the other *Test methods out of routing. They use only the
        /// IGestioHospitalariaRepository interface, so they work with any implementation.
        /// </summary>
        [NonAction]
        public ViewResult IndexListTest()
        {
            ViewBag.Message = "Index List Test";
            return View("IndexListTest", _repository.GetAllMedicament());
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
        public ActionResult CreateTest(Medicament Medicament)
        {
            try
            {
                // An invalid model skips saving and falls through to re-render the form with the
                // posted values and their validation errors.
                if (ModelState.IsValid)
                {
                    _repository.CreateNewMedicament(Medicament);
                    _repository.SaveChanges();
                    return RedirectToAction("IndexListTest");
                }
            }
            catch (Exception ex)
            {
                // Adding the exception to the model state with an empty key makes it a model-level
                // error, so the re-rendered view can show it in its validation summary.
                ModelState.AddModelError("", ex);
                ViewBag.Message = "Error en la creació";
            }
            ViewBag.Message = "Error en la creació";
            return View(Medicament);
        }

        [NonAction]
        public ActionResult EditTest(int id)
        {
            Medicament Medicament = _repository.GetMedicamentByID(id);
            ViewBag.Message = "Entrada Edició";
            return View(Medicament);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [NonAction]
        public ActionResult EditTest(Medicament Medicament)
        {
            try
            {
                // The edit is done as a delete by ID followed by an insert of the posted object,
                // saved together by the single SaveChanges call.
                if (ModelState.IsValid)
                {
                    _repository.DeleteMedicament(Medicament.ID_Medicament);
                    _repository.CreateNewMedicament(Medicament);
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
            return View(Medicament);
        }

        [NonAction]
        public ActionResult DeleteTest(int id)
        {
            Medicament p = _repository.GetMedicamentByID(id);
            ViewBag.Message = "Eliminació";
            return View(p);
        }

        [HttpPost]
        [NonAction]
        public ActionResult DeleteTest(Medicament Medicament)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    _repository.DeleteMedicament(Medicament.ID_Medicament);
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
            return View(Medicament);
        }

        /// <summary>
        /// The search text moves between requests as currentFilter, and a fresh searchString
        /// restarts paging. For example, searching "asp" on page 4 shows page 1 of matches, and the
        /// pager links then pass "asp" back as currentFilter.
        /// </summary>
        public ActionResult Index(string sortOrder, string currentFilter, string searchString, int? page)
        {
            try
            {
                // The cast below sits inside the try, so a repository of another type throws
                // InvalidCastException and ends in the Logout redirect like any other failure.
                if (Auxiliar.Auxiliar.is_Authorized(Session, "3"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();

                    ViewBag.CurrentSort = sortOrder;
                    // This toggles the Description column link. With no sort yet the link asks for
                    // "Descripcio", and once any sort is set it asks for "" again, which falls to
                    // the default ID order.
                    ViewBag.NameSortParm = String.IsNullOrEmpty(sortOrder) ? "Descripcio" : "";

                    var users = from s in db.Medicament
                                   select s;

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
                        // Both sides are upper-cased, so the match ignores case: "asp" finds a
                        // Descripcio of "Aspirina 500".
                        users = users.Where(s => s.Descripcio.ToUpper().Contains(searchString.ToUpper()));
                    }

                    // Every branch applies an OrderBy, and ToPagedList needs one because Entity
                    // Framework only allows Skip on an ordered query. Unknown sort values fall
                    // back to ID order.
                    switch (sortOrder)
                    {
                        case "ID_Medicament":
                            users = users.OrderBy(s => s.ID_Medicament);
                            break;
                        case "Descripcio":
                            users = users.OrderBy(s => s.Descripcio);
                            break;
                        default:
                            users = users.OrderBy(s => s.ID_Medicament);
                            break;
                    }

                    int pageSize = 10;
                    // A missing page means the first page. With 10 per page, page 3 shows rows 21
                    // to 30 of the filtered, sorted query.
                    int pageNumber = (page ?? 1);

                    return View(users.ToPagedList(pageNumber, pageSize));
                }
                else
                {
                    return RedirectToAction("Logout", "Account");
                }
            }
            catch (Exception ex)
            {
                ViewBag.Message = "Error no controlat";
                // The message goes into the session because the redirect that follows starts a new
                // request, and the session outlives it.
                Session["ErrorMes"] = ex.Message;
                return RedirectToAction("Logout", "Account");
            }
        }

        /// <summary>
        /// A request without an id binds to 0, and Find(0) yields null unless a row has key 0,
        /// which gives a 404.
        /// </summary>
        public ActionResult Details(int id = 0)
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "3"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                    Medicament Medicament = db.Medicament.Find(id);
                    if (Medicament == null)
                    {
                        return HttpNotFound();
                    }
                    return View(Medicament);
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

        public ActionResult Create()
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "3"))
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

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create(Medicament medicament)
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "3"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                    // If validation fails, nothing is added, and the view is returned with the
                    // posted values so the user can correct them.
                    if (ModelState.IsValid)
                    {
                        db.Medicament.Add(medicament);
                        db.SaveChanges();
                        return RedirectToAction("Index");
                    }

                    return View(medicament);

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

        public ActionResult Edit(int id = 0)
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "3"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                    Medicament Medicament = db.Medicament.Find(id);
                    if (Medicament == null)
                    {
                        return HttpNotFound();
                    }

                    return View(Medicament);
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

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit(Medicament medicament)
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "3"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                    if (ModelState.IsValid)
                    {
                        // Attaching the posted object and marking it Modified makes SaveChanges
                        // issue an UPDATE of every mapped column, keyed by the object's ID.
                        // Properties left out of the form are written as their bound defaults.
                        db.Entry(medicament).State = System.Data.Entity.EntityState.Modified;
                        db.SaveChanges();
                        return RedirectToAction("Index");
                    }

                    return View(medicament);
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

        public ActionResult Delete(int id = 0)
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "3"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                    Medicament Medicament = db.Medicament.Find(id);
                    if (Medicament == null)
                    {
                        return HttpNotFound();
                    }
                    return View(Medicament);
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
        /// ActionName lets this POST answer the same "Delete" URL as the GET confirmation page. C#
        /// cannot have two Delete(int) overloads, so the method needs a different name.
        /// </summary>
        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(int id)
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "3"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                    // The record is fetched again instead of trusting the form. An ID that no
                    // longer exists returns 404 instead of failing inside Remove.
                    Medicament Medicament = db.Medicament.Find(id);
                    if (Medicament == null)
                    {
                        return HttpNotFound();
                    }
                    db.Medicament.Remove(Medicament);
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

        protected override void Dispose(bool disposing)
        {
            try
            {
                // The context is fetched from the repository again and disposed. Any exception
                // here, including a failed cast, is swallowed so that base.Dispose still runs.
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

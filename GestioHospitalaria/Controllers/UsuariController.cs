/*
 * Provides the MVC pages that list, show, create, edit and delete Usuari records. Each public
 * action first checks the session with Auxiliar.is_Authorized, then reaches the Entity Framework
 * context through the injected repository and stores it in the db field before querying. On failed
 * authorization or any uncaught exception it redirects to Account/Logout, leaving the exception
 * text in Session["ErrorMes"]. The record with ID_Usuari 1 gets special handling: Edit forces its
 * type and name, and delete refuses to remove it. A parallel set of *Test methods works only
 * through repository calls instead of the context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using GestioHospitalaria.Models;
using PagedList;
using System.Data;
using System.Data.SqlClient;
using System.Data.Entity;
using GestioHospitalaria.Auxiliar;

namespace GestioHospitalaria.Controllers
{
    public class UsuariController : Controller
    {
        /// <summary>
        /// Not set by the constructor; every action assigns it from the repository before use, and
        /// Dispose disposes it.
        /// </summary>
        private BD_GestioHospitalariaEntities db;
        private IGestioHospitalariaRepository _repository;
        public UsuariController(IGestioHospitalariaRepository repository)
        {
            // The repository is the only injected dependency, and the database context used below
            // is derived from it.
            _repository = repository;
        }
        //testing
        [NonAction]
        public ViewResult IndexListTest()
        {
            ViewBag.Message = "Index List Test";
            // Lists every user through the repository rather than through db, rendering the named
            // IndexListTest view.
            return View("IndexListTest",_repository.GetAllUsuari());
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
        public ActionResult CreateTest(Usuari Usuari)
        {
            try
            {
                // On an invalid model no repository call runs, and the method falls through to
                // redisplay the posted entity with the error message.
                if (ModelState.IsValid)
                {
                    _repository.CreateNewUsuari(Usuari);
                    _repository.SaveChanges();
                    return RedirectToAction("IndexListTest");
                }
            }
            catch (Exception ex)
            {
                // The exception is recorded as a model-level error with an empty key, so it shows
                // in a validation summary rather than against a field.
                ModelState.AddModelError("", ex);
                ViewBag.Message = "Error en la creació";
            }
            ViewBag.Message = "Error en la creació";
            return View(Usuari);
        }
        [NonAction]
        public ActionResult EditTest(int id)
        {
            Usuari Usuari = _repository.GetUsuariByID(id);
            ViewBag.Message = "Entrada Edició";
            return View(Usuari);
        }
        [ValidateAntiForgeryToken]
        [HttpPost]
        [NonAction]
        public ActionResult EditTest(Usuari Usuari)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    // The update is done as a delete of the existing ID followed by a create of
                    // the posted entity, both committed by the single SaveChanges below.
                    _repository.DeleteUsuari(Usuari.ID_Usuari);
                    _repository.CreateNewUsuari(Usuari);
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
            return View(Usuari);
        }
        [NonAction]
        public ActionResult DeleteTest(int id)
        {
            Usuari Usuari = _repository.GetUsuariByID(id);
            ViewBag.Message = "Eliminació";
            return View(Usuari);
        }

        [HttpPost]
        [NonAction]
        public ActionResult DeleteTest(Usuari Usuari)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    // Only the ID of the posted entity is used; the other posted fields play no
                    // part in the delete.
                    _repository.DeleteUsuari(Usuari.ID_Usuari);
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
            return View(Usuari);
        }

        public ActionResult Index(string sortOrder, string currentFilter, string searchString, int? page)
        {
            try
            {
                // Every public action repeats this check with the same "1" argument, and a failure
                // ends at Logout rather than at an error page.
                if (Auxiliar.Auxiliar.is_Authorized(Session,"1"))
                {
                    // The cast ties the action to EntityGestioHospitalariaManagerRepository; any
                    // other repository implementation makes it throw, which the outer catch turns
                    // into a Logout redirect.
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                    ViewBag.CurrentSort = sortOrder;
                    // Passes the current sort key back to the view, with null turned into an empty
                    // string.
                    ViewBag.NameSortParm = string.IsNullOrEmpty(sortOrder) ? "" : sortOrder;

                    // Include loads each user's TipusEmpleat in the same query, so the list view
                    // can show the employee type without another query per row.
                    var usuari = from u in db.Usuari.Include(u => u.TipusEmpleat)
                                 select u;

                    // A newly submitted search resets paging to page 1. Otherwise the filter
                    // carried in currentFilter is reused, so moving from page 2 to page 3 of a
                    // search for "ana" keeps the "ana" filter.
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
                        // Both sides are upper-cased, so "ana" matches "Anabel" and "JOANA".
                        usuari = usuari.Where(s => s.NomUsuari.ToUpper().Contains(searchString.ToUpper()));
                    }

                    // Only the three column names listed are recognised, each sorting ascending; a
                    // null or unknown key falls to ordering by ID_Usuari, and ToPagedList needs an
                    // ordered query to page over.
                    switch (sortOrder)
                    {
                        case "ID_Usuari":
                            usuari = usuari.OrderBy(s => s.ID_Usuari);
                            break;
                        case "ID_TipusEmpleat":
                            usuari = usuari.OrderBy(s => s.ID_TipusEmpleat);
                            break;
                        case "NomUsuari":
                            usuari = usuari.OrderBy(s => s.NomUsuari);
                            break;
                        default:
                            usuari = usuari.OrderBy(s => s.ID_Usuari);
                            break;
                    }
                    int pageSize = 10;
                    // With 10 per page and a null page, the first ten rows are shown; for 25
                    // matching users, page 3 holds users 21 to 25.
                    int pageNumber = (page ?? 1);
                    return View(usuari.ToPagedList(pageNumber, pageSize));
                }
                else
                {
                    return RedirectToAction("Logout", "Account");
                }
            }
            catch (Exception ex)
            {
                ViewBag.Message = "Error no controlat";
                // The exception message is kept in the session so it is still there after the
                // redirect.
                Session["ErrorMes"] = ex.Message;
                return RedirectToAction("Logout", "Account");
            }
        }


        public ActionResult Details(int id = 0)
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "1"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                    // Find returns null for an ID with no row, including the default 0 when no id
                    // is supplied, and that becomes a 404 response.
                    Usuari usuari = db.Usuari.Find(id);
                    if (usuari == null)
                    {
                        return HttpNotFound();
                    }
                    return View(usuari);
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
                if (Auxiliar.Auxiliar.is_Authorized(Session,"1"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB(); 
                    // The employee-type drop-down takes its values from ID_TipusEmpleat and its
                    // display text from Descripcio.
                    ViewBag.ID_TipusEmpleat = new SelectList(db.TipusEmpleat, "ID_TipusEmpleat", "Descripcio");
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
        public ActionResult Create(Usuari usuari)
        { 
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "1"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                    if (ModelState.IsValid)
                    {
                        // The plain password from the form is replaced by the result of EncodeMD5
                        // before the entity is added, so the stored value is the encoded one.
                        usuari.Contrasenya = Auxiliar.Auxiliar.EncodeMD5(usuari.Contrasenya);
                        db.Usuari.Add(usuari);
                        db.SaveChanges();
                        return RedirectToAction("Index");
                    }
                    // The drop-down has to be rebuilt when the form is redisplayed, with the
                    // posted type preselected, because ViewBag does not persist between requests.
                    ViewBag.ID_TipusEmpleat = new SelectList(db.TipusEmpleat, "ID_TipusEmpleat", "Descripcio", usuari.ID_TipusEmpleat);
                    return View(usuari);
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
                if (Auxiliar.Auxiliar.is_Authorized(Session, "1"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                    Usuari usuari = db.Usuari.Find(id);
                    if (usuari == null)
                    {
                        return HttpNotFound();
                    }
                    // The current employee type of the user is passed as the selected value so the
                    // form opens with it chosen.
                    ViewBag.ID_TipusEmpleat = new SelectList(db.TipusEmpleat, "ID_TipusEmpleat", "Descripcio", usuari.ID_TipusEmpleat);
                    return View(usuari);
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
        public ActionResult Edit(Usuari usuari)
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "1"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                    if (ModelState.IsValid)
                    {
                        try
                        {
                            // Whatever the form posts, user 1 keeps employee type 1 and the name
                            // "Administrador".
                            if (usuari.ID_Usuari == 1)
                            {
                                usuari.ID_TipusEmpleat = 1;
                                usuari.NomUsuari = "Administrador";
                            }
                            // Marking the detached posted entity as Modified makes SaveChanges
                            // update every mapped column from the posted values rather than only
                            // the ones that changed.
                            db.Entry(usuari).State = System.Data.Entity.EntityState.Modified;
                            db.SaveChanges();
                            return RedirectToAction("Index");
                        }
                        catch (Exception ex)
                        {
                            // A failed save is not sent to the outer catch; its message is shown
                            // on the redisplayed edit form and the session stays open.
                            ModelState.AddModelError("", ex.Message);
                        }
                    }
                    ViewBag.ID_TipusEmpleat = new SelectList(db.TipusEmpleat, "ID_TipusEmpleat", "Descripcio", usuari.ID_TipusEmpleat);
                    return View(usuari);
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
                if (Auxiliar.Auxiliar.is_Authorized(Session, "1"))
                {
                db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                // This GET only shows the confirmation page; nothing is removed until the POST
                // below.
                Usuari usuari = db.Usuari.Find(id);
                if (usuari == null)
                {
                    return HttpNotFound();
                }
                return View(usuari);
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
        /// ActionName maps this method to the same Delete URL for POST, and a separate C# name is
        /// needed because Delete(int) already exists with the same signature.
        /// </summary>
        [ActionName("Delete")]
        [ValidateAntiForgeryToken]
        [HttpPost]
        public ActionResult DeleteConfirmed(int id)
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session,"1"))
                {
                db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                // The user is loaded again from the posted id, so a record already removed by
                // another request returns 404 here.
                Usuari usuari = db.Usuari.Find(id);
                if (usuari == null)
                {
                    return HttpNotFound();
                }
                // Deletion happens only for IDs other than 1; for user 1 the confirmation view is
                // shown again with the reserved-record message.
                if (usuari.ID_Usuari != 1)
                {
                    db.Usuari.Remove(usuari);
                    db.SaveChanges();
                    return RedirectToAction("Index");
                }
                ModelState.AddModelError("", "No es pot esborrar una dada reservada del sistema");
                return View(usuari);
                }
                else
                {
                    return RedirectToAction("Logout", "Account");
                }
            }
            catch(Exception ex)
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
                // The context is fetched again through the repository so that it is disposed even
                // if no action ever set db.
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

/*
 * Lists, creates, edits and deletes hospital admission records (Ingres) through an MVC controller.
 * Methods marked NonAction go through the repository interface. The routed actions instead cast
 * that repository to EntityGestioHospitalariaManagerRepository and use its Entity Framework
 * context, kept in the db field. Each routed action checks the session with
 * Auxiliar.is_Authorized(Session, "4"). A refused check, or any exception, sends the user to
 * Account/Logout, and an exception's message is first stored in Session["ErrorMes"]. Create POST
 * reads db through isAdmitted, so db must be assigned before that call, and Dispose fetches the
 * same context again to release it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using GestioHospitalaria.Models;
using GestioHospitalaria.Auxiliar;
using System.Linq.Expressions;
using System.Data.Entity.Infrastructure;
using PagedList;

namespace GestioHospitalaria.Controllers
{
    public class IngresController : Controller
    {
        /// <summary>
        /// Entity context taken from the repository by each routed action before use. isAdmitted
        /// reads it without assigning it, so it is null until some action sets it in this
        /// controller instance.
        /// </summary>
        private BD_GestioHospitalariaEntities db;
        /// <summary>
        /// Injected data access. The NonAction test methods use its interface methods, and the
        /// other actions cast it to reach the underlying context.
        /// </summary>
        private IGestioHospitalariaRepository _repository;

        /// <summary>
        /// Only the repository is stored here; db stays null until an action calls getDB().
        /// </summary>
        public IngresController(IGestioHospitalariaRepository repository)
        {
            _repository = repository;
        }

        /// <summary>
        /// NonAction keeps MVC from routing a request to this method, so it runs only when called
        /// from code. The same holds for every test method below.
        /// </summary>
        [NonAction]
        public ViewResult IndexListTest()
        {
            ViewBag.Message = "Index List Test";
            // Renders the "IndexListTest" view with every admission returned by the repository.
            return View("IndexListTest", _repository.GetAllIngres());
        }

        //
        // GET: /Ingres/CreateTest

        [NonAction]
        public ActionResult CreateTest()
        {
            ViewBag.Message = "Entrada Creació";
            return View("CreateTest");
        }

        //
        // POST: /Ingres/CreateTest

        [HttpPost]
        [ValidateAntiForgeryToken]
        [NonAction]
        public ActionResult CreateTest(Ingres Ingres)
        {
            // A repository failure is caught below, so the form is shown again with the error
            // instead of ending the request.
            try
            {
                if (ModelState.IsValid)
                {
                    // The add is only staged here; nothing is written until SaveChanges on the
                    // next line.
                    _repository.CreateNewIngres(Ingres);
                    _repository.SaveChanges();
                    return RedirectToAction("IndexListTest");
                }

            }
            catch (Exception e)
            {
                // An empty key attaches the exception to the model as a whole rather than to one
                // field.
                ModelState.AddModelError("", e);
                ViewBag.Message = "Error en la creació";
            }
            // Reached when validation fails or after the catch, so the message is set again here
            // and covers both paths.
            ViewBag.Message = "Error en la creació";
            // Shows the posted object again so the user keeps what they typed.
            return View(Ingres);
        }

        //
        // GET: /Ingres/EditTest/5

        [NonAction]
        public ActionResult EditTest(int id)
        {
            Ingres Ingres = _repository.GetIngresByID(id);
            ViewBag.Message = "Entrada Edició";
            return View(Ingres);
        }

        //
        // POST: /Ingres/EditTest/5

        [HttpPost]
        [ValidateAntiForgeryToken]
        [NonAction]
        public ActionResult EditTest(Ingres Ingres)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    // The edit is done as a remove followed by an insert of the posted object
                    // under the same ID. A single SaveChanges commits both.
                    _repository.DeleteIngres(Ingres.ID_Ingres);
                    _repository.CreateNewIngres(Ingres);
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
            return View(Ingres);
        }

        //
        // GET: /Ingres/DeleteTest/5

        [NonAction]
        public ActionResult DeleteTest(int id)
        {
            Ingres Ingres = _repository.GetIngresByID(id);
            ViewBag.Message = "Eliminació";
            return View(Ingres);
        }

        //
        // POST: /Ingres/DeleteTest/5

        [HttpPost]
        [NonAction]
        public ActionResult DeleteTest(Ingres Ingres)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    // Only the ID of the posted object is used to pick the record to remove.
                    _repository.DeleteIngres(Ingres.ID_Ingres);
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
            return View(Ingres);
        }

        /// <summary>
        /// Lists only open admissions (no end date), paged, with a name search and a sort order.
        /// Apart from the DataFi filter it does the same work as Index.
        /// </summary>
        public ActionResult IndexOpen(string sortOrder, string currentFilter,
                                string searchString,
                                int? page)
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "4"))
                {
                    // The cast assumes the injected repository is the Entity Framework one. Any
                    // other type throws, which the catch turns into a logout.
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();

                    ViewBag.CurrentSort = sortOrder;
                    // Passes the current sort key to the view, or an empty string when none was
                    // given.
                    ViewBag.NameSortParm = string.IsNullOrEmpty(sortOrder) ? "" : sortOrder;

                    // Include loads room, order and user together with each admission, so the view
                    // can show them without extra queries.
                    var ingress = db.Ingres.Include(i => i.Habitacio).Include(i => i.Ordre)
                        .Include(i => i.Usuari);
                    // An admission with a null DataFi is still open.
                    ingress = ingress.Where(s => s.DataFi == null);

                    //Busqueda
                    if (searchString != null)
                    {
                        // A new search starts again from page 1. For example, page=3 with
                        // searchString "gar" shows page 1 of the matches.
                        page = 1;
                    }
                    else
                    {
                        if (searchString == null)
                        {
                            // With no new search, the filter from the previous request
                            // (currentFilter) is kept, so paging links preserve the search.
                            searchString = currentFilter;
                        }
                    }

                    if (!String.IsNullOrEmpty(searchString))
                    {
                        // Converting both sides to upper case makes the match ignore case. For
                        // example, "gar" matches a first name or either surname that contains
                        // "GAR".
                        ingress = ingress.Where(s =>
                            s.Ordre.Pacient.Nom.ToUpper().Contains(searchString.ToUpper())
                        || s.Ordre.Pacient.Cognom1.ToUpper().Contains(searchString.ToUpper())
                        || s.Ordre.Pacient.Cognom2.ToUpper().Contains(searchString.ToUpper()));
                    }

                    // Every branch sorts ascending, and unknown or missing keys fall back to
                    // ID_Ingres. Entity Framework must have an ordering before PagedList can skip
                    // rows, so the default case is needed.
                    switch (sortOrder)
                    {
                        case "ID_Ingres":
                            ingress = ingress.OrderBy(s => s.ID_Ingres);
                            break;
                        case "ID_Pacient":
                            ingress = ingress.OrderBy(s => s.Ordre.ID_Pacient);
                            break;
                        case "ID_Habitacio":
                            ingress = ingress.OrderBy(s => s.ID_Habitacio);
                            break;
                        default:
                            ingress = ingress.OrderBy(s => s.ID_Ingres);
                            break;
                    }

                    int pageSize = 10;
                    // Pages are numbered from 1. Page 2 of size 10 holds items 11 to 20 of the
                    // sorted result.
                    int pageNumber = (page ?? 1);

                    // ToPagedList runs the query for just the requested page and counts the total
                    // matches.
                    return View(ingress.ToPagedList(pageNumber, pageSize));
                }
                else
                {
                    // Reached when the session lacks the permission checked above.
                    return RedirectToAction("Logout", "Account");
                }
            }
            catch (Exception e)
            {
                ViewBag.Message = "Error no controlat";
                // Stores the message so it can be read after the redirect, since ViewBag does not
                // survive one.
                Session["ErrorMes"] = e.Message;
                return RedirectToAction("Logout", "Account");
            }
        }

        //
        // GET: /Ingres/

        public ActionResult Index(string sortOrder, string currentFilter,
                                string searchString,
                                int? page)
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "4"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();

                    ViewBag.CurrentSort = sortOrder;
                    ViewBag.NameSortParm = string.IsNullOrEmpty(sortOrder) ? "" : sortOrder;

                    // Unlike IndexOpen, this query keeps closed admissions as well, so it lists
                    // every admission.
                    var ingress = db.Ingres.Include(i => i.Habitacio).Include(i => i.Ordre)
                        .Include(i => i.Usuari);
                    

                    //Busqueda
                    if (searchString != null)
                    {
                        // A new search resets paging to the first page of its results.
                        page = 1;
                    }
                    else
                    {
                        if (searchString == null)
                        {
                            // With no new search, the earlier filter passed back by the view is
                            // kept.
                            searchString = currentFilter;
                        }
                    }

                    // An empty or null filter leaves the query unfiltered.
                    if (!String.IsNullOrEmpty(searchString))
                    {
                        // A case-insensitive substring match on the patient's first name and both
                        // surnames, reached through the admission's order.
                        ingress = ingress.Where(s =>
                            s.Ordre.Pacient.Nom.ToUpper().Contains(searchString.ToUpper())
                        || s.Ordre.Pacient.Cognom1.ToUpper().Contains(searchString.ToUpper())
                        || s.Ordre.Pacient.Cognom2.ToUpper().Contains(searchString.ToUpper()));
                    }

                    // Sorts ascending by the chosen column, with ID_Ingres as the default.
                    // PagedList needs this ordering to page the query.
                    switch (sortOrder)
                    {
                        case "ID_Ingres":
                            ingress = ingress.OrderBy(s => s.ID_Ingres);
                            break;
                        case "ID_Pacient":
                            ingress = ingress.OrderBy(s => s.Ordre.ID_Pacient);
                            break;
                        case "ID_Habitacio":
                            ingress = ingress.OrderBy(s => s.ID_Habitacio);
                            break;
                        default:
                            ingress = ingress.OrderBy(s => s.ID_Ingres);
                            break;
                    }

                    int pageSize = 10;
                    // A missing page number means the first page.
                    int pageNumber = (page ?? 1);

                    return View(ingress.ToPagedList(pageNumber, pageSize));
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

        //
        // GET: /Ingres/Details/5

        public ActionResult Details(int id = 0)
        {
            // id falls back to 0 when the URL gives none.
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "4"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                    // Find returns null when no admission has this key, which leads to a 404
                    // response.
                    Ingres ingres = db.Ingres.Find(id);
                    if (ingres == null)
                    {
                        return HttpNotFound();
                    }
                    return View(ingres);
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

        //
        // GET: /Ingres/Create

        public ActionResult Create(string id = "")
        {
            // id is the order the new admission belongs to, passed as text in the URL.
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "4"))
                {
                    // Without an order there is nothing to admit, so the user goes back to the
                    // patient list.
                    if (id != "")
                    {
                        db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();

                        // Looks up the logged-in user by name. First() throws when no user
                        // matches, which ends in a logout through the catch.
                        var usuari = (from a in db.Usuari where a.NomUsuari == User.Identity.Name select a).First();

                        // Convert.ToInt32 throws on non-numeric text, which is also handled by the
                        // catch.
                        Ordre ordre = db.Ordre.Find(Convert.ToInt32(id));
                        //Afegim informació per defecte a Viewbag
                        ViewBag.IDUsuari = usuari.ID_Usuari;
                        // Default values for the form: the current user, the chosen order and the
                        // current time as the start date.
                        ViewBag.IDOrdre = id;
                        ViewBag.DataInici = DateTime.Now.ToString();
                        //Comprovacio habitacioLliure
                        var habitacio = db.Habitacio.Where(h => ! (db.Ingres.Any(i => (h.ID_Habitacio == i.ID_Habitacio) && i.DataFi == null)));
                        // The new admission needs a free room. When there is none, the user is
                        // sent back with an error instead of seeing the form.
                        if(habitacio.Count() > 0)
                        {
                            // The first free room is preselected, but the dropdown built next
                            // lists every room, occupied ones included.
                            ViewBag.IDHabitacio = habitacio.First().ID_Habitacio;
                            ViewBag.ID_Habitacio = new SelectList(db.Habitacio, "ID_Habitacio", "Descripcio", habitacio.First().ID_Habitacio);
                            ViewBag.ID_Ordre = new SelectList(db.Ordre, "ID_Ordre", "ID_Ordre", id);
                            ViewBag.ID_Usuari = new SelectList(db.Usuari, "ID_Usuari", "NomUsuari", usuari.ID_Usuari);
                            return View();
                        }
                        else
                        {
                            // Stored in Session so the patient list can show it after the
                            // redirect.
                            Session["Error"] = "No queden habitacions lliures";
                            return RedirectToAction("Index", "Pacient");
                        }
                    }
                    else
                    {
                        return RedirectToAction("Index", "Pacient");
                    }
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

        //
        // POST: /Ingres/Create

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create(Ingres ingres)
        {
            // Adds the posted admission only when it passes validation and the patient has no open
            // admission.
            try
            {
                // db is assigned before the permission check because isAdmitted, called below,
                // reads it.
                db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                if (Auxiliar.Auxiliar.is_Authorized(Session, "4"))
                {
                    // Sends the posted values back to the view so the form can be shown again if
                    // saving is refused.
                    ViewBag.IDUsuari = ingres.ID_Usuari;
                    ViewBag.IDOrdre = ingres.ID_Ordre;
                    ViewBag.DataInici = ingres.DataInici.ToString();
                    ViewBag.IDHabitacio = ingres.ID_Habitacio;

                    // && short-circuits, so isAdmitted runs only on a valid model. It also returns
                    // true on any error, so a failed check blocks the insert.
                    if (ModelState.IsValid && (!isAdmitted(ingres)))
                    {
                        db.Ingres.Add(ingres);
                        db.SaveChanges();
                        return RedirectToAction("Index");
                    }

                    // The dropdowns are rebuilt because they are not posted back with the form.
                    ViewBag.ID_Habitacio = new SelectList(db.Habitacio, "ID_Habitacio", "Descripcio", ingres.ID_Habitacio);
                    ViewBag.ID_Ordre = new SelectList(db.Ordre, "ID_Ordre", "ID_Ordre", ingres.ID_Ordre);
                    ViewBag.ID_Usuari = new SelectList(db.Usuari, "ID_Usuari", "NomUsuari", ingres.ID_Usuari);
                    // Added on every path that did not save, including plain validation failures,
                    // so this message always appears with the form.
                    ModelState.AddModelError("", "El pacient ja es troba ingressat");
                    return View(ingres);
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

        //
        // GET: /Ingres/Edit/5

        public ActionResult Edit(int id = 0)
        {
            try
            {
                db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                if (Auxiliar.Auxiliar.is_Authorized(Session, "4"))
                {
                    // Find returns null when no admission has this id, and the action then answers
                    // 404.
                    Ingres ingres = db.Ingres.Find(id);

                    if (ingres == null)
                    {
                        return HttpNotFound();
                    }

                    // Fills the form's default values from the stored admission.
                    ViewBag.IDUsuari = ingres.ID_Usuari;
                    ViewBag.IDOrdre = ingres.ID_Ordre;
                    ViewBag.DataInici = ingres.DataInici.ToString();
                    ViewBag.IDHabitacio = ingres.ID_Habitacio;

                    ViewBag.ID_Habitacio = new SelectList(db.Habitacio, "ID_Habitacio", "Descripcio", ingres.ID_Habitacio);
                    ViewBag.ID_Ordre = new SelectList(db.Ordre, "ID_Ordre", "ID_Ordre", ingres.ID_Ordre);
                    ViewBag.ID_Usuari = new SelectList(db.Usuari, "ID_Usuari", "NomUsuari", ingres.ID_Usuari);
                    // Offers the current time to the view as the end date.
                    ViewBag.DATA_FI = DateTime.Now;
                    return View(ingres);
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

        //
        // POST: /Ingres/Edit/5

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit(Ingres ingres)
        {
            try
            {
                db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                if (Auxiliar.Auxiliar.is_Authorized(Session, "4"))
                {
                    // Keeps the posted values in ViewBag so the form can be shown again with them.
                    ViewBag.IDUsuari = ingres.ID_Usuari;
                    ViewBag.IDOrdre = ingres.ID_Ordre;
                    ViewBag.DataInici = ingres.DataInici.ToString();
                    ViewBag.IDHabitacio = ingres.ID_Habitacio;
                    ViewBag.DATA_FI = DateTime.Now;
                    if (ModelState.IsValid)
                    {
                        // Marking the posted object as Modified makes SaveChanges write every
                        // mapped column from the posted values, not just the fields that changed.
                        db.Entry(ingres).State = EntityState.Modified;
                        db.SaveChanges();
                        return RedirectToAction("Index");
                    }
                    // Reached only when validation fails; the dropdowns are rebuilt for the form
                    // shown again.
                    ViewBag.ID_Habitacio = new SelectList(db.Habitacio, "ID_Habitacio", "Descripcio", ingres.ID_Habitacio);
                    ViewBag.ID_Ordre = new SelectList(db.Ordre, "ID_Ordre", "ID_Ordre", ingres.ID_Ordre);
                    ViewBag.ID_Usuari = new SelectList(db.Usuari, "ID_Usuari", "NomUsuari", ingres.ID_Usuari);
                    return View(ingres);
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

        //
        // GET: /Ingres/Delete/5

        public ActionResult Delete(int id = 0)
        {
            try
            {
                db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                if (Auxiliar.Auxiliar.is_Authorized(Session, "4"))
                {
                    // Loads the admission so the confirmation page can show it before deletion.
                    Ingres ingres = db.Ingres.Find(id);
                    if (ingres == null)
                    {
                        return HttpNotFound();
                    }
                    return View(ingres);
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

        //
        // POST: /Ingres/Delete/5

        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(int id)
        {
            try
            {
                db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                if (Auxiliar.Auxiliar.is_Authorized(Session, "4"))
                {
                    Ingres ingres = db.Ingres.Find(id);
                    if (ingres == null)
                    {
                        return HttpNotFound();
                    }
                    // Remove only stages the deletion; SaveChanges below writes it.
                    db.Ingres.Remove(ingres);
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
        /// Tells whether the patient behind the admission's order already has an open admission. It
        /// uses the db field, so the caller must assign it first.
        /// </summary>
        public bool isAdmitted(Ingres ingres_)
        {
            var isAdmitted = false;
            try
            {
                // Starts from all admissions, then narrows to the open ones for the same patient.
                var ingress = db.Ingres.Include(i => i.Habitacio).Include(i => i.Ordre)
                       .Include(i => i.Usuari);

                // Finds the order of the admission being created to learn which patient it is for.
                var ordre = db.Ordre.Find(ingres_.ID_Ordre);
                ingress = ingress.Where(s => s.DataFi == null);
                // Matches through each admission's order, so any open admission for that patient
                // counts, even one under another order. For example, if patient 7 has an open
                // admission under order 12, a new admission under order 15 for patient 7 gives a
                // count of 1, so the result is true.
                ingress = ingress.Where(i => i.Ordre.ID_Pacient == ordre.ID_Pacient);

                if (ingress.Count() > 0)
                {
                    isAdmitted = true;
                }
                else
                {
                    isAdmitted = false;
                }
            }
            catch (Exception)
            {
                // Any failure, including db still being null, is treated as already admitted, so
                // Create POST refuses to save.
                return true;
            }
            
            return isAdmitted;
        }

        /// <summary>
        /// Releases the Entity Framework context when MVC disposes the controller.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                // Fetches the context again from the repository rather than relying on db, which
                // is null when no action assigned it.
                db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                db.Dispose();
            }
            catch
            { }
            // Errors during disposal are swallowed above, so this base call always runs.
            base.Dispose(disposing);
        }
    }
}

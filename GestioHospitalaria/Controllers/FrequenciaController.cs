/*
 * Serves the list, detail, create, edit and delete pages for Frequencia records in an ASP.NET MVC
 * app. Each routed action first passes the session through two Auxiliar.is_Authorized checks. It
 * then casts the injected repository to EntityGestioHospitalariaManagerRepository, stores its
 * getDB() context in the db field, and queries or saves through that context. A denied check or
 * any exception sends the user to Account/Logout, and an exception's message is left in
 * Session["ErrorMes"]. The *Test methods work only through the repository interface and are marked
 * NonAction, so MVC routing never reaches them, and Dispose fetches the context again to release
 * it.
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
    public class FrequenciaController : Controller
    {
        /// <summary>
        /// Context used by the routed actions; each action reassigns it from the repository before
        /// use, and Dispose releases it.
        /// </summary>
        private BD_GestioHospitalariaEntities db;
        /// <summary>
        /// The constructor's only dependency. The test methods call it directly, while every other
        /// method reaches the context by casting it, which throws InvalidCastException if a
        /// different implementation is injected.
        /// </summary>
        private IGestioHospitalariaRepository _repository;
        public FrequenciaController(IGestioHospitalariaRepository repository)
        {
            _repository = repository;
        }

        // Llistat dades compleix el patró MVC

        [NonAction]
        public ViewResult IndexListTest()
        {
            // NonAction keeps MVC from routing this, so it runs only when called from code, such
            // as a test that inspects the returned ViewResult.
            ViewBag.Message = "Index List Test";
            return View("IndexListTest", _repository.GetAllFrequencia());
        }

        //Obrir la pàgina d'alta (CRUD)

        [NonAction]
        public ActionResult CreateTest()
        {
            ViewBag.Message = "Entrada Creació";
            return View("CreateTest");
        }

        //Alta de dades compleix el patró MVC

        [HttpPost]
        [ValidateAntiForgeryToken]
        [NonAction]
        public ActionResult CreateTest(Frequencia Frequencia)
        {
            // A valid model is added and saved, then the browser is redirected to the test list;
            // an invalid model or a thrown exception both fall through to redisplay the form.
            try
            {
                if (ModelState.IsValid)
                {
                    _repository.CreateNewFrequencia(Frequencia);
                    _repository.SaveChanges();

                    return RedirectToAction("IndexListTest");
                }
            }
            catch (Exception ex)
            {
                // The empty key makes this a model-level error, shown by a validation summary
                // rather than beside a field.
                ModelState.AddModelError("", ex);
                ViewBag.Message = "Error en la creació";
            }
            // Set again here so the invalid-model path, which skips the catch, shows the same
            // message as the exception path.
            ViewBag.Message = "Error en la creació";
            return View(Frequencia);
        }

        //Obrir la pàgina d'edició (CRUD)

        [NonAction]
        public ActionResult EditTest(int id)
        {
            Frequencia Frequencia = _repository.GetFrequenciaByID(id);
            ViewBag.Message = "Entrada Edició";
            return View(Frequencia);
        }

        //Edició de dades compleix el patró MVC

        [HttpPost]
        [ValidateAntiForgeryToken]
        [NonAction]
        public ActionResult EditTest(Frequencia Frequencia)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    // The edit is done as delete-by-ID followed by create with the posted object,
                    // both committed by the single SaveChanges; how the two calls combine is up to
                    // the repository implementation.
                    _repository.DeleteFrequencia(Frequencia.ID_Frequencia);
                    _repository.CreateNewFrequencia(Frequencia);                    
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
            return View(Frequencia);
        }

        //Obrir la pàgina d'esborrar (CRUD)

        [NonAction]
        public ActionResult DeleteTest(int id)
        {
            Frequencia Frequencia = _repository.GetFrequenciaByID(id);
            ViewBag.Message = "Eliminació";
            return View(Frequencia);
        }

        //Esborrar de dades compleix el patró MVC

        [HttpPost]
        [NonAction]
        public ActionResult DeleteTest(Frequencia Frequencia)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    // Only ID_Frequencia from the posted object is used here; the other posted
                    // fields matter only for validation and for redisplay.
                    _repository.DeleteFrequencia(Frequencia.ID_Frequencia);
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
            return View(Frequencia);
        }

        // Llistat de dades amb la verificació de l'usuari autenticat i control d'errors

        public ActionResult Index(string sortOrder, string currentFilter, string searchString, int? page)
        {
            try
            {
                // Either check passing is enough; when both fail, the user is logged out rather
                // than shown an error page.
                if (Auxiliar.Auxiliar.is_Authorized(Session, "2") || Auxiliar.Auxiliar.is_Authorized(Session, "3"))
                {

                        // The cast exposes the Entity Framework context, so the list starts as an
                        // IQueryable. Filtering, sorting and paging are composed onto it and run
                        // as one database query when ToPagedList enumerates it.
                        db = ((EntityGestioHospitalariaManagerRepository)(_repository)).getDB();

                        ViewBag.CurrentSort = sortOrder;
                        IQueryable<Frequencia> Frequencia_List = from s in db.Frequencia
                                                                  select s;
                        // Echoes the current sort key back to the view, with null turned into an
                        // empty string.
                        ViewBag.NameSortParm = String.IsNullOrEmpty(sortOrder) ? "" : sortOrder;

                        // A non-null searchString means a new search was submitted, so paging
                        // restarts at page 1. Otherwise the filter carried by paging links in
                        // currentFilter is reused. An empty submitted search still resets the page
                        // but adds no filter.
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

                            // Upper-casing both sides makes the match case-insensitive: a search
                            // for "abc" keeps a row whose Descripcio is "xABCy".
                            Frequencia_List =
                                Frequencia_List.Where(
                                    s =>
                                        s.Descripcio.ToUpper().Contains(searchString.ToUpper()));
                            
                        }

                        // "Unitat" sorts by Descripcio, while "ID_Frequencia", null and any
                        // unknown key sort by ID_Frequencia. An ordering is always applied because
                        // Entity Framework requires one before the Skip and Take that paging uses.
                        switch (sortOrder)
                        {
                            case "ID_Frequencia":
                                Frequencia_List = Frequencia_List.OrderBy(s => s.ID_Frequencia);
                                break;
                            case "Unitat":
                                Frequencia_List = Frequencia_List.OrderBy(s => s.Descripcio);
                                break;
                            default:
                                Frequencia_List = Frequencia_List.OrderBy(s => s.ID_Frequencia);
                                break;
                        }

                        // With ten rows per page, page 3 shows rows 21 to 30 of the filtered,
                        // sorted list; a missing page number means page 1.
                        int pageSize = 10;
                        int pageNumber = (page ?? 1);
                        return View(Frequencia_List.ToPagedList(pageNumber, pageSize));
                }

                return RedirectToAction("Logout", "Account");

            }
            catch (Exception ex)
            {
                ViewBag.Message = "Error no controlat";
                // The exception message is kept in the session so it survives the redirect to
                // Logout.
                Session["ErrorMes"] = ex.Message;
                return RedirectToAction("Logout", "Account");
            }
        }

        // GET: /Frequencia/Details/5

        // Detalls de les dades amb la verificació de l'usuari autenticat i control d'errors

        public ActionResult Details(int id = 0)
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "2") || Auxiliar.Auxiliar.is_Authorized(Session, "3"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)(_repository)).getDB();

                    // Find looks the key up among the context's tracked entities before querying
                    // the database. The default id of 0 applies when the URL has no id, and an id
                    // with no matching row gives a 404.
                    Frequencia frequencia = db.Frequencia.Find(id);
                    if (frequencia == null)
                    {
                        return HttpNotFound();
                    }
                    return View(frequencia);
                }
                return RedirectToAction("Logout", "Account");
            }
            catch (Exception ex)
            {
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = ex.Message;
                return RedirectToAction("Logout", "Account");
            }
        }

        // GET: /Frequencia/Create

        // Obrir la pàgina de creació amb la verificació de l'usuari autenticat i control d'errors


        public ActionResult Create()
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "2") || Auxiliar.Auxiliar.is_Authorized(Session, "3"))
                {

                    // The context is not used here, but the cast still runs, so a repository of
                    // another type ends in logout through the catch.
                    db = ((EntityGestioHospitalariaManagerRepository)(_repository)).getDB();

                    return View();
                }
                return RedirectToAction("Logout", "Account");
            }
            catch (Exception ex)
            {
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = ex.Message;
                return RedirectToAction("Logout", "Account");
            }
        }

        // POST: /Frequencia/Create

 // Creació amb la verificació de l'usuari autenticat i control d'errors

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create(Frequencia frequencia)
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "2") || Auxiliar.Auxiliar.is_Authorized(Session, "3"))
                {

                    db = ((EntityGestioHospitalariaManagerRepository)(_repository)).getDB();

                    // When validation fails, the form is redisplayed with the posted values; on
                    // success the new row is inserted and the browser returns to the list.
                    if (ModelState.IsValid)
                    {
                        db.Frequencia.Add(frequencia);
                        db.SaveChanges();
                        return RedirectToAction("Index");
                    }

                    return View(frequencia);
                }
                return RedirectToAction("Logout", "Account");
            }
            catch (Exception ex)
            {
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = ex.Message;
                return RedirectToAction("Logout", "Account");
            }

        }

        // GET: /Frequencia/Edit/5

 // Obrir la pàgina d'edició amb la verificació de l'usuari autenticat i control d'errors
        public ActionResult Edit(int id = 0)
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "2") || Auxiliar.Auxiliar.is_Authorized(Session, "3"))
                {

                    db = ((EntityGestioHospitalariaManagerRepository)(_repository)).getDB();

                    Frequencia frequencia = db.Frequencia.Find(id);
                    if (frequencia == null)
                    {
                        return HttpNotFound();
                    }
                    return View(frequencia);
                }
                return RedirectToAction("Logout", "Account");
            }
            catch (Exception ex)
            {
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = ex.Message;
                return RedirectToAction("Logout", "Account");
            }
        }

        // POST: /Frequencia/Edit/5

 // Edició amb la verificació de l'usuari autenticat i control d'errors

        [ValidateAntiForgeryToken]
        [HttpPost]
        public ActionResult Edit(Frequencia frequencia)
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "2") || Auxiliar.Auxiliar.is_Authorized(Session, "3"))
                {

                    db = ((EntityGestioHospitalariaManagerRepository)(_repository)).getDB();

                    if (ModelState.IsValid)
                    {
                        // Marking the posted object Modified attaches it and makes SaveChanges
                        // write every mapped column from the form values, keyed by ID_Frequencia,
                        // so the form has to post all fields including the key.
                        db.Entry(frequencia).State = System.Data.Entity.EntityState.Modified;
                        db.SaveChanges();
                        return RedirectToAction("Index");
                    }

                    return View(frequencia);
                }
                return RedirectToAction("Logout", "Account");
            }
            catch (Exception ex)
            {
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = ex.Message;
                return RedirectToAction("Logout", "Account");
            }
        }

        // GET: /Frequencia/Delete/5

        // Obrir la pàgina d'esborrar amb la verificació de l'usuari autenticat i control d'errors

        public ActionResult Delete(int id = 0)
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "2") || Auxiliar.Auxiliar.is_Authorized(Session, "3"))
                {

                    db = ((EntityGestioHospitalariaManagerRepository)(_repository)).getDB();

                    // Shows the confirmation page only; nothing is removed until the POST action
                    // below.
                    Frequencia frequencia = db.Frequencia.Find(id);
                    if (frequencia == null)
                    {
                        return HttpNotFound();
                    }
                    return View(frequencia);
                }

                return RedirectToAction("Logout", "Account");
            }
            catch (Exception ex)
            {
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = ex.Message;
                return RedirectToAction("Logout", "Account");
            }
        }

        // POST: /Frequencia/Delete/5

        //Esborrar amb la verificació de l'usuari autenticat i control d'errors

        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(int id)
        {
            // ActionName("Delete") routes POST /Frequencia/Delete/5 here. A distinct C# name is
            // needed because the GET Delete already takes a single int, so the two signatures
            // would clash.
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "2") || Auxiliar.Auxiliar.is_Authorized(Session, "3"))
                {

                    db = ((EntityGestioHospitalariaManagerRepository)(_repository)).getDB();

                    // The row is loaded first because Remove works on an entity the context
                    // tracks; an ID with no row returns 404 instead.
                    Frequencia frequencia = db.Frequencia.Find(id);
                    if (frequencia == null)
                    {
                        return HttpNotFound();
                    }
                    db.Frequencia.Remove(frequencia);
                    db.SaveChanges();
                    return RedirectToAction("Index");
                }
                return RedirectToAction("Logout", "Account");

            }
            catch (Exception ex)
            {
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = ex.Message;
                return RedirectToAction("Logout", "Account");
            }

        }

        /// <summary>
        /// Fetches the context through the same cast the actions use and disposes it. Any
        /// exception, including a failed cast, is swallowed, so base.Dispose always runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                db = ((EntityGestioHospitalariaManagerRepository)(_repository)).getDB();
                db.Dispose();
            }
            catch
            {
            }
            base.Dispose(disposing);
        }
    }
}

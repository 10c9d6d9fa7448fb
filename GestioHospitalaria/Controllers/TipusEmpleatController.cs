/*
 * Serves the screens that list, search, sort, page, show, create, edit and delete TipusEmpleat
 * records. Each routed action first asks Auxiliar.is_Authorized to accept the session for "1",
 * then gets the Entity Framework context by casting the injected repository to
 * EntityGestioHospitalariaManagerRepository and calling getDB. Any exception stores its message in
 * Session["ErrorMes"] and redirects to Account/Logout. The "Test" actions are marked NonAction, so
 * MVC does not route them, and they work through repository methods instead of the context. Rows
 * with ID_TipusEmpleat of 4 or less are refused for edit and delete, and Dispose fetches the
 * context once more to dispose it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using GestioHospitalaria.Models;
using PagedList;
using System.Data;

namespace GestioHospitalaria.Controllers
{
    
    public class TipusEmpleatController : Controller
    {
        /// <summary>
        /// Context shared by the actions and Dispose; it stays null until an action or Dispose
        /// assigns it from the repository, and each routed action reassigns it before use.
        /// </summary>
        private BD_GestioHospitalariaEntities db = null;
        /// <summary>
        /// The routed actions and Dispose need this to be an
        /// EntityGestioHospitalariaManagerRepository; any other implementation makes the cast throw
        /// InvalidCastException, which the actions catch and turn into a logout.
        /// </summary>
        private IGestioHospitalariaRepository _repository;

        /// <summary>
        /// There is no parameterless constructor, so MVC can only build this controller if
        /// something registered supplies the IGestioHospitalariaRepository.
        /// </summary>
        public TipusEmpleatController(IGestioHospitalariaRepository repository)
        {
            this._repository = repository;
        }

        //GET:/TipusEmpleat/IndexListTest                                               CONSULTA TOTS ELS TIPUSEMPLEAT (LIST)
        [NonAction]
        public ViewResult IndexListTest()
        {
            ViewBag.Message = "Index List Test";
            // Renders the view named "IndexListTest" explicitly, with every record the repository
            // returns as the model.
            return View("IndexListTest", _repository.GetAllTipusEmpleat());
        }

        //GET:/TipusEmpleat/CreateTest                                               CONSULTA CREACIO TIPUSEMPLEAT
        [NonAction]
        public ActionResult CreateTest()
        {
            ViewBag.Message = "Entrada Creació";
            return View("CreateTest");  //PASSA EL NOM DE LA VIEW COM A PARÀMETRE           
        }

        //Post: /TipusEmpleat/CreateTest                                             CREA TIPUSEMPLEAT
        [HttpPost]
        [ValidateAntiForgeryToken]
        [NonAction]
        public ActionResult CreateTest(TipusEmpleat TipusEmpleat)
        {
            try
            {
                //Si el model d'entrada no te cap error fes
                if (ModelState.IsValid)
                {
                    // CreateNewTipusEmpleat only stages the row; nothing reaches the database
                    // until SaveChanges runs.
                    _repository.CreateNewTipusEmpleat(TipusEmpleat);
                    _repository.SaveChanges();
      
                    return RedirectToAction("IndexListTest");
                }

            }
            catch (Exception e)
            {
                // The empty key makes this a model-level error, so it shows in a validation
                // summary rather than next to one field.
                ModelState.AddModelError("", e);//RECOLLITEM EL ERROR AMB "E" LO GUARDEM EN EL MODEL AMB NANOSERROR "" I EL PASSEM A LA VIEW
                ViewBag.Message = "Error en la creació";
            }

            // Set here as well as in the catch because this line is also reached when ModelState
            // is invalid and no exception was thrown.
            ViewBag.Message = "Error en la creació";
            // Re-renders the form with the submitted values so the user can correct them.
            return View(TipusEmpleat);
        }

        

        //GET:/TipusEmpleat/EditTest/5                                               CONSULTA MODIFICACIO TIPUSEMPLEAT
        [NonAction]
        public ActionResult EditTest(int id)
        {
            // Passes whatever GetTipusEmpleatByID returns straight to the view, with no not-found
            // check.
            TipusEmpleat TipusEmpleat = _repository.GetTipusEmpleatByID(id);
            ViewBag.Message = "Entrada Edició";
            return View(TipusEmpleat);
        }

        //Post: /TipusEmpleat/EditTest/5                                             MODIFICA TipusEmpleat
        [HttpPost]
        [ValidateAntiForgeryToken]
        [NonAction]
        public ActionResult EditTest(TipusEmpleat TipusEmpleat)
        {
            try
            {
                //Si el model d'entrada no te cap error fes
                if (ModelState.IsValid)
                {
                    //ELIMINA EL MODEL I EL VOL A CREAR
                    _repository.DeleteTipusEmpleat(TipusEmpleat.ID_TipusEmpleat);    //BORRA EL TIPUSEMPLEAT AMB ID = TipusEmpleat.ID_TipusEmpleat

                    // The edit is done as a delete of the stored row followed by a create from the
                    // posted values, with one SaveChanges after both steps.
                    _repository.CreateNewTipusEmpleat(TipusEmpleat);
                    //FI                      

                    _repository.SaveChanges(); //GUARDA CANVIS BD                 

                    return RedirectToAction("IndexListTest");

                }
            }
            catch (Exception e)
            {
                ModelState.AddModelError("", e); //RECOLLIM EL ERROR AMB "E" LO GUARDEM EN EL MODEL AMB NANOSERROR "" I EL PASSEM A LA VIEW
                ViewBag.Message = "Error en la Edició";
            }

            // Reached after a caught exception or an invalid model; either way the form is shown
            // again with the posted object.
            ViewBag.Message = "Error en la Edició";
            return View(TipusEmpleat);
        }


        //GET:/TipusEmpleat/DeleteTest/5                                                CONSULTA ELIMINACIO TIPUSEMPLEAT
        [NonAction]
        public ActionResult DeleteTest(int id)
        {
            TipusEmpleat TipusEmpleat = _repository.GetTipusEmpleatByID(id);
            ViewBag.Message = "Eliminació";
            return View(TipusEmpleat);
        }

        //POST: /TipusEmpleat/DeleteTest/5                                            ELIMINA TIPUSEMPLEAT
        [HttpPost]
        [NonAction]
        public ActionResult DeleteTest(TipusEmpleat TipusEmpleat)
        {
            try
            {
                //Si el model d'entrada no te cap error fes
                if (ModelState.IsValid)
                {
                    // Only the posted ID is used; the other posted fields play no part in the
                    // delete.
                    _repository.DeleteTipusEmpleat(TipusEmpleat.ID_TipusEmpleat);    //BORRA EL TIPUSEMPLEAT AMB ID = ID_TipusEmpleat

                    _repository.SaveChanges(); //GUARDA CANVIS BD                 

                    return RedirectToAction("IndexListTest");

                }
            }
            catch (Exception e)
            {
                ModelState.AddModelError("", e); //RECOLLIM EL ERROR AMB "E" LO GUARDEM EN EL MODEL AMB NANOSERROR "" I EL PASSEM A LA VIEW
                ViewBag.Message = "Error en l'eliminació";
            }

            ViewBag.Message = "Error en l'eliminació";
            return View(TipusEmpleat);
        }

        // GET: /TipusEmpleat/

        
        public ActionResult Index(string sortOrder, string currentFilter, string searchString, int? page)
        {
            try
            {
                // If the session is not accepted for "1", the user is sent to Account/Logout
                // without running any query.
                if (GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "1"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();

                    ViewBag.CurrentSort = sortOrder;
                    // Passes the sort key back to the view, turning a null key into "".
                    ViewBag.NameSortParm = String.IsNullOrEmpty(sortOrder) ? "" : sortOrder;

                    // Deferred IQueryable; the filter and ordering below are added to it, and
                    // nothing runs against the database until ToPagedList.
                    var TipusEmpleatlist = db.TipusEmpleat.Select(s => s);

                    // A new search string means the user has just searched, so paging restarts at
                    // 1 (for example, on page 3 typing "inf" shows page 1 of the matches). With no
                    // new string, as on paging or sort links, the previous filter from
                    // currentFilter is kept.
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
                        // Upper-casing both sides makes the match case-insensitive, so "inf" and
                        // "INF" select the same rows.
                        TipusEmpleatlist = TipusEmpleatlist.Where(s => s.Descripcio.ToUpper().Contains(searchString.ToUpper()));
                    }
                    // "Descripcio" sorts by description; "ID_TipusEmpleat", null and any other
                    // value sort by ID. An ordering must be applied on every path because LINQ to
                    // Entities only supports the Skip that paging uses on sorted input.
                    switch (sortOrder)
                    {
                        case "ID_TipusEmpleat":
                            TipusEmpleatlist = TipusEmpleatlist.OrderBy(s => s.ID_TipusEmpleat);
                            break;

                        case "Descripcio":
                            TipusEmpleatlist = TipusEmpleatlist.OrderBy(s => s.Descripcio);
                            break;

                        default:
                            TipusEmpleatlist = TipusEmpleatlist.OrderBy(s => s.ID_TipusEmpleat);
                            break;
                    }

                    int pageSize = 10; //ELS NOSTRES RECORDS SERAN PAGINATS 10 EN 10
                    // A missing page number means the first page.
                    int pageNumber = (page ?? 1); //VA A QUINA PAGINA ESTÀ

                    // ToPagedList counts the matching rows and fetches one page; for example, page
                    // 3 with size 10 skips 20 rows and shows rows 21 to 30.
                    return View(TipusEmpleatlist.ToPagedList(pageNumber, pageSize));
                }
                else
                {
                    return RedirectToAction("Logout", "Account");
                }
                
            }
            catch (Exception e)
            {
                ViewBag.Message = "Error no controlat";
                // Saved in Session so the message is still available after the redirect to Logout.
                Session["ErrorMes"] = e.Message;
                return RedirectToAction("Logout", "Account");
            }

        }

        // GET: /TipusEmpleat/Details/5

        public ActionResult Details(int id = 0)
        {
            try
            {
                if (GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "1"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();

                    // Find looks up by primary key; when no row has that key (for example, id left
                    // at its default of 0 and no row with key 0), the action returns 404.
                    TipusEmpleat tipusempleat = db.TipusEmpleat.Find(id);

                    if (tipusempleat == null)
                    {
                        return HttpNotFound();
                    }
                    return View(tipusempleat);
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

        // GET: /TipusEmpleat/Create

        public ActionResult Create()
        {
            try
            {
                if (GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "1"))
                {
                    // The empty form needs no data; only the authorization check and the context
                    // lookup run before the view.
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

        // POST: /TipusEmpleat/Create

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create(TipusEmpleat tipusempleat)
        {
            try
            {
                if (GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "1"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();

                    if (ModelState.IsValid)
                    {
                        // The posted object is inserted as a new row, and SaveChanges writes it
                        // before the redirect to the list.
                        db.TipusEmpleat.Add(tipusempleat);
                        db.SaveChanges();
                        return RedirectToAction("Index");
                    }

                    // Invalid input re-renders the form with the posted values and their
                    // validation messages.
                    return View(tipusempleat);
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

        // GET: /TipusEmpleat/Edit/5

        public ActionResult Edit(int id = 0)
        {
            try
            {
                if (GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "1"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();

                    // Loads the current row so the form starts from the stored values; a missing
                    // key gives 404.
                    TipusEmpleat tipusempleat = db.TipusEmpleat.Find(id);

                    if (tipusempleat == null)
                    {
                        return HttpNotFound();
                    }
                    return View(tipusempleat);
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

        // POST: /TipusEmpleat/Edit/5

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit(TipusEmpleat tipusempleat)
        {
            try
            {
                if (GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "1"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();

                    // Rows 1 to 4 are treated as reserved: a valid post for ID 7 is saved, while
                    // one for ID 3 is refused even if valid.
                    if (ModelState.IsValid && tipusempleat.ID_TipusEmpleat > 4)
                    {
                        // Attaching the posted object as Modified makes SaveChanges update every
                        // mapped column from the posted values, matched on ID_TipusEmpleat.
                        db.Entry(tipusempleat).State = System.Data.Entity.EntityState.Modified;
                        db.SaveChanges();
                        return RedirectToAction("Index");
                    }

                    else
                    {
                        // Adds the reserved-row message only for IDs of 4 or less; an invalid post
                        // for a higher ID shows just its validation errors.
                        if (tipusempleat.ID_TipusEmpleat <= 4)
                            ModelState.AddModelError("", "No es pot modificar una dada reservada del sistema");
                        return View(tipusempleat);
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

        // GET: /TipusEmpleat/Delete/5

        public ActionResult Delete(int id = 0)
        {
            try
            {
                if (GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "1"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();

                    // Shows the confirmation page for an existing row; a missing key gives 404.
                    TipusEmpleat tipusempleat = db.TipusEmpleat.Find(id);

                    if (tipusempleat == null)
                    {
                        return HttpNotFound();
                    }
                    return View(tipusempleat);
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

        // POST: /TipusEmpleat/Delete/5

        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(int id)
        {
            try
            {
                if (GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "1"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                    // Reloads the row by the posted id instead of using form values, so the delete
                    // works on the stored entity.
                    TipusEmpleat tipusempleat = db.TipusEmpleat.Find(id);

                    if (tipusempleat == null)
                    {
                        return HttpNotFound();
                    }

                    // Same reserved range as Edit: IDs 1 to 4 are never removed here.
                    if (tipusempleat.ID_TipusEmpleat > 4)
                    {
                        db.TipusEmpleat.Remove(tipusempleat);
                        db.SaveChanges();
                        return RedirectToAction("Index");
                    }
                    else
                    {
                        ModelState.AddModelError("", "No es pot esborrar una dada reservada del sistema");
                        // The default view name comes from the routed action name "Delete", so the
                        // confirmation page is shown again with the error.
                        return View(tipusempleat);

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

        protected override void Dispose(bool disposing)
        {
            try
            {
                // Gets the context from the repository again because db is still null if no action
                // ran. The empty catch means a failed cast or dispose does not stop base.Dispose
                // from running, and the context is disposed whatever the value of disposing.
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

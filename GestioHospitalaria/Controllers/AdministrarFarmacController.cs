/*
 * Serves the web pages that record, list, edit and delete drug administrations (AdministrarFarmac
 * rows) linked to a dose, a room, a medicament and a user. Every routed action first calls
 * Auxiliar.is_Authorized on the session and sends the user to Account/Logout when it fails or when
 * any exception escapes. Each routed action then fetches the Entity Framework context from the
 * injected repository into the shared db field. Before saving a create or edit, tractamentOK
 * checks the room's open admission, then the patient's matching treatment, then whether the time
 * falls near one of that treatment's scheduled doses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using GestioHospitalaria.Models;
using PagedList;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.SqlServer;
namespace GestioHospitalaria.Controllers
{
    /// <summary>
    /// MVC controller; the actions marked NonAction are not reachable by routing and only go
    /// through the repository abstraction, while the routed actions query the context directly.
    /// </summary>
    public class AdministrarFarmacController : Controller
    {
        /// <summary>
        /// Reassigned at the start of each routed action, in tractamentOK and in Dispose, always
        /// from the same repository, so it holds that repository's context rather than a separate
        /// one.
        /// </summary>
        private BD_GestioHospitalariaEntities db;
        /// <summary>
        /// Supplied by the dependency resolver; routed actions cast it to
        /// EntityGestioHospitalariaManagerRepository, so any other implementation makes them throw
        /// InvalidCastException, which the outer catch turns into a logout.
        /// </summary>
        private IGestioHospitalariaRepository _repository;

        /// <summary>
        /// The only constructor, so the controller cannot be built without an
        /// IGestioHospitalariaRepository.
        /// </summary>
        public AdministrarFarmacController(IGestioHospitalariaRepository repository)
        {
            _repository = repository;
        }

        //list all records for test
        [NonAction]
        public ViewResult IndexListTest()
        {
            ViewBag.Message = "Index List Test";
            return View("IndexListTest", _repository.GetAllAdministrarFarmac());
        }

        //create for test
        [NonAction]
        public ActionResult CreateTest()
        {
            ViewBag.Message = "Entrada Creació";
            return View("CreateTest");
        }

        /// <summary>
        /// Validates the posted model and saves through the repository; any path that does not
        /// redirect redisplays the form with an error message, whether validation failed or the
        /// save threw.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [NonAction]
        public ActionResult CreateTest(AdministrarFarmac administrarfarmac)
        {
            try
            {
                if(ModelState.IsValid)
                {
                    _repository.CreateNewAdministrarFarmac(administrarfarmac);
                    _repository.SaveChanges();
                    return RedirectToAction("IndexListTest");
                }
            }
            catch(Exception ex)
            {
                 // Passing the exception object makes it the model error's Exception, so the error
                 // message comes from the exception.
                 ModelState.AddModelError("", ex);
                 ViewBag.Message = "Error en la creació";
            }

            ViewBag.Message = "Error en la creació";
            return View(administrarfarmac);

        }



        //edit test
        [NonAction]
        public ActionResult EditTest(int id)
        {
            AdministrarFarmac administrarfarmac = _repository.GetAdministrarFarmacByID(id);

            ViewBag.Message = "Entrada Edició";
            return View(administrarfarmac);
        }


        [HttpPost]
        [ValidateAntiForgeryToken]
        [NonAction]
        public ActionResult EditTest(AdministrarFarmac administrarFarmac)
        {

            try
            {
                if(ModelState.IsValid)
                {

                    // Replaces the row by deleting the old key and adding the posted entity, both
                    // committed by the single SaveChanges that follows.
                    _repository.DeleteAdministrarFarmac(administrarFarmac.ID_AdministrarFarmac);
                    _repository.CreateNewAdministrarFarmac(administrarFarmac);
                    _repository.SaveChanges();

                    return RedirectToAction("IndexListTest");
                }
            }
            catch(Exception ex)
            {
                ModelState.AddModelError("", ex);
                ViewBag.Message = "Error en la Edició";
            }

            ViewBag.Message = "Error en la Edició";
            return View(administrarFarmac);

        }

        //delete
        [NonAction]
        public ActionResult DeleteTest(int id)
        {

            AdministrarFarmac administrarfarmac = _repository.GetAdministrarFarmacByID(id);
            ViewBag.Message = "Eliminació";
            return View(administrarfarmac);
        }

        /// <summary>
        /// Unlike the other test posts, this one has no antiforgery attribute.
        /// </summary>
        [HttpPost]
        [NonAction]
        public ActionResult DeleteTest(AdministrarFarmac administrarFarmac)
        {
            try
            {
                if(ModelState.IsValid)
                {

                    _repository.DeleteAdministrarFarmac(administrarFarmac.ID_AdministrarFarmac);
                    _repository.SaveChanges();
                    return RedirectToAction("IndexListTest");

                }   
            }
            catch(Exception ex)
            {
                ModelState.AddModelError("", ex);
                ViewBag.Message = "Error en l'eliminació";
            }

            ViewBag.Message = "Error en l'eliminació";
            return View(administrarFarmac);

        }
        //end test

        //
        // GET: /AdministrarFarmac/

        public ActionResult Index(string sortOrder, string currentFilter, string searchString, int? page)
        {
            try
            {
                if (GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "3"))
                {
                    // The context is taken directly so the query below can use Include, which is
                    // not part of the repository interface.
                    db = ((EntityGestioHospitalariaManagerRepository)this._repository).getDB();

                    ViewBag.CurrentSort = sortOrder;
                    // Echoes the incoming sort key, or an empty string when none is given, so the
                    // view can build its sort links.
                    ViewBag.NameSortParm = string.IsNullOrEmpty(sortOrder) ? "" : sortOrder;
                    // Eager-loads the four related entities so the list view can show their values
                    // without a lazy query per row.
                    var administrarFarmac = db.AdministrarFarmac.Include(a => a.Dosi).Include(a => a.Habitacio).Include(a => a.Medicament).Include(a => a.Usuari);

                    // A new search (searchString present) restarts at page 1; otherwise the
                    // previous filter carried in currentFilter is reused, so paging keeps the same
                    // filter.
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
                        // Case-insensitive substring match on the room description: searching "a"
                        // with a room described "Sala B" keeps that row.
                        administrarFarmac = administrarFarmac.Where(s => s.Habitacio.Descripcio.ToUpper().Contains(searchString.ToUpper()));
                                               
                    }
                    // An ordering is always applied because Entity Framework's Skip, used by
                    // ToPagedList, needs an ordered query; unknown keys fall back to ordering by
                    // ID.
                    switch (sortOrder)
                    {
                        case "ID_AdministrarFarmac":
                            administrarFarmac = administrarFarmac.OrderBy(s => s.ID_AdministrarFarmac);
                            break;
                        case "DataHora":
                            administrarFarmac = administrarFarmac.OrderBy(s => s.DataHora);
                            break;
                        case "ID_Habitacio":
                            administrarFarmac = administrarFarmac.OrderBy(s => s.Habitacio.ID_Habitacio);
                            break;
                        default:
                            administrarFarmac = administrarFarmac.OrderBy(s => s.ID_AdministrarFarmac);
                            break;
                    }
                    int pageSize = 10;
                    // With 10 rows per page, page 3 shows rows 21 to 30 of the filtered, sorted
                    // query; a null page means page 1.
                    int pageNumber = (page ?? 1);
                    return View(administrarFarmac.ToPagedList(pageNumber, pageSize));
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
        // GET: /AdministrarFarmac/Details/5

        public ActionResult Details(int id = 0)
        {
            try
            {
                if (GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "3"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)this._repository).getDB();

                    // Find looks up by primary key; the default id 0 used when no id is given gets
                    // a 404 unless a row has key 0.
                    AdministrarFarmac administrarfarmac = db.AdministrarFarmac.Find(id);
                    if (administrarfarmac == null)
                    {
                        return HttpNotFound();
                    }
                    return View(administrarfarmac);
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
        // GET: /AdministrarFarmac/Create

        public ActionResult Create()
        {
            try
            {
                if (GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "3"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)this._repository).getDB();
                    // First throws when no Usuari has the logged-in name, and the outer catch then
                    // logs the user out.
                    var usuario = db.Usuari.Where(a => a.NomUsuari == this.User.Identity.Name).First();

                    // Current time and user id are passed to the view as initial values for the
                    // new record.
                    ViewBag.Datahora = DateTime.Now.ToString();
                    ViewBag.IDUsuari = usuario.ID_Usuari;
                    // Builds the dose dropdown text in SQL; StringConvert pads the number with
                    // leading spaces, which Trim removes, so Valor 5 with Unitat "mg" shows as
                    // "5-mg".
                    var list = db.Dosi.Select(d => new
                    {
                        ID_Dosi = d.ID_Dosi,
                        Unitat = SqlFunctions.StringConvert((double)d.Valor).Trim() + "-" + d.Unitat
                        
                    }).ToList();
                    // Dropdowns keyed by the same names as the foreign key properties so the form
                    // posts them back into the model.
                    ViewBag.ID_Dosi = new SelectList(list, "ID_Dosi", "Unitat");
                    ViewBag.ID_Habitacio = new SelectList(db.Habitacio, "ID_Habitacio", "Descripcio");
                    ViewBag.ID_Medicament = new SelectList(db.Medicament, "ID_Medicament", "Descripcio");
                    // The current user is preselected in the user dropdown.
                    ViewBag.ID_Usuari = new SelectList(db.Usuari, "ID_Usuari", "NomUsuari", usuario.ID_Usuari);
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

        //
        // POST: /AdministrarFarmac/Create

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create(AdministrarFarmac administrarfarmac)
        {
            try
            {


                // tractamentOK returns an empty string when the administration fits a treatment,
                // so any non-empty text marks an error.
                bool errors = false;
                string error_msg = "";
                if (GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "3"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)this._repository).getDB();

                    //Comprova que no pugui sortir fora de la temporitzacio
                    error_msg = tractamentOK(administrarfarmac);
                    if (!error_msg.Equals("")) errors = true;

                    // Save errors are caught here so the form redisplays with the message instead
                    // of falling through to the outer catch and logging out.
                    try
                    {
                        if (ModelState.IsValid && !errors)
                        {
                            db.AdministrarFarmac.Add(administrarfarmac);
                            db.SaveChanges();
                            return RedirectToAction("Index");
                        }
                    }
                    catch (Exception e)
                    {
                        ModelState.AddModelError("", e);
                        ViewBag.Message = "Error en la creació";
                    }             
                    // Reached when validation, the schedule check or the save fails; the dropdowns
                    // must be rebuilt because ViewBag does not survive the post, and each keeps
                    // the posted selection.
                    ViewBag.Datahora = DateTime.Now.ToString();
                    ViewBag.IDUsuari = administrarfarmac.ID_Usuari;
                    var list = db.Dosi.Select(d => new
                    {
                        ID_Dosi = d.ID_Dosi,
                        Unitat = SqlFunctions.StringConvert((double)d.Valor).Trim() + "-" + d.Unitat
                        
                    }).ToList();
                    ViewBag.ID_Dosi = new SelectList(list, "ID_Dosi", "Unitat", administrarfarmac.ID_Dosi);
                    ViewBag.ID_Habitacio = new SelectList(db.Habitacio, "ID_Habitacio", "Descripcio", administrarfarmac.ID_Habitacio);
                    ViewBag.ID_Medicament = new SelectList(db.Medicament, "ID_Medicament", "Descripcio", administrarfarmac.ID_Medicament);
                    ViewBag.ID_Usuari = new SelectList(db.Usuari, "ID_Usuari", "NomUsuari", administrarfarmac.ID_Usuari);

                    // Puts the schedule-check message in the form's summary.
                    ModelState.AddModelError("",error_msg);
                    return View(administrarfarmac);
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
        // GET: /AdministrarFarmac/Edit/5

        public ActionResult Edit(int id = 0)
        {
            try
            {
                if (GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "3"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)this._repository).getDB();

                    // Loads the stored row; DataHora in ViewBag is the current time, while the
                    // model keeps its stored DataHora.
                    AdministrarFarmac administrarfarmac = db.AdministrarFarmac.Find(id);
                    if (administrarfarmac == null)
                    {
                        return HttpNotFound();
                    }
                    ViewBag.Datahora = DateTime.Now.ToString();
                    ViewBag.IDUsuari = administrarfarmac.ID_Usuari;
                    var list = db.Dosi.Select(d => new
                    {
                        ID_Dosi = d.ID_Dosi,
                        Unitat = SqlFunctions.StringConvert((double)d.Valor).Trim() + "-" + d.Unitat
                        
                    }).ToList();
                    ViewBag.ID_Dosi = new SelectList(list, "ID_Dosi", "Unitat", administrarfarmac.ID_Dosi);
                    ViewBag.ID_Habitacio = new SelectList(db.Habitacio, "ID_Habitacio", "Descripcio", administrarfarmac.ID_Habitacio);
                    ViewBag.ID_Medicament = new SelectList(db.Medicament, "ID_Medicament", "Descripcio", administrarfarmac.ID_Medicament);
                    ViewBag.ID_Usuari = new SelectList(db.Usuari, "ID_Usuari", "NomUsuari", administrarfarmac.ID_Usuari);
                    return View(administrarfarmac);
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
        // POST: /AdministrarFarmac/Edit/5

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit(AdministrarFarmac administrarfarmac)
        {
            try
            {

                bool errors = false;
                string error_msg = "";
                if (GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "3"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)this._repository).getDB();

                    //Comprova que no pugui sortir fora de la temporitzacio
                    error_msg = tractamentOK(administrarfarmac);
                    if (!error_msg.Equals("")) errors = true;



                    // Unlike Create, this save has no inner try, so a failing SaveChanges reaches
                    // the outer catch and logs the user out.
                    if (ModelState.IsValid && !errors)
                    {
                        // Attaches the posted, detached entity and marks it modified, so
                        // SaveChanges updates every mapped column of the row with that key.
                        db.Entry(administrarfarmac).State = EntityState.Modified;
                        db.SaveChanges();
                        return RedirectToAction("Index");
                    }
                    ViewBag.Datahora = DateTime.Now.ToString();
                    ViewBag.IDUsuari = administrarfarmac.ID_Usuari;
                    var list = db.Dosi.Select(d => new
                    {
                        ID_Dosi = d.ID_Dosi,
                        Unitat = SqlFunctions.StringConvert((double)d.Valor).Trim() + "-" + d.Unitat
                        
                    }).ToList();
                    ViewBag.ID_Dosi = new SelectList(list, "ID_Dosi", "Unitat", administrarfarmac.ID_Dosi);
                    ViewBag.ID_Habitacio = new SelectList(db.Habitacio, "ID_Habitacio", "Descripcio", administrarfarmac.ID_Habitacio);
                    ViewBag.ID_Medicament = new SelectList(db.Medicament, "ID_Medicament", "Descripcio", administrarfarmac.ID_Medicament);
                    ViewBag.ID_Usuari = new SelectList(db.Usuari, "ID_Usuari", "NomUsuari", administrarfarmac.ID_Usuari);

                    ModelState.AddModelError("", error_msg);
                    return View(administrarfarmac);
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
        // GET: /AdministrarFarmac/Delete/5

        public ActionResult Delete(int id = 0)
        {
            try
            {
                if (GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "3"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)this._repository).getDB();

                    AdministrarFarmac administrarfarmac = db.AdministrarFarmac.Find(id);
                    if (administrarfarmac == null)
                    {
                        return HttpNotFound();
                    }
                    return View(administrarfarmac);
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
        // POST: /AdministrarFarmac/Delete/5

        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(int id)
        {
            try
            {
                if (GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "3"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)this._repository).getDB();

                    // Re-reads the row inside this request because Remove needs an entity tracked
                    // by the context.
                    AdministrarFarmac administrarfarmac = db.AdministrarFarmac.Find(id);
                    if (administrarfarmac == null)
                    {
                        return HttpNotFound();
                    }
                    db.AdministrarFarmac.Remove(administrarfarmac);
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
        /// Fetches the repository's context and disposes it; any exception, such as a failed cast,
        /// is swallowed so base disposal still runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                db = ((EntityGestioHospitalariaManagerRepository)this._repository).getDB();

                db.Dispose();
            }
            catch
            {
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns an empty string when the administration fits a scheduled dose, or an error
        /// message explaining which check failed; any exception yields a generic message instead of
        /// propagating.
        /// </summary>
        public String tractamentOK(AdministrarFarmac administrarfarmac)
        {
            try{
                db = ((EntityGestioHospitalariaManagerRepository)this._repository).getDB();

                string error_msg = "";

                // An admission still open (no DataFi) in the chosen room identifies the patient
                // being treated there.
                IQueryable<Ingres> ingres = db.Ingres.Where(i => i.ID_Habitacio == administrarfarmac.ID_Habitacio && i.DataFi == null);

                if (ingres.Count() > 0)
                {
                    // With more than one open admission in the room, only the first one returned
                    // is used.
                    Ordre ordre = db.Ordre.Find(ingres.First().ID_Ordre);

                    // Only treatments for that patient with exactly the same medicament and dose
                    // qualify.
                    IQueryable<Tractament> tractaments = db.Tractament.Where(t =>
                                                                                t.ID_Pacient == ordre.ID_Pacient &&
                                                                                t.ID_Medicament == administrarfarmac.ID_Medicament &&
                                                                                t.ID_Dosi == administrarfarmac.ID_Dosi);

                    if (tractaments.Count() > 0)
                    {
                        // Starts false and becomes true once any scheduled time of any matching
                        // treatment is close enough; every treatment is still scanned after a
                        // match.
                        Boolean oTControl = false;
                        foreach (Tractament dTR in tractaments)
                        {
                            DateTime dateIni = dTR.DataInici;
                            DateTime dateFin = dTR.DataFi;
                            // Walks the scheduled times from DataInici up to and including DataFi,
                            // stepping by the treatment's frequency.
                            DateTime i = dateIni;
                            //mirem si esta dintre la temporitzacio establerta
                            while (i <= dateFin)
                            {
                                Int64 temp_freq_dies = dTR.Frequencia.Dies;
                                Int64 temp_freq_hores = dTR.Frequencia.Hores;
                                Int64 temp_freq_mins = dTR.Frequencia.Minuts;
                                Int64 temp_freq_mesos = dTR.Frequencia.Mesos;
                                Int64 temp_freq_setmanes = dTR.Frequencia.Setmanes;

                                // Accepts up to 10 minutes either side of a scheduled time: for a
                                // dose due at 16:00, an administration at 15:50 or 16:10 passes
                                // and one at 16:11 does not.
                                DateTime TMas10min = i.AddMinutes(10);
                                DateTime TMenys10min = i.AddMinutes(-10);


                                if (administrarfarmac.DataHora >= TMenys10min & administrarfarmac.DataHora <= TMas10min) oTControl = true;

                                DateTime anterior = i;
                                // The step adds weeks and days together, then hours, months and
                                // minutes in that order; with an 8-hour frequency starting 08:00,
                                // the times are 08:00, 16:00, 00:00 and so on until DataFi.
                                i = i.AddDays(temp_freq_setmanes * 7 + temp_freq_dies);
                                i = i.AddHours(temp_freq_hores);
                                i = i.AddMonths((int)temp_freq_mesos);
                                i = i.AddMinutes(temp_freq_mins);
                                // Stops when the step does not move forward, for example when
                                // every frequency component is zero, which would otherwise loop
                                // forever.
                                if (i <= anterior) break;
                            }
                        }
                        // A matching treatment exists but no scheduled time was close enough.
                        if (oTControl == false) error_msg = "S'ha administrat el fàrmac fora de la temporització establerta";
                    }
                    else
                    {
                        // No treatment matches the patient, medicament and dose.
                        error_msg = "No existeix cap tractament amb aquestes característiques assignada a aquest pacient";
                    }
                }
                else
                {

                    // No open admission exists for the chosen room.
                    error_msg = "Actualment no hi ha cap pacient assignat a aquesta habitació";

                }

                return error_msg;
            }
            catch
            {
                return "Error no controlat";
            }
        }

    }
}

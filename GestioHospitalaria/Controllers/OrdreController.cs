/*
 * Serves the MVC pages for listing, viewing, creating, editing and deleting Ordre records, plus
 * two per-patient lists of orders not yet linked to an Ingres or a Reserva row. Every routable
 * action first checks the session with Auxiliar.is_Authorized and otherwise redirects to
 * Account/Logout. Any exception also lands on Logout, after its message is copied to
 * Session["ErrorMes"]. Each action casts the injected repository to
 * EntityGestioHospitalariaManagerRepository and pulls its context into the shared db field, which
 * isInUse and Dispose reuse the same way. Edit and delete posts consult isInUse, so orders
 * referenced by Ingres or Reserva stay unchanged, while the *Test methods work through the
 * repository interface instead of the context.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.SqlServer;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using GestioHospitalaria.Models;
using GestioHospitalaria.Auxiliar;
using PagedList;



namespace GestioHospitalaria.Controllers
{
    public class OrdreController : Controller
    {
        /// <summary>
        /// Entity context taken from the repository at the start of each action rather than in the
        /// constructor; isInUse and Dispose also reassign it from the repository before touching
        /// it.
        /// </summary>
        private BD_GestioHospitalariaEntities db;
        /// <summary>
        /// Injected repository; the routable actions rely on it being an
        /// EntityGestioHospitalariaManagerRepository, since any other type makes the cast throw and
        /// the catch blocks send the user to Logout.
        /// </summary>
        private IGestioHospitalariaRepository _repository;

        public OrdreController(IGestioHospitalariaRepository repository)
        {
            // Only stores the repository; no context is fetched until an action runs.
            _repository = repository;
        }

        [NonAction]
        public ViewResult IndexListTest()
        {
            // NonAction keeps this and the other *Test methods out of routing, so they can be
            // called only directly from code, not by URL; they go through the repository interface
            // and perform no session check.
            ViewBag.Message = "Index List Test";
            return View("IndexListTest", _repository.GetAllOrdre());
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
        public ActionResult CreateTest(Ordre Ordre)
        {
            try
            {
                // Adds and commits through the repository only when binding validated; an
                // exception from either call is recorded as a model-level error under the empty
                // key, and the form is shown again with the posted values.
                if (ModelState.IsValid)
                {
                    _repository.CreateNewOrdre(Ordre);
                    _repository.SaveChanges();
                    return RedirectToAction("IndexListTest");
                }
            }
            catch (Exception exception)
            {
                ModelState.AddModelError("", exception);
                ViewBag.Message = "Error en la creació";
            }
            ViewBag.Message = "Error en la creació";
            return View(Ordre);
        }

        [NonAction]
        public ActionResult EditTest(int id)
        {
            var Ordre = _repository.GetOrdreByID(id);
            ViewBag.Message = "Entrada Edició";
            return View(Ordre);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [NonAction]
        public ActionResult EditTest(Ordre Ordre)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    // Replaces the stored row by deleting the order with this ID_Ordre and adding
                    // the posted one; both changes are committed by the single SaveChanges that
                    // follows.
                    _repository.DeleteOrdre(Ordre.ID_Ordre);
                    _repository.CreateNewOrdre(Ordre);
                    _repository.SaveChanges();
                    return RedirectToAction("IndexListTest");
                }
            }
            catch (Exception exception)
            {
                ModelState.AddModelError("", exception);
                ViewBag.Message = "Error en la Edició";
            }
            ViewBag.Message = "Error en la Edició";
            return View(Ordre);
        }


        [NonAction]
        public ActionResult DeleteTest(int id)
        {
            var Ordre = _repository.GetOrdreByID(id);

            ViewBag.Message = "Eliminació";

            return View(Ordre);
        }

        [HttpPost]
        [NonAction]
        public ActionResult DeleteTest(Ordre Ordre)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    // Removal uses only the bound ID_Ordre; the other posted fields play no part.
                    _repository.DeleteOrdre(Ordre.ID_Ordre);
                    _repository.SaveChanges();
                    return RedirectToAction("IndexListTest");
                }
            }
            catch (Exception exception)
            {
                ModelState.AddModelError("", exception);
                ViewBag.Message = "Error en l'eliminació";
            }
            ViewBag.Message = "Error en l'eliminació";
            return View(Ordre);
        }

        public ActionResult Index(string sortOrder, string currentFilter, string searchString, int? page)
        {
            try
            {
                // Builds the filtered, sorted and paged order list; currentFilter carries the last
                // search across page links so that paging keeps the filter.
                if (Auxiliar.Auxiliar.is_Authorized(Session, "2"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();


                    ViewBag.CurrentSort = sortOrder;

                    // Echoes sortOrder back to the view, with null turned into an empty string.
                    ViewBag.NameSortParm = string.IsNullOrEmpty(sortOrder) ? "" : sortOrder;

                    // Eager-loads the type, patient and user of each order so the view can show
                    // them without a further query per row.
                    var Ordre = db.Ordre.Include(o => o.TipusOrdre).Include(o => o.Pacient).Include(o => o.Usuari);

                    
                    // A new search arrives in searchString and restarts at page 1; otherwise the
                    // previous filter is taken from currentFilter. Example: on page 3 with
                    // currentFilter "gar" and no searchString, the filter stays "gar" and the page
                    // stays 3, while submitting searchString "pu" jumps to page 1.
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
                        // Case-insensitive match by upper-casing both sides: an order matches when
                        // the search text occurs in the patient's first name or in either surname,
                        // and Entity Framework translates the whole expression to SQL.
                        Ordre = Ordre.Where(s => s.Pacient.Nom.ToUpper().Contains(searchString.ToUpper()) || s.Pacient.Cognom1.ToUpper().Contains(searchString.ToUpper()) || s.Pacient.Cognom2.ToUpper().Contains(searchString.ToUpper()));
                    }

                    // An unknown or missing sortOrder falls back to ID_Ordre; every branch must
                    // order the query because Entity Framework only pages with Skip over ordered
                    // queries.
                    switch (sortOrder)
                    {
                        case "ID_Ordre":
                            Ordre = Ordre.OrderBy(s => s.ID_Ordre);
                            break;
                        case "DataHoraInici":
                            Ordre = Ordre.OrderBy(s => s.DataHoraInici);
                            break;
                        case "Nom_Pacient":
                            Ordre = Ordre.OrderBy(s => s.Pacient.Nom);
                            break;
                        case "ID_TipusOrdre":
                            Ordre = Ordre.OrderBy(s => s.ID_TipusOrdre);
                            break;
                        default:
                            Ordre = Ordre.OrderBy(s => s.ID_Ordre);
                            break;
                    }
                    // Pages hold 10 rows and page defaults to 1, so page 2 shows the 11th to 20th
                    // matching orders.
                    int pageSize = 10;
                    int pageNumber = (page ?? 1);
                    return View(Ordre.ToPagedList(pageNumber, pageSize));
                }
                else
                {
                    return RedirectToAction("Logout", "Account");
                }
            }
            catch (Exception e)
            {
                ViewBag.Message = "Error no controlat";
                // The exception text is stored in the session so that it outlasts the redirect to
                // Logout.
                Session["ErrorMes"] = e.Message;
                return RedirectToAction("Logout", "Account");
            }
        }


        public ActionResult OrdresHospitalitzacio(string sortOrder, int id, int? page)
        {
            
            try
            {
                // Lists the orders of patient id with ID_TipusOrdre 1 that no Ingres row
                // references yet, with the same sorting and paging as Index but no search; the
                // authorization check here is passed "4" rather than "2".
                if (Auxiliar.Auxiliar.is_Authorized(Session, "4"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();

                    ViewBag.CurrentSort = sortOrder;

                    ViewBag.NameSortParm = string.IsNullOrEmpty(sortOrder) ? "" : sortOrder;
                   
                    // The Any subquery against Ingres excludes orders already used, so an order
                    // appears in this list only until an Ingres row points at it.
                    var Ordre = db.Ordre.Where(o => !db.Ingres.Any(i => o.ID_Ordre == i.ID_Ordre)).Where(o => o.ID_TipusOrdre == 1 && o.ID_Pacient == id);
                    


                    switch (sortOrder)
                    {
                        case "ID_Ordre":
                            Ordre = Ordre.OrderBy(s => s.ID_Ordre);
                            break;
                        case "DataHoraInici":
                            Ordre = Ordre.OrderBy(s => s.DataHoraInici);
                            break;
                        case "Nom_Pacient":
                            Ordre = Ordre.OrderBy(s => s.Pacient.Nom);
                            break;
                        case "ID_TipusOrdre":
                            Ordre = Ordre.OrderBy(s => s.ID_TipusOrdre);
                            break;
                        default:
                            Ordre = Ordre.OrderBy(s => s.ID_Ordre);
                            break;
                    }
                    int pageSize = 10;
                    int pageNumber = (page ?? 1);
                    // Hands the view the Ingres Create path to use for the listed orders.
                    ViewBag.Direccio = "../Ingres/Create";
                    return View(Ordre.ToPagedList(pageNumber, pageSize));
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

        public ActionResult OrdresOperacio(string sortOrder, int id, int? page)
        {
            
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "4"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();

                    ViewBag.CurrentSort = sortOrder;

                    ViewBag.NameSortParm = string.IsNullOrEmpty(sortOrder) ? "" : sortOrder;
                    // Same shape as the Ingres filter in OrdresHospitalitzacio, but it excludes
                    // orders already referenced by a Reserva and keeps only ID_TipusOrdre 2 for
                    // this patient.
                    var Ordre = db.Ordre.Where(o => !db.Reserva.Any(r => o.ID_Ordre == r.ID_Ordre)).Where(o => o.ID_TipusOrdre == 2 && o.ID_Pacient == id);
                    

                    switch (sortOrder)
                    {
                        case "ID_Ordre":
                            Ordre = Ordre.OrderBy(s => s.ID_Ordre);
                            break;
                        case "DataHoraInici":
                            Ordre = Ordre.OrderBy(s => s.DataHoraInici);
                            break;
                        case "Nom_Pacient":
                            Ordre = Ordre.OrderBy(s => s.Pacient.Nom);
                            break;
                        case "ID_TipusOrdre":
                            Ordre = Ordre.OrderBy(s => s.ID_TipusOrdre);
                            break;
                        default:
                            Ordre = Ordre.OrderBy(s => s.ID_Ordre);
                            break;
                    }
                    int pageSize = 10;
                    int pageNumber = (page ?? 1);
                    ViewBag.Direccio = "../Reserva/Create";
                    return View(Ordre.ToPagedList(pageNumber, pageSize));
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
        // GET: /Ordre/Details/5


        public ActionResult Details(int id = 0)
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "2"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();

                    // Find checks the entities the context already tracks before querying the
                    // database; an unknown id returns 404.
                    Ordre Ordre = db.Ordre.Find(id);
                    if (Ordre == null)
                    {
                        return HttpNotFound();
                    }
                    return View(Ordre);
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
        // GET: /Ordre/Create

        public ActionResult Create(string id = "")
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "2"))
                {
                    // Without a patient id, the return path is stored in Session["Direccio"] and
                    // the user is sent to the patient list; with an id, the form is prepared for
                    // that patient.
                    if (id != "")
                    {
                        db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();

                        // First throws when no Usuari has the logged-in name, which ends in the
                        // Logout redirect through the catch.
                        var usuari = db.Usuari.Where(a => a.NomUsuari == User.Identity.Name).First();
                        ViewBag.ID_TipusOrdre = new SelectList(db.TipusOrdre, "ID_TipusOrdre", "Descripcio");
                        // Builds labels as trimmed id, hyphen and name, so patient 42 named Anna
                        // gives "42-Anna"; StringConvert left-pads to a fixed width, hence Trim,
                        // and ToList runs the query once.
                        var Pacients = db.Pacient.Select(s => new { ID_Pacient = s.ID_Pacient, Descripcio = SqlFunctions.StringConvert((double)s.ID_Pacient).Trim() + "-" + s.Nom }).ToList();
                        // The string id preselects that patient in the drop-down.
                        ViewBag.ID_Pacient = new SelectList(Pacients, "ID_Pacient", "Descripcio",id);
                        ViewBag.IDPacient = id;
                        ViewBag.IDUsuari = usuari.ID_Usuari;
                        // Only users with ID_TipusEmpleat 2 are offered, with the logged-in user
                        // preselected.
                        ViewBag.ID_Usuari = new SelectList(db.Usuari.Where(s => s.ID_TipusEmpleat == 2), "ID_Usuari", "NomUsuari", usuari.ID_Usuari);
                        return View();
                    }
                    else
                    {
                        Session["Direccio"] = "../Ordre/Create";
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
        // POST: /Ordre/Create


        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create(Ordre ordre)
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "2"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();


                    var usuari = db.Usuari.Where(a => a.NomUsuari == User.Identity.Name).First();
                    if (ModelState.IsValid)
                    {
                        // The posted order is added directly to the context rather than through
                        // the repository, then saved.
                        db.Ordre.Add(ordre);
                        db.SaveChanges();
                        return RedirectToAction("Index");
                    }

                    // On invalid input the drop-downs are rebuilt with the posted selections,
                    // because ViewBag values from the GET request do not carry over to this one.
                    ViewBag.ID_TipusOrdre = new SelectList(db.TipusOrdre, "ID_TipusOrdre", "Descripcio", ordre.ID_TipusOrdre);
                    var Pacients = db.Pacient.Select(s => new { ID_Pacient = s.ID_Pacient, Descripcio = SqlFunctions.StringConvert((double)s.ID_Pacient).Trim() + "-" + s.Nom }).ToList();
                    ViewBag.ID_Pacient = new SelectList(Pacients, "ID_Pacient", "Descripcio", ordre.ID_Pacient);
                    ViewBag.ID_Usuari = new SelectList(db.Usuari.Where(s => s.ID_TipusEmpleat == 2), "ID_Usuari", "NomUsuari", ordre.ID_Usuari);
                    ViewBag.IDPacient = ordre.ID_Pacient;
                    ViewBag.IDUsuari = ordre.ID_Usuari;
                    return View(ordre);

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
        // GET: /Ordre/Edit/5

        public ActionResult Edit(int id = 0)
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "2"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();

                    Ordre ordre = db.Ordre.Find(id);

                    if (ordre == null)
                    {
                        return HttpNotFound();

                    }
                    // Drop-downs preselect the order's stored type, patient and user.
                    ViewBag.ID_TipusOrdre = new SelectList(db.TipusOrdre, "ID_TipusOrdre", "Descripcio", ordre.ID_TipusOrdre);
                    var Pacients = db.Pacient.Select(s => new { ID_Pacient = s.ID_Pacient, Descripcio = SqlFunctions.StringConvert((double)s.ID_Pacient).Trim() + "-" + s.Nom }).ToList();
                    ViewBag.ID_Pacient = new SelectList(Pacients, "ID_Pacient", "Descripcio", ordre.ID_Pacient);
                    ViewBag.ID_Usuari = new SelectList(db.Usuari.Where(s => s.ID_TipusEmpleat == 2), "ID_Usuari", "NomUsuari", ordre.ID_Usuari);
                    ViewBag.IDPacient = ordre.ID_Pacient;
                    ViewBag.IDUsuari = ordre.ID_Usuari;
                    return View(ordre);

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
        // POST: /Ordre/Edit/5

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit(Ordre ordre)
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "2"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();


                    // An order referenced by Ingres or Reserva is never updated; both that case
                    // and failed validation fall through to redisplay the form.
                    if (ModelState.IsValid && !isInUse(ordre.ID_Ordre))
                    {
                        // Attaching with Modified makes the save update every mapped column from
                        // the posted object, without first reading the stored row.
                        db.Entry(ordre).State = EntityState.Modified;
                        db.SaveChanges();
                        return RedirectToAction("Index");
                    }
                    ViewBag.ID_TipusOrdre = new SelectList(db.TipusOrdre, "ID_TipusOrdre", "Descripcio", ordre.ID_TipusOrdre);
                    var Pacients = db.Pacient.Select(s => new { ID_Pacient = s.ID_Pacient, Descripcio = SqlFunctions.StringConvert((double)s.ID_Pacient).Trim() + "-" + s.Nom }).ToList();
                    ViewBag.ID_Pacient = new SelectList(Pacients, "ID_Pacient", "Descripcio", ordre.ID_Pacient);
                    ViewBag.ID_Usuari = new SelectList(db.Usuari.Where(s => s.ID_TipusEmpleat == 2), "ID_Usuari", "NomUsuari", ordre.ID_Usuari);
                    ViewBag.IDPacient = ordre.ID_Pacient;
                    ViewBag.IDUsuari = ordre.ID_Usuari;
                    ModelState.AddModelError("", "No es pot modificar el registre, està en us");
                    return View(ordre);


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
        // GET: /Ordre/Delete/5

        public ActionResult Delete(int id = 0)
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "2"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();

                    Ordre ordre = db.Ordre.Find(id);
                    if (ordre == null)
                    {
                        return HttpNotFound();
                    }
                    return View(ordre);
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
        // POST: /Ordre/Delete/5

        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(int id)
        {
            // ActionName routes posts to Delete here; a separate C# name is needed because the GET
            // Delete already has the same int signature.
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "2"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();

                    Ordre ordre = db.Ordre.Find(id);
                    if (ordre == null)
                    {
                        return HttpNotFound();
                    }

                    // Removal happens only when isInUse finds no Ingres or Reserva row referencing
                    // the order; otherwise the confirmation view is returned with an error.
                    if (!isInUse(ordre.ID_Ordre))
                    {
                        db.Ordre.Remove(ordre);
                        db.SaveChanges();
                        return RedirectToAction("Index");
                    }
                    ModelState.AddModelError("", "No es pot eliminar el registre, està en us");
                    return View(ordre);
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

        // Mirar si és en us desde "les altres taules"
        public bool isInUse(int id_registre)
        {
            // Starts false and becomes true when either related table has at least one row with
            // this ID_Ordre.
            bool en_us = false;
            try
            {
                db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                var ingressos = db.Ingres.Where(i => i.ID_Ordre == id_registre);
                var reserves = db.Reserva.Where(r => r.ID_Ordre == id_registre);
                // Each Count runs a separate SQL count, and any positive count marks the order as
                // in use.
                if (ingressos.Count() > 0 || reserves.Count() > 0)
                    en_us = true;
                return en_us;
            }
            catch
            {
                // Any failure counts as in use, so Edit and DeleteConfirmed refuse the change
                // rather than proceed.
                return true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                // The context is fetched from the repository again and disposed; any failure, such
                // as the cast throwing for another repository type, is swallowed so that
                // base.Dispose still runs.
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

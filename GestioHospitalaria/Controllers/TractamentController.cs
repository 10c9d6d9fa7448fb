/*
 * Serves the pages that list, show, create, edit and delete Tractament records. Every public
 * action first calls Auxiliar.is_Authorized with the session. When that check fails, or anything
 * throws, the action redirects to Account/Logout; on an exception it also stores the message in
 * Session["ErrorMes"]. The live actions reach the Entity Framework context by casting the injected
 * repository to EntityGestioHospitalariaManagerRepository and calling getDB, keeping it in the
 * shared db field, while the NonAction test methods use repository methods instead. Create, Edit
 * and their failed POSTs rebuild the same five dropdown lists in ViewBag, and creating a record
 * first needs a patient id.
 */
using GestioHospitalaria.Auxiliar;
using GestioHospitalaria.Models;
using PagedList;
using System;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.SqlServer;
using System.Linq;
using System.Web.Mvc;

namespace GestioHospitalaria.Controllers
{
    /// <summary>
    /// MVC controller whose GET actions render forms or lists and whose POST actions persist
    /// changes and redirect to Index, or redisplay the form with the dropdowns rebuilt.
    /// </summary>
    public class TractamentController : Controller
    {
        /// <summary>
        /// Context taken from the repository on each action and disposed in Dispose; it stays null
        /// until an action or Dispose assigns it.
        /// </summary>
        BD_GestioHospitalariaEntities db;

        /// <summary>
        /// Injected data access; the test actions call it directly, the live actions only use it to
        /// reach the underlying context.
        /// </summary>
        private IGestioHospitalariaRepository _repository;

        /// <summary>
        /// The repository must be an EntityGestioHospitalariaManagerRepository for the live
        /// actions, otherwise their cast throws and the catch sends the user to Logout.
        /// </summary>
        public TractamentController(IGestioHospitalariaRepository repository)
        {
            _repository = repository;
        }

        #region Testing

        /// <summary>
        /// NonAction keeps every method in this region from being routed as an action, so they are
        /// only reachable by direct calls.
        /// </summary>
        [NonAction]
        public ViewResult IndexListTest()
        {
            ViewBag.Message = "Index List Test";
            // The whole collection from GetAllTractament is the model, with no filtering, sorting
            // or paging.
            return View("IndexListTest", _repository.GetAllTractament());
        }

        [NonAction]
        public ActionResult CreateTest()
        {
            ViewBag.Message = "Entrada Creació";
            return View("CreateTest");
        }

        /// <summary>
        /// POST overload of the test create; an invalid ModelState skips the save and falls through
        /// to redisplay the posted object.
        /// </summary>
        [HttpPost, ValidateAntiForgeryToken]
        [NonAction]
        public ActionResult CreateTest(Tractament Tractament)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    _repository.CreateNewTractament(Tractament);
                    _repository.SaveChanges();
                    return RedirectToAction("IndexListTest");
                }
            }
            catch (Exception ex)
            {
                // The exception object itself is added as a model error, and execution continues
                // to the shared redisplay below instead of returning here.
                ModelState.AddModelError("", ex);
                ViewBag.Message = "Error en la creació";
            }

            ViewBag.Message = "Error en la creació";
            return View(Tractament);
        }

        //
        // GET: /Tractament/EditTest/5

        [NonAction]
        public ActionResult EditTest(int id)
        {
            Tractament obj = _repository.GetTractamentByID(id);
            ViewBag.Message = "Entrada Edició";
            return View(obj);
        }

        //
        // POST: /Tractament/EditTest/5

        [HttpPost, ValidateAntiForgeryToken]
        [NonAction]
        public ActionResult EditTest(Tractament Tractament)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    // The edit is done as a delete of the existing ID followed by an insert of the
                    // posted object, both committed by the single SaveChanges call.
                    _repository.DeleteTractament(Tractament.ID_Tractament);
                    _repository.CreateNewTractament(Tractament);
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
            return View(Tractament);
        }

        //
        // GET: /Tractament/DeleteTest/5

        [NonAction]
        public ActionResult DeleteTest(int id)
        {
            Tractament obj = _repository.GetTractamentByID(id);
            ViewBag.Message = "Eliminació";
            return View(obj);
        }

        //
        // POST: /Tractament/DeleteTest/5

        [HttpPost, ValidateAntiForgeryToken]
        [NonAction]
        public ActionResult DeleteTest(Tractament Tractament)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    // Only ID_Tractament from the posted object is used; the rest of the bound
                    // fields just count toward ModelState validity.
                    _repository.DeleteTractament(Tractament.ID_Tractament);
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
            return View(Tractament);
        }

        #endregion

        // GET: Tractament
        public ActionResult Index(string sortOrder, string currentFilter, string searchString, int? page)
        {
            try
            {
                // Every live action begins with this same check using the literal "2"; a false
                // result logs the user out rather than showing an error page.
                if (Auxiliar.Auxiliar.is_Authorized(Session, "2"))
                {
                    //strings per el filtre i el ordre
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();

                    // CurrentSort lets the view keep the active order in its paging links.
                    ViewBag.CurrentSort = sortOrder;
                    // Echoes sortOrder, turning null into an empty string for the view.
                    ViewBag.NameSortParm = String.IsNullOrEmpty(sortOrder) ? "" : sortOrder;

                    // The Include calls eager-load the five related entities so the view can show
                    // them without a query per row; nothing runs against the database until paging
                    // materializes it.
                    var tractament = db.Tractament.Include(t => t.Dosi).Include(t => t.Frequencia).Include(t => t.Medicament).Include(t => t.Pacient).Include(t => t.Usuari);

                    //Condicions de FILTRARA
                    if (searchString != null)
                    {
                        // A new search typed by the user restarts at page 1, because the old page
                        // number may exceed the filtered result count.
                        page = 1;
                    }
                    else
                    {
                        // Paging links send the previous search as currentFilter, so it is
                        // reapplied when searchString itself is absent.
                        searchString = currentFilter;
                    }

                    if (!String.IsNullOrEmpty(searchString))
                    {
                        // Case-insensitive match on any of the three name fields; for example
                        // searchString "ana" keeps a patient named "MARIANA" because both sides
                        // are upper-cased before Contains.
                        tractament = tractament.Where(s => s.Pacient.Nom.ToUpper().Contains(searchString.ToUpper())
                            || s.Pacient.Cognom1.ToUpper().Contains(searchString.ToUpper()) || s.Pacient.Cognom2.ToUpper().Contains(searchString.ToUpper()));
                    }
                    //--------------------------------------------------------

                    switch (sortOrder)
                    {
                        // Every branch sorts ascending, and a null or unrecognised sortOrder falls
                        // to the default ID_Tractament order; LINQ to Entities needs an ordering
                        // before the Skip/Take that paging issues.
                        case "ID_Pacient":
                            tractament = tractament.OrderBy(s => s.Pacient.ID_Pacient);
                            break;
                        case "Nom_Pacient":
                            tractament = tractament.OrderBy(s => s.Pacient.Nom);
                            break;
                        case "ID_Tractament":
                            tractament = tractament.OrderBy(s => s.ID_Tractament);
                            break;
                        case "DataInici":
                            tractament = tractament.OrderBy(s => s.DataInici);
                            break;
                        case "DataFi":
                            tractament = tractament.OrderBy(s => s.DataFi);
                            break;
                        default:
                            tractament = tractament.OrderBy(s => s.ID_Tractament);
                            break;
                    }

                    //Definició del nombre de resultats per pagina
                    int pageSize = 10;
                    // A missing page number means the first page.
                    int pageNumber = (page ?? 1);

                    // ToPagedList counts the filtered rows and fetches one page; with pageSize 10,
                    // page 3 holds rows 21 to 30 of the sorted result.
                    return View(tractament.ToPagedList(pageNumber, pageSize));

                }
                else
                {
                    return RedirectToAction("Logout", "Account");
                }
            }
            catch (Exception ex)
            {
                ViewBag.Message = "Error no controlat";
                // The message is kept in the session so it survives the redirect to Logout.
                Session["ErrorMes"] = ex.Message;
                return RedirectToAction("Logout", "Account");
            }
        }

        // GET: Tractament/Details/5
        public ActionResult Details(int id = 0)
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "2"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                    // Find looks the key up in the context first and then in the database,
                    // returning null when absent; the default id 0 usually ends in the 404 below.
                    Tractament tractament = db.Tractament.Find(id);
                    if (tractament == null)
                    {
                        return HttpNotFound();
                    }
                    return View(tractament);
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

        // GET: Tractament/Create
        public ActionResult Create(string id = "")
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "2"))
                {
                    // Without a patient id the form is not shown; the user is sent to pick a
                    // patient first.
                    if (id != "")
                    {
                        db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();

                        //Agafa l'ID_Usuari de l'usuari actiu
                        Usuari usr = db.Usuari.Where(a => a.NomUsuari == User.Identity.Name).First();

                        //Cargar Desplegables en una llista anònima (Permet multiples camps per mostrar, en aquest cas datavalue amb ID_Dosi i DataText amb Valor + Unitat)
                        var InsertDosi = from d in db.Dosi
                                         select new
                                         {
                                             // StringConvert runs on the server and pads the
                                             // number with leading spaces, which Trim removes, so
                                             // a Valor of 5 with Unitat "mg" shows as "5-mg".
                                             ID_Dosi = d.ID_Dosi,
                                             Unitat = SqlFunctions.StringConvert((double)d.Valor).Trim() + "-" + d.Unitat
                                         };
                        // ToList runs the projection now, so SelectList works over materialized
                        // values with ID_Dosi as the value and the combined text as the label.
                        ViewBag.ID_Dosi = new SelectList(InsertDosi.ToList(), "ID_Dosi", "Unitat");

                        //Cargar altres desplegables
                        ViewBag.ID_Frequencia = new SelectList(db.Frequencia, "ID_Frequencia", "Descripcio");

                        ViewBag.ID_Medicament = new SelectList(db.Medicament, "ID_Medicament", "Descripcio");

                        var InsertPacient = from d in db.Pacient
                                            select new
                                            {
                                                // Patient labels combine the numeric ID and the
                                                // name, for example ID 12 named Joan gives
                                                // "12-Joan".
                                                ID_Pacient = d.ID_Pacient,
                                                Descripcio = SqlFunctions.StringConvert((double)d.ID_Pacient).Trim() + "-" + d.Nom
                                            };

                        // The patient id from the route is passed as the selected value, so the
                        // dropdown opens on that patient.
                        ViewBag.ID_Pacient = new SelectList(InsertPacient.ToList(), "ID_Pacient", "Descripcio", id);

                        // IDPacient and IDUsuari give the view the raw ids alongside the
                        // dropdowns.
                        ViewBag.IDPacient = id;
                        ViewBag.IDUsuari = usr.ID_Usuari;
                        // Only users whose ID_TipusEmpleat equals 2 are offered, with the
                        // logged-in user preselected; the First() lookup above throws when no
                        // Usuari matches the identity name, which lands in the catch.
                        ViewBag.ID_Usuari = new SelectList(db.Usuari.Where(s => s.ID_TipusEmpleat == 2), "ID_Usuari", "NomUsuari", usr.ID_Usuari);


                        return View();
                    }
                    else
                    {
                        // The relative return path is stored in the session before redirecting to
                        // the patient list.
                        Session["Direccio"] = "../Tractament/Create";
                        return RedirectToAction("Index", "Pacient");
                    }                    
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

        // POST: Tractament/Create
        [HttpPost, ValidateAntiForgeryToken]
        public ActionResult Create(Tractament tractament)
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "2"))
                {

                    // The context comes from the repository again because each request gets a new
                    // controller instance.
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();

                    //Agafa l'ID_Usuari de l'usuari actiu
                    Usuari usr = db.Usuari.Where(a => a.NomUsuari == User.Identity.Name).First();

                    // DateTime.Compare returns 0 for equal dates, so the check rejects an end date
                    // equal to the start as well as one before it.
                    if (DateTime.Compare(tractament.DataFi, tractament.DataInici) < 1)
                    {
                        ModelState.AddModelError("", "La data fi ha de ser major a la data inici");
                    }

                    if (ModelState.IsValid)
                    {
                        // The bound object is inserted as posted, with foreign keys taken from the
                        // dropdown values.
                        db.Tractament.Add(tractament);
                        db.SaveChanges();
                        return RedirectToAction("Index");
                    }

                    // ViewBag does not survive between requests, so every dropdown is rebuilt here
                    // with the posted choices preselected.
                    var InsertDosi = from d in db.Dosi
                                     select new
                                     {
                                         ID_Dosi = d.ID_Dosi,
                                         Unitat = SqlFunctions.StringConvert((double)d.Valor).Trim() + "-" + d.Unitat
                                     };
                    ViewBag.ID_Dosi = new SelectList(InsertDosi.ToList(), "ID_Dosi", "Unitat", tractament.ID_Dosi);

                    ViewBag.ID_Frequencia = new SelectList(db.Frequencia, "ID_Frequencia", "Descripcio", tractament.ID_Frequencia);

                    ViewBag.ID_Medicament = new SelectList(db.Medicament, "ID_Medicament", "Descripcio", tractament.ID_Medicament);

                    var InsertPacient = from d in db.Pacient
                                        select new
                                        {
                                            ID_Pacient = d.ID_Pacient,
                                            Descripcio = SqlFunctions.StringConvert((double)d.ID_Pacient).Trim() + "-" + d.Nom
                                        };

                    ViewBag.ID_Pacient = new SelectList(InsertPacient.ToList(), "ID_Pacient", "Descripcio", tractament.ID_Pacient);

                    // On redisplay the ids come from the posted object rather than the route or
                    // the current user.
                    ViewBag.IDPacient = tractament.ID_Pacient;
                    ViewBag.IDUsuari = tractament.ID_Usuari;
                    ViewBag.ID_Usuari = new SelectList(db.Usuari.Where(s => s.ID_TipusEmpleat == 2), "ID_Usuari", "NomUsuari", tractament.ID_Usuari);
                    return View(tractament);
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

        // GET: Tractament/Edit/5
        public ActionResult Edit(int id = 0)
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "2"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();

                    // A missing id loads nothing and produces a 404 before any dropdown is built.
                    Tractament tractament = db.Tractament.Find(id);
                    


                    if (tractament == null)
                    {
                        return HttpNotFound();
                    }

                    //Cargar Desplegables
                    var InsertDosi = from d in db.Dosi
                                     select new
                                     {
                                         ID_Dosi = d.ID_Dosi,
                                         Unitat = SqlFunctions.StringConvert((double)d.Valor).Trim() + "-" + d.Unitat
                                     };
                    // The stored foreign keys become the selected values, so the form opens
                    // showing the current dosage, frequency, medicine, patient and user.
                    ViewBag.ID_Dosi = new SelectList(InsertDosi.ToList(), "ID_Dosi", "Unitat", tractament.ID_Dosi);

                    ViewBag.ID_Frequencia = new SelectList(db.Frequencia, "ID_Frequencia", "Descripcio", tractament.ID_Frequencia);

                    ViewBag.ID_Medicament = new SelectList(db.Medicament, "ID_Medicament", "Descripcio", tractament.ID_Medicament);

                    var InsertPacient = from d in db.Pacient
                                        select new
                                        {
                                            ID_Pacient = d.ID_Pacient,
                                            Descripcio = SqlFunctions.StringConvert((double)d.ID_Pacient).Trim() + "-" + d.Nom
                                        };

                    ViewBag.ID_Pacient = new SelectList(InsertPacient.ToList(), "ID_Pacient", "Descripcio", tractament.ID_Pacient);

                    ViewBag.IDPacient = tractament.ID_Pacient;
                    ViewBag.IDUsuari = tractament.ID_Usuari;
                    ViewBag.ID_Usuari = new SelectList(db.Usuari.Where(s => s.ID_TipusEmpleat == 2), "ID_Usuari", "NomUsuari", tractament.ID_Usuari);

                    return View(tractament);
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

        // POST: Tractament/Edit/5
        [HttpPost, ValidateAntiForgeryToken]
        public ActionResult Edit(Tractament tractament)
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "2"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                    // Same date rule as Create: the end must be strictly later than the start.
                    if (DateTime.Compare(tractament.DataFi, tractament.DataInici) < 1)
                    {
                        ModelState.AddModelError("", "La data fi ha de ser major a la data inici");
                    }
                    // Marking the entry Modified attaches the posted object and updates every
                    // mapped column from it, so any field the form does not post is written with
                    // its bound default.
                    if (ModelState.IsValid)
                    {
                        //Elabora la modificació
                        db.Entry(tractament).State = EntityState.Modified;
                        db.SaveChanges();
                        return RedirectToAction("Index");
                    }
                    //Cargar Desplegables
                    var InsertDosi = from d in db.Dosi
                                     select new
                                     {
                                         ID_Dosi = d.ID_Dosi,
                                         Unitat = SqlFunctions.StringConvert((double)d.Valor).Trim() + "-" + d.Unitat
                                     };
                    ViewBag.ID_Dosi = new SelectList(InsertDosi.ToList(), "ID_Dosi", "Unitat", tractament.ID_Dosi);

                    ViewBag.ID_Frequencia = new SelectList(db.Frequencia, "ID_Frequencia", "Descripcio", tractament.ID_Frequencia);

                    ViewBag.ID_Medicament = new SelectList(db.Medicament, "ID_Medicament", "Descripcio", tractament.ID_Medicament);

                    var InsertPacient = from d in db.Pacient
                                        select new
                                        {
                                            ID_Pacient = d.ID_Pacient,
                                            Descripcio = SqlFunctions.StringConvert((double)d.ID_Pacient).Trim() + "-" + d.Nom
                                        };

                    ViewBag.ID_Pacient = new SelectList(InsertPacient.ToList(), "ID_Pacient", "Descripcio", tractament.ID_Pacient);

                    ViewBag.IDPacient = tractament.ID_Pacient;
                    ViewBag.IDUsuari = tractament.ID_Usuari;
                    ViewBag.ID_Usuari = new SelectList(db.Usuari.Where(s => s.ID_TipusEmpleat == 2), "ID_Usuari", "NomUsuari", tractament.ID_Usuari);
                    // The redisplay uses the posted object, so the user keeps their edits along
                    // with the model errors.
                    return View(tractament);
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

        // GET: Tractament/Delete/5
        public ActionResult Delete(int id = 0)
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "2"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                    // The GET only shows a confirmation page; nothing is removed until the POST.
                    Tractament tractament = db.Tractament.Find(id);
                    if (tractament == null)
                    {
                        return HttpNotFound();
                    }
                    return View(tractament);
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

        // POST: Tractament/Delete/5
        [HttpPost, ValidateAntiForgeryToken, ActionName("Delete")]
        public ActionResult DeleteConfirmed(int id)
        {
            // ActionName("Delete") routes the confirmation POST here, since it cannot share the
            // GET overload's Delete(int) signature.
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "2"))
                {

                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                    // A record already gone by the time the form is posted returns 404 instead of
                    // throwing.
                    Tractament tractament = db.Tractament.Find(id);
                    if (tractament == null)
                    {
                        return HttpNotFound();
                    }
                    // Remove needs the tracked entity loaded by Find; SaveChanges then issues the
                    // delete.
                    db.Tractament.Remove(tractament);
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
        /// Reaches the context through the repository and disposes it; any failure, such as a
        /// failed cast, is swallowed so base disposal still runs.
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
            // Called after the context is disposed whether or not that step succeeded.
            base.Dispose(disposing);

        }
    }
}

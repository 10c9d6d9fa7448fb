/*
 * Serves the web pages for listing, viewing, creating, editing and deleting Reserva records, and
 * each public action first checks Auxiliar.is_Authorized on the session. Each public action gets
 * the Entity Framework context by casting the injected repository to
 * EntityGestioHospitalariaManagerRepository and calling getDB. It stores that context in the db
 * field and queries it directly, while the NonAction test methods go through the repository
 * interface instead. Create and Edit work out which Quirofan rows have no Reserva overlapping a
 * time window, and pass them to the views through ViewBag together with the other lookup tables.
 * Any exception in a public action stores its message in Session["ErrorMes"] and redirects to
 * Account/Logout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using GestioHospitalaria.Models;
using System.Data;
using System.Data.Entity;
using PagedList;

namespace GestioHospitalaria.Controllers
{
    /// <summary>
    /// The repository arrives through the only constructor, so whatever builds controllers must be
    /// able to supply an IGestioHospitalariaRepository.
    /// </summary>
    public class ReservaController : Controller
    {
        /// <summary>
        /// Reassigned from the repository at the start of each public action and in Dispose, so it
        /// refers to the context held by _repository rather than one this controller creates.
        /// </summary>
        private BD_GestioHospitalariaEntities db;
        /// <summary>
        /// Set once in the constructor; the test methods use it through the interface, while the
        /// other actions cast it to reach its context.
        /// </summary>
        private IGestioHospitalariaRepository _repository;

        //Constructor ReservaController
        public ReservaController(IGestioHospitalariaRepository repository)
        {
            //Guardem l'instància del repositori
            _repository = repository;
        }

        #region CRUD TEST FEINA
        /// <summary>
        /// Executa la consulta de totes les Reserves
        /// </summary>
        [NonAction]
        public ViewResult IndexListTest()
        {
            // NonAction keeps this method and the other test methods out of MVC routing, so they
            // run only when called from code.
            ViewBag.Message = "Index List Test";
            return View("IndexListTest", _repository.GetAllReserva());
        }

        /// <summary>
        /// Obté la pàgina de creació d'una nova Reserva
        /// </summary>
        [NonAction]
        public ActionResult CreateTest()
        {
            ViewBag.Message = "Entrada Creació";
            return View("CreateTest");
        }

        /// <summary>
        /// Crea una Reserva
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [NonAction]
        public ActionResult CreateTest(Reserva Reserva)
        {
            //Si les dades introduides són correctes
            try
            {
                // Both invalid input and a caught exception fall through to redisplay the posted
                // Reserva; only a successful save redirects. AddModelError with an empty key
                // attaches the exception as a model-level error rather than to a field.
                if (ModelState.IsValid)
                {
                    _repository.CreateNewReserva(Reserva);
                    _repository.SaveChanges();
                    return RedirectToAction("IndexListTest");
                }
            }
            //Si es produeix un error guardem el missatge dins la "llista de errors"
            catch (Exception ex)
            {
                //Guardem el missatge dins de la "llista d'errors"
                this.ModelState.AddModelError("", ex);

                ViewBag.Message = "Error en la creació";
            }

            //Si les dades no són correctes o hi ha hagut un error en el guardat
            //tornem a mostrar la pàgina d'introducció per corregir-los
            ViewBag.Message = "Error en la creació";
            return View(Reserva);
        }

        /// <summary>
        /// Obté la pàgina d'edició d'una Reserva
        /// </summary>
        [NonAction]
        public ActionResult EditTest(int id)
        {
            Reserva _reserva = _repository.GetReservaByID(id);

            ViewBag.Message = "Entrada Edició";
            return View(_reserva);
        }

        /// <summary>
        /// Edita una Reserva
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [NonAction]
        public ActionResult EditTest(Reserva Reserva)
        {
            //Si les dades introduides són correctes
            try
            {
                if (ModelState.IsValid)
                {
                    // The edit is carried out as a delete of the row with this ID followed by an
                    // insert of the posted object, and both are queued before the single
                    // SaveChanges that follows.
                    _repository.DeleteReserva(Reserva.ID_Reserva);
                    _repository.CreateNewReserva(Reserva);
                    _repository.SaveChanges();
                    return RedirectToAction("IndexListTest");
                }
            }
            //Si es produeix un error guardem el missatge dins la "llista de errors"
            catch (Exception ex)
            {
                //Guardem el missatge dins de la "llista d'errors"
                this.ModelState.AddModelError("", ex);

                ViewBag.Message = "Error en la Edició";
            }

            //Si les dades no són correctes o hi ha hagut un error en el guardat
            //tornem a mostrar la pàgina d'introducció per corregir-los
            ViewBag.Message = "Error en la Edició";
            return View(Reserva);
        }

        /// <summary>
        /// Obté la pàgina d'eliminació d'una Reserva
        /// </summary>
        [NonAction]
        public ActionResult DeleteTest(int id)
        {
            Reserva _reserva = _repository.GetReservaByID(id);

            ViewBag.Message = "Eliminació";
            return View(_reserva);
        }

        /// <summary>
        /// Elimina una Reserva
        /// </summary>
        [HttpPost]
        [NonAction]
        public ActionResult DeleteTest(Reserva Reserva)
        {
            //Si les dades introduides són correctes
            try
            {
                if (ModelState.IsValid)
                {
                    // Only ID_Reserva from the posted object is used to choose the row to remove.
                    _repository.DeleteReserva(Reserva.ID_Reserva);
                    _repository.SaveChanges();
                    return RedirectToAction("IndexListTest");
                }
            }
            //Si es produeix un error guardem el missatge dins la "llista de errors"
            catch (Exception ex)
            {
                //Guardem el missatge dins de la "llista d'errors"
                this.ModelState.AddModelError("", ex);

                ViewBag.Message = "Error en l'eliminació";
            }

            ViewBag.Message = "Error en l'eliminació";
            return View(Reserva);
        }
        #endregion CRUD TEST FEINA

        // GET: /Reserva/
        public ActionResult Index(string sortOrder, string currentFilter, string searchString, int? page)
        {
            try
            {
                // The body runs only when is_Authorized returns true for this session and the
                // argument "4"; otherwise the user is sent to Account/Logout. If the repository is
                // not an EntityGestioHospitalariaManagerRepository, the cast below throws, and the
                // catch turns that into the same logout redirect.
                if (GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "4"))
                {
                    //Cast de només l'objecte ModelRepository a la BBDD
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();

                    ViewBag.CurrentSort = sortOrder;
                    // NameSortParm simply echoes sortOrder, with null turned into "".
                    ViewBag.NameSortParm = String.IsNullOrEmpty(sortOrder) ? "" : sortOrder;

                    // Include loads EstatReserva, Ordre, Quirofan and Usuari with each
                    // reservation, so the view can show them without extra queries; the query
                    // stays deferred until ToPagedList runs it.
                    var reserva = (from r
                                  in db.Reserva.Include(r => r.EstatReserva).Include(r => r.Ordre).Include(r => r.Quirofan).Include(r => r.Usuari)
                                   select r);

                    //Si s'ha apretat el botó de cerca
                    if (searchString != null)
                    {
                        // A new search (searchString not null, even if empty) restarts at page 1.
                        // Otherwise the previous filter carried in currentFilter is applied again,
                        // so paging links keep the search.
                        page = 1;
                    }
                    else
                    {
                        //Si no s'ha apretat el botó de cerca mantenim el valor
                        searchString = currentFilter;
                    }

                    if (!String.IsNullOrEmpty(searchString))
                    {
                        // Matching ignores case because both sides are uppercased. It checks the
                        // Nom, Cognom1 and Cognom2 of the Usuari linked through the reservation's
                        // Ordre, not the reservation's own Usuari. For example, "gar" matches a
                        // Cognom1 of "Garcia".
                        reserva = reserva.Where(s => (s.Ordre.Usuari.Nom.ToUpper()).Contains(searchString.ToUpper())
                            || (s.Ordre.Usuari.Cognom1.ToUpper()).Contains(searchString.ToUpper())
                                               || (s.Ordre.Usuari.Cognom2.ToUpper()).Contains(searchString.ToUpper()));
                    }


                    // Only these four keys are recognised, and every ordering is ascending. Null,
                    // empty or any other value sorts by ID_Reserva; that default matters because
                    // Entity Framework requires an ordered query before the Skip used for paging.
                    switch (sortOrder)
                    {
                        case "ID_Reserva":
                            reserva = reserva.OrderBy(s => s.ID_Reserva);
                            break;
                        case "ID_Quirofan":
                            reserva = reserva.OrderBy(s => s.ID_Quirofan);
                            break;
                        case "DataHoraInici":
                            reserva = reserva.OrderBy(s => s.DataHoraInici);
                            break;
                        case "DataHoraFi":
                            reserva = reserva.OrderBy(s => s.DataHoraFi);
                            break;
                        default:
                            reserva = reserva.OrderBy(s => s.ID_Reserva);
                            break;
                    }
                    int pageSize = 10; //Número de registres que es mostraran en cada pàgina
                    // A null page means page 1; with 10 per page, page 3 of 23 matching rows shows
                    // rows 21 to 23.
                    return View(reserva.ToPagedList(page ?? 1, pageSize));
                    
                    
                }
                return RedirectToAction("Logout", "Account");
            }
            catch (Exception ex)
            {
                ViewBag.Message = "Error no controlat";
                // The message goes into the session because ViewBag.Message does not survive the
                // redirect.
                Session["ErrorMes"] = ex.Message;
                return RedirectToAction("Logout", "Account");
            }

        }

        //
        // GET: /Reserva/Details/5

        public ActionResult Details(int id = 0)
        {
            try
            {
                if (GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "4"))
                {
                    //Cast de només l'objecte ModelRepository a la BBDD
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                    // Find looks up by primary key; an unknown id returns 404 rather than a
                    // logout.
                    Reserva reserva = db.Reserva.Find(id);
                    if (reserva == null)
                    {
                        return HttpNotFound();
                    }
                    return View(reserva);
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

        //
        // GET: /Reserva/Create

        public ActionResult Create(string id="")
        {
            try
            {
                if (GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "4"))
                {
                    // Here id is the key of an Ordre, passed as text; an empty id sends the user
                    // back to Pacient Index without building a form.
                    if (id != "")
                    {

                        //Cast de només l'objecte ModelRepository a la BBDD
                        db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();

                        
                        // The current user is the Usuari whose NomUsuari equals the authenticated
                        // name; First throws when none matches, which ends in the logout redirect.
                        var usuari = (from a
                                      in db.Usuari
                                      where a.NomUsuari == User.Identity.Name
                                      select a).First();
                        // Convert.ToInt32 throws on non-numeric text, and a missing Ordre makes
                        // the next line throw on null; both cases reach the catch.
                        Ordre ordre = db.Ordre.Find(Convert.ToInt32(id));
                        DateTime dInici = ordre.DataHoraInici;
                        // The window ends Durada hours after the order's start; for example, a
                        // 09:00 start with a Durada of 2 gives 11:00.
                        DateTime dFi = ordre.DataHoraInici.AddHours(ordre.Durada);

                        // A Quirofan counts as free when none of its reservations spans dFi, spans
                        // dInici, or lies wholly inside the window. Touching ends do not conflict:
                        // an existing 07:00 to 09:00 booking fails all three tests against a 09:00
                        // to 11:00 window.
                        var quirofan = from q
                                       in db.Quirofan
                                       where !db.Reserva.Any(r => r.ID_Quirofan == q.ID_Quirofan && ((r.DataHoraInici < dFi && r.DataHoraFi > dFi) || (r.DataHoraInici < dInici &&
                                                              r.DataHoraFi > dInici) || (r.DataHoraInici >= dInici && r.DataHoraFi <= dFi)))
                                       select q;
                        // Count, and each First call below, sends the query to the database again.
                        if (quirofan.Count() > 0)
                        {

                            //Indiquem la informació per poder desar la informació
                            ViewBag.IDUsuari = usuari.ID_Usuari;

                            // IDOrdre receives id exactly as the string that came in.
                            ViewBag.IDOrdre = id;

                            //Creem la llista desplegable d'estats d'una reserva
                            ViewBag.ID_EstatReserva = new SelectList(db.EstatReserva, "ID_EstatReserva", "Descripcio", 1);

                            //Passem l'ID d'Ordre
                            ViewBag.ID_Ordre = new SelectList(db.Ordre, "ID_Ordre", "ID_Ordre", id);

                            //Creem la llista desplegable de Quirofans
                            ViewBag.IDQuirofan = quirofan.First().ID_Quirofan;
                            // The drop-down lists every Quirofan; only the preselected entry, the
                            // first free one, reflects availability.
                            ViewBag.ID_Quirofan = new SelectList(db.Quirofan, "ID_Quirofan", "Descripcio", quirofan.First().ID_Quirofan);

                            //Creem la llista deplegable de usuaris
                            ViewBag.ID_Usuari = new SelectList(db.Usuari, "ID_Usuari", "NomUsuari", usuari.ID_Usuari);


                            // Both dates are turned into text with ToString, so their format
                            // follows the current culture.
                            ViewBag.DataInici = ordre.DataHoraInici.ToString();
                            ViewBag.DataFi = ordre.DataHoraInici.AddHours(ordre.Durada).ToString();

                            ViewBag.IDEstatReserva = 1;

                            return View();
                        }
                        else
                        {
                            // Session["Error"] carries the message across the redirect to Pacient.
                            Session["Error"] = "No queden quirofans disponibles per aquestes dates";
                            return RedirectToAction("Index", "Pacient");
                        }
                        
                    }
                    else
                    {
                        return RedirectToAction("Index", "Pacient");
                    }
                    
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

        //
        // POST: /Reserva/Create

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create(Reserva reserva)
        {
            try
            {
                if (GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "4"))
                {
                    //Cast de només l'objecte ModelRepository a la BBDD
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                    if (ModelState.IsValid)
                    {

                        // Add marks the posted object as new, and SaveChanges inserts it with the
                        // values as posted.
                        db.Reserva.Add(reserva);
                        db.SaveChanges();
                        return RedirectToAction("Index");
                    }

                    // When validation fails, the ViewBag values that the GET action set are
                    // rebuilt from the posted object so the form can be shown again;
                    // IDEstatReserva is reset to 1 whatever state was posted.
                    ViewBag.IDUsuari = reserva.ID_Usuari;
                    ViewBag.IDOrdre = reserva.ID_Ordre;
                    ViewBag.DataInici = reserva.DataHoraInici.ToString();
                    ViewBag.DataFi = reserva.DataHoraFi.ToString();
                    ViewBag.IDEstatReserva = 1;
                    ViewBag.IDQuirofan = reserva.ID_Quirofan;
                    ViewBag.ID_EstatReserva = new SelectList(db.EstatReserva, "ID_EstatReserva", "Descripcio", reserva.ID_EstatReserva);
                    ViewBag.ID_Ordre = new SelectList(db.Ordre, "ID_Ordre", "ID_Ordre", reserva.ID_Ordre);
                    ViewBag.ID_Quirofan = new SelectList(db.Quirofan, "ID_Quirofan", "Descripcio", reserva.ID_Quirofan);
                    ViewBag.ID_Usuari = new SelectList(db.Usuari, "ID_Usuari", "NomUsuari", reserva.ID_Usuari);
                    return View(reserva);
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

        //
        // GET: /Reserva/Edit/5

        public ActionResult Edit(int id = 0)
        {
            try
            {
                if (GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "4"))
                {
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                    // An unknown id returns 404 before any ViewBag value is set.
                    Reserva reserva = db.Reserva.Find(id);
                    if (reserva == null)
                    {
                        return HttpNotFound();
                    }

                    ViewBag.IDUsuari = reserva.ID_Usuari;
                    ViewBag.IDOrdre = reserva.ID_Ordre;
                    ViewBag.DataInici = reserva.DataHoraInici.ToString();
                    ViewBag.DataFi = reserva.DataHoraFi.ToString();
                    ViewBag.IDEstatReserva = 1;
                    ViewBag.IDQuirofan = reserva.ID_Quirofan;

                    DateTime dInici = reserva.DataHoraInici;
                    DateTime dFi = reserva.DataHoraFi;

                    // This is the same conflict test as in Create, but over the reservation's own
                    // times and excluding the reservation itself. That way its own booking does
                    // not make its current Quirofan look taken.
                    var quirofan = from q
                                       in db.Quirofan
                                       where !db.Reserva.Any(r => r.ID_Quirofan == q.ID_Quirofan && 
                                            ((r.DataHoraInici < dFi && r.DataHoraFi > dFi) || (r.DataHoraInici < dInici &&
                                                              r.DataHoraFi > dInici) || (r.DataHoraInici >= dInici && r.DataHoraFi <= dFi)) && 
                                                              r.ID_Reserva != reserva.ID_Reserva)
                                       select q;


                    ViewBag.ID_EstatReserva = new SelectList(db.EstatReserva, "ID_EstatReserva", "Descripcio", reserva.ID_EstatReserva);
                    ViewBag.ID_Ordre = new SelectList(db.Ordre, "ID_Ordre", "ID_Ordre", reserva.ID_Ordre);
                    // Unlike Create, this drop-down lists only free Quirofan rows; the current one
                    // stays in the list unless another reservation overlaps it.
                    ViewBag.ID_Quirofan = new SelectList(quirofan, "ID_Quirofan", "Descripcio", reserva.ID_Quirofan);
                    ViewBag.ID_Usuari = new SelectList(db.Usuari, "ID_Usuari", "NomUsuari", reserva.ID_Usuari);
                    return View(reserva);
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

        //
        // POST: /Reserva/Edit/5

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit(Reserva reserva)
        {
            try
            {
                if (GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "4"))
                {
                    //Cast de només l'objecte ModelRepository a la BBDD
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                    if (ModelState.IsValid)
                    {
                        // Marking the posted object as Modified makes SaveChanges write every
                        // mapped column from it, so the form must post each field that should keep
                        // its value.
                        db.Entry(reserva).State = EntityState.Modified;
                        db.SaveChanges();
                        return RedirectToAction("Index");
                    }


                    // When validation fails, the ViewBag values and the free-Quirofan list are
                    // rebuilt exactly as in the GET Edit action, so the redisplayed form offers
                    // the same choices.
                    ViewBag.IDUsuari = reserva.ID_Usuari;
                    ViewBag.IDOrdre = reserva.ID_Ordre;
                    ViewBag.DataInici = reserva.DataHoraInici.ToString();
                    ViewBag.DataFi = reserva.DataHoraFi.ToString();
                    ViewBag.IDEstatReserva = 1;
                    ViewBag.IDQuirofan = reserva.ID_Quirofan;

                    DateTime dInici = reserva.DataHoraInici;
                    DateTime dFi = reserva.DataHoraFi;

                    var quirofan = from q
                                       in db.Quirofan
                                       where !db.Reserva.Any(r => r.ID_Quirofan == q.ID_Quirofan &&
                                            ((r.DataHoraInici < dFi && r.DataHoraFi > dFi) || (r.DataHoraInici < dInici &&
                                                              r.DataHoraFi > dInici) || (r.DataHoraInici >= dInici && r.DataHoraFi <= dFi)) &&
                                                              r.ID_Reserva != reserva.ID_Reserva)
                                       select q;

                    ViewBag.ID_EstatReserva = new SelectList(db.EstatReserva, "ID_EstatReserva", "Descripcio", reserva.ID_EstatReserva);
                    ViewBag.ID_Ordre = new SelectList(db.Ordre, "ID_Ordre", "ID_Ordre", reserva.ID_Ordre);
                    ViewBag.ID_Quirofan = new SelectList(quirofan, "ID_Quirofan", "Descripcio", reserva.ID_Quirofan);
                    ViewBag.ID_Usuari = new SelectList(db.Usuari, "ID_Usuari", "NomUsuari", reserva.ID_Usuari);
                    return View(reserva);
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

        //
        // GET: /Reserva/Delete/5

        public ActionResult Delete(int id = 0)
        {
            try
            {
                if (GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "4"))
                {
                    //Cast de només l'objecte ModelRepository a la BBDD
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                    Reserva reserva = db.Reserva.Find(id);
                    if (reserva == null)
                    {
                        return HttpNotFound();
                    }
                    // This only shows the confirmation page; the row is removed by the POST
                    // action.
                    return View(reserva);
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

        //
        // POST: /Reserva/Delete/5

        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(int id)
        {
            // ActionName("Delete") sends POSTs for Delete to this method; it needs a different C#
            // name because Delete(int) already exists for GET.
            try
            {
                if (GestioHospitalaria.Auxiliar.Auxiliar.is_Authorized(Session, "4"))
                {
                    //Cast de només l'objecte ModelRepository a la BBDD
                    db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                    Reserva reserva = db.Reserva.Find(id);
                    if (reserva == null)
                    {
                        return HttpNotFound();
                    }
                    // Remove only marks the row; the DELETE is sent by SaveChanges.
                    db.Reserva.Remove(reserva);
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
        /// Fetches the context through the same cast and disposes it, and any exception, such as a
        /// failed cast, is swallowed so that base.Dispose still runs. The context belongs to the
        /// repository, so any other user of that repository sees it disposed afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                //Cast de només l'objecte ModelRepository a la BBDD
                db = ((EntityGestioHospitalariaManagerRepository)_repository).getDB();
                db.Dispose();
            }
            catch { }
            base.Dispose(disposing);
        }
    }
}

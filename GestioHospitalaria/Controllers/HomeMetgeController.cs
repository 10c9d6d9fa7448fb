/*
 * Guards the landing page for sessions the authorization helper accepts under code "2". Index
 * returns the default view with a confirmation message when the check passes. A failed check and
 * any exception both lead to the Account controller's Logout action.
 */
using System;
using System.Web;
using System.Web.Mvc;
using GestioHospitalaria.Auxiliar;
using GestioHospitalaria.Models;

namespace GestioHospitalaria.Controllers
{
    public class HomeMetgeController : Controller
    {
        private IGestioHospitalariaRepository _repository;

        public HomeMetgeController(IGestioHospitalariaRepository repository)
        {
            _repository = repository;
        }

        // GET: /HomeMetge/

        public ActionResult Index()
        {
            try
            {
                // A false result and a thrown exception end the same way, so the user cannot tell
                // a refusal from an error.
                if (Auxiliar.Auxiliar.is_Authorized(Session, "2"))
                {
                    ViewBag.MessageOK = "Usuari OK";
                    return View();
                }
                else
                {
                    return RedirectToAction("Logout", "Account");
                }
            }
            catch
            {
                // Only exceptions raised while checking or creating the result land here. Errors
                // from rendering the view occur after the action returns.
                ViewBag.Message = "Error no controlat";
                return RedirectToAction("Logout", "Account");
            }
        }

    }
}

/*
 * Serves the landing page for one session role. Index asks the shared authorization helper whether
 * the current Session passes for code "1", renders the default view with a confirmation message if
 * so, and otherwise redirects to the Account controller's Logout action.
 */
using System;
using System.Web;
using System.Web.Mvc;
using GestioHospitalaria.Models;
using GestioHospitalaria.Auxiliar;

namespace GestioHospitalaria.Controllers
{
    public class HomeAdministradorController : Controller
    {
        private IGestioHospitalariaRepository _repository;

        /// <summary>
        /// There is no parameterless constructor, so the controller can only be built by something
        /// that supplies the repository.
        /// </summary>
        public HomeAdministradorController(IGestioHospitalariaRepository repository)
        {
            _repository = repository;
        }

        public ActionResult Index()
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "1"))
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
                // Any exception from the check or from creating the result also ends in Logout.
                // The view renders after the action returns, so rendering errors are not caught
                // here.
                ViewBag.Message = "Error no controlat";
                return RedirectToAction("Logout", "Account");
            }
        }
    }
}

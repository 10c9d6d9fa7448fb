/*
 * Guards the landing page for sessions the authorization helper accepts under code "4". Index
 * returns the default view with a ViewBag confirmation message when the check passes. Otherwise,
 * or on any exception, it redirects to the Account controller's Logout action.
 */
using System;
using System.Web;
using System.Web.Mvc;
using GestioHospitalaria.Models;
using GestioHospitalaria.Auxiliar;

namespace GestioHospitalaria.Controllers
{
    public class HomeRecepcionistaController : Controller
    {
        private IGestioHospitalariaRepository _repository;

        /// <summary>
        /// With no parameterless constructor, creating this controller depends on whatever supplies
        /// the repository instance.
        /// </summary>
        public HomeRecepcionistaController(IGestioHospitalariaRepository repository)
        {
            _repository = repository;
        }

        // GET: /HomeRecepcionista/
        public ActionResult Index()
        {
            try
            {
                if (Auxiliar.Auxiliar.is_Authorized(Session, "4"))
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
                // This catches exceptions from the authorization check or from creating the view
                // result. Rendering happens after the action returns, so its failures are not
                // handled here.
                ViewBag.Message = "Error no controlat";
                return RedirectToAction("Logout", "Account");
            }
        }

    }
}

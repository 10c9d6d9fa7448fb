using System;
using System.Web.Mvc;

namespace GestioHospitalaria.Controllers
{
    /// <summary>
    /// Controlador per la vista de confirmació que la contrasenya s'ha canviat
    /// </summary>
    public class ContrasenyaCanviadaController : Controller
    {
        /// <summary>
        /// Mètode que retorna la vista de confirmació.
        /// </summary>
        public ActionResult Index()
        {
            try
            {
                ViewBag.Message = "Contrasenya canviada amb èxit";
                return View();
            }
            catch (Exception ex)
            {
                ViewBag.Message = "Error no controlat";
                // The text goes in the session because ViewBag does not survive the redirect; the
                // page shown later reads it under the key "ErrorMes".
                Session["ErrorMes"] = ex.Message;
                // Any unexpected error ends the session through the Account controller's logout.
                return RedirectToAction("Logout", "Account");
            }
        }
    }
}

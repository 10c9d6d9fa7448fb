/*
 * Shows the public welcome page. Index puts a greeting into ViewBag and returns the default view
 * without any session check.
 */
using System;
using System.Web;
using System.Web.Mvc;
using GestioHospitalaria.Models;

namespace GestioHospitalaria.Controllers
{
    /// <summary>
    /// HandleError covers exceptions the action's own try block cannot reach, such as those thrown
    /// while the returned view is rendered.
    /// </summary>
    [HandleError]
    public class HomeController : Controller
    {
        private IGestioHospitalariaRepository _repository;

        public HomeController(IGestioHospitalariaRepository repository)
        {
            _repository = repository;
        }

        public ActionResult Index()
        {
            try
            {
                ViewBag.Message = "Benvingut al sistema de Gestió Hospitalària";
                return View();
            }
            catch
            {
                ViewBag.Message = "Error no controlat";
                return RedirectToAction("Logout", "Account");
            }
        }
    }
}

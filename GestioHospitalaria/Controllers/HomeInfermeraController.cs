/*
 * Guards the landing page for sessions the authorization helper accepts under code "3". Index
 * renders the default view with a confirmation message in ViewBag. A rejected session or any
 * exception redirects to the Account controller's Logout action.
 */
using System;
using System.Web;
using System.Web.Mvc;
using GestioHospitalaria.Models;
using GestioHospitalaria.Auxiliar;

namespace GestioHospitalaria.Controllers
{
    public class HomeInfermeraController : Controller
    {
        private IGestioHospitalariaRepository _repository;

        public HomeInfermeraController(IGestioHospitalariaRepository repository)
        {
            _repository = repository;
        }
        
        // GET: /HomeInfermera/
        public ActionResult Index()
        {
            try
            {
                // The fixed code "3" is the only thing that differs from the identical checks in
                // the other role controllers, which pass "1", "2" and "4".
                if (Auxiliar.Auxiliar.is_Authorized(Session, "3"))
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
                // The try block wraps only the check and the creation of the view result.
                // Exceptions raised later, while the view renders, are not caught here.
                ViewBag.Message = "Error no controlat";
                return RedirectToAction("Logout", "Account");
            }
        }

    }
}

using GestioHospitalaria.Models;
using System;
using System.Web.Mvc;
using System.Web.Security;

namespace GestioHospitalaria.Controllers
{
    /// <summary>
    /// Login stores the user and employee type in session; the feature controllers read them back
    /// through Auxiliar.is_Authorized.
    /// </summary>
    public class AccountController : Controller
    {
        // GET: /Account/Login

        [HttpGet]
        public ActionResult Login()
        {
            return View();
        }

        // POST: /Account/Login

        [HttpPost]
        public ActionResult Login(AccountModel model)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    Usuari usuarioAutenticado = model.IsValidEntity(model.UserName, model.Password);
                    // A null result means the credentials were rejected.
                    if (usuarioAutenticado != null)
                    {
                        // is_Authorized reads IDTipusEmpleat; the value is stored as an int and
                        // compared later as a string.
                        Session["IDUsuari"] = usuarioAutenticado.ID_Usuari;
                        Session["IDTipusEmpleat"] = usuarioAutenticado.ID_TipusEmpleat;
                        // Only types 1–4 get an auth cookie and a home page.
                        switch (usuarioAutenticado.ID_TipusEmpleat)
                        {
                            case 1:
                                FormsAuthentication.SetAuthCookie(model.UserName, model.RememberMe);
                                return RedirectToAction("Index", "HomeAdministrador");
                            case 2:
                                FormsAuthentication.SetAuthCookie(model.UserName, model.RememberMe);
                                return RedirectToAction("Index", "HomeMetge");
                            case 3:
                                FormsAuthentication.SetAuthCookie(model.UserName, model.RememberMe);
                                return RedirectToAction("Index", "HomeInfermera");
                            case 4:
                                FormsAuthentication.SetAuthCookie(model.UserName, model.RememberMe);
                                return RedirectToAction("Index", "HomeRecepcionista");
                            // Same message as for bad credentials, so an unknown employee type
                            // looks like a wrong password.
                            default:
                                ModelState.AddModelError("", "El nom d'usuari o la contrasenya facilitada no és correcte.");
                                break;
                        }
                    }
                    else
                    {
                        ModelState.AddModelError("", "El nom d'usuari o la contrasenya facilitada no és correcte.");
                    }
                }
                return View(model);
            }
            catch (Exception e)
            {
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = e.Message;
                return RedirectToAction("Logout", "Account");
            }
        }

        public ActionResult Logout()
        {
            try
            {
                FormsAuthentication.SignOut();
                // Abandoning the session removes IDTipusEmpleat, so every later is_Authorized
                // check fails until the next login.
                Session.Abandon();
                return RedirectToAction("Index", "Home");
            }
            catch (Exception e)
            {
                ViewBag.Message = "Error no controlat";
                Session["ErrorMes"] = e.Message;
                return RedirectToAction("Logout", "Account");
            }
        }
    }
}

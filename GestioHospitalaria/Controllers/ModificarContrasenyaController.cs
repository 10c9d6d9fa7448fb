/*
 * Handles a password-change form. GET shows the empty form. POST checks that all four fields are
 * filled and that the new password differs from the old one, then passes the values to the model's
 * IsValidEntity. A non-null user leads to the confirmation page; otherwise the form is shown again
 * with an error. In both actions an exception stores its message in session and redirects to
 * Account/Logout.
 */
using GestioHospitalaria.Models;
using GestioHospitalaria.Tools;
using System;
using System.Web;
using System.Web.Mvc;

namespace GestioHospitalaria.Controllers
{
    public class ModificarContrasenyaController : Controller
    {
        [HttpGet()]
        public ActionResult Index()
        {
            try
            {
                return View();
            }
            catch (Exception ex)
            {
                ViewBag.Message = "Error no controlat";
                // The message goes in Session because ViewBag does not survive a redirect.
                Session["ErrorMes"] = ex.Message;
                return RedirectToAction("Logout", "Account");
            }
        }

        [HttpPost()]
        public ActionResult Index(ModificarContrasenyaModel model, bool test = false)
        {
            try
            {
                //Comprovem que l'usuari hagi emplenat totes els camps
                if (model.NovaContraseny != null && model.ConfNovaContraseny != null && model.AntigaContraseny != null && model.UserName != null)
                {
                    //Comprovem tota la resta de restriccions
                    if (model.NovaContraseny == model.AntigaContraseny)
                    {
                        //La Contrasenya ha de ser diferent a l'antiga
                        ModelState.AddModelError("", "La contrasenya nova no pot ser igual a la antiga");
                    }
                    else
                    {
                        // Runs only when every field is non-null and the new password differs from
                        // the old one; the test flag is passed on unchanged.
                        Usuari user = model.IsValidEntity(model.NovaContraseny, model.ConfNovaContraseny, model.AntigaContraseny, model.UserName, test);
                        if (user != null)
                        {
                            // Every branch, default included, redirects to ContrasenyaCanviada, so
                            // the user type does not change the result.
                            switch (user.ID_TipusEmpleat)
                            {
                                case (int)TipusUsuari.Metge:
                                    return RedirectToAction("Index", "ContrasenyaCanviada");
                                case (int)TipusUsuari.EnfermerSala:
                                    return RedirectToAction("Index", "ContrasenyaCanviada");
                                case (int)TipusUsuari.EnfermerUrgencies:
                                    return RedirectToAction("Index", "ContrasenyaCanviada");
                                case (int)TipusUsuari.Administrador:
                                    return RedirectToAction("Index", "ContrasenyaCanviada");
                                default:
                                    return RedirectToAction("Index", "ContrasenyaCanviada");
                            }
                        }
                        // Reached only when IsValidEntity returned null. If the confirmation
                        // differs from the new password, that mismatch is reported; otherwise the
                        // failure is shown as a wrong username or password.
                        if (model.ConfNovaContraseny != model.NovaContraseny)
                        {
                            //Verificem que l'usuari hagi modificat la contrasenya i l'hagi escrit bé
                            ModelState.AddModelError("", "No coincideixen les contrasenyes");
                        }
                        else
                            //Controlem que si el nom d'usuari i la contrasenya no són correctes, es mostri l'error
                            ModelState.AddModelError("", "El nom d'usuari o la contrasenya facilitada no és correcte.");
                    }
                }
                else
                {
                    ModelState.AddModelError("", "Has deixat camps buïts");
                }
                // Returning the same model shows the entered values again along with the
                // ModelState errors added above.
                return View(model);
            }
            catch (Exception ex)
            {
                ViewBag.Message = "Error no controlat";
                // Any exception from validation or the redirect logic ends here instead of showing
                // the form again.
                Session["ErrorMes"] = ex.Message;

                return RedirectToAction("Logout", "Account");
            }
        }
    }
}

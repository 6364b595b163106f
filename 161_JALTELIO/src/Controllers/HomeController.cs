/*
 * Serves the home page to signed-in users, sending them to the login page when the session check
 * reports expiry.
 */
using JALTELIO.Helper;
using JALTELIO.Models;
using System;
using System.Web;
using System.Web.Mvc;


namespace JALTELIO.Controllers
{
    [Authorize] 
    public class HomeController : Controller
    {
        [HttpGet]
        public ActionResult Index()
        {
            // Runs after Authorize admits the request; true means redirect.
            if (GenClass.isSessionExpire())
            {
                return RedirectToAction("Login", "Account");
            }

            return View();
        }

    }
}

/*
 * Serves one MVC page: Index renders its convention-located view with no model.
 */
using System;
using System.Web.Mvc;

namespace JALTELIO.Controllers
{
    public class FixedHeadersController : Controller
    {
        public ActionResult Index()
        {
            return View();
        }
    }
}

using System.Web;
using System.Web.Http;
using System.Web.Mvc;
using System.Web.Routing;

namespace JALTELIO
{
    /// <summary>
    /// The portal's start: the error filter, the Razor view engine, and the routes
    /// ({controller}/{action}/{id}, opening on the log in; api/{controller} for the Web API).
    /// </summary>
    public class MvcApplication : HttpApplication
    {
        protected void Application_Start()
        {
            GlobalFilters.Filters.Add(new HandleErrorAttribute());

            ViewEngines.Engines.Clear();
            ViewEngines.Engines.Add(new RazorViewEngine());

            RouteTable.Routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
            RouteTable.Routes.MapHttpRoute("DefaultApi", "api/{controller}/{id}", new { id = RouteParameter.Optional });
            RouteTable.Routes.MapRoute("Default", "{controller}/{action}/{id}",
                new { controller = "Account", action = "LogIn", id = UrlParameter.Optional });
        }
    }
}

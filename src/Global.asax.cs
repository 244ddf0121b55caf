/*
 * On start, maps /controller/action/id with MainOlx and Index as the defaults, then creates the
 * database and its tables if the database does not exist yet.
 */
using System.Web.Mvc;
using System.Web.Routing;
using mvcOlx.Models;

namespace mvcOlx
{
    public class MvcApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            RouteTable.Routes.MapRoute("Default", "{controller}/{action}/{id}",
                new { controller = "MainOlx", action = "Index", id = UrlParameter.Optional });
            new OlxEntities().Database.EnsureCreated();
        }
    }
}

/*
 * Deletes ads whose id and email both match, saving at once; NonAction keeps MVC from routing any
 * request to DeleteAd.
 */
using System.Linq;
using System.Web.Mvc;
using mvcOlx.Models;

namespace mvcOlx.Controllers
{
    public class submitAdController : Controller
    {
        [NonAction]
        public void DeleteAd(int id, string email)
        {
            OlxEntities olx = new OlxEntities();
            olx.Ads.RemoveRange(olx.Ads.Where(a => a.AdID == id && a.Email == email));
            olx.SaveChanges();
        }
    }
}

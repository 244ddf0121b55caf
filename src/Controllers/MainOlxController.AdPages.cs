/*
 * Serves the ad pages: removing, showing, editing and searching ads, plus a page that calls
 * facebookConnect. Each action except fb first sets ViewBag.person to the "loggedIn" session
 * value, or to a sign-in prompt when no one is logged in. Ad lookups create a new OlxEntities
 * context per request and query its Ads set by AdID or by category.
 */
using mvcOlx.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace mvcOlx.Controllers
{
    public partial class MainOlxController : Controller
    {
        public ActionResult Remove(string id)
        {
            if (Session["loggedIn"] != null)
            {
                ViewBag.person = Session["loggedIn"];
            }
            else
            {
                ViewBag.person = "Log in to My Account";
            }
            // Convert.ToInt32 turns a null id into 0 and throws on text such as "abc", so a bad
            // route value fails here.
            int id1 = Convert.ToInt32(id);
            submitAdController obj = new submitAdController();
            // DeleteAd is called only when someone is logged in, and it receives the session value
            // along with the id; the redirect to Profile happens either way.
            if (Session["loggedIn"] != null)
                obj.DeleteAd(id1, Session["loggedIn"].ToString());
            return RedirectToAction("Profile");
        }
        public ActionResult Detail(string id)
        {
            if (Session["loggedIn"] != null)
            {
                ViewBag.person = Session["loggedIn"];
            }
            else
            {
                ViewBag.person = "Log in to My Account";
            }
            OlxEntities obj = new OlxEntities();
            int id1 = Convert.ToInt32(id);
            var results = from r in obj.Ads where r.AdID == id1 select r;

            // The query runs at ToList; if no ad has this AdID, the view gets an empty list.
            List<Ad> detail = results.ToList();
            ViewBag.detail = detail;

            return View();
        }

        [HttpPost]
        public ActionResult Edit(string id)
        {
            if (Session["loggedIn"] != null)
            {
                ViewBag.person = Session["loggedIn"];
            }
            else
            {
                ViewBag.person = "Log in to My Account";
            }

            OlxEntities obj = new OlxEntities();
            int id1 = Convert.ToInt32(id);
            var results = from r in obj.Ads where r.AdID == id1 select r;

            List<Ad> advDetail = results.ToList();
            ViewBag.advDetail = advDetail;

            return View();
        }
        [HttpPost]
        public ActionResult Home(Ad obj)
        {
            if (Session["loggedIn"] != null)
            {
                ViewBag.person = Session["loggedIn"];
            }
            else
            {
                ViewBag.person = "Log in to My Account";
            }
            OlxEntities ob = new OlxEntities();

            // Upper-casing both sides makes the match case-insensitive, so searching "mob" finds
            // category "Mobiles"; results are newest first by AdID.
            List<Ad> ad = (from a in ob.Ads where (a.Category.ToUpper().Contains(obj.Category.ToUpper())) orderby a.AdID descending select a).ToList();

            // Matches render SearchResult with the default filter labels; no match renders the
            // Home view without data.
            if (ad.Count > 0)
            {
                ViewBag.data = ad;
                ViewBag.loc = "All Pakistan";
                ViewBag.cat = "All Categories";
                ViewBag.from = "From";
                ViewBag.to = "To";
                return View("SearchResult");

            }
            else
            {
                return View();
            }

        }
        public ActionResult fb()
        {
            // facebookConnect receives three empty ten-element arrays.
            string[] id = new string[10];
            string[] name = new string[10];
            string[] gender = new string[10];

            facebookConnect(id, name, gender);
            return View();
        }
    }
}

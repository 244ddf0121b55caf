/*
 * Serves the site's page actions. Most of them read the logged-in user from Session["loggedIn"]
 * and hand it to the view as ViewBag.person, or the placeholder "Log in to My Account" when no one
 * is logged in. Index and LoggingOut clear that session value, and Profile uses it as the email
 * that selects the user's ads. Home also starts a background thread running ScraperTimer.run when
 * scraperStarted is false.
 */
using HtmlAgilityPack;
using mvcOlx.Models;
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Threading;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace mvcOlx.Controllers
{
    public partial class MainOlxController : Controller
    {
        static int p;
        static string cat;
        static string loc;
        static string from;
        static string t;
        static string search;
        static string prov;

        /// <summary>
        /// Clears the login, so opening the index page signs the user out.
        /// </summary>
        public ActionResult Index()
        {
            Session["loggedIn"] = null;
            return View();
        }
        public ActionResult SignUp()
        {
            return View();
        }
        public ActionResult Login()
        {
            return View();
        }
        public ActionResult Email()
        {
            return View();
        }

        /// <summary>
        /// Prepares the contact form. The sender is the logged-in value, or empty for guests, and a
        /// title "Car" becomes the subject "Car Ad on OLX".
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult Email(string emailid, string title)
        {
            if (Session["loggedIn"] != null)
            {
                ViewBag.person = Session["loggedIn"];
            }
            else
            {
                ViewBag.person = "Log in to My Account";
            }
            // Comparing against the placeholder tells a guest from a logged-in user, because
            // person holds one or the other.
            if (ViewBag.person != "Log in to My Account")
            {
                ViewBag.by = ViewBag.person;
            }
            else
            {
                ViewBag.by = "";
            }
           

            ViewBag.sendTo = emailid;
            title += " Ad on OLX";
            ViewBag.subjectTitle = title;
            return View();
        }

        public ActionResult Rate()
        {
            return View();
        }

        public ActionResult Home()
        {
            if (Session["loggedIn"] != null)
            {
                ViewBag.person = Session["loggedIn"];
            }
            else
            {
                ViewBag.person = "Log in to My Account";
            }
            // A request that sees scraperStarted false starts the thread and sets the flag, so
            // later requests do not start another.
            if (!scraperStarted)
            {
                Thread scraperThread = new Thread(ScraperTimer.run);
                scraperThread.Start();
                scraperStarted = true;
            }
            
            return View();
        }

        public ActionResult SearchResults()
        {

            if (Session["loggedIn"] != null)
            {
                ViewBag.person = Session["loggedIn"];
            }
            else
            {
                ViewBag.person = "Log in to My Account";
            }
            // Sets the default filter labels shown before the user chooses any location, category
            // or price range.
            ViewBag.loc = "All Pakistan"; 
            ViewBag.cat = "All Categories";
            ViewBag.from = "From";
            ViewBag.to = "To";
            return View();
        }

        public ActionResult Profile()
        {
            if (Session["loggedIn"] != null)
            {
                ViewBag.person = Session["loggedIn"];
            }
            else
            {
                ViewBag.person = "Log in to My Account";
            }
            // Guests get the Login view rendered at this URL instead of a redirect.
            if (Session["loggedIn"] == null)
            {
                return View("Login");
            }
            // The session value is treated as the user's email and matched against Ad.Email to
            // list that user's ads.
            string email = Session["loggedIn"].ToString();
            OlxEntities db = new OlxEntities();
            var userAds =  db.Ads.Where(s => s.Email == email).ToList();
            ViewBag.userAds = userAds;
            return View();
        }

        public ActionResult LoggingOut()
        {
            if (Session["loggedIn"] != null)
            {
                Session["loggedIn"] = null;
            }
            ViewBag.person = "Log in to My Account";
            // After the session value is cleared, the browser is sent to the Login action.
            return RedirectToAction("Login");
        }
    }
}

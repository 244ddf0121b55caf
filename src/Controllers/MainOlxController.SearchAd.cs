/*
 * Handles a posted search: a non-empty term filters ads by title, city or category, newest first,
 * and for a signed-in user with no matches saves the term with their email. An empty term gives a
 * signed-in user the ads from CollaborativeFiltering, falling back to every ad, while a guest sees
 * every ad. Each returning branch renders the SearchResult partial with the first ten items and
 * default filter labels in ViewBag. The two non-guest branches set the shared CF flag to record
 * which path ran.
 */
using Facebook;
using mvcOlx.Models;
using PagedList;
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;
using HtmlAgilityPack;
using System.Data;


namespace mvcOlx.Controllers
{
    public partial class MainOlxController : Controller
    {
        [HttpPost, ActionName("SearchAd")]
        public ActionResult Home(string search_ad)
        {
            if (Session["loggedIn"] != null)
            {
                ViewBag.person = Session["loggedIn"];
            }
            else
            {
                ViewBag.person = "Log in to My Account";
            }

            OlxEntities context = new OlxEntities();

            if (search_ad != null && search_ad != "")
            {
                CF = false;

                var find_res = from s in context.Ads select s;
                // Matching ignores case because both sides are upper-cased, so "car" matches a
                // title "Used Car" or any city or category containing it.
                find_res = find_res.Where(c => c.Title.ToUpper().Contains(search_ad.ToUpper())
                    || c.City.ToUpper().Contains(search_ad.ToUpper())
                    || c.Category.ToUpper().Contains(search_ad.ToUpper()));
                find_res = find_res.OrderByDescending(s => s.AdID);
                var result = find_res.ToList();

                // Only signed-in users with zero matches get the term stored, since the record
                // needs the session's email.
                if (Session["loggedIn"] != null && result.Count == 0)
                {
                    not_found nf = new not_found();
                    nf.S_String = search_ad;
                    nf.Email = Session["loggedIn"].ToString();
                    context.not_found.Add(nf);
                    context.SaveChanges();

                }
                // Tests the whole Ads table, not the result, so an empty match list still renders;
                // only an empty table falls through to the Home view.
                if (context.Ads.Count() > 0)
                {
                    ViewBag.data = result;
                    ViewBag.pro = "All Provinces";
                    ViewBag.loc = "All Cities";
                    ViewBag.cat = "All Categories";
                    ViewBag.from = "From";
                    ViewBag.to = "To";
                    int pageSize = 10;
                    int pageNumber = 1;
                    // The page number is fixed at 1, so this action shows only the first ten
                    // results.
                    return PartialView("SearchResult", result.ToPagedList(pageNumber, pageSize));
                }
            }
            else if (Session["loggedIn"] != null)
            {
                CF = true;

                var result = CollaborativeFiltering();

                ViewBag.pro = "All Provinces";
                ViewBag.loc = "All Cities";
                ViewBag.cat = "All Categories";
                ViewBag.from = "From";
                ViewBag.to = "To";

                int pageSize = 10;
                int pageNumber = 1;

                var All_Ads = from s in context.Ads select s;

                // An empty recommendation list falls back to all ads, in no set order.
                if (result.Count > 0)
                {
                    ViewBag.data = result;
                    return PartialView("SearchResult", result.ToPagedList(pageNumber, pageSize));
                }
                else
                {
                    ViewBag.data = All_Ads.ToList();
                    return PartialView("SearchResult", All_Ads.ToList().ToPagedList(pageNumber, pageSize));
                }


            }
            else
            {
                var find_res = from s in context.Ads select s;

                ViewBag.pro = "All Provinces";
                ViewBag.loc = "All Cities";
                ViewBag.cat = "All Categories";
                ViewBag.from = "From";
                ViewBag.to = "To";

                int pageSize = 10;
                int pageNumber = 1;

                ViewBag.data = find_res.ToList();

                return PartialView("SearchResult", find_res.ToList().ToPagedList(pageNumber, pageSize));
            }

            // Reached only when a term was given and the Ads table is empty.
            return View("Home");


        }

    }
}

/*
 * Serves the ad search page. It builds one query over Ads from optional province, city, category,
 * price-range and free-text filters, echoing each filter to the view through ViewBag, and then
 * loads the matches with the highest AdID first. When a logged-in user's text search finds
 * nothing, the term and that user are stored in not_found. Results are paged ten at a time, as a
 * partial view for AJAX requests and as the SearchResult view otherwise.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using mvcOlx.Models;
using System.Web.UI;
using System.Data.SqlClient;
using Facebook;
using System.Net.Mail;
using HtmlAgilityPack;
using PagedList;


namespace mvcOlx.Controllers
{
    public partial class MainOlxController : Controller
    {

        [AllowAnonymous]
        public ActionResult Search(int? page, String category, String location, String from_price, String to, String search_ad, String province)
        {
            // The session value doubles as the greeting shown to the user.
            if (Session["loggedIn"] != null)
            {
                ViewBag.person = Session["loggedIn"];
                computeNsaveSimilarity(province,location,category);
                    
            }
            else
            {
                ViewBag.person = "Log in to My Account";
            }
          
            CF = false;
            ViewBag.pro = province;
            ViewBag.loc = location;
            ViewBag.cat = category;
            ViewBag.from = from_price;
            ViewBag.to = to;

            var cx = new OlxEntities();
            var ads = (from s in cx.Ads select s);
            var results = ads;


            // A placeholder, an empty string or null means no filter; matching is a
            // case-insensitive substring test, so "ab" matches any province containing it.
            if (province != "All Provinces" && province != ""&& province != null)
            {
                ViewBag.pro = province;
                results = results.Where(c => c.Province.ToUpper().Contains((province.ToUpper())));

            }

            if (location != "All Cities" && location != "" && location != null)
            {
                ViewBag.loc = location;
                results = results.Where(c => c.City.ToUpper().Contains(location.ToUpper()));

            }
            if (category != "All Categories" && category != "" && category != null)
            {
                ViewBag.cat = category;
                results = results.Where(c => c.Category.ToUpper().Contains(category.ToUpper()));

            }
            if (from_price != "" && from_price != null && from_price != "From")
            {
                ViewBag.from = from_price;
                // Any text other than the placeholder must be numeric, or Convert.ToInt32 throws.
                int from_p = Convert.ToInt32(from_price);
                results = results.Where(c => c.Price >= from_p);


            }
            if (to != "" && to != null && to != "To")
            {
                ViewBag.to = to;
                int to_p = Convert.ToInt32(to);
                // The range is half-open: from 100 to 200 keeps prices 100 through 199.
                results = results.Where(c => c.Price < to_p);


            }

            if (search_ad != "" && search_ad != null)
            {
                // A row matches when any one of title, city, category, province or brand contains
                // the text.
                results = results.Where(c => (c.Title.ToUpper().Contains(search_ad.ToUpper())|| c.City.ToUpper().Contains(search_ad.ToUpper())
                    || c.Category.ToUpper().Contains(search_ad.ToUpper()) || c.Province.ToUpper().Contains(search_ad.ToUpper())
                    || c.Brand.ToUpper().Contains(search_ad.ToUpper())));


            }
            results = results
                    .OrderByDescending(s => s.AdID);
            var list = results.ToList();


            // Only unmatched non-empty text searches by logged-in users are recorded.
            if (Session["loggedIn"] != null&&list.Count==0&&search_ad != "" && search_ad != null)
            {
                var nf = new not_found();
                nf.S_String = search_ad;
                nf.Email = Session["loggedIn"].ToString();
                cx.not_found.Add(nf);
                cx.SaveChanges();
            }


            ViewBag.data = list;
            // This counts every ad in the table, not the filtered list; when the table is empty,
            // the unpaged query goes to the partial view.
            if (ads.Count() > 0)
            {
                const int pageSize = 10;
                // Page defaults to 1; page 3 shows items 21 to 30.
                int pageNumber = (page ?? 1);
                var onePageOfAds = new PagedList<Ad>(list, pageNumber, pageSize);
                if (Request.IsAjaxRequest())
                    return PartialView("Partial1", onePageOfAds);
                else
                    return View("SearchResult", onePageOfAds);
                    }

            return PartialView("Partial1", results);
        }
    }
}

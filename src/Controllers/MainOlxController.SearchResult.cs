using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Data;
using mvcOlx.Models;
using PagedList;
using System.Web.UI;

namespace mvcOlx.Controllers
{
    public partial class MainOlxController : Controller
    {
        // GET OLX SEARCH RESULT 
        public ActionResult SearchResult(int? page, string category, string location, string from_price, string to, string search_ad, string province)
        {
            // The user's filter choices feed computeNsaveSimilarity only when someone is logged
            // in.
            if (Session["loggedIn"]!=null)
            {
                ViewBag.person =Session["loggedIn"]; /* get user email id from session */
                computeNsaveSimilarity(province, location, category);
                // fun call to calculate and store similarity score 
            }
            else
            {
                ViewBag.person = "Log in to My Account";
            }
            // Clears the flag that SearchAd may have set for any user.
            CF = false;
            ViewBag.pro = province;
            ViewBag.loc = location;
            ViewBag.cat = category;
            ViewBag.from = from_price;
            ViewBag.to = to;
            OlxEntities db = new OlxEntities();
            //**************  get all ads ********************* 
              var ads = from s in db.Ads
                           select s;
            var allAds = ads;
            // "All Provinces", "All Cities" and "All Categories" are the placeholders that skip a
            // filter.
            if (province != "All Provinces" && province != "" && province != null)
            {
                ViewBag.pro = province;
                /* filering ads on the basis of selection province on searching ads interface */
                ads = ads.Where(c => c.Province.ToUpper().Contains(province.ToUpper()));

            }
            if (location != "All Cities"&&location!=""&&location!=null)
            {
                ViewBag.loc = location;
                /* filering ads on the basis of selection city on searching ads interface */
                ads = ads.Where(c => c.City.ToUpper().Contains(location.ToUpper()));
            }
            if (category != "All Categories"&&category!=""&&category!=null)
            {
                ViewBag.cat = category;
                /* filering ads on the basis of selection category on searching ads interface */
                ads = ads.Where(c => c.Category.ToUpper().Contains(category.ToUpper()));
            }
            if (from_price != ""&&from_price!=null&&from_price!="From")
            {
                ViewBag.from = from_price;
                /* filering ads on the basis of selection from price on searching ads interface */
                int from_p = Convert.ToInt32(from_price);
                // Convert.ToInt32 above throws on any text that is not a number.
                ads = ads.Where(c => c.Price >= from_p);
            }
            if (to != "" && to != null && to != "To")
            {
                ViewBag.to = to;/* filering ads on the basis of selection to price on searching ads interface */
                int to_p = Convert.ToInt32(to);
                // Exclusive upper bound: from 500 to 1000 keeps 500 through 999. Ads without a
                // price match neither bound.
                ads = ads.Where(c => c.Price < to_p);
            }
            if(search_ad!="" &&search_ad!=null)
            { /* filering ads on the basis of selection entered search in searching interface */
                ads = ads.Where(c => c.Title.ToUpper().Contains(search_ad.ToUpper()) || c.City.ToUpper().Contains(search_ad.ToUpper()) || c.Category.ToUpper().Contains(search_ad.ToUpper()) || c.Province.ToUpper().Contains(search_ad.ToUpper()) || c.Brand.ToUpper().Contains(search_ad.ToUpper()));
            }
            ads = ads.OrderByDescending(s => s.AdID);
            var data = ads.ToList();
            // A logged-in user's text search with no results is saved to not_found.
            if(Session["loggedIn"]!=null &&data.Count==0&&search_ad!=""&&search_ad!=null)
            {
                not_found nf = new not_found();
                nf.S_String = search_ad;
                nf.Email = Session["loggedIn"].ToString();
                db.not_found.Add(nf);
                db.SaveChanges();
            }
            ViewBag.data = data;
           
            // allAds is the unfiltered query, so zero filtered results still render the paged
            // view.
            if (allAds.Count()>0)
            {
                //******************  apply paging on searching result *****************
                int pageSize = 10;
                // A missing page number defaults to 1.
                int pageNumber = (page ?? 1);
                var onePageOfProducts = new PagedList<Ad>(data, pageNumber, pageSize);
                if (Request.IsAjaxRequest())
                    return PartialView("Partial1", onePageOfProducts);
                else
                        return View("SearchResult", onePageOfProducts);
            }
            
            // Reached only when the Ads table is empty.
            return PartialView("Partial1", ads);
        }/* end of fun. SearchResult */
    }
}

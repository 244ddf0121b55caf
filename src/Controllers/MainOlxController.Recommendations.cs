/*
 * Recommends ads to the logged-in user and re-checks that user's failed searches, all keyed on the
 * email in Session["loggedIn"]. computeNsaveSimilarity counts each chosen province, city and
 * category in History, and CollaborativeFiltering later reads those counts. It splits province
 * entries from the other terms, then matches ads on city or category inside each province, or
 * across all ads if there are no province entries, and drops repeated ads. popup reruns each
 * stored not_found string against the ads, deletes the strings that now match, and shows the
 * matches or falls back to Home.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Data.SqlClient;
using mvcOlx.Models;
using System.Data;
using PagedList;
using HtmlAgilityPack;

namespace mvcOlx.Controllers
{
    public partial class MainOlxController : Controller
    {
        public List<Ad> CollaborativeFiltering()
        {
            OlxEntities mod = new OlxEntities();
            // Session["loggedIn"] must be set, since ToString is called on it directly.
            string userEmail = Session["loggedIn"].ToString();
            // Highest counts come first, so ads from the user's most-used terms lead the result;
            // the de-duplication below keeps the first copy, which preserves that order.
            List<History> hist = mod.Histories.Where(s => s.HistoryEmail == userEmail).ToList().OrderByDescending(s => s.HistoryCount).ToList();
            List<History> prov = new List<History>();
            for (int i = 0; i < hist.Count; i++)
            {
                if (hist[i].HistoryType == "Punjab" || hist[i].HistoryType == "Sindh" || hist[i].HistoryType == "Balochistan" || hist[i].HistoryType == "Khyberpakhtunkhwa")
                {
                    prov.Add(hist[i]);
                    // Stepping i back after RemoveAt keeps the next entry from being skipped; for
                    // example, [Punjab, Lahore, Sindh] leaves prov = [Punjab, Sindh] and hist =
                    // [Lahore].
                    hist.RemoveAt(i);
                    i--;
                }
            }
            IQueryable<Ad> all = mod.Ads.Select(s => s);
            List<Ad> rcmd = new List<Ad>();
            if (prov.Count != 0)
            {
                for (int i = 0; i < prov.Count; i++)
                {
                    string s = prov[i].HistoryType.ToUpper();
                    // The province filter stays a query, so the city/category filter below is
                    // combined with it into one database query.
                    IQueryable<Ad> provinceAds = all.Where(c => c.Province.ToUpper().Contains(s));
                    List<Ad> provinceAdList = provinceAds.ToList();
                    for (int j = 0; j < hist.Count; j++)
                    {
                        if (hist[j].HistoryType != null)
                        {
                            string t = hist[j].HistoryType.ToUpper();
                            IQueryable<Ad> matches = provinceAds.Where(c => c.City.ToUpper().Contains(t) || c.Category.ToUpper().Contains(t));
                            rcmd.AddRange(matches.ToList());
                        }

                    }
                    // This tests the whole list, not this province alone, so a province's full ad
                    // list is added only while no earlier province has produced any ad.
                    if (rcmd.Count == 0)
                    {
                        rcmd.AddRange(provinceAdList);
                    }
                }
            }
            else
            {
                for (int j = 0; j < hist.Count; j++)
                {
                    if (hist[j].HistoryType != null)
                    {
                        string t = hist[j].HistoryType.ToUpper();
                        IQueryable<Ad> matches = all.Where(c => c.City.ToUpper().Contains(t) || c.Category.ToUpper().Contains(t));
                        rcmd.AddRange(matches.ToList());
                    }
                }
            }
            int id = -1;
            // Each ad keeps its first position and later entries with the same AdID are removed;
            // j-- rechecks the entry that shifts into the removed slot.
            for (int i = 0; i < rcmd.Count; i++)
            {
                id = rcmd[i].AdID;
                for (int j = i + 1; j < rcmd.Count; j++)
                {
                    if (rcmd[j].AdID == id)
                    {
                        rcmd.RemoveAt(j);
                        j--;
                    }
                }
            }
            return rcmd;
        }
        // counts each real choice of the logged-in user's search in History, which CollaborativeFiltering reads
        public void computeNsaveSimilarity(string province, string location, string category)
        {
            OlxEntities mod = new OlxEntities();
            string userEmail = Session["loggedIn"].ToString();
            foreach (string type in new[] { province, location, category })
            {
                // Empty values and the "All ..." choices carry no preference, so they are not
                // counted.
                if (String.IsNullOrEmpty(type) || type == "All Provinces" || type == "All Cities" || type == "All Categories")
                    continue;
                History h = mod.Histories.FirstOrDefault(s => s.HistoryEmail == userEmail && s.HistoryType == type);
                if (h == null)
                    mod.Histories.Add(h = new History { HistoryEmail = userEmail, HistoryType = type });
                h.HistoryCount++;
            }
            // A single save stores both the new rows and the raised counts.
            mod.SaveChanges();
        }
        public ActionResult popup()
        {
            OlxEntities mod = new OlxEntities();
            ViewBag.check = true;
            if (Session["loggedIn"] != null)
            {
                ViewBag.person = Session["loggedIn"];
                string userEmail = Session["loggedIn"].ToString();
                List<not_found> searches = mod.not_found.Where(a => a.Email == userEmail).ToList();
                if (searches.Count != 0)
                {
                    List<Ad> avail = new List<Ad>();
                    for (int i = 0; i < searches.Count; i++)
                    {
                        // A search string matches if it appears, ignoring case, in the title,
                        // city, category, province or brand.
                        IQueryable<Ad> all = mod.Ads.Select(s => s);
                        string st = searches[i].S_String.ToUpper();
                        IQueryable<Ad> matches = all.Where(c => c.Title.ToUpper().Contains(st) || c.City.ToUpper().Contains(st) || c.Category.ToUpper().Contains(st) || c.Province.ToUpper().Contains(st) || c.Brand.ToUpper().Contains(st));
                        if (matches.ToList().Count > 0)
                        {
                            // The removal is stored only by SaveChanges below; any removed search
                            // has already added its matches to avail, so that save always runs
                            // after a removal.
                            mod.not_found.Remove(searches[i]);
                        }
                        avail.AddRange(matches.ToList());
                        
                    }
                    if (avail.Count != 0)
                    {
                        mod.SaveChanges();
                        ViewBag.found = avail;
                        return View("popup");
                    }
                    else
                    {
                        // Home is shown when the user has stored searches but none of them matches
                        // an ad yet.
                        return View("Home");
                    }

                }
            }
            else
            {
                ViewBag.person = "Log in to My Account";
            }
            return View("Home");
        }
    }
}

/*
 * Handles ad submission, editing and title search, with each action reading the session "loggedIn"
 * value into ViewBag.person for the layout. SubmitAd derives the next ad ID from the highest
 * stored AdID and saves any uploaded photo under that ID. It inserts the ad only when model state
 * is valid and eight required fields are set. Edit overwrites an existing ad only when the session
 * value equals the ad's stored Email, then redirects to Profile. searchPart returns a partial view
 * of ads whose Title contains the search text.
 */
using HtmlAgilityPack;
using mvcOlx.Models;
using PagedList;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace mvcOlx.Controllers
{
    public partial class MainOlxController : Controller
    {
        // GET: MainOlx
        [HttpGet]
        [ActionName("SubmitAd")]
        public ActionResult SubmitAd_Get()
        {
            // When nobody is logged in, the greeting becomes a sign-in prompt instead of the
            // session value.
            if (Session["loggedIn"] != null)
            {
                ViewBag.person = Session["loggedIn"];
            }
            else
            {
                ViewBag.person = "Log in to My Account";
            }
            return View();
        }
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult SubmitAd(Ad adv, HttpPostedFileBase AdPhoto)
        {
            if (Session["loggedIn"] != null)
            {
                ViewBag.person = Session["loggedIn"];
            }
            else
            {
                ViewBag.person = "Log in to My Account";
            }
            OlxEntities olx = new OlxEntities();
            int NextID;
            // Max over an empty set throws, so the count check picks 0 first; stored IDs 3 and 7
            // give NextID 8, and an empty table gives 1.
            if (olx.Ads.Count() != 0)
                NextID = (from p in olx.Ads
                          select p.AdID).Max();
            else
                NextID = 0;
            NextID += 1;
            string savepath = Server.MapPath("~/AdPhotos/");
            System.IO.Directory.CreateDirectory(savepath);
            TryUpdateModel(adv);
            if (AdPhoto != null)
            {
                // Both image fields point to the same file, named after the predicted ID, for
                // example "~/AdPhotos/8.jpg".
                AdPhoto.SaveAs(savepath + NextID + ".jpg");
                adv.AdImage = "~/AdPhotos/" + NextID + ".jpg";
                adv.AdLImage = "~/AdPhotos/" + NextID + ".jpg";
            }
            try
            {
                if (ModelState.IsValid)
                {

                    if (adv.Email != null && adv.City != null && adv.Name != null && adv.Phone != null && adv.Province != null && adv.Title != null && adv.AdDescription != null && adv.Category != null)
                    {
                        olx.Ads.Add(adv);
                        olx.SaveChanges();

                    }
                    // A valid model with any of the eight fields missing still returns the Home
                    // view, but nothing is saved.
                    return View("Home");
                }
            }
            catch (Exception)
            {
            }
            // Reached on invalid model state or on any exception while saving, so the form is
            // shown again.
            return View();
        }
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Edit(Ad adv, string id)
        {
            if (Session["loggedIn"] != null)
            {
                ViewBag.person = Session["loggedIn"];
            }
            else
            {
                ViewBag.person = "Log in to My Account";
            }
            OlxEntities olx = new OlxEntities();

            int ID = Convert.ToInt32(id);
            // The ad must exist and its Email must equal the session value, and all eight required
            // fields must be bound; otherwise nothing changes.
            if (Session["loggedIn"] != null && olx.Ads.Any(i => i.AdID == ID && i.Email == Session["loggedIn"].ToString()) && ModelState.IsValid && adv.Email != null && adv.City != null && adv.Name != null && adv.Phone != null && adv.Province != null && adv.Title != null && adv.AdDescription != null && adv.Category != null)
            {
                Ad adtoup = (from i in olx.Ads where i.AdID == ID select i).First();
                // A null AdImage keeps the stored picture, and AdLImage is not changed here.
                if (adv.AdImage != null)
                {
                    adtoup.AdImage = adv.AdImage;
                }
                adtoup.Brand = adv.Brand;
                adtoup.Category = adv.Category;
                adtoup.City = adv.City;
                adtoup.Email = adv.Email;
                adtoup.Name = adv.Name;
                adtoup.Phone = adv.Phone;
                adtoup.Price = adv.Price;
                adtoup.Province = adv.Province;
                adtoup.Title = adv.Title;
                adtoup.AdDescription = adv.AdDescription;
                olx.SaveChanges();
            }
            // The redirect happens whether or not the update ran.
            return RedirectToAction("Profile");
        }
        public ActionResult searchR()
        {
            return View();
        }
        [AllowAnonymous]
        [HttpGet]
        public PartialViewResult searchPart(int? page, string category, string location, string from_price, string to, string search_ad, string province)
        {
            OlxEntities olx = new OlxEntities();
            // Entity Framework turns Contains into a SQL substring match, and all matching ads are
            // loaded into a list before rendering.
            List<Ad> ads = olx.Ads.Where(x => x.Title.Contains(search_ad)).ToList();
            return PartialView("searchPart", ads);

        }
    }


}

/*
 * Searches ads by category, sends mail, opens a rating page and scrapes classified-ad listings.
 * Categorize filters the OlxEntities Ads by a case-insensitive category substring, puts the
 * highest AdID first, and returns one ten-item page of the SearchResult partial view. Sending
 * builds an SMTP message from the sender address and password it is given. Parsing downloads a
 * listing page, treats each inner table as one offer, and passes that offer's link, image and
 * category text to ReadCompleteAd. ReadCompleteAd fetches the offer page, reads fields by fixed
 * element positions into a data object, and Parsing appends it to the caller's list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Net;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using HtmlAgilityPack;
using System.Net.Mail;
using PagedList;
using System.Security.Cryptography;
using System.Web.Security.AntiXss;

using mvcOlx.Models;


namespace mvcOlx.Controllers
{
    public partial class MainOlxController : Controller
    {
        ////////SEARCH CATEGORIES BY CATEGORIES => BEGIN!!!!
        [HttpPost, ActionName("SearchCategories")]
        public ActionResult Categorize(string Category, int? page)   
        {
            if (Session["loggedIn"] != null)
            {
                // The session value becomes the user label. For logged-in users, the category is
                // also passed to computeNsaveSimilarity with the all-provinces and all-cities
                // placeholders.
                ViewBag.person = Session["loggedIn"];
                /////FOR RECOMMENDATION SYSTEM/////
                //Start
                computeNsaveSimilarity("All Provinces", "All Cities", Category);
                //End
            }
            else
                ViewBag.person = "Log in to My Account";


            if (Category != null)
            {
                // Any non-null category resets paging to the first page, so the page argument only
                // takes effect when Category is null.
                page = 1;
            }

            ViewBag.cat = Category;
            OlxEntities db = new OlxEntities();
            IQueryable<Ad> rows = from s in db.Ads
                                  select s;
            // Both sides are upper-cased before Contains, so "car" matches "Cars" and "Car Parts".
            IQueryable<Ad> matches = rows.Where(c => c.Category.ToUpper().Contains(Category.ToUpper()));
            matches = matches.OrderByDescending(s => s.AdID);
            List<Ad> Newrows = matches.ToList();
            // The test counts the unfiltered rows. A category with no matches still renders
            // SearchResult with an empty page, and Home is returned only when the Ads table itself
            // is empty.
            if (rows.Count() > 0)
            {
                ViewBag.data = Newrows;
                // Fixed placeholder values fill the province, city and price-range fields that the
                // result view reads.
                ViewBag.pro = "All Provinces";
                ViewBag.loc = "All Cities";
                ViewBag.cat = Category;
                ViewBag.from = "From";
                ViewBag.to = "To";
                int pagesize = 10;
                // A missing page falls back to 1. For example, page 3 with size 10 shows items 21
                // to 30 of Newrows.
                int pagenumber = (page ?? 1);
                var onepageOfRows = new PagedList<Ad>(Newrows, pagenumber, pagesize);
                return PartialView("SearchResult", onepageOfRows);
            }

            return View("Home");
        }
        ////////SEARCH CATEGORIES BY CATEGORIES => END!!!!

        ///////////////////////////////////////////
        //////////////Sending mail/////////////////
        //////////via mail to gmail users//////////
        ////////////////////////////////////////////
        public ActionResult Sending(string mailto, string subject, string mailBy, string pswrd, string msjbody)
        {
            if (Session["loggedIn"] != null)
                ViewBag.person = Session["loggedIn"];
            else
                ViewBag.person = "Log in to My Account";

            SmtpClient smtp = new SmtpClient();
            // Default credentials are turned off so the caller's address and password
            // authenticate. No host or port is set here, so they come from what the parameterless
            // SmtpClient reads from configuration.
            smtp.UseDefaultCredentials = false;
            smtp.DeliveryMethod = SmtpDeliveryMethod.Network;
            smtp.Credentials = new System.Net.NetworkCredential(mailBy, pswrd);

            MailMessage m = new MailMessage(mailBy, mailto);
            m.Subject = subject;
            m.Body = msjbody;
            // Send is synchronous, so an SMTP error throws out of the action before Home is
            // returned.
            smtp.Send(m);
            return View("Home");
        }

        ///////////////////////////////////////////
        //////////////Rating via POST/////////////
        ///////////////////////////////////////////
        public ActionResult Rating(string username, string useremailid)
        {
            if (Session["loggedIn"] != null)
                ViewBag.person = Session["loggedIn"];
            else
                ViewBag.person = "Log in to My Account";

            // Only the email id reaches the Detail view, as the rating receiver.
            ViewBag.receiver = useremailid;
            return View("Detail");
        }

        ///////////////////////////////////////////
        //////////////Data Parsing/////////////
        ///////////////////////////////////////////
        public static void Parsing(string website, List<data> list)
        {
            try
            {
                var webRequest = (HttpWebRequest)WebRequest.Create(website);
                var webResponse = (HttpWebResponse)webRequest.GetResponse();
                // The whole response is read into memory and the response is closed before any
                // parsing begins.
                var stream = new StreamReader(webResponse.GetResponseStream());
                var content = stream.ReadToEnd();
                webResponse.Close();
                HtmlDocument htmlSnippet = new HtmlDocument();
                htmlSnippet.LoadHtml(content);
                // The first table whose id contains offers_table is the listing container. If
                // there is none, nodes[0] throws and the catch ends the method without adding
                // anything.
                List<HtmlNode> nodes = htmlSnippet.DocumentNode.Descendants()
                    .Where(x => x.Name == "table" && x.Attributes["id"] != null && x.Attributes["id"].Value.Contains("offers_table")).ToList();
                List<HtmlNode> DocNodes = nodes[0].Descendants("table").ToList();

                foreach (HtmlNode docnode in DocNodes)
                {
                    // Only the first link, image, h3 and small element of each offer are read; an
                    // offer missing any of them throws.
                    string url = docnode.Descendants("a").ToList()[0].GetAttributeValue("href", null);
                    string images = docnode.Descendants("img").ToList()[0].GetAttributeValue("src", null);
                    string description = docnode.Descendants("h3").ToList()[0].InnerText;
                    string categoryLocation = docnode.Descendants("small").ToList()[0].InnerText;
                    // Whether a strong price element is present shifts the quantity paragraph from
                    // index 1 to index 2. These values are scoped inside the branches and are not
                    // passed to ReadCompleteAd.
                    if (docnode.Descendants("strong").ToList().Count != 0)
                    {
                        string currency = docnode.Descendants("strong").ToList()[0].InnerText;
                        string instock = docnode.Descendants("p").ToList()[2].InnerText; // quantity
                    }
                    else
                    {
                        string instock = docnode.Descendants("p").ToList()[1].InnerText; // quantity
                    }
                    // Each offer triggers its own HTTP request. A failure on any offer stops the
                    // loop through the outer catch, but offers already added stay in list.
                    data d = ReadCompleteAd(url, images, categoryLocation);
                    list.Add(d);      
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Splits the listing's category text, then downloads the offer page at url and reads its
        /// fields by position. Any missing element throws to the caller.
        /// </summary>
        public static data ReadCompleteAd(string url, string im, string categ)
        {
            ///////// <------------ GETTING CATEGORY AND SUB-CATEGORY -----------> //////////
            string category = "";
            string subcategory = "";
            bool flag = false;
            bool flag2 = false;
            // Characters before the first '»' form category. The i++ skips the character right
            // after it, and the subcategory then runs up to the first newline. For example, "Cars
            // » Sedans\nLahore" gives category "Cars " and subcategory "Sedans". Text without '»'
            // becomes the whole category, with an empty subcategory.
            for (var i=0; i < categ.Length;i++)
            {
                if (flag == false)
                {
                    if (categ[i] == '»')
                    {
                        flag = true;
                        i++;
                    }

                    else
                    {
                        category += categ[i];
                    }
                }
                else
                {
                    // Stop collecting after new line.
                    if(categ[i] == '\n')
                    {
                        flag2 = true;
                    }
                    if (flag2 == false)
                        subcategory += categ[i];
                }
            }
            ///////// <------------ GETTING CATEGORY AND SUB-CATEGORY -----------> //////////
            
            
            var webRequest = (HttpWebRequest)WebRequest.Create(url);
            var webResponse = (HttpWebResponse)webRequest.GetResponse();
            var stream = new StreamReader(webResponse.GetResponseStream());
            var content = stream.ReadToEnd();
            webResponse.Close();
            HtmlDocument htmlSnippet = new HtmlDocument();
            htmlSnippet.LoadHtml(content);
            List<HtmlNode> nodes = htmlSnippet.DocumentNode.Descendants()
                .Where(x => x.Name == "div" && x.Attributes["class"] != null && x.Attributes["class"].Value.Contains("clr offerbody")).ToList();
            // The third div inside the first "clr offerbody" div is read for the title, location
            // and date.
            List<HtmlNode> DocNodes = nodes[0].Descendants("div").ToList();
            string title = DocNodes[2].Descendants("h1").ToList()[0].InnerText;

            string location = DocNodes[2].Descendants("strong").ToList()[0].InnerText;
            string province = "", city = "";
            flag = false;
            // The text before the first comma becomes city. Every later character except commas
            // goes to province, spaces included. For example, "Lahore, Punjab" gives city "Lahore"
            // and province " Punjab", while "a,b,c" gives city "a" and province "bc".
            for (int i = 0; i < location.Length; i++) // splitting "city,province"
            {
                if (location[i] == ',')
                {
                    flag = true;
                    continue;
                }

                if (flag == false)
                {
                    city += location[i];
                }

                else
                {
                    province += location[i];
                }

            }

            string date = DocNodes[2].Descendants("small").ToList()[0].InnerText;
            nodes = htmlSnippet.DocumentNode.Descendants()
                .Where(x => x.Name == "div" && x.Attributes["class"] != null && x.Attributes["class"].Value.Contains("pricelabel tcenter")).ToList();

            string price;
            // The price stays empty when the price label has no strong child, but a page without
            // the label div throws at nodes[0].
            if (nodes[0].Descendants("strong").ToList().Count != 0)
            {
                price = nodes[0].Descendants("strong").ToList()[0].InnerText; // others
            }
            else
            {
                price = "";
            }

            nodes = htmlSnippet.DocumentNode.Descendants()
                .Where(x => x.Name == "p" && x.Attributes["class"] != null && x.Attributes["class"].Value.Contains("userdetails fleft marginleft15")).ToList();
            // The first two spans of the user details paragraph are taken as name and status, in
            // that order.
            string name = nodes[0].Descendants("span").ToList()[0].InnerText;
            string status = nodes[0].Descendants("span").ToList()[1].InnerText;

            nodes = htmlSnippet.DocumentNode.Descendants()
                .Where(x => x.Name == "div" && x.Attributes["class"] != null && x.Attributes["class"].Value.Contains("clr fleft marginleft15 contactitem brkword")).ToList();
            string number = nodes[0].Descendants("strong").ToList()[0].InnerText;

            nodes = htmlSnippet.DocumentNode.Descendants().Where(x => x.Name == "div" && x.Attributes["id"] != null && x.Attributes["id"].Value.Contains("textContent")).ToList();
            string textContent = nodes[0].Descendants("p").ToList()[0].InnerText;

            nodes = htmlSnippet.DocumentNode.Descendants().Where(x => x.Name == "div" && x.Attributes["id"] != null && x.Attributes["id"].Value.Contains("offerbottombar")).ToList();
            string note = nodes[0].Descendants("p").ToList()[0].InnerText;

            nodes = htmlSnippet.DocumentNode.Descendants().Where(x => x.Name == "img").ToList();
            // The detail image is the fifth img on the whole page, counted by position alone.
            string img = nodes[4].GetAttributeValue("src", null);


            // Both the listing thumbnail im and the page image img are kept, in the argument order
            // the data constructor takes.
            return new data(title, im, date, city, province, subcategory, category, price, name, status, textContent, number, note, img);
        }

    }

}

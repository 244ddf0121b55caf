/*
 * Handles account actions. Login looks up the user by email, checks the password against the
 * stored hash and puts the email in Session["loggedIn"]. Every action here reads that key to set
 * ViewBag.person. After login, each search string saved for the user in not_found is run again
 * against all ads, and any matches go to ViewBag.found for the Home view. Sign-up hashes the
 * password and adds a person only if the email is unused. A helper fills caller-supplied arrays
 * with Facebook friends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Facebook;
using System.Dynamic;
using mvcOlx.Models;
using PagedList;
using HtmlAgilityPack;
using System.Web.Script.Serialization;



namespace mvcOlx.Controllers
{
    public partial class MainOlxController : Controller
    {
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult Login(person obj)
        {
            OlxEntities dc = new OlxEntities();
            // Matches on exact email; only the first matching row's hash is checked below.
            List<person> check = dc.people.Where(a => a.Email == obj.Email).ToList();

            // Set to false on every path through this action.
            ViewBag.check = false;

            if (check.Count == 0)
            {
                ViewBag.Message = "Such a User does not exist!";
                return View(); //Such a User does not exist!
            }
            else if (!PasswordHash.ValidatePassword(obj.Pass, check[0].Pass))
            {
                ViewBag.Message = "Incorrect Password! Enter Again.";
                return View(); //Incorrect Password! Enter Again.
            }
            else
            {
                Session["loggedIn"] = obj.Email;
                if (Session["loggedIn"] != null)
                {
                    ViewBag.person = Session["loggedIn"];
                    List<not_found> f = dc.not_found.Where(a => a.Email == obj.Email).ToList();

                    if (f.Count!=0)
                    {
                        List<Ad> found = new List<Ad>();
                        // Runs one query per saved string. An ad that matches several strings is
                        // added once for each, so found can hold duplicates.
                        for (int j=0; j<f.Count; j++)
                        {
                            var ads = from s in dc.Ads
                                              select s;

                            // Uppercasing both sides makes the match case-insensitive, so a saved
                            // "lahore" matches City "Lahore".
                            var item = f[j].S_String.ToUpper();

                            var matches = ads.Where(c => (c.Title.ToUpper().Contains(item) ||
                                         c.City.ToUpper().Contains(item) ||
                                         c.Category.ToUpper().Contains(item) ||
                                         c.Province.ToUpper().Contains(item) ||
                                         c.Brand.ToUpper().Contains(item)));
                            found.AddRange(matches.ToList());
                        }

                        // ViewBag.found stays unset when nothing matched, so the view sees null
                        // instead of an empty list.
                        if (found.Count != 0)
                        {
                            ViewBag.found = found;
                        }
                    }

                }
                else
                {
                    ViewBag.person = "Log in to My Account";
                }
                return View("Home"); //Entry granted.
            }
            
        }

        [HttpGet]
        [ActionName("SignUp")]
        public ActionResult SignUp_Get()
        {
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

        [HttpPost]
        [ActionName("SignUp")]
        public ActionResult SignUp_Post()
        {

            if (Session["loggedIn"] != null)
            {
                ViewBag.person = Session["loggedIn"];
            }
            else
            {
                ViewBag.person = "Log in to My Account";
            }

            person per = new person();
            // Copies the posted form values into per and records any binding errors in ModelState
            // without throwing.
            TryUpdateModel(per);

            if (ModelState.IsValid && (per.Email != null && per.Pass != null))
            {
                // The plain password is replaced by its hash before the entity can be saved.
                per.Pass = PasswordHash.CreateHash(per.Pass);
                OlxEntities dc = new OlxEntities();
                List<person> check = dc.people.Where(a => a.Email == per.Email).ToList();

                // An existing email skips the insert silently, but Home is still shown as if
                // sign-up succeeded.
                if (check.Count == 0)
                {
                    dc.people.Add(per);
                    dc.SaveChanges();
                }
                return View("Home");
            }
            else
            {
                return View();
            }                
        }


        public ActionResult SubmitAd()
        {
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

        // reads the user's friends from Facebook's Graph API into the arrays, as many as they hold
        public void facebookConnect(string[] id, string[] name, string[] gender)
        {
            // The access token comes from the FacebookAccessToken app setting.
            var client = new FacebookClient(System.Configuration.ConfigurationManager.AppSettings["FacebookAccessToken"]);
            var friends = (IDictionary<string, object>)client.Get("me/friends?fields=id,name,gender");
            int i = 0;
            foreach (IDictionary<string, object> friend in (IEnumerable<object>)friends["data"])
            {
                // Stops once id is full. name and gender must be at least as long as id. If there
                // are fewer friends, the remaining entries keep their old values.
                if (i == id.Length)
                    break;
                id[i] = friend["id"].ToString();
                name[i] = friend["name"].ToString();
                gender[i] = friend["gender"].ToString();
                i++;
            }
            // Results reach the caller through the arrays themselves and reach the view through
            // ViewBag.
            ViewBag.id = id;
            ViewBag.name = name;
            ViewBag.gender = gender;
        }
    }
}

/*
 * Scrapes listing pages into Ad rows and searches them. tableAds passes each page address and one
 * shared list of data objects to Parsing. It then maps every entry in that list to a new Ad,
 * turning the price text into an integer, and saves all rows in one SaveChanges call. Websearch
 * reads the same Ads table back with an optional keyword filter. The nested data class carries the
 * scraped string values from the parsing step to the database mapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Web;
using System.Web.Mvc;
using PagedList;
using System.Timers;
using System.ComponentModel;
using mvcOlx.Models;

namespace mvcOlx.Controllers
{
    public partial class MainOlxController : Controller
    {
        static bool CF = false;
        static bool scraperStarted = false;
        static bool checking = false;




        //ASSIGNING ADS TO DATABASE
        public static void tableAds()
        {
            // One list collects entries across all pages, so every ad from every page is saved in
            // the same batch.
            List<data> ad = new List<data>();
            //For loop is used to iterate all the pages containing 
            for (int i = 1; i < 10; i++)
            {
                string temp = "http://olx.com.pk/all-results/?search%5Bdescription%5D=1&page=" + i;
                Parsing(temp, ad);//Function call to the parsing method
            }

            // The context is created only after all pages are parsed. The braces below are a plain
            // block, not a using statement, so the context is not disposed here.
            var context = new OlxEntities();
            {
                foreach (var item in ad)
                {
                    var add = new Ad();


                    //*************ASSIGNING VARIABLES*************
                    add.Ad_time = item.getTime();
                    add.AdDescription = item.getDescription();
                    add.AdImage = item.getSImage();
                    add.AdLImage = item.getLImage();
                    add.Category = item.getCateg();
                    add.City = item.getCity();
                    add.Name = item.getName();
                    add.note = item.getNote();
                    add.P_Status = item.getStatus();
                    add.Phone = item.getNumber();

                    // Price text is cleaned in two passes: the first three characters are dropped,
                    // then every comma is removed. For example, "Rs 12,500" becomes "12,500" and
                    // then "12500", which parses to 12500.
                    var s = item.getprice();
                    var a = "";
                    var str = "";
                    if (s != "")
                    {
                        // If the price has three characters or fewer, a stays empty, so str stays
                        // empty and the parse below fails.
                        for (int h = 3; h < s.Length; h++)
                        {
                            a = a + s[h];
                        }
                        for (int k = 0; k < a.Length; k++)
                        {
                            if (a[k] != ',')
                            {
                                str = str + a[k];
                            }

                        }
                    }
                 
                    int d;
                    // If the cleaned text is not a valid int (empty, out of range, or containing
                    // other characters), Price keeps its default value and the ad is still added.
                    if (int.TryParse(str, out d))
                    {
                        add.Price = d;
                    }
                 
                    add.Province = item.getProvince();
                    add.Title = item.getTitle();
                    add.Brand = item.getBrand();
                   

                    context.Ads.Add(add);
                }
            }
            // Any exception from saving is caught and dropped, so the caller gets no signal
            // whether the batch was stored.
            try
            {
                context.SaveChanges();
            }
            catch (Exception)
            {
            }


        }

        /// <summary>
        /// Returns every ad when str is null or empty. Otherwise it keeps ads where any of five
        /// text columns contains str, ignoring case.
        /// </summary>
        public List<Ad> Websearch(string str)
        {
            OlxEntities db = new OlxEntities();
            var result = from s in db.Ads
                         select s;
            if (!String.IsNullOrEmpty(str))
            {
                // Both sides are upper-cased so the match does not depend on letter case; for
                // example "lahore" matches a City of "Lahore".
                result = result.Where(c => c.Title.ToUpper().Contains(str.ToUpper()) || c.City.ToUpper().Contains(str.ToUpper()) || c.Category.ToUpper().Contains(str.ToUpper()) || c.Province.ToUpper().Contains(str.ToUpper()) || c.Brand.ToUpper().Contains(str.ToUpper()));

            }

            // Results are ordered by descending AdID. The query is built lazily and runs against
            // the database only at ToList.
            result = result.OrderByDescending(s => s.AdID);

            return result.ToList();


        }



        /// <summary>
        /// Holds one scraped ad, with every value, price included, kept as text until tableAds
        /// converts it.
        /// </summary>
        public class data
        {
            string title;
            string simage;
            string limage;
            string time;
            string city;
            string brand;
            string province;
            string category;
            string price;
            string name;
            string status;
            string description;
            string number;
            string note;
            public data()
            {

            }





            /// <summary>
            /// The parameter order differs from the field order: limg comes last, after not, so
            /// callers pass the large image address at the end.
            /// </summary>
            public data(string t, string simg, string tim, string cty, string prov, string br, string categ, string p, string n
                  , string s, string d, string num, string not, string limg)
            {
                title = t;
                simage = simg;
                time = tim;
                city = cty;
                province = prov;
                brand = br;
                category = categ;
                price = p;
                name = n;
                status = s;
                description = d;
                number = num;
                note = not;
                limage = limg;
            }


            public string getTime()
            {
                return time;
            }
            public string getTitle()
            {
                return title;
            }
            public string getprice()
            {
                return price;
            }
            public string getCity()
            {
                return city;
            }
            public string getSImage()
            {
                return simage;
            }
            public string getLImage()
            {
                return limage;
            }
            public string getName()
            {
                return name;
            }

            public string getDescription()
            {
                return description;
            }
            public string getNumber()
            {
                return number;
            }
            public string getStatus()
            {
                return status;
            }
            public string getNote()
            {
                return note;
            }
            public string getCateg()
            {
                return category;
            }
            public string getBrand()
            {
                return brand;
            }
            public string getProvince()
            {
                return province;
            }
            /// <summary>
            /// Only six fields have setters; title, images, time, location, category, brand and
            /// price can be set only through the constructor.
            /// </summary>
            public void setLImage(string img)
            {
                limage = img;
            }
            public void setName(string n)
            {
                name = n;
            }
            public void setDescription(string d)
            {
                description = d;
            }
            public void setNumber(string n)
            {
                number = n;
            }
            public void setStatus(string s)
            {
                status = s;
            }
            public void setNote(string n)
            {
                note = n;
            }
       

                    
        }//Data Class
    }
}

/*
 * Entity Framework Core context over a PostgreSQL database, with tables of ads, of email and
 * password rows, of search strings tied to an email, and of typed counts tied to an email. Callers
 * build a context, query or change a set, then call SaveChanges.
 */
using System.Configuration;
using Microsoft.EntityFrameworkCore;

namespace mvcOlx.Models
{
    public class OlxEntities : DbContext
    {
        public DbSet<Ad> Ads { get; set; }
        public DbSet<person> people { get; set; }
        public DbSet<not_found> not_found { get; set; }
        public DbSet<History> Histories { get; set; }

        /// <summary>
        /// Runs for each new context, so the connection string named OlxEntities must be in the app
        /// config every time a context is built.
        /// </summary>
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            optionsBuilder.UseNpgsql(ConfigurationManager.ConnectionStrings["OlxEntities"].ConnectionString);
        }
    }

    public class Ad
    {
        public int AdID { get; set; }
        public string Title { get; set; }
        public string Category { get; set; }
        public string Brand { get; set; }
        /// <summary>
        /// Nullable, so an ad may be stored with no price.
        /// </summary>
        public int? Price { get; set; }
        public string City { get; set; }
        public string Province { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string AdDescription { get; set; }
        public string AdImage { get; set; }
        public string AdLImage { get; set; }
        /// <summary>
        /// Kept as text as given, not as a date value.
        /// </summary>
        public string Ad_time { get; set; }
        public string note { get; set; }
        public string P_Status { get; set; }
    }

    public class person
    {
        /// <summary>
        /// ID, like AdID and HistoryID, is taken as the key by the EF Core naming convention, so
        /// the database generates it on insert.
        /// </summary>
        public int ID { get; set; }
        public string Email { get; set; }
        public string Pass { get; set; }
    }

    public class not_found
    {
        public int ID { get; set; }
        public string S_String { get; set; }
        public string Email { get; set; }
    }

    public class History
    {
        public int HistoryID { get; set; }
        public string HistoryEmail { get; set; }
        public string HistoryType { get; set; }
        public int HistoryCount { get; set; }
    }
}

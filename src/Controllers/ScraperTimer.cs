using System.Timers;

namespace mvcOlx.Controllers
{
    // Started once by Home: scrapes olx.com.pk at once, then once a day.
    public static class ScraperTimer
    {
        static Timer daily;

        public static void run()
        {
            // The first scrape runs on the caller's thread before the timer starts.
            MainOlxController.tableAds();
            // 24 × 60 × 60 × 1000 = 86,400,000 ms, one day. The Timer repeats until stopped.
            daily = new Timer(24 * 60 * 60 * 1000);
            daily.Elapsed += (sender, e) => MainOlxController.tableAds();
            daily.Start();
        }
    }
}

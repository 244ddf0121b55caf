/*
 * Checks that visiting Home starts copying the ads listed in stubs/olx-ads.json into the site,
 * reading back every field of the first ad and searching for the last ad by title.
 */
using System.Text.Json;
using System.Text.RegularExpressions;

namespace mvcOlx.Tests;

public class ScraperTests
{
    [Fact]
    public void HomeVisitCopiesTheAdsOfOlx()
    {
        var ads = JsonDocument.Parse(File.ReadAllText(Path.Combine(Browser.Root, "stubs/olx-ads.json"))).RootElement;
        var ad = ads[0];
        string Field(string name) => ad.GetProperty(name).GetString();
        var browser = new Browser();
        browser.Get("Home");
        string id = "";
        // The copying runs in the background, so the search is polled once a second, for up to 60
        // tries, until a detail link appears.
        for (int i = 0; i < 60 && id == ""; i++, Thread.Sleep(1000))
            id = Regex.Match(browser.Get("Search?search_ad=" + Field("title")), "Detail/(\\d+)\"").Groups[1].Value;
        string detail = browser.Get("Detail/" + id);
        foreach (var (property, value) in new[] { ("Title", "title"), ("City", "city"), ("Province", "province"), ("Category", "category"),
            ("Brand", "subcategory"), ("Name", "name"), ("Phone", "phone"), ("AdDescription", "description"), ("Ad_time", "date"),
            ("AdImage", "image"), ("AdLImage", "large") })
            Assert.Contains($"{property}: {Field(value)}", detail);
        // Price is checked against a fixed number instead of being read from the JSON.
        Assert.Contains("Price: 25000", detail);
        // the last ad's location has no province after its comma
        string last = ads[ads.GetArrayLength() - 1].GetProperty("title").GetString();
        // That ad must still be stored and found by its title.
        Assert.Contains($">{last}</a>", browser.Get("Search?search_ad=" + last));
    }
}

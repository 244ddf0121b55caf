/*
 * Exercises the search actions, paging, the popup and recommendations against ads submitted by a
 * logged-in user. The assembly attribute runs tests one at a time because they all share the one
 * running site and its database.
 */
using System.Text.RegularExpressions;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace mvcOlx.Tests;

public class SearchTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets a fresh user whose search
    /// history starts empty.
    /// </summary>
    readonly Browser user = Browser.User();

    // submits an ad whose category is the given word, and returns its title
    string AdIn(string category, string province = "Punjab", string price = "1500")
    {
        string title = Browser.NewWord();
        var ad = user.Ad(title);
        ad["Category"] = category;
        ad["Province"] = province;
        ad["Price"] = price;
        user.SubmitAd(ad);
        return title;
    }

    /// <summary>
    /// Pulls out "Page 1 of N" so that two result pages can be compared by page count; the result
    /// is empty text when no such line appears.
    /// </summary>
    static string PageCount(string page) => Regex.Match(page, "Page 1 of \\d+").Value;

    [Fact]
    public void QuickSearchFindsTitlesWithoutRegardToCase()
    {
        string title = AdIn("Mobiles");
        // The title in upper case must still be found, so the quick search ignores case.
        Assert.Contains($">{title}</a>", new Browser().Post("SearchAd", "search_ad", title.ToUpper()));
    }

    [Fact]
    public void EmptyQuickSearchShowsAllAdsToAnonymousUsersAndUsersWithoutHistory()
    {
        string all = PageCount(new Browser().Get("Search"));
        Assert.NotEmpty(all);
        Assert.Equal(all, PageCount(new Browser().Post("SearchAd", "search_ad", "")));
        // This user is new and has no history, so the empty search must show all ads, just as it
        // does for an anonymous visitor.
        Assert.Equal(all, PageCount(user.Post("SearchAd", "search_ad", "")));
    }

    [Fact]
    public void SearchPageOffersTheFilters()
    {
        string page = new Browser().Get("SearchResults");
        Assert.Contains("action=\"/MainOlx/Search\"", page);
        foreach (var choice in new[] { "All Provinces", "Khyberpakhtunkhwa", "All Cities", "All Categories", "From", "To" })
            Assert.Contains(choice, page);
    }

    [Fact]
    public void SearchFiltersByProvinceCityCategoryAndWords()
    {
        string category = Browser.NewWord();
        string wanted = AdIn(category, "Balochistan"), other = AdIn(category, "Sindh");
        // The two ads differ only in province, and both get Nokia and Lahore from Ad, so NOKIA
        // matches their brand rather than the title, regardless of case.
        string page = new Browser().Get($"Search?province=Balochistan&location=Lahore&category={category}&from_price=From&to=To&search_ad=NOKIA");
        Assert.Contains($">{wanted}</a>", page);
        Assert.DoesNotContain(other, page);
    }

    [Fact]
    public void SearchResultFiltersByCategory()
    {
        string category = Browser.NewWord();
        string title = AdIn(category);
        // Placeholder values such as All Provinces and From mean no filter, and leaving the fields
        // out entirely must give the same result.
        Assert.Contains($">{title}</a>", new Browser().Get($"SearchResult?province=All Provinces&location=All Cities&category={category}&from_price=From&to=To&search_ad="));
        Assert.Contains($">{title}</a>", new Browser().Get("SearchResult?category=" + category));
    }

    [Fact]
    public void CategoryButtonsAndPostedHomeListTheCategory()
    {
        string category = Browser.NewWord();
        string title = AdIn(category);
        Assert.Contains($">{title}</a>", new Browser().Post("SearchCategories", "Category", category));
        // Posting a category to Home lists the same ads as the category buttons.
        Assert.Contains($">{title}</a>", new Browser().Post("Home", "Category", category));
    }

    [Fact]
    public void SearchPartFindsTitles()
    {
        string title = AdIn("Mobiles");
        Assert.Contains("action=\"/MainOlx/searchPart\"", new Browser().Get("searchR"));
        Assert.Contains($">{title}</a>", new Browser().Get("searchPart?search_ad=" + title));
    }

    [Fact]
    public void FromPriceIsInclusiveAndToPriceExclusive()
    {
        string category = Browser.NewWord();
        string below = AdIn(category, price: "100"), from = AdIn(category, price: "200"), to = AdIn(category, price: "300");
        // The prices are 100, 200 and 300 with from 200 and to 300, so only the ad at 200 passes,
        // because from is inclusive and to is exclusive.
        string page = new Browser().Get($"Search?category={category}&from_price=200&to=300");
        Assert.Contains(from, page);
        Assert.DoesNotContain(below, page);
        Assert.DoesNotContain(to, page);
        foreach (var action in new[] { "Search", "SearchResult" })
            Assert.True(new Browser().GetFails($"{action}?category={category}&from_price=200&to=3,000"));
    }

    [Fact]
    public void ResultsComeTenAPageNewestFirstAndPagingKeepsTheFilters()
    {
        string category = Browser.NewWord();
        // Eleven ads at ten per page, newest first, push the oldest one, titles[0], onto page 2.
        var titles = Enumerable.Range(0, 11).Select(i => AdIn(category)).ToList();
        string first = new Browser().Get($"Search?category={category}");
        Assert.Contains("Page 1 of 2", first);
        Assert.All(titles.Skip(1), title => Assert.Contains(title, first));
        Assert.DoesNotContain(titles[0], first);
        // The query of the Next link is unescaped from &amp; so that page 2 keeps the category
        // filter.
        string next = Regex.Match(first, "href=\"/MainOlx/(Search\\?page=2[^\"]*)\">Next").Groups[1].Value.Replace("&amp;", "&");
        Assert.Contains(titles[0], new Browser().Get(next));
    }

    [Fact]
    public void PopupShowsAdsForEarlierSearchesOnce()
    {
        string word = Browser.NewWord();
        // This search finds nothing and the category search finds nothing either. The popup first
        // shows only the search form; once an ad in the category named by that word exists, the
        // popup shows it once and never again.
        user.Post("SearchAd", "search_ad", word);
        user.Get("Search?category=" + Browser.NewWord());
        Assert.Contains("action=\"/MainOlx/SearchAd\"", user.Get("popup"));
        string title = AdIn(word);
        Assert.Contains($">{title}</a>", user.Get("popup"));
        Assert.DoesNotContain(title, user.Get("popup"));
    }

    [Fact]
    public void RecommendationsFollowTheSearchedProvinceAndCategory()
    {
        string category = Browser.NewWord();
        string wanted = AdIn(category, "Sindh"), otherProvince = AdIn(category, "Punjab"), otherCategory = AdIn(Browser.NewWord(), "Sindh");
        // Searching Sindh and then the category records this user's interest, so an empty quick
        // search afterwards shows only the ad that matches both.
        user.Get("Search?province=Sindh&location=All Cities&category=All Categories");
        user.Post("SearchCategories", "Category", category);
        string page = user.Post("SearchAd", "search_ad", "");
        Assert.Contains(wanted, page);
        Assert.DoesNotContain(otherProvince, page);
        Assert.DoesNotContain(otherCategory, page);
    }
}

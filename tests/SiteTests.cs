/*
 * Checks that the root page links to Home, Login and SignUp, and that Home offers anonymous
 * visitors the quick search box and a login link.
 */
namespace mvcOlx.Tests;

public class SiteTests
{
    [Fact]
    public void LandingPageLinksToTheSite()
    {
        string page = new Browser().Get("/");
        Assert.Contains("href=\"/MainOlx/Home\"", page);
        Assert.Contains("href=\"/MainOlx/Login\"", page);
        Assert.Contains("href=\"/MainOlx/SignUp\"", page);
    }

    [Fact]
    public void HomePageHasTheSearchBox()
    {
        string page = new Browser().Get("Home");
        Assert.Contains("action=\"/MainOlx/SearchAd\"", page);
        Assert.Contains("name=\"search_ad\"", page);
        Assert.Contains("Log in to My Account", page);
    }
}

/*
 * Drives sign-up, login and logout through the running site with Browser. Each test uses fresh
 * emails from NewWord so that runs do not collide, and Browser.User signs up and logs in with the
 * password secret1.
 */
namespace mvcOlx.Tests;

public class AccountTests
{
    [Fact]
    public void SignUpThenLogInKeepsTheUserOnLaterPages()
    {
        var user = new Browser { Email = Browser.NewWord() + "@example.pk" };
        // A successful sign-up lands on a page that holds the quick search form.
        Assert.Contains("action=\"/MainOlx/SearchAd\"", user.Post("SignUp", "Email", user.Email, "Pass", "secret1"));
        Assert.Contains(user.Email, user.Post("Login", "Email", user.Email, "Pass", "secret1"));
        // The session cookie carries the login, so the SubmitAd form comes back with the email
        // already filled in.
        Assert.Contains($"value=\"{user.Email}\"", user.Get("SubmitAd"));
    }

    [Fact]
    public void LogOutShowsLoginThenAnAnonymousPage()
    {
        var user = Browser.User();
        // LoggingOut returns the login form, and after it Home no longer shows the user.
        Assert.Contains("<h2>Log in</h2>", user.Get("LoggingOut"));
        string home = user.Get("Home");
        Assert.Contains("Log in to My Account", home);
        Assert.DoesNotContain(user.Email, home);
    }

    [Fact]
    public void LoginRefusesUnknownUsersAndWrongPasswords()
    {
        var user = Browser.User();
        var browser = new Browser();
        Assert.Contains("Such a User does not exist!", browser.Post("Login", "Email", Browser.NewWord() + "@example.pk", "Pass", "secret1"));
        Assert.Contains("Incorrect Password! Enter Again.", browser.Post("Login", "Email", user.Email, "Pass", "secret2"));
        Assert.Contains("Log in to My Account", browser.Get("Home"));
    }

    [Fact]
    public void AnEmailIsNotSignedUpTwice()
    {
        var user = Browser.User();
        // A second sign-up with an email already taken must not replace the password, so "another"
        // is refused while secret1 still works.
        new Browser().Post("SignUp", "Email", user.Email, "Pass", "another");
        Assert.Contains("Incorrect Password! Enter Again.", new Browser().Post("Login", "Email", user.Email, "Pass", "another"));
        Assert.Contains(user.Email, new Browser().Post("Login", "Email", user.Email, "Pass", "secret1"));
    }

    [Fact]
    public void SignUpWithAnEmptyFieldShowsTheFormAgain()
    {
        string email = Browser.NewWord() + "@example.pk";
        // An empty password keeps the sign-up form on screen and creates no user, so a later login
        // reports the user as unknown.
        Assert.Contains("<h2>Sign up</h2>", new Browser().Post("SignUp", "Email", email, "Pass", ""));
        Assert.Contains("Such a User does not exist!", new Browser().Post("Login", "Email", email, "Pass", ""));
    }

    [Fact]
    public void LoginListsAdsThatNowMatchAnEarlierSearchThatFoundNothing()
    {
        var user = Browser.User();
        string word = Browser.NewWord();
        user.Post("SearchAd", "search_ad", word);
        // The word matched nothing when it was searched, so login lists nothing for it; once an ad
        // titled with that word exists, the next login links to that ad.
        Assert.DoesNotContain(word, user.Post("Login", "Email", user.Email, "Pass", "secret1"));
        user.SubmitAd(user.Ad(word));
        Assert.Contains($">{word}</a>", user.Post("Login", "Email", user.Email, "Pass", "secret1"));
    }
}

/*
 * Covers emailing a seller from an ad, the rating form, and the Facebook page that lists friends
 * from the graph.json answers.
 */
using System.Text.Json;

namespace mvcOlx.Tests;

public class ContactTests
{
    [Fact]
    public void EmailFromAnAdReachesTheSeller()
    {
        var seller = Browser.User();
        var buyer = Browser.User();
        string title = Browser.NewWord(), body = Browser.NewWord();
        seller.SubmitAd(seller.Ad(title));
        string detail = buyer.Get("Detail/" + seller.AdId(title));
        // The detail page carries the seller's address in a field named emailid.
        Assert.Contains($"name=\"emailid\" value=\"{seller.Email}\"", detail);
        string form = buyer.Post("Email", "emailid", seller.Email, "title", title);
        Assert.Contains($"value=\"{title} Ad on OLX\"", form);
        Assert.Contains($"name=\"mailBy\" value=\"{buyer.Email}\"", form);
        // Sending writes each message as a file under run/mail, and the message is found here by
        // its unique body.
        buyer.Post("Sending", "mailto", seller.Email, "subject", title + " Ad on OLX", "mailBy", buyer.Email, "pswrd", "gmail-password", "msjbody", body);
        string message = Directory.GetFiles(Path.Combine(Browser.Root, "run/mail")).Select(File.ReadAllText).Single(m => m.Contains(body));
        Assert.Contains("From: " + buyer.Email, message);
        Assert.Contains("To: " + seller.Email, message);
        Assert.Contains($"Subject: {title} Ad on OLX", message);
        // A mailBy value with no @ must make Sending answer with an error.
        Assert.True(new Browser().PostFails("Sending", "mailto", seller.Email, "mailBy", "buyer.example.pk", "msjbody", body));
    }

    [Fact]
    public void RatingShowsTheSellerToRate()
    {
        string seller = Browser.NewWord() + "@example.pk";
        Assert.Contains($"value=\"{seller}\"", new Browser().Get("Rate?useremailid=" + seller));
        // Rating echoes the email that was passed in useremailid.
        Assert.Contains("Rate the seller: " + seller, new Browser().Post("Rating", "username", "Ali", "useremailid", seller));
    }

    [Fact]
    public void FacebookPageListsTheFriends()
    {
        string page = new Browser().Get("fb");
        var graph = JsonDocument.Parse(File.ReadAllText(Path.Combine(Browser.Root, "stubs/Facebook/graph.json")));
        // Each friend under me/friends data must appear as its id, name and gender separated by
        // spaces.
        foreach (var friend in graph.RootElement.GetProperty("me/friends").GetProperty("data").EnumerateArray())
            Assert.Contains($"{friend.GetProperty("id")} {friend.GetProperty("name")} {friend.GetProperty("gender")}", page);
    }
}

/*
 * Follows an ad through the site: submitting it with or without a photo, listing it on Profile,
 * showing its detail, editing and removing it, and refusing an ad that lacks a required field.
 */
namespace mvcOlx.Tests;

public class AdTests
{
    static readonly byte[] Photo = { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 4, 5, 0xFF, 0xD9 };

    [Fact]
    public void SubmittedAdServesItsPhoto()
    {
        var user = Browser.User();
        string title = Browser.NewWord();
        user.SubmitAd(user.Ad(title), Photo);
        // AdId reads the id from the link on the Profile page, so the ad must have been stored
        // under this user.
        string id = user.AdId(title);
        Assert.Contains($"src=\"/AdPhotos/{id}.jpg\"", user.Get("Detail/" + id));
        // The served file must equal the uploaded bytes exactly.
        Assert.Equal(Photo, user.GetBytes($"/AdPhotos/{id}.jpg"));
    }

    [Fact]
    public void ProfileListsOnlyTheUsersOwnAds()
    {
        var user = Browser.User();
        var other = Browser.User();
        string mine = Browser.NewWord(), theirs = Browser.NewWord();
        user.SubmitAd(user.Ad(mine));
        other.SubmitAd(other.Ad(theirs));
        string profile = user.Get("Profile");
        Assert.Contains(mine, profile);
        Assert.DoesNotContain(theirs, profile);
        // Without a login, Profile shows the login form.
        Assert.Contains("<h2>Log in</h2>", new Browser().Get("Profile"));
    }

    [Fact]
    public void EditSavesTheFormAndKeepsTheImage()
    {
        var user = Browser.User();
        string title = Browser.NewWord(), newTitle = Browser.NewWord();
        user.SubmitAd(user.Ad(title), Photo);
        string id = user.AdId(title);
        Assert.Contains($"value=\"{title}\"", user.Post("Edit", "id", id));
        var edited = user.Ad(newTitle);
        edited["Price"] = "2750";
        // Edit is driven by a GET with every field in the query string, and each value is escaped.
        string query = $"Edit?id={id}&" + string.Join("&", edited.Select(f => f.Key + "=" + Uri.EscapeDataString(f.Value)));
        user.Get(query);
        // Another user sends the same edit back with the old title, and the detail checks that
        // follow require the ad to keep the new title.
        Browser.User().Get(query.Replace(newTitle, title));
        string detail = user.Get("Detail/" + id);
        Assert.Contains($"<h2>{newTitle}</h2>", detail);
        Assert.Contains("Price: 2750", detail);
        // No photo is sent with the edit, yet the image link must remain.
        Assert.Contains($"src=\"/AdPhotos/{id}.jpg\"", detail);
    }

    [Fact]
    public void RemoveDeletesTheAdAndShowsTheProfile()
    {
        var user = Browser.User();
        string title = Browser.NewWord(), kept = Browser.NewWord();
        user.SubmitAd(user.Ad(title));
        user.SubmitAd(user.Ad(kept));
        // Neither another user's Remove nor an anonymous request to the DeleteAd path may delete
        // kept, and the second request must answer with an error.
        Browser.User().Get("Remove/" + user.AdId(kept));
        Assert.True(new Browser().GetFails("/submitAd/DeleteAd/" + user.AdId(kept)));
        // Remove by the owner deletes the ad and returns the Profile page.
        string profile = user.Get("Remove/" + user.AdId(title));
        Assert.Contains(kept, profile);
        Assert.DoesNotContain(title, profile);
    }

    [Fact]
    public void DetailShowsAllFieldsOfTheAd()
    {
        var user = Browser.User();
        string title = Browser.NewWord();
        user.SubmitAd(user.Ad(title));
        string detail = user.Get("Detail/" + user.AdId(title));
        // Detail prints each field as "Name: value", so every submitted field must appear in that
        // form.
        foreach (var field in user.Ad(title))
            Assert.Contains($"{field.Key}: {field.Value}", detail);
    }

    [Fact]
    public void AnAdLackingARequiredFieldIsNotStored()
    {
        var user = Browser.User();
        // Each pass drops one required field. The submit still returns the page with the search
        // box, and a search for that pass's unique brand finds no ad.
        foreach (var field in new[] { "Email", "City", "Name", "Phone", "Province", "Title", "AdDescription", "Category" })
        {
            var ad = user.Ad(Browser.NewWord());
            string brand = ad["Brand"] = Browser.NewWord();
            ad.Remove(field);
            Assert.Contains("action=\"/MainOlx/SearchAd\"", user.SubmitAd(ad));
            Assert.DoesNotContain("Detail/", new Browser().Get("Search?search_ad=" + brand));
        }
    }
}

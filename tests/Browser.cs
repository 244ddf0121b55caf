using System.Net;
using System.Text.RegularExpressions;

namespace mvcOlx.Tests;

// A user's browser on the running site (scripts/start): it keeps the session cookie and follows redirects.
public class Browser
{
    /// <summary>
    /// Four folders up from the test output folder is the repository root.
    /// </summary>
    public static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
    readonly HttpClient http = new(new HttpClientHandler { CookieContainer = new CookieContainer() })
    {
        // Relative paths resolve under /MainOlx/. Paths starting with "/" go to the site root.
        BaseAddress = new Uri("http://127.0.0.1:8080/MainOlx/"),
        Timeout = TimeSpan.FromMinutes(3)
    };
    public string Email;

    /// <summary>
    /// "w" plus 12 hex digits, such as "w3f9a0c1b2d4e".
    /// </summary>
    public static string NewWord() => "w" + Guid.NewGuid().ToString("N")[..12];

    public string Get(string path) => Read(http.GetAsync(path));

    public string Post(string path, params string[] fields) => Read(http.PostAsync(path, Form(fields)));

    // whether the site answers with an error, as it should to a wrong value or a path that is no action
    public bool GetFails(string path) => !http.GetAsync(path).Result.IsSuccessStatusCode;

    public bool PostFails(string path, params string[] fields) => !http.PostAsync(path, Form(fields)).Result.IsSuccessStatusCode;

    static FormUrlEncodedContent Form(string[] fields) => new(fields.Chunk(2).Select(f => KeyValuePair.Create(f[0], f[1])));

    public byte[] GetBytes(string path) => http.GetByteArrayAsync(path).Result;

    static string Read(Task<HttpResponseMessage> request)
    {
        var response = request.Result;
        // The body is read first so a failed status shows the page in the assertion message.
        string page = response.Content.ReadAsStringAsync().Result;
        Assert.True(response.IsSuccessStatusCode, page);
        return page;
    }

    // a new user, signed up and logged in
    public static Browser User()
    {
        var browser = new Browser { Email = NewWord() + "@example.pk" };
        browser.Post("SignUp", "Email", browser.Email, "Pass", "secret1");
        // Fails the test unless the login page names the user.
        Assert.Contains(browser.Email, browser.Post("Login", "Email", browser.Email, "Pass", "secret1"));
        return browser;
    }

    // the fields of a complete ad by this user; a test changes what it needs
    public Dictionary<string, string> Ad(string title) => new()
    {
        ["Title"] = title, ["Category"] = "Mobiles", ["Brand"] = "Nokia", ["Price"] = "1500", ["City"] = "Lahore",
        ["Province"] = "Punjab", ["Name"] = "Ali Raza", ["Email"] = Email, ["Phone"] = "0300 1112223", ["AdDescription"] = "Like new"
    };

    public string SubmitAd(Dictionary<string, string> ad, byte[] photo = null)
    {
        var form = new MultipartFormDataContent();
        foreach (var field in ad)
            form.Add(new StringContent(field.Value), field.Key);
        if (photo != null)
            form.Add(new ByteArrayContent(photo), "AdPhoto", "photo.jpg");
        return Read(http.PostAsync("SubmitAd", form));
    }

    // the id of this user's ad with that title, from the Profile page
    public string AdId(string title) => Regex.Match(Get("Profile"), "Detail/(\\d+)\">" + title + "<").Groups[1].Value;
}

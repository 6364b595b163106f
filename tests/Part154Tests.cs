using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 154: Image Gallery (ImageGallary.aspx, pridaTia.ImageGallary) shows the pictures of a new outlet, an order or an
// asset day by day; 005's New Party (SelrarenNewParty.aspx, Linking, 1059) opens it for an outlet's picture (its
// ShowImage gives the address), with the picture from the folder that Settings SelrarenNewPartyImagesPath names.
public class Part154Tests
{
    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    static string Tag() => Guid.NewGuid().ToString("N").Substring(0, 10).ToUpperInvariant();

    // The outlet's gallery, opened as New Party opens it.
    static async Task<string> Gallery(string id)
    {
        using var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-20.000");
        Assert.Contains("go('SelrarenNewParty.aspx')", await browser.Post("Btn-1059.000"));
        await browser.Open("SelrarenNewParty.aspx");
        var url = Regex.Match(await browser.PostBody("SelrarenNewParty.aspx/ShowImage", "application/json; charset=utf-8", "{\"strNewPartyId\":\"_" + id + "\"}"), "ImageGallary\\.aspx\\?NewPartyId=\\d+").Value;
        Assert.Equal("ImageGallary.aspx?NewPartyId=" + id, url);
        return await browser.Open("/" + url);
    }

    [Fact]
    public async Task GalleryShowsTheNewOutletsPictureWithWhereAndWhen()
    {
        var tag = Tag();
        var id = Convert.ToString(Run("INSERT INTO SelrarenNewParty (partyid, outletName, outletAddress, addedon, image, latitude, Longitude) VALUES (@p0, @p1, 'Pune', '2026-01-05 10:30', @p2, '18.52', '73.85'); SELECT SCOPE_IDENTITY()",
            tag, "154 Outlet " + tag, "np" + tag + ".jpg"));
        var page = await Gallery(id);
        Assert.Contains("value=\"05-01-26\"", page);
        Assert.Contains("SelrarenNewPartyImages/np" + tag + ".jpg", page);
        Assert.Contains(">154 Outlet " + tag + "</td>", page);
        Assert.Contains("Location : Pune", page);
        Assert.Contains("Lattitude Longitude : 18.52,73.85", page);
    }

    [Fact]
    public async Task GallerySaysSoWhenTheOutletHasNoPicture()
    {
        var tag = Tag();
        var id = Convert.ToString(Run("INSERT INTO SelrarenNewParty (partyid, outletName, addedon, image) VALUES (@p0, @p1, '2026-01-05', ''); SELECT SCOPE_IDENTITY()", tag, "154 Outlet " + tag));
        Assert.Contains("No Image Found", await Gallery(id));
    }
}

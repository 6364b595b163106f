using System;
using System.Threading.Tasks;
using Xunit;

// Part 060: Area Tree Options (Masters): choosing an option leads on by its index (0 split, 1 merge,
// 2 delete). The pages it leads to (258's, 184's, 116's) are not in the build yet, so the test reads
// where the browser was sent, whether that page answers or not.
public class Part060Tests
{
    [Fact]
    public async Task AreaTreeOptionsLeadsToThePageOfTheChosenOption()
    {
        using var browser = new Browser();
        await browser.Open("Login.aspx");
        await browser.Post("btLogin", ("txtUserId", "admin"), ("txtPassword", "admin"));
        await browser.Open("Menu.aspx");
        await browser.Post("MenuBtn-10.000");
        Assert.Contains("go('AreaTreeOptions.aspx')", await browser.Post("Btn-1600.000"));
        Assert.Contains("Area Merge", await browser.Open("AreaTreeOptions.aspx"));
        try { await browser.Post("__EVENTTARGET", ("rdoAreaTreeOptions", "Area Merge")); }
        catch (Exception) { }
        Assert.Equal("/AreaMerge.aspx", browser.Url.AbsolutePath);
    }
}

/*
 * Seeds a master-data customer and two local customers, one with exactly its name and one a letter
 * apart, then opens the link page with the master id. Posting Update without ticking a box links
 * the customer with the same name. Ticking the box of the similar name links that customer
 * instead. The link is read back from SelsalixCustomerMDMIntegration.
 */
using System;
using System.Threading.Tasks;
using Xunit;

// Part 282's MDM Customer Link (MDMLink), opened from the menu (Linking, row 4540) with ?MDMID=: a master-data customer
// linked to the local customer of its name, offered beside the customers whose names sound like it (prSoundexCustomer).
public class Part282Tests
{
    /// <summary>
    /// Binds each value to the parameter name paired with it.
    /// </summary>
    static object Run(string sql, params (string Name, object Value)[] values) => Db.Named(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    [Fact]
    public async Task MDMLinkLinksTheMasterCustomerToTheLocalCustomerOfItsName()
    {
        // The tag is six digits, and the two local names differ only in their second letter.
        string tag = Random.Shared.Next(100000, 1000000).ToString(), mdm = "M282" + tag, same = NewId(), alike = NewId();
        Run("INSERT INTO MDMCustomer (ID, NAME, ADDRESS__C, PINCODE__C, OUTLET_CONTACT_PERSON__C) VALUES (@M, @N, '9 Quay Road', '282282', 'Ravi');" +
            " INSERT INTO PCustomer (CustomerId, Party) VALUES (@Same, @N); INSERT INTO PCustomer (CustomerId, Party) VALUES (@Alike, @A)",
            ("@M", mdm), ("@N", "Kestrel " + tag), ("@Same", same), ("@Alike", alike), ("@A", "Kastrel " + tag));
        using var browser = await Browser.AdminOnScreen("20.000", "4540.000", "MDMLink.aspx");
        var page = await browser.Open("MDMLink.aspx?MDMID=" + mdm);
        Assert.Contains("9 Quay Road", page);
        Assert.Contains("value=\"Kestrel " + tag + "\"", page);
        Assert.Contains("Kastrel " + tag, page);  // the customer whose name sounds like it, a choice of the list
        // With no box ticked, Update links the customer with the same name, and the response shows
        // btnSelectedRecord.
        Assert.Contains("btnSelectedRecord", await browser.Post("btUpdate"));
        Assert.Equal(same, Convert.ToString(Run("SELECT CustomerId FROM SelsalixCustomerMDMIntegration WHERE MDMID = @M", ("@M", mdm))));
    }

    [Fact]
    public async Task MDMLinkLinksTheCustomerTickedAmongTheNamesThatSoundAlike()
    {
        string tag = Random.Shared.Next(100000, 1000000).ToString(), mdm = "M282" + tag, same = NewId(), alike = NewId();
        Run("INSERT INTO MDMCustomer (ID, NAME, ADDRESS__C, PINCODE__C, OUTLET_CONTACT_PERSON__C) VALUES (@M, @N, '9 Quay Road', '282282', 'Ravi');" +
            " INSERT INTO PCustomer (CustomerId, Party) VALUES (@Same, @N); INSERT INTO PCustomer (CustomerId, Party) VALUES (@Alike, @A)",
            ("@M", mdm), ("@N", "Kestrel " + tag), ("@Same", same), ("@Alike", alike), ("@A", "Kastrel " + tag));
        using var browser = await Browser.AdminOnScreen("20.000", "4540.000", "MDMLink.aspx");
        var page = await browser.Open("MDMLink.aspx?MDMID=" + mdm);
        // Finds the input just before the label that shows the similar name, and captures the name
        // and value that a ticked box would post.
        var box = System.Text.RegularExpressions.Regex.Match(page, "name=\"([^\"]+)\" value=\"([^\"]*)\"[^>]*>\\s*<label[^>]*>[^<]*Kastrel " + tag);
        Assert.True(box.Success);
        Assert.Contains("btnSelectedRecord", await browser.Post("btUpdate", (box.Groups[1].Value, box.Groups[2].Value)));  // ticked, as a browser posts it
        Assert.Equal(alike, Convert.ToString(Run("SELECT CustomerId FROM SelsalixCustomerMDMIntegration WHERE MDMID = @M", ("@M", mdm))));
    }
}

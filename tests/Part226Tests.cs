using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 226: Distributor Details (DistributorDetails.aspx, pridaTia.DistributorDetails), the distributor add/edit popup
// of 095's Distributor Master, on the menu (Masters 4180) in its add mode (?id=). The test makes the lists it offers;
// the admin's 'Distributors - Add' right (RoleAccess.XML) enables its Add.
public class Part226Tests
{
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    static Task<Browser> FromTheMenu() => Browser.AdminOnScreen("10.000", "4180.000", "DistributorDetails.aspx?id=");

    [Fact]
    public async Task ErpCodeOfAnotherDistributorIsRefused()
    {
        string other = NewId(), erp = "E226" + other.TrimStart('0');
        Run("INSERT INTO UserMaster (Id, Name, Type, ERPCode) VALUES (@p0, 'Other226', 3, @p1)", other, erp);
        using var browser = await FromTheMenu();
        Assert.Contains("ERPCode Already Exist", await browser.Post("btnUpdate", ("txtName", "Twice226 " + erp), ("txtAddress", "2 Dock Road"), ("txtPin", "400002"),
            ("txtLogin", "t" + erp), ("txtPassword", "Pass226"), ("txtContactPerson", "Owner226"), ("txtAlias", "A" + erp), ("txtERPCode", erp), ("rbtlUPC", "In Unit")));
        Assert.Equal(1, Convert.ToInt32(Run("SELECT COUNT(*) FROM UserMaster WHERE ERPCode = @p0", erp)));
    }

    [Fact]
    public async Task NewDistributorIsWrittenToItsUserMasterDistributorMasterAndPDistributorRows()
    {
        string branch = NewId(), group = NewId(), type = NewId(), area = NewId(), town = NewId(), tag = branch.TrimStart('0');
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'BRANCH', @p3, @p3), (@p1, 'DISTRIBUTORGROUP', @p4, @p4), (@p2, 'DISTRIBUTORTYPE', @p5, @p5)",
            branch, group, type, "Branch226 " + tag, "Group226 " + tag, "Type226 " + tag);
        // The district and state come from the levels at SeqNo 4 and 2 (pdistributordistrict, pdistributorstate).
        AreaLevels.Restore();
        // The area (the Area level) as the area tree puts it in the form, and its town at level 7, the page's branch level.
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'AREA', @p2, @p2), (@p1, 'AREA', @p3, @p3);" +
            " INSERT INTO AreaTree (AreaId, ParentId, LevelId) VALUES (@p0, NULL, '0000000004'), (@p1, @p0, '0000000007')", area, town, "Area226 " + tag, "Town226 " + tag);
        // The default flavour that the distributor's unknown product takes (its ItemDetails row carries the item's id into PItem).
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias, IsDefault) VALUES (@p0, 'FLAVOUR', @p1, @p1, 1)", NewId(), "Flavour226 " + tag);
        using var browser = await FromTheMenu();
        Assert.Contains("Add: New", browser.Html);
        Assert.Contains($"<option value=\"{group}\">Group226 {tag}</option>", browser.Html);
        var page = await browser.Post("btnUpdate", ("txtName", "Dist226 " + tag), ("txtAddress", "1 Dock Road"), ("txtPin", "400001"), ("txtPhone", "2233"),
            ("txtLogin", "d226" + tag), ("txtPassword", "Pass226"), ("txtContactPerson", "Owner226"), ("ddlBranch", branch), ("txtAreaID", area), ("txtAreaName", "Area226 " + tag),
            ("txtAlias", "A226" + tag), ("txtERPCode", "E226" + tag), ("ddlDistributorGroup", group), ("ddlDistributorType", type), ("rbtlUPC", "In Unit"), ("txtStockNorm", "10"), ("chkActive", "on"));
        Assert.Contains("Distributor Added Succesfully.", page);

        var user = Convert.ToString(Run("SELECT Id FROM UserMaster WHERE ERPCode = @p0 AND Type = 3", "E226" + tag));
        Assert.Equal($"Dist226 {tag}|{branch}|{area}|d226{tag}|400001|1", Run("SELECT Name + '|' + BranchId + '|' + AreaId + '|' + Login + '|' + Pin + '|' + CAST(CAST(IsActive AS int) AS varchar) FROM UserMaster WHERE Id = @p0", user));
        var dist = Convert.ToString(Run("SELECT Id FROM DistributorMaster WHERE UserId = @p0", user));
        Assert.Equal($"A226{tag}|Owner226", Run("SELECT Alias + '|' + ContactPerson FROM DistributorMaster WHERE Id = @p0", dist));
        Assert.Equal($"AREA:{area},BRANCH:{branch},DISTRIBUTORGROUP:{group},DISTRIBUTORTYPE:{type}", Run("SELECT STRING_AGG(UPPER(GroupId) + ':' + SubGroupId, ',') WITHIN GROUP (ORDER BY UPPER(GroupId)) FROM DistributorDetails WHERE DistributorId = @p0", dist));
        Assert.Equal(area, Run("SELECT UserAreaId FROM UserAreaMapping WHERE UserId = @p0", user));
        // PDistributor, the distributor's posted row: its name, branch and group by name, its ERP code as its reporting code.
        Assert.Equal($"Dist226 {tag}|Branch226 {tag}|Group226 {tag}|E226{tag}", Run("SELECT Distributor + '|' + Branch + '|' + DistributorGroup + '|' + ReportingERPCode FROM PDistributor WHERE DistributorId = @p0", dist));

        // Reopened as Distributor Master's link opens it (Part095a), the edit shows the distributor and saves its change.
        page = await browser.Open("DistributorDetails.aspx?id=" + dist);
        Assert.Contains("value=\"Owner226\"", page);
        Assert.DoesNotContain("Error while Updating", await browser.Post("btnUpdate", ("txtContactPerson", "Owner226b"), ("rbtlUPC", "In Case")));
        Assert.Equal("Owner226b|1|0", Run("SELECT ContactPerson + '|' + CAST(CAST(UPCFromTextFile AS int) AS varchar) + '|' + CAST(CAST(UnitFromVolume AS int) AS varchar) FROM DistributorMaster WHERE Id = @p0", dist));
    }

    // A distributor added by 099's master template import, which writes only the columns its template maps (here not
    // the flags), opened as Distributor Master's link opens it and saved.
    [Fact]
    public async Task DistributorAddedByTheTemplateImportIsOpenedAndSaved()
    {
        string user = NewId(), dist = NewId(), area = NewId(), tag = dist.TrimStart('0');
        Run("INSERT INTO UserMaster (Id, Name, Type, ERPCode, Login, IsActive) VALUES (@p0, @p2, 3, @p3, @p3, 1); INSERT INTO DistributorMaster (Id, UserId, Alias, ContactPerson) VALUES (@p1, @p0, @p3, 'Owner099');" +
            " INSERT INTO DistributorDetails (DistributorId, GroupId, SubGroupId) VALUES (@p1, 'AREA', @p4); INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p4, 'AREA', @p3), (@p5, 'AREA', @p2);" +
            " INSERT INTO AreaTree (AreaId, ParentId, LevelId) VALUES (@p4, NULL, '0000000004'), (@p5, @p4, '0000000007')", user, dist, "Imported226 " + tag, "I226" + tag, area, NewId());
        using var browser = await FromTheMenu();
        Assert.Contains("value=\"Owner099\"", await browser.Open("DistributorDetails.aspx?id=" + dist));
        Assert.DoesNotContain("Error while Updating", await browser.Post("btnUpdate", ("txtContactPerson", "Owner226c")));
        Assert.Equal("Owner226c", Run("SELECT ContactPerson FROM DistributorMaster WHERE Id = @p0", dist));
    }

    // An edit that leaves the password box as it opened (here of the login) keeps the stored password, which the page
    // does not send out.
    [Fact]
    public async Task EditKeepsTheStoredPasswordWithoutShowingIt()
    {
        string user = NewId(), dist = NewId(), area = NewId(), tag = dist.TrimStart('0'), hash = "5f4dcc3b5aa765d61d83" + tag.PadLeft(12, '0');
        Run("INSERT INTO UserMaster (Id, Name, Type, ERPCode, Login, Password, IsActive) VALUES (@p0, @p2, 3, @p3, @p3, @p6, 1); INSERT INTO DistributorMaster (Id, UserId, Alias, ContactPerson) VALUES (@p1, @p0, @p3, 'Owner226');" +
            " INSERT INTO DistributorDetails (DistributorId, GroupId, SubGroupId) VALUES (@p1, 'AREA', @p4); INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p4, 'AREA', @p3), (@p5, 'AREA', @p2);" +
            " INSERT INTO AreaTree (AreaId, ParentId, LevelId) VALUES (@p4, NULL, '0000000004'), (@p5, @p4, '0000000007')", user, dist, "Pwd226 " + tag, "W226" + tag, area, NewId(), hash);
        using var browser = await FromTheMenu();
        var page = await browser.Open("DistributorDetails.aspx?id=" + dist);
        var state = Convert.FromBase64String(Regex.Match(page, "id=\"__VIEWSTATE\" value=\"([^\"]*)\"").Groups[1].Value);
        Assert.DoesNotContain(hash, page + System.Text.Encoding.UTF8.GetString(state));
        Assert.DoesNotContain("Error while Updating", await browser.Post("btnUpdate", ("txtLogin", "L226" + tag), ("txtContactPerson", "Owner226d")));
        Assert.Equal($"{hash}|L226{tag}|Owner226d", Run("SELECT u.Password + '|' + u.Login + '|' + d.ContactPerson FROM UserMaster u JOIN DistributorMaster d ON d.UserId = u.Id WHERE d.Id = @p0", dist));
    }

    // Delete (the admin's 'Distributors - Delete' right enables it) asks DELETEDISTRIBUTORRECORD: a distributor that
    // nothing names is deleted, one with a sale is refused and kept.
    [Fact]
    public async Task DeleteRemovesADistributorNothingNamesAndRefusesOneWithSales()
    {
        string[] dists = { NewId(), NewId() };
        foreach (var dist in dists)
        {
            string user = NewId(), area = NewId(), tag = dist.TrimStart('0');
            Run("INSERT INTO UserMaster (Id, Name, Type, ERPCode, Login, IsActive) VALUES (@p0, @p2, 3, @p3, @p3, 1); INSERT INTO DistributorMaster (Id, UserId, Alias, ContactPerson) VALUES (@p1, @p0, @p3, 'Owner226');" +
                " INSERT INTO DistributorDetails (DistributorId, GroupId, SubGroupId) VALUES (@p1, 'AREA', @p4); INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p4, 'AREA', @p3)",
                user, dist, "Del226 " + tag, "D226" + tag, area);
        }
        Run("INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, SaleQuantity) VALUES (@p0, 'V226', '2024-01-05', 1)", dists[1]);
        using var browser = await FromTheMenu();

        await browser.Open("DistributorDetails.aspx?id=" + dists[0]);
        Assert.DoesNotContain("disabled", Regex.Match(browser.Html, "<input[^>]*id=\"btnDelete\"[^>]*>").Value);
        Assert.DoesNotContain("Distributor Already Exist in Other Tables.", await browser.Post("btnDelete"));
        Assert.Equal(0, Convert.ToInt32(Run("SELECT COUNT(*) FROM DistributorMaster WHERE Id = @p0", dists[0])));

        await browser.Open("DistributorDetails.aspx?id=" + dists[1]);
        Assert.Contains("Distributor Already Exist in Other Tables.", await browser.Post("btnDelete"));
        Assert.Equal(1, Convert.ToInt32(Run("SELECT COUNT(*) FROM DistributorMaster WHERE Id = @p0", dists[1])));
    }
}

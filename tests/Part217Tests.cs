using System;
using System.Text;
using System.Threading.Tasks;
using Xunit;

// Part 217: Duplicate Customer Mapping (Imports, 3261: 217_pridaTia's pridaTia.DuplicateCustomerMapping, the fuller copy
// that replaces 126's): a CSV of duplicate customer codes and the codes that replace them. Each table and column that
// DuplicateCustomerMapping names takes the replacing code; the duplicate and its user are made inactive with the code in
// their fax, and the replacing customer and its user active.
public class Part217Tests
{
    static object Run(string sql, params (string Name, object Value)[] values) => Db.Named(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    // A customer with its user, active or not: its id.
    static string Customer(string name, int active)
    {
        string id = NewId(), user = NewId();
        Run("INSERT INTO UserMaster (Id, Name, IsActive) VALUES (@Id, @Name, @Active)", ("@Id", user), ("@Name", name), ("@Active", active));
        Run("INSERT INTO CustomerMaster (Id, UserId) VALUES (@Id, @User)", ("@Id", id), ("@User", user));
        Run("INSERT INTO PCustomer (CustomerId, Party, UserId, IsActive) VALUES (@Id, @Name, @User, @Active)", ("@Id", id), ("@Name", name), ("@User", user), ("@Active", active));
        return id;
    }

    [Fact]
    public async Task TheDuplicatesLinksMoveToTheCustomerThatReplacesItWhichIsMadeActive()
    {
        string tag = NewId().TrimStart('0'), duplicate = Customer("Dup217 " + tag, 1), kept = Customer("Kept217 " + tag, 0);
        Run("INSERT INTO CustomerLink (DistributorId, Code, Name, TargetId) VALUES ('1', @Code, 'x', @Target)", ("@Code", "C217" + tag), ("@Target", duplicate));
        using var browser = await Browser.AdminOnScreen("30.000", "3261.000", "DuplicateCustomerMapping.aspx");
        // The codes as a user types them: the page pads them with zeros to 15 characters.
        var csv = Encoding.ASCII.GetBytes($"DuplicateCode,NewCode\r\n{duplicate.TrimStart('0')},{kept.TrimStart('0')}\r\n");
        var page = await browser.PostFiles("btnUpload", ("fileUpload", "duplicates.csv", csv));
        Assert.Contains("Upload and Updated Successfully", page);
        Assert.Equal(kept, Run("SELECT TargetId FROM CustomerLink WHERE Code = @Code", ("@Code", "C217" + tag)));
        Assert.Equal("Duplicate Code -" + kept, Run("SELECT Fax FROM PCustomer WHERE CustomerId = @Id AND IsActive = 0", ("@Id", duplicate)));
        Assert.Equal("Duplicate Code - " + kept, Run("SELECT u.Fax FROM UserMaster u, CustomerMaster c WHERE u.Id = c.UserId AND c.Id = @Id AND u.IsActive = 0", ("@Id", duplicate)));
        Assert.Equal(1, Convert.ToInt32(Run("SELECT COUNT(*) FROM PCustomer WHERE CustomerId = @Id AND IsActive = 1", ("@Id", kept))));
        Assert.Equal(1, Convert.ToInt32(Run("SELECT COUNT(*) FROM UserMaster u, CustomerMaster c WHERE u.Id = c.UserId AND c.Id = @Id AND u.IsActive = 1", ("@Id", kept))));
    }

    [Fact]
    public async Task ABlankLineInTheFileDoesNotStopTheUpload()
    {
        string tag = NewId().TrimStart('0'), duplicate = Customer("Dup217b " + tag, 1), kept = Customer("Kept217b " + tag, 0);
        using var browser = await Browser.AdminOnScreen("30.000", "3261.000", "DuplicateCustomerMapping.aspx");
        var csv = Encoding.ASCII.GetBytes($"DuplicateCode,NewCode\r\n{duplicate.TrimStart('0')},{kept.TrimStart('0')}\r\n\r\n");
        var page = await browser.PostFiles("btnUpload", ("fileUpload", "duplicates.csv", csv));
        Assert.Contains("Upload and Updated Successfully", page);
        Assert.Equal(1, Convert.ToInt32(Run("SELECT COUNT(*) FROM PCustomer WHERE CustomerId = @Id AND IsActive = 1", ("@Id", kept))));
    }

    [Fact]
    public async Task AFileThatIsNoCsvIsRefused()
    {
        using var browser = await Browser.AdminOnScreen("30.000", "3261.000", "DuplicateCustomerMapping.aspx");
        var page = await browser.PostFiles("btnUpload", ("fileUpload", "duplicates.txt", Encoding.ASCII.GetBytes("a,b\r\n1,2\r\n")));
        Assert.Contains("Choose only .csv file", page);
    }
}

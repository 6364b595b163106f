using System;
using System.IO;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Xunit;

// Part 058: Service Request (Administration) sends a request, with the user's name added and an attachment, to
// the service-request desk at the SmileServiceApiURL setting (stubs/smileservice, which keeps what it is sent
// in SMILESERVICE_DATA); ./run.sh start points the setting at the port it gives the desk.
public class Part058Tests
{
    static async Task<Browser> OpenServiceRequest()
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-60.000");
        Assert.Contains("go('ServiceRequest.aspx')", await browser.Post("Btn-1580.000"));
        await browser.Open("ServiceRequest.aspx");
        Assert.Contains("<span id=\"lblDistributor\">Distributor :</span>", browser.Html);
        return browser;
    }

    [Fact]
    public async Task ServiceRequestSendsTheRequestWithTheUsersNameAndItsAttachment()
    {
        var tag = Random.Shared.Next(1000000, int.MaxValue).ToString();
        using var browser = await OpenServiceRequest();
        var page = await browser.PostFilesWithValues("btnSubmit",
            new[] { ("txtDistributorName", "P058 Distributor"), ("hdfDistributorid", "D" + tag), ("txtRequest", "P058 printer down " + tag) },
            ("txtAttachmentPath", "p058.txt", Encoding.UTF8.GetBytes("log " + tag)));
        Assert.Contains("Request sent successfully.", page);

        // The desk holds the request as the page sent it; the file is kept under the number it gave.
        var folder = Environment.GetEnvironmentVariable("SMILESERVICE_DATA");
        JsonObject sent = null;
        foreach (var file in Directory.GetFiles(folder, "*.json"))
        {
            var request = JsonNode.Parse(File.ReadAllText(file)).AsObject();
            if (request["DistributorERPCode"].ToString() == "D" + tag) sent = request;
        }
        Assert.Equal("P058 printer down " + tag + " -Administrator", sent["Request"].ToString());
        Assert.Equal("SND", sent["ClientAlias"].ToString());
        var number = sent["RequestId"].ToString();
        Assert.Equal("log " + tag, File.ReadAllText(Path.Combine(folder, number, number + "_1_p058.txt")));
    }

    [Fact]
    public async Task ServiceRequestWithoutARequestIsRefused()
    {
        using var browser = await OpenServiceRequest();
        var page = await browser.PostFilesWithValues("btnSubmit", new[] { ("txtDistributorName", "P058 Distributor") },
            ("txtAttachmentPath", "", Array.Empty<byte>()));
        Assert.Contains("Please fill data for request.", page);
    }
}

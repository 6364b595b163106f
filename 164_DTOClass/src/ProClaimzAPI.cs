using System;
using System.IO;
using System.Net;
using System.Text;
using System.Collections.Generic;

/// <summary>
/// Client of the claims service whose base address the ProClaimzApiUrl setting gives: the pages
/// append a route to it and read the JSON it answers. An HTTP error reply comes back to the caller
/// as a WebException (status ProtocolError), which the pages check.
/// </summary>
public class ProClaimzAPI
{
    /// <summary>
    /// GETs the URL and returns the body; data, when given, is added to the query string.
    /// </summary>
    public string GetJSON(string url, string data)
    {
        if (!string.IsNullOrEmpty(data))
        {
            url = url + (url.Contains("?") ? "&" : "?") + data;
        }
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
        request.Method = "GET";
        request.Accept = "application/json";
        return Read(request);
    }

    /// <summary>
    /// POSTs the JSON body to the URL and returns the reply's body.
    /// </summary>
    public string PostJSON(string url, string json)
    {
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
        request.Method = "POST";
        request.ContentType = "application/json";
        request.Accept = "application/json";
        byte[] body = Encoding.UTF8.GetBytes(json ?? string.Empty);
        request.ContentLength = body.Length;
        using (Stream stream = request.GetRequestStream())
        {
            stream.Write(body, 0, body.Length);
        }
        return Read(request);
    }

    private static string Read(HttpWebRequest request)
    {
        using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
        using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
        {
            return reader.ReadToEnd();
        }
    }

    /// <summary>
    /// A form of the claims service, as menu/GetMenuAccessRightDetails answers it: its controls (152's
    /// ControlAccessRights reads the one whose ValueExpr is MenuId).
    /// </summary>
    public class ControlDetails
    {
        public List<ProclaimzDTO> Controls { get; set; }
    }

    /// <summary>
    /// One control of such a form: the field it gives (ValueExpr) and its values (DefaultValues).
    /// </summary>
    public class ProclaimzDTO
    {
        public string ValueExpr { get; set; }
        public Newtonsoft.Json.Linq.JArray DefaultValues { get; set; }
    }

    /// <summary>
    /// A scheme and whether the dashboard shows it, as 181's SchemeDashboard posts them to Scheme/UpdateDashboardSchemes.
    /// </summary>
    public class SchemeDashboardDetails
    {
        public string SchemeId { get; set; }
        public bool IsDashboardScheme { get; set; }
    }
}

// The listener that each outside server's stand-in in stubs/ (proclaimz, smileservice, orderservice, assetservice,
// poportal, cloudconverter, userdataservice) runs: it takes the requests on 127.0.0.1:<port> on the thread pool and
// sends back what the stand-in's answer gives. Each stand-in's project compiles this file in.
using System.Net;
using System.Text;

record Reply(int Status, string Body, string Type = "application/json; charset=utf-8");

static class StandInServer
{
    public static async Task Serve(string port, string what, string data, Func<HttpListenerContext, Reply> answer)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        Console.WriteLine($"{what} stand-in on 127.0.0.1:{port}, data in {data}");
        while (true)
        {
            var context = await listener.GetContextAsync();
            _ = Task.Run(() => Send(context, answer(context)));
        }
    }

    static void Send(HttpListenerContext context, Reply reply)
    {
        var bytes = Encoding.UTF8.GetBytes(reply.Body);
        context.Response.StatusCode = reply.Status;
        context.Response.ContentType = reply.Type;
        context.Response.OutputStream.Write(bytes);
        context.Response.Close();
    }
}

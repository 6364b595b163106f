/*
 * Receives an XML document in a POST body and saves it as PasswordPolicy.xml in the application
 * root, overwriting any earlier copy. The caller gets OK with "Success" once it is saved, or
 * NotAcceptable otherwise.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Xml.Linq;


using JALTELIO.Helper;


namespace JALTELIO.Controllers
{
    public class PasswordPolicyController : ApiController
    {
        

        public async Task<HttpResponseMessage> Post()
        {
            // Logs each call with the server's local time before the body is read.
            GenClass.WriteToLog("PasswordPolicyController(): Post(): UPDATED ON: " + DateTime.Now.ToString());
            try
            {
                // Get the content in the request message
                var doc = XDocument.Load(await Request.Content.ReadAsStreamAsync());

                //save xml file using doc
                if (doc != null)
                {
                    //locate MapPath
                    var path = System.Web.Hosting.HostingEnvironment.MapPath("~/PasswordPolicy.xml");
                    doc.Save(path);
                    return Request.CreateResponse(System.Net.HttpStatusCode.OK, "Success");
                }
                return Request.CreateErrorResponse(System.Net.HttpStatusCode.NotAcceptable, "Blank document received");

            }
            catch (Exception ex)
            {
                // Malformed XML, which makes XDocument.Load throw, or a failed write ends here as
                // NotAcceptable carrying the exception message.
                return Request.CreateErrorResponse(System.Net.HttpStatusCode.NotAcceptable, ex.Message);
            }

        }
    }
}

// Stand-in for the multiple-file members of ASP.NET 4.5's FileUpload (AllowMultiple, HasFiles, PostedFiles), which
// Mono's System.Web lacks (its FileUpload keeps one file): a FileUpload whose files are all those the browser posted
// under its name. 082's CloudConverterFilesUpload declares its FileUpLoad as this one.
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;

namespace MultipleFileUpload
{
    public class FileUpload : System.Web.UI.WebControls.FileUpload
    {
        public new bool AllowMultiple { get; set; }

        public new bool HasFiles => PostedFiles.Any(f => f.ContentLength > 0);

        public new IList<HttpPostedFile> PostedFiles
        {
            get
            {
                var files = Page.Request.Files;
                return Enumerable.Range(0, files.Count).Where(i => files.AllKeys[i] == UniqueID).Select(i => files[i]).ToList();
            }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (AllowMultiple) writer.AddAttribute("multiple", "multiple");
            base.AddAttributesToRender(writer);
        }
    }
}

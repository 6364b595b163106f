// Stand-in for iTextSharp's XML Worker (itextsharp.xmlworker, iTextSharp.tool.xml), which is not served: the one
// call the program makes, ParseXHtml, hands the HTML on to the served iTextSharp.LGPLv2.Core's HtmlWorker, whose
// elements (paragraphs, tables) are added to the open document.
using System.IO;
using iTextSharp.text;
using iTextSharp.text.html.simpleparser;
using iTextSharp.text.pdf;

namespace iTextSharp.tool.xml
{
    public class XMLWorkerHelper
    {
        static readonly XMLWorkerHelper instance = new XMLWorkerHelper();
        public static XMLWorkerHelper GetInstance() => instance;

        public void ParseXHtml(PdfWriter writer, Document doc, TextReader inp)
        {
            foreach (IElement e in HtmlWorker.ParseToList(inp, null)) doc.Add(e);
        }
    }
}

/*
 * Converts a mail-sent log from XML into CSV. A button click loads the XML into a DataSet with an
 * inferred schema and passes its first table to CreateCSVFile, which writes a header line of
 * column names and then one line per row. A private helper turns Base64 text back into ASCII.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.IO;
using System.Text;

public class FavouriteReportMailSentLog : System.Web.UI.Page
{
    protected Button btnReadXML;
    protected HtmlForm form1;
   
    protected void Page_Load(object sender, EventArgs e)
    {

    }

    protected void btnReadXML_Click(object sender, EventArgs e)
    {
        string strxmlfilename = @"C:\Users\user\Desktop\TELNOTIA_FavtIssue\MailSent.xml";

        DataSet ds1 = new DataSet();
        // Only Tables[0] is exported; any further tables the schema inference creates are ignored.
        ds1.ReadXml(strxmlfilename, XmlReadMode.InferSchema);
        CreateCSVFile(ds1.Tables[0], @"C:\Users\user\Desktop\TELNOTIA_FavtIssue\MailSentCSV.csv");

    }

    public void CreateCSVFile(DataTable dt, string strFilePath)
    {
        // Passing false overwrites an existing file at the path instead of appending to it.
        StreamWriter sw = new StreamWriter(strFilePath, false);
        //headers    
        int iColCount = dt.Columns.Count;
        for (int i = 0; i < iColCount; i++)
        {
            // Header names are written as they are, without the quoting applied to values below.
            sw.Write(dt.Columns[i]);
            if (i < iColCount - 1)
            {
                sw.Write(",");
            }
        }
        sw.Write(sw.NewLine);
        foreach (DataRow dr in dt.Rows)
        {
            for (int i = 0; i < iColCount; i++)
            {
                // A DBNull cell writes nothing, which leaves an empty field between the commas.
                if (!Convert.IsDBNull(dr[i]))
                {
                    string value = dr[i].ToString();
                    // A value holding a comma, quote or line break is wrapped in quotes with inner
                    // quotes doubled, e.g. a"b,c becomes "a""b,c".
                    if (value.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) >= 0)
                    {
                        value = "\"" + value.Replace("\"", "\"\"") + "\"";
                    }
                    sw.Write(value);
                }
                if (i < iColCount - 1)
                {
                    sw.Write(",");
                }
            }
            sw.Write(sw.NewLine);
        }
        sw.Close();
    }  

    private string DecryptString(string encrString)
    {
        byte[] b;
        string decrypted;
        // Only Base64-decodes the input and reads the bytes as ASCII; input that is not valid
        // Base64 throws FormatException.
        b = Convert.FromBase64String(encrString);
        decrypted = System.Text.ASCIIEncoding.ASCII.GetString(b);
        return decrypted;
    }
}

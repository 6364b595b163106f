/*
 * Edits a password policy stored as PasswordPolicy.XML in the application root. On first load, an
 * existing file's values fill the textboxes and checkboxes, and a DataSet copy of the file is kept
 * in ViewState for rollback. On click, an existing file's first Password row is overwritten and
 * saved, then, when the upload flag is set, POSTed to the URL from app settings. If the response
 * is not "OK", the ViewState copy is written back and the form is reloaded. When no file exists, a
 * new one is written from a Password object with fixed bar settings.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.IO;
using System.Text;
using System.Xml;
using System.Web.UI.HtmlControls;
using System.Xml.XPath;
using System.Net;
/// <summary>
/// Summary description for PasswordXMLsettings
/// </summary>
public partial class PasswordXMLsettings : System.Web.UI.Page
{
    Export exp = new Export();
    DataSet dsPasswordPolicyXmlOld = new DataSet();
    /// <summary>
    /// Decides in btnAddUpdate_Click whether the saved file is also POSTed to the portal URL; it
    /// starts as true.
    /// </summary>
    bool isJaltelioClient = true;
    string strXmlFileName = "PasswordPolicy.XML";
    XmlDocument doc1 = new XmlDocument();
    /// <summary>
    /// Set to true only when the upload response reads "OK"; otherwise it stays at the default
    /// false.
    /// </summary>
    bool isUploadSuccessInPortal;
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {

            try
            {

                if (File.Exists(Server.MapPath("~/" + strXmlFileName)))
                {
                    dsPasswordPolicyXmlOld.ReadXml(Server.MapPath("~/" + strXmlFileName));

                    // The previous file contents are kept in ViewState so a failed portal upload
                    // can restore them on a later postback.
                    ViewState["oldxmlSettings"] = dsPasswordPolicyXmlOld;
                    BindDataToTextBx(strXmlFileName, doc1);
                    // The caption only tells the user the mode; btnAddUpdate_Click decides by
                    // checking whether the file exists.
                    btnAddUpdate.Text = "Update_Xml";
                }
                else
                {
                    btnAddUpdate.Text = "Create_New_File";
                }
                //XML Update Client
                if (ConfigurationManager.AppSettings["JaltelioPortalXmlUpdateApiUrl"] != null)
                {
                    isJaltelioClient = true;
                }

            }
            catch (Exception Exc)
            {
                // Any exception is logged and the page still renders with whatever was bound.
                exp.WriteToLog(" PasswordXMLsettings.aspx.cs :if(!isPostBack)", Exc.ToString());
            }
        }
    }

    protected void btnAddUpdate_Click(object sender, EventArgs e)
    {
        try
        {

            // Each checkbox maps to a 1 or 0 flag in numsLength, upperLength and LowerCaseLength;
            // BindDataToTextBx treats "1" as checked.
            Int32 minDigitAllow = 0;
            Int32 LowerCaseAllow = 0;
            if (ChkLowerCaseEccential.Checked)
            {
                LowerCaseAllow = 1;
            }
            if (ChkMinDigitAllowed.Checked)
            {
                minDigitAllow = 1;
            }
            Int32 UpperCaseAllow = 0;
            if (ChkUpperCaseEssential.Checked)
            {
                UpperCaseAllow = 1;
            }
            DataSet ds = new DataSet();
            if (File.Exists(Server.MapPath("~/" + strXmlFileName)))
            {
                // Only row 0 of the first table is changed; other elements read from the file,
                // such as barColor, are written back unchanged.
                ds.ReadXml(Server.MapPath("~/" + strXmlFileName));
                ds.Tables[0].Rows[0]["minLength"] = txtMinLength.Text;
                ds.Tables[0].Rows[0]["maxLength"] = txtMaxLength.Text;
                ds.Tables[0].Rows[0]["numsLength"] = minDigitAllow;
                ds.Tables[0].Rows[0]["upperLength"] = UpperCaseAllow;
                ds.Tables[0].Rows[0]["LowerCaseLength"] = LowerCaseAllow;
                ds.Tables[0].Rows[0]["specialChars"] = txtSpecialCharAllowedList.Text;
                ds.WriteXml(Server.MapPath("~/" + strXmlFileName));
                if (isJaltelioClient)
                {
                    var filePath = Server.MapPath("~/" + strXmlFileName);
                    string UploadApiUrl = ConfigurationManager.AppSettings["JaltelioPortalXmlUpdateApiUrl"];
                    // The 60000 ms limit applies to both the request timeout and the read/write
                    // timeout inside SendXMLFile.
                    string response = SendXMLFile(filePath, UploadApiUrl, 60000);
                    // SendXMLFile returns the status code's enum name on success, so a 200
                    // response gives "OK". An error message makes this test fail.
                    if (!string.IsNullOrEmpty(response) && (response.ToUpper().Equals("OK")))
                    {
                        isUploadSuccessInPortal = true;
                    }

                    if (isUploadSuccessInPortal)
                    {
                        lblError.Text = "Password policy settings updated successfully in Selsalix and secondary sales portal ";

                    }
                    else
                    {
                        lblError.Text = "Failed to update Password policy settings in secondary sales portal ";
                        // Rollback writes the DataSet saved on first load over the file, then
                        // reloads the controls from it.
                        dsPasswordPolicyXmlOld = (DataSet)ViewState["oldxmlSettings"];
                        dsPasswordPolicyXmlOld.WriteXml(Server.MapPath("~/" + strXmlFileName));
                        BindDataToTextBx(strXmlFileName, doc1);

                        //update failed, reload for new data output
                    }
                }
                else { lblError.Text = "Password policy settings Updated successfully in selsalix"; }
            }
            else
            {
                try
                {
                    // The new-file path uses fixed values: bar width 250, useMultipleColors 1,
                    // specialCharLength 0 and colour "Green". Non-numeric length text makes
                    // Convert.ToInt32 throw, and the catch below logs it.
                    Password passTextbox = new Password(Convert.ToInt32(txtMinLength.Text), Convert.ToInt32(txtMaxLength.Text), Convert.ToInt32(minDigitAllow), Convert.ToInt32(UpperCaseAllow), Convert.ToInt32(LowerCaseAllow), 250, 1, 0, txtSpecialCharAllowedList.Text, "Green");
                    Password[] p = new Password[1];
                    p[0] = passTextbox;
                    // Writes a PasswordPolicy root holding one Password element. ReadXml later
                    // loads this element as row 0 of Tables[0], and BindDataToTextBx walks it.
                    using (XmlWriter writer = XmlWriter.Create(Server.MapPath("~/" + strXmlFileName)))
                    {
                        writer.WriteStartDocument();
                        writer.WriteStartElement("PasswordPolicy");
                        foreach (Password pass in p)
                        {
                            writer.WriteStartElement("Password");
                            writer.WriteElementString("minLength", pass.MinmumLength.ToString());
                            writer.WriteElementString("maxLength", pass.MaximumLength.ToString());
                            writer.WriteElementString("numsLength", pass.NoOfMinimumDigit.ToString());
                            writer.WriteElementString("upperLength", pass.NoOfUpperCaseChar.ToString());
                            writer.WriteElementString("LowerCaseLength", pass.NoOfLowerCaseChar.ToString());
                            writer.WriteElementString("specialChars", pass.SpecialCharAllowed);
                            writer.WriteElementString("specialCharLength", pass.SpecialCharAllowed);
                            writer.WriteElementString("barColor", pass.barColor);
                            writer.WriteElementString("barWidth", pass.barWidth.ToString());
                            writer.WriteElementString("useMultipleColors", pass.useMultipleColors.ToString());
                            writer.WriteEndElement();
                        }
                        writer.WriteEndElement();
                        writer.WriteEndDocument();
                    }

                }
                catch (Exception EO)
                {
                    exp.WriteToLog(" PasswordXMLsettings.aspx.cs :if(!isPostBack)", EO.ToString());
                }
            }
        }
        catch (Exception Exc)
        {
            exp.WriteToLog(" PasswordXMLsettings.aspx.cs :btnAddUpdate_Click", Exc.ToString());
        }
    }

    /// <summary>
    /// A value holder used only to write a new policy file; its values come from the constructor
    /// and are read back through the getters.
    /// </summary>
    private class Password
    {
        int _MinmumLength;
        int _MaximumLength;
        int _NoOfMinimumDigit;
        int _NoOfUpperCaseChar;
        int _NoOfLowerCaseChar;
        int _NoOfSpecialChar;
        int _barWidth;
        int _useMultipleColors;
        string _barColor;

        string _SpecialCharAllowed;
        public Password(int MinmumLength, int MaximumLength, int NoOfMinimumDigit, int NoOfUpperCaseChar, int NoOfLowerCaseChar, int barWidth, int useMultipleColors, int specialCharLength, String SpecialCharAllowed, string barColor)
        {
            _MinmumLength = MinmumLength;
            _MaximumLength = MaximumLength;
            _NoOfMinimumDigit = NoOfMinimumDigit;
            _NoOfUpperCaseChar = NoOfUpperCaseChar;
            _NoOfLowerCaseChar = NoOfLowerCaseChar;
            _SpecialCharAllowed = SpecialCharAllowed;
            _NoOfSpecialChar = specialCharLength;
            _barWidth = barWidth;
            _useMultipleColors = useMultipleColors;
            _barColor = barColor;
        }
        public int MinmumLength
        {
            set { MinmumLength = _MinmumLength; }
            get { return _MinmumLength; }
        }
        public int MaximumLength
        {
            set { MaximumLength = _MaximumLength; }
            get { return _MaximumLength; }
        }
        public int NoOfMinimumDigit
        {
            set { NoOfMinimumDigit = _NoOfMinimumDigit; }
            get { return _NoOfMinimumDigit; }
        }
        public int NoOfUpperCaseChar
        {
            set { NoOfUpperCaseChar = _NoOfUpperCaseChar; }
            get { return _NoOfUpperCaseChar; }
        }
        public int NoOfLowerCaseChar
        {
            set { NoOfLowerCaseChar = _NoOfLowerCaseChar; }
            get { return _NoOfLowerCaseChar; }
        }
        public int NoOfSpecialChar
        {
            set { NoOfSpecialChar = _NoOfLowerCaseChar; }
            get { return _NoOfSpecialChar; }
        }
        public int barWidth
        {
            set { barWidth = _barWidth; }
            get { return _barWidth; }
        }
        public int useMultipleColors
        {
            set { useMultipleColors = _useMultipleColors; }
            get { return _useMultipleColors; }
        }
        public string SpecialCharAllowed
        {
            set { SpecialCharAllowed = _SpecialCharAllowed; }
            get { return _SpecialCharAllowed; }
        }
        public string barColor
        {
            set { barColor = _barColor; }
            get { return _barColor; }
        }
    }
    /// <summary>
    /// Loads the file into doc and walks each child of the root element, copying known element
    /// names into the matching controls. Unknown names are ignored.
    /// </summary>
    public void BindDataToTextBx(string strXmlFileName, XmlDocument doc)
    {
        // Load the document  
        doc.Load(Server.MapPath(strXmlFileName));
        // For each Password node in the document.  
        foreach (XmlNode xmlNode in doc.DocumentElement.ChildNodes)
        {
            for (int intI = 0; intI <= xmlNode.ChildNodes.Count; intI++)
            {
                foreach (XmlNode element in xmlNode)
                {
                    string name = element.Name;
                    // XML comment nodes report the name "#comment", so they are skipped.
                    if (!name.Contains("#comment"))
                    {
                        string val = element.InnerText;
                        if (name == "minLength") { txtMinLength.Text = val; }
                        if (name == "maxLength") { txtMaxLength.Text = val; }
                        if (name == "numsLength")
                        {
                            // Only the exact text "1" ticks the box; any other value clears it.
                            if (val == "1")
                            { ChkMinDigitAllowed.Checked = true; }
                            else
                            { ChkMinDigitAllowed.Checked = false; }

                        }
                        if (name == "upperLength")
                        {
                            if (val == "1")
                            { ChkUpperCaseEssential.Checked = true; }

                            else
                            { ChkUpperCaseEssential.Checked = false; }
                        }
                        if (name == "LowerCaseLength")
                        {
                            if (val == "1")
                            { ChkLowerCaseEccential.Checked = true; }

                            else
                            { ChkLowerCaseEccential.Checked = false; }
                        }
                        if (name == "specialChars") { txtSpecialCharAllowedList.Text = val; }
                    }
                }
            }
        }
    }

    /// <summary>
    /// send xml using http
    /// </summary>
    /// <param name="xmlFilepath">xml file path</param>
    /// <param name="timeout">timeout</param>
    /// <returns>success message</returns>
    public string SendXMLFile(string xmlFilepath, string uri, int timeout)
    {
        try
        {
            System.Net.HttpWebRequest httpWReq = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(uri);
            httpWReq.KeepAlive = false;
            httpWReq.ProtocolVersion = HttpVersion.Version10;
            httpWReq.ContentType = "application/xml";
            httpWReq.Method = "POST";
            //place xml file into buffer
            StringBuilder sb = new StringBuilder();
            using (StreamReader sr = new StreamReader(xmlFilepath))
            {
                String line;
                // Read lines from the file until the end of 
                // the file is reached.
                while ((line = sr.ReadLine()) != null)
                {
                    // Reading by lines and using AppendLine rewrites line endings as
                    // Environment.NewLine and adds a final newline before UTF-8 encoding.
                    sb.AppendLine(line);
                }
                //convert buffer to bytes
                byte[] bytes = Encoding.UTF8.GetBytes(sb.ToString());
                //adding timeout for large file
                if (timeout > 0)
                {
                    // A zero or negative timeout leaves the request's default timeouts in place.
                    httpWReq.ReadWriteTimeout = timeout;
                    httpWReq.Timeout = timeout;
                }
                // ContentLength is the UTF-8 byte count and must be set before GetRequestStream is
                // called.
                httpWReq.ContentLength = bytes.Length;
                //get request stream
                var stream = httpWReq.GetRequestStream();
                stream.Write(bytes, 0, bytes.Length);
                stream.Close();
                //get response
                try
                {
                    using (HttpWebResponse httpWRes = (HttpWebResponse)httpWReq.GetResponse())
                    {
                        //if successfully
                        return Convert.ToString(httpWRes.StatusCode);
                    }
                }
                catch (Exception e)
                {
                    //if not
                    return (e.Message);
                }
            }

        }
        catch (Exception ex)
        {
            //if not
            return ex.Message;
        }
    }
}

/*
 * Lists a distributor's POD documents and their images, and stores newly uploaded POD images. On
 * first load the encrypted Key query string is decrypted into a type|from|to filter and kept in
 * session. A remote API base URL is read from SETTINGS, the filter is posted as JSON to
 * POD/GetPODData, and the returned table is bound to lstDoc. Choosing a list item runs showImage,
 * which queries PODMaster joined with PODDetails and builds an image slider in divImage.
 * btnUpload_Click saves posted images under ~/PODImage and records one master row plus one detail
 * row per file in a single transaction. GetStringFromArray must run before any code reads strType,
 * strFromDate or strToDate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI.HtmlControls;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Data.OleDb;
using System.Net;
using System.Xml.Serialization;
using Excel = Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;
public partial class PODDetails : System.Web.UI.Page
{
    /// <summary>
    /// Connection string from appSettings; sqlConn below is built from the same key and is opened
    /// and closed around each query.
    /// </summary>
    private string ConString = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
    GenClass genClass = new GenClass();
    Export export = new Export();
    /// <summary>
    /// Distributor id taken from session on every load; it is used as the DistributorId filter, the
    /// InsertedById value and, once converted to a number, the upload file-name prefix.
    /// </summary>
    private string strLoginId = string.Empty;
    /// <summary>
    /// Holds the still-encrypted Key query value on first load, and after an upload holds the new
    /// PODMaster identity.
    /// </summary>
    private string strMasterData = string.Empty;
    private string strQuerystringvalue = String.Empty;
    /// <summary>
    /// Filled by GetStringFromArray from the first '|' part of the decrypted key; "1" is the only
    /// type that yields image names.
    /// </summary>
    private string strType = string.Empty;
    private string strFromDate = string.Empty;
    private string strToDate = string.Empty;
    private string strQuery = string.Empty;
    private string strProclaimZURL = string.Empty;
    private string Baseurl = String.Empty;
    private string btnId = string.Empty;
    private string strUniqueId = string.Empty;
    /// <summary>
    /// Table returned by the remote API; showImage and dynamicButton_Click declare their own local
    /// of the same name, so they do not touch this one.
    /// </summary>
    DataTable dtDistPOD = new DataTable();
    /// <summary>
    /// Each request gets a new page instance, so this DataSet starts empty and the single Fill in a
    /// handler makes Tables[0].
    /// </summary>
    DataSet dsDistPOD = new DataSet();
    SqlConnection sqlConn = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"]);
    protected void Page_Init(object sender, EventArgs e)
    {
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Read on every request, including postbacks, so the upload and display handlers see
            // the current distributor.
            this.strLoginId = (string)Session["LoginId"];

            if (!IsPostBack)
            {

                // Binding runs only on the first GET; postbacks keep the list through view state.
                if ((Request.QueryString["Key"] != null) && (Request.QueryString["Key"] != string.Empty))
                {
                    this.strMasterData = Request.QueryString["Key"];
                }

                if (!string.IsNullOrEmpty(this.strMasterData))
                {
                    // Decrypt returns an empty string on failure, which leaves the filter fields
                    // unset and makes the later Convert.ToInt32(strType) throw into the catch
                    // below.
                    strQuerystringvalue = Decrypt(this.strMasterData, true);
                    // Kept in session because showImage and dynamicButton_Click run on postbacks
                    // and rebuild the filter from this value.
                    Session["strQuerystringvalue"] = strQuerystringvalue;
                    GetStringFromArray(strQuerystringvalue);

                    sqlConn.Open();
                    SqlParameter param = new SqlParameter("@Id", SqlDbType.VarChar, 200);
                    param.Value = "ProClaimZAPIUrl";
                    // The @ProClaimZUrl placeholder is filled by the AddWithValue call inside the
                    // using block.
                    strQuery = "select Name from SETTINGS where Id=@ProClaimZUrl";

                    using (SqlCommand command = new SqlCommand(strQuery, sqlConn))
                    {
                        {
                            command.Parameters.AddWithValue("@ProClaimZUrl", "ProClaimZAPIUrl");
                            // Zero means the command waits with no time limit.
                            command.CommandTimeout = 0;
                            var queryresult = command.ExecuteScalar();
                            if (queryresult != null && queryresult != DBNull.Value)
                            {
                                strProclaimZURL = queryresult.ToString();
                            }

                        }
                    }
                    sqlConn.Close();
                    // Without a configured base URL nothing is requested and the list stays empty;
                    // the gap is only logged.
                    if (string.IsNullOrEmpty(strProclaimZURL))
                    {
                        export.WriteToLog("PODDetails.aspx.cs Page_Load ", "Info - value from select Name from SETTINGS where Id=ProClaimZAPIUrl is missing");
                        return;
                    }
                    // Guarantees exactly one slash before the route, so a base of .../api becomes
                    // .../api/POD/GetPODData.
                    if (!strProclaimZURL.EndsWith("/"))
                    {
                        strProclaimZURL = strProclaimZURL+ "/";
                    }
                     Baseurl = String.Empty;
                    Baseurl = strProclaimZURL + "POD/GetPODData";
                    var invoiceClaimDetails = new InvoiceClaimDetails();
                    // Type must be numeric text; a non-numeric value throws and is logged by the
                    // outer catch.
                    invoiceClaimDetails.Type = Convert.ToInt32(strType);
                    invoiceClaimDetails.DistributorId = strLoginId;
                    invoiceClaimDetails.FromDate = strFromDate;
                    invoiceClaimDetails.ToDate = strToDate;
                    string strdata = JsonConvert.SerializeObject(invoiceClaimDetails).ToString();
                    export.WriteToLog("Info - PODDetails.aspx.cs Page_Load()", "Start proClaimZAPIURL Called ->" + Baseurl);
                    HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(Baseurl);
                    httpWebRequest.Referer = Baseurl;
                    httpWebRequest.ContentType = "application/json";
                    httpWebRequest.Method = "POST";
                    httpWebRequest.KeepAlive = true;
                    // The body is written with ASCII encoding, one byte per character, so the
                    // string length equals the byte count sent.
                    httpWebRequest.ContentLength = (long)strdata.Length;
                    using (Stream stream = httpWebRequest.GetRequestStream())
                    {
                        using (StreamWriter streamWriter = new StreamWriter(stream, System.Text.Encoding.ASCII))
                        {
                            streamWriter.Write(strdata);
                        }
                    }

                    // A non-success HTTP status makes GetResponse throw, which ends up in the
                    // outer catch with the list left unbound.
                    WebResponse response = httpWebRequest.GetResponse();
                    using (Stream streamResponse = response.GetResponseStream() ?? Stream.Null)
                    {
                        using (StreamReader streamReader = new StreamReader(streamResponse))
                        {
                            string streamReaderReadToEnd = streamReader.ReadToEnd();
                            if (!string.IsNullOrEmpty(streamReaderReadToEnd))
                            {
                                // Json.NET reads a JSON array of objects into DataTable columns;
                                // the columns used below are VoucherNumber and UniqueKey.
                                dtDistPOD = (DataTable)JsonConvert.DeserializeObject(streamReaderReadToEnd, typeof(DataTable));
                            }
                        }
                    }

                    // An empty or missing response leaves lstDoc unbound, so no item can be
                    // chosen.
                    if (dtDistPOD != null && dtDistPOD.Rows.Count > 0)
                    {
                        Session["dtDistPOD"] = dtDistPOD;

                        // Each item shows the voucher number while its value is the UniqueKey that
                        // showImage and btnUpload_Click split on underscores.
                        lstDoc.DataSource = dtDistPOD;
                        lstDoc.DataTextField = "VoucherNumber";
                        lstDoc.DataValueField = "UniqueKey";
                        lstDoc.DataBind();
                        // Starts with nothing selected so the first pick raises
                        // SelectedIndexChanged and shows images.
                        lstDoc.SelectedIndex = -1;
                        lstDoc.SelectionMode = ListSelectionMode.Single;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("PODDetails.aspx.cs :Page_Load()", ex.ToString());
        }
    }

    private void DynamicButton_Click(object sender, EventArgs e)
    {
    }

    protected void Button1_Click(object sender, EventArgs e)
    {
        ClientScript.RegisterStartupScript(this.GetType(), "Button_Alert", "alert('Button clicked!');", true);
    }
    /// <summary>
    /// Builds the image slider for one list value of the form type_number_date. The filter is
    /// reread from session, the value is split on '_', and PODMaster joined with PODDetails is
    /// queried for the current distributor. Each matching row adds an image div and a caption div
    /// to divImage, and left and right anchors calling the page's nextSlide script are added after
    /// the loop. An empty key shows a red "No Image Found" label instead; every exception is
    /// logged.
    /// </summary>
    private void showImage(string strkey)
    {
        string strPODType = string.Empty;
        string strDocNumber = string.Empty;
        string strDocDate = string.Empty;
        string strImageName = string.Empty;
        string strDocumentPath = string.Empty;
        // Local table, separate from the field, so a query with no rows leaves it empty and the
        // slider is skipped.
        DataTable dtDistPOD = new DataTable();
        try
        {
            // Numbers the generated divs and images from 1 so each gets its own ID within the
            // page.
            int idivCount = 1;
            if (!string.IsNullOrEmpty(strkey))
            {
                string strPODValue = strkey;
                // Remembers which item is shown, in the "a-" + key form used for anchor IDs in
                // BindUlButtons.
                Session["anchorId"] = "a-" + strPODValue;

                // A missing session value makes ToString throw; the exception is caught and logged
                // and no slider is built.
                if (!string.IsNullOrEmpty(Session["strQuerystringvalue"].ToString()))
                {
                    strQuerystringvalue = Session["strQuerystringvalue"].ToString();
                    // Restores strType, strFromDate and strToDate, which are not kept between
                    // requests.
                    GetStringFromArray(strQuerystringvalue);

                    char[] sep = { '_' };
                    // Expects at least three parts: type, document number and date as text; with
                    // fewer, the indexing throws into the catch.
                    string[] strStringArray = strPODValue.Split(sep, StringSplitOptions.RemoveEmptyEntries);
                    strPODType = strStringArray[0].ToString();
                    strDocNumber = strStringArray[1].ToString();
                    strDocDate = strStringArray[2].ToString();

                    strQuery = string.Empty;
                    // An inner join, so a master row with no detail rows returns nothing, and a
                    // master with three files returns three rows.
                    strQuery = "select PODMaster.Id,DistributorId,CustomerId,DocumentNumber,DocumentDate,PONumber,PODType,DocumentName,DocumentPath from PODMaster,PODDetails where PODMaster.Id = PODDetails.PODMasterId and DistributorId = @DistributorId and DocumentDate = @DocumentDate and PODType = @PODType and DocumentNumber = @DocumentNumber";

                    sqlConn.Open();

                    SqlDataAdapter dAdapt5 = new SqlDataAdapter(strQuery, sqlConn);
                    // A null session login is sent as an empty string, so no rows match instead of
                    // a null parameter failing.
                    dAdapt5.SelectCommand.Parameters.AddWithValue("@DistributorId", strLoginId ?? string.Empty);
                    dAdapt5.SelectCommand.Parameters.AddWithValue("@DocumentDate", strDocDate);
                    dAdapt5.SelectCommand.Parameters.AddWithValue("@PODType", strPODType);
                    dAdapt5.SelectCommand.Parameters.AddWithValue("@DocumentNumber", strDocNumber);
                    dAdapt5.Fill(dsDistPOD);
                    sqlConn.Close();

                    // Tables[0] exists after Fill even with zero rows; the local table is replaced
                    // only when there is data.
                    if (dsDistPOD.Tables[0].Rows.Count > 0)
                    {
                        dtDistPOD = dsDistPOD.Tables[0];
                    }
                }

                // One loop pass per detail row, so a document with three images produces three
                // slides.
                if (dtDistPOD != null && dtDistPOD.Rows.Count > 0)
                {
                    // dynamic divs for images and header details
                    for (int i = 0; i < dtDistPOD.Rows.Count; i++)
                    {
                        strImageName = string.Empty;
                        strDocumentPath = string.Empty;

                        // Only type "1" takes the stored file name; for other types the image URL
                        // points at the folder itself.
                        if (strType == "1")
                        {
                            strImageName = dtDistPOD.Rows[i]["DocumentName"].ToString();
                            strDocumentPath = dtDistPOD.Rows[i]["DocumentPath"].ToString();
                        }

                        //Div 1
                        HtmlGenericControl createDiv = new HtmlGenericControl("DIV");
                        // IDs grow per row, for example createDiv1, createDiv2, so sibling divs do
                        // not share an ID.
                        createDiv.ID = "createDiv" + idivCount;
                        createDiv.Attributes.Add("class", "showSlide");
                        createDiv.Style.Add("width", "auto");
                        createDiv.Style.Add("height", "570px");
                        createDiv.Style.Add("margin-top", "10px");
                        createDiv.Style.Add("margin-bottom", "10px");
                        createDiv.Style.Add("text-align", "center");

                        Image img = new Image();
                        // Files are served from the same ~/PODImage folder that btnUpload_Click
                        // writes to.
                        img.ImageUrl = "~/PODImage/" + strImageName;
                        img.Style.Add("width", "450px");
                        img.Style.Add("height", "520px");
                        img.Attributes.Add("class", "imageClass");

                        // An image ID such as img_<key>_2 links each picture to its list value and
                        // slide position.
                        img.ID = "img_" + strPODValue + "_" + idivCount;
                        createDiv.Controls.Add(img);
                        divImage.Controls.Add(createDiv);
                        // Added on every pass, but the attribute is the same, so the container
                        // ends up with the one class.
                        divImage.Attributes.Add("class", "slidercontainer");

                        //Div 2
                        HtmlGenericControl InfoDiv = new HtmlGenericControl("DIV");
                        InfoDiv.ID = "InfoDiv" + idivCount;
                        InfoDiv.Attributes.Add("class", "showImageDetails");
                        InfoDiv.Style.Add(" background-color", "#f1f1f1");
                        InfoDiv.Style.Add("margin-top", "10px");
                        InfoDiv.Style.Add("margin-bottom", "10px");
                        InfoDiv.Style.Add("text-align", "center");


                        HtmlTable table = new HtmlTable();
                        HtmlTableRow row = new HtmlTableRow();
                        HtmlTableCell cell = new HtmlTableCell();

                        //Cell1

                        table.Attributes.Add("class", "tableBorder");
                        table.Style.Add("text-align", "center");

                        cell.InnerText = dtDistPOD.Rows[i]["DocumentName"].ToString();
                        cell.Style.Add("color", "green");
                        cell.Style.Add("font-size", "14px");
                        cell.Attributes.Add("class", "tableBorder labelFont");
                        row.Controls.Add(cell);

                        //Add row to the table
                        table.Controls.Add(row);
                        InfoDiv.Controls.Add(table);
                        divImage.Controls.Add(InfoDiv);
                        idivCount++;
                    }

                    // Navigation anchors are added once after all slides and call the client-side
                    // nextSlide with -1 or 1.
                    HtmlAnchor panLeft = new HtmlAnchor();
                    panLeft.InnerText = "<";
                    panLeft.Attributes.Add("class", "left");
                    panLeft.Attributes.Add("onclick", "nextSlide(-1)");
                    divImage.Controls.Add(panLeft);

                    HtmlAnchor panRight = new HtmlAnchor();
                    panRight.InnerText = ">";
                    panRight.Attributes.Add("class", "right");
                    panRight.Attributes.Add("onclick", "nextSlide(1)");
                    divImage.Controls.Add(panRight);

                    // When a button image name is pending in session, the slider is advanced once
                    // per row on page ready and the pending name is cleared.
                    if (!string.IsNullOrEmpty(Session["buttonImageName"] as string))
                    {
                        string str = Session["buttonImageName"].ToString();
                        str = str.Substring(1);
                        for (int i = 0; i < dtDistPOD.Rows.Count; i++)
                        {
                            // The key includes i because a script block registered again with the
                            // same type and key is ignored, so each row gets its own nextSlide(1)
                            // call.
                            Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "nextSlide" + i, "<script language='javascript'>$(document).ready(function() {nextSlide(1);});</script>");
                        }
                        // Cleared so the extra advancing happens only on this one request.
                        Session["buttonImageName"] = null;
                        this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "RefreshImage", "<script language='javascript'>$(document).ready(function() {RefreshImage();});</script>");
                        this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "getExif", "<script language='javascript'>$(document).ready(function() {getExif();});</script>");
                    }
                    else
                    {
                        this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "RefreshImage", "<script language='javascript'>$(document).ready(function() {RefreshImage();});</script>");
                        this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "getExif", "<script language='javascript'>$(document).ready(function() {getExif();});</script>");
                    }
                }
            }
            else
            {
                // Reached only for an empty key; a valid key with no matching rows shows nothing.
                Label lblNoFiles = new Label();
                lblNoFiles.Text = "No Image Found";
                lblNoFiles.Style.Add("color", "red");
                divImage.Controls.Add(lblNoFiles);
            }
        }
        catch (Exception ex)
        {
            this.export.WriteToLog("PODDetails.aspx.cs :showImage()", ex.ToString());
        }
    }


    /// <summary>
    /// For type 1, builds one Button per row with ID "Btn~" + PODType_VoucherNumber_yyyy-MM-dd and
    /// the voucher number as text. Each button sits in an anchor and an li, and its click goes to
    /// dynamicButton_Click. The first row also sets btnId and the session anchor id.
    /// </summary>
    private void BindUlButtons(DataTable dtDistPOD)
    {
        string strText = string.Empty;
        for (int i = 0; i < dtDistPOD.Rows.Count; i++)
        {
            strUniqueId = string.Empty;
            strText = string.Empty;
            // For types other than 1 the id and text stay empty, so every button would get the ID
            // "Btn~".
            if (Convert.ToInt32(strType) == 1)
            {
                // VoucherDate is parsed and reformatted as yyyy-MM-dd, the date form that
                // dynamicButton_Click later converts back with Convert.ToDateTime.
                strUniqueId =dtDistPOD.Rows[i]["PODType"].ToString()+"_"+ dtDistPOD.Rows[i]["VoucherNumber"].ToString()+"_" + (Convert.ToDateTime(dtDistPOD.Rows[i]["VoucherDate"].ToString())).ToString("yyyy-MM-dd");
                strText = dtDistPOD.Rows[i]["VoucherNumber"].ToString();
            }
            
            // The first row is the default selection, so its id seeds btnId and the session anchor
            // id.
            if (i == 0)
            {
                btnId = "Btn" + "~" + strUniqueId;
                Session["anchorId"] = "a-" + strUniqueId;
            }

            //ul
            Button dynamicButton = new Button();
            dynamicButton.ID = "Btn" + "~" + strUniqueId;
            dynamicButton.Text = strText;
            dynamicButton.ToolTip = strText;
            // The handler reads the button's ID, so the '~' and '_' layout of the ID must stay as
            // built here.
            dynamicButton.Click += new EventHandler(dynamicButton_Click);
            //li
            HtmlGenericControl anchor = new HtmlGenericControl("a");
            anchor.ID = "a-" + strUniqueId;
            anchor.Controls.Add(dynamicButton);
            HtmlGenericControl li = new HtmlGenericControl("li");
            li.Controls.Add(anchor);
        }
    }
    /// <summary>
    /// Splits the decrypted key on '|': part 0 is the type, part 1 the from date, part 2 the to
    /// date; empty parts are dropped.
    /// </summary>
    private void GetStringFromArray(string strQuerystringvalue)
    {
        try
        {
            char[] sep = { '|' };
            // Input with fewer than three non-empty parts throws at the indexing; the exception is
            // logged and fields not yet set keep their earlier values.
            string[] strStringArray = strQuerystringvalue.Split(sep, StringSplitOptions.RemoveEmptyEntries);
            strType = strStringArray[0].ToString();
            strFromDate = strStringArray[1].ToString();
            strToDate = strStringArray[2].ToString();
        }
        catch (Exception ex)
        {
            export.WriteToLog("PODDetails.aspx.cs :GetStringFromArray()", ex.ToString());
        }
    }
    /// <summary>
    /// Handles a click on a BindUlButtons button by rebuilding the slider for that button's
    /// document. The ID after '~' is split into type, number and date. Unlike showImage, the date
    /// is converted to DateTime before it is sent as a parameter, and only RefreshImage is
    /// registered.
    /// </summary>
    protected void dynamicButton_Click(object sender, EventArgs e)
    {
        string strPODType = string.Empty;
        string strDocNumber = string.Empty;
        DateTime strDocDate;
        string strImageName = string.Empty;
        string strDocumentPath = string.Empty;
        DataTable dtDistPOD = new DataTable();
        try
        {
            // The cast gives null for a sender that is not a Button, and the ID read then throws
            // into the catch.
            Button b = sender as Button;
            string btnName = b.ID.ToString();

            int idivCount = 1;
            if (!string.IsNullOrEmpty(btnName))
            {
                // IDs look like Btn~type_number_date, so index 1 is the document key.
                string[] strbutton = btnName.Split('~');
                string strPODValue = strbutton[1];
                Session["anchorId"] = "a-" + strPODValue;

                // Needs the session filter set by Page_Load; without it ToString throws and the
                // click only logs.
                if (!string.IsNullOrEmpty(Session["strQuerystringvalue"].ToString()))
                {
                    strQuerystringvalue = Session["strQuerystringvalue"].ToString();
                    GetStringFromArray(strQuerystringvalue);

                    char[] sep1 = { '_' };
                    string[] strStringArray1 = strPODValue.Split(sep1, StringSplitOptions.RemoveEmptyEntries);
                    strPODType = strStringArray1[0].ToString();
                    strDocNumber = strStringArray1[1].ToString();
                    // Parsing here makes @DocumentDate a date parameter rather than text; a date
                    // string that cannot be parsed throws into the catch.
                    strDocDate = Convert.ToDateTime(strStringArray1[2].ToString());
                    strQuery = string.Empty;
                    strQuery = "select PODMaster.Id,DistributorId,CustomerId,DocumentNumber,DocumentDate,PONumber,PODType,DocumentName,DocumentPath from PODMaster,PODDetails where PODMaster.Id = PODDetails.PODMasterId and DistributorId = @DistributorId and DocumentDate = @DocumentDate and PODType = @PODType and DocumentNumber = @DocumentNumber";

                    sqlConn.Open();

                    SqlDataAdapter dAdapt5 = new SqlDataAdapter(strQuery, sqlConn);
                    dAdapt5.SelectCommand.Parameters.AddWithValue("@DistributorId", strLoginId ?? string.Empty);
                    dAdapt5.SelectCommand.Parameters.AddWithValue("@DocumentDate", strDocDate);
                    dAdapt5.SelectCommand.Parameters.AddWithValue("@PODType", strPODType);
                    dAdapt5.SelectCommand.Parameters.AddWithValue("@DocumentNumber", strDocNumber);
                    dAdapt5.Fill(dsDistPOD);
                    sqlConn.Close();

                    if (dsDistPOD.Tables[0].Rows.Count > 0)
                    {
                        dtDistPOD = dsDistPOD.Tables[0];
                    }
                }

                if (dtDistPOD != null && dtDistPOD.Rows.Count > 0)
                {
                    for (int i = 0; i < dtDistPOD.Rows.Count; i++)
                    {
                        strImageName = string.Empty;
                        strDocumentPath = string.Empty;

                        if (strType == "1")
                        {
                            strImageName = dtDistPOD.Rows[i]["DocumentName"].ToString();
                            strDocumentPath = dtDistPOD.Rows[i]["DocumentPath"].ToString();
                        }

                        //Div 1
                        HtmlGenericControl createDiv = new HtmlGenericControl("DIV");
                        createDiv.ID = "createDiv";
                        createDiv.Attributes.Add("class", "showSlide");

                        createDiv.Style.Add("width", "auto");
                        createDiv.Style.Add("height", "570px");
                        createDiv.Style.Add("margin-top", "10px");
                        createDiv.Style.Add("margin-bottom", "10px");
                        createDiv.Style.Add("text-align", "center");

                        Image img = new Image();
                        img.ImageUrl = "~/PODImage/" + strImageName;
                        img.Style.Add("width", "450px");
                        img.Style.Add("height", "520px");
                        // The counter in the image ID keeps images unique even though the
                        // surrounding divs share an ID.
                        img.ID = "img_" + strPODValue + "_" + idivCount;
                        createDiv.Controls.Add(img);
                        divImage.Controls.Add(createDiv);
                        divImage.Attributes.Add("class", "slidercontainer");

                        //Div 2
                        HtmlGenericControl InfoDiv = new HtmlGenericControl("DIV");
                        InfoDiv.ID = "InfoDiv";
                        InfoDiv.Attributes.Add("class", "showImageDetails");
                        InfoDiv.Style.Add(" background-color", "#f1f1f1");

                        HtmlTable table = new HtmlTable();
                        HtmlTableRow row = new HtmlTableRow();
                        HtmlTableCell cell = new HtmlTableCell();

                        table.Attributes.Add("class", "tableBorder");
                        //Cell1
                        cell.InnerText = dtDistPOD.Rows[i]["DocumentName"].ToString();
                        cell.Style.Add("color", "green");
                        cell.Style.Add("font-size", "14px");
                        cell.Attributes.Add("class", "tableBorder labelFont");
                        row.Controls.Add(cell);

                        //Add row to the table
                        table.Controls.Add(row);
                        InfoDiv.Controls.Add(table);
                        divImage.Controls.Add(InfoDiv);
                        idivCount++;
                    }

                    HtmlAnchor panLeft = new HtmlAnchor();
                    panLeft.InnerText = "<";
                    panLeft.Attributes.Add("class", "left");
                    panLeft.Attributes.Add("onclick", "nextSlide(-1)");
                    divImage.Controls.Add(panLeft);

                    HtmlAnchor panRight = new HtmlAnchor();
                    panRight.InnerText = ">";
                    panRight.ID = "rightId";
                    panRight.Attributes.Add("class", "right");
                    panRight.Attributes.Add("onclick", "nextSlide(1)");
                    divImage.Controls.Add(panRight);
                    // Registered once per click, so the client refresh runs after the new slides
                    // are in the page.
                    this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "RefreshImage", "<script language='javascript'>$(document).ready(function() {RefreshImage();});</script>");
                }
            }
            else
            {
                Label lblNoFiles = new Label();
                lblNoFiles.Text = "No Image Found";
                lblNoFiles.Style.Add("color", "red");
                divImage.Controls.Add(lblNoFiles);
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("PODDetails.aspx.cs :dynamicButton_Click()", ex.ToString());
        }
    }

    /// <summary>
    /// Turns the Base64 query value back into text with TripleDES in ECB mode and PKCS7 padding.
    /// When useHashing is true the key text is hashed with MD5 into a 16-byte key; otherwise its
    /// UTF-8 bytes are the key and must be a valid TripleDES key length. Bad Base64, a wrong key or
    /// bad padding are logged and give an empty string, never an exception.
    /// </summary>
    public string Decrypt(string cipherString, bool useHashing)
    {
        try
        {
            byte[] keyArray;
            // Throws FormatException for text that is not Base64, which the catch turns into an
            // empty result.
            byte[] toEncryptArray = Convert.FromBase64String(cipherString);

            AppSettingsReader settingsReader = new AppSettingsReader();
            string key = "ENCRYPTION_KEY_PLACEHOLDER";

            if (useHashing)
            {
                MD5CryptoServiceProvider hashmd5;
                hashmd5 = new MD5CryptoServiceProvider();
                // MD5 always gives 16 bytes, a valid two-key TripleDES length, whatever the key
                // text's length.
                keyArray = hashmd5.ComputeHash(UTF8Encoding.UTF8.GetBytes(key));
                hashmd5.Clear();
            }
            else
                keyArray = UTF8Encoding.UTF8.GetBytes(key);

            // Mode and padding must match the encrypting side, or TransformFinalBlock fails on the
            // padding check.
            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
            tdes.Key = keyArray;
            tdes.Mode = CipherMode.ECB;
            tdes.Padding = PaddingMode.PKCS7;

            ICryptoTransform cTransform = tdes.CreateDecryptor();
            // Decrypts the whole buffer in one call; the input length must be a multiple of the
            // 8-byte block size.
            byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            tdes.Clear();
            string decodeResult = UTF8Encoding.UTF8.GetString(resultArray);
            return decodeResult;
        }
        catch (Exception ex)
        {
            export.WriteToLog("PODDetails.aspx.cs Decrypt", ex.ToString());
            return string.Empty;
        }
    }    

    /// <summary>
    /// Saves the posted images and records them against the selected list item. The item's value is
    /// split on '_' into type, number, date and, at index 4, customer id. One PODMaster row is
    /// inserted and its identity read back; then each file is saved under ~/PODImage and a
    /// PODDetails row is added for it. The inserts run in one transaction, and any exception is
    /// logged and the transaction rolled back.
    /// </summary>
    protected void btnUpload_Click(object sender, EventArgs e)
    {
        string path = string.Empty;
        string strFileName = string.Empty;
        bool tranStart = true;
        string btnId = string.Empty;
        string strType = string.Empty;
        string strDocNumber = string.Empty;
        string strDocDate = string.Empty;
        string strCustId = string.Empty;
        int ifileID = 0;
        SqlTransaction Tran = null;
        try
        {
            // With nothing selected SelectedValue is an empty string, not null, so the split gives
            // no parts and the indexing throws into the catch.
            if (lstDoc.SelectedValue != null)
            {
                btnId = lstDoc.SelectedValue.ToString();
                char[] sep = { '_' };
                string[] strStringArray = btnId.Split(sep, StringSplitOptions.RemoveEmptyEntries);
                strType = strStringArray[0].ToString();
                strDocNumber = strStringArray[1].ToString();
                strDocDate = strStringArray[2].ToString();
                // Index 4 must exist, so the value needs at least five non-empty parts; with
                // fewer, the indexing throws and is logged.
                if (!string.IsNullOrEmpty(strStringArray[4]))
                {
                    strCustId = strStringArray[4].ToString();
                }
            }

            // Maps the virtual image folder to disk and creates it on first use so SaveAs does not
            // fail.
            path = Server.MapPath("~/PODImage");
            bool exists = System.IO.Directory.Exists(path);
 
            if (!exists)
            {
                System.IO.Directory.CreateDirectory(path);
            }

            // Every file is checked before anything is written; one file whose extension does not
            // map to an image/ MIME type stops the whole upload.
            if (fuPODImage.HasFile)
            {
                foreach (HttpPostedFile postedFile in fuPODImage.PostedFiles)
                {
                    string strMimeType = MimeMapping.GetMimeMapping(Path.GetFileName(postedFile.FileName));
                    // MimeMapping judges only by the file extension, for example photo.jpg gives
                    // image/jpeg, not by the file contents.
                    if (!strMimeType.StartsWith("image/", StringComparison.OrdinalIgnoreCase))
                    {
                        lblMessage.Text = "Only image files can be uploaded";
                        return;
                    }
                }

                strQuery = string.Empty;

                sqlConn.Open();

                // The transaction covers both database inserts; files already saved to disk are
                // not removed on rollback.
                Tran = sqlConn.BeginTransaction();

                if (tranStart)
                {
                    // scope_identity returns the Id made by this insert in this scope, read back
                    // in the same batch.
                    strQuery = "Insert into PODMaster(DistributorId,CustomerId,DocumentNumber,DocumentDate,PONumber,PODType,InsertedDate,InsertedById) Values(@DistributorId,@CustomerId,@DocumentNumber,@DocumentDate,'',@PODType,GetDate(),@InsertedById);select scope_identity()";

                    SqlCommand cmdInsert = new SqlCommand(strQuery, sqlConn);
                    cmdInsert.Transaction = Tran;
                    cmdInsert.CommandTimeout = 0;
                    cmdInsert.Parameters.AddWithValue("@DistributorId", strLoginId ?? string.Empty);
                    cmdInsert.Parameters.AddWithValue("@CustomerId", strCustId);
                    cmdInsert.Parameters.AddWithValue("@DocumentNumber", strDocNumber);
                    cmdInsert.Parameters.AddWithValue("@DocumentDate", strDocDate);
                    cmdInsert.Parameters.AddWithValue("@PODType", strType);
                    cmdInsert.Parameters.AddWithValue("@InsertedById", strLoginId ?? string.Empty);
                    // The new master Id, such as 7, goes into every file name and detail row
                    // below.
                    strMasterData = cmdInsert.ExecuteScalar().ToString();
                    cmdInsert.Dispose();

                    // The flag starts true and is cleared after the insert, so each upload adds
                    // exactly one master row.
                    tranStart = false;
                }

                strQuery = string.Empty;

                List<SqlParameter> detailParams = new List<SqlParameter>();
                foreach (HttpPostedFile fu in fuPODImage.PostedFiles)
                {
                    ifileID = ifileID + 1;
                    // The name is login id, master id, file counter, document date as yyyyMMdd and
                    // original name; login 42, master 7 and the second file photo.jpg give
                    // 42_7_2_<yyyyMMdd>_photo.jpg. A login id that is not numeric throws here.
                    strFileName = Convert.ToInt64(strLoginId) + "_" + strMasterData + "_" + ifileID + "_" + Convert.ToDateTime(strDocDate).ToString("yyyyMMdd") + "_" + Path.GetFileName(fu.FileName);
                    fu.SaveAs(path + "//" + strFileName);

                    // One INSERT per file is appended to a single batch; each file gets its own
                    // numbered @DocumentName parameter, while the master id and folder parameters
                    // are shared.
                    strQuery += "Insert into PODDetails(PODMasterId,DocumentName,DocumentPath) Values(@PODMasterId,@DocumentName" + ifileID + ",@DocumentPath);";
                    detailParams.Add(new SqlParameter("@DocumentName" + ifileID, strFileName));
                }

                SqlCommand cmdInsertdet = new SqlCommand(strQuery, sqlConn);
                cmdInsertdet.Transaction = Tran;
                cmdInsertdet.CommandTimeout = 0;
                cmdInsertdet.Parameters.AddWithValue("@PODMasterId", strMasterData);
                cmdInsertdet.Parameters.AddWithValue("@DocumentPath", path);
                // The numbered parameters are added after the shared ones, so the batch text and
                // this list must keep the same numbering.
                cmdInsertdet.Parameters.AddRange(detailParams.ToArray());
                cmdInsertdet.ExecuteNonQuery();

                // Committed only after the detail batch succeeds, so the master row and all detail
                // rows are stored together or not at all.
                Tran.Commit();
                sqlConn.Close();

                lblMessage.Text = "File Successfully Uploaded";
            }
            else
            {
                lblMessage.Text = "Please Select File and Upload Again";
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("PODDetails.aspx.cs :btnUpload_Click()", ex.ToString());

            // Tran is still null when the error comes before BeginTransaction, for example a bad
            // selection, so it is checked before rolling back.
            if(Tran!=null)
            Tran.Rollback();
        }
    }

    /// <summary>
    /// Shows the images of the chosen document by passing the selected UniqueKey to showImage; an
    /// index of -1 means nothing is selected and nothing is shown.
    /// </summary>
    protected void lstDoc_SelectedIndexChanged(object sender, EventArgs e)
    {
        strUniqueId = string.Empty;
        try
        {
            if (lstDoc.SelectedIndex >= 0)
            {
                strUniqueId = lstDoc.SelectedValue.ToString();
                showImage(strUniqueId);
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("PODDetails.aspx.cs :lstDoc_SelectedIndexChanged()", ex.ToString());

        }
    }
    /// <summary>
    /// JSON body posted to the remote endpoint; Json.NET writes the property names as they are, so
    /// the service must accept Type, DistributorId, FromDate and ToDate.
    /// </summary>
    public class InvoiceClaimDetails
    {
        public int Type { get; set; }
        public string DistributorId { get; set; }
        public string FromDate { get; set; }
        public string ToDate { get; set; }
    }
}

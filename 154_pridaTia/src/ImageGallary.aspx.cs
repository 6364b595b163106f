/*
 * Serves a photo gallery page for one of three record kinds, an asset, an order or a new party,
 * chosen by query string. Page_Load first checks the user's right to this page against
 * CONTROLMASTER and CONTROLACCESSRIGHTS, then loads that record's image rows into dt and adds one
 * button per distinct date. showImage and dynamicButton_Click both turn the rows of one date into
 * image slides and detail tables. The selected ids, the image folder key and the last built image
 * path live in session through static properties. The page methods SaveRotateImage and
 * SetThumbnailImage read that session state, so they depend on the page having been loaded first
 * in the same session.
 */
using System;
using System.IO;
using System.Data;
using System.Configuration;

using System.Collections.Generic;

using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Web.SessionState;
using System.Web.Configuration;
using System.Linq;

namespace pridaTia
{
    public partial class ImageGallary : System.Web.UI.Page, IRequiresSessionState
    {
        #region Instantiate
        /// <summary>
        /// Runs the Settings lookup in GetPathFromDatabase.
        /// </summary>
        GenClass genClass = new GenClass();
        /// <summary>
        /// Connection string for the gallery queries, read from AppSettings for each page instance.
        /// </summary>
        string connectionString = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
        Export export = new Export();
        /// <summary>
        /// Chooses which login page the access check redirects to when it fails; a missing setting
        /// converts to false.
        /// </summary>
        bool _IsOktaLogin = System.Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
        #endregion

        #region Declarations


        /// <summary>
        /// Holds the gallery rows for the current request; Page_Load fills it before postback
        /// events run, and dynamicButton_Click filters it.
        /// </summary>
        DataTable dt = new DataTable();
        string sqlQuery = string.Empty;

        /// <summary>
        /// Static so the static page methods can reach it, yet each value is stored in
        /// HttpContext.Current.Session, so it is per user and needs a live session.
        /// </summary>
        private static string strOrderId { get { return GetSessionValue("ImageGallary_strOrderId"); } set { HttpContext.Current.Session["ImageGallary_strOrderId"] = value; } }
        private static string strAssetId { get { return GetSessionValue("ImageGallary_strAssetId"); } set { HttpContext.Current.Session["ImageGallary_strAssetId"] = value; } }
        private static string strNewPartyId { get { return GetSessionValue("ImageGallary_strNewPartyId"); } set { HttpContext.Current.Session["ImageGallary_strNewPartyId"] = value; } }
        /// <summary>
        /// ID of the first date button, set in Page_Load and shown by default on the first load.
        /// </summary>
        string btnId = string.Empty;
        /// <summary>
        /// Last virtual image path built by GetPathFromDatabase, file name included;
        /// SaveRotateImage cuts it back to its folder, and SetThumbnailImage uses it for orders.
        /// </summary>
        private static string strImageFilePathOrderId { get { return GetSessionValue("ImageGallary_strImageFilePathOrderId"); } set { HttpContext.Current.Session["ImageGallary_strImageFilePathOrderId"] = value; } }

        /// <summary>
        /// Settings Id whose Name column holds the image folder; order and new party loads set it,
        /// and asset loads leave it empty because asset images use a fixed folder.
        /// </summary>
        private static string strImagePathKey { get { return GetSessionValue("ImageGallary_strImagePathKey"); } set { HttpContext.Current.Session["ImageGallary_strImagePathKey"] = value; } }
        /// <summary>
        /// A missing or non-string session entry becomes an empty string, so the `!= ""` tests
        /// treat it as unset.
        /// </summary>
        private static string GetSessionValue(string key)
        {
            return (HttpContext.Current.Session[key] as string) ?? string.Empty;
        }

        #endregion

        /// <summary>
        /// Connection and two commands used only by the access check in Page_Load.
        /// </summary>
        private System.Data.Odbc.OdbcConnection conUrl;
        private System.Data.Odbc.OdbcCommand cmdUrl;
        private System.Data.Odbc.OdbcCommand cm;
        protected void ucId_Init(object sender, EventArgs e)
        {

            ucId.Redirect();
        }
        /// <summary>
        /// Set when the access check redirects; dynamicButton_Click tests it because the page
        /// lifecycle still goes on after CompleteRequest.
        /// </summary>
        private bool isAccessDenied;
        /// <summary>
        /// Runs the access check first, then resolves the gallery source, queries its rows, builds
        /// the date buttons and shows one date's images.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            #region Authenticate User

            try
            {

                conUrl = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]);
                // The URL is compared with slashes removed, e.g. "/ImageGallary.aspx" becomes
                // "ImageGallary.aspx".
                string sUrl = HttpContext.Current.Request.FilePath;

                if (conUrl.State == ConnectionState.Closed)
                {
                    conUrl.Open();
                }

                // Returns a row only when the logged-in user holds a right to the control whose
                // Url matches this page.
                String Qry = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(Qry, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = sUrl.Replace("/", "");

                // Tests whether this page is registered as a control at all.
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = sUrl.Replace("/", "");

                // Access is refused only when the page is registered and the user has no right to
                // it; a page with no CONTROLMASTER row is not blocked here.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    // A non-ending redirect plus CompleteRequest lets the request finish without
                    // aborting the thread; the return stops the gallery from being built.
                    Response.Redirect("Menu.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                conUrl.Close();

                export.WriteToLog("ImageGallary.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any exception during the check, such as a failed connection, sends the user to
                // the login page picked by the flag.
                if (_IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                export.WriteToLog("ImageGallary.aspx.cs :Page Load ", ex.ToString());
            }




            #endregion

            try
            {
                // Each query-string key clears the other ids, so only one source stays set. When
                // several keys are present, the later blocks win, e.g. ?OrderId=5&AssetId=7 leaves
                // only asset 7. With no key, as on a postback, the session values from the last
                // load are kept.
                if (Request.QueryString["OrderId"] != null)
                {
                    strOrderId = Request.QueryString["OrderId"].ToString();
                    Session["OrderId"] = strOrderId;
                    SetImage.Visible = false;
                    Session["AssetId"] = "";
                    strAssetId = "";
                    Session["NewPartyId"] = "";
                    strNewPartyId = "";
                    strImagePathKey = "";
                    // Settings key for order image folders, read by GetPathFromDatabase.
                    strImagePathKey = "ImageUploadPathForOrder";
                }
                if (Request.QueryString["AssetId"] != null)
                {

                    strAssetId = Request.QueryString["AssetId"].ToString();
                    Session["AssetId"] = strAssetId;
                    Session["OrderId"] = "";
                    strOrderId = "";
                    Session["NewPartyId"] = "";
                    strNewPartyId = "";
                    // Asset images are addressed under ~/UploadAssetImages/Gallery, so no settings
                    // key is needed.
                    strImagePathKey = "";

                }

                if (Request.QueryString["NewPartyId"] != null)
                {

                    strNewPartyId = Request.QueryString["NewPartyId"].ToString();
                    Session["NewPartyId"] = strNewPartyId;
                    Session["AssetId"] = "";
                    Session["OrderId"] = "";
                    strOrderId = "";
                    strAssetId = "";
                    strImagePathKey = "";
                    // Settings key for new party image folders.
                    strImagePathKey = "SelrarenNewPartyImagesPath";

                }

                OdbcConnection conn = new OdbcConnection(connectionString);
                conn.Open();
                OdbcCommand cmd = new OdbcCommand();

                DataSet ds = new DataSet();
                export.WriteToLog("Page_Load() Ravi: strAssetId + ", "" + strAssetId + " OrderID: " + strOrderId);
                // The asset id is checked first, then the order, then the new party. If all are
                // empty, cmd gets no text or connection, Fill fails, and the catch below logs it.
                if (strAssetId != "")
                {
                    // All three queries return their columns in the same order because the
                    // rendering code reads them by position: 2 title, 3 image name, 4 date-time, 5
                    // second line, 6 and 7 latitude and longitude, 8 location, 9 taken by.
                    sqlQuery = "select  dateforList,VW_AssetImageGalleryDetails.AssetId,assetMaster.AssetName,ImageName,ImageDateTime,Party,Latitude,Longitude,State+','+city,Name from VW_AssetImageGalleryDetails, assetMaster where VW_AssetImageGalleryDetails.assetid=assetmaster.id and VW_AssetImageGalleryDetails.assetid=? order by ImageDateTime desc";

                    cmd = new OdbcCommand(sqlQuery, conn);
                    cmd.Parameters.Add(new OdbcParameter("strAssetId", OdbcType.VarChar)).Value = strAssetId;
                }
                else if (strOrderId != "")
                {
                    sqlQuery = "";
                    // dateForList uses convert style 5, a day-month-year string; it labels the
                    // buttons and groups the rows.
                    sqlQuery = "select convert(varchar,img.ImageDatetime,5) As dateForList, OM.ID as OrderID, C.Party, img.ImageName, ImageDatetime, c.ContactPerson, om.latitude, om.Longitude, C.Address, Salesman.Name from SelrarenOrderMaster OM, SelrarenImagesDetails IMG, PCustomer C, UserMaster Salesman where OM.EntityID = C.CustomerID and IMG.OrderID = OM.ID and Salesman.id = OM.UserID and OM.ID = ? ";

                    cmd = new OdbcCommand(sqlQuery, conn);
                    cmd.Parameters.Add(new OdbcParameter("OrderID", OdbcType.VarChar)).Value = strOrderId;
                }
                else if (strNewPartyId != "")
                {
                    // New party rows supply empty literals for the contact and name columns so the
                    // column positions match the other queries.
                    sqlQuery = "  select convert(varchar, IMG.addedon,5) As dateForList, IMG.id as OrderID, IMG.outletname as Party,IMG.[image] as ImageName,";
                    sqlQuery = sqlQuery + " IMG.addedon as ImageDatetime,'' as ContactPerson, IMG.latitude,IMG.Longitude, IMG.outletAddress as [Address], '' as Name ";
                    sqlQuery = sqlQuery + " from SelrarenNewParty IMG";
                    sqlQuery = sqlQuery + " where IMG.[image]!='' and IMG.id = ? ";

                    cmd = new OdbcCommand(sqlQuery, conn);
                    cmd.Parameters.Add(new OdbcParameter("NewPartyID", OdbcType.VarChar)).Value = strNewPartyId;
                }
                export.WriteToLog("Page_Load() SQL Query: ", sqlQuery);
                OdbcDataAdapter da = new OdbcDataAdapter();

                da.SelectCommand = cmd;
                da.Fill(ds);
                conn.Close();
                // The first result table becomes dt, the source for every later grouping.
                dt = ds.Tables[0];



                #region Dynamic Buttons
                // Distinct keeps first-seen order, so the asset query's descending sort puts the
                // newest date first; the order query has no ORDER BY.
                List<string> dateList = dt.AsEnumerable().Select(row => row.Field<string>("dateForList")).Distinct().ToList();

                export.WriteToLog("DateList", dateList.ToString());
                int ind = 0;
                foreach (var item in dateList)
                {

                    // The first date becomes the default button and anchor shown on the first
                    // load.
                    if (ind == 0)
                    {
                        btnId = "Btn~" + item.ToString();
                        Session["anchorId"] = "a-" + item.ToString();
                    }
                    ind = ind + 1;

                    // The buttons are rebuilt on every request, postbacks included, with the same
                    // IDs, so ASP.NET can find the clicked button and raise its Click event.
                    Button btn = CreateDynamicButton(item);
                    btn.Click += new EventHandler(dynamicButton_Click);

                    HtmlGenericControl a = new HtmlGenericControl("a");
                    // The anchor ID matches the value stored in Session["anchorId"] for the
                    // selected date.
                    a.ID = "a-" + item.ToString();
                    a.Controls.Add(btn);

                    HtmlGenericControl li = new HtmlGenericControl("li");
                    li.Controls.Add(a);

                    UlButtons.Controls.Add(li);

                }
                #endregion
                // SaveRotateImage stores buttonImageId; the next load reopens that date once and
                // then clears the key.
                if (!string.IsNullOrEmpty(Session["buttonImageId"] as string))
                {
                    string imgId = Session["buttonImageId"].ToString();
                    showImage(imgId);
                    Session["buttonImageId"] = null;
                }
                // On a postback the clicked button's handler renders the images instead.
                if (!IsPostBack)
                {
                    showImage(btnId);
                }

            }
            catch (Exception ex)
            {
                export.WriteToLog("ImageGallery_PageLoad()", ex.ToString());
            }



        }

        /// <summary>
        /// To get Path from Settings Table
        /// </summary>
        /// <param name="strImgName"> string</param>
        /// <param name="strKey"> string</param>
        /// <returns>string</returns>
        private string GetPathFromDatabase(string strImgName, string strKey)
        {
            // Builds "~/" + Name + "/" + image, e.g. Name "Uploads/Orders" and "a.jpg" give
            // "~/Uploads/Orders/a.jpg". It creates the folder when missing and records the path in
            // strImageFilePathOrderId. It returns empty when the key has no row or an error is
            // caught.
            string strPath = string.Empty;
            try
            {
                DataSet dstSettingCheck = new DataSet();
                // Apostrophes in the key are doubled so the value stays inside the SQL string
                // literal.
                string strQrySettingsCheck = "Select Name from Settings Where Id='" + (strKey ?? string.Empty).Replace("'", "''") + "'";

                dstSettingCheck = genClass.ExecuteSQL(connectionString, strQrySettingsCheck);

                if (dstSettingCheck.Tables != null && dstSettingCheck.Tables.Count > 0 && dstSettingCheck.Tables[0].Rows.Count > 0)
                {
                    // Only the first matching row is used; a DBNull Name makes the cast throw, and
                    // the catch returns an empty path.
                    strPath = (string)dstSettingCheck.Tables[0].Rows[0]["Name"];
                }
                if (!string.IsNullOrEmpty(strPath))
                {
                    export.WriteToLog("ImageGallery_dynamicButton_Click() Path from Settings Table: ", strPath);
                    export.WriteToLog("ImageGallery_dynamicButton_Click() Attached Order Id to Path : ", strPath);

                    if (Directory.Exists(Server.MapPath(strPath)))
                    {
                        export.WriteToLog("ImageGallery_dynamicButton_Click() If path Exist ImageURL : ", strPath);
                        strPath = "~/" + strPath + "/" + strImgName;
                        export.WriteToLog("ImageGallery_dynamicButton_Click() If path Exist ImageURL : ", strPath);
                        // This side effect is what the page methods later use to find the folder
                        // of the shown images.
                        strImageFilePathOrderId = strPath;
                        return strPath;
                    }
                    else
                    {
                        Directory.CreateDirectory(Server.MapPath(strPath));
                        strPath = "~/" + strPath + "/" + strImgName;
                        export.WriteToLog("ImageGallery_dynamicButton_Click() If path Not Exist ImageURL : ", strPath);
                        strImageFilePathOrderId = strPath;
                        return strPath;
                    }
                }
                else
                {
                    export.WriteToLog("GetPathFromDatabase() Path is not found : ", strPath);
                }
            }
            catch (Exception ex)
            {
                export.WriteToLog("GetPathFromDatabase() Error : ", ex.Message);
            }
            // Reached only with an empty path, or with the Name value when the exception came
            // after the cast; callers use it as the image URL.
            return strPath;

        }
        /// <summary>
        /// Renders the slides for the date encoded in the clicked button's ID, "Btn~&lt;date&gt;".
        /// Page_Load has already rebuilt dt and the buttons in this request.
        /// </summary>
        protected void dynamicButton_Click(object sender, EventArgs e)
        {
            // Skips rendering when Page_Load has redirected the user away.
            if (isAccessDenied)
            {
                return;
            }
            try
            {


                Button btn = sender as Button;

                string senderBtnId = btn.ID.ToString();

                int imgIndex = 1;

                if (!string.IsNullOrEmpty(senderBtnId))
                {
                    // The part after '~' is the date, as built by CreateDynamicButton.
                    string[] btnval = senderBtnId.Split('~');

                    string val = btnval[1];

                    Session["anchorId"] = "a-" + val;

                    // When no row matches the date, nothing is rendered, not even the "No Image
                    // Found" label.
                    List<DataRow> data = dt.AsEnumerable().Where(r => r.Field<string>("dateForList") == val).ToList();

                    if (data.Count > 0)
                    {
                        foreach (DataRow row in data)
                        {
                            string strImgName = row.ItemArray[3].ToString();
                            HtmlGenericControl div = new HtmlGenericControl("DIV");
                            div.ID = "createDiv";
                            div.Attributes.Add("class", "showSlide");
                            div.Style.Add("width", "auto");
                            div.Style.Add("height", "570px");
                            div.Style.Add("margin-top", "10px");
                            div.Style.Add("margin-bottom", "10px");
                            div.Style.Add("text-align", "center");

                            System.Web.UI.WebControls.Image img = new System.Web.UI.WebControls.Image();

                            // Asset images come from a fixed gallery folder per asset; order and
                            // new party images resolve through the Settings table.
                            if (strAssetId != "")
                            {
                                img.ImageUrl = "~/UploadAssetImages/Gallery/" + strAssetId + "/" + strImgName;
                            }
                            else
                            {
                                img.ImageUrl = GetPathFromDatabase(strImgName, strImagePathKey);
                            }
                            img.Style.Add("width", "auto");
                            img.Style.Add("height", "570px");
                            // Slides are numbered from 1 within the date, e.g. "img_<date>_2";
                            // SaveRotateImage splits this ID on '_' to recover the date.
                            img.ID = "img_" + val + "_" + imgIndex;
                            div.Controls.Add(img);

                            divImage.Controls.Add(div);
                            divImage.Attributes.Add("class", "slidercontainer");
                            HtmlGenericControl div1 = new HtmlGenericControl("DIV");
                            div1.ID = "InfoDiv";
                            div1.Attributes.Add("class", "showImageDetails");
                            div1.Style.Add(" background-color", "#f1f1f1");
                            HtmlTable table = new HtmlTable();
                            HtmlTableRow tr = new HtmlTableRow();
                            HtmlTableCell tc = new HtmlTableCell();

                            table.Attributes.Add("class", "tableBorder");

                            // The detail table shows, in order, columns 2 and 5, the location from
                            // column 8, the coordinates from 6 and 7, a spacer row, the taken-by
                            // name from column 9 and the date-time from column 4.
                            tc.InnerText = row.ItemArray[2].ToString();
                            tc.Style.Add("color", "green");
                            tc.Style.Add("font-size", "22px");
                            tc.Attributes.Add("class", "tableBorder labelFont");
                            tr.Controls.Add(tc);
                            table.Controls.Add(tr);



                            tr = new HtmlTableRow();
                            tc = new HtmlTableCell();

                            tc.InnerText = row.ItemArray[5].ToString();
                            tc.Style.Add("color", "darkblue");
                            tc.Style.Add("font-size", "18px");
                            tc.Attributes.Add("class", "tableBorder labelFont");
                            tr.Controls.Add(tc);
                            table.Controls.Add(tr);


                            tr = new HtmlTableRow();
                            tc = new HtmlTableCell();

                            tc.InnerText = "Location : " + row.ItemArray[8].ToString(); ;
                            tc.Style.Add("color", "#27a2cc");
                            tc.Style.Add("font-size", "14px");
                            tc.Attributes.Add("class", "tableBorder labelFont");
                            tr.Controls.Add(tc);
                            table.Controls.Add(tr);

                            tr = new HtmlTableRow();
                            tc = new HtmlTableCell();

                            tc.InnerText = "Lattitude Longitude : " + row.ItemArray[6] + "," + row.ItemArray[7];
                            tc.Style.Add("color", "#27a2cc");
                            tc.Style.Add("font-size", "14px");
                            tc.Attributes.Add("class", "tableBorder labelFont");
                            tr.Controls.Add(tc);
                            table.Controls.Add(tr);

                            tr = new HtmlTableRow();
                            tc = new HtmlTableCell();

                            tc.InnerText = "  ";
                            tc.Attributes.Add("class", "tableBorder labelFont");
                            tr.Controls.Add(tc);
                            table.Controls.Add(tr);

                            tr = new HtmlTableRow();
                            tc = new HtmlTableCell();

                            tc.InnerText = "Clicked By : " + row.ItemArray[9].ToString();
                            tc.Style.Add("color", "#27a2cc");
                            tc.Style.Add("font-size", "14px");
                            tc.Attributes.Add("class", "tableBorder labelFont");
                            tr.Controls.Add(tc);
                            table.Controls.Add(tr);

                            tr = new HtmlTableRow();
                            tc = new HtmlTableCell();

                            tc.InnerText = "Clicked On : " + row.ItemArray[4].ToString();
                            tc.Style.Add("color", "#27a2cc");
                            tc.Style.Add("font-size", "14px");
                            tc.Attributes.Add("class", "tableBorder labelFont");
                            tr.Controls.Add(tc);
                            table.Controls.Add(tr);

                            div1.Controls.Add(table);
                            ImageDetails.Controls.Add(div1);



                            imgIndex = imgIndex + 1;
                        }

                        // The arrows call the client-side nextSlide with -1 or 1 to step through
                        // the slides of this date.
                        HtmlAnchor l = new HtmlAnchor();
                        l.InnerText = "<";
                        l.Attributes.Add("class", "left");
                        l.Attributes.Add("onclick", "nextSlide(-1)");
                        divImage.Controls.Add(l);

                        HtmlAnchor r = new HtmlAnchor();
                        r.InnerText = ">";
                        r.ID = "rightId";
                        r.Attributes.Add("class", "right");
                        r.Attributes.Add("onclick", "nextSlide(1)");
                        divImage.Controls.Add(r);

                        // Registered once per request under the key "RefreshImage", after all
                        // slides have been added.
                        this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "RefreshImage", "<script language='javascript'>$(document).ready(function() {RefreshImage();});</script>");
                    }

                }
                else
                {
                    // Shown only when the clicked button has an empty ID.
                    System.Web.UI.WebControls.Label l = new System.Web.UI.WebControls.Label();
                    l.Text = "No Image Found";
                    l.Style.Add("color", "red");
                    divImage.Controls.Add(l);
                }

            }
            catch (Exception ex)
            {
                export.WriteToLog("ImageGallery_dynamicButton_Click()", ex.ToString());
            }

        }

        /// <summary>
        /// Renders one date's slides from a button ID such as "Btn~&lt;date&gt;". It differs from
        /// dynamicButton_Click by adding an image class, registering getExif and, after a rotation,
        /// advancing the slider to the rotated image.
        /// </summary>
        private void showImage(string str)
        {

            try
            {
                int imgIndex = 1;

                // An empty ID, as when dt has no rows and btnId was never set, shows the "No Image
                // Found" label.
                if (!string.IsNullOrEmpty(str))
                {
                    string[] btnval = str.Split('~');

                    string val = btnval[1];

                    List<DataRow> data = dt.AsEnumerable().Where(r => r.Field<string>("dateForList") == val).ToList();

                    Session["anchorId"] = "a-" + val;

                    foreach (DataRow row in data)
                    {
                        string strImgName = string.Empty;
                        strImgName = row.ItemArray[3].ToString();
                        HtmlGenericControl div = new HtmlGenericControl("DIV");
                        div.ID = "createDiv";
                        div.Attributes.Add("class", "showSlide");
                        div.Style.Add("width", "auto");
                        div.Style.Add("height", "570px");
                        div.Style.Add("margin-top", "10px");
                        div.Style.Add("margin-bottom", "10px");
                        div.Style.Add("text-align", "center");

                        System.Web.UI.WebControls.Image img = new System.Web.UI.WebControls.Image();
                        if (strAssetId != "")
                        {
                            img.ImageUrl = "~/UploadAssetImages/Gallery/" + strAssetId + "/" + strImgName;
                        }
                        else
                        {
                            img.ImageUrl = GetPathFromDatabase(strImgName, strImagePathKey);
                        }
                        img.Style.Add("width", "auto");
                        img.Style.Add("height", "570px");
                        img.Attributes.Add("class", "imageClass");
                        img.ID = "img_" + val + "_" + imgIndex;
                        div.Controls.Add(img);

                        divImage.Controls.Add(div);
                        divImage.Attributes.Add("class", "slidercontainer");


                        HtmlGenericControl div1 = new HtmlGenericControl("DIV");
                        div1.ID = "InfoDiv";
                        div1.Attributes.Add("class", "showImageDetails");
                        div1.Style.Add(" background-color", "#f1f1f1");
                        HtmlTable table = new HtmlTable();
                        HtmlTableRow tr = new HtmlTableRow();
                        HtmlTableCell tc = new HtmlTableCell();

                        table.Attributes.Add("class", "tableBorder");

                        tc.InnerText = row.ItemArray[2].ToString();
                        tc.Style.Add("color", "green");
                        tc.Style.Add("font-size", "22px");
                        tc.Attributes.Add("class", "tableBorder labelFont");
                        tr.Controls.Add(tc);
                        table.Controls.Add(tr);



                        tr = new HtmlTableRow();
                        tc = new HtmlTableCell();

                        tc.InnerText = row.ItemArray[5].ToString();
                        tc.Style.Add("color", "darkblue");
                        tc.Style.Add("font-size", "18px");
                        tc.Attributes.Add("class", "tableBorder labelFont");
                        tr.Controls.Add(tc);
                        table.Controls.Add(tr);


                        tr = new HtmlTableRow();
                        tc = new HtmlTableCell();

                        tc.InnerText = "Location : " + row.ItemArray[8].ToString();
                        tc.Style.Add("color", "#27a2cc");
                        tc.Style.Add("font-size", "14px");
                        tc.Attributes.Add("class", "tableBorder labelFont");
                        tr.Controls.Add(tc);
                        table.Controls.Add(tr);

                        tr = new HtmlTableRow();
                        tc = new HtmlTableCell();

                        tc.InnerText = "Lattitude Longitude : " + row.ItemArray[6] + "," + row.ItemArray[7];
                        tc.Style.Add("color", "#27a2cc");
                        tc.Style.Add("font-size", "14px");
                        tc.Attributes.Add("class", "tableBorder labelFont");
                        tr.Controls.Add(tc);
                        table.Controls.Add(tr);

                        tr = new HtmlTableRow();
                        tc = new HtmlTableCell();

                        tc.InnerText = "  ";
                        tc.Attributes.Add("class", "tableBorder labelFont");
                        tr.Controls.Add(tc);
                        table.Controls.Add(tr);

                        tr = new HtmlTableRow();
                        tc = new HtmlTableCell();

                        tc.InnerText = "Clicked By : " + row.ItemArray[9].ToString();
                        tc.Style.Add("color", "#27a2cc");
                        tc.Style.Add("font-size", "14px");
                        tc.Attributes.Add("class", "tableBorder labelFont");
                        tr.Controls.Add(tc);
                        table.Controls.Add(tr);

                        tr = new HtmlTableRow();
                        tc = new HtmlTableCell();

                        tc.InnerText = "Clicked On : " + row.ItemArray[4].ToString();
                        tc.Style.Add("color", "#27a2cc");
                        tc.Style.Add("font-size", "14px");
                        tc.Attributes.Add("class", "tableBorder labelFont");
                        tr.Controls.Add(tc);
                        table.Controls.Add(tr);

                        div1.Controls.Add(table);
                        ImageDetails.Controls.Add(div1);
                        imgIndex = imgIndex + 1;
                    }
                    HtmlAnchor l = new HtmlAnchor();
                    l.InnerText = "<";
                    l.Attributes.Add("class", "left");
                    l.Attributes.Add("onclick", "nextSlide(-1)");
                    divImage.Controls.Add(l);

                    HtmlAnchor r = new HtmlAnchor();
                    r.InnerText = ">";
                    r.Attributes.Add("class", "right");
                    r.Attributes.Add("onclick", "nextSlide(1)");
                    divImage.Controls.Add(r);
                    // SaveRotateImage stores the rotated image name with its leading '/', so one
                    // character is removed before the name is compared with column 3.
                    if (!string.IsNullOrEmpty(Session["buttonImageName"] as string))
                    {

                        string imgNameBtn = Session["buttonImageName"].ToString();
                        imgNameBtn = imgNameBtn.Substring(1);
                        // Position of the rotated image among this date's rows, e.g. the third row
                        // gives 2, so two nextSlide(1) calls bring it into view. When the name is
                        // not found the result is -1 and the loop does not run.
                        int index = data.FindIndex(x => x.ItemArray[3].ToString() == imgNameBtn);
                        for (int i = 0; i < index; i++)
                        {
                            // Each call gets its own key, "nextSlide0", "nextSlide1" and so on,
                            // because a second registration with the same type and key would be
                            // ignored.
                            this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "nextSlide" + i, "<script language='javascript'>$(document).ready(function() {nextSlide(1);});</script>");
                        }
                        // Cleared so later loads open at the first slide again.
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
                else
                {
                    System.Web.UI.WebControls.Label l = new System.Web.UI.WebControls.Label();
                    l.Text = "No Image Found";
                    l.Style.Add("color", "red");
                    divImage.Controls.Add(l);
                }

            }
            catch (Exception ex)
            {
                export.WriteToLog("ImageGallery_showImage()", ex.ToString());
            }
        }

        #region Rotate
        /// <summary>
        /// Page method that rotates the stored image file in place. It also leaves session hints so
        /// the next page load reopens the same date and slide. It returns "Error" without a
        /// logged-in session or when the path falls outside the expected folder.
        /// </summary>
        [System.Web.Services.WebMethod(EnableSession = true)]//To save rotated image
        public static string SaveRotateImage(string Degree, string url, string imageId)
        {
            Export export = new Export();
            try
            {
                if (HttpContext.Current.Session == null || HttpContext.Current.Session["LoginId"] == null)
                {
                    return "Error";
                }
                // imageId has the form "img_<date>_<n>", so element 1 is the date; showImage
                // splits only on '~', so the lowercase "btn" prefix still works.
                string[] btnval = imageId.Split('_');
                string buttonId = "btn~" + btnval[1];
                int indexOfSlash = url.LastIndexOf("/");

                // Keeps the last URL segment with its leading slash and drops any query string,
                // e.g. ".../photo.jpg?v=3" gives "/photo.jpg".
                string substrUrl = url.Substring(indexOfSlash).ToString();
                string[] arrUrl = substrUrl.Split('?');
                string imgName = arrUrl[0].ToString();
                // These indexes are only logged.
                int firstInx = imgName.IndexOf("_") + 1;
                int lastInx = imgName.LastIndexOf("_");
                export.WriteToLog("firstInx", "" + firstInx + "");
                export.WriteToLog("lastInx", "" + lastInx + "");

                HttpContext currContext = HttpContext.Current;
                currContext.Session["buttonImageId"] = buttonId;
                currContext.Session["buttonImageName"] = imgName;
                string strpath = string.Empty;
                string orderFolder = string.Empty;
                // strAssetId comes from the session state set by Page_Load, so the page must have
                // shown this gallery first.
                if (strAssetId != "")
                {
                    strpath = "~/UploadAssetImages/Gallery/" + strAssetId + "/" + imgName;
                }
                else
                {
                    // Removes the file name from the last shown path, e.g.
                    // "~/Uploads/Orders/a.jpg" gives "~/Uploads/Orders", and imgName supplies the
                    // joining '/'.
                    orderFolder = strImageFilePathOrderId.Substring(0, strImageFilePathOrderId.LastIndexOf("/"));
                    strpath = orderFolder + imgName;
                }

                export.WriteToLog("ImageGallery_SaveRotateImage() strpath", strpath);
                string path = currContext.Server.MapPath(strpath);
                if (strAssetId != "")
                {
                    string galleryRoot = currContext.Server.MapPath("~/UploadAssetImages/Gallery/");
                    string assetFolder = currContext.Server.MapPath("~/UploadAssetImages/Gallery/" + strAssetId);
                    // For assets, the asset folder must sit under the gallery root and the file
                    // under the asset folder; for other sources the file must sit under the folder
                    // taken from the session path.
                    if (!IsInsideFolder(assetFolder, galleryRoot) || !IsInsideFolder(path, assetFolder))
                    {
                        export.WriteToLog("ImageGallery_SaveRotateImage() Invalid path", strpath);
                        return "Error";
                    }
                }
                else if (!IsInsideFolder(path, currContext.Server.MapPath(orderFolder)))
                {
                    export.WriteToLog("ImageGallery_SaveRotateImage() Invalid path", strpath);
                    return "Error";
                }

                // The file is read into memory first so that the image does not hold the file open
                // when it is saved back to the same path.
                System.Drawing.Image bmp = System.Drawing.Image.FromStream(new MemoryStream(File.ReadAllBytes(path)));
                // "0" and "90" both rotate by 90 degrees and "360" leaves the image unchanged; any
                // other value saves the image without rotation.
                if (Degree == "90" || Degree == "0")
                {
                    bmp.RotateFlip(System.Drawing.RotateFlipType.Rotate90FlipNone);
                }
                if (Degree == "180")
                {
                    bmp.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipNone);
                }
                if (Degree == "270")
                {
                    bmp.RotateFlip(System.Drawing.RotateFlipType.Rotate270FlipNone);
                }
                if (Degree == "360")
                {
                    bmp.RotateFlip(System.Drawing.RotateFlipType.RotateNoneFlipNone);
                }
                bmp.Save(path);
                bmp.Dispose();
                return "save successfully.";
            }
            catch (Exception ex)
            {
                export.WriteToLog("ImageGallery_SaveRotateImage()", ex.ToString());
                return "Error";
            }

        }
        #endregion
        /// <summary>
        /// Both paths are made absolute and given exactly one trailing separator before the prefix
        /// test, so "Gallery12" does not match the base "Gallery1". Equal paths count as inside,
        /// and case is ignored.
        /// </summary>
        private static bool IsInsideFolder(string fullPath, string baseFolder)
        {
            string root = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string target = Path.GetFullPath(fullPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return target.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
        #region DynamicButtons
        /// <summary>
        /// The ID "Btn~&lt;date&gt;" is the format Page_Load uses for btnId and that the click
        /// handler and showImage split on '~'.
        /// </summary>
        private Button CreateDynamicButton(string date)
        {
            Button btn = new Button();
            btn.ID = "Btn~" + date.ToString();
            btn.Text = date.ToString();
            btn.CssClass = "btnStyle";
            return btn;

        }
        #endregion

        #region SetThumbnail
        /// <summary>
        /// Page method that makes the chosen image the record's thumbnail. For assets it copies the
        /// image into ~/UploadAssetImages/thumbnail under the name assetId plus its extension, e.g.
        /// asset 12 and "photo.png" give "12.png". It returns silently without a logged-in session.
        /// </summary>
        [System.Web.Services.WebMethod(EnableSession = true)]
        public static void SetThumbnailImage(string url)
        {
            Export export = new Export();
            try
            {
                if (HttpContext.Current.Session == null || HttpContext.Current.Session["LoginId"] == null)
                {
                    return;
                }
                int indexOfSlash = url.LastIndexOf("/");

                string substrUrl = url.Substring(indexOfSlash).ToString();
                string[] arrUrl = substrUrl.Split('?');
                string imgName = arrUrl[0].ToString();
                // Drops the leading '/' kept by the Substring above so the name can be compared
                // with file names.
                imgName = imgName.Substring(1);
                int firstInx = imgName.IndexOf("_") + 1;
                int lastInx = imgName.LastIndexOf("_");
                export.WriteToLog("firstInx", "" + firstInx + "");
                export.WriteToLog("lastInx", "" + lastInx + "");
                string strpath = string.Empty;
                // Any empty strOrderId, including new party galleries, takes the asset branch; in
                // the order branch both the source and the thumbnail folder come from
                // strImageFilePathOrderId.
                if (strOrderId == "") {
                    strpath = "~/UploadAssetImages/Gallery/" + strAssetId;
    }
                else
                {
                    strpath = strImageFilePathOrderId;
                }
                
                export.WriteToLog("ImageGallery_SetThumbnailImage strpath", strpath);
                string path = HttpContext.Current.Server.MapPath(strpath);
                // Only the asset branch is checked against the gallery root here.
                if (strOrderId == "" && !IsInsideFolder(path, HttpContext.Current.Server.MapPath("~/UploadAssetImages/Gallery/")))
                {
                    export.WriteToLog("ImageGallery_SetThumbnailImage() Invalid path", strpath);
                    return;
                }
                string thumbpath = "";
                if (strOrderId == "")
                {
                    thumbpath = HttpContext.Current.Server.MapPath("~/UploadAssetImages/thumbnail/");
                }
                else
                {
                    thumbpath = HttpContext.Current.Server.MapPath(strImageFilePathOrderId);
                }

                string[] files = Directory.GetFiles(thumbpath);

                // Removes every earlier thumbnail for this asset, whatever its extension, so
                // File.Copy below, which does not overwrite, can write the new name.
                foreach (string file in files)
                {
                    FileInfo fi = new FileInfo(file);
                    string extension = Path.GetExtension(fi.Name);

                    string imgToCheck = strAssetId + extension;
                    if (imgToCheck.Equals(fi.Name))
                    {
                        File.Delete(file);
                    }
                }

                // Copies only the file whose name equals the chosen image.
                foreach (string file in Directory.GetFiles(path))
                {
                    FileInfo fi = new FileInfo(file);
                    string extension = Path.GetExtension(fi.Name);
                    if (fi.Name == imgName)
                    {
                        string name = strAssetId + extension;
                        // The target path is built by swapping the source folder for the thumbnail
                        // folder and the file name for the asset-based name, then checked to lie
                        // inside the thumbnail folder.
                        string destination = file.Replace(path, thumbpath).Replace(fi.Name, name);
                        if (IsInsideFolder(destination, thumbpath))
                        {
                            File.Copy(file, destination);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                export.WriteToLog("ImageGallery_SetThumbnailImage()", ex.ToString());
            }

        }
        #endregion
    }




}

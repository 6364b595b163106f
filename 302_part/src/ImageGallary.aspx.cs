/*
 * Shows a gallery of images for one order, one asset or one new party, chosen by the OrderId,
 * AssetId or NewPartyId query-string value of the request. Page_Load stores that identifier in
 * session-backed static properties, queries the matching image rows into dt, and builds one date
 * button per distinct dateForList value. showImage and dynamicButton_Click then render, for the
 * chosen date, a slider of images plus a details table. The static page methods SaveRotateImage
 * and SetThumbnailImage are called from client script and read the same session properties,
 * including the image URL recorded while rendering, to rotate an image file in place or copy it as
 * the asset's thumbnail. IsInsideFolder is the containment check those methods use on the paths
 * they build.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Configuration;
using System.Security.Cryptography;
using System.Data.SqlClient;
using System.IO;
using System.Drawing;

public partial class ImageGallary : System.Web.UI.Page
{
    #region "Global Declaration"

    GenClass genClass = new GenClass();
    /// <summary>
    /// Connection string read from the appSettings entry ConnectionString and used for every query
    /// on this page.
    /// </summary>
    string connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
    /// <summary>
    /// Logging helper; the catch blocks here log the exception and carry on without rethrowing.
    /// </summary>
    Export export = new Export();

    /// <summary>
    /// Page_Load refills this on every request. dynamicButton_Click relies on it because ASP.NET
    /// raises control events after Page_Load, so the rows are already loaded when the click handler
    /// filters them.
    /// </summary>
    DataTable dt = new DataTable();
    string sqlQuery = string.Empty;
    /// <summary>
    /// Holds the ID of the first date button built in Page_Load; that group is drawn on a first,
    /// non-postback load.
    /// </summary>
    string btnId = string.Empty;
    /// <summary>
    /// These static properties read and write the current request's session, so each user keeps
    /// their own values even though the members are static. This is also how the static web methods
    /// see the identifiers the page stored. A missing or non-string entry reads back as an empty
    /// string through GetSessionValue.
    /// </summary>
    private static string strOrderId { get { return GetSessionValue("ImageGallary_strOrderId"); } set { HttpContext.Current.Session["ImageGallary_strOrderId"] = value; } }
    private static string strAssetId { get { return GetSessionValue("ImageGallary_strAssetId"); } set { HttpContext.Current.Session["ImageGallary_strAssetId"] = value; } }
    private static string strNewPartyId { get { return GetSessionValue("ImageGallary_strNewPartyId"); } set { HttpContext.Current.Session["ImageGallary_strNewPartyId"] = value; } }
    /// <summary>
    /// Holds the last image URL built by GetPathFromDatabase. SaveRotateImage cuts it back to its
    /// folder, so it only has a value after a gallery with non-asset images was rendered in this
    /// session.
    /// </summary>
    private static string strImageFilePathOrderId { get { return GetSessionValue("ImageGallary_strImageFilePathOrderId"); } set { HttpContext.Current.Session["ImageGallary_strImageFilePathOrderId"] = value; } }
    /// <summary>
    /// Id of the Settings row whose Name gives the image folder for orders or new parties. The
    /// asset branch clears it because asset images use a fixed folder.
    /// </summary>
    private static string strImagePathKey { get { return GetSessionValue("ImageGallary_strImagePathKey"); } set { HttpContext.Current.Session["ImageGallary_strImagePathKey"] = value; } }
    private static string GetSessionValue(string key)
    {
        return (HttpContext.Current.Session[key] as string) ?? string.Empty;
    }
    #endregion
    #region "Events"
    /// <summary>
    /// Runs on every request, including postbacks, and rebuilds the date buttons each time so that
    /// their Click events are wired to dynamicButton_Click before ASP.NET raises them. Without a
    /// recognised query-string value, the identifiers kept in session from the earlier request are
    /// reused. Any exception, including a query failure, is only logged, which leaves the page
    /// without buttons or images.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Each branch stores its identifier and clears the other two, so when several values
            // arrive together the last branch that runs wins: NewPartyId over AssetId over
            // OrderId. The values are also mirrored under plain Session keys such as OrderId.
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
                strImagePathKey = "SelrarenNewPartyImagesPath";
            }
            export.WriteToLog("Page_Load() Alex: strAssetId + ", strAssetId + " OrderID: " + strOrderId);

            // Checked in the order asset, order, new party. Each query returns ten columns in the
            // same positions because the rendering code reads rows by ItemArray index: 2 title, 3
            // image file name, 4 timestamp, 5 second line, 6 and 7 latitude and longitude, 8
            // location, 9 the Clicked By name. Single quotes in the identifier are doubled before
            // it goes into the SQL text.
            if (strAssetId != "")
            {
                sqlQuery = "select  dateforList,VW_AssetImageGalleryDetails.AssetId,assetMaster.AssetName,ImageName,ImageDateTime,Party,Latitude,Longitude,State+','+city,Name from VW_AssetImageGalleryDetails, assetMaster where VW_AssetImageGalleryDetails.assetid=assetmaster.id and VW_AssetImageGalleryDetails.assetid='" + strAssetId.Replace("'", "''") + "' order by ImageDateTime desc";
            }
            else if (strOrderId != "")
            {
                // Style 5 of convert formats the date as dd-mm-yy, so all images from one day
                // share a dateForList value and therefore one button.
                sqlQuery = "select convert(varchar,img.ImageDatetime,5) As dateForList, OM.ID as OrderID, C.Party, img.ImageName, ImageDatetime, c.ContactPerson, om.latitude, om.Longitude, U.Address, Salesman.Name" +
               "	from SelrarenOrderMaster OM, SelrarenImagesDetails IMG, PCustomer C, UserMaster U, UserMaster Salesman " +
               "where OM.EntityID = C.CustomerID and U.ID = C.UserID and IMG.OrderID = OM.ID and Salesman.id = OM.UserID" +
                " and OM.ID = '" + strOrderId.Replace("'", "''") + "'";
            }
            else if (strNewPartyId != "")
            {
                // Each new-party row carries its image in the image column, and rows with a blank
                // image are excluded. ContactPerson and Name are filled with empty strings to keep
                // the shared column layout.
                sqlQuery = "  select convert(varchar, IMG.addedon,5) As dateForList, IMG.id as OrderID, IMG.outletname as Party,IMG.[image] as ImageName,";
                sqlQuery += " IMG.addedon as ImageDatetime,'' as ContactPerson, IMG.latitude,IMG.Longitude, IMG.outletAddress as [Address], '' as Name ";
                sqlQuery += " from SelrarenNewParty IMG";
                sqlQuery = sqlQuery + " where IMG.[image]!='' and IMG.id = '" + strNewPartyId.Replace("'", "''") + "'";
            }
            export.WriteToLog("Page_Load() SQL Query: ", sqlQuery);
            // Only the first table of the returned DataSet is used.
            DataSet ds = genClass.ExecuteSQL(connectionString, sqlQuery);
            dt = ds.Tables[0];
            List<string> lstdistinctdate = new List<string>();
            List<string> lstdate = lstdistinctdate;
            // One entry per distinct dateForList value. A null date makes slist.ToString() throw
            // below; the outer catch logs it, and the remaining buttons are not built.
            lstdate = dt.AsEnumerable().Select(row => row.Field<string>("dateForList")).Distinct().ToList();
            int index = 0;
            foreach (string slist in lstdate)
            {
                // The first date becomes the default group and is recorded in Session as anchorId.
                if (index == 0)
                {
                    btnId = "Btn~" + slist.ToString();
                    Session["anchorId"] = "a-" + slist.ToString();
                }
                index++;
                // A date of dd-mm-yy gives the ID "Btn~dd-mm-yy". The handlers split on '~' to
                // recover the date, so the date text must not itself contain '~'.
                Button btnDate = new Button();
                btnDate.ID = "Btn~" + slist.ToString();
                btnDate.Text = slist.ToString();
                btnDate.CssClass = "btnStyle";
                btnDate.Click += new EventHandler(this.dynamicButton_Click);
                HtmlGenericControl myLi1 = new HtmlGenericControl("a");
                myLi1.ID = "a-" + slist.ToString();
                myLi1.Controls.Add(btnDate);
                HtmlGenericControl myLi = new HtmlGenericControl("li");
                myLi.Controls.Add(myLi1);
                UlButtons.Controls.Add(myLi);
            }
            // SaveRotateImage sets this key after a rotation. Showing that group and then clearing
            // the key makes the next load return to the rotated image's date exactly once.
            if (!string.IsNullOrEmpty(Session["buttonImageId"] as string))
            {
                string buttonID = Session["buttonImageId"].ToString();
                showImage(buttonID);
                Session["buttonImageId"] = null;
            }
            // On postbacks the default group is not drawn, so the clicked button's handler does
            // the rendering.
            if (!IsPostBack)
            {
                showImage(btnId);
            }

        }
        catch (Exception y)
        {
            export.WriteToLog("ImageGallery_PageLoad()", y.ToString());
        }
    }
    /// <summary>
    /// Looks up the folder stored as Name in the Settings row whose Id is strKey, creates the
    /// folder if missing, and returns the app-relative URL "~/" + folder + "/" + strImgName. For
    /// example, folder "Images/Orders" and name "a.jpg" give "~/Images/Orders/a.jpg". The URL is
    /// also kept in strImageFilePathOrderId for the static web methods. If the row is missing, its
    /// Name is empty, or an exception occurs, dbPath is returned as it stood, normally empty, which
    /// leaves the image without a URL.
    /// </summary>
    private string GetPathFromDatabase(string strImgName , string strKey)
    {
        string dbPath = string.Empty;
        try
        {
            DataSet dsImagePath = new DataSet();
            // strKey comes from strImagePathKey, which Page_Load sets to a fixed key name or to
            // empty.
            string squeryForpath = "Select Name from Settings Where Id='" + strKey + "'";
            dsImagePath = genClass.ExecuteSQL(connectionString, squeryForpath);
            if (dsImagePath.Tables != null && dsImagePath.Tables.Count > 0 && dsImagePath.Tables[0].Rows.Count > 0)
            {
                dbPath = (string)dsImagePath.Tables[0].Rows[0]["Name"];

            }
            if (!string.IsNullOrEmpty(dbPath))
            {
                export.WriteToLog("ImageGallery_dynamicButton_Click() Path from Settings Table: ", dbPath);
                export.WriteToLog("ImageGallery_dynamicButton_Click() Attached Order Id to Path : ", dbPath);


                // Both branches build the same URL; the only difference is that a missing folder
                // is created first, so later writes into it have a target.
                if (Directory.Exists(HttpContext.Current.Server.MapPath(dbPath)))
                {
                    export.WriteToLog("ImageGallery_dynamicButton_Click() If path Exist ImageURL : ", dbPath);
                    dbPath = "~/" + dbPath + "/" + strImgName;
                    export.WriteToLog("ImageGallery_dynamicButton_Click() If path Exist ImageURL : ", dbPath);
                    strImageFilePathOrderId = dbPath;
                    return dbPath;
                }
                else
                {
                    Directory.CreateDirectory(HttpContext.Current.Server.MapPath(dbPath));
                    dbPath = "~/" + dbPath + "/" + strImgName;
                    export.WriteToLog("ImageGallery_dynamicButton_Click() If path Not Exist ImageURL : ", dbPath);
                    strImageFilePathOrderId = dbPath;
                    return dbPath;
                }


            }

            else
            {
                export.WriteToLog("GetPathFromDatabase() Path is not found : ", dbPath);
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("GetPathFromDatabase() Error : ", ex.Message);
        }
        return dbPath;


    }
    /// <summary>
    /// Handles a date button click on postback. It recovers the date from the button ID, filters
    /// the rows Page_Load put in dt, and appends for each row an image slide to divImage and a
    /// details table to ImageDetails. It differs from showImage in giving the right arrow the ID
    /// rightId, not adding the imageClass class, and registering only RefreshImage, without getExif
    /// or moving to a rotated image.
    /// </summary>
    protected void dynamicButton_Click(object sender, EventArgs e)
    {
        try
        {
            Button btnSender = sender as Button;
            string butId = btnSender.ID.ToString();
            int imgNameIndex = 1;

            // The No Image Found label appears only for an empty ID; a date with no matching rows
            // renders nothing, not even arrows.
            if (!string.IsNullOrEmpty(butId))
            {
                string[] l = butId.Split('~');
                string valLast = l[1];
                Session["anchorId"] = "a-" + valLast;
                List<DataRow> lstDate = dt.AsEnumerable().Where(r => r.Field<string>("dateForList") == valLast).ToList();

                if (lstDate.Count > 0)
                {
                    foreach (DataRow dd in lstDate)
                    {
                        string imgName = dd.ItemArray[3].ToString();
                        HtmlGenericControl createDiv = new HtmlGenericControl("DIV");
                        createDiv.ID = "createDiv";
                        createDiv.Attributes.Add("class", "showSlide");
                        createDiv.Style.Add("width", "auto");
                        createDiv.Style.Add("height", "570px");
                        createDiv.Style.Add("margin-top", "10px");
                        createDiv.Style.Add("margin-bottom", "10px");
                        createDiv.Style.Add("text-align", "center");
                        System.Web.UI.WebControls.Image image = new System.Web.UI.WebControls.Image();
                        // Asset images sit in a fixed per-asset folder; order and new-party images
                        // use the folder from the Settings table.
                        if (strAssetId != "")
                        {
                            image.ImageUrl = "~/UploadAssetImages/Gallery/" + strAssetId + "/" + imgName;
                        }
                        else
                        {
                            image.ImageUrl = GetPathFromDatabase(imgName, strImagePathKey);
                        }
                        image.Style.Add("width", "auto");
                        image.Style.Add("height", "570px");
                        // IDs follow img_<date>_<n>, with n counting from 1 in row order.
                        // SaveRotateImage splits on '_' and takes element 1 as the date, so the
                        // date text must not contain '_'.
                        image.ID = "img_" + valLast + "_" + imgNameIndex;
                        createDiv.Controls.Add(image);
                        divImage.Controls.Add(createDiv);
                        divImage.Attributes.Add("class", "slidercontainer");
                        //Show image details
                        HtmlGenericControl createDivInfo = new HtmlGenericControl("DIV");
                        createDivInfo.ID = "InfoDiv";
                        createDivInfo.Attributes.Add("class", "showImageDetails");
                        createDivInfo.Style.Add(" background-color", "#f1f1f1");
                        HtmlTable tbl = new HtmlTable();
                        HtmlTableRow hRow = new HtmlTableRow();
                        HtmlTableCell myLabel = new HtmlTableCell();

                        tbl.Attributes.Add("class", "tableBorder");
                        // Table layout: title from column 2, second line from column 5, then
                        // location, coordinates, a spacer row, who took the picture and when.
                        myLabel.InnerText = dd.ItemArray[2].ToString();
                        myLabel.Style.Add("color", "green");
                        myLabel.Style.Add("font-size", "22px");
                        myLabel.Attributes.Add("class", "tableBorder labelFont");
                        hRow.Controls.Add(myLabel);
                        tbl.Controls.Add(hRow);

                        hRow = new HtmlTableRow();
                        myLabel = new HtmlTableCell();
                        myLabel.InnerText = dd.ItemArray[5].ToString();
                        myLabel.Style.Add("color", "darkblue");
                        myLabel.Style.Add("font-size", "18px");
                        myLabel.Attributes.Add("class", "tableBorder labelFont");
                        hRow.Controls.Add(myLabel);
                        tbl.Controls.Add(hRow);

                        hRow = new HtmlTableRow();
                        myLabel = new HtmlTableCell();
                        myLabel.InnerText = "Location : " + dd.ItemArray[8].ToString();
                        myLabel.Style.Add("color", "#27a2cc");
                        myLabel.Style.Add("font-size", "14px");
                        myLabel.Attributes.Add("class", "tableBorder labelFont");
                        hRow.Controls.Add(myLabel);
                        tbl.Controls.Add(hRow);

                        hRow = new HtmlTableRow();
                        myLabel = new HtmlTableCell();
                        myLabel.InnerText = "Lattitude Longitude : " + dd.ItemArray[6].ToString() + "," + dd.ItemArray[7].ToString();
                        myLabel.Style.Add("color", "#27a2cc");
                        myLabel.Style.Add("font-size", "14px");
                        myLabel.Attributes.Add("class", "tableBorder labelFont");
                        hRow.Controls.Add(myLabel);
                        tbl.Controls.Add(hRow);

                        hRow = new HtmlTableRow();
                        myLabel = new HtmlTableCell();
                        myLabel.InnerText = "  ";
                        myLabel.Attributes.Add("class", "tableBorder labelFont");
                        hRow.Controls.Add(myLabel);
                        tbl.Controls.Add(hRow);

                        hRow = new HtmlTableRow();
                        myLabel = new HtmlTableCell();
                        myLabel.InnerText = "Clicked By : " + dd.ItemArray[9].ToString();
                        myLabel.Style.Add("color", "#27a2cc");
                        myLabel.Style.Add("font-size", "14px");
                        myLabel.Attributes.Add("class", "tableBorder labelFont");
                        hRow.Controls.Add(myLabel);
                        tbl.Controls.Add(hRow);

                        hRow = new HtmlTableRow();
                        myLabel = new HtmlTableCell();
                        myLabel.InnerText = "Clicked On : " + dd.ItemArray[4].ToString();
                        myLabel.Style.Add("color", "#27a2cc");
                        myLabel.Style.Add("font-size", "14px");
                        myLabel.Attributes.Add("class", "tableBorder labelFont");
                        hRow.Controls.Add(myLabel);
                        tbl.Controls.Add(hRow);


                        createDivInfo.Controls.Add(tbl);
                        ImageDetails.Controls.Add(createDivInfo);
                        imgNameIndex++;
                    }

                    //Add front,back button to jump next and previous slides

                    HtmlAnchor a1 = new HtmlAnchor();
                    // The arrows call the client nextSlide function with -1 or 1 to step through
                    // the slides. They are added after all slides, so they follow them inside
                    // divImage.
                    a1.InnerText = "<";
                    a1.Attributes.Add("class", "left");
                    a1.Attributes.Add("onclick", "nextSlide(-1)");
                    divImage.Controls.Add(a1);

                    HtmlAnchor a2 = new HtmlAnchor();
                    a2.InnerText = ">";
                    a2.ID = "rightId";
                    a2.Attributes.Add("class", "right");
                    a2.Attributes.Add("onclick", "nextSlide(1)");
                    divImage.Controls.Add(a2);
                    // RegisterClientScriptBlock keeps one script per type and key, so registering
                    // RefreshImage again in the same request has no effect.
                    this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "RefreshImage", "<script language='javascript'>$(document).ready(function() {RefreshImage();});</script>");
                }
            }
            else
            {
                Label l = new Label();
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
    /// Renders the date group named by a button ID such as "Btn~dd-mm-yy" in the same layout as
    /// dynamicButton_Click. Page_Load calls it for the default group or for the group saved by
    /// SaveRotateImage. It tags images with imageClass, always registers getExif, and moves the
    /// client slider to a rotated image when Session buttonImageName is set. An empty argument,
    /// which happens when the query returned no rows, shows No Image Found.
    /// </summary>
    private void showImage(string str)
    {
        try
        {
            int imgNameIndex = 1;

            if (!string.IsNullOrEmpty(str))
            {
                // Only the text after the first '~' is used as the date.
                string[] l = str.Split('~');
                string valLast = l[1];
                List<DataRow> lstDate = dt.AsEnumerable().Where(r => r.Field<string>("dateForList") == valLast).ToList();
                Session["anchorId"] = "a-" + valLast;

                foreach (DataRow dd in lstDate)
                {
                    string imgName = string.Empty;
                    imgName = dd.ItemArray[3].ToString();
                    HtmlGenericControl createDiv = new HtmlGenericControl("DIV");
                    createDiv.ID = "createDiv";
                    createDiv.Attributes.Add("class", "showSlide");
                    createDiv.Style.Add("width", "auto");
                    createDiv.Style.Add("height", "570px");
                    createDiv.Style.Add("margin-top", "10px");
                    createDiv.Style.Add("margin-bottom", "10px");
                    createDiv.Style.Add("text-align", "center");
                    System.Web.UI.WebControls.Image image = new System.Web.UI.WebControls.Image();
                    if (strAssetId != "")
                    {
                        image.ImageUrl = "~/UploadAssetImages/Gallery/" + strAssetId + "/" + imgName;
                    }
                    else
                    {
                        image.ImageUrl = GetPathFromDatabase(imgName, strImagePathKey);
                    }
                    image.Style.Add("width", "auto");
                    image.Style.Add("height", "570px");
                    image.Attributes.Add("class", "imageClass");
                    image.ID = "img_" + valLast + "_" + imgNameIndex;
                    createDiv.Controls.Add(image);
                    divImage.Controls.Add(createDiv);
                    divImage.Attributes.Add("class", "slidercontainer");
                    //Show image details
                    HtmlGenericControl createDivInfo = new HtmlGenericControl("DIV");
                    createDivInfo.ID = "InfoDiv";
                    createDivInfo.Attributes.Add("class", "showImageDetails");
                    createDivInfo.Style.Add(" background-color", "#f1f1f1");
                    HtmlTable tbl = new HtmlTable();
                    HtmlTableRow hRow = new HtmlTableRow();
                    HtmlTableCell myLabel = new HtmlTableCell();

                    tbl.Attributes.Add("class", "tableBorder");
                    myLabel.InnerText = dd.ItemArray[2].ToString();
                    myLabel.Style.Add("color", "green");
                    myLabel.Style.Add("font-size", "22px");
                    myLabel.Attributes.Add("class", "tableBorder labelFont");
                    hRow.Controls.Add(myLabel);
                    tbl.Controls.Add(hRow);

                    hRow = new HtmlTableRow();
                    myLabel = new HtmlTableCell();
                    myLabel.InnerText = dd.ItemArray[5].ToString();
                    myLabel.Style.Add("color", "darkblue");
                    myLabel.Style.Add("font-size", "18px");
                    myLabel.Attributes.Add("class", "tableBorder labelFont");
                    hRow.Controls.Add(myLabel);
                    tbl.Controls.Add(hRow);

                    hRow = new HtmlTableRow();
                    myLabel = new HtmlTableCell();
                    myLabel.InnerText = "Location : " + dd.ItemArray[8].ToString();
                    myLabel.Style.Add("color", "#27a2cc");
                    myLabel.Style.Add("font-size", "14px");
                    myLabel.Attributes.Add("class", "tableBorder labelFont");
                    hRow.Controls.Add(myLabel);
                    tbl.Controls.Add(hRow);

                    hRow = new HtmlTableRow();
                    myLabel = new HtmlTableCell();
                    myLabel.InnerText = "Lattitude Longitude : " + dd.ItemArray[6].ToString() + "," + dd.ItemArray[7].ToString();
                    myLabel.Style.Add("color", "#27a2cc");
                    myLabel.Style.Add("font-size", "14px");
                    myLabel.Attributes.Add("class", "tableBorder labelFont");
                    hRow.Controls.Add(myLabel);
                    tbl.Controls.Add(hRow);

                    hRow = new HtmlTableRow();
                    myLabel = new HtmlTableCell();
                    myLabel.InnerText = "  ";
                    myLabel.Attributes.Add("class", "tableBorder labelFont");
                    hRow.Controls.Add(myLabel);
                    tbl.Controls.Add(hRow);

                    hRow = new HtmlTableRow();
                    myLabel = new HtmlTableCell();
                    myLabel.InnerText = "Clicked By : " + dd.ItemArray[9].ToString();
                    myLabel.Style.Add("color", "#27a2cc");
                    myLabel.Style.Add("font-size", "14px");
                    myLabel.Attributes.Add("class", "tableBorder labelFont");
                    hRow.Controls.Add(myLabel);
                    tbl.Controls.Add(hRow);

                    hRow = new HtmlTableRow();
                    myLabel = new HtmlTableCell();
                    myLabel.InnerText = "Clicked On : " + dd.ItemArray[4].ToString();
                    myLabel.Style.Add("color", "#27a2cc");
                    myLabel.Style.Add("font-size", "14px");
                    myLabel.Attributes.Add("class", "tableBorder labelFont");
                    hRow.Controls.Add(myLabel);
                    tbl.Controls.Add(hRow);

                    createDivInfo.Controls.Add(tbl);
                    ImageDetails.Controls.Add(createDivInfo);
                    imgNameIndex++;
                }

                //Add front,back button to jump next and previous slides

                HtmlAnchor a1 = new HtmlAnchor();
                a1.InnerText = "<";
                a1.Attributes.Add("class", "left");
                a1.Attributes.Add("onclick", "nextSlide(-1)");
                divImage.Controls.Add(a1);

                HtmlAnchor a2 = new HtmlAnchor();
                a2.InnerText = ">";
                a2.Attributes.Add("class", "right");
                a2.Attributes.Add("onclick", "nextSlide(1)");
                divImage.Controls.Add(a2);
                // buttonImageName holds the rotated file name with a leading '/', which
                // Substring(1) removes before matching column 3. The row's position gives how many
                // nextSlide(1) calls to queue: a match at position 2 registers two, under the keys
                // nextSlide0 and nextSlide1, because scripts sharing a key are emitted once. With
                // no match FindIndex gives -1 and none are queued. The key is then cleared, so
                // later loads start at the first slide.
                if (!string.IsNullOrEmpty(Session["buttonImageName"] as string))
                {
                    string imgNameBtn = Session["buttonImageName"].ToString();
                    imgNameBtn = imgNameBtn.Substring(1);
                    int index = lstDate.FindIndex(x => x.ItemArray[3].ToString() == imgNameBtn);
                    for (int i = 0; i < index; i++)
                    {
                        this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "nextSlide" + i, "<script language='javascript'>$(document).ready(function() {nextSlide(1);});</script>");

                    }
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
                Label l = new Label();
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
    #endregion
    #region "Methods"
    /// <summary>
    /// Page method called from client script with the rotation as text, the image URL and the image
    /// element ID. It records in session which date group and file to reopen, resolves the file
    /// path from the session identifiers, checks that the path stays inside the expected folder,
    /// then rotates the pixels and overwrites the file. It returns "save successfully.", or "Error"
    /// for a path outside the folder or any exception. EnableSession makes the session-backed
    /// static properties usable here.
    /// </summary>
    [System.Web.Services.WebMethod(EnableSession = true)]
    public static string SaveRotateImage(string Degree, string url, string imageId)
    {
        Export export = new Export();
        try
        {
            // An imageId such as "img_dd-mm-yy_3" splits into img, dd-mm-yy and 3, so l[1] is the
            // date group.
            string[] l = imageId.Split('_');
            string btnIdLast = "btn~" + l[1];
            // Substring from the last '/' keeps the slash, and anything after '?' is dropped:
            // "/x/y/a.jpg?v=2" becomes "/a.jpg".
            int x = url.LastIndexOf("/");
            string imgName = url.Substring(x).ToString();
            string[] lst = imgName.Split('?');
            string strImg = lst[0].ToString();
            int startIndex = strImg.IndexOf("_");
            int lastIndex = strImg.LastIndexOf("_");

            HttpContext.Current.Session["buttonImageId"] = btnIdLast;
            HttpContext.Current.Session["buttonImageName"] = strImg;
            string strpath = string.Empty;
            string orderFolder = string.Empty;
            if (strAssetId != "")
            {
                strpath = "~/UploadAssetImages/Gallery/" + strAssetId + "/" + strImg;
            }
            else
            {
                // Cuts the remembered file URL back to its folder with no trailing slash; strImg
                // starts with '/', so the two join as folder + "/a.jpg". If
                // strImageFilePathOrderId is empty, LastIndexOf returns -1, Substring throws, and
                // the method returns "Error".
                orderFolder = strImageFilePathOrderId.Substring(0, strImageFilePathOrderId.LastIndexOf("/"));
                strpath = orderFolder + strImg;
            }
            export.WriteToLog("ImageGallery_SaveRotateImage() strpath", strpath.ToString());
            string fileName = HttpContext.Current.Server.MapPath(strpath);
            if (strAssetId != "")
            {
                string galleryFolder = HttpContext.Current.Server.MapPath("~/UploadAssetImages/Gallery/");
                string assetFolder = HttpContext.Current.Server.MapPath("~/UploadAssetImages/Gallery/" + strAssetId);
                // For assets, the asset folder must lie within the gallery root and the file
                // within the asset folder. A path whose '..' segments leave either folder is
                // rejected with "Error".
                if (!IsInsideFolder(assetFolder, galleryFolder) || !IsInsideFolder(fileName, assetFolder))
                {
                    export.WriteToLog("ImageGallery_SaveRotateImage() path outside gallery", strpath);
                    return "Error";
                }
            }
            else if (!IsInsideFolder(fileName, HttpContext.Current.Server.MapPath(orderFolder)))
            {
                export.WriteToLog("ImageGallery_SaveRotateImage() path outside gallery", strpath);
                return "Error";
            }
            // The bytes are read into memory first so the image does not hold the file open, which
            // lets Save below overwrite it.
            System.Drawing.Image image = System.Drawing.Image.FromStream(new MemoryStream(File.ReadAllBytes(fileName)));

            // Each recognised Degree string maps to one RotateFlip call. "360" and unrecognised
            // values leave the pixels unchanged, but the file is still saved again.
            if (Degree == "90" || Degree == "0")
            {
                image.RotateFlip(RotateFlipType.Rotate90FlipNone);

            }
            if (Degree == "180")
            {
                image.RotateFlip(RotateFlipType.Rotate180FlipNone);

            }
            if (Degree == "270")
            {
                image.RotateFlip(RotateFlipType.Rotate270FlipNone);

            }
            if (Degree == "360")
            {
                image.RotateFlip(RotateFlipType.RotateNoneFlipNone);

            }
                       
            image.Save(fileName);
            image.Dispose();
            return "save successfully.";
        }
        catch (Exception ex)
        {
            export.WriteToLog("ImageGallery_SaveRotateImage()", ex.ToString());
            return "Error";
        }
    }
    //Ajax Function Method
    //here selected image come and save in thumbnail folder and we are overrride when user select new image
    [System.Web.Services.WebMethod(EnableSession = true)]
    public static void SetThumbnailImage(string url)
    {
        // Page method that copies the selected image into a target folder under the name
        // <AssetId><extension>. It first deletes any file there with that base name, so one
        // thumbnail per asset remains even when extensions differ: an old 7.png is removed before
        // a.jpg is copied as 7.jpg. Errors are only logged; the caller gets nothing back.
        Export export = new Export();
        try
        {
            int x = url.LastIndexOf("/");
            string imgName = url.Substring(x).ToString();
            string[] lst = imgName.Split('?');
            string strImg = lst[0].ToString();
            // Unlike in SaveRotateImage, the leading '/' is removed so strImg can be compared with
            // bare file names from Directory.GetFiles.
            strImg = strImg.Substring(1);
            int startIndex = strImg.IndexOf("_");
            int lastIndex = strImg.LastIndexOf("_");

            string strpath = string.Empty;
            // Without an order identifier, the source is the asset's gallery folder and the target
            // the shared thumbnail folder; with one, both come from strImageFilePathOrderId.
            if (strOrderId == "")
            {
                strpath = "~/UploadAssetImages/Gallery/" + strAssetId;
            }
            else
            {
                strpath = strImageFilePathOrderId;
            }
            export.WriteToLog("ImageGallery_SetThumbnailImage strpath", strpath.ToString());
            string fileName = HttpContext.Current.Server.MapPath(strpath);
            // Only the asset source folder is checked against the gallery root at this point.
            if (strOrderId == "" && !IsInsideFolder(fileName, HttpContext.Current.Server.MapPath("~/UploadAssetImages/Gallery/")))
            {
                export.WriteToLog("ImageGallery_SetThumbnailImage path outside gallery", strpath);
                return;
            }

            string desNew = "";
            //delete the existing data

            if (strOrderId == "")
            {
                desNew = HttpContext.Current.Server.MapPath("~/UploadAssetImages/thumbnail/");
            }
            else
            {
                desNew = HttpContext.Current.Server.MapPath(strImageFilePathOrderId);
            }

            // File.Copy below does not overwrite, so removing the old thumbnail first keeps a
            // repeated selection from failing.
            string[] fileAllnew = System.IO.Directory.GetFiles(desNew);
            foreach (string file in fileAllnew)
            {
                System.IO.FileInfo fileName1 = new System.IO.FileInfo(file);
                string ext1 = System.IO.Path.GetExtension(fileName1.Name);
                string filter = strAssetId + ext1;
                if (filter.Equals(fileName1.Name))
                {
                    System.IO.File.Delete(file);
                }
            }
            //delete existing data end
            string[] fileAll = System.IO.Directory.GetFiles(fileName);
            foreach (string file in fileAll)
            {
                System.IO.FileInfo fileName1 = new System.IO.FileInfo(file);
                string ext1 = System.IO.Path.GetExtension(fileName1.Name);

                if (fileName1.Name == strImg)
                {
                    string strnewIMG = strAssetId + ext1;
                    // Swaps the source folder for the destination folder and the file name for
                    // <AssetId><ext>. The containment check below then skips any result outside
                    // desNew.
                    string destFile = file.Replace(fileName, desNew).Replace(fileName1.Name, strnewIMG);
                    if (!IsInsideFolder(destFile, desNew))
                    {
                        export.WriteToLog("ImageGallery_SetThumbnailImage destination outside folder", destFile);
                        continue;
                    }
                    System.IO.File.Copy(file, destFile);
                }
            }

        }
        catch (Exception ex)
        {
            export.WriteToLog("ImageGallery_SetThumbnailImage()", ex.ToString());
        }
    }
    /// <summary>
    /// Resolves both paths with GetFullPath, which collapses '..' segments, strips a trailing
    /// separator and compares case-insensitively. It returns true when the path equals the base or
    /// starts with the base plus a separator. So C:\g\7\a.jpg is inside C:\g\7, while C:\g\70\a.jpg
    /// is not, even though the text starts the same.
    /// </summary>
    private static bool IsInsideFolder(string path, string baseFolder)
    {
        string fullBase = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar);
        string fullPath = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar);
        return fullPath.Equals(fullBase, StringComparison.OrdinalIgnoreCase)
            || fullPath.StartsWith(fullBase + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
    }
    #endregion



}

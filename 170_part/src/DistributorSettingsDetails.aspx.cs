/*
 * Runs a popup form that adds or edits one distributor's file-import settings, chosen by the ID
 * query value: an empty ID means add, any other value means edit. On the first request Page_Load
 * fills the drop-downs through fillCombo, copies the saved DistributorFileTypeSettings row, its
 * column flags and any ClosingStockDistributors row into the controls, and keeps a before-text for
 * the audit log in Session. On every request it reads the user's role XML through AddWithChildren
 * and enables the save button only for the matching add or edit right. btnUpdate_Click then writes
 * the settings one statement at a time, writes audit rows, brings the closing-stock row in line
 * and, on success, makes the opener window refresh before this one closes. Page_Load creates the
 * ODBC connection that btnUpdate_Click reopens, so it must run first on each postback.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.Web.UI;
using Microsoft.Office.Interop.Excel;
using System.Runtime;

public partial class DistributorSettingsDetails : System.Web.UI.Page
{

    /// <summary>
    /// Helper objects built with each page instance: dmGen runs scalar and combo queries, exp
    /// writes error logs and areaObj writes audit rows in the methods below.
    /// </summary>
    GenClass dmGen = new GenClass();
    DistributorClass dmDistributor = new DistributorClass();
    Export exp = new Export();
    AreaTree areaObj = new AreaTree();
    /// <summary>
    /// Audit text for the current request only. The before-text is copied into Session because the
    /// save postback is handled by a new page instance whose fields start empty again.
    /// </summary>
    string valuesBeforeOperation = "";
    string valuesAfterOperation = "";
    private bool loginStatus;
    private bool isDiifImpChked;
    private string strConn;
    private string strSqlConn;
    private bool IsActive;
    private string strLoginId;
    private string strAreaId;
    /// <summary>
    /// Setting values read on the first load and compared after ToUpper against TRUE, so any casing
    /// of true turns the feature on and any other text, including empty, turns it off.
    /// </summary>
    private string strDiifImpChkedAllowed = "";
    private string strShowIsReceiveClosingStock = "";
    /// <summary>
    /// Two parallel nine-entry lists. btnUpdate_Click splits both and pairs index i of each with
    /// chklFiles item i, taking the long names for naming convention 2 and the short codes for
    /// convention 1, so their order must match the checklist's order.
    /// </summary>
    string FileSequence = "PRODUCT,RETAILER,SALE,ADJUSTMENT,PURCHASE,BILL,OUTSTANDING,CLOSINGSTOCK,RETURNS";
    string FileSequenceOld = "PR,AD,IN,OT,DN,BL,OS,CL,RT";
    /// <summary>
    /// Filled during a save: strNaming copies the chosen convention and strFileSequence collects
    /// the matching names, each followed by a comma.
    /// </summary>
    string strNaming = "";
    string strFileSequence = "";

    /// <summary>
    /// Created in Page_Load on every request and closed in its finally block; btnUpdate_Click runs
    /// later on the same instance and opens it again.
    /// </summary>
    private OdbcConnection con;
    /// <summary>
    /// Number of ticked file items, counted from zero in btnUpdate_Click and saved as NoOfFiles.
    /// </summary>
    int cntFiles;
    /// <summary>
    /// Set from the newest FileWiseHashCode row on the first load and shown in chkIsDateRange only
    /// in edit mode.
    /// </summary>
    bool boolIsDateRange = false;
    /// <summary>
    /// The raw ID query value; btnUpdate_Click uses it as the key of the edit-mode UPDATE.
    /// </summary>
    private string uid = "";

    /// <summary>
    /// Runs before any click or change handler of the same request. On the first request it loads
    /// lookup lists and any saved settings into the controls; on postbacks it reloads lists only
    /// when Session["Return"] holds true. Both paths end with the role check. Errors are logged
    /// rather than shown, and the finally block always closes the connection and sends headers that
    /// stop the browser from caching the page.
    /// </summary>
    private void Page_Load(object sender, EventArgs e)
    {
        // appSettings keys ignore case, so this is the same entry fillCombo reads as
        // ConnectionString.
        strConn = ConfigurationSettings.AppSettings["connectionstring"];
        strSqlConn = ConfigurationSettings.AppSettings["SqlConnectionString"];
        // Names the role file read below; a missing session value turns into an empty prefix in
        // that path.
        strLoginId = (string)Session["LoginId"];
        con = new OdbcConnection(strConn);
        OdbcCommand cmd = new OdbcCommand();
        try
        {
            con.Open();
            // Query keys ignore case, so ID, id and Id in this file all read this value. An absent
            // key gives null, which is not equal to an empty string, so the edit branches below
            // run; only an explicit empty ID selects add mode.
            uid = Request.QueryString["ID"];

            XmlTextReader reader;
            XmlDocument doc;
            XmlNode node;

            if (!Page.IsPostBack)
            {
                ddlDistributor.Focus();
                lblName.Text = dmGen.getLabelName("DISTRIBUTOR");
                Session["ErrorLocation"] = "Error in DistributorDetails.aspx.cs :Page_Load()";
                Session["ErrorPosition"] = "Before fillCombo()";
                try
                {
                    fillCombo();
                    // Feature switches: isDiffImportEdit decides whether the differential-import
                    // box is shown and editable, IsClosingStockDFTSettings whether the
                    // company-purchase and TP-posting boxes are shown.
                    strDiifImpChkedAllowed = dmGen.ReturnScaler(strConn, " select name from settings where id='isDiffImportEdit'");
                    strShowIsReceiveClosingStock = dmGen.ReturnScaler(strConn, " select name from settings where id='IsClosingStockDFTSettings'");
                    // Only the newest IN-type hash row counts. bool.Parse accepts True or False in
                    // any casing; other text throws, and because the inner catch only takes
                    // OdbcException, the outer catch logs it and the rest of the first load is
                    // skipped.
                    string strd = dmGen.ReturnScaler(strConn, " select top 1 IsDateRange from FileWiseHashCode where distributorid='" + EscapeSql(Request.QueryString["id"]) + "' and filetype='IN' order by LastImportDate desc");
                    if (!string.IsNullOrEmpty(strd))
                    {
                        boolIsDateRange = bool.Parse(strd);
                    }

                    cmd.Connection = con;
                    // Builds the column checklist from whichever of these six ids exist in
                    // REPORTCONTROLMASTER, then always adds FreeQuantity and Price. Each item's
                    // text is used as a DistributorFileTypeSettings column name, both to read
                    // flags here and to write them in btnUpdate_Click.
                    cmd.CommandText = "select ControlId from REPORTCONTROLMASTER where ControlId in ('VOUCHER','PARTY','ITEM','CHALAN','CHALANDATE','BRAND')";
                    OdbcDataReader odr1 = cmd.ExecuteReader();
                    while (odr1.Read())
                    {
                        chkLstColumns.Items.Add(odr1["ControlId"].ToString());
                    }
                    chkLstColumns.Items.Add("FreeQuantity");
                    chkLstColumns.Items.Add("Price");

                    // CHALAN and CHALANDATE start disabled on every first load, even when stored
                    // as true; only chkLstColumns_SelectedIndexChanged enables them, once VOUCHER
                    // is ticked.
                    foreach (ListItem li in chkLstColumns.Items)
                    {
                        if (li.Value.ToUpper() == "CHALAN")
                            li.Enabled = false;
                        if (li.Value.ToUpper() == "CHALANDATE")
                            li.Enabled = false;
                    }

                    // Edit mode. ddlDistributor is already filled by fillCombo, so the stored id
                    // can be selected in it.
                    if (Request.QueryString["ID"] != "")
                    {
                        Session["ErrorPosition"] = "Before SELECT Query";
                        // The command and connection are reused, so the previous reader is closed
                        // before each new query.
                        odr1.Close();
                        // Joins the settings row to PDistributor for the requested id; only the
                        // first returned row is read.
                        cmd.CommandText = "select PDistributor.DistributorId as id , PDistributor.Distributor, DistributorFileTypeSettings.ModuleType, DistributorFileTypeSettings.FileType,DistributorFileTypeSettings.FileExtension, DistributorFileTypeSettings.DateFormat, DistributorFileTypeSettings.Period, DistributorFileTypeSettings.QtyType, NamingConvension, NoOfFiles, FileSequence,DiffCutOffDate,DatePeriodKey,IsDifferentialImport,DistributorFileTypeSettings.FileReceive,DistributorFileTypeSettings.FileNotReceive, DistributorFileTypeSettings.IsNotForIssueCreation" +
                                                       " from DistributorFileTypeSettings, PDistributor " +
                                                       " Where DistributorFileTypeSettings.DistributorId = PDistributor.DistributorId and DistributorFileTypeSettings.DistributorId = '" + EscapeSql(Request.QueryString["id"]) + "'";
                        odr1 = cmd.ExecuteReader();

                        if (odr1.Read())
                        {
                            try
                            {
                                string fileSeq;
                                // Each column is copied only when not NULL, so a NULL leaves its
                                // control at the prompt item or the markup default.
                                if (odr1["id"] != DBNull.Value)
                                    ddlDistributor.SelectedValue = odr1["id"].ToString();
                                if (odr1["ModuleType"] != DBNull.Value)
                                    ddlModuleType.SelectedValue = odr1["ModuleType"].ToString();
                                if (odr1["FileType"] != DBNull.Value)
                                    ddlFileType.SelectedValue = odr1["FileType"].ToString();
                                if (odr1["FileExtension"] != DBNull.Value)
                                    ddlFileExtension.SelectedValue = odr1["FileExtension"].ToString();
                                if (odr1["Period"] != DBNull.Value)
                                    ddlPeriod.SelectedValue = odr1["Period"].ToString();
                                if (odr1["QtyType"] != DBNull.Value)
                                    ddlQtyType.SelectedValue = odr1["QtyType"].ToString();
                                if (odr1["NamingConvension"] != DBNull.Value)
                                    rbtlNamingConv.SelectedValue = odr1["NamingConvension"].ToString();
                                if (odr1["DateFormat"] != DBNull.Value)
                                    txtDateFormat.Text = odr1["DateFormat"].ToString();
                                // The stored flag sets the tick. Whether the box can be changed
                                // depends on the isDiffImportEdit setting, except that a NULL flag
                                // leaves it editable.
                                if (odr1["IsDifferentialImport"] != DBNull.Value)
                                {
                                    isDiifImpChked = (bool)odr1["IsDifferentialImport"];
                                    if (isDiifImpChked == true)
                                    { chkIsDifferentialImport.Checked = true; }
                                    else
                                    { chkIsDifferentialImport.Checked = false; }

                                    if (strDiifImpChkedAllowed.ToUpper() == "TRUE")
                                    { chkIsDifferentialImport.Enabled = true; }
                                    else
                                    { chkIsDifferentialImport.Enabled = false; }
                                }
                                else
                                { chkIsDifferentialImport.Enabled = true; }
                                if (odr1["FileReceive"] != DBNull.Value)
                                {
                                    bool isFileReceive = (bool)odr1["FileReceive"];
                                    if (isFileReceive == true)
                                    { ChkFileReceiveAlert.Checked = true; }
                                    else
                                    { ChkFileReceiveAlert.Checked = false; }
                                }
                                if (odr1["FileNotReceive"] != DBNull.Value)
                                {
                                    bool isFileNotReceive = (bool)odr1["FileNotReceive"];
                                    if (isFileNotReceive == true)
                                    { ChkFileNotReceiveAlert.Checked = true; }
                                    else
                                    { ChkFileNotReceiveAlert.Checked = false; }
                                }
                                if (odr1["IsNotForIssueCreation"] != DBNull.Value)
                                {
                                    bool ISNFIC = (bool)odr1["IsNotForIssueCreation"];
                                    if (ISNFIC == true)
                                    { ChkNotForIssueCreation.Checked = true; }
                                    else
                                    { ChkNotForIssueCreation.Checked = false; }
                                }
                                // Company-purchase and TP-posting boxes are shown only when
                                // IsClosingStockDFTSettings reads TRUE; empty or any other text
                                // hides them. This runs only when a settings row exists, so in add
                                // mode they keep their markup visibility.
                                if (!string.IsNullOrEmpty(strShowIsReceiveClosingStock))
                                {
                                    if (strShowIsReceiveClosingStock.ToUpper() == "TRUE")
                                    {
                                        chkIsCompanyPurchase.Visible = true;
                                        chkIsTPWisePosting.Visible = true;

                                    }
                                    else
                                    {
                                        chkIsCompanyPurchase.Visible = false;
                                        chkIsTPWisePosting.Visible = false;
                                    }
                                }
                                else
                                {
                                    chkIsCompanyPurchase.Visible = false;
                                    chkIsTPWisePosting.Visible = false;
                                }

                                // Visibility follows the isDiffImportEdit setting alone, whatever
                                // the stored flag is.
                                if (strDiifImpChkedAllowed.ToUpper() == "TRUE")
                                {
                                    chkIsDifferentialImport.Visible = true;
                                }
                                else
                                {
                                    chkIsDifferentialImport.Visible = false;
                                }
                                fileSeq = "";
                                string strDiffCutOffDate;
                                if (odr1["FileSequence"] != DBNull.Value)
                                {
                                    fileSeq = odr1["FileSequence"].ToString();
                                }
                                // The cut-off date is shown as day, abbreviated month name and
                                // four-digit year, or Not Set when NULL; btnUpdate_Click does not
                                // write it back.
                                if (odr1["DiffCutOffDate"] != DBNull.Value)
                                {
                                    strDiffCutOffDate = odr1["DiffCutOffDate"].ToString();
                                    lblDiffentialCutOffDateValue.Text = Convert.ToString(Convert.ToDateTime(strDiffCutOffDate).ToString("dd/MMM/yyyy"));
                                }
                                else
                                {
                                    lblDiffentialCutOffDateValue.Text = "Not Set";
                                }

                                if (odr1["DatePeriodKey"] != DBNull.Value)
                                    ddlDatePeriodKey.SelectedValue = odr1["DatePeriodKey"].ToString();
                                // Ticks file items by substring match against the stored comma
                                // list: convention 1 compares item values, convention 2 item
                                // texts. For example a stored PR,IN,CL under convention 1 ticks
                                // the items whose value is PR, IN or CL. Any other convention
                                // value ticks nothing.
                                if (rbtlNamingConv.SelectedValue == "1")
                                {
                                    for (int i = 0; i < chklFiles.Items.Count; i++)
                                    {
                                        if (fileSeq.Contains(chklFiles.Items[i].Value))
                                        {
                                            chklFiles.Items[i].Selected = true;
                                        }
                                    }
                                }
                                else if (rbtlNamingConv.SelectedValue == "2")
                                {

                                    for (int i = 0; i < chklFiles.Items.Count; i++)
                                    {
                                        if (fileSeq.Contains(chklFiles.Items[i].Text))
                                        {
                                            chklFiles.Items[i].Selected = true;
                                        }
                                    }
                                }
                                // Starts the audit before-text from the displayed item texts of
                                // the lists; the column-flag loop below appends each flag to it.
                                valuesBeforeOperation = "Before Update DistributorFileTypeSettings ModuleType=" + ddlModuleType.SelectedItem.ToString() +
                                    ", Filetype = " + ddlFileType.SelectedItem.ToString() + ", Period=" + ddlPeriod.SelectedItem.ToString() + " for ditributor = " + ddlDistributor.SelectedItem.ToString()
                                    + " Columns : ";
                                lblMode.Text = "Update : " + ddlDistributor.SelectedItem;
                            }
                            catch (Exception exc)
                            {
                            }
                        }
                        else
                        {
                            // No settings row yet. The label is built before the next line selects
                            // the requested distributor, so it shows the item selected at that
                            // moment. Setting SelectedValue to an id missing from the list throws,
                            // and the outer catch logs it and skips the role check.
                            lblMode.Text = "Add : " + ddlDistributor.SelectedItem;
                            ddlDistributor.SelectedValue = Request.QueryString["ID"];
                        }
                        odr1.Close();
                        // Reads one flag per checklist item by column name. bool.Parse turns the
                        // stored text into the tick, and each flag is also appended to the
                        // before-text as Name = True or Name = False.
                        cmd.CommandText = "select VOUCHER, PARTY, ITEM, CHALAN, CHALANDATE, BRAND, FreeQuantity, Price from DistributorFileTypeSettings where DistributorId = '" + EscapeSql(Request.QueryString["id"]) + "'";
                        odr1 = cmd.ExecuteReader();

                        if (odr1.Read())
                        {
                            try
                            {
                                for (int i = 0; i < chkLstColumns.Items.Count; i++)
                                {
                                    chkLstColumns.Items[i].Selected = bool.Parse(odr1[chkLstColumns.Items[i].Text].ToString());

                                    valuesBeforeOperation = valuesBeforeOperation + chkLstColumns.Items[i].Text + " = " + bool.Parse(odr1[chkLstColumns.Items[i].Text].ToString()) + ", ";
                                }
                            }
                            catch (Exception exc)
                            {
                            }
                        }

                        
                        odr1.Close();
                        // The distributor cannot change in edit mode. The disabled list keeps its
                        // selection through view state, so btnUpdate_Click, which keys the flag
                        // updates on SelectedValue, writes to the same id as the query.
                        ddlDistributor.Enabled = false;
                        // A ClosingStockDistributors row for the id means closing-stock posting is
                        // on, and its two flags fill the other boxes. With no row, the three boxes
                        // keep their markup defaults.
                        cmd.CommandText = "select Distributorid, IsCompanyPurchase, IsTPWisePosting from ClosingStockdistributors where Distributorid='" + EscapeSql(Request.QueryString["id"]) + "'";
                        odr1 = cmd.ExecuteReader();
                        if (odr1.Read())
                        {
                            if (odr1["Distributorid"] != DBNull.Value)
                            {
                                string strdistid = odr1["Distributorid"].ToString();
                                if (!string.IsNullOrEmpty(strdistid))
                                {
                                    chkIsPostClosingStock.Checked = true;
                                }
                                else
                                {
                                    chkIsPostClosingStock.Checked = false;
                                }
                            }
                            if (odr1["IsCompanyPurchase"] != DBNull.Value)
                            {
                                string strIsCmyPrch = odr1["IsCompanyPurchase"].ToString();
                                bool IsCmyPrch = bool.Parse(strIsCmyPrch);
                                if (IsCmyPrch)
                                {
                                    chkIsCompanyPurchase.Checked = true;
                                }
                                else
                                {
                                    chkIsCompanyPurchase.Checked = false;
                                }
                            }
                            if (odr1["IsTPWisePosting"] != DBNull.Value)
                            {
                                string strTPWP = odr1["IsTPWisePosting"].ToString();
                                bool strIsTPwp = bool.Parse(strTPWP);
                                if (strIsTPwp)
                                {
                                    chkIsTPWisePosting.Checked = true;
                                }
                                else
                                {
                                    chkIsTPWisePosting.Checked = false;
                                }
                            }
                        }

                        // Only edit mode shows the date-range flag; btnUpdate_Click does not save
                        // it.
                        chkIsDateRange.Checked = boolIsDateRange;
                    }
                    else
                    {
                        btnUpdate.Text = "Add";
                        lblMode.Text = "Add: New ";
                    }
                    // Stored even when empty, and read back by the edit path of btnUpdate_Click
                    // for the audit log.
                    Session["valuesBeforeOperation"] = valuesBeforeOperation;

                }
                catch (OdbcException err)
                {
                    exp.WriteToLog("DistributorDetails.aspx.cs :Page_Load()", err.ToString());
                }
            }
            else
            {
                // Postback branch. When Session["Return"] holds true, the lists are rebuilt and,
                // in edit mode, file type, file extension and the area id are picked again through
                // dmGen.AssignToDropDown, which is given a table-and-condition fragment. The flag
                // is then cleared, so this happens once for each time it is set.
                if (Session["Return"] != null)
                {
                    if ((bool)Session["Return"])
                    {
                        fillCombo();
                        if (Request.QueryString["ID"] != "")
                        {
                            ddlFileType.SelectedValue = dmGen.AssignToDropDown(strConn, "FileTypeMaster where groupID='FileType' and DISTRIBUTORId='" + EscapeSql(Request.QueryString["id"]) + "'");
                            ddlFileExtension.SelectedValue = dmGen.AssignToDropDown(strConn, "FileTypeMaster where groupID='FileExtension' and DISTRIBUTORId='" + EscapeSql(Request.QueryString["id"]) + "'");
                            Session["AreaViewId"] = dmGen.AssignToDropDown(strConn, "DISTRIBUTORDETAILS where groupID='AREA' and DISTRIBUTORId='" + EscapeSql(Request.QueryString["id"]) + "'");
                        }
                    }
                    Session["Return"] = null;
                }
            }
            // In add mode the area id typed in txtAreaID is copied into Session on every request.
            if (Request.QueryString["ID"] == "")
            {
                Session["AreaViewId"] = txtAreaID.Text;
            }
            // Loads the per-login role file from the treeimgs folder of the application, named by
            // the login id followed by RoleAccess.XML. With XmlResolver null, external resources
            // the file refers to are not fetched. A missing file throws and the outer catch logs
            // it, leaving btnUpdate as the markup set it.
            reader = new XmlTextReader(HttpContext.Current.Server.MapPath(@"treeimgs\" + (string)(strLoginId) + "RoleAccess.XML"));
            reader.WhitespaceHandling = WhitespaceHandling.None;
            reader.XmlResolver = null;
            doc = new XmlDocument();
            doc.Load(reader);
            reader.Close();
            node = doc.DocumentElement;
            AddWithChildren(node, 1);
            // Enables btnUpdate for the right that matches the mode: Distributors - Edit with a
            // non-empty ID, Distributors - Add with an empty ID. It never disables the button, so
            // the markup default stands when neither right is found. Repeated list entries only
            // repeat the same assignment.
            foreach (ListItem li in lbNodes.Items)
            {
                switch (li.ToString())
                {
                    case "Distributors - Edit":
                        if (Request.QueryString["ID"] != "")
                        {
                            btnUpdate.Enabled = true;
                        };
                        break;
                    case "Distributors - Add":
                        if (Request.QueryString["ID"] == "")
                        {
                            btnUpdate.Enabled = true;
                        };
                        break;
                }
            }
        }
        catch (Exception err)
        {
            exp.WriteToLog("DistributorDetails.aspx.cs :Page_Load()", err.ToString());
        }
        finally
        {
            // Runs on every path: closes the connection so btnUpdate_Click can open it again, and
            // marks the response as already expired and not cacheable so the browser fetches fresh
            // data.
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
            Response.Buffer = true;
            Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
            Response.Expires = 0;
            Response.CacheControl = "no-cache";

        }
    }
    /// <summary>
    /// Binds the six drop-downs and inserts a prompt at index 0 of each, whose value equals its
    /// text. In add mode only distributors without a settings row are listed; in edit mode all are,
    /// so the stored one can be selected. Distributor items show the name followed by the ERP code
    /// in brackets. Only OdbcException is caught here; other errors reach the caller's handler.
    /// </summary>
    private void fillCombo()
    {
        string strSql;
        Session["ErrorLocation"] = "Error in DistributorMaster.aspx.cs :fillCombo()";
        Session["ErrorPosition"] = "Before delete FillDropDown";
        try
        {
            if (Request.QueryString["id"] == "")
            {
                strSql = "select distinct pdistributor.distributorId, pdistributor.distributor + ' ('+ ERPCODE + ')' as distributor from pdistributor where distributorid not in (select distinct distributorid from DistributorFileTypeSettings) order by distributor";
            }
            else
            {
                strSql = "select distinct pdistributor.distributorId, pdistributor.distributor + ' ('+ ERPCODE + ')' as distributor from pdistributor order by distributor";
            }
            DataSet dscb = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);
            ddlDistributor.DataSource = dscb;
            ddlDistributor.DataTextField = "distributor";
            ddlDistributor.DataValueField = "distributorId";
            ddlDistributor.DataBind();
            ddlDistributor.Items.Insert(0, "Select Distributor");

            // The other five lists each come from FileTypeMaster rows of one groupId, with Id as
            // the value and name as the text.
            ddlModuleType.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct Id, name from FileTypeMaster where groupId = 'ModuleType' order by name");
            ddlModuleType.DataTextField = "Name";
            ddlModuleType.DataValueField = "id";
            ddlModuleType.DataBind();
            ddlModuleType.Items.Insert(0, "Select ModuleType");

            ddlPeriod.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct Id, name from FileTypeMaster where groupId = 'Period' order by name");
            ddlPeriod.DataTextField = "Name";
            ddlPeriod.DataValueField = "id";
            ddlPeriod.DataBind();
            ddlPeriod.Items.Insert(0, "Select Period");

            ddlFileType.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct Id, name from FileTypeMaster where groupId = 'FileType' order by name");
            ddlFileType.DataTextField = "Name";
            ddlFileType.DataValueField = "id";
            ddlFileType.DataBind();
            ddlFileType.Items.Insert(0, "Select FileType");

            ddlFileExtension.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct Id, name from FileTypeMaster where groupId = 'FileExtension' order by name");
            ddlFileExtension.DataTextField = "Name";
            ddlFileExtension.DataValueField = "id";
            ddlFileExtension.DataBind();
            ddlFileExtension.Items.Insert(0, "Select FileExtension");

            ddlQtyType.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct Id, name from FileTypeMaster where groupId = 'QtyType' order by name");
            ddlQtyType.DataTextField = "Name";
            ddlQtyType.DataValueField = "id";
            ddlQtyType.DataBind();
            ddlQtyType.Items.Insert(0, "Select Quantity In");
        }
        catch (OdbcException err)
        {
            exp.WriteToLog("DistributorMaster.aspx.cs :fillCombo()", err.ToString());
        }
    }

    //Populates the List box with tree nodes from file
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        // Walks the XML tree depth first in document order, adding the Value of every node that
        // has one, such as text, CDATA or comment nodes, to lbNodes. Elements have no Value, so
        // only their content adds entries, and attributes are never visited because only child
        // nodes are followed. For example an element holding the text Distributors - Add adds that
        // one item.
        string strText;
        string strValue1 = xnod.Value;
        if ((strValue1 != null))
        {
            strText = strValue1;
            lbNodes.Items.Add(strText);
        }
        if (xnod.NodeType == XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
            {
                for (XmlNode child = xnod.FirstChild; child != null; child = child.NextSibling)
                {
                    AddWithChildren(child, (intLevel + 1));
                }
            }
        }
    }

    #region Web Form Designer generated code
    /// <summary>
    /// Wires the click handlers before base.OnInit raises Init, so they are attached before
    /// postback events are raised.
    /// </summary>
    override protected void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        this.InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
    }
    #endregion

    /// <summary>
    /// Saves the form, after Page_Load has run on the same postback. It reopens con and writes in
    /// this order: the main settings row (insert in add mode; update or insert in edit mode
    /// depending on whether a row exists), one UPDATE per checklist column, the audit rows, then
    /// the ClosingStockDistributors row. Each statement commits on its own, so a failure midway
    /// leaves earlier writes in place and puts the error message in errLabel.
    /// </summary>
    private void btnUpdate_Click(object sender, System.EventArgs e)
    {
        string strInsert = "";
        char chFlg = '0';
        try
        {
            lblErrorMsg.Text = "";
            errLabel.Text = "";
            // chFlg holds '1' or '0' and is written as the IsDifferentialImport value.
            if (chkIsDifferentialImport.Checked == true)
            { chFlg = '1'; }
            else
            { chFlg = '0'; }
            OdbcCommand myCommand = new OdbcCommand();
            myCommand.Connection = con;
            con.Open();
            // If no convention is chosen, strNaming stays empty, so no names are collected
            // although ticked items are still counted.
            if (rbtlNamingConv.SelectedValue == "2")
            {
                strNaming = "2";
            }
            if (rbtlNamingConv.SelectedValue == "1")
            {
                strNaming = "1";
            }
            string[] strFilesNew;
            string[] strFilesOld;
            strFilesNew = FileSequence.Split(',');
            strFilesOld = FileSequenceOld.Split(',');

            // For example with items 0 and 2 ticked, convention 1 builds PR,IN, and convention 2
            // builds PRODUCT,SALE, with cntFiles at 2; the trailing comma is cut off when written.
            // With nothing ticked the string stays empty, Substring(0, -1) throws, and the save
            // stops with the message in errLabel.
            for (int i = 0; i < strFilesNew.Length; i++)
            {
                if (chklFiles.Items[i].Selected)
                {
                    if (strNaming == "1")
                    {
                        strFileSequence = strFileSequence + strFilesOld[i].ToString() + ",";
                    }
                    if (strNaming == "2")
                    {
                        strFileSequence = strFileSequence + strFilesNew[i].ToString() + ",";
                    }
                    cntFiles = cntFiles + 1;
                }
            }
            // Add mode: inserts the row with Voucherdate and SaleQuantity fixed to true, then sets
            // each column flag.
            if (Request.QueryString["ID"] == "")
            {
                strInsert = "Insert Into DistributorFileTypeSettings (Distributorid, ModuleType, FileType, FileExtension, DateFormat, Period, Voucherdate, SaleQuantity, QtyType, namingConvension, NoOfFiles, FileSequence,DatePeriodKey,IsDifferentialImport,FileReceive,FileNotReceive,IsNotForIssueCreation) " +
                                " Values ('" + ddlDistributor.SelectedValue + "','" + ddlModuleType.SelectedValue + "','" + ddlFileType.SelectedValue + "','" + ddlFileExtension.SelectedValue + "','" + EscapeSql(txtDateFormat.Text) + "','" + ddlPeriod.SelectedValue +
                                "','true','true','" + ddlQtyType.SelectedValue + "','" + rbtlNamingConv.SelectedValue + "','" + cntFiles.ToString() + "','" + strFileSequence.Substring(0, strFileSequence.Length - 1) + "','" + ddlDatePeriodKey.SelectedValue + "'," + chFlg + ",'" + ChkFileReceiveAlert.Checked + "','" + ChkFileNotReceiveAlert.Checked + "','" + ChkNotForIssueCreation.Checked + "')";
                // IsDifferentialImport gets chFlg as a bare number here, while the three alert
                // boxes are written as the text True or False.
                myCommand.CommandText = strInsert;
                myCommand.ExecuteNonQuery();

                // Audit text for the insert, extended below with each column flag and written once
                // after the loop.
                valuesAfterOperation = "Inserted Into DistributorFileTypeSettings values (" +
                        ddlDistributor.SelectedValue + "," + ddlModuleType.SelectedValue + "," + ddlFileType.SelectedValue + "," + ddlFileExtension.SelectedValue +
                        "," + txtDateFormat.Text + "," + ddlPeriod.SelectedValue + ",true,true," + ddlQtyType.SelectedValue + "," + rbtlNamingConv.SelectedValue + "," + cntFiles.ToString() +
                        "," + FileSequence + "," + chFlg + "," + ChkFileReceiveAlert.Checked + "," + ChkFileNotReceiveAlert.Checked + "," + ChkNotForIssueCreation.Checked + ") columns : ";


                // Each checklist item's text is used as a column name and set to 'true' or 'false'
                // by its own UPDATE keyed on the selected distributor, so every item must match a
                // column of DistributorFileTypeSettings.
                for (int i = 0; i < chkLstColumns.Items.Count; i++)
                {
                    if (chkLstColumns.Items[i].Selected)
                    {
                        strInsert = "UPDATE DistributorFileTypeSettings Set " + chkLstColumns.Items[i].Text + "='true'" + " where DistributorId = '" + ddlDistributor.SelectedValue + "'";
                        myCommand.CommandText = strInsert;
                        myCommand.ExecuteNonQuery();

                        valuesAfterOperation = valuesAfterOperation + chkLstColumns.Items[i].Text + "=true, ";
                    }
                    else
                    {
                        strInsert = "UPDATE DistributorFileTypeSettings Set " + chkLstColumns.Items[i].Text + "='false'" + " where DistributorId = '" + ddlDistributor.SelectedValue + "'";
                        myCommand.CommandText = strInsert;
                        myCommand.ExecuteNonQuery();

                        valuesAfterOperation = valuesAfterOperation + chkLstColumns.Items[i].Text + "=false, ";
                    }
                }
                // Writes the audit row with the session id, Session["UserId"] and the local time
                // in month, day, year order.
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            }
            else
            {
                // Edit mode. ExecuteScalar returns null when the ID has no settings row, so the
                // cast gives null and the insert branch runs instead of the update.
                OdbcCommand cmdchk = new OdbcCommand("select Distributorid from DistributorFileTypeSettings where distributorid='" + EscapeSql(Request.QueryString["Id"]) + "'", con);
                string distid = (string)cmdchk.ExecuteScalar();
                if (distid != "" && distid != null)
                {
                    //update DistributorFileTypeSettings
                    strInsert = "UPDATE DistributorFileTypeSettings Set ModuleType='" + ddlModuleType.SelectedValue + "',FileType= '" + ddlFileType.SelectedValue +
                                   "',Period='" + ddlPeriod.SelectedValue + "',QtyType= '" + ddlQtyType.SelectedValue + "',FileExtension= '" + ddlFileExtension.SelectedValue +
                                   "',NamingConvension= '" + rbtlNamingConv.SelectedValue + "',FileSequence= '" + strFileSequence.Substring(0, strFileSequence.Length - 1) +
                                   "',DateFormat= '" + EscapeSql(txtDateFormat.Text) + "',NoOfFiles= '" + cntFiles.ToString() + "',DatePeriodKey= '" + ddlDatePeriodKey.SelectedValue + "' , IsDifferentialImport=" + chFlg + ",FileReceive='" + ChkFileReceiveAlert.Checked + "',FileNotReceive='" + ChkFileNotReceiveAlert.Checked + "',IsNotForIssueCreation='" + ChkNotForIssueCreation.Checked + "' where Distributorid='" + EscapeSql(uid) + "'";
                    // The WHERE clause uses uid from the query string, while the flag loop below
                    // keys on ddlDistributor.SelectedValue; they name the same id because
                    // Page_Load selected it and disabled the list.
                    myCommand.CommandText = strInsert;
                    myCommand.ExecuteNonQuery();

                    // Logs the before-text Page_Load kept in Session on the first load; if that
                    // entry is gone, null is passed.
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                    // After-text built from display texts and values, extended below with every
                    // column flag.
                    valuesAfterOperation = "After Update DistributorFileTypeSettings ModuleType=" + ddlModuleType.SelectedItem.ToString() +
                        ",FileType= " + ddlFileType.SelectedItem.ToString() + ",Period=" + ddlPeriod.SelectedItem.ToString() +
                        ",QtyType= " + ddlQtyType.SelectedValue + ",FileExtension= " + ddlFileExtension.SelectedValue + ",DatePeriodKey=" +
                        ddlDatePeriodKey.SelectedItem.ToString() + ",IsDifferentialImport=" + chFlg + ",FileReceive='" + ChkFileReceiveAlert.Checked + "',FileNotReceive='" + ChkFileNotReceiveAlert.Checked + "',IsNotForIssueCreation='" + ChkNotForIssueCreation.Checked +
                        "' where Distributorid=" + ddlDistributor.SelectedItem.ToString() + " columns : ";
                    for (int i = 0; i < chkLstColumns.Items.Count; i++)
                    {
                        if (chkLstColumns.Items[i].Selected)
                        {
                            strInsert = "UPDATE DistributorFileTypeSettings Set " + chkLstColumns.Items[i].Text + "='true'" + " where DistributorId = '" + ddlDistributor.SelectedValue + "'";
                            myCommand.CommandText = strInsert;
                            myCommand.ExecuteNonQuery();

                            valuesAfterOperation = valuesAfterOperation + chkLstColumns.Items[i].Text + "=true, ";
                        }
                        else
                        {
                            strInsert = "UPDATE DistributorFileTypeSettings Set " + chkLstColumns.Items[i].Text + "='false'" + " where DistributorId = '" + ddlDistributor.SelectedValue + "'";
                            myCommand.CommandText = strInsert;
                            myCommand.ExecuteNonQuery();

                            valuesAfterOperation = valuesAfterOperation + chkLstColumns.Items[i].Text + "=false, ";
                        }
                    }
                }
                else
                {
                    // No row yet for this ID, so a full row is inserted as in add mode, and the
                    // column flags are then set one by one.
                    strInsert = "Insert Into DistributorFileTypeSettings (Distributorid, ModuleType, FileType, FileExtension, DateFormat, Period, Voucherdate, SaleQuantity, QtyType, namingConvension, NoOfFiles, FileSequence, DatePeriodKey,IsDifferentialImport,FileReceive,FileNotReceive,IsNotForIssueCreation) " +
                                    " Values ('" + ddlDistributor.SelectedValue + "','" + ddlModuleType.SelectedValue + "','" + ddlFileType.SelectedValue + "','" + ddlFileExtension.SelectedValue + "','" + EscapeSql(txtDateFormat.Text) + "','" + ddlPeriod.SelectedValue +
                                    "','true','true','" + ddlQtyType.SelectedValue + "','" + rbtlNamingConv.SelectedValue + "','" + cntFiles.ToString() + "','" + strFileSequence.Substring(0, strFileSequence.Length - 1) + "','" + ddlDatePeriodKey.SelectedValue + "','" + chFlg + "','" + ChkFileReceiveAlert.Checked + "','" + ChkFileNotReceiveAlert.Checked + "','" + ChkNotForIssueCreation.Checked + "')";
                    myCommand.CommandText = strInsert;
                    myCommand.ExecuteNonQuery();

                    valuesAfterOperation = "Inserted Into DistributorFileTypeSettings values (" +
                       ddlDistributor.SelectedValue + "," + ddlModuleType.SelectedValue + "," + ddlFileType.SelectedValue + "," + ddlFileExtension.SelectedValue +
                       "," + txtDateFormat.Text + "," + ddlPeriod.SelectedValue + ",true,true," + ddlQtyType.SelectedValue + "," + rbtlNamingConv.SelectedValue +
                       "," + cntFiles.ToString() + "," + FileSequence + "," + Convert.ToString(ddlDatePeriodKey.SelectedValue) + "," + chFlg + "," + ChkFileReceiveAlert.Checked + "," + ChkFileNotReceiveAlert.Checked + "," + ChkNotForIssueCreation.Checked + " ) columns : ";

                    for (int i = 0; i < chkLstColumns.Items.Count; i++)
                    {
                        if (chkLstColumns.Items[i].Selected)
                        {
                            strInsert = "UPDATE DistributorFileTypeSettings Set " + chkLstColumns.Items[i].Text + "='true'" + " where DistributorId = '" + ddlDistributor.SelectedValue + "'";
                            myCommand.CommandText = strInsert;
                            myCommand.ExecuteNonQuery();

                            valuesAfterOperation = valuesAfterOperation + chkLstColumns.Items[i].Text + "=true, ";
                        }
                        else
                        {
                            strInsert = "UPDATE DistributorFileTypeSettings Set " + chkLstColumns.Items[i].Text + "='false'" + " where DistributorId = '" + ddlDistributor.SelectedValue + "'";
                            myCommand.CommandText = strInsert;
                            myCommand.ExecuteNonQuery();

                            valuesAfterOperation = valuesAfterOperation + chkLstColumns.Items[i].Text + "=false, ";
                        }
                    }
                }
                // One audit row after either edit branch; for the update branch it follows the
                // before-text row written above.
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            }
            // Keeps ClosingStockDistributors in line with the posting box: when ticked, a new row
            // dated today is inserted or the two flags of the existing row are updated; when
            // unticked, any existing row is deleted. The existence check goes through
            // dmGen.ReturnScaler with the connection string, not through con.
            if (chkIsPostClosingStock.Checked)
            {
                string strdistributorid = dmGen.ReturnScaler(strConn, " select Distributorid from ClosingStockDistributors where Distributorid='" + ddlDistributor.SelectedValue + "'");
                if (string.IsNullOrEmpty(strdistributorid))
                {
                    strInsert = "Insert Into ClosingStockDistributors (Distributorid, InsertedDate,IsCompanyPurchase,IsTPWisePosting) " +
                                 " Values ('" + ddlDistributor.SelectedValue + "','" + DateTime.Now.Date.ToString("dd/MMM/yyyy") + "','" + chkIsCompanyPurchase.Checked + "','" + chkIsTPWisePosting.Checked + "')";
                    myCommand.CommandText = strInsert;
                    myCommand.ExecuteNonQuery();
                    valuesAfterOperation = valuesAfterOperation + " Inserted Into ClosingStockDistributors values (" + ddlDistributor.SelectedValue + "," + DateTime.Now.Date + ")  ";
                }
                else
                {
                    strInsert = "update ClosingStockDistributors set IsCompanyPurchase = '" + chkIsCompanyPurchase.Checked + "',  IsTPWisePosting = '" + chkIsTPWisePosting.Checked + "' where distributorid='" + ddlDistributor.SelectedValue + "'";
                    myCommand.CommandText = strInsert;
                    myCommand.ExecuteNonQuery();
                    valuesAfterOperation = valuesAfterOperation + " Update Into ClosingStockDistributors IsCompanyPurchase = '" + chkIsCompanyPurchase.Checked + "',  IsTPWisePosting = '" + chkIsTPWisePosting.Checked + "'  ";
                }
            }
            else
            {
                string strdistributorid = dmGen.ReturnScaler(strConn, " select Distributorid from ClosingStockDistributors where Distributorid='" + ddlDistributor.SelectedValue + "'");
                if (!string.IsNullOrEmpty(strdistributorid))
                {
                    strInsert = "Delete ClosingStockDistributors where Distributorid= '" + ddlDistributor.SelectedValue + "'";
                    myCommand.CommandText = strInsert;
                    myCommand.ExecuteNonQuery();
                    valuesAfterOperation = valuesAfterOperation + " Delete ClosingStockDistributors where Distributorid=" + ddlDistributor.SelectedValue + "  ";
                }
            }
            con.Close();
            // The before-text is removed only after every write succeeded; after an error it stays
            // in Session for the next attempt.
            Session.Remove("valuesBeforeOperation");
        }
        catch (Exception err)
        {
            // Any error, including one raised midway through the writes, is shown here and keeps
            // the window open, because the scripts in finally run only when errLabel is empty.
            errLabel.Text = err.Message;
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
            // On success the page writes scripts that click btnCancel and then btnSelectedRecord
            // on the opener page and finally close this window; if the opener lacks either id,
            // that script fails at its click.
            if (errLabel.Text == "")
            {
                Response.Write("<script language='javascript' type='text/javascript'> { window.opener.document.getElementById('btnCancel').click(); }</script>");
                Response.Write("<script language='javascript' type='text/javascript'> { window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");

            }
        }

    }

    /// <summary>
    /// Closes the popup and drops the before-text kept since the first load.
    /// </summary>
    private void btnCancel_Click(object sender, System.EventArgs e)
    {
        Response.Write("<script language='javascript'> {self.close();} </script>");
        Session.Remove("valuesBeforeOperation");

    }
    /// <summary>
    /// Writes a script that opens a blank 400 by 200 window with scrollbars, then sends it to the
    /// given URL and focuses it. The URL is placed inside single quotes in the script, so it must
    /// not contain one.
    /// </summary>
    private void GetScript(string contents)
    {
        string strWindow = "<Script language=javascript>" + "mywin=window.open('','_blank'," + "'status=no,location=center,scrollbars=1,width=400,height=200,left=280,top=220');" + "mywin.location.href='" + contents + "';" + "mywin.focus();</script>";
        Response.Write(strWindow);
    }

    /// <summary>
    /// Doubles each single quote so the value stays inside a quoted SQL literal, for example a'b
    /// becomes a''b; null becomes an empty string. In this file it is applied to the query ID and
    /// the date format text.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }

    /// <summary>
    /// Opens AddNew.aspx for the BRANCH group with an empty ID in a small window through GetScript.
    /// </summary>
    private void btnAddBranch_Click(object sender, System.EventArgs e)
    {
        string TempStr = "AddNew.aspx?Group=BRANCH&ID=";
        GetScript(TempStr);
    }
    /// <summary>
    /// Opens AddNewArea.aspx for the AREA group with an empty ID in a small window through
    /// GetScript.
    /// </summary>
    private void btnAddArea_Click(object sender, System.EventArgs e)
    {
        string TempStr = "AddNewArea.aspx?Group=AREA&ID=";
        GetScript(TempStr);
    }

    protected void btnAddArea_Click1(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// Runs on each change to the column checklist, after Page_Load. VOUCHER unlocks CHALAN and
    /// CHALANDATE; without it both are disabled and unticked, so they save as false. Ticking both
    /// BRAND and ITEM shows an error and disables btnUpdate; on the next request the role check in
    /// Page_Load enables it again before this handler runs, so clearing one of the two lets saving
    /// resume for a user who holds the right.
    /// </summary>
    protected void chkLstColumns_SelectedIndexChanged(object sender, EventArgs e)
    {
        errLabel.Text = "";
        bool boolBrand = false;
        bool boolItem = false;
        bool boolvoucher = false;
        foreach (ListItem li in chkLstColumns.Items)
        {
            if (li.Selected)
            {
                if (li.Value.ToUpper() == "BRAND")
                    boolBrand = true;

                if (li.Value.ToUpper() == "ITEM")
                    boolItem = true;

                if (li.Value.ToUpper() == "VOUCHER")
                    boolvoucher = true;
            }
        }
        if (boolvoucher)
        {
            foreach (ListItem li in chkLstColumns.Items)
            {
                if (li.Value.ToUpper() == "CHALAN")
                    li.Enabled = true;
                if (li.Value.ToUpper() == "CHALANDATE")
                    li.Enabled = true;
            }
        }
        else
        {
            foreach (ListItem li in chkLstColumns.Items)
            {
                if (li.Value.ToUpper() == "CHALAN")
                {
                    li.Enabled = false;
                    li.Selected = false;
                }
                if (li.Value.ToUpper() == "CHALANDATE")
                {
                    li.Enabled = false;
                    li.Selected = false;
                }
            }
        }
        if (boolBrand)
            if (boolItem)
            {
                errLabel.Text = "Select either Brand or Item";
                btnUpdate.Enabled = false;
            }
    }
}

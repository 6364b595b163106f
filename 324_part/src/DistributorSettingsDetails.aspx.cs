/*
 * Edits one distributor's file-import settings in a pop-up page. On the first request, Page_Load
 * fills the dropdowns from FileTypeMaster and the distributor list. It then loads the
 * DistributorFileTypeSettings row for the query-string ID, plus the matching
 * ClosingStockdistributors row, into the controls. A text record of those starting values is kept
 * in Session until btnUpdate_Click saves the form and writes audit entries. btnUpdate_Click
 * inserts or updates the settings row, sets each column flag with its own UPDATE, and adds,
 * changes or removes the closing-stock row. It then writes script that refreshes the opener window
 * and closes the pop-up. A per-login role XML file, read on each request, decides whether the
 * Update button is enabled.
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
using System.Data.Odbc;
using System.Xml;
using System.Data.SqlClient;
using System.Collections.Generic;

public partial class DistributorSettingsDetails : System.Web.UI.Page
{
    /// <summary>
    /// Helper objects: dmGen runs scalar and dropdown queries on a connection string, exp writes
    /// exceptions to a log, and areaObj writes audit-log entries.
    /// </summary>
    GenClass dmGen = new GenClass();
    DistributorClass dmDistributor = new DistributorClass();
    Export exp = new Export();
    AreaTree areaObj = new AreaTree();

    /// <summary>
    /// Page fields are recreated on every request, so the before-values built on first load are
    /// copied to Session["valuesBeforeOperation"] for btnUpdate_Click to log on a later postback.
    /// </summary>
    string valuesBeforeOperation = "";
    string valuesAfterOperation = "";

    /// <summary>
    /// Raw text of two rows in the settings table; each is compared case-insensitively with "TRUE"
    /// to decide whether the related checkboxes are shown or enabled.
    /// </summary>
    string strDiifImpChkedAllowed = "";
    string strShowIsReceiveClosingStock = "";


    bool loginStatus = false;
    bool isDiifImpChked = false;

    /// <summary>
    /// Parallel lists: entry i of FileSequence and entry i of FileSequenceOld describe the same
    /// file, and btnUpdate_Click pairs both with the i-th item of chklFiles.
    /// </summary>
    String FileSequence = "PRODUCT,RETAILER,SALE,ADJUSTMENT,PURCHASE,BILL,OUTSTANDING,CLOSINGSTOCK,RETURNS";
    String FileSequenceOld = "PR,AD,IN,OT,DN,BL,OS,CL,RT";
    /// <summary>
    /// Filled by btnUpdate_Click from the chklFiles selections; they start empty on each postback
    /// because the page object is new.
    /// </summary>
    string strNaming = "";
    string strFileSequence = "";

    string strConn;
    string strSqlConn;
    bool IsActive = false;
    string uid = "";
    string strLoginId;
    string strAreaId;
    /// <summary>
    /// Opened in Page_Load and closed in its finally block, then opened again by btnUpdate_Click,
    /// which runs later in the same postback.
    /// </summary>
    OdbcConnection con;
    int cntFiles = 0;
    /// <summary>
    /// Holds IsDateRange from the most recent IN import; it stays false when no such row exists.
    /// </summary>
    bool boolIsDateRange = false;

    void Page_Load(Object sender, EventArgs e)
    {
        strConn = ConfigurationSettings.AppSettings["connectionstring"];
        strSqlConn = ConfigurationSettings.AppSettings["SqlConnectionString"];
        strLoginId = (string)Session["LoginId"];

        // A new connection is built each request, before the try block, so the finally block can
        // always test con.State.
        con = new OdbcConnection(strConn);
        OdbcCommand cmd = new OdbcCommand();

        try
        {
            // The connection is opened on postbacks as well, because the role section below runs
            // on every request.
            con.Open();
            // uid keeps the raw query-string ID, which is the WHERE key of the main UPDATE in
            // btnUpdate_Click.
            uid = Request.QueryString["ID"];
            // Controls are filled from the database only on the first request; on postbacks they
            // keep their values through view state.
            if (Page.IsPostBack == false)
            {
                ddlDistributor.Focus();
                lblName.Text = dmGen.getLabelName("DISTRIBUTOR");

                // Session markers that record where processing had reached, for use by error
                // reporting elsewhere.
                Session["ErrorLocation"] = "Error in DistributorDetails.aspx.cs :Page_Load()";
                Session["ErrorPosition"] = "Before fillCombo()";

                #region fillCombo
                try
                {
                    fillCombo();

                    strDiifImpChkedAllowed = dmGen.ReturnScaler(strConn, " select name from settings where id='isDiffImportEdit'");
                    strShowIsReceiveClosingStock = dmGen.ReturnScaler(strConn, " select name from settings where id='IsClosingStockDFTSettings'");

                    // Reads IsDateRange from the newest IN row, e.g. "True" gives true. A value
                    // bool.Parse rejects throws a FormatException, which the OdbcException handler
                    // below does not catch, so the rest of first-load setup is skipped and the
                    // outer handler logs it.
                    string _return = dmGen.ReturnScaler(strConn, " select top 1 IsDateRange from FileWiseHashCode where distributorid='" + SqlEscape(Request.QueryString["id"]) + "' and filetype='IN' order by LastImportDate desc");

                    if (!string.IsNullOrEmpty(_return))
                    {
                        boolIsDateRange = bool.Parse(_return);

                    }
                #endregion

                #region ControlId
                    // One command object is reused for several readers on the same connection, so
                    // each reader is closed before the command text changes.
                    cmd.Connection = con;
                    cmd.CommandText = "select ControlId from REPORTCONTROLMASTER where ControlId in ('VOUCHER','PARTY','ITEM','CHALAN','CHALANDATE','BRAND')";

                    OdbcDataReader dataReader = cmd.ExecuteReader();

                    while (dataReader.Read())
                    {
                        chkLstColumns.Items.Add(dataReader["ControlId"].ToString());
                    }
                    chkLstColumns.Items.Add("FreeQuantity");
                    chkLstColumns.Items.Add("Price");
                    //If chalan and chalan date are not select voucher, should be disabled
                    foreach (ListItem item in chkLstColumns.Items)
                    {
                        // Chalan items start disabled; chkLstColumns_SelectedIndexChanged enables
                        // them only while VOUCHER is selected.
                        if (item.Value.ToUpper() == "CHALAN")
                        {
                            item.Enabled = false;
                        }
                        if (item.Value.ToUpper() == "CHALANDATE")
                        {
                            item.Enabled = false;
                        }
                    }

                    // A missing ID parameter yields null, which is not equal to "", so a request
                    // without ID also takes this edit branch.
                    if (Request.QueryString["ID"] != "")
                    {
                        Session["ErrorPosition"] = "Before SELECT Query";

                        dataReader.Close();

                        // Joins the settings row to PDistributor for the requested distributor;
                        // only the first returned row is read.
                        cmd.CommandText = "select PDistributor.DistributorId as id , PDistributor.Distributor, DistributorFileTypeSettings.ModuleType, DistributorFileTypeSettings.FileType,DistributorFileTypeSettings.FileExtension, DistributorFileTypeSettings.DateFormat, DistributorFileTypeSettings.Period, DistributorFileTypeSettings.QtyType, NamingConvension, NoOfFiles, FileSequence,DiffCutOffDate,DatePeriodKey,IsDifferentialImport,DistributorFileTypeSettings.FileReceive,DistributorFileTypeSettings.FileNotReceive from DistributorFileTypeSettings, PDistributor  Where DistributorFileTypeSettings.DistributorId = PDistributor.DistributorId and DistributorFileTypeSettings.DistributorId = '" + SqlEscape(Request.QueryString["id"]) + "'";
                        dataReader = cmd.ExecuteReader();

                        if (dataReader.Read())
                        {

                            // An exception while copying a value, such as a SelectedValue not
                            // present in its list, is logged. The fields after it stay at their
                            // defaults, but loading continues with the column flags.
                            try
                            {
                                dataReader["id"].ToString();
                                if (dataReader["id"] != System.DBNull.Value)
                                {
                                    ddlDistributor.SelectedValue = dataReader["id"].ToString();
                                }
                                if (dataReader["ModuleType"] != System.DBNull.Value)
                                {
                                    ddlModuleType.SelectedValue = dataReader["ModuleType"].ToString();
                                }
                                if (dataReader["FileType"] != System.DBNull.Value)
                                {
                                    ddlFileType.SelectedValue = dataReader["FileType"].ToString();
                                }
                                if (dataReader["FileExtension"] != System.DBNull.Value)
                                {
                                    ddlFileExtension.SelectedValue = dataReader["FileExtension"].ToString();
                                }

                                if (dataReader["Period"] != System.DBNull.Value)
                                {
                                    ddlPeriod.SelectedValue = dataReader["Period"].ToString();
                                }
                                if (dataReader["QtyType"] != System.DBNull.Value)
                                {
                                    ddlQtyType.SelectedValue = dataReader["QtyType"].ToString();
                                }

                                if (dataReader["NamingConvension"] != System.DBNull.Value)
                                {
                                    rbtlNamingConv.SelectedValue = dataReader["NamingConvension"].ToString();
                                }

                                if (dataReader["DateFormat"] != System.DBNull.Value)
                                {
                                    txtDateFormat.Text = dataReader["DateFormat"].ToString();
                                }

                                if (dataReader["IsDifferentialImport"] != System.DBNull.Value)
                                {
                                    // The checkbox mirrors the stored flag. It can be edited only
                                    // when the isDiffImportEdit setting is TRUE; when the stored
                                    // flag is null, the checkbox is left editable.
                                    isDiifImpChked = bool.Parse((dataReader["IsDifferentialImport"]).ToString());
                                    if (isDiifImpChked)
                                    {
                                        chkIsDifferentialImport.Checked = true;
                                    }
                                    else
                                    {
                                        chkIsDifferentialImport.Checked = false;
                                    }
                                    if (strDiifImpChkedAllowed.ToUpper() == "TRUE")
                                    {
                                        chkIsDifferentialImport.Enabled = true;
                                    }
                                    else
                                    {
                                        chkIsDifferentialImport.Enabled = false;
                                    }

                                }
                                else
                                {
                                    chkIsDifferentialImport.Enabled = true;
                                }

                                if (dataReader["FileReceive"] != System.DBNull.Value)
                                {
                                    bool RecAlert = bool.Parse((dataReader["FileReceive"]).ToString());
                                    if (RecAlert)
                                    {
                                        ChkFileReceiveAlert.Checked = true;
                                    }
                                    else
                                    {
                                        ChkFileReceiveAlert.Checked = false;
                                    }

                                }

                                if (dataReader["FileNotReceive"] != System.DBNull.Value)
                                {
                                    bool FileNotRecAlert = bool.Parse((dataReader["FileNotReceive"]).ToString());
                                    if (FileNotRecAlert)
                                    {
                                        ChkFileNotReceiveAlert.Checked = true;
                                    }
                                    else
                                    {
                                        ChkFileNotReceiveAlert.Checked = false;
                                    }

                                }


                                // These two checkboxes are shown only when
                                // IsClosingStockDFTSettings is TRUE. An empty or other value hides
                                // them. This runs only when a settings row exists.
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

                                if (strDiifImpChkedAllowed.ToUpper() == "TRUE")
                                {
                                    chkIsDifferentialImport.Visible = true;
                                }
                                else
                                {
                                    chkIsDifferentialImport.Visible = false;
                                }

                                // FileSeq stays empty when the column is null, so no file checkbox
                                // gets selected below.
                                string FileSeq = "";

                                if (dataReader["FileSequence"] != System.DBNull.Value)
                                {
                                    FileSeq = dataReader["FileSequence"].ToString();
                                }

                                if (dataReader["DiffCutOffDate"] != System.DBNull.Value)
                                {
                                    // Convert.ToDateTime parses with the current culture, and the
                                    // label shows day, abbreviated month and four-digit year
                                    // separated by slashes.
                                    string diffCutoffDateValue = dataReader["DiffCutOffDate"].ToString();
                                    // Getting cutoff diff date value 
                                    lblDiffentialCutOffDateValue.Text = Convert.ToString(Convert.ToDateTime(diffCutoffDateValue).ToString("dd/MMM/yyyy"));
                                }
                                else
                                {
                                    lblDiffentialCutOffDateValue.Text = "Not Set";
                                }

                                if (dataReader["DatePeriodKey"] != System.DBNull.Value)
                                {
                                    ddlDatePeriodKey.SelectedValue = dataReader["DatePeriodKey"].ToString();
                                }

                                // Naming convention "1" matches the stored sequence against item
                                // Values, and "2" matches it against item Text. This is a plain
                                // substring test, so any item whose value appears anywhere in the
                                // stored string is selected.
                                if (rbtlNamingConv.SelectedValue == "1")
                                {
                                    for (int i = 0; i < chklFiles.Items.Count; i++)
                                    {
                                        if (FileSeq.Contains(chklFiles.Items[i].Value))
                                        {
                                            chklFiles.Items[i].Selected = true;
                                        }
                                    }
                                }
                                else if (rbtlNamingConv.SelectedValue == "2")
                                {
                                    for (int i = 0; i < chklFiles.Items.Count; i++)
                                    {
                                        if (FileSeq.Contains(chklFiles.Items[i].Text))
                                        {
                                            chklFiles.Items[i].Selected = true;
                                        }
                                    }
                                }

                                valuesBeforeOperation = "Before Update DistributorFileTypeSettings ModuleType=" + ddlModuleType.SelectedItem.ToString() + ", Filetype = " + ddlFileType.SelectedItem.ToString() + ", Period=" + ddlPeriod.SelectedItem.ToString() + " for ditributor = " + ddlDistributor.SelectedItem.ToString() + " Columns : ";
                                lblMode.Text = "Update : " + ddlDistributor.SelectedItem;

                            }
                            catch (Exception ex)
                            {
                                exp.WriteToLog("DistributorSettingsDetails.aspx.cs :Page_Load()", ex.ToString());
                            }
                        }
                        else
                        {
                            // No settings row yet: the page switches to add mode but preselects
                            // the distributor named in the query string.
                            lblMode.Text = "Add : " + ddlDistributor.SelectedItem;
                            ddlDistributor.SelectedValue = Request.QueryString["ID"];
                        }

                        dataReader.Close();
                        // Each column flag is read using its checkbox text as the column name,
                        // e.g. the item "Price" reads column Price. A null value turns into "" and
                        // makes bool.Parse throw, so the items after it keep their defaults.
                        cmd.CommandText = "select VOUCHER, PARTY, ITEM, CHALAN, CHALANDATE, BRAND, FreeQuantity, Price from DistributorFileTypeSettings where DistributorId = '" + SqlEscape(Request.QueryString["id"]) + "'";
                        dataReader = cmd.ExecuteReader();

                        if (dataReader.Read())
                        {
                            try
                            {
                                for (int i = 0; i < chkLstColumns.Items.Count; i++)
                                {
                                    chkLstColumns.Items[i].Selected = bool.Parse(dataReader[chkLstColumns.Items[i].Text].ToString());
                                    valuesBeforeOperation = valuesBeforeOperation + chkLstColumns.Items[i].Text + " = " + bool.Parse(dataReader[chkLstColumns.Items[i].Text].ToString()) + ", ";
                                }

                            }
                            catch (Exception ex)
                            {
                                exp.WriteToLog("DistributorSettingsDetails.aspx.cs :Page_Load()", ex.ToString());
                            }

                        }

                        dataReader.Close();
                        // When editing, the distributor cannot be changed, so the saved rows stay
                        // keyed to the requested ID.
                        ddlDistributor.Enabled = false;

                        //Check ClosingStockdistributors
                        string _Distributor = Request.QueryString["id"];


                        // The post-closing-stock box is ticked when a ClosingStockdistributors row
                        // exists for this distributor, and the two flag boxes take their values
                        // from that row.
                        cmd.CommandText = "select Distributorid, IsCompanyPurchase, IsTPWisePosting from ClosingStockdistributors where Distributorid='" + SqlEscape(Request.QueryString["id"]) + "'";
                        dataReader = cmd.ExecuteReader();

                        if (dataReader.Read())
                        {
                            if (dataReader["Distributorid"] != System.DBNull.Value)
                            {
                                string _returnValue = dataReader["Distributorid"].ToString();
                                if (!string.IsNullOrEmpty(_returnValue))
                                {
                                    chkIsPostClosingStock.Checked = true;
                                }
                                else
                                {
                                    chkIsPostClosingStock.Checked = false;
                                }

                            }
                            if (dataReader["IsCompanyPurchase"] != System.DBNull.Value)
                            {
                                string IsCompanyPurchase = dataReader["IsCompanyPurchase"].ToString();
                                if (bool.Parse(IsCompanyPurchase))
                                {
                                    chkIsCompanyPurchase.Checked = true;
                                }
                                else
                                {
                                    chkIsCompanyPurchase.Checked = false;
                                }
                            }
                            if (dataReader["IsTPWisePosting"] != System.DBNull.Value)
                            {
                                string IsTPWisePosting = dataReader["IsTPWisePosting"].ToString();
                                if (bool.Parse(IsTPWisePosting))
                                {
                                    chkIsTPWisePosting.Checked = true;
                                }
                                else
                                {
                                    chkIsTPWisePosting.Checked = false;
                                }
                            }

                        }

                        //Range of Dates
                        chkIsDateRange.Checked = boolIsDateRange;

                    }
                    else
                    {
                        // Reached only when ID is present but empty; the button text changes to
                        // Add.
                        btnUpdate.Text = "Add";
                        lblMode.Text = "Add: New ";
                    }
                #endregion

                    // Saved for btnUpdate_Click, which logs this text before it logs the
                    // after-update text.
                    Session["valuesBeforeOperation"] = valuesBeforeOperation;
                }
                catch (OdbcException ex)
                {
                    exp.WriteToLog("DistributorSettingsDetails.aspx.cs :Page_Load()", ex.ToString());
                }
            }
            else if (Session["Return"] != null)
            {
                if ((bool)Session["Return"] == true)
                {
                    fillCombo();
                    if (Request.QueryString["ID"] != "")
                    {
                        ddlFileType.SelectedValue = dmGen.AssignToDropDown(strConn, "FileTypeMaster where groupID='FileType' and DISTRIBUTORId='" + SqlEscape(Request.QueryString["id"]) + "'");
                        ddlFileExtension.SelectedValue = dmGen.AssignToDropDown(strConn, "FileTypeMaster where groupID='FileExtension' and DISTRIBUTORId='" + SqlEscape(Request.QueryString["id"]) + "'");
                        Session["AreaViewId"] = dmGen.AssignToDropDown(strConn, "DISTRIBUTORDETAILS where groupID='AREA' and DISTRIBUTORId='" + SqlEscape(Request.QueryString["id"]) + "'");
                    }
                }
                Session["Return"] = null;
            }
            // In add mode, the area id typed in the text box is placed in Session; a missing ID
            // (null) does not match here.
            if (Request.QueryString["ID"] == "")
            {
                Session["AreaViewId"] = txtAreaID.Text;
            }

            #region Role
            // Permissions come from treeimgs\<LoginId>RoleAccess.XML. If it is missing or
            // malformed, the outer handler logs the error and the Update button is not enabled by
            // this code.
            string FilePath = HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML");
            XmlTextReader xmlreader = new XmlTextReader(FilePath);
            XmlDocument XMLDoc = new XmlDocument();
            xmlreader.WhitespaceHandling = WhitespaceHandling.None;
            // With the XmlResolver set to null, the reader does not fetch external DTDs or
            // entities while loading.
            xmlreader.XmlResolver = null;

            XMLDoc.Load(xmlreader);
            xmlreader.Close();
            XmlNode reader = XMLDoc.DocumentElement;
            // Flattens every text value in the role file into lbNodes, which is then scanned for
            // exact permission strings.
            AddWithChildren(reader, 1);
            foreach (ListItem item in lbNodes.Items)
            {
                switch (item.ToString())
                {
                    // Edit permission counts only on an existing record (ID not empty), and Add
                    // permission only when ID is empty. This code only enables the button and
                    // never disables it.
                    case "Distributors - Edit":
                        {
                            if (Request.QueryString["ID"] != "")
                            {
                                btnUpdate.Enabled = true;
                            }
                            break;
                        }
                    case "Distributors - Add":
                        {
                            if (Request.QueryString["ID"] == "")
                            {
                                btnUpdate.Enabled = true;
                            }
                            break;
                        }
                }

            }
            #endregion

        }

        catch (Exception ex)
        {
            // Errors are logged and the page still renders with whatever the controls hold at that
            // point.
            exp.WriteToLog("DistributorDetails.aspx.cs :Page_Load()", ex.ToString());
        }

        finally
        {
            // Closing here lets btnUpdate_Click call con.Open later in the same postback; opening
            // an already open OdbcConnection throws InvalidOperationException.
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }

            // An expiry date in the past plus no-cache makes the browser fetch the page again
            // instead of showing a stored copy.
            Response.Buffer = true;
            Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
            Response.Expires = 0;
            Response.CacheControl = "no-cache";
        }
    }

    /// <summary>
    /// Doubles single quotes so a value fits inside a single-quoted SQL literal, e.g. a'b becomes
    /// a''b. Null is returned unchanged. Values placed outside quotes, and column names, are not
    /// processed by it.
    /// </summary>
    private static string SqlEscape(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Binds the six dropdowns. Each gets a prompt at index 0, inserted after DataBind so the
    /// binding does not remove it.
    /// </summary>
    private void fillCombo()
    {
        Session["ErrorLocation"] = "Error in DistributorMaster.aspx.cs :fillCombo()";
        Session["ErrorPosition"] = "Before delete FillDropDown";
        string strSql = string.Empty;
        try
        {
            // Distributor not in  DistributorFileType 

            if (Request.QueryString["id"] == "")
            {
                strSql = "select distinct pdistributor.distributorId, pdistributor.distributor + ' ('+ ERPCODE + ')' as distributor from pdistributor where distributorid not in (select distinct distributorid from DistributorFileTypeSettings) order by distributor";
            }
            else
            {
                strSql = "select distinct pdistributor.distributorId, pdistributor.distributor + ' ('+ ERPCODE + ')' as distributor from pdistributor order by distributor";
            }


            DataSet ds = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);
            ddlDistributor.DataSource = ds;
            ddlDistributor.DataTextField = "distributor";
            ddlDistributor.DataValueField = "distributorId";
            ddlDistributor.DataBind();
            ddlDistributor.Items.Insert(0, "Select Distributor");
            // The other lists come from FileTypeMaster, filtered by groupId; Id is the stored
            // value and name is the shown text.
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
        catch (OdbcException ex)
        {
            exp.WriteToLog("DistributorMaster.aspx.cs :fillCombo()", ex.ToString());
        }
    }

    /// <summary>
    /// This method will read all the  nodes in the .XML file
    /// </summary>
    /// <param name="xnod"> XmlNode </param>
    /// <param name="intLevel"> Int32 : Level of the node</param>        
    private void AddWithChildren(XmlNode xnod, Int32 intLevel)
    {
        string stringOption = new string(' ', 2 * intLevel);

        // Only nodes that carry a Value, such as text, add an entry; element nodes have a null
        // Value. For example, <r><a>Distributors - Edit</a></r> adds just "Distributors - Edit".
        if (xnod.Value != null)
        {
            String nodeName;
            nodeName = xnod.Value;
            if (nodeName != null)
            {
                lbNodes.Items.Add(nodeName);
            }
        }

        if (xnod.NodeType == XmlNodeType.Element)
        {
            //Attributes:
            XmlNamedNodeMap mapAttributes;
            mapAttributes = xnod.Attributes;
            foreach (XmlNode xnodAttribute in mapAttributes)
            { }

            //Children:
            if (xnod.HasChildNodes)
            {
                XmlNode ndChild;
                // Walks child nodes depth-first in document order. intLevel grows by one for each
                // level but does not change what is added.
                for (ndChild = xnod.FirstChild; ndChild != null; ndChild = ndChild.NextSibling)
                {
                    AddWithChildren(ndChild, intLevel + 1);
                }
            }
        }
    }

    override protected void OnInit(EventArgs e)
    {
        // Button handlers are attached during Init, before ASP.NET raises postback click events.
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
    }


    #region Buttons

    /// <summary>
    /// Saves the form: it builds the file sequence, then inserts or updates
    /// DistributorFileTypeSettings and sets each column flag. It writes audit text and updates
    /// ClosingStockDistributors. On success it closes the pop-up through script.
    /// </summary>
    void btnUpdate_Click(object sender, System.EventArgs e)
    {
        string strSql = "";
        char IsDifferentialImport = '0';

        try
        {

            lblErrorMsg.Text = "";
            errLabel.Text = "";

            if (chkIsDifferentialImport.Checked)
            {
                IsDifferentialImport = '1';
            }
            else
            {
                IsDifferentialImport = '0';
            }

            System.Data.Odbc.OdbcCommand cmd = new System.Data.Odbc.OdbcCommand();
            cmd.Connection = con;
            // Page_Load already closed the connection in its finally block, so it is opened again
            // here.
            con.Open();

            // If neither option is selected, strNaming stays "", no codes are appended, but
            // cntFiles still counts the selected files.
            if (rbtlNamingConv.SelectedValue == "2")
            {
                strNaming = "2";
            }
            if (rbtlNamingConv.SelectedValue == "1")
            {
                strNaming = "1";
            }
            // For each of the nine positions, a selected i-th checkbox appends code i from the old
            // list (naming "1") or the full name (naming "2"). With items 0 and 2 selected and
            // naming "1", this gives "PR,IN," and cntFiles 2. chklFiles must have at least nine
            // items in this order.
            string[] strSeq = FileSequence.Split(',');
            string[] strSeqOld = FileSequenceOld.Split(',');
            for (int i = 0; i < strSeq.Length; i++)
            {
                if (chklFiles.Items[i].Selected)
                {
                    if (strNaming == "1")
                    {
                        strFileSequence = strFileSequence + strSeqOld[i].ToString() + ",";
                    }
                    if (strNaming == "2")
                    {
                        strFileSequence = strFileSequence + strSeq[i].ToString() + ",";
                    }
                    cntFiles = cntFiles + 1;
                }
            }


            // Empty ID means a new record. A missing ID (null) goes to the else branch instead.
            if ((Request.QueryString["ID"]) == "")
            {
                // Substring drops the trailing comma. With no file selected the string is empty
                // and Substring throws, so nothing is saved and the message appears in errLabel.
                // Voucherdate and SaleQuantity are fixed to 'true', and the checkbox states are
                // written as True/False text.
                strSql = "Insert Into DistributorFileTypeSettings (Distributorid, ModuleType, FileType, FileExtension, DateFormat, Period, Voucherdate, SaleQuantity, QtyType, namingConvension, NoOfFiles, FileSequence,DatePeriodKey,IsDifferentialImport,FileReceive,FileNotReceive)  Values ('" + SqlEscape(ddlDistributor.SelectedValue) + "','" + SqlEscape(ddlModuleType.SelectedValue) + "','" + SqlEscape(ddlFileType.SelectedValue) + "','" + SqlEscape(ddlFileExtension.SelectedValue) + "','" + SqlEscape(txtDateFormat.Text) + "','" + SqlEscape(ddlPeriod.SelectedValue) + "','true','true','" + SqlEscape(ddlQtyType.SelectedValue) + "','" + SqlEscape(rbtlNamingConv.SelectedValue) + "','" + cntFiles.ToString() + "','" + strFileSequence.Substring(0, strFileSequence.Length - 1) + "','" + SqlEscape(ddlDatePeriodKey.SelectedValue) + "'," + IsDifferentialImport + ",'" + ChkFileReceiveAlert.Checked + "','" + ChkFileNotReceiveAlert.Checked + "')";
                cmd.CommandText = strSql;
                cmd.ExecuteNonQuery();

                valuesAfterOperation = "Inserted Into DistributorFileTypeSettings values (" + ddlDistributor.SelectedValue + "," + ddlModuleType.SelectedValue + "," + ddlFileType.SelectedValue + "," + ddlFileExtension.SelectedValue + "," + txtDateFormat.Text + "," + ddlPeriod.SelectedValue + ",true,true," + ddlQtyType.SelectedValue + "," + rbtlNamingConv.SelectedValue + "," + cntFiles.ToString() + "," + FileSequence + "," + IsDifferentialImport + "," + ChkFileReceiveAlert.Checked + "," + ChkFileNotReceiveAlert.Checked + ") columns : ";

                for (int i = 0; i < chkLstColumns.Items.Count; i++)
                {
                    if (chkLstColumns.Items[i].Selected)
                    {
                        strSql = "UPDATE DistributorFileTypeSettings Set " + chkLstColumns.Items[i].Text + "='true' where DistributorId = '" + SqlEscape(ddlDistributor.SelectedValue) + "'";
                        cmd.CommandText = strSql;
                        cmd.ExecuteNonQuery();
                        valuesAfterOperation = valuesAfterOperation + chkLstColumns.Items[i].Text + "=true, ";
                    }
                    else
                    {
                        strSql = "UPDATE DistributorFileTypeSettings Set " + chkLstColumns.Items[i].Text + "='false' where DistributorId = '" + SqlEscape(ddlDistributor.SelectedValue) + "'";
                        cmd.CommandText = strSql;
                        cmd.ExecuteNonQuery();
                        valuesAfterOperation = valuesAfterOperation + chkLstColumns.Items[i].Text + "=false, ";
                    }
                }
                // The time uses a 12-hour hh with no AM/PM marker.
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            }
            else
            {
                OdbcCommand sCmd = new OdbcCommand("select Distributorid from DistributorFileTypeSettings where distributorid='" + SqlEscape(Request.QueryString["Id"]) + "'", con);

                string ExistsID = (string)sCmd.ExecuteScalar();

                if (ExistsID == "" || ExistsID == null)
                {
                    strSql = "Insert Into DistributorFileTypeSettings (Distributorid, ModuleType, FileType, FileExtension, DateFormat, Period, Voucherdate, SaleQuantity, QtyType, namingConvension, NoOfFiles, FileSequence, DatePeriodKey,IsDifferentialImport,FileReceive,FileNotReceive)  Values ('" + SqlEscape(ddlDistributor.SelectedValue) + "','" + SqlEscape(ddlModuleType.SelectedValue) + "','" + SqlEscape(ddlFileType.SelectedValue) + "','" + SqlEscape(ddlFileExtension.SelectedValue) + "','" + SqlEscape(txtDateFormat.Text) + "','" + SqlEscape(ddlPeriod.SelectedValue) + "','true','true','" + SqlEscape(ddlQtyType.SelectedValue) + "','" + SqlEscape(rbtlNamingConv.SelectedValue) + "','" + cntFiles.ToString() + "','" + strFileSequence.Substring(0, strFileSequence.Length - 1) + "','" + SqlEscape(ddlDatePeriodKey.SelectedValue) + "','" + IsDifferentialImport + "','" + ChkFileReceiveAlert.Checked + "','" + ChkFileNotReceiveAlert.Checked + "')";
                    cmd.CommandText = strSql;
                    cmd.ExecuteNonQuery();

                    valuesAfterOperation = "Inserted Into DistributorFileTypeSettings values (" + ddlDistributor.SelectedValue + "," + ddlModuleType.SelectedValue + "," + ddlFileType.SelectedValue + "," + ddlFileExtension.SelectedValue + "," + txtDateFormat.Text + "," + ddlPeriod.SelectedValue + ",true,true," + ddlQtyType.SelectedValue + "," + rbtlNamingConv.SelectedValue + "," + cntFiles.ToString() + "," + FileSequence + "," + Convert.ToString(ddlDatePeriodKey.SelectedValue) + "," + IsDifferentialImport + "," + ChkFileReceiveAlert.Checked + "," + ChkFileNotReceiveAlert.Checked + " ) columns : ";

                    for (int i = 0; i < chkLstColumns.Items.Count; i++)
                    {
                        if (chkLstColumns.Items[i].Selected)
                        {
                            strSql = "UPDATE DistributorFileTypeSettings Set " + chkLstColumns.Items[i].Text + "='true' where DistributorId = '" + SqlEscape(ddlDistributor.SelectedValue) + "'";
                            cmd.CommandText = strSql;
                            cmd.ExecuteNonQuery();
                            valuesAfterOperation = valuesAfterOperation + chkLstColumns.Items[i].Text + "=true, ";
                        }
                        else
                        {
                            strSql = "UPDATE DistributorFileTypeSettings Set " + chkLstColumns.Items[i].Text + "='false' where DistributorId = '" + SqlEscape(ddlDistributor.SelectedValue) + "'";
                            cmd.CommandText = strSql;
                            cmd.ExecuteNonQuery();
                            valuesAfterOperation = valuesAfterOperation + chkLstColumns.Items[i].Text + "=false, ";
                        }
                    }
                }
                else
                {
                    // Matches the row by the query-string ID held in uid; the flag updates below
                    // match by the dropdown value.
                    strSql = "UPDATE DistributorFileTypeSettings Set ModuleType='" + SqlEscape(ddlModuleType.SelectedValue) + "',FileType= '" + SqlEscape(ddlFileType.SelectedValue) + "',Period='" + SqlEscape(ddlPeriod.SelectedValue) + "',QtyType= '" + SqlEscape(ddlQtyType.SelectedValue) + "',FileExtension= '" + SqlEscape(ddlFileExtension.SelectedValue) + "',NamingConvension= '" + SqlEscape(rbtlNamingConv.SelectedValue) + "',FileSequence= '" + strFileSequence.Substring(0, strFileSequence.Length - 1) + "',DateFormat= '" + SqlEscape(txtDateFormat.Text) + "',NoOfFiles= '" + cntFiles.ToString() + "',DatePeriodKey= '" + SqlEscape(ddlDatePeriodKey.SelectedValue) + "' , IsDifferentialImport=" + IsDifferentialImport + ",FileReceive='" + ChkFileReceiveAlert.Checked + "',FileNotReceive='" + ChkFileNotReceiveAlert.Checked + "' where Distributorid='" + SqlEscape(uid) + "'";
                    cmd.CommandText = strSql;
                    cmd.ExecuteNonQuery();
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    valuesAfterOperation = "After Update DistributorFileTypeSettings " + "ModuleType=" + ddlModuleType.SelectedItem.ToString() + ",FileType= " + ddlFileType.SelectedItem.ToString() + ",Period=" + ddlPeriod.SelectedItem.ToString() + ",QtyType= " + ddlQtyType.SelectedValue + ",FileExtension= " + ddlFileExtension.SelectedValue + ",DatePeriodKey=" + ddlDatePeriodKey.SelectedItem.ToString() + ",IsDifferentialImport=" + IsDifferentialImport + ",FileReceive='" + ChkFileReceiveAlert.Checked + "',FileNotReceive='" + ChkFileNotReceiveAlert.Checked + "' where Distributorid=" + ddlDistributor.SelectedItem.ToString() + " columns : ";

                    for (int i = 0; i < chkLstColumns.Items.Count; i++)
                    {
                        if (chkLstColumns.Items[i].Selected)
                        {
                            strSql = "UPDATE DistributorFileTypeSettings Set " + chkLstColumns.Items[i].Text + "='true' where DistributorId = '" + SqlEscape(ddlDistributor.SelectedValue) + "'";
                            cmd.CommandText = strSql;
                            cmd.ExecuteNonQuery();
                            valuesAfterOperation = valuesAfterOperation + chkLstColumns.Items[i].Text + "=true, ";
                        }
                        else
                        {
                            strSql = "UPDATE DistributorFileTypeSettings Set " + chkLstColumns.Items[i].Text + "='false' where DistributorId = '" + SqlEscape(ddlDistributor.SelectedValue) + "'";
                            cmd.CommandText = strSql;
                            cmd.ExecuteNonQuery();
                            valuesAfterOperation = valuesAfterOperation + chkLstColumns.Items[i].Text + "=false, ";
                        }
                    }
                }
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

            }

            //Insert into ClosingStockdistributors
            if (chkIsPostClosingStock.Checked)
            {
                string _Distributor = dmGen.ReturnScaler(strConn, " select Distributorid from ClosingStockDistributors where Distributorid='" + SqlEscape(ddlDistributor.SelectedValue) + "'");

                if (string.IsNullOrEmpty(_Distributor))
                {
                    strSql = "Insert Into ClosingStockDistributors (Distributorid, InsertedDate,IsCompanyPurchase,IsTPWisePosting)  Values ('" + SqlEscape(ddlDistributor.SelectedValue) + "','" + DateTime.Now.Date.ToString("dd/MMM/yyyy") + "','" + chkIsCompanyPurchase.Checked.ToString() + "','" + chkIsTPWisePosting.Checked.ToString() + "')";
                    cmd.CommandText = strSql;
                    cmd.ExecuteNonQuery();
                    valuesAfterOperation = valuesAfterOperation + " Inserted Into ClosingStockDistributors values (" + ddlDistributor.SelectedValue + "," + DateTime.Now.Date + ")  ";
                }
                else
                {
                    strSql = "update ClosingStockDistributors set IsCompanyPurchase = '" + chkIsCompanyPurchase.Checked.ToString() + "',  IsTPWisePosting = '" + chkIsTPWisePosting.Checked.ToString() + "' where distributorid='" + SqlEscape(ddlDistributor.SelectedValue) + "'";
                    cmd.CommandText = strSql;
                    cmd.ExecuteNonQuery();
                    valuesAfterOperation = valuesAfterOperation + " Update Into ClosingStockDistributors IsCompanyPurchase = '" + chkIsCompanyPurchase.Checked.ToString() + "',  IsTPWisePosting = '" + chkIsTPWisePosting.Checked.ToString() + "'  ";
                }
            }
            else
            {
                string IsExsit = dmGen.ReturnScaler(strConn, " select Distributorid from ClosingStockDistributors where Distributorid='" + SqlEscape(ddlDistributor.SelectedValue) + "'");

                if (!string.IsNullOrEmpty(IsExsit))
                {
                    strSql = "Delete ClosingStockDistributors where Distributorid= '" + SqlEscape(ddlDistributor.SelectedValue) + "'";
                    cmd.CommandText = strSql;
                    cmd.ExecuteNonQuery();
                    valuesAfterOperation = valuesAfterOperation + " Delete ClosingStockDistributors where Distributorid=" + ddlDistributor.SelectedValue + "  ";
                }
            }

            con.Close();

            // Removing the stored before-values stops a later save from logging stale text.
            Session.Remove("valuesBeforeOperation");
        }
        catch (Exception ex)
        {
            // A non-empty errLabel keeps the pop-up open and shows the message, because the
            // closing scripts below run only when errLabel is empty.
            errLabel.Text = ex.Message;
        }

        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
            if (errLabel.Text == "")
            {
                // These scripts click the opener's btnCancel and btnSelectedRecord, which
                // refreshes the caller, and then close this window. They need an opener page that
                // has elements with those ids.
                Response.Write("<script language='javascript' type='text/javascript'> { window.opener.document.getElementById('btnCancel').click(); }</script>");
                Response.Write("<script language='javascript' type='text/javascript'> { window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
            }

        }
    }

    void btnCancel_Click(object Sender, System.EventArgs e)
    {
        // Closes the pop-up without saving and drops the before-values kept for the audit log.
        Response.Write("<script language='javascript'> {self.close();} </script>");
        Session.Remove("valuesBeforeOperation");
    }

    private void GetScript(string contents)
    {
        // Writes inline script that opens a blank 400x200 window and then points it at the given
        // URL.
        string strScript = "<Script language=javascript>" + "mywin=window.open('','_blank','status=no,location=center,scrollbars=1,width=400,height=200,left=280,top=220');" + "mywin.location.href='" + contents + "';" + "mywin.focus();" + "</script>";
        Response.Write(strScript);
    }

    private void btnAddBranch_Click(System.Object sender, System.EventArgs e)
    {
        // Opens AddNew.aspx for the BRANCH group with an empty ID, i.e. in add mode.
        string contentURL = "AddNew.aspx?Group=BRANCH&ID=";
        GetScript(contentURL);
    }

    private void btnAddArea_Click(System.Object sender, System.EventArgs e)
    {
        // Opens AddNewArea.aspx for the AREA group with an empty ID.
        string contentURL = "AddNewArea.aspx?Group=AREA&ID=";
        GetScript(contentURL);
    }
    #endregion

    protected void btnAddArea_Click1(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Applies two selection rules to the column list: Chalan and Chalandate can be chosen only
    /// while VOUCHER is selected, and Brand and Item cannot both be selected.
    /// </summary>
    protected void chkLstColumns_SelectedIndexChanged(object sender, EventArgs e)
    {
        errLabel.Text = "";
        bool bnrd = false, itm = false, vch = false;
        List<string> strSelectedItems = new List<string>();
        foreach (ListItem item in chkLstColumns.Items)
        {
            if (item.Selected)
            {
                if (item.Value.ToUpper() == "BRAND")
                {
                    bnrd = true;
                }
                if (item.Value.ToUpper() == "ITEM")
                {
                    itm = true;
                }
                if (item.Value.ToUpper() == "VOUCHER")
                {
                    vch = true;
                }

            }
        }

        // While VOUCHER is selected, the two Chalan items become selectable. Otherwise they are
        // disabled and also unticked, so they cannot be saved as true without VOUCHER.
        if (vch)
        {
            foreach (ListItem item in chkLstColumns.Items)
            {
                if (item.Value.ToUpper() == "CHALAN")
                {
                    item.Enabled = true;
                }
                if (item.Value.ToUpper() == "CHALANDATE")
                {
                    item.Enabled = true;
                }
            }
        }
        else
        {
            foreach (ListItem item in chkLstColumns.Items)
            {
                if (item.Value.ToUpper() == "CHALAN")
                {
                    item.Enabled = false;
                    item.Selected = false;
                }
                if (item.Value.ToUpper() == "CHALANDATE")
                {
                    item.Enabled = false;
                    item.Selected = false;
                }
            }
        }

        // With both BRAND and ITEM ticked, an error shows and Update is disabled. Page_Load runs
        // before this handler and re-enables the button on every permitted request, so the block
        // lasts only while both stay selected.
        if (bnrd)
        {
            if (itm)
            {
                errLabel.Text = "Select either Brand or Item";
                btnUpdate.Enabled = false;
            }
        }
    }
}

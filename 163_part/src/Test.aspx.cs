/*
 * Builds a CSV scheme template for download on a Web Forms page. On first load it fills the brand
 * list and sets both dates to today. The scheme button sends the login, dates, area, brand list
 * and applicability to a stored procedure and binds the returned schemes as checkboxes. The
 * download button collects the checked scheme ids, and DownloadTemplate turns each one into a row
 * whose columns come from a template definition held in the database. CreateCSV writes that table
 * beside the page, and a startup script opens it in a new window.
 */
using System;
using System.Data;
using System.Configuration;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class DownloadSchemeTemplate : System.Web.UI.Page
{
    #region Controls

    /// <summary>
    /// Logging helper: every catch block here hands its exception text to exp.WriteToLog.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// Runs every query on this page against the ConnectionString app setting and returns a
    /// DataSet; callers read its first table.
    /// </summary>
    GenClass genClass = new GenClass();

    /// <summary>
    /// Shared query buffer that btnScheme_Click and DownloadTemplate overwrite before each call.
    /// LoadBrand declares its own local of the same name instead.
    /// </summary>
    string strQuery = string.Empty;
    /// <summary>
    /// Filled from Session on each scheme search. The page object is rebuilt for every request, so
    /// this value does not carry over between postbacks.
    /// </summary>
    string strLoginId = string.Empty;

    #endregion

    #region Page Events
    /// <summary>
    /// Sets up the filter controls once, on the first GET. Postbacks keep the user's entries
    /// through view state. Exceptions are only logged; no message reaches the user here.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (!this.Page.IsPostBack)
            {
                // The area name field becomes read-only in the browser, so it is filled by client
                // script, which also sets the hidden txtAreaID. btnScheme_Click uses that id only
                // when this field is non-blank.
                txtAreaName.Attributes.Add("readonly", "readonly");
                // Client-side select-all for the scheme checkbox list; the function lives in the
                // page markup.
                chkAllScheme.Attributes["onclick"] = "checkAllScheme();";

                LoadBrand();

                // The dd-MMM-yyyy text (for example 05-Mar-2024) is what btnScheme_Click passes to
                // the procedure as the date range. btReset_Click writes the same format.
                txtFromDate.Text = System.DateTime.Now.ToString("dd-MMM-yyyy");
                txtToDate.Text = System.DateTime.Now.ToString("dd-MMM-yyyy");
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DownloadSchemeTemplate.aspx.cs :Page_Load()", ex.ToString());
        }
    }

    #endregion
    #region Methods
    /// <summary>
    /// Binds the multi-select brand list to distinct BrandId/Brand pairs sorted by name. On failure
    /// it logs the error and shows a message instead of throwing, so the page still renders.
    /// </summary>
    protected void LoadBrand()
    {
        string strQuery = string.Empty;
        try
        {
            strQuery = "select distinct BrandId as Id,Brand as Name from Pitem order by Name";
            // FillCombo's DataSet is bound directly, and the Id and Name aliases in the query must
            // match the DataValueField and DataTextField below.
            lstBrand.DataSource = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            lstBrand.DataTextField = "Name";
            lstBrand.DataValueField = "Id";
            lstBrand.DataBind();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DownloadSchemeTemplate : LoadBrand", ex.ToString());
            lblErrorMsg.Text = "Error while loading Brand.";
        }
    }
    #endregion

    /// <summary>
    /// Runs the scheme search and binds the results to chkScheme. The download checkbox, list and
    /// button are shown only when rows come back. On any exception it logs and shows a generic
    /// message, and the earlier visibility is left as it was.
    /// </summary>
    protected void btnScheme_Click(object sender, EventArgs e)
    {
        string strBrandId = string.Empty;

        try
        {
            lblErrorMsg.Text = string.Empty;
            // The cast gives null if the session has no LoginId. The query below turns that into
            // an empty string.
            strLoginId = (string)Session["LoginId"];
            string strAreaID = "";
            // A stale hidden area id is ignored unless an area name is shown; an empty name means
            // the procedure receives an empty area string.
            if (txtAreaName.Text.Trim() != "")
            {
                strAreaID = txtAreaID.Text;
            }
            // Builds a comma list of quoted brand ids. Selecting 10 and 12 gives '10','12', (with
            // a trailing comma); a value a'b is written as 'a''b'.
            foreach (ListItem item in lstBrand.Items)
            {
                if (item.Selected == true)
                {
                    strBrandId += "'" + item.Value.Replace("'", "''").Replace("\"", "\"\"") + "',";
                }
            }
            // Drops the trailing comma. With no brands selected the string stays empty.
            if (strBrandId.Length > 0)
                strBrandId = strBrandId.Substring(0, strBrandId.Length - 1);
            // Wraps the list in double quotes: "'10','12'". The SET QUOTED_IDENTIFIER OFF prefix
            // below makes SQL Server read double-quoted text as a string literal, so the procedure
            // receives the whole single-quoted list as one parameter. No selection gives "", an
            // empty string.
            strBrandId = "\"" + strBrandId + "\"";

            // The procedure takes eight positional arguments in this order: login, empty, from
            // date, to date, area id, empty, brand list, applicability. Each single-quoted value
            // has its quotes doubled so the text stays inside its literal.
            strQuery = "SET QUOTED_IDENTIFIER OFF EXEC prLoadScheme '" + (strLoginId ?? "").Replace("'", "''") +
                "','','" + txtFromDate.Text.Replace("'", "''") +
                "','" + txtToDate.Text.Replace("'", "''") +
                "','" + strAreaID.Replace("'", "''") +
                "','',"+ strBrandId +",'"+ (rblSchemeApplicable.SelectedValue ?? "").Replace("'", "''") + "'";

            // The procedure's first result set must supply Id and Name columns for the binding
            // below.
            DataSet dsScheme = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

            chkScheme.DataSource = dsScheme.Tables[0];
            chkScheme.DataTextField = "Name";
            chkScheme.DataValueField = "Id";
            chkScheme.DataBind();
            // The controls are shown only for a non-empty first table. The select-all box is
            // unchecked either way, so a new list never starts out all selected.
            if (dsScheme.Tables.Count > 0 && dsScheme.Tables[0].Rows.Count > 0)
            {
                chkAllScheme.Visible = true;
                chkAllScheme.Checked = false;
                chkScheme.Visible = true;
                btnDownload.Visible = true;
            }
            else
            {
                chkAllScheme.Visible = false;
                chkAllScheme.Checked = false;
                chkScheme.Visible = false;
                btnDownload.Visible = false;
                lblErrorMsg.Text = "No schemes found for selected criteria.";
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DownloadSchemeTemplate : btnScheme_Click", ex.ToString());
            lblErrorMsg.Text = "Error while loading Scheme.";
        }
    }

    /// <summary>
    /// Restores the filter to its first-load state and hides the scheme list and download button.
    /// The applicability radio list is set to its second item (index 1), which is not necessarily
    /// its markup default.
    /// </summary>
    protected void btReset_Click(object sender, EventArgs e)
    {
        chkAllScheme.Visible = false;
        chkAllScheme.Checked = false;
        chkScheme.Visible = false;
        btnDownload.Visible = false;

        txtFromDate.Text = System.DateTime.Now.ToString("dd-MMM-yyyy");
        txtToDate.Text = System.DateTime.Now.ToString("dd-MMM-yyyy");
        // Rebinding replaces the brand list with fresh data from the database.
        LoadBrand();
        rblSchemeApplicable.SelectedIndex = 1;
        txtAreaName.Text = string.Empty;
        txtAreaID.Text = string.Empty;
        lblErrorMsg.Text = string.Empty;
    }

    /// <summary>
    /// Collects the ticked schemes and hands them to DownloadTemplate. An empty selection stops
    /// here with a prompt, so DownloadTemplate never runs without ids.
    /// </summary>
    protected void btnDownload_Click(object sender, EventArgs e)
    {
        lblErrorMsg.Text = string.Empty;

        DataTable dtSchemeId = new DataTable();
        // A single column named ScheemId; DownloadTemplate reads it by position (column 0), not by
        // name.
        dtSchemeId.Columns.Add("ScheemId");


        foreach (ListItem item in chkScheme.Items)
        {
            if (item.Selected == true)
            {
                dtSchemeId.Rows.Add(item.Value);
            }
        }

        if (dtSchemeId.Rows.Count == 0)
        {
            lblErrorMsg.Text = "Please select scheme.";
            return;
        }

        // A false result means an exception was logged inside DownloadTemplate, and no file or
        // popup was produced for this click.
        bool IsCreate = this.DownloadTemplate(dtSchemeId);

        if (IsCreate == true)
        {
            lblErrorMsg.Text = "Scheme template created succesfully.";
        }
        else
        {
            lblErrorMsg.Text = "Error while creating scheme template.";
        }

    }

    /// <summary>
    /// Produces one CSV row per scheme id. Column names, their order and their sources come from
    /// the template detail rows, read once. Each scheme's master and slab rows are read once, and
    /// its detail rows are queried per template column. The finished table goes to CreateCSV, and a
    /// popup script is registered to open the file. Returns false on any exception, with no partial
    /// file announced to the user.
    /// </summary>
    protected bool DownloadTemplate(DataTable dtSchemeId)
    {
        DataSet dsTemplateColumns = new DataSet();
        DataTable dtTemplate = new DataTable();
        DataRow drtemp = null;
        string strArea = string.Empty;
        string strcolumnname = string.Empty;
        string RowReportingControlId = string.Empty;
        string RowReportingControllValue1 = string.Empty;
        string RowControlId = string.Empty;
        string RowControlIdValue = string.Empty;
        string RowControllValue = string.Empty;
        string RowControllValue1 = string.Empty;
        string columnname = string.Empty;
        // Stays true unless the catch block runs. An empty id table also returns true but writes
        // nothing.
        bool Result = true;
        DataSet dsSchemeMast = new DataSet();
        DataSet dsSchemeDetl = new DataSet();
        DataSet dsSchemeSlb = new DataSet();
        string strSchemeId = string.Empty;


        try
        {
            if (dtSchemeId.Rows.Count > 0)
            {
                // Picks the visible column definitions of every template whose base table is
                // SchemeMaster and whose IsUpdate flag is 0, ordered by Sequence. Each row carries
                // ColumnName, BaseTable, BaseTableColumn and GroupId, which drive the mapping
                // below.
                strQuery = "select * from SelsalixTemplateDetails where TemplateMasterId in(select TemplateMasterId from zylemtemplatedetails,SelsalixTemplateMaster  where zylemtemplatedetails.TemplateMasterId =SelsalixTemplateMaster.Id and  BaseTable ='SchemeMaster' and IsUpdate = 0) and Visible=1 order by Sequence";
                dsTemplateColumns = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

                // Sequence order here becomes the CSV header order. Duplicate ColumnName values
                // would make Columns.Add throw, and the catch below would turn that into a false
                // result.
                for (int j = 0; j < dsTemplateColumns.Tables[0].Rows.Count; j++)
                {
                    dtTemplate.Columns.Add(dsTemplateColumns.Tables[0].Rows[j]["ColumnName"].ToString());
                }

                for (int i = 0; i < dtSchemeId.Rows.Count; i++)
                {
                    // The id has its single quotes doubled before it goes into the quoted literals
                    // of the scheme queries.
                    strSchemeId = dtSchemeId.Rows[i][0].ToString().Replace("'", "''");
                    strQuery = "select * from SchemeMaster where id ='" + strSchemeId + "'";
                    dsSchemeMast = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

                    strQuery = "select * from SchemeSlabs where SchemeId ='" + strSchemeId + "'";
                    dsSchemeSlb = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

                    // The new row starts with every template column empty. Cells that no branch
                    // fills are written as empty fields.
                    drtemp = dtTemplate.NewRow();

                    for (int j = 0; j < dsTemplateColumns.Tables[0].Rows.Count; j++)
                    {
                        columnname = dsTemplateColumns.Tables[0].Rows[j]["ColumnName"].ToString();
                        RowReportingControlId = dsTemplateColumns.Tables[0].Rows[j]["BaseTableColumn"].ToString();

                        // BaseTable picks the source: SchemeMaster (one row per scheme),
                        // SchemeDetails (queried per group) or SchemeSlabs (many rows joined with
                        // |). BaseTable values not handled here leave the cell empty.
                        if (dsTemplateColumns.Tables[0].Rows[j]["BaseTable"].ToString().ToUpper() == "SCHEMEMASTER")
                        {
                            // Only the first master row is read. If the id has no SchemeMaster
                            // row, Rows[0] throws, and the whole export returns false.
                            if (dsSchemeMast.Tables.Count >0 && dsSchemeMast.Tables[0].Columns.Contains(RowReportingControlId))
                            {
                                // The area value is stored as a comma list of quoted integers. It
                                // is rewritten with | separators; for example '3','7' becomes 3|7.
                                // A part that is not an integer makes Convert.ToInt32 throw.
                                if (RowReportingControlId.ToUpper() == "SCHEMEAREA")
                                {
                                    if ((dsSchemeMast.Tables[0].Rows[0][RowReportingControlId].ToString()).Contains(","))
                                    {
                                        string[] strArray = (dsSchemeMast.Tables[0].Rows[0][RowReportingControlId].ToString()).Split(',');
                                        strArea = string.Empty;
                                        for (int z = 0; z < strArray.Length; z++)
                                        {
                                            strArea += Convert.ToInt32(strArray[z].ToString().Replace("'", "")) + "|";
                                        }
                                        if (strArea.Length > 0)
                                        {
                                            strArea = strArea.Substring(0, strArea.Length - 1);
                                        }
                                        drtemp[columnname] = strArea;
                                    }
                                    else
                                    {
                                        // The single-area case: '5' becomes 5. The comma
                                        // replacement cannot apply here, because this branch only
                                        // runs when there is no comma.
                                        drtemp[columnname] = Convert.ToInt32(dsSchemeMast.Tables[0].Rows[0][RowReportingControlId].ToString().Replace(",", "|").Replace("'", ""));
                                    }
                                }
                                else if (RowReportingControlId.ToUpper() == "FROMDATE" || RowReportingControlId.ToUpper() == "TODATE")
                                {
                                    // Dates are parsed from the stored text and rewritten as
                                    // dd/MMM/yyyy, for example 05/Mar/2024. This differs from the
                                    // dd-MMM-yyyy used in the filter boxes.
                                    drtemp[columnname] = Convert.ToDateTime(dsSchemeMast.Tables[0].Rows[0][RowReportingControlId].ToString()).ToString("dd/MMM/yyyy");
                                }
                                else if (dsSchemeMast.Tables[0].Rows[0][RowReportingControlId].ToString().ToUpper() == "FALSE")
                                {
                                    // Columns whose text is False or True (as bit columns print)
                                    // are exported as 0 and 1. This is tested on the value, not
                                    // the column type, so a text column holding true is also
                                    // converted.
                                    drtemp[columnname] = "0";
                                }
                                else if (dsSchemeMast.Tables[0].Rows[0][RowReportingControlId].ToString().ToUpper() == "TRUE")
                                {
                                    drtemp[columnname] = "1";
                                }
                                else
                                {
                                    // Every other master column is copied as its ToString text;
                                    // DBNull becomes an empty string.
                                    drtemp[columnname] = dsSchemeMast.Tables[0].Rows[0][RowReportingControlId].ToString();
                                }
                            }
                        }
                        else if (dsTemplateColumns.Tables[0].Rows[j]["BaseTable"].ToString().ToUpper() == "SCHEMEDETAILS")
                        {
                            // Item Classification
                            if (dsTemplateColumns.Tables[0].Rows[j]["GroupId"].ToString().ToUpper() == "ITEMCLASSIFICATION")
                            {
                                // Finds the scheme's classification rows whose control id is a
                                // group marked as applicable to ITEM. The four direct control ids
                                // are excluded because the branches below handle them separately.
                                strQuery = "select * from SCHEMEDETAILS,GROUPAPPLICABILITY where SCHEMEDETAILS.ControlId = GROUPAPPLICABILITY.GroupId and Applicable ='ITEM' and SchemeId ='" + strSchemeId + "' and ControlId not in('ITEM','DISTRIBUTOR','CUSTOMER','CONTRIBUTIONITEM')";
                                dsSchemeDetl = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                                // Only dsSchemeDetl's row count limits the loop below; the
                                // Tables.Count test is on the master set.
                                if (dsSchemeMast.Tables.Count > 0 && dsSchemeDetl.Tables[0].Rows.Count > 0)
                                {
                                    // The classification group maps to two CSV columns: one
                                    // listing the control ids and one listing their values. They
                                    // are found by BaseTableColumn, not by the current columnname.
                                    // So this block runs again for each template row in the group,
                                    // and each pass writes the same two cells.
                                    DataRow[] drctrlId = dsTemplateColumns.Tables[0].Select("GroupId = 'ITEMCLASSIFICATION' and BaseTableColumn='ControlId'");
                                    if (drctrlId.Length > 0)
                                    {
                                        RowControlId = drctrlId[0]["ColumnName"].ToString();

                                        // Assumes the template also defines the ControlValue
                                        // column for this group; otherwise indexing [0] throws,
                                        // and the export returns false.
                                        DataRow[] drcntrlvalue = dsTemplateColumns.Tables[0].Select("GroupId = 'ITEMCLASSIFICATION' and BaseTableColumn='ControlValue'");
                                        RowControllValue = drcntrlvalue[0]["ColumnName"].ToString();
                                        RowControlIdValue = "";
                                        RowControllValue1 = "";

                                        // Id and value lists are built in step, so position n of
                                        // one matches position n of the other. With rows (BRAND,
                                        // '4','9') and (CATEGORY, '2'), the ids become
                                        // BRAND|CATEGORY and the values become 4<>9|2.
                                        for (int k = 0; k < dsSchemeDetl.Tables[0].Rows.Count; k++)
                                        {
                                            RowControlIdValue += dsSchemeDetl.Tables[0].Rows[k]["ControlId"].ToString() + "|";
                                            if ((dsSchemeDetl.Tables[0].Rows[k]["ControlValue"].ToString()).Contains(","))
                                            {
                                                string[] strArray1 = (dsSchemeDetl.Tables[0].Rows[k]["ControlValue"].ToString()).Split(',');
                                                strArea = string.Empty;
                                                for (int z = 0; z < strArray1.Length; z++)
                                                {
                                                    // Within one control, values are joined with <>,
                                                    // because | already separates controls.
                                                    strArea += Convert.ToInt32(strArray1[z].ToString().Replace("'", "")) + "<>";
                                                }
                                                if (strArea.Length > 0)
                                                {
                                                    // Removes the final two-character <> separator.
                                                    strArea = strArea.Substring(0, strArea.Length - 2);
                                                }
                                                RowControllValue1 += strArea + "|";
                                            }
                                            else
                                            {
                                                RowControllValue1 += Convert.ToInt32(dsSchemeDetl.Tables[0].Rows[k]["ControlValue"].ToString().Replace(",", "<>").Replace("'", "")) + "|";
                                            }
                                        }
                                        // Both lists have one entry per row, so a non-empty value
                                        // list means the id list is non-empty too. Each loses its
                                        // trailing |.
                                        if (RowControllValue1.Length > 0)
                                        {
                                            RowControlIdValue = RowControlIdValue.Substring(0, RowControlIdValue.Length - 1);
                                            RowControllValue1 = RowControllValue1.Substring(0, RowControllValue1.Length - 1);
                                            drtemp[RowControlId] = RowControlIdValue;
                                            drtemp[RowControllValue] = RowControllValue1;
                                        }
                                    }

                                }
                            }

                            // Customer Classification
                            if (dsTemplateColumns.Tables[0].Rows[j]["GroupId"].ToString().ToUpper() == "CUSTOMERCLASSIFICATION")
                            {
                                // Same two-column build as the item classification above, for
                                // groups applicable to CUSTOMER, with no control ids excluded. For
                                // example, rows (CHANNEL, '1','5') give CHANNEL and 1<>5.
                                strQuery = "select * from SCHEMEDETAILS,GROUPAPPLICABILITY where SCHEMEDETAILS.ControlId = GROUPAPPLICABILITY.GroupId and Applicable ='CUSTOMER' and SchemeId ='" + strSchemeId + "'";
                                dsSchemeDetl = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                                if (dsSchemeDetl.Tables.Count > 0 && dsSchemeDetl.Tables[0].Rows.Count > 0)
                                {
                                    DataRow[] drctrlId = dsTemplateColumns.Tables[0].Select("GroupId = 'CUSTOMERCLASSIFICATION' and BaseTableColumn='ControlId'");
                                    if (drctrlId.Length > 0)
                                    {
                                        RowControlId = drctrlId[0]["ColumnName"].ToString();

                                        DataRow[] drcntrlvalue = dsTemplateColumns.Tables[0].Select("GroupId = 'CUSTOMERCLASSIFICATION' and BaseTableColumn='ControlValue'");
                                        RowControllValue = drcntrlvalue[0]["ColumnName"].ToString();
                                        RowControlIdValue = "";
                                        RowControllValue1 = "";

                                        for (int k = 0; k < dsSchemeDetl.Tables[0].Rows.Count; k++)
                                        {
                                            RowControlIdValue += dsSchemeDetl.Tables[0].Rows[k]["ControlId"].ToString() + "|";
                                            if ((dsSchemeDetl.Tables[0].Rows[k]["ControlValue"].ToString()).Contains(","))
                                            {
                                                string[] strArray1 = (dsSchemeDetl.Tables[0].Rows[k]["ControlValue"].ToString()).Split(',');
                                                strArea = string.Empty;
                                                for (int z = 0; z < strArray1.Length; z++)
                                                {
                                                    strArea += Convert.ToInt32(strArray1[z].ToString().Replace("'", "")) + "<>";
                                                }
                                                if (strArea.Length > 0)
                                                {
                                                    strArea = strArea.Substring(0, strArea.Length - 2);
                                                }
                                                RowControllValue1 += strArea + "|";
                                            }
                                            else
                                            {
                                                RowControllValue1 += Convert.ToInt32(dsSchemeDetl.Tables[0].Rows[k]["ControlValue"].ToString().Replace(",", "<>").Replace("'", "")) + "|";
                                            }
                                        }
                                        if (RowControllValue1.Length > 0)
                                        {
                                            RowControlIdValue = RowControlIdValue.Substring(0, RowControlIdValue.Length - 1);
                                            RowControllValue1 = RowControllValue1.Substring(0, RowControllValue1.Length - 1);
                                            drtemp[RowControlId] = RowControlIdValue;
                                            drtemp[RowControllValue] = RowControllValue1;
                                        }
                                    }

                                }
                            }

                            //Item
                            if (dsTemplateColumns.Tables[0].Rows[j]["GroupId"].ToString().ToUpper() == "ITEM")
                            {
                                // A direct item list is kept as a single SchemeDetails row. Only
                                // its first row is read, and its quoted comma list becomes
                                // |-joined integers in this column, for example '11','12' to
                                // 11|12.
                                strQuery = "select * from SCHEMEDETAILS where ControlId ='ITEM' and SchemeId ='" + strSchemeId + "'";
                                dsSchemeDetl = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                                if (dsSchemeDetl.Tables.Count > 0 && dsSchemeDetl.Tables[0].Rows.Count > 0)
                                {
                                    if ((dsSchemeDetl.Tables[0].Rows[0]["ControlValue"].ToString()).Contains(","))
                                    {
                                        string[] strArray = (dsSchemeDetl.Tables[0].Rows[0]["ControlValue"].ToString()).Split(',');
                                        strArea = string.Empty;
                                        for (int z = 0; z < strArray.Length; z++)
                                        {
                                            strArea += Convert.ToInt32(strArray[z].ToString().Replace("'", "")) + "|";
                                        }
                                        if (strArea.Length > 0)
                                        {
                                            strArea = strArea.Substring(0, strArea.Length - 1);
                                        }
                                        drtemp[columnname] = strArea;
                                    }
                                    else
                                    {
                                        // A single value such as '11' is written as the integer
                                        // 11.
                                        drtemp[columnname] = Convert.ToInt32(dsSchemeDetl.Tables[0].Rows[0]["ControlValue"].ToString().Replace(",", "|").Replace("'", ""));
                                    }
                                }
                            }

                            // Customer
                            if (dsTemplateColumns.Tables[0].Rows[j]["GroupId"].ToString().ToUpper() == "CUSTOMER")
                            {
                                // Customer list, converted the same way as the item list above:
                                // first detail row, quotes stripped, | separators.
                                strQuery = "select * from SCHEMEDETAILS where ControlId ='CUSTOMER' and SchemeId ='" + strSchemeId + "'";
                                dsSchemeDetl = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                                if (dsSchemeDetl.Tables.Count > 0 && dsSchemeDetl.Tables[0].Rows.Count > 0)
                                {
                                    if ((dsSchemeDetl.Tables[0].Rows[0]["ControlValue"].ToString()).Contains(","))
                                    {
                                        string[] strArray = (dsSchemeDetl.Tables[0].Rows[0]["ControlValue"].ToString()).Split(',');
                                        strArea = string.Empty;
                                        for (int z = 0; z < strArray.Length; z++)
                                        {
                                            strArea += Convert.ToInt32(strArray[z].ToString().Replace("'", "")) + "|";
                                        }
                                        if (strArea.Length > 0)
                                        {
                                            strArea = strArea.Substring(0, strArea.Length - 1);
                                        }
                                        drtemp[columnname] = strArea;
                                    }
                                    else
                                    {
                                        drtemp[columnname] = Convert.ToInt32(dsSchemeDetl.Tables[0].Rows[0]["ControlValue"].ToString().Replace(",", "|").Replace("'", ""));
                                    }
                                }
                            }
                            //Distributor
                            if (dsTemplateColumns.Tables[0].Rows[j]["GroupId"].ToString().ToUpper() == "DISTRIBUTOR")
                            {
                                // Distributor list, same conversion: for example '2','8' becomes
                                // 2|8.
                                strQuery = "select * from SCHEMEDETAILS where ControlId ='DISTRIBUTOR' and SchemeId ='" + strSchemeId + "'";
                                dsSchemeDetl = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                                if (dsSchemeDetl.Tables.Count > 0 && dsSchemeDetl.Tables[0].Rows.Count > 0)
                                {
                                    if ((dsSchemeDetl.Tables[0].Rows[0]["ControlValue"].ToString()).Contains(","))
                                    {
                                        string[] strArray = (dsSchemeDetl.Tables[0].Rows[0]["ControlValue"].ToString()).Split(',');
                                        strArea = string.Empty;
                                        for (int z = 0; z < strArray.Length; z++)
                                        {
                                            strArea += Convert.ToInt32(strArray[z].ToString().Replace("'", "")) + "|";
                                        }
                                        if (strArea.Length > 0)
                                        {
                                            strArea = strArea.Substring(0, strArea.Length - 1);
                                        }
                                        drtemp[columnname] = strArea;
                                    }
                                    else
                                    {
                                        drtemp[columnname] = Convert.ToInt32(dsSchemeDetl.Tables[0].Rows[0]["ControlValue"].ToString().Replace(",", "|").Replace("'", ""));
                                    }
                                }
                            }

                            // Contribution Item
                            if (dsTemplateColumns.Tables[0].Rows[j]["GroupId"].ToString().ToUpper() == "CONTRIBUTIONITEM")
                            {
                                // Contribution item list, same conversion as the other direct
                                // lists; with no matching row the cell stays empty.
                                strQuery = "select * from SCHEMEDETAILS where ControlId ='CONTRIBUTIONITEM' and SchemeId ='" + strSchemeId + "'";
                                dsSchemeDetl = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                                if (dsSchemeDetl.Tables.Count > 0 && dsSchemeDetl.Tables[0].Rows.Count > 0)
                                {
                                    if ((dsSchemeDetl.Tables[0].Rows[0]["ControlValue"].ToString()).Contains(","))
                                    {
                                        string[] strArray = (dsSchemeDetl.Tables[0].Rows[0]["ControlValue"].ToString()).Split(',');
                                        strArea = string.Empty;
                                        for (int z = 0; z < strArray.Length; z++)
                                        {
                                            strArea += Convert.ToInt32(strArray[z].ToString().Replace("'", "")) + "|";
                                        }
                                        if (strArea.Length > 0)
                                        {
                                            strArea = strArea.Substring(0, strArea.Length - 1);
                                        }
                                        drtemp[columnname] = strArea;
                                    }
                                    else
                                    {
                                        drtemp[columnname] = Convert.ToInt32(dsSchemeDetl.Tables[0].Rows[0]["ControlValue"].ToString().Replace(",", "|").Replace("'", ""));
                                    }
                                }
                            }

                        }
                        else if (dsTemplateColumns.Tables[0].Rows[j]["BaseTable"].ToString().ToUpper() == "SCHEMESLABS")
                        {
                            // Slab columns hold one value per slab, joined with |. Zero values
                            // become empty positions, so the count of positions still matches the
                            // slab count.
                            RowReportingControllValue1 = string.Empty;
                            strcolumnname = string.Empty;
                            if (dsSchemeSlb.Tables.Count > 0 && dsSchemeSlb.Tables[0].Rows.Count > 0)
                            {
                                for (int slabidx = 0; slabidx < dsSchemeSlb.Tables[0].Rows.Count; slabidx++)
                                {
                                    // Both zero spellings are blanked. For slabs of 100, 0.00 and
                                    // 250 this gives 100||250, keeping the middle slab's place.
                                    if (Convert.ToString(dsSchemeSlb.Tables[0].Rows[slabidx][RowReportingControlId]) == "0"
                                        || Convert.ToString(dsSchemeSlb.Tables[0].Rows[slabidx][RowReportingControlId]) == "0.00")
                                    {
                                        RowReportingControllValue1 += "|";
                                    }
                                    else
                                    {
                                        RowReportingControllValue1 += Convert.ToString(dsSchemeSlb.Tables[0].Rows[slabidx][RowReportingControlId]) + "|";
                                    }
                                    strcolumnname += "|";
                                }
                                // strcolumnname is the all-blank form of the list: n slabs give
                                // n-1 separators, for example || for three slabs.
                                if (strcolumnname.Length > 0)

                                {
                                    strcolumnname = strcolumnname.Substring(0, strcolumnname.Length - 1);
                                }
                                if (RowReportingControllValue1.Length > 0)
                                    RowReportingControllValue1 = RowReportingControllValue1.Substring(0, RowReportingControllValue1.Length - 1);

                                // A blank list is possible only with a single zero slab, because
                                // two or more slabs always leave a |. Then the fallback below
                                // writes an empty string.
                                if (RowReportingControllValue1.Trim().Length > 0)
                                {
                                    drtemp[columnname] = RowReportingControllValue1.Trim();
                                }
                                else
                                {
                                    drtemp[columnname] = strcolumnname;
                                }

                            }
                            else
                            {
                                // No slab rows gives an empty cell.
                                drtemp[columnname] = strcolumnname;
                            }
                        }
                    }

                    // Requires the template to contain a column named Active; without it this
                    // indexer throws, and the export returns false.
                    drtemp["Active"] = "1";
                    dtTemplate.Rows.Add(drtemp);
                }

                // The file name is the session UserName followed by _SchemeMasterTemplate_ and a
                // timestamp such as 2024Mar05031522 (hh is the 12-hour hour), then .csv. The same
                // string serves as the disk name and as the relative URL opened by the popup.
                string strLoginName = (string)Session["UserName"] + "_SchemeMasterTemplate_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";

                // CreateCSV catches its own exceptions, so a failed write does not reach the catch
                // below. The popup is still registered.
                CreateCSV(dtTemplate, strLoginName);

                // The URL is relative, so the browser resolves it against the page's folder. That
                // is the same folder Server.MapPath writes into.
                string popupScript = "<script language=JavaScript>window.open('" + strLoginName + "','SchemeTemplate','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                // The fixed key registers the popup only once per response.
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", popupScript);
                }
            }
        }
        catch (Exception ex)
        {
            // Only ex.Message is logged here, not the full stack trace. The tag names
            // btnScheme_Click.
            exp.WriteToLog("DownloadSchemeTemplate : btnScheme_Click", ex.Message);
            Result = false;
        }
        return Result;
    }

    /// <summary>
    /// Writes a header line of column names, then one line per row, separated by commas. Header
    /// names are written as they are; each cell value passes through Export.CsvField first.
    /// </summary>
    protected void CreateCSV(DataTable dtData, string strFileName)
    {
        string strBufferLine = "";
        // A relative name maps to the directory of the current page, so the file sits beside this
        // page on the server.
        string strpath = Server.MapPath(strFileName);
        // append: false, so an existing file with the same name is overwritten.
        StreamWriter sw = new StreamWriter(strpath, false);

        try
        {
            strBufferLine = "";
            // Builds the header from the DataTable columns, which are the template columns in
            // Sequence order.
            for (int i = 0; i < dtData.Columns.Count; i++)
            {
                strBufferLine = strBufferLine + dtData.Columns[i].ColumnName + ",";
            }
            // A table with no columns writes no header. Its rows would also produce no lines,
            // because of the matching check below.
            if (strBufferLine.Length > 0)
            {
                strBufferLine = strBufferLine.Substring(0, strBufferLine.Length - 1);
                sw.Write(strBufferLine);
                sw.Write(sw.NewLine);
            }

            foreach (DataRow dr in dtData.Rows)
            {
                strBufferLine = "";
                for (int i = 0; i < dtData.Columns.Count; i++)
                {
                    // Each cell is formatted by Export.CsvField before the comma joins it. Values
                    // may hold | and <> separators, which are not CSV delimiters.
                    strBufferLine = strBufferLine + Export.CsvField(dr[i].ToString()) + ",";
                }
                if (strBufferLine.Length > 0)
                {
                    strBufferLine = strBufferLine.Substring(0, strBufferLine.Length - 1);
                    sw.Write(strBufferLine);
                    sw.Write(sw.NewLine);
                }
            }

            // Close flushes and releases the file. On the success path the popup can then open a
            // complete file.
            sw.Close();


        }
        catch (Exception ex)
        {
            // The error is only logged; the caller is not told that the CSV was not written.
            exp.WriteToLog("DownloadSchemeTemplate ASPX.CS Class, CreateCSV Event", ex.ToString());
        }
    }
}

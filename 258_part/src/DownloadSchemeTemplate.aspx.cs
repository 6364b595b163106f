/*
 * Builds a CSV template of existing schemes from a web form. The user first filters by date range,
 * area, brands and applicability, and btnScheme_Click runs prLoadScheme to fill the chkScheme
 * checklist. btnDownload_Click gathers the ticked scheme ids into a one-column table and passes it
 * to DownloadTemplate. DownloadTemplate reads the visible template columns, builds one row per
 * scheme from SchemeMaster, SchemeDetails and SchemeSlabs, then has CreateCSV write the file under
 * the page's path and registers a script that opens it in a new window. The strQuery field is
 * shared scratch space, rebuilt before every database call.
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
    /// <summary>
    /// Logs exceptions for every handler on this page; each handler catches its own errors and
    /// shows a message in lblErrorMsg instead of letting them propagate.
    /// </summary>
    Export exp = new Export();
    GenClass genClass = new GenClass();
    /// <summary>
    /// Holds the most recent SQL text; btnScheme_Click and DownloadTemplate both overwrite it
    /// before each FillCombo call, so no value carries over between requests.
    /// </summary>
    string strQuery = string.Empty;
    /// <summary>
    /// Set from Session["LoginId"] on each scheme search and passed as the first prLoadScheme
    /// argument; a missing session value becomes an empty string there.
    /// </summary>
    string strLoginId = string.Empty;

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Defaults are set only on the first request, so postbacks keep the user's dates,
            // brand selection and area from view state.
            if (!this.Page.IsPostBack)
            {
                // The area name box is read-only in the browser, so txtAreaName and the companion
                // txtAreaID are filled without the user typing into them.
                txtAreaName.Attributes.Add("readonly", "readonly");
                // Wires the select-all checkbox to the client-side checkAllScheme function, so
                // ticking it toggles the scheme checklist without a postback.
                chkAllScheme.Attributes["onclick"] = "checkAllScheme();";
                LoadBrand();              
                // Both dates default to today in dd-MMM-yyyy form, which is the text later sent
                // unchanged to prLoadScheme.
                txtFromDate.Text = System.DateTime.Now.ToString("dd-MMM-yyyy");
                txtToDate.Text = System.DateTime.Now.ToString("dd-MMM-yyyy");
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DownloadSchemeTemplate.aspx.cs :Page_Load()", ex.ToString());
        }
    }

    /// <summary>
    /// Binds lstBrand to each distinct BrandId/Brand pair in Pitem, sorted by brand name. Rebinding
    /// replaces the list's items, so btReset_Click also uses this to clear any brand selection. On
    /// failure the list stays as it was and an error message is shown.
    /// </summary>
    protected void LoadBrand()
    {
        string strQuery1 = string.Empty;

        try
        {
            strQuery1 = "select distinct BrandId as Id,Brand as Name from Pitem order by Name";

            lstBrand.DataSource = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery1);
            lstBrand.DataTextField = "Name";
            lstBrand.DataValueField = "Id";
            lstBrand.DataBind();

        }
        catch (Exception ex)
        {
            exp.WriteToLog("DownloadSchemeTemplate : LoadBrand", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
            lblErrorMsg.Text = "Error while loading Brand.";
        }
    }

    /// <summary>
    /// Runs prLoadScheme with the filter values and binds the returned Id/Name rows to chkScheme.
    /// The checklist, select-all box and download button are shown only when at least one scheme
    /// comes back. Any exception, including a result with no tables, is logged and reported as a
    /// scheme loading error.
    /// </summary>
    protected void btnScheme_Click(object sender, EventArgs e)
    {
        string strBrand = string.Empty;

        try
        {
            lblErrorMsg.Text = string.Empty;

            strLoginId = (string)Session["LoginId"];
            string strAreaName = "";

            // The area argument stays empty unless an area name has been chosen; the id itself is
            // taken from txtAreaID with single quotes doubled for the SQL literal.
            if (txtAreaName.Text.Trim() != "")
            {
                strAreaName = txtAreaID.Text.Replace("'", "''");
            }

            // Builds a comma-separated list of quoted brand ids. For example, selecting A1 and B2
            // gives 'A1','B2', and the next step drops the trailing comma.
            foreach (ListItem lstBrnd in lstBrand.Items)
            {
                if (lstBrnd.Selected == true)
                {
                    strBrand = strBrand + "'" + lstBrnd.Value.Replace("'", "''") + "'," ;
                }
            }

            if (strBrand.Length > 0)
            {
                strBrand = strBrand.Substring(0, strBrand.Length - 1);
            }

            // Wraps the brand list in double quotes, so 'A1','B2' becomes "'A1','B2'". Under SET
            // QUOTED_IDENTIFIER OFF, SQL Server reads a double-quoted token as a string literal,
            // so the procedure receives the whole single-quoted list as one string. With no brand
            // selected this argument is "".
            strBrand = "\"" + strBrand.Replace("\"", "\"\"") + "\"";
            
            // The procedure takes eight arguments in this order: login id, empty, from date, to
            // date, area id, empty, brand list, applicability. Every value except the already
            // double-quoted brand list is placed inside single quotes with embedded quotes
            // doubled.
            strQuery = "SET QUOTED_IDENTIFIER OFF " +
                 "EXEC prLoadScheme '" + (strLoginId ?? string.Empty).Replace("'", "''") + "'," +
                 "'" + "" + "'," +
                 "'" + txtFromDate.Text.Replace("'", "''") + "'," +
                 "'" + txtToDate.Text.Replace("'", "''") + "'," +
                 "'" + strAreaName + "'," +
                 "'" + "" + "'," +
                 "" + strBrand + "," +
                 "'" + rblSchemeApplicable.SelectedValue.Replace("'", "''") + "'";

            DataSet dsStatus = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            // Tables[0] is read before the checks below, so a result with no tables throws here
            // and goes to the catch block rather than to the else branch.
            chkScheme.DataSource = dsStatus.Tables[0];
            chkScheme.DataTextField = "Name";
            chkScheme.DataValueField = "Id";
            chkScheme.DataBind();

            if (dsStatus != null)
            {
                if (dsStatus.Tables.Count > 0)
                {
                    if (dsStatus.Tables[0].Rows.Count > 0)
                    {
                        // Clearing the select-all box on each new result stops a previous "all"
                        // state from carrying over to a different list of schemes.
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
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DownloadSchemeTemplate : btnScheme_Click", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
            lblErrorMsg.Text = "Error while loading Scheme.";
        }
    }

    /// <summary>
    /// Returns the form to its first-load state: it hides the scheme controls, resets both dates to
    /// today, rebinds the brand list (which clears its selection), selects the second applicability
    /// option and empties the area fields and message.
    /// </summary>
    protected void btReset_Click(object sender, EventArgs e)
    {
        chkAllScheme.Visible = false;
        chkAllScheme.Checked = false;
        chkScheme.Visible = false;
        btnDownload.Visible = false;
        
        txtFromDate.Text = System.DateTime.Now.ToString("dd-MMM-yyyy");
        txtToDate.Text = System.DateTime.Now.ToString("dd-MMM-yyyy");
        
        LoadBrand();
        
        rblSchemeApplicable.SelectedIndex = 1;

        txtAreaName.Text = string.Empty;
        txtAreaID.Text = string.Empty;
        lblErrorMsg.Text = string.Empty;
    }

    /// <summary>
    /// Collects the ticked schemes and calls DownloadTemplate. The result message reports only
    /// whether that call returned true or false; an empty selection stops before any database work.
    /// </summary>
    protected void btnDownload_Click(object sender, EventArgs e)
    {
        lblErrorMsg.Text = string.Empty;

        DataTable dtSelectedSchemeId = new DataTable();
        // Each selected scheme id is stored as text in this table's first column; DownloadTemplate
        // reads it by index 0, so the column name does not matter there.
        dtSelectedSchemeId.Columns.Add("ScheemId");

        foreach (ListItem lstStatus in chkScheme.Items)
        {
            if (lstStatus.Selected == true)
            {
                dtSelectedSchemeId.Rows.Add(lstStatus.Value);
            }
        }

        if (dtSelectedSchemeId.Rows.Count == 0)
        {
            lblErrorMsg.Text = "Please select scheme.";
            return;
        }        
        else
        {
            bool blSuccess = DownloadTemplate(dtSelectedSchemeId);

            if (blSuccess == true)
            {
                lblErrorMsg.Text = "Scheme template created succesfully.";
            }
            else
            {
                lblErrorMsg.Text = "Error while creating scheme template.";
            }
        }
        
    }

    /// <summary>
    /// Returns true unless an exception occurs. For each scheme id it issues one SchemeMaster query
    /// and one SchemeSlabs query, plus one SchemeDetails query for every template column that
    /// belongs to SchemeDetails. If dtSchemeId has no rows, nothing is written and the method still
    /// returns true.
    /// </summary>
    protected bool DownloadTemplate(DataTable dtSchemeId)
    {
        DataSet dsTemplateMaster = new DataSet();
        DataTable dtTemplateDetails = new DataTable();
        DataRow drRow = null;
        string strControlValueIN = string.Empty;
        string strColumnName = string.Empty;
        string strControlValue = string.Empty;
        string strControlIdColumnName = string.Empty;
        string strControlValueColumnName = string.Empty;
        string strBaseTableColumn = string.Empty;
        bool blIsSuccess = true;
       
        DataSet dsSchemeMaster = new DataSet();
        DataSet dsSchemeDetails = new DataSet();
        DataSet dsSchemeSlabs = new DataSet();
        string strControlIdIN = string.Empty;

        try
        {
            // This path runs only when at least one scheme id was passed; btnDownload_Click
            // already guarantees that.
            if (dtSchemeId.Rows.Count > 0)
            {
                // Selects the visible detail rows of templates that are linked in
                // zylemtemplatedetails with BaseTable 'SchemeMaster' and IsUpdate 0, ordered by
                // Sequence. That order becomes the CSV column order.
                strQuery = "" +
                    "select * from SelsalixTemplateDetails where TemplateMasterId in(select TemplateMasterId from zylemtemplatedetails,SelsalixTemplateMaster  where " +
                    "zylemtemplatedetails.TemplateMasterId =SelsalixTemplateMaster.Id and  BaseTable ='SchemeMaster' and IsUpdate = 0) and Visible=1 order by Sequence";

                dsTemplateMaster = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

                // Creates one output column per template row, named by its ColumnName. A repeated
                // ColumnName makes Columns.Add throw a duplicate-name exception, which makes the
                // whole download return false.
                for (int i = 0; i < dsTemplateMaster.Tables[0].Rows.Count; i++)
                {
                    dtTemplateDetails.Columns.Add(dsTemplateMaster.Tables[0].Rows[i]["ColumnName"].ToString());
                }
                                                 
                for (int maxRow = 0; maxRow < dtSchemeId.Rows.Count; maxRow++)
                {
                    // Single quotes in the id are doubled because the id is placed inside quoted
                    // SQL literals in every query for this scheme.
                    string strSchemeId = dtSchemeId.Rows[maxRow][0].ToString().Replace("'", "''");

                    strQuery = "select * from SchemeMaster where id ='" + strSchemeId + "'";
                    dsSchemeMaster = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

                    strQuery = "select * from SchemeSlabs where SchemeId ='" + strSchemeId + "'";
                    dsSchemeSlabs = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                   
                    // The new row starts with every cell as DBNull; a cell the loop below never
                    // sets becomes an empty field in the CSV, because DBNull.ToString() returns an
                    // empty string.
                    drRow = dtTemplateDetails.NewRow();
                    
                    // Each template row sets one output column. BaseTable decides which of the
                    // three blocks below handles it, and BaseTableColumn names the source column.
                    for (int j = 0; j < dsTemplateMaster.Tables[0].Rows.Count; j++)
                    {
                        strColumnName = dsTemplateMaster.Tables[0].Rows[j]["ColumnName"].ToString();
                        strBaseTableColumn = dsTemplateMaster.Tables[0].Rows[j]["BaseTableColumn"].ToString();                        

                        //--------------For handling SchemeMaster----------------//
                        if (dsTemplateMaster.Tables[0].Rows[j]["BaseTable"].ToString().ToUpper() == "SCHEMEMASTER")
                        {                             
                            // Rows[0] is used without a row-count check, so a scheme id with no
                            // SchemeMaster row throws and the method returns false.
                            if (dsSchemeMaster.Tables.Count > 0)  
                            {
                                if (dsSchemeMaster.Tables[0].Columns.Contains(strBaseTableColumn))
                                {
                                    // The area value is a comma-separated list of quoted integers.
                                    // For example, '12','7' is split, unquoted and parsed to give
                                    // 12|7. Any part that does not parse as an integer throws.
                                    if (strBaseTableColumn.ToUpper() == "SCHEMEAREA")
                                    {
                                        if (dsSchemeMaster.Tables[0].Rows[0][strBaseTableColumn].ToString().Contains(","))
                                        {
                                            string[] split = dsSchemeMaster.Tables[0].Rows[0][strBaseTableColumn].ToString().Split(new Char[] { ',' });
                                            strControlValue = string.Empty;
                                            for (int indx = 0; indx < split.Length; indx++)
                                            {
                                                strControlValue = strControlValue + Convert.ToInt32(split[indx].ToString().Replace("'", "")) + "|";
                                            }
                                            if (strControlValue.Length > 0)
                                            {
                                                strControlValue = strControlValue.Substring(0, strControlValue.Length - 1);
                                            }
                                            drRow[strColumnName] = strControlValue;
                                        }
                                        else
                                        {
                                            // The single-value case parses the whole field as one
                                            // integer after removing quotes; '5' becomes 5. An
                                            // empty area field cannot be parsed and throws here.
                                            drRow[strColumnName] = Convert.ToInt32(dsSchemeMaster.Tables[0].Rows[0][strBaseTableColumn].ToString().Replace(",", "|").Replace("'", ""));
                                        }
                                    }
                                    else if (strBaseTableColumn.ToUpper() == "FROMDATE" || strBaseTableColumn.ToUpper() == "TODATE")
                                    {
                                        // Dates are parsed and rewritten as day/abbreviated
                                        // month/year. In a custom .NET format the "/" is replaced
                                        // by the current culture's date separator.
                                        drRow[strColumnName] = Convert.ToDateTime(dsSchemeMaster.Tables[0].Rows[0][strBaseTableColumn].ToString()).ToString("dd/MMM/yyyy");
                                    }
                                     else if (dsSchemeMaster.Tables[0].Rows[0][strBaseTableColumn].ToString().ToUpper() == "FALSE")
                                    {
                                        drRow[strColumnName] = "0";
                                    }
                                    else if (dsSchemeMaster.Tables[0].Rows[0][strBaseTableColumn].ToString().ToUpper() == "TRUE")
                                    {
                                        drRow[strColumnName] = "1";
                                    }
                                    else
                                    {
                                        drRow[strColumnName] = dsSchemeMaster.Tables[0].Rows[0][strBaseTableColumn].ToString();
                                    }
                                }                                
                            }                               
                        }

                        //--------------For handling SchemeDetails----------------//
                        if (dsTemplateMaster.Tables[0].Rows[j]["BaseTable"].ToString().ToUpper() == "SCHEMEDETAILS")
                        {
                            // Each GroupId below runs its own SchemeDetails query for the current
                            // scheme. For ITEMCLASSIFICATION, the query joins GROUPAPPLICABILITY
                            // on Applicable 'ITEM' and excludes the four ControlIds that have
                            // their own branches below.
                            if (dsTemplateMaster.Tables[0].Rows[j]["GroupId"].ToString().ToUpper() == "ITEMCLASSIFICATION")
                            {
                                strQuery = "select * from SCHEMEDETAILS,GROUPAPPLICABILITY " +
                                    "where SCHEMEDETAILS.ControlId = GROUPAPPLICABILITY.GroupId and Applicable ='ITEM' and SchemeId ='" + strSchemeId + "' and ControlId not in('ITEM','DISTRIBUTOR','CUSTOMER','CONTRIBUTIONITEM')";
                                dsSchemeDetails = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                                
                                if (dsSchemeMaster.Tables.Count > 0)
                                {
                                    if (dsSchemeDetails.Tables[0].Rows.Count > 0)
                                    {
                                        // This group writes into the columns whose BaseTableColumn
                                        // is ControlId and ControlValue, found with Select, not
                                        // into strColumnName. Every template row with this GroupId
                                        // therefore rewrites the same two cells with the same
                                        // values.
                                        DataRow[] drAreaInfo = dsTemplateMaster.Tables[0].Select("GroupId = 'ITEMCLASSIFICATION' and BaseTableColumn='ControlId'");
                                        if (drAreaInfo.Length > 0)
                                        {
                                            strControlIdColumnName = drAreaInfo[0]["ColumnName"].ToString();

                                            DataRow[] drAreaInfo1 = dsTemplateMaster.Tables[0].Select("GroupId = 'ITEMCLASSIFICATION' and BaseTableColumn='ControlValue'");
                                            // No length check is made here, so a template that has
                                            // a ControlId row for this group but no ControlValue
                                            // row throws, and the download fails.
                                            strControlValueColumnName = drAreaInfo1[0]["ColumnName"].ToString();

                                            strControlIdIN = "";
                                            strControlValueIN = "";
                                            // Builds parallel lists: ids are joined with |, and
                                            // each id's values are joined with <>. For example,
                                            // rows X with '3','4' and Y with '9' give X|Y and
                                            // 3<>4|9.
                                            for (int j1 = 0; j1 < dsSchemeDetails.Tables[0].Rows.Count; j1++)
                                            {
                                                strControlIdIN = strControlIdIN + dsSchemeDetails.Tables[0].Rows[j1]["ControlId"].ToString() + "|";
                                                if (dsSchemeDetails.Tables[0].Rows[j1]["ControlValue"].ToString().Contains(","))
                                                {
                                                    string[] split = dsSchemeDetails.Tables[0].Rows[j1]["ControlValue"].ToString().Split(new Char[] { ',' });
                                                    strControlValue = string.Empty;
                                                    for (int indx = 0; indx < split.Length; indx++)
                                                    {
                                                        strControlValue = strControlValue + Convert.ToInt32(split[indx].ToString().Replace("'", "")) + "<>";
                                                    }
                                                    if (strControlValue.Length > 0)
                                                    {
                                                        // The length minus 2 removes the trailing
                                                        // two-character <> separator.
                                                        strControlValue = strControlValue.Substring(0, strControlValue.Length - 2);
                                                    }
                                                    strControlValueIN = strControlValueIN + strControlValue + "|";
                                                }
                                                else
                                                {
                                                    strControlValueIN = strControlValueIN + Convert.ToInt32(dsSchemeDetails.Tables[0].Rows[j1]["ControlValue"].ToString().Replace(",", "<>").Replace("'", "")) + "|";
                                                }
                                            }
                                            // Both trailing | separators are trimmed together. The
                                            // loop always adds to both strings, so they are either
                                            // both empty or both non-empty.
                                            if (strControlValueIN.Length > 0)
                                            {
                                                strControlIdIN = strControlIdIN.Substring(0, strControlIdIN.Length - 1);
                                                strControlValueIN = strControlValueIN.Substring(0, strControlValueIN.Length - 1);

                                                drRow[strControlIdColumnName] = strControlIdIN;
                                                drRow[strControlValueColumnName] = strControlValueIN;
                                            }
                                        }
                                    }
                                }
                            }
                            else if (dsTemplateMaster.Tables[0].Rows[j]["GroupId"].ToString().ToUpper() == "CUSTOMERCLASSIFICATION")
                            {
                                // Same list building as the item classification branch, but
                                // filtered on Applicable 'CUSTOMER' and with no ControlId
                                // exclusions.
                                strQuery = "select * from SCHEMEDETAILS,GROUPAPPLICABILITY " +
                                     "where SCHEMEDETAILS.ControlId = GROUPAPPLICABILITY.GroupId and Applicable ='CUSTOMER' and SchemeId ='" + strSchemeId + "'";
                                dsSchemeDetails = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

                                if (dsSchemeDetails.Tables.Count > 0)
                                {
                                    if (dsSchemeDetails.Tables[0].Rows.Count > 0)
                                    {
                                        DataRow[] drAreaInfo = dsTemplateMaster.Tables[0].Select("GroupId = 'CUSTOMERCLASSIFICATION' and BaseTableColumn='ControlId'");
                                        if (drAreaInfo.Length > 0)
                                        {
                                            strControlIdColumnName = drAreaInfo[0]["ColumnName"].ToString();

                                            DataRow[] drAreaInfo1 = dsTemplateMaster.Tables[0].Select("GroupId = 'CUSTOMERCLASSIFICATION' and BaseTableColumn='ControlValue'");
                                            strControlValueColumnName = drAreaInfo1[0]["ColumnName"].ToString();

                                            strControlIdIN = "";
                                            strControlValueIN = "";
                                            for (int j1 = 0; j1 < dsSchemeDetails.Tables[0].Rows.Count; j1++)
                                            {
                                                strControlIdIN = strControlIdIN + dsSchemeDetails.Tables[0].Rows[j1]["ControlId"].ToString() + "|";
                                                if (dsSchemeDetails.Tables[0].Rows[j1]["ControlValue"].ToString().Contains(","))
                                                {
                                                    string[] split = dsSchemeDetails.Tables[0].Rows[j1]["ControlValue"].ToString().Split(new Char[] { ',' });
                                                    strControlValue = string.Empty;
                                                    for (int indx = 0; indx < split.Length; indx++)
                                                    {
                                                        strControlValue = strControlValue + Convert.ToInt32(split[indx].ToString().Replace("'", "")) + "<>";
                                                    }
                                                    if (strControlValue.Length > 0)
                                                    {
                                                        strControlValue = strControlValue.Substring(0, strControlValue.Length - 2);
                                                    }
                                                    strControlValueIN = strControlValueIN + strControlValue + "|";
                                                }
                                                else
                                                {
                                                    strControlValueIN = strControlValueIN + Convert.ToInt32(dsSchemeDetails.Tables[0].Rows[j1]["ControlValue"].ToString().Replace(",", "<>").Replace("'", "")) + "|";
                                                }
                                            }
                                            if (strControlValueIN.Length > 0)
                                            {
                                                strControlIdIN = strControlIdIN.Substring(0, strControlIdIN.Length - 1);
                                                strControlValueIN = strControlValueIN.Substring(0, strControlValueIN.Length - 1);

                                                drRow[strControlIdColumnName] = strControlIdIN;
                                                drRow[strControlValueColumnName] = strControlValueIN;
                                            }
                                        }
                                    }
                                }
                            }
                            else if (dsTemplateMaster.Tables[0].Rows[j]["GroupId"].ToString().ToUpper() == "ITEM")
                            {
                                strQuery = "select * from SCHEMEDETAILS where ControlId ='ITEM' and SchemeId ='" + strSchemeId + "'";
                                dsSchemeDetails = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

                                if (dsSchemeDetails.Tables.Count > 0)
                                {
                                    if (dsSchemeDetails.Tables[0].Rows.Count > 0)
                                    {
                                        if (dsSchemeDetails.Tables[0].Rows[0]["ControlValue"].ToString().Contains(","))
                                        {
                                            string[] split = dsSchemeDetails.Tables[0].Rows[0]["ControlValue"].ToString().Split(new Char[] { ',' });
                                            strControlValue = string.Empty;
                                            for (int indx = 0; indx < split.Length; indx++)
                                            {
                                                strControlValue = strControlValue + Convert.ToInt32(split[indx].ToString().Replace("'", "")) + "|";
                                            }
                                            if (strControlValue.Length > 0)
                                            {
                                                strControlValue = strControlValue.Substring(0, strControlValue.Length - 1);
                                            }
                                            drRow[strColumnName] = strControlValue;
                                        }
                                        else
                                        {
                                            // A single value is parsed as one integer after
                                            // removing quotes. The Replace(",", "|") does nothing
                                            // here, because this branch runs only when no comma is
                                            // present.
                                            drRow[strColumnName] = Convert.ToInt32(dsSchemeDetails.Tables[0].Rows[0]["ControlValue"].ToString().Replace(",", "|").Replace("'", ""));
                                        }
                                    }
                                }
                            }
                            else if (dsTemplateMaster.Tables[0].Rows[j]["GroupId"].ToString().ToUpper() == "CUSTOMER")
                            {
                                strQuery = "select * from SCHEMEDETAILS where ControlId ='CUSTOMER' and SchemeId ='" + strSchemeId + "'";
                                dsSchemeDetails = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

                                if (dsSchemeDetails.Tables.Count > 0)
                                {
                                    if (dsSchemeDetails.Tables[0].Rows.Count > 0)
                                    {
                                        if (dsSchemeDetails.Tables[0].Rows[0]["ControlValue"].ToString().Contains(","))
                                        {
                                            string[] split = dsSchemeDetails.Tables[0].Rows[0]["ControlValue"].ToString().Split(new Char[] { ',' });
                                            strControlValue = string.Empty;
                                            for (int indx = 0; indx < split.Length; indx++)
                                            {
                                                strControlValue = strControlValue + Convert.ToInt32(split[indx].ToString().Replace("'", "")) + "|";
                                            }
                                            if (strControlValue.Length > 0)
                                            {
                                                strControlValue = strControlValue.Substring(0, strControlValue.Length - 1);
                                            }
                                            drRow[strColumnName] = strControlValue;
                                        }
                                        else
                                        {
                                            drRow[strColumnName] = Convert.ToInt32(dsSchemeDetails.Tables[0].Rows[0]["ControlValue"].ToString().Replace(",", "|").Replace("'", ""));
                                        }
                                    }
                                }
                            }
                            else if (dsTemplateMaster.Tables[0].Rows[j]["GroupId"].ToString().ToUpper() == "DISTRIBUTOR")
                            {
                                strQuery = "select * from SCHEMEDETAILS where ControlId ='DISTRIBUTOR' and SchemeId ='" + strSchemeId + "'";
                                dsSchemeDetails = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

                                if (dsSchemeDetails.Tables.Count > 0)
                                {
                                    if (dsSchemeDetails.Tables[0].Rows.Count > 0)
                                    {
                                        if (dsSchemeDetails.Tables[0].Rows[0]["ControlValue"].ToString().Contains(","))
                                        {
                                            string[] split = dsSchemeDetails.Tables[0].Rows[0]["ControlValue"].ToString().Split(new Char[] { ',' });
                                            strControlValue = string.Empty;
                                            for (int indx = 0; indx < split.Length; indx++)
                                            {
                                                strControlValue = strControlValue + Convert.ToInt32(split[indx].ToString().Replace("'", "")) + "|";
                                            }
                                            if (strControlValue.Length > 0)
                                            {
                                                strControlValue = strControlValue.Substring(0, strControlValue.Length - 1);
                                            }
                                            drRow[strColumnName] = strControlValue;
                                        }
                                        else
                                        {
                                            drRow[strColumnName] = Convert.ToInt32(dsSchemeDetails.Tables[0].Rows[0]["ControlValue"].ToString().Replace(",", "|").Replace("'", ""));
                                        }
                                    }
                                }
                            }
                            else if (dsTemplateMaster.Tables[0].Rows[j]["GroupId"].ToString().ToUpper() == "CONTRIBUTIONITEM")
                            {
                                strQuery = "select * from SCHEMEDETAILS where ControlId ='CONTRIBUTIONITEM' and SchemeId ='" + strSchemeId + "'";
                                dsSchemeDetails = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

                                if (dsSchemeDetails.Tables.Count > 0)
                                {
                                    if (dsSchemeDetails.Tables[0].Rows.Count > 0)
                                    {
                                        if (dsSchemeDetails.Tables[0].Rows[0]["ControlValue"].ToString().Contains(","))
                                        {
                                            string[] split = dsSchemeDetails.Tables[0].Rows[0]["ControlValue"].ToString().Split(new Char[] { ',' });
                                            strControlValue = string.Empty;
                                            for (int indx = 0; indx < split.Length; indx++)
                                            {
                                                strControlValue = strControlValue + Convert.ToInt32(split[indx].ToString().Replace("'", "")) + "|";
                                            }
                                            if (strControlValue.Length > 0)
                                            {
                                                strControlValue = strControlValue.Substring(0, strControlValue.Length - 1);
                                            }
                                            drRow[strColumnName] = strControlValue;
                                        }
                                        else
                                        {
                                            drRow[strColumnName] = Convert.ToInt32(dsSchemeDetails.Tables[0].Rows[0]["ControlValue"].ToString().Replace(",", "|").Replace("'", ""));
                                        }
                                    }
                                }
                            }
                        }

                        //--------------For handling SchemeSlabs----------------//
                        if (dsTemplateMaster.Tables[0].Rows[j]["BaseTable"].ToString().ToUpper() == "SCHEMESLABS")
                        {
                            string strFromToMRP = string.Empty;
                            string strSlabBlanks = string.Empty;
                            
                            if (dsSchemeSlabs.Tables.Count > 0)
                            {
                                if (dsSchemeSlabs.Tables[0].Rows.Count > 0)
                                {
                                    for (int j1 = 0; j1 < dsSchemeSlabs.Tables[0].Rows.Count; j1++)
                                    {
                                        if (Convert.ToString(dsSchemeSlabs.Tables[0].Rows[j1][strBaseTableColumn]) == "0" || Convert.ToString(dsSchemeSlabs.Tables[0].Rows[j1][strBaseTableColumn]) == "0.00")
                                        {
                                            strFromToMRP = strFromToMRP + "|";
                                        }
                                        else
                                        {
                                            strFromToMRP = strFromToMRP + Convert.ToString(dsSchemeSlabs.Tables[0].Rows[j1][strBaseTableColumn]) + "|";
                                        }
                                        // strSlabBlanks collects one separator per slab row, so it
                                        // keeps the same number of slots as the filled-in value
                                        // list.
                                        strSlabBlanks = strSlabBlanks + "|";
                                    }

                                    if (strSlabBlanks.Length > 0)
                                    {
                                        strSlabBlanks = strSlabBlanks.Substring(0, strSlabBlanks.Length - 1);
                                    }

                                    if (strFromToMRP.Length > 0)
                                    {
                                        strFromToMRP = strFromToMRP.Substring(0, strFromToMRP.Length - 1);
                                    }

                                    // When the joined values trim to nothing, the blank-separator
                                    // string is written instead. With a single zero-valued slab,
                                    // both strings are empty.
                                    if (strFromToMRP.Trim().Length > 0)
                                    {
                                        drRow[strColumnName] = strFromToMRP.Trim();
                                    }
                                    else
                                    {
                                        drRow[strColumnName] = strSlabBlanks;
                                    }
                                }
                                else
                                {
                                    // With no slab rows, strSlabBlanks is still empty, so the cell
                                    // gets an empty string rather than staying DBNull.
                                    drRow[strColumnName] = strSlabBlanks;
                                }
                            }
                        }
                    }

                    // Every output row is marked active. The template must define a column named
                    // Active; otherwise this assignment throws and the download fails.
                    drRow["Active"] = "1";

                    dtTemplateDetails.Rows.Add(drRow);
                }
                                               
                //-------------create the CSV file--------------------//
                string fileName = (string)Session["UserName"] + "_SchemeMasterTemplate_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";

                // The file name is relative, so CreateCSV resolves it against the current
                // request's path, and the window.open URL below points to the same location.
                CreateCSV(dtTemplateDetails, fileName);

                string strScripttext11 = "<script language=JavaScript>window.open('" + fileName + "','SchemeTemplate','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                // The fixed key clientScript means only one open-window script is registered per
                // response.
                if (!(ClientScript.IsStartupScriptRegistered("clientScript")))
                {
                    ClientScript.RegisterStartupScript(GetType(), "clientScript", strScripttext11);
                }
            }
           

        }
        catch (Exception ex)
        {
            // Only ex.Message is logged, so the stack trace of a parsing or lookup failure in the
            // loop above is not kept.
            exp.WriteToLog("DownloadSchemeTemplate : btnScheme_Click", ex.Message);
            blIsSuccess = false;
        }

        return blIsSuccess;
    }

    /// <summary>
    /// Writes the header as the column names joined by commas. Then it writes one line per row,
    /// passing each value through Export.CsvField before joining with commas, and overwrites any
    /// existing file of the same name. The header names are written without CsvField.
    /// </summary>
    protected void CreateCSV(DataTable dtData, String strFileName)
    {
        string Data = "";
        string strFile = Server.MapPath(strFileName);

        StreamWriter sw = new StreamWriter(strFile, false);
        try
        {
            Data = "";
            //write header
            for (int iCol = 0; iCol < dtData.Columns.Count; iCol++)
            {
                Data = Data + dtData.Columns[iCol].ColumnName + ",";
            }
            // A table with no columns writes no header, and every data line is skipped by the same
            // length check.
            if (Data.Length > 0)
            {
                Data = Data.Substring(0, Data.Length - 1);
                sw.Write(Data);
                sw.Write(sw.NewLine);
            }

            //write data
            foreach (DataRow dataRow in dtData.Rows)
            {
                Data = "";
                for (int i = 0; i < dtData.Columns.Count; i++)
                {
                    Data = Data + Export.CsvField(dataRow[i].ToString()) + ",";
                }
                if (Data.Length > 0)
                {
                    Data = Data.Substring(0, Data.Length - 1);
                    sw.Write(Data);
                    sw.Write(sw.NewLine);
                }
            }
            // The writer is closed only on the success path. Errors are logged here and not
            // rethrown, so DownloadTemplate still reports success when writing the file fails.
            sw.Close();


        }
        catch (Exception ex)
        {
            exp.WriteToLog("DownloadSchemeTemplate ASPX.CS Class, CreateCSV Event", ex.ToString());
        }
    }

}

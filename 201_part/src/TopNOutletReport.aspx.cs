/*
 * Runs a "Top N outlet" report page that is scoped to the logged-in user through session values.
 * On the first load it fills the region, state, TSM, category and brand dropdowns and sets the
 * date range to the fiscal year that starts at a configured month. It can also replay a saved run
 * named in the query string. Generate calls the stored procedure prTopNOutletReport, renders the
 * result as HTML and keeps the DataSet in Session["ds"]. Export writes that same DataSet to a file
 * on the server and opens it in a popup. The dropdown handlers cascade (region to state and TSM,
 * state to TSM, category to brand), and each one clears the shown report and disables export.
 */
using System;
using System.Data.Odbc;
using System.Data;
using GenLib;
using System.IO;


using CLArchitecture;

public partial class TopNOutletReport : System.Web.UI.Page
{
    GenClass objGen = new GenClass();
    Export exp = new Export();
    
    /// <summary>
    /// Scratch fields shared by the handlers; sqlQuery and dSet are overwritten at each step, so
    /// their values only matter right after they are set.
    /// </summary>
    string sqlQuery = "";
    System.Data.DataSet dSet;
    string connectionString = "";
    System.Web.UI.WebControls.ListItem lstInsert;
    string strCriteria = "";
    string execStmt = "";
    string execStmtCriteria = "";

    DateTime startDate, endDate;

    /// <summary>
    /// Set only in Page_Load when a saved report is replayed. A new page instance is built for
    /// every request, so on ordinary postbacks this is "" and btnGenerate_Click builds its
    /// arguments from the controls.
    /// </summary>
    string RecentReportParameter = "";

    /// <summary>
    /// Doubles single quotes so the value can sit inside a quoted T-SQL literal, e.g. O'Neil
    /// becomes O''Neil; null becomes an empty string.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // Read on every request because fields do not survive between requests.
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        lblError.Text = "";
        lblReportHead.Text = "";
        lblCriteria.Text = "";

        // Lists are filled only on the first GET; on postback view state restores them, and
        // rebinding here would reset the user's selections.
        if (!IsPostBack)
        {
            try
            {
                // The label text fetched here is reused for the brand placeholder, which drops its
                // last two characters.
                lblBrand.Text = objGen.getLabelName("BRAND");

                //Region
                sqlQuery = "SELECT DISTINCT STATEID,STATE FROM AREALEVELMASTER,(select areaid from  AREAPARENTLIST,(select userareaid from UserAreaMapping where UserId ='" + (string)Session["LoginId"] + "') as a where AreaParentId like  '%' + a.UserAreaId + '%') as usermultiarea WHERE AREALEVELMASTER.AREAID = usermultiarea.AREAID  order by STATE";
                // Regions are the distinct STATE values of areas whose AreaParentId contains one
                // of the user's mapped area ids (LIKE '%id%').
                ddlRegion.DataSource = objGen.ExecuteSQL(connectionString, sqlQuery);
                ddlRegion.DataTextField = "STATE";
                ddlRegion.DataValueField = "STATEID";
                ddlRegion.DataBind();
                // The empty-valued placeholder at index 0 is what every later "SelectedIndex > 0"
                // check treats as "no filter".
                lstInsert = new System.Web.UI.WebControls.ListItem("Select Region", "");
                ddlRegion.Items.Insert(0, lstInsert);

                // The "State" dropdown is bound to the DISTRICTID and DISTRICT columns, with the
                // same user-area restriction as regions.
                sqlQuery = "SELECT DISTINCT DISTRICTID,DISTRICT FROM AREALEVELMASTER,(select areaid from  AREAPARENTLIST,(select userareaid from UserAreaMapping where UserId ='" + (string)Session["LoginId"] + "') as a where AreaParentId like  '%' + a.UserAreaId + '%') as usermultiarea WHERE AREALEVELMASTER.AREAID = usermultiarea.AREAID  order by DISTRICT";
                ddlState.DataSource = objGen.ExecuteSQL(connectionString, sqlQuery);
                ddlState.DataTextField = "DISTRICT";
                ddlState.DataValueField = "DISTRICTID";
                ddlState.DataBind();
                lstInsert = new System.Web.UI.WebControls.ListItem("Select State", "");
                ddlState.Items.Insert(0, lstInsert);

                //TSM
                sqlQuery = "select usermaster.name, usermaster.id from usermaster where AreaId in((select AreaId from AreaParentList,(select userareaid from UserAreaMapping where UserId ='"+(string)Session["LoginId"]+"') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') union select areacode from fnGetUserAreaParent('"+ (string)Session["UserAreaID"] +"')) and usermaster.id in (select distinct SUBSTRING(CUSTOMERDIVISIONSALESMAN.PARENTIDLIST,17,15) from CUSTOMERDIVISIONSALESMAN where CHARINDEX('" + (string)Session["LoginId"] + "',CUSTOMERDIVISIONSALESMAN.PARENTIDLIST) > 0) order by Name";
                
                // TSMs are users whose area lies in the user's area tree or in fnGetUserAreaParent
                // of Session["UserAreaID"]. Their id must also appear as the 15 characters
                // starting at position 17 of a PARENTIDLIST that contains the login id.
                ddlTsm.DataSource = objGen.ExecuteSQL(connectionString, sqlQuery);
                ddlTsm.DataTextField = "NAME";
                ddlTsm.DataValueField = "ID";
                ddlTsm.DataBind();
                lstInsert = new System.Web.UI.WebControls.ListItem("Select TSM", "");
                ddlTsm.Items.Insert(0, lstInsert);


                //Category
                if (Session["SelDevision"].ToString()!="")
                    sqlQuery = "SELECT DISTINCT ITEMSUBGROUPID,ITEMSUBGROUP FROM PItem WHERE ITEMSUBGROUPID IS NOT NULL AND ITEMTYPEID = '" + (string)Session["SelDevision"] + "' order by ITEMSUBGROUP";
                else
                    sqlQuery = "SELECT DISTINCT ITEMSUBGROUPID,ITEMSUBGROUP FROM PItem WHERE ITEMSUBGROUPID IS NOT NULL order by ITEMSUBGROUP";
                
                // Categories are item subgroups, limited to the selected division when
                // Session["SelDevision"] is non-empty.
                ddlCategory.DataSource = objGen.ExecuteSQL(connectionString, sqlQuery);
                ddlCategory.DataTextField = "ITEMSUBGROUP";
                ddlCategory.DataValueField = "ITEMSUBGROUPID";
                ddlCategory.DataBind();
                lstInsert = new System.Web.UI.WebControls.ListItem("Select Category", "");
                ddlCategory.Items.Insert(0, lstInsert);

                //Brand
                lstInsert = new System.Web.UI.WebControls.ListItem("Select " + lblBrand.Text.Substring(0, lblBrand.Text.Length - 2), "");
                // The placeholder built just above trims the last two characters of the brand
                // label, e.g. a label "Brand :" gives "Select Brand".
                if (Session["SelDevision"].ToString() != "")
                    sqlQuery = "SELECT DISTINCT BRANDID, BRAND FROM PITEM WHERE ITEMTYPEID = '" + (string)Session["SelDevision"] + "' order by BRAND";
                else
                    sqlQuery = "SELECT DISTINCT BRANDID, BRAND FROM PITEM order by BRAND";

                dSet = new System.Data.DataSet();
                dSet = objGen.ExecuteSQL(connectionString, sqlQuery);
                // Binds Tables[0] explicitly; the other dropdowns bind the DataSet, which binds
                // its first table just the same.
                ddlBrand.DataSource = dSet.Tables[0];
                ddlBrand.DataTextField = "BRAND";
                ddlBrand.DataValueField = "BRANDID";
                ddlBrand.DataBind();
                ddlBrand.Items.Insert(0, lstInsert);

                // Today's date is taken from the database server, not from the web server clock.
                DateTime theDate = Convert.ToDateTime(objGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select getdate()"));

                sqlQuery = "select name from settings where id='FIRSTMONTH'";
                // FIRSTMONTH must parse as a month number 1 to 12; a bad value throws, and the
                // catch below shows the load error.
                int val = int.Parse(objGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], sqlQuery));
                // Picks the fiscal year containing today. With FIRSTMONTH 4, a day in February of
                // year Y gives 1 April Y-1 to 31 March Y, and a day in June of Y gives 1 April Y
                // to 31 March Y+1. With 1, this branch never runs and the year is January to
                // December.
                if (theDate.Month < val)
                {

                    startDate = new DateTime(theDate.Year - 1, val, 1);
 
                    // The first of the start month minus one day is the last day of the month
                    // before it.
                    endDate = new DateTime(theDate.Year, val, 1).AddDays(-1);


                }
                else
                {
                    startDate = new DateTime(theDate.Year, val, 1);
                    endDate = new DateTime(theDate.Year + 1, val, 1).AddDays(-1);
                  

                }

                // Kept in session in yyyy-MMM-dd form, while the textboxes below use dd-MMM-yyyy.
                Session["FromDt"] = (startDate.ToString("yyyy-MMM-dd"));
                Session["ToDt"] = (endDate.ToString("yyyy-MMM-dd"));
        

                

                txtFromDt.Text = startDate.ToString("dd-MMM-yyyy");
                txtToDt.Text = endDate.ToString("dd-MMM-yyyy");

                // Only the text after the last '_' in DisplayRecent is passed as the record key,
                // e.g. "a_b_42" yields "42".
                if (Request.QueryString["DisplayRecent"] != null)
                    if (Request.QueryString["DisplayRecent"].ToString() != "")
                    {
                        OdbcDataReader dr;
                        dr = objGen.SearchRecentRecord(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                        try
                        {
                            // If several rows come back, the last row's criteria and parameter
                            // win.
                            while (dr.Read())
                            {
                                lblRecentCriteria.Text = dr["criteria"].ToString();
                                RecentReportParameter = dr["parameter"].ToString();
                            }
                        }
                        finally
                        {
                            // The reader is closed in finally even when reading throws.
                            dr.Close();
                        }
                        // Runs the report straight away so the replayed run shows on first load,
                        // while RecentReportParameter is still set.
                        btnGenerate_Click(sender, e);
                    }
            }
            catch (Exception ex)
            {
                // Any failure stops filling the remaining lists; lists already bound stay as they
                // are.
                exp.WriteToLog("TopNOutletReport page, Page_Load", ex.Message);
                lblError.Text = "Error while Loading Data in DropdownList.";
            }

        }
    }


    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        try
        {
            // A top count is required unless a saved run is being replayed.
            if (RecentReportParameter == "" && txtTop.Text.Trim() == "")
            {
                lblError.Text = "Enter value in Textbox";
                return;
            }
            // Only trimmed text equal to "0" is rejected here; any other non-empty text is passed
            // on as is.
            if (txtTop.Text.Trim() == "0")
            {
                lblError.Text = "Textbox value must be > 0";
                return;
            }

            // The date range goes to Session["strCriteria"] because the export handler reads it
            // for its header line.
            strCriteria = " From Date: " + txtFromDt.Text + " To Date: " + txtToDt.Text;
            Session["strCriteria"] = strCriteria;
            strCriteria = "Top " + txtTop.Text + " Outlet Report, " + ddlSelection.SelectedItem.Text + "Wise, For Period " + txtFromDt.Text + " To " + txtToDt.Text;
            lblReportHead.Text = strCriteria;

            strCriteria = "";

            // Each chosen filter adds "Name : value,". Region North and Brand X give "Region :
            // North, Brand : X," and the comma is trimmed below.
            if (ddlRegion.SelectedIndex > 0)
                strCriteria = strCriteria + "Region" + " : " + ddlRegion.SelectedItem.Text + ",";

            if (ddlState.SelectedIndex > 0)
                strCriteria = strCriteria + " " + "State" + " : " + ddlState.SelectedItem.Text + ",";

            if (ddlTsm.SelectedIndex > 0)
                strCriteria = strCriteria + " " + "TSM" + " : " + ddlTsm.SelectedItem.Text + ",";


            if (ddlCategory.SelectedIndex > 0)
                strCriteria = strCriteria + " " + "Category" + " : " + ddlCategory.SelectedItem.Text + ",";

            if (ddlBrand.SelectedIndex > 0)
                strCriteria = strCriteria + " " + "Brand" + " : " + ddlBrand.SelectedItem.Text + ",";



            if (strCriteria.Length > 0)
                strCriteria = strCriteria.Substring(0, strCriteria.Length - 1);
            lblCriteria.Text = strCriteria;

            // A replay clears the heading and criteria built from the controls, since those do not
            // reflect the saved run; lblRecentCriteria from the saved record is shown instead.
            if (RecentReportParameter != "")
            {
                lblReportHead.Text = "";
                lblCriteria.Text = "";

                // The saved parameter string is the argument list stored as execStmt when the run
                // was first made, appended unchanged.
                sqlQuery = "EXEC prTopNOutletReport " + RecentReportParameter;
            }
            else
            {
                // A fresh run clears any criteria left from a replay.
                lblRecentCriteria.Text = "";

                // Eleven quoted arguments in procedure order: login, division, selection, region,
                // state, TSM, category, brand, top, from date, to date. A placeholder selection
                // passes ''.
                execStmt = "'" + (string)Session["LoginId"] + "','" + (string)Session["SelDevision"] + "','" + EscapeSql(ddlSelection.SelectedValue.ToString()) + "','" + EscapeSql(ddlRegion.SelectedValue.ToString()) + "','" + EscapeSql(ddlState.SelectedValue.ToString()) + "','"+ EscapeSql(ddlTsm.SelectedValue.ToString())+"','" + EscapeSql(ddlCategory.SelectedValue.ToString()) + "','" + EscapeSql(ddlBrand.SelectedValue.ToString()) + "','" + EscapeSql(txtTop.Text) + "','" + EscapeSql(txtFromDt.Text) + "','" + EscapeSql(txtToDt.Text) + "'";
                // This text is stored with the run and comes back as lblRecentCriteria when it is
                // replayed.
                execStmtCriteria = lblReportHead.Text + " " + strCriteria;

                Session["ProcedureName"] = "prTopNOutletReport";
                string reportName = Session["SubMenu"].ToString();
                // Records the run so it can be replayed through DisplayRecent. The saved argument
                // list is what a replay executes.
                objGen.InsertRecentReport(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], DateTime.Now.ToString(), objGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0), "0", Session["ProcedureName"] + "_" + reportName, execStmt, execStmtCriteria, "");
                
                // Must build the same argument list as execStmt; otherwise a replayed run would
                // differ from the one first shown.
                sqlQuery = "EXEC prTopNOutletReport '" + (string)Session["LoginId"] + "','" + (string)Session["SelDevision"] + "','" + EscapeSql(ddlSelection.SelectedValue.ToString()) + "','" + EscapeSql(ddlRegion.SelectedValue.ToString()) + "','" + EscapeSql(ddlState.SelectedValue.ToString()) + "','" + EscapeSql(ddlTsm.SelectedValue.ToString()) +"','" + EscapeSql(ddlCategory.SelectedValue.ToString()) + "','" + EscapeSql(ddlBrand.SelectedValue.ToString()) + "','" + EscapeSql(txtTop.Text) + "','" + EscapeSql(txtFromDt.Text) + "','" + EscapeSql(txtToDt.Text) + "'";
            }

            dSet = objGen.ExecuteSQL(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], sqlQuery);

            string strTable = "";

            // The last flag is true only when a category is chosen. On screen the header texts are
            // empty and the first flag is false; the export passes true with headers.
            if (ddlCategory.SelectedValue.ToString() == "")
                strTable = exp.Export_to_Excel_TopNOutlet(System.Configuration.ConfigurationSettings.AppSettings["CompName"], "", "", "", "", dSet, false, true, false);
            else
                strTable = exp.Export_to_Excel_TopNOutlet(System.Configuration.ConfigurationSettings.AppSettings["CompName"], "", "", "", "", dSet, false, true, true);
            
            // The returned string is HTML markup shown through the label.
            Label1.Text = strTable;
            btnExportExcel.Enabled = true;

            // The export reuses this DataSet without querying again, so it always reflects the
            // last Generate. That is why the filter handlers disable export.
            Session["ds"] = dSet;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("TopNOutletReport page, btnGenerate_Click", ex.Message);
            lblError.Text = "Error while Generating Report.";
        }
    }


    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        try
        {
            string Username = (string)Session["UserName"];
            string Type = "_TopNOutletReport_";

            // The name is user name plus a timestamp down to the second in 12-hour "hh" form with
            // no AM/PM. Two exports by one user in the same second share a file.
            string filename = Username + Type + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            string mainHeader = "Top N Outlet Report";
            // Session["strCriteria"] holds the date range set by the last Generate.
            string line1 = "UserName:" + (string)Session["UserName"] + ", Report Criteria : " + ddlSelection.SelectedItem.Text.Trim() + "wise, " + Session["strCriteria"];
            // Each chosen filter is appended with a leading comma, e.g. "Top:10,Region :North".
            string line2 = "Top:" + txtTop.Text;

            if (ddlRegion.SelectedIndex > 0)
                line2 = line2 + ",Region" + " :" + ddlRegion.SelectedItem.Text;

            if (ddlState.SelectedIndex > 0)
                line2 = line2 + ",State" + " :" + ddlState.SelectedItem.Text;

            if (ddlTsm.SelectedIndex > 0)
                line2 = line2 + ",TSM" + " :" + ddlTsm.SelectedItem.Text;

            if (ddlCategory.SelectedIndex > 0)
                line2 = line2 + ",Category" + " :" + ddlCategory.SelectedItem.Text;

            if (ddlBrand.SelectedIndex > 0)
                line2 = line2 + ",Brand" + " :" + ddlBrand.SelectedItem.Text;
            
            string line3 = "";

            string strTable = string.Empty;
            

            // MapPath resolves the bare file name against the current request's folder, the same
            // folder the popup URL below is relative to.
            strTable = Server.MapPath(filename);

            // Same category flag as on screen, but with the header lines and the first flag true.
            if (ddlCategory.SelectedValue.ToString() == "")
                line3 = exp.Export_to_Excel_TopNOutlet(System.Configuration.ConfigurationSettings.AppSettings["CompName"], mainHeader, line1,"", line2, (DataSet)Session["ds"], true, true, false);
            else
                line3 = exp.Export_to_Excel_TopNOutlet(System.Configuration.ConfigurationSettings.AppSettings["CompName"], mainHeader, line1,"", line2, (DataSet)Session["ds"], true, true,true);
            StreamWriter SW;

            // AppendText creates the file or appends to an existing one with that name.
            SW = File.AppendText(strTable);
            SW.WriteLine(line3);

            // Closing flushes the text to disk before SaveAsExcel works on the path.
            SW.Close();



            // Session["IsExcel"] must be present; a missing value throws and lands in the catch
            // below.
            bool isExcel = Convert.ToBoolean(Session["IsExcel"].ToString());


            if (isExcel == true)
            {
                objGen.SaveAsExcel(strTable);
            }

            // Opens the written file in a named popup window; the file name is relative to the
            // page URL.
            string popupScript = "<script language=JavaScript>window.open('" + filename + "','TopNOutletReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            // The fixed key means the popup script is added once per response.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", popupScript);
            }


        }
        catch (Exception ex)
        {
            exp.WriteToLog("TopNOutletReport page, btnExportExcel_Click", ex.Message);
            lblError.Text = "Error while Export to Excel.";
        }
    }


    /// <summary>
    /// Only sets the error label; it does not stop a later Generate, which repeats the same checks.
    /// </summary>
    protected void txtTop_TextChanged(object sender, EventArgs e)
    {
        if (txtTop.Text.Trim() == "")
        {
            lblError.Text = "Enter value in Textbox";
            return;
        }
        if (txtTop.Text.Trim() == "0")
        {
            lblError.Text = "Textbox value must be > 0";
            return;
        }
    }


    /// <summary>
    /// Rebuilds the state and TSM lists for the chosen region, or the user-wide lists when the
    /// placeholder is chosen.
    /// </summary>
    protected void ddlRegion_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
           
            //State
            if (ddlRegion.SelectedIndex > 0)
            {
                // A chosen region lists every district with that STATEID, unordered and without
                // the user-area restriction.
                sqlQuery = "SELECT DISTINCT DISTRICTID,DISTRICT FROM AREALEVELMASTER where STATEID = '"+EscapeSql(ddlRegion.SelectedValue)+"'";
            }
            else if (ddlRegion.SelectedIndex == 0)
            {
                sqlQuery = "SELECT DISTINCT DISTRICTID,DISTRICT FROM AREALEVELMASTER,(select areaid from  AREAPARENTLIST,(select userareaid from UserAreaMapping where UserId ='" + (string)Session["LoginId"] + "') as a where AreaParentId like  '%' + a.UserAreaId + '%') as usermultiarea WHERE AREALEVELMASTER.AREAID = usermultiarea.AREAID  order by DISTRICT";
            }
            ddlState.DataSource = objGen.ExecuteSQL(connectionString, sqlQuery);
            ddlState.DataTextField = "DISTRICT";
            ddlState.DataValueField = "DISTRICTID";
            ddlState.DataBind();
            lstInsert = new System.Web.UI.WebControls.ListItem("Select State", "");
            ddlState.Items.Insert(0, lstInsert);

            //TSM
            if (ddlRegion.SelectedIndex > 0)
            {
                // TSMs whose area has the region id inside its AreaParentId, or is returned by
                // fnGetUserAreaParent for that region, still limited to the login's PARENTIDLIST
                // rows.
                sqlQuery = "select usermaster.name, usermaster.id from usermaster where AreaId in(select AreaId from AreaParentList where AreaParentId like '%" + EscapeSql(ddlRegion.SelectedValue) + "%' union select areacode from fnGetUserAreaParent('" + EscapeSql(ddlRegion.SelectedValue) + "')) and usermaster.id in (select distinct SUBSTRING(CUSTOMERDIVISIONSALESMAN.PARENTIDLIST,17,15) from CUSTOMERDIVISIONSALESMAN where CHARINDEX('" + (string)Session["LoginId"] + "',CUSTOMERDIVISIONSALESMAN.PARENTIDLIST) > 0) order by Name";
            }
            else if (ddlRegion.SelectedIndex == 0)
            {
                sqlQuery = "select usermaster.name, usermaster.id from usermaster where AreaId in((select AreaId from AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + (string)Session["LoginId"] + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') union select areacode from fnGetUserAreaParent('" + (string)Session["UserAreaID"] + "')) and usermaster.id in (select distinct SUBSTRING(CUSTOMERDIVISIONSALESMAN.PARENTIDLIST,17,15) from CUSTOMERDIVISIONSALESMAN where CHARINDEX('" + (string)Session["LoginId"] + "',CUSTOMERDIVISIONSALESMAN.PARENTIDLIST) > 0) order by Name";
            }
            ddlTsm.DataSource = objGen.ExecuteSQL(connectionString, sqlQuery);
            ddlTsm.DataTextField = "NAME";
            ddlTsm.DataValueField = "ID";
            ddlTsm.DataBind();
            lstInsert = new System.Web.UI.WebControls.ListItem("Select TSM", "");
            ddlTsm.Items.Insert(0, lstInsert);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("TopNOutletReport page, ddlRegion_SelectedIndexChanged", ex.Message);
            lblError.Text = "Error while Loading Data in State/TSM DropdownList.";
        }
        // Runs after the try even on error, so an outdated report cannot be exported under the new
        // filters.
        Label1.Text = "";
        btnExportExcel.Enabled = false;
    }


    protected void ddlCategory_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
         
            //Brand
            lstInsert = new System.Web.UI.WebControls.ListItem("Select " + lblBrand.Text.Substring(0, lblBrand.Text.Length - 2), "");
            // The placeholder restores the division-based brand list used on first load.
            if (ddlCategory.SelectedIndex == 0)
            {
                if (Session["SelDevision"].ToString() != "")
                    sqlQuery = "SELECT DISTINCT BRANDID, BRAND FROM PITEM WHERE ITEMTYPEID = '" + (string)Session["SelDevision"] + "' order by BRAND";
                else
                    sqlQuery = "SELECT DISTINCT BRANDID, BRAND FROM PITEM order by BRAND";
            }
            else if (ddlCategory.SelectedIndex > 0)
            {
                // A chosen category lists the brands of that subgroup, without the division
                // filter.
                sqlQuery = "SELECT DISTINCT BRANDID, BRAND FROM PItem WHERE ITEMSUBGROUPID ='" + EscapeSql(ddlCategory.SelectedValue) + "' order by BRAND";
            }


            dSet = new System.Data.DataSet();
            dSet = objGen.ExecuteSQL(connectionString, sqlQuery);
            ddlBrand.DataSource = dSet.Tables[0];
            ddlBrand.DataTextField = "BRAND";
            ddlBrand.DataValueField = "BRANDID";
            ddlBrand.DataBind();
            ddlBrand.Items.Insert(0, lstInsert);


        }
        catch (Exception ex)
        {
            exp.WriteToLog("TopNOutletReport page, ddlCategory_SelectedIndexChanged", ex.Message);
            lblError.Text = "Error while Loading Data in Brand DropdownList.";
        }
        Label1.Text = "";
        btnExportExcel.Enabled = false;
    }

    /// <summary>
    /// TSMs follow the narrowest area selected: state, then region, then the user's own areas.
    /// </summary>
    protected void ddlState_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            //TSM
            if (ddlState.SelectedIndex > 0)
            {
                sqlQuery = "select usermaster.name, usermaster.id from usermaster where AreaId in(select AreaId from AreaParentList where AreaParentId like '%" + EscapeSql(ddlState.SelectedValue) + "%' union select areacode from fnGetUserAreaParent('"+EscapeSql(ddlState.SelectedValue)+"')) and usermaster.id in (select distinct SUBSTRING(CUSTOMERDIVISIONSALESMAN.PARENTIDLIST,17,15) from CUSTOMERDIVISIONSALESMAN where CHARINDEX('" + (string)Session["LoginId"] + "',CUSTOMERDIVISIONSALESMAN.PARENTIDLIST) > 0) order by Name";
            }
            else if (ddlState.SelectedIndex == 0)
            {
                if (ddlRegion.SelectedIndex > 0)
                {
                    sqlQuery = "select usermaster.name, usermaster.id from usermaster where AreaId in(select AreaId from AreaParentList where AreaParentId like '%" + EscapeSql(ddlRegion.SelectedValue) + "%' union select areacode from fnGetUserAreaParent('" + EscapeSql(ddlRegion.SelectedValue) + "')) and usermaster.id in (select distinct SUBSTRING(CUSTOMERDIVISIONSALESMAN.PARENTIDLIST,17,15) from CUSTOMERDIVISIONSALESMAN where CHARINDEX('" + (string)Session["LoginId"] + "',CUSTOMERDIVISIONSALESMAN.PARENTIDLIST) > 0) order by Name";
                }
                else if (ddlRegion.SelectedIndex == 0)
                {
                    sqlQuery = "select usermaster.name, usermaster.id from usermaster where AreaId in((select AreaId from AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + (string)Session["LoginId"] + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') union select areacode from fnGetUserAreaParent('" + (string)Session["UserAreaID"] + "')) and usermaster.id in (select distinct SUBSTRING(CUSTOMERDIVISIONSALESMAN.PARENTIDLIST,17,15) from CUSTOMERDIVISIONSALESMAN where CHARINDEX('" + (string)Session["LoginId"] + "',CUSTOMERDIVISIONSALESMAN.PARENTIDLIST) > 0) order by Name";
                }
            }
            
            ddlTsm.DataSource = objGen.ExecuteSQL(connectionString, sqlQuery);
            ddlTsm.DataTextField = "NAME";
            ddlTsm.DataValueField = "ID";
            ddlTsm.DataBind();
            lstInsert = new System.Web.UI.WebControls.ListItem("Select TSM", "");
            ddlTsm.Items.Insert(0, lstInsert);


        }
        catch (Exception ex)
        {
            exp.WriteToLog("TopNOutletReport page, ddlState_SelectedIndexChanged", ex.Message);
            lblError.Text = "Error while Loading Data in TSM DropdownList.";
        }
        // Clears the shown report and disables export, as the other filter handlers do.
        Label1.Text = "";
        btnExportExcel.Enabled = false;
    }
}

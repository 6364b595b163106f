/*
 * Lets a user build a list of customer or item group filters, turns them into a WHERE clause and
 * runs the prAvailabilityAnalysis stored procedure to fill a grid. Page_Load fills the row and
 * criteria dropdowns and creates the "grpList" table, which is kept in session.
 * ddlCriteria_SelectedIndexChanged loads the values for the chosen criterion, and the add and
 * remove handlers keep lstCriteria and grpList in step. btnGenerate_Click reads grpList, stores
 * the WHERE clause under a user-plus-timestamp key, runs the procedure, and leaves the DataSet,
 * criteria text and command in session. The export and favourite handlers read those session
 * values, so they depend on an earlier generate.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class AvailabilityAnalysis : System.Web.UI.Page
{
		GenClass genObj = new GenClass();
    Export exp = new Export();
    DataSet dsRow = new DataSet();
    DataSet dsCriteria = new DataSet();
    DataSet dsValue = new DataSet();
    DataSet dtset = new DataSet();
    DataTable dataTable;
    string strSelDivision = "";
    string query = "";
    string Criteria = "";
    string rptCriteria = "";
    string abc = "";
    string execStmt = "",execStmtCriteria = "";
    DataSet oDS = new DataSet();
    /// <summary>
    /// Filled from a recent-report record during the first load; when it is non-empty,
    /// btnGenerate_Click runs this saved argument list instead of building new ones. Fields start
    /// empty on every request, so it only carries a value within that load.
    /// </summary>
    string RecentReportParameter = "";
 
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            // Disabling the button stops a second submit while the report runs; the explicit
            // postback reference is needed because a disabled button no longer posts back by
            // itself.
            btnGenerate.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(this.btnGenerate, "").ToString());
            btnExportExcel.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(this.btnExportExcel, "").ToString());
            btnAddFavourite.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(this.btnAddFavourite, "").ToString());
            txtAreaName.Visible = false;
            MyLnkButton.Visible = false;
            txtAreaName.Attributes.Add("readonly", "readonly");
            txtAreaID.Text = "";
            
            try
            {
                query = "";
                // Row choices leave out the ITEM, ITEMSIZE, DISTRIBUTOR and BRAND groups; the
                // criteria query below differs only in keeping ITEMSIZE.
                query = "select ControlName,Parameter from reportcontrolmaster where controlid in(select distinct groupid from GROUPAPPLICABILITY where applicable in('CUSTOMER','ITEM') and groupid not in('ITEM','ITEMSIZE','DISTRIBUTOR','BRAND')) order by reportcontrolmaster.controlname";
                dsRow = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Category", query);
                ddlRow.DataSource = dsRow.Tables["Category"];
                ddlRow.DataTextField = "ControlName";
                ddlRow.DataValueField = "Parameter";
                ddlRow.DataBind();
                // The "NONE" entry sits at index 0, which btnGenerate_Click treats as no row
                // grouping and passes as an empty string.
                ddlRow.Items.Insert(0, "NONE");
                
                query = "";
                query = "select ControlName,Parameter from reportcontrolmaster where controlid in(select distinct groupid from GROUPAPPLICABILITY where applicable in('CUSTOMER','ITEM') and groupid not in('ITEM','DISTRIBUTOR','BRAND')) order by reportcontrolmaster.controlname";
                dsCriteria = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Criteria", query);
                ddlCriteria.DataSource = dsCriteria.Tables["Criteria"];
                ddlCriteria.DataTextField = "ControlName";
                ddlCriteria.DataValueField = "Parameter";
                ddlCriteria.DataBind();
                ddlCriteria.Items.Insert(0, "Select Criteria");

                // grpList holds one row per chosen filter: the criterion parameter, the display
                // text exactly as shown in lstCriteria, and the selected ID. Name is the primary
                // key, so btnRemoveCriteria_Click can find a row by list text, and adding the same
                // text twice throws.
                dataTable = dtset.Tables.Add("GroupList");
                dataTable.Columns.Add("AvailabilityGroupID", typeof(System.String));
                dataTable.Columns.Add("Name", typeof(System.String));
                dataTable.Columns.Add("ID", typeof(System.String));
                DataColumn[] PrimaryKey = new DataColumn[1];
                PrimaryKey[0] = dataTable.Columns[1];
                dataTable.PrimaryKey = PrimaryKey;
                // The session holds this table object, and later postbacks read it back and change
                // it in place.
                Session["grpList"] = dataTable;
                if ((Request.QueryString["DisplayRecent"] != null) && (Request.QueryString["DisplayRecent"].ToString() != ""))
                {
					OdbcDataReader dr;
                    // The recent-report key is the text after the last underscore, e.g. "x_42"
                    // gives "42"; with no underscore, LastIndexOf returns -1 and the whole value
                    // is used.
                    dr = genObj.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                    while (dr.Read())
                    {
                        // If the reader returns several rows, the values from the last row are
                        // kept.
                        lblRecentCriteria.Text = dr["criteria"].ToString();
                        RecentReportParameter = dr["parameter"].ToString();

                    }
                    // lstCriteria is empty on a first load, so the generate call only gets past
                    // its check because RecentReportParameter was set above.
                    btnGenerate_Click(sender, e);
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog(" AvailabilityAnalysis.aspx.cs :Page_Load", ex.ToString());
            }
        }
    }

    protected void ddlCriteria_SelectedIndexChanged(object sender, EventArgs e)
    {
        try  
        {
            ddlValue.Items.Clear();
            // AREA is picked through the read-only text box and link button, with its ID in
            // txtAreaID, instead of the value dropdown.
            if (ddlCriteria.SelectedValue.ToString() == "AREA")
            {
                ddlValue.Visible = false;
                txtAreaName.Visible = true;
                MyLnkButton.Visible = true;
            }
            else
            {
                ddlValue.Visible = true;
                txtAreaName.Visible = false;
                MyLnkButton.Visible = false;
                
                query = "";
                Criteria = ddlCriteria.SelectedValue.ToString();
                
                int RecCountcust;
                // A non-zero count of CUSTOMER applicability sends the lookup to pcustomer,
                // limited to the customers fnGetCustomersOnly returns for the login; any other
                // criterion reads pitem.
                RecCountcust = int.Parse(genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select count(groupid) from GROUPAPPLICABILITY where applicable in('CUSTOMER') and GroupId = '" + Criteria + "'"));
                if (RecCountcust > 0)
                {
                    // Column names come from the criterion value plus a suffix; e.g. ZONE reads
                    // ZONEID as ID and ZONE as Name.
                    query = "select distinct " + Criteria + "ID as ID," + Criteria + " as Name from pcustomer inner join (select distinct customerid as custid from fnGetCustomersOnly('" + Session["LoginId"] + "')) as Customers on Customers.custid=pcustomer.customerid";
                }
                else
                {
                    // Session["SelDevision"] must be present; an empty string means no division
                    // filter on items.
                    if (Session["SelDevision"].ToString() == "")
                    {
                        strSelDivision = "";
                    }
                    else
                    {
                        strSelDivision = "where itemtypeid='" + Session["SelDevision"].ToString() + "'";
                    }
                    query = "select distinct " + Criteria + "ID as ID," + Criteria + " as Name from pitem " + strSelDivision;
                }
                dsValue = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Value", query);
                ddlValue.DataSource = dsValue.Tables["Value"];
                ddlValue.DataTextField = "Name";
                ddlValue.DataValueField = "ID";
                ddlValue.DataBind();
                ddlValue.Items.Insert(0, "Select Value");
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog(" AvailabilityAnalysis.aspx.cs :ddlCriteria_SelectedIndexChanged", ex.ToString());
        }
    }

    protected void btnAddCriteria_Click(object sender, EventArgs e)
    {
        try
        {
            if (ddlCriteria.SelectedValue.ToString() == "AREA")
            {
                // The AREA row is added only when an area ID has been filled in, and its ID comes
                // from txtAreaID rather than a dropdown.
                if (txtAreaID.Text != "")
                {
                    lstCriteria.Items.Add(ddlCriteria.SelectedItem.Text + ":  " + txtAreaName.Text);
                    dataTable = (DataTable)Session["grpList"];
                    DataRow SelCriteria = dataTable.NewRow();
                    SelCriteria["AvailabilityGroupID"] = ddlCriteria.SelectedValue.ToString();
                    SelCriteria["Name"] = ddlCriteria.SelectedItem.Text + ":  " + txtAreaName.Text;
                    SelCriteria["id"] = txtAreaID.Text;
                    dataTable.Rows.Add(SelCriteria);
                    Session["grpList"] = dataTable;
                }
            }
            else if ((lstCriteria.Items.FindByText(ddlCriteria.SelectedItem.Text + ":  " + ddlValue.SelectedItem.Text) == null) && ddlCriteria.SelectedItem.Text != "Select Criteria" && ddlValue.SelectedItem.Text != "Select Value")
            {
                lstCriteria.Items.Add(ddlCriteria.SelectedItem.Text + ":  " + ddlValue.SelectedItem.Text);
                dataTable = (DataTable)Session["grpList"];
                DataRow SelCriteria = dataTable.NewRow();
                SelCriteria["AvailabilityGroupID"] = ddlCriteria.SelectedValue.ToString();
                SelCriteria["Name"] = ddlCriteria.SelectedItem.Text + ":  " + ddlValue.SelectedItem.Text;
                SelCriteria["id"] = ddlValue.SelectedValue.ToString();
                dataTable.Rows.Add(SelCriteria);
                Session["grpList"] = dataTable;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AvailabilityAnalysis.aspx.cs :btnAddCriteria_Click()", ex.ToString());
        }
    }

    protected void btnRemoveCriteria_Click(object sender, EventArgs e)
    {
        if (lstCriteria.SelectedIndex != -1)
        {
            dataTable = (DataTable)Session["grpList"];
            // The list text matches the Name key because both were built from the same string when
            // the criterion was added.
            DataRow DR = dataTable.Rows.Find(lstCriteria.SelectedItem.Text);
            dataTable.Rows.Remove(DR);
            Session["grpList"] = dataTable;
            lstCriteria.Items.Remove(lstCriteria.SelectedItem.Text);
        }
    }
		
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        lblErrorMessage.Text = "";
        string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        OdbcConnection objConn = new OdbcConnection(connectionString);
        int iCnt = 0;
        // Counts the list items, so iCnt ends up equal to lstCriteria.Items.Count.
        foreach (ListItem item in lstCriteria.Items)
        {
            string criteria = item.Text;
            iCnt += 1;
        }
        // Runs when filters exist or a recent report was loaded; otherwise only the error message
        // is set.
        if (iCnt > 0 || RecentReportParameter != "")
        {
            string custcriteria = "";
            string itemcriteria = "";
            string custcriteriavalue = "";
            string itemcriteriavalue = "";
            string strcustId = "";
            string stritemId = "";
            string prevcustid = "";
            string previtemid = "";
            string wherestring = "";

            wherestring = "WHERE ";

            dataTable = (DataTable)Session["grpList"];
            int RecCount;
            try
            {
                if (ddlRow.SelectedIndex == 0)
                {
                    strSelDivision = "";
                }
                else
                {
                    strSelDivision = ddlRow.SelectedValue.ToString();
                }


                if (Session["SelDevision"].ToString() == "")
                {
                    wherestring = "WHERE ";
                    rptCriteria = "ITEMTYPE: ALL,";
                }
                else
                {
                    // The division condition uses double quotes as the SQL string delimiter, and
                    // each IN list below follows the same quoting.
                    wherestring = "WHERE PITEM.ITEMTYPEID=\"" + Session["SelDevision"].ToString() + "\" AND ";
                    rptCriteria = "ITEMTYPE: " + Session["Division"].ToString() + ",";
                }


                
                // Sorting by group and then by name puts all rows of one criterion next to each
                // other. The loop relies on this, because it closes a criterion's IN list as soon
                // as the group changes.
                DataRow[] drData = dataTable.Select(null, "AvailabilityGroupID ASC,Name ASC");
                for (int i = 0; i <= drData.GetUpperBound(0); i++)
                {
                    Criteria = drData[i][0].ToString();
                    
									int CustomerRecCount;
									CustomerRecCount = int.Parse(genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select count(groupid) from GROUPAPPLICABILITY where applicable in('CUSTOMER') and GroupId = '" + Criteria + "'"));
									if (CustomerRecCount > 0)
                    {
											// When a different customer criterion begins, the
											// collected IDs are closed off. The trailing ", " is
											// trimmed and the list is appended as an IN condition,
											// e.g. IDs 1 and 2 for ZONE give PCUSTOMER.ZONEID
											// IN("1", "2") AND.
											if (prevcustid!= Criteria && prevcustid !="")
											{
												strcustId = strcustId.Substring(0, strcustId.Length - 2);
												wherestring += "PCUSTOMER." + prevcustid + "ID IN(" + strcustId + ") AND ";
												rptCriteria += custcriteria + ","; 
												custcriteriavalue="";strcustId="";custcriteria="";
											}

											// Double quotes inside the ID are doubled so the value
											// stays inside its quoted literal.
											strcustId += "\"" + drData[i][2].ToString().Replace("\"", "\"\"") + "\", ";
											RecCount = custcriteriavalue.IndexOf("\"" + Criteria + "\"");
											if (RecCount != 0)
											{
												custcriteriavalue += "\"" + drData[i][0].ToString() + "\", ";
											}
											int subCount;
											// When custcriteria does not start with "Criterion: ",
											// the full Name and a comma are appended; only when it
											// starts there is that prefix stripped and ", " used.
											// On the first row custcriteria is empty, IndexOf
											// returns -1, and the full Name is used.
											subCount = custcriteria.IndexOf(Criteria + ": ");
											if (subCount != 0)
											{
												custcriteria += drData[i][1].ToString() + ",";
											}
											else
											{
												custcriteria += drData[i][1].ToString().Replace(Criteria + ": ", "") + ", ";
											}
											prevcustid = Criteria;
										}
                    else
                    {
											// Item criteria are grouped the same way as customer
											// ones, but the conditions go on PITEM columns.
											if (previtemid!= Criteria && previtemid !="")
											{
												stritemId = stritemId.Substring(0, stritemId.Length - 2);
												wherestring += "PITEM." + previtemid + "ID IN(" + stritemId + ") AND ";
												rptCriteria += itemcriteria + ","; 
												itemcriteriavalue="";stritemId="";itemcriteria="";
											}

											stritemId += "\"" + drData[i][2].ToString() + "\", ";
											RecCount = itemcriteriavalue.IndexOf("\"" + Criteria + "\"");
											if (RecCount != 0)
											{
												itemcriteriavalue += "\"" + drData[i][0].ToString() + "\", ";
											}
											int subCount;
											subCount = itemcriteria.IndexOf(Criteria + ": ");
											if (subCount != 0)
											{
												itemcriteria += drData[i][1].ToString() + ",";
											}
											else
											{
												itemcriteria += drData[i][1].ToString().Replace(Criteria + ": ", "") + ", ";
											}
											previtemid = Criteria;
										}
											
                }
                // After the loop, the last open customer group and the last open item group still
                // have to be closed off.
                if (strcustId != "")
                {
                    strcustId = strcustId.Substring(0, strcustId.Length - 2);
                    wherestring += "PCUSTOMER." + prevcustid + "ID IN(" + strcustId + ") AND ";
										rptCriteria += custcriteria + ","; 
                }
                if (stritemId != "")
                {
                    stritemId = stritemId.Substring(0, stritemId.Length - 2);
                    wherestring += "PITEM." + previtemid + "ID IN(" + stritemId + ") AND ";
									rptCriteria += itemcriteria + ","; 
                }
                // Drops the final "AND " (four characters); when no condition was added, the
                // clause stays as "WHERE ".
                if (wherestring != "WHERE ")
                {
                    wherestring = wherestring.Substring(0, wherestring.Length - 4);
                    
                }
                // Spaces are removed and then the last two characters are cut. E.g. "ITEMTYPE:
                // ALL,Zone:  North,," becomes "ITEMTYPE:ALL,Zone:North,," and then
                // "ITEMTYPE:ALL,Zone:North".
                rptCriteria=rptCriteria.Replace(" ","");
                rptCriteria= rptCriteria.Substring(0,rptCriteria.Length-2);
                Session["rptCriteria"] = rptCriteria;

                string TimeStamp;
                // The format uses a 12-hour clock and a short month name. Appending it to the user
                // ID gives a per-run key, which is stored with the WHERE clause and also passed as
                // the third procedure argument.
                TimeStamp = Convert.ToString((DateTime.Parse(DateTime.Now.ToString())).ToString("yyyyMMMddhhmmss"));
                string UserId;
                UserId = Session["UserId"] + TimeStamp;
                
                genObj.InsertTimeStamp(ConfigurationSettings.AppSettings["ConnectionString"], UserId, wherestring);

                string strCmd;
                if (RecentReportParameter != "")
                {
                    // A loaded recent report is run with its saved argument list exactly as
                    // stored.
                    strCmd = "exec prAvailabilityAnalysis " + RecentReportParameter;
                    lblErrorMessage.Text = "";
                }
                else
                {
                    lblRecentCriteria.Text = "";
                    execStmt = "'" + Session["UserId"] + "', '" + strSelDivision + "', '" + UserId + "'";
                    execStmtCriteria = "ROW:" + strSelDivision + " " + rptCriteria;
                    Session["ProcedureName"] = "prAvailabilityAnalysis";
                    abc = Session["SubMenu"].ToString();
                    // execStmt matches the argument part of strCmd, and the entry is recorded
                    // under the procedure name joined to the current submenu.
                    genObj.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], Session["UserId"].ToString(), System.DateTime.Now.ToString(), genObj.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0), "0", (Session["ProcedureName"] + "_" + abc), execStmt, execStmtCriteria, "");
                    strCmd = "exec prAvailabilityAnalysis '" + Session["UserId"] + "', '" + strSelDivision + "', '" + UserId + "'";
                }
                OdbcCommand Cmd = new OdbcCommand();
                Cmd.Connection = objConn;
                Cmd.CommandText = strCmd;
                // A timeout of 0 lets the ODBC command wait without limit.
                Cmd.CommandTimeout = 0;

                OdbcDataAdapter objOCmd = new OdbcDataAdapter();
                objOCmd.SelectCommand = Cmd;
                DateTime startTime = DateTime.Now;
                string startTimeOfDay;
                startTimeOfDay = System.DateTime.Now.ToString("T");
                // Fill opens the closed connection itself and closes it afterwards; the finally
                // block only closes it if it is still open.
                objOCmd.Fill(oDS);
                // Export reads this DataSet from the session.
                Session["ds"] = oDS;

                DateTime endTime = DateTime.Now;

                TimeSpan Timetaken;
                // Elapsed time is taken from the time-of-day difference and logged as
                // hours:minutes:seconds.
                Timetaken = System.DateTime.Now.TimeOfDay - startTime.TimeOfDay;

                dgReportGrid.DataSource = oDS;
                dgReportGrid.DataBind();

                btnExportExcel.Enabled = true;
                btnAddFavourite.Enabled = true;

                // Writes one comma-separated log line; commas in the criteria text become spaces
                // so it stays a single field.
                exp.WriteToReportLog("Availability Analysis," + Session["UserName"].ToString() + "," + DateTime.Now.Date + "," + ddlRow.SelectedItem.Text + ",,," + rptCriteria.Replace(',', ' ') + "," + startTimeOfDay + "," + endTime.ToString("T") + "," + System.DateTime.Now.ToString("T") + "," + Timetaken.Hours + ":" + Timetaken.Minutes + ":" + Timetaken.Seconds);
                // Add Favourite reads this command text.
                Session["strCmd"] = strCmd;
                
            }
            catch (Exception ex)
            {
                exp.WriteToLog("AvailabilityAnalysis.aspx.cs :btnGenerate_Click()", ex.ToString());
            }
            finally
            {
                if (objConn.State == ConnectionState.Open)
                {
                    objConn.Close();
                }
            }
        }
        else
        {
            lblErrorMessage.Text = "Please add valid entry in Rows.";
        }
    }

    protected void btnExportExcel_Click(object sender, System.EventArgs e)
    {
        // The file name joins the user name and a 12-hour timestamp, and the file goes into the
        // folder held in Session["EXCELPATH"].
        string strFilename = (string)Session["UserName"] + "_AvailabilityAnalysis_" + Convert.ToString((DateTime.Parse(DateTime.Now.ToString())).ToString("yyyyMMMddhhmmss")) + ".xls";
        string strHead1 = "Availability Analysis";
        string strHead2 = "";
        String strData = String.Empty;
        string filePath = String.Empty;
        filePath = Session["EXCELPATH"].ToString() + strFilename;
        // AppendText would add to an existing file of the same name, so that file is deleted
        // first.
        if (System.IO.File.Exists(filePath))
        {
            System.IO.File.Delete(filePath);
        }
        System.IO.StringWriter stringWrite = new System.IO.StringWriter();
        HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
        // Builds the export text from Session["ds"], so a report must have been generated in this
        // session first.
        strHead2 = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], strHead1, "", "", "", (DataSet)Session["ds"], true, true);

        System.IO.StreamWriter sw = System.IO.File.AppendText(filePath);
        sw.WriteLine(strHead2);
        sw.Close();

        // Session["IsExcel"] decides whether the written file is also passed to SaveAsExcel.
        Boolean IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (IsExcel)
        {
            genObj.SaveAsExcel(filePath);
        }

        // The popup opens the file by name alone, relative to the page; the startup script is
        // registered only once under its key.
        string strPop = "<script language=JavaScript>window.open('" + strFilename + "','Availability Analysis','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strPop);
        }
    }
    protected void btnAddFavourite_Click(object sender, System.EventArgs e)
    {

        string ControlId = "531";
        string strTitle = "";
        string rptHead = "";
        // Needs Session["rptCriteria"] from an earlier generate; its commas become spaces in the
        // title.
        string strRptTitle = "Availability Analysis For " + ((string)Session["rptCriteria"]).Replace(',', ' ');

        string TimeStamp;
        String UserId;
        TimeStamp = Convert.ToString((DateTime.Parse(DateTime.Now.ToString())).ToString("yyyyMMMddhhmmss"));
        // The user-plus-timestamp key is passed as ID, so the favourite page can find the session
        // values stored under it.
        UserId = Session["UserId"] + TimeStamp;
        Session["fvrowGrp" + UserId] = "";
        strTitle = "";
        rptHead = "WISE: CRITERIA:";
        Session["strSql"] = "";

        string selection;
        selection = "\"" + (string)Session["strCmd"] + "\"";
        // The saved command is wrapped in double quotes, and its single quotes are turned into
        // double quotes as well.
        selection = selection.Replace("'", "\"");
        Session["selection" + UserId] = selection;

        string transferpath;
        // The selection argument carries only the empty title in quotes; the real command travels
        // through Session["selection" + UserId].
        transferpath = "AddFavouriteReport.aspx?ControlId=" + ControlId + "&RptTitle=" + strRptTitle + "&selection='" + strTitle + "'&ReportHead=" + rptHead + "&ID=" + UserId;
        string outputpath;
        outputpath = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=200\");mywin.location.href=\"" + transferpath + "\";mywin.focus();</script>";
        Response.Write(outputpath);


    }

}

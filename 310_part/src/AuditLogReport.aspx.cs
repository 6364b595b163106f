/*
 * Builds an audit log report page with two views. The summary view, from btnGo_Click, counts each
 * user's distinct login days per branch over a date range. The detail view, from
 * btnDetailLog_Click, lists each session's login, logout and logged changes. Both handlers build
 * their SQL text from the filter controls and keep the results in Session["ds"] and
 * Session["dsDetail"]. The navigator handlers rebind the grids from those datasets. Export_Click
 * and Text_Click write whichever dataset the radio button selects, so the matching search must run
 * before its export.
 */
using System;
using System.IO;
using System.Web;
using System.Data;
using System.Text;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Configuration;
using System.Web.Mail;
using Smile.net;
using System.Data.Odbc;

public partial class AuditLogReport : System.Web.UI.Page
{
	protected Smile.net.DataGridNavigator dgCenterNav;
	/// <summary>
	/// Recomputed by the detail-grid navigator handlers only to derive Session["Pages"]; the values
	/// are not kept between requests.
	/// </summary>
	private int Oldds, PageCount;
	/// <summary>
	/// Summary-grid counterparts of Oldds and PageCount, used the same way by the dgShort navigator
	/// handlers.
	/// </summary>
	private int OlddsShort, PageCountShort;
	GenClass cmGen = new GenClass();
	Export exp = new Export();
	Report rpt = new Report();	
	/// <summary>
	/// Starts as the filter conditions and is then wrapped into the full SELECT statement, so after
	/// a search it holds the whole query text.
	/// </summary>
	string whereClause="";
	DistributorClass dmDistributor = new DistributorClass();
	string query = "";
	string strConn;
	
    string strLoginId;
    /// <summary>
    /// These five style strings stay empty until fetchExcelCss fills them, which Export_To_Excel
    /// does before building any markup.
    /// </summary>
    private string excelHeader;
    private string excelTitle;
    private string excelTD;
    private string excelTotal;
    private string excelMainHeader;
    private int intUserType;
    private int intFileExtensionCount;
	
	protected void Page_Load(object sender, EventArgs e)
	{
		// Each button is disabled on click so it cannot be pressed again, and the explicit
		// postback reference still sends its server event even though the button is disabled.
		btnGo.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGo, "").ToString());
		btnDetailLog.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnDetailLog, "").ToString());
		Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Export, "").ToString());
		lblErrorMsg.Text="";
		strLoginId=(string)(Session["LoginId"]);

        // Unboxing with a cast means a missing LoginType session value throws here instead of
        // defaulting.
        intUserType = (int)Session["LoginType"];

        if (!this.Page.IsPostBack)
		{
            // On first load this makes sure a 'FileExtension' row exists in Settings, inserting
            // 'xlsx' when the count is 0. Export_Click later reads that row's Name as the Excel
            // file extension.
            intFileExtensionCount =Convert.ToInt32(cmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select count(*) from Settings where id='FileExtension'"));
            if (intFileExtensionCount == 0)
            {
                query = string.Empty;
                query = "insert into Settings(Id,Name)" +
                "values('FileExtension','xlsx')";
                cmGen.ExecuteSQLStmt(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], query);
            }
            
			
			// Both dates default to today in dd-MMM-yyyy, the eleven-character form the search
			// handlers validate first.
			txtFromDate.Text=(DateTime.Today).ToString("dd-MMM-yyyy");
			txtToDate.Text=(DateTime.Today).ToString("dd-MMM-yyyy");
			
		
			
			fillCombo();
			
			
			navigatorSetting(false);
		
			navigatorSettingShort(false);
			
			// A missing RowCount converts to 0. A positive value pages the detail grid at that
			// size and fixes the summary grid at 4 rows per page. Zero or a negative value turns
			// paging off on both grids.
			int rowCount = Convert.ToInt32(Session["RowCount"]);

			if (rowCount > 0)
			{
				dgAuditLog.AllowPaging=true;
				dgAuditLog.PageSize=rowCount;
				dgShortAuditLog.AllowPaging=true;
				dgShortAuditLog.PageSize=4;
			}
			else
			{
				dgAuditLog.AllowPaging=false; 
				dgShortAuditLog.AllowPaging=false;
			}
		}
		// Expiring the response in the past and sending no-cache makes the browser request the
		// report again instead of showing a stored copy.
		Response.Buffer = true;
		Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
		Response.Expires = 0;
		Response.CacheControl = "no-cache";
	
	}
	
	
	private void fillCombo()
	{
		Session["ErrorLocation"]="Error in AuditLogReport.aspx.cs :fillCombo()";
		Session["ErrorPosition"]="Before delete FillDropDown";
		
		try
		{
            // The first part starts at the table name with no select keyword and is passed to
            // FillDropDown as is, while the unioned part below carries its own full select. Users
            // of types 1, 2, 6 and 0 are limited to the children that fngetUserChildren returns
            // for the session user.
            query = "UserMaster" +
                    " where type in (1,2,6,0)" +
                    " and id in(select usercode from fngetUserChildren('" + (string)Session["UserId"] + "')) ";

            // Login types 1 and 0 also see every type-6 user, whether or not that user sits under
            // them in the hierarchy.
            if (intUserType == 1 || intUserType == 0)
            {
                query += " union " +
                        "select * from UserMaster " +
                        "where type in (6) ";
            }

            // This order by comes last, so it sorts the whole union and not only its final part.
            query += " order by Name ";

            ddlUserName.DataSource = cmGen.FillDropDown(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], query);
            ddlUserName.DataTextField = "Name";
			ddlUserName.DataValueField ="id";
			ddlUserName.DataBind();
			// Preselects the logged-in user so a search with untouched filters reports on that
			// user.
			ddlUserName.SelectedValue = (string)Session["UserId"];
        }
		catch(OdbcException Ex)
		{
			// Only ODBC errors are logged here; any other exception leaves the method.
			exp.WriteToLog("AuditLogReport.aspx.cs :fillCombo()",Ex.ToString());
		}	
	}
	
	/// <summary>
	/// Shows or hides the three detail-grid navigator controls together.
	/// </summary>
	private void navigatorSetting(bool bVal )
	{
		dgCenterNav.Visible=bVal;
		dgLeftNav.Visible = bVal;
		dgRightNav.Visible = bVal;
	}

	/// <summary>
	/// Shows or hides the three summary-grid navigator controls together.
	/// </summary>
	private void navigatorSettingShort(bool bVal )
	{
		dgShortCentreNav.Visible=bVal;
		dgShortLeftNav.Visible = bVal;
		dgShortRightNav.Visible = bVal;
	}
	
	protected void btnGo_Click(object sender, EventArgs e)
	{
		// The summary grid and its rows are shown, and the detail grid is hidden until
		// btnDetailLog_Click runs.
		dgShortAuditLog.Visible=true;
		rowSummary.Visible=true;
		rowNav.Visible=true;
		dgAuditLog.Visible=false;
		
		Session["ErrorLocation"]="Error in AuditLogReport.aspx.cs :btnGo_Click()";
		Session["ErrorPosition"]="Before Select User";
		
		try
		{
			// Export_To_Excel prints this time as "Generated On" and then clears it, so only the
			// first export after a search shows the search time and later exports fall back to the
			// current time.
			Session["GeneratedOnDateTime"] = DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");
		
			bool	FromValid = true,ToValid = true;
			if(txtFromDate.Text != "" && txtToDate.Text != "")
			{
				FromValid = true;
				ToValid = true;
				// An eleven-character value has a two-digit day and is checked against
				// dd-MMM-yyyy. Any other length, for example a one-digit day, is checked against
				// d-MMM-yyyy.
				if (txtFromDate.Text.Length == 11 && txtFromDate.Text != "")
				{
					FromValid = rpt.ValidateDate(txtFromDate.Text,"dd-MMM-yyyy");
				}
				else if(txtFromDate.Text != "")
				{
					FromValid = rpt.ValidateDate(Convert.ToString(txtFromDate.Text),"d-MMM-yyyy");
				}
				
				if (txtToDate.Text.Length == 11 && txtToDate.Text != "")
				{
					ToValid = rpt.ValidateDate(txtToDate.Text,"dd-MMM-yyyy");
				}
				else if(txtToDate.Text != "")
				{
					ToValid = rpt.ValidateDate(Convert.ToString(txtToDate.Text),"d-MMM-yyyy");
				}

				// ToValid != false is the same test as ToValid == true, so both dates must pass
				// validation.
				if ( FromValid == true &&  ToValid != false)
				{
					// The range check parses with the current culture's rules, separately from the
					// format check above.
					if (txtFromDate.Text != "" && txtToDate.Text != "" && Convert.ToDateTime(txtToDate.Text) < Convert.ToDateTime(txtFromDate.Text))
					{
						lblErrorMsg.Text = "To Date Should Be Greater Than Or Equal To From Date";
						dgAuditLog.DataSource = null;
						dgAuditLog.DataBind();
						dgShortAuditLog.DataSource = null;
						dgShortAuditLog.DataBind();
						
					}
					else
					{
						// This text becomes the criteria line in the Excel exports.
						Session["criteriaClause"]= " User Name = "+ddlUserName.SelectedItem.Text;
					
						DateTime	FDate=DateTime.Parse(txtFromDate.Text),TDate=DateTime.Parse(txtToDate.Text);
						// if IsChild is checked under taht tempplate id under loginid....
						
                        if (chkIsChild.Checked)
                        {
                            // With chkIsChild checked, the filter covers every user returned by
                            // fngetUserChildren for the selected user; otherwise it covers just
                            // that user. Single quotes are doubled inside the literal.
                            whereClause = " audittrail.userid in(select usercode from fngetUserChildren('" + ddlUserName.SelectedValue.Replace("'", "''") + "')) ";
                        }
                        else
                        {
                            whereClause = " audittrail.userid ='" + ddlUserName.SelectedValue.Replace("'", "''") + "' ";
                        }
                        // Style 120 gives yyyy-mm-dd, and the first ten characters compare as
                        // strings in date order. Both bounds therefore include the whole day and
                        // ignore the time; for example, the same from and to date returns that
                        // whole day.
                        whereClause = whereClause+" and convert(varchar(10),AuditTrail.LoginDateTime,120) >= '" + FDate.ToString("yyyy-MM-dd") + "' and convert(varchar(10),AuditTrail.LoginDateTime,120) <= '" + TDate.ToString("yyyy-MM-dd") + "'";

                        if (txtIpAddress.Text != "")
						{
							// Here the IP text may match anywhere in the address, while the detail
							// view matches it only as a prefix.
							whereClause = whereClause + " and AuditTrail.IPAddress Like '%"+ txtIpAddress.Text.Replace("'", "''")  + "%'";
						} 
						// Index 0 means no action filter; any other choice matches its text
						// anywhere in LogOfChanges.
						if (ddlAction.SelectedIndex != 0)
						{
                            whereClause = whereClause + " and AuditLog.LogOfChanges Like '%" + ddlAction.SelectedItem.Text.Replace("'", "''") + "%'";
						}

                        // NoOfDays counts the distinct first eleven characters of the login time
                        // cast to text, so several logins on one calendar day count once. The join
                        // to AuditLog means only sessions with at least one log row are counted,
                        // grouped per user and branch.
                        whereClause = "select usermaster.name as Id, SUBGROUPMASTER.Name AS Branch, count(distinct substring(cast(audittrail.logindatetime as varchar),0,12)) as NoOfDays from audittrail,usermaster,auditlog ,SUBGROUPMASTER where GroupId= 'Branch' and USERMASTER.BranchId=SUBGROUPMASTER.Id and usermaster.id = audittrail.userid and " + whereClause + " and AUDITLOG.SessionId = AUDITTRAIL.SessionId ";
                        whereClause += " group by usermaster.name, SUBGROUPMASTER.Name ";
                        
                        if (chkShowAllUsers.Checked)
                        {
                            // Adds the users under the selected user who have no AuditTrail row in
                            // the date range, each with 0 days. This part checks only the dates,
                            // not the IP or action filters.
                            whereClause += " UNION select USERNAME as id , branch, 0 as NoOfDays from fnGetUserChildren('" + ddlUserName.SelectedValue.Replace("'", "''") + "') "+
                                            "where USERCODE not in (select distinct AUDITTRAIL.userid from AUDITTRAIL where convert(varchar(10),AuditTrail.LoginDateTime,120) >= '" + FDate.ToString("yyyy-MM-dd") + "' and convert(varchar(10),AuditTrail.LoginDateTime,120) <= '" + TDate.ToString("yyyy-MM-dd") + "' ) ";
                        }
                        whereClause += " order by usermaster.name ";

                        // Resetting to page 0 keeps a page index from an earlier, longer result
                        // from pointing past the new page count.
                        dgShortAuditLog.CurrentPageIndex = 0;
                        dgShortAuditLog.DataSource = dmDistributor.Search(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], whereClause);
                        dgShortAuditLog.DataBind();
						
						//To hide the navigator (Left,Right buttons)if there is no records.......
						if(dgShortAuditLog.Items.Count != 0)
						{  
							navigatorSettingShort(true);
							navigatorSetting(false);
							btnDetailLog.Visible=true;
						}
						else
						{
							navigatorSettingShort(false);
							navigatorSetting(false);
						}
						//---ended
					
						Session["ErrorPosition"]="Before Search";
						// The query runs a second time so its result can be stored for paging and
						// export. BindGrid and Export_Click read this copy, not the grid's data
						// source.
						Session["ds"]=dmDistributor.Search(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"],whereClause);
						
						Export.Visible=true;
						Text.Visible=true;
						lblErrorMsg.Text="";
						// Allows the summary option to be chosen for export now that Session["ds"]
						// exists.
						radioButtonLog.Items[0].Enabled=true;
					}
				}
				else
				{
					lblErrorMsg.Text="Invalid Date, Enter date in 'dd-MMM-yyyy' format";
				}
			}
			else
			{
				lblErrorMsg.Text = "Date Should not be blank.";
			}
		}
		catch(OdbcException Ex)
		{
			exp.WriteToLog("DistributorMaster.aspx.cs :fillCombo()",Ex.ToString());
		}
	}
	
	// To bind the grid by Searcing and diff navigations........
	private void BindGrid()
	{
		// Rebinds both grids from their session datasets on every page change. A grid whose search
		// has not run binds to null and shows no rows.
		DataSet dsExeMaster=(DataSet)Session["ds"];
		
        dgShortAuditLog.DataSource = dsExeMaster;
        dgShortAuditLog.DataBind();
		
		// This is the stored DataSet, not the sorted DataView from btnDetailLog_Click. Rows keep
		// the query's order by ID.
		DataSet dsMaster=(DataSet)Session["dsDetail"];
		
        dgAuditLog.DataSource = dsMaster;
        dgAuditLog.DataBind();
	}
	//-------ended
	
	//Left Navigation Button
	
	protected void dgLeftNav_Command(Object sender,CommandEventArgs e)
	{
		// CommandArgument must hold a boxed int, and the cast fails on any other type. After
		// rebinding, Session["Pages"] is the page count times the rows on the current page; for
		// example, 5 pages with 10 rows shown gives 50, and a short last page gives less.
		dgAuditLog.CurrentPageIndex=(int) e.CommandArgument;
		BindGrid();
		Session["AuditLogPgIndex"]=dgAuditLog.CurrentPageIndex;
		Session["AuditLogPgCount"]=dgAuditLog.PageCount;
		Session["OldDataSet"]=dgAuditLog.Items.Count;
		PageCount=Convert.ToInt32(Session["AuditLogPgCount"]);
		Oldds=Convert.ToInt32(Session["OldDataSet"]);
		Session["Pages"]=PageCount*Oldds;
	}
	//---ended
	
	//Center Navigation Button
	
	protected void dgCenterNav_Command(Object sender,CommandEventArgs e)
	{
		// Handles the center detail navigator exactly as dgLeftNav_Command does, with the same
		// session values stored.
		dgAuditLog.CurrentPageIndex=(int) e.CommandArgument;
		BindGrid();
		Session["AuditLogPgIndex"]=dgAuditLog.CurrentPageIndex;
		Session["AuditLogPgCount"]=dgAuditLog.PageCount;
		Session["OldDataSet"]=dgAuditLog.Items.Count;
		PageCount=Convert.ToInt32(Session["AuditLogPgCount"]);
		Oldds=Convert.ToInt32(Session["OldDataSet"]);
		Session["Pages"]=PageCount*Oldds;
	}
	//---ended
	
	//Right Navigation Button
	
	protected void dgRightNav_Command(Object sender,CommandEventArgs e)
	{
		// Handles the right detail navigator exactly as dgLeftNav_Command does.
		dgAuditLog.CurrentPageIndex=(int) e.CommandArgument;
		BindGrid();
		Session["AuditLogPgIndex"]=dgAuditLog.CurrentPageIndex;
		Session["AuditLogPgCount"]=dgAuditLog.PageCount;
		Session["OldDataSet"]=dgAuditLog.Items.Count;
		PageCount=Convert.ToInt32(Session["AuditLogPgCount"]);
		Oldds=Convert.ToInt32(Session["OldDataSet"]);
		Session["Pages"]=PageCount*Oldds;

	}
	//---ended

	protected void Export_Click(object sender, EventArgs e)
	{
        string strServerFileName = string.Empty;
        string filePath = string.Empty;
        string strExt = string.Empty;
        bool blnIsExcel = false;

        Session["ErrorLocation"] = "Error in AuditLogReport.aspx.cs :btnExportExcel_Click";
        Session["ErrorPosition"] = "Before calling btnExportExcel_Click";


        string ReportTitle = "Audit Log Report";
        string Response_Text = "";
        
        try
        {

            // A missing IsExcel session value makes ToString throw. That exception is not an
            // OdbcException, so the catch below does not handle it.
            blnIsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());

            // When IsExcel is true, Export.GenerateExcelUsingExcelObject writes the file into
            // ~/ManualExcelsheet using the extension stored in Settings. Otherwise an HTML table
            // from Export_To_Excel is written to an .xls file next to the page.
            if (blnIsExcel)
            {
                Response_Text = string.Empty;
                string strFileName = string.Empty;
                strServerFileName = string.Empty;
                strExt = cmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select Name from Settings where id='FileExtension'");
                // The name is the user name, "_AuditLog_" and a timestamp to the second. Any file
                // with the same name is deleted first, so a repeat export within the same second
                // replaces it.
                strServerFileName = (string)Session["UserName"] + "_AuditLog_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strExt;
                string FolderPath = Server.MapPath("~/ManualExcelsheet");
                string FileName = strServerFileName;
                filePath = Path.Combine(FolderPath, FileName);
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
                strFileName = "ManualExcelsheet/" + FileName;
                // Index 0 exports the summary from Session["ds"] and index 1 the detail from
                // Session["dsDetail"]. With neither selected, no file is written, yet the script
                // below still opens the path.
                if (radioButtonLog.SelectedIndex == 0)
                {
                    exp.GenerateExcelUsingExcelObject((DataSet)Session["ds"], filePath, (string)Session["CompName"], ReportTitle, "", "", (string)Session["criteriaClause"], true, true);

                }
                if (radioButtonLog.SelectedIndex == 1)
                {
                    exp.GenerateExcelUsingExcelObject((DataSet)Session["dsDetail"], filePath, (string)Session["CompName"], ReportTitle, "", "", (string)Session["criteriaClause"], true, true);
                }


                // A startup script opens the generated file by its relative URL in a new window.
                // It is registered only once per request under the key "clientScript".
                string strScript = "";
                strScript = "<script language=JavaScript>";
                strScript += "window.open('" + strFileName + "','AuditLog','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');";
                strScript += "</script>";
                if (!ClientScript.IsStartupScriptRegistered("clientScript")) ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }
            else
            {
                // The non-Excel-object path uses a fixed .xls extension, and MapPath resolves the
                // bare file name against the page's own folder.
                strServerFileName = (string)Session["UserName"] + "_AuditLog_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                filePath = Server.MapPath(strServerFileName);

                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }

                System.IO.StringWriter stringWrite = new System.IO.StringWriter();
                System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

                if (radioButtonLog.SelectedIndex == 0)
                {

                    // The company name passed here has no effect, because Export_To_Excel
                    // overwrites CName with an empty string.
                    Response_Text = Export_To_Excel(System.Configuration.ConfigurationSettings.AppSettings["CompName"], ReportTitle, "", "", (string)Session["criteriaClause"], (DataSet)Session["ds"], true, true);

                }
                if (radioButtonLog.SelectedIndex == 1)
                {
                    Response_Text = Export_To_Excel(System.Configuration.ConfigurationSettings.AppSettings["CompName"], ReportTitle, "", "", (string)Session["criteriaClause"], (DataSet)Session["dsDetail"], true, true);
                }

                // The file was just deleted, so AppendText creates it fresh and the HTML table
                // text becomes its whole content.
                StreamWriter RespWriter = System.IO.File.AppendText(filePath);
                RespWriter.WriteLine(Response_Text);
                RespWriter.Close();

                string strScript = "";
                strScript = "<script language=JavaScript>";
                strScript += "window.open('" + strServerFileName + "','AuditLog','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');";
                strScript += "</script>";
                if (!ClientScript.IsStartupScriptRegistered("clientScript")) ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }
		}
		catch (OdbcException Ex)
		{
			exp.WriteToLog("btnExportExcel_Click()",Ex.ToString());
		}
	}

	protected void Text_Click(object sender,EventArgs e)
	{
		// Text_Click sends the report as a text attachment instead of saving a file on the server,
		// using the same user name and timestamp pattern as the Excel exports.
		string strServerFileName 	= (string)Session["UserName"]+"_AuditLog_"+Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"))+".txt";

		string ReportTitle = "Audit Log Report";
		string Response_Text="Text";

		Export exp=new Export();

		Response.Clear();
		Response.AddHeader("content-disposition", "attachment;filename=" + strServerFileName );
		Response.Charset="";
		// With Response_Text set to "Text", the content type becomes "application/vnd.Text".
		Response.ContentType = "application/vnd." + Response_Text;

		string strText = "";
		if (radioButtonLog.SelectedIndex == 0)
		{
			// Unlike the Excel export, the criteria argument is empty, so the text output carries
			// no criteria line.
			strText=exp.Export_To_Text(System.Configuration.ConfigurationSettings.AppSettings["CompName"], ReportTitle, "", "", "", (DataSet)Session["ds"],true,true);
		}
		if (radioButtonLog.SelectedIndex == 1)
		{
			strText=exp.Export_To_Text(System.Configuration.ConfigurationSettings.AppSettings["CompName"], ReportTitle, "", "", "", (DataSet)Session["dsDetail"],true,true);
		}

		// Response.End stops the page after the text, so no page markup is added to the download.
		Response.Write(strText);
		Response.End();
		Export.Attributes.Add("onclick","self.close()");

	}
	//---ended
	
	
	protected void btnReset_Click(object sender, EventArgs e)
	{
		// Restores the first-load filter defaults and clears both grids. The export controls and
		// the detail button are hidden until a new search.
		txtFromDate.Text=(DateTime.Today).ToString("dd-MMM-yyyy");
		txtToDate.Text=(DateTime.Today).ToString("dd-MMM-yyyy");
		ddlUserName.SelectedValue = (string)Session["UserId"];
		chkIsChild.Checked=false;
        chkShowAllUsers.Checked = false;
		ddlAction.SelectedIndex=0;
			
		radioButtonLog.Items[0].Enabled=true;

        txtIpAddress.Text = "";
        dgAuditLog.DataSource = null;
        dgAuditLog.DataBind();
		dgShortAuditLog.DataSource = null;
		dgShortAuditLog.DataBind();

		navigatorSetting(false);
		navigatorSettingShort(false);
		btnDetailLog.Visible=false;
		Export.Visible=false;
		Text.Visible=false;
		
		radioButtonLog.Items[0].Enabled=true;
		// The detail export option stays disabled until btnDetailLog_Click fills
		// Session["dsDetail"] again.
		radioButtonLog.Items[1].Enabled=false;
	}
	
	protected void btnDetailLog_Click(object sender, EventArgs e)
	{
		// The summary grid is hidden and the detail grid is cleared before the query, so a failed
		// or skipped search leaves it empty.
		dgShortAuditLog.Visible=false;
		rowSummary.Visible=false;
		rowNav.Visible=false;
		
		dgAuditLog.DataSource=null;
		dgAuditLog.DataBind();
		dgAuditLog.Visible=true;
		
		// The detail query uses its own ODBC connection built from this setting instead of the
		// helper classes.
		strConn=ConfigurationSettings.AppSettings["connectionstring"];
		
		// Unlike btnGo_Click, a blank or invalid date here gives no message. Only a To date before
		// the From date sets an error, and then the method returns.
		if(txtFromDate.Text != "" && txtToDate.Text != "")
		{
			bool	FromValid = true,ToValid = true;
			
			if (txtFromDate.Text.Length == 11 && txtFromDate.Text != "")
			{
				FromValid = rpt.ValidateDate(txtFromDate.Text,"dd-MMM-yyyy");
			}
			else if(txtFromDate.Text != "")
			{
				FromValid = rpt.ValidateDate(Convert.ToString(txtFromDate.Text),"d-MMM-yyyy");
			}
				
			if (txtToDate.Text.Length == 11 && txtToDate.Text != "")
			{
				ToValid = rpt.ValidateDate(txtToDate.Text,"dd-MMM-yyyy");
			}
			else if(txtToDate.Text != "")
			{
				ToValid = rpt.ValidateDate(Convert.ToString(txtToDate.Text),"d-MMM-yyyy");
			}

			if ( FromValid == true)
			{
				if( ToValid == true )
				{
					if (txtFromDate.Text != "" && txtToDate.Text != "" && Convert.ToDateTime(txtToDate.Text) < Convert.ToDateTime(txtFromDate.Text))
					{
						lblErrorMsg.Text = "To Date Should Be Greater Than Or Equal To From Date";
						dgAuditLog.DataSource = null;
						dgAuditLog.DataBind();
						dgShortAuditLog.DataSource = null;
						dgShortAuditLog.DataBind();
						return;
					}
					
					DateTime	FDate=DateTime.Parse(txtFromDate.Text),TDate=DateTime.Parse(txtToDate.Text);
					
					
					// if IsChild is checked under taht tempplate id under loginid....

                    if (chkIsChild.Checked)
                    {
                        whereClause = " audittrail.userid in(select usercode from fngetUserChildren('" + ddlUserName.SelectedValue.Replace("'", "''") + "')) ";
                    }
                    else
                    {
                        whereClause = " audittrail.userid ='" + ddlUserName.SelectedValue.Replace("'", "''") + "' ";
                    }
                    whereClause = whereClause + " and convert(varchar(10),AuditTrail.LoginDateTime,120) >= '" + FDate.ToString("yyyy-MM-dd") + "' and convert(varchar(10),AuditTrail.LoginDateTime,120) <= '" + TDate.ToString("yyyy-MM-dd") + "'";


                    if (txtIpAddress.Text != "")
					{
                        // The IP text here matches only the start of the address, as a prefix.
                        whereClause = whereClause + " and AuditTrail.IPAddress Like '" + txtIpAddress.Text.Replace("'", "''") + "%'";
					} 
					if (ddlAction.SelectedIndex != 0)
					{
                        whereClause = whereClause + " and AuditLog.LogOfChanges Like '%" + ddlAction.SelectedItem.Text.Replace("'", "''") + "%'";
					}
					
					
					DataSet dsRes = new DataSet();

					// The connection is created outside the try block so the finally block can
					// always check its state and close it.
					OdbcConnection Conn = new OdbcConnection(strConn);	

					
					try
					{
						// SelectedIndex is -1 only when the list has no selected item, and then no
						// query runs.
						if (ddlUserName.SelectedIndex >= 0)
						{    
							Conn.Open();
						
							// Login and change times come back as dd-MMM-yyyy HH:mm:ss text. The
							// case has no else branch, so a logout equal to '' becomes null. Log
							// rows are tied to trail rows by both session and user.
							whereClause ="select distinct Usermaster.Name as Id,SUBGROUPMASTER.Name as Branch,format(audittrail.logindatetime,'dd-MMM-yyyy HH:mm:ss') as LoginDateTime,auditlog.logofchanges,format(auditlog.timeofchanges,'dd-MMM-yyyy HH:mm:ss') as TimeOfChanges," +
                                        "audittrail.ipaddress,case when audittrail.logoutdatetime <> '' then format(audittrail.logoutdatetime,'dd-MMM-yyyy HH:mm:ss')end as logoutdatetime " +
                                        "from usermaster,audittrail,auditlog ,SUBGROUPMASTER where GroupId= 'Branch' and USERMASTER.BranchId=SUBGROUPMASTER.Id and audittrail.sessionid=auditlog.sessionid and audittrail.userid=auditlog.userid and usermaster.id=audittrail.userid and " + whereClause + " and AUDITLOG.SessionId = AUDITTRAIL.SessionId";
							whereClause += " order by ID" ;

							OdbcDataAdapter dsCommand = new OdbcDataAdapter(whereClause, Conn);
							// A CommandTimeout of 0 makes the adapter wait for the query with no
							// time limit.
							dsCommand.SelectCommand.CommandTimeout=0;
							dsCommand.Fill(dsRes,"AUDITLOG");
							
							DataView dSView=new DataView();
							dSView=dsRes.Tables["AUDITLOG"].DefaultView;
							// The grid binds to this view sorted by ID, but the DataSet stored
							// below is what paging and export use later.
							dSView.Sort = "ID";
							
							dgAuditLog.CurrentPageIndex=0;
							dgAuditLog.DataSource=dSView;
							dgAuditLog.DataBind();
							
							Conn.Close();
						
							//To hide the navigator (Left,Right buttons)if there is no records.......
							if(dgAuditLog.Items.Count != 0)
							{  
								navigatorSetting(true);
								navigatorSettingShort(false);
							}
							else
							{
								navigatorSetting(false);
								navigatorSettingShort(false);
							}
							//---ended
						
							Session["ErrorPosition"]="Before Search";
							// The whole DataSet is kept in session for BindGrid and the detail
							// export.
							Session["dsDetail"]=dsRes;
							
							Export.Visible=true;
							Text.Visible=true;
							lblErrorMsg.Text="";
							radioButtonLog.Items[1].Enabled=true;
						}

					}
					catch(Exception Ex)
					{
						exp.WriteToLog("AuditLogReport.aspx.cs :DetailLog Operation ", Ex.ToString());       
					}
					finally 
					{
						// The connection is closed here if an exception happened before Conn.Close
						// above.
						if(Conn.State == ConnectionState.Open)
						{
							Conn.Close();
						}
					}
				}
			}
		}
	}
	
	//Left Navigation button...
	protected void dgShortLeftNav_Command(Object sender,CommandEventArgs e)
	{
		// Pages the summary grid and stores its index, page count and visible row count. The rest
		// is as in dgLeftNav_Command, with PagesShort as page count times rows shown.
		dgShortAuditLog.CurrentPageIndex=(int) e.CommandArgument;
		BindGrid();
		Session["AuditLogPgIndexShort"]=dgShortAuditLog.CurrentPageIndex;
		Session["AuditLogPgCountShort"]=dgShortAuditLog.PageCount;
		Session["OldDataSetShort"]=dgShortAuditLog.Items.Count;
		PageCountShort=Convert.ToInt32(Session["AuditLogPgCountShort"]);
		OlddsShort=Convert.ToInt32(Session["OldDataSetShort"]);
		Session["PagesShort"]=PageCountShort*OlddsShort;
	}
	//---ended


	//Center Navigation button
	protected void dgShortCentreNav_Command(Object sender,CommandEventArgs e)
	{
		// Handles the center summary navigator exactly as dgShortLeftNav_Command does.
		dgShortAuditLog.CurrentPageIndex=(int) e.CommandArgument;
		BindGrid();
		Session["AuditLogPgIndexShort"]=dgShortAuditLog.CurrentPageIndex;
		Session["AuditLogPgCountShort"]=dgShortAuditLog.PageCount;
		Session["OldDataSetShort"]=dgShortAuditLog.Items.Count;
		PageCountShort=Convert.ToInt32(Session["AuditLogPgCountShort"]);
		OlddsShort=Convert.ToInt32(Session["OldDataSetShort"]);
		Session["PagesShort"]=PageCountShort*OlddsShort;
	}
	//---ended

	//Right Navigation button
	protected void dgShortRightNav_Command(Object sender,CommandEventArgs e)
	{
		// Handles the right summary navigator exactly as dgShortLeftNav_Command does.
		dgShortAuditLog.CurrentPageIndex=(int) e.CommandArgument;
		BindGrid();
		Session["AuditLogPgIndexShort"]=dgShortAuditLog.CurrentPageIndex;
		Session["AuditLogPgCountShort"]=dgShortAuditLog.PageCount;
		Session["OldDataSetShort"]=dgShortAuditLog.Items.Count;
		PageCountShort=Convert.ToInt32(Session["AuditLogPgCountShort"]);
		OlddsShort=Convert.ToInt32(Session["OldDataSetShort"]);
		Session["PagesShort"]=PageCountShort*OlddsShort;
	}
	//---ended
	
    private void fetchExcelCss()
    {
        // Each style is wrapped in double quotes so it can go straight after style= in the markup.
        // A missing session value becomes an empty quoted string.
        excelHeader = "\"" + (String)(HttpContext.Current.Session["excelHeader"]) + "\"";
        excelTitle = "\"" + (String)(HttpContext.Current.Session["excelTitle"]) + "\"";
        excelTD = "\"" + (String)(HttpContext.Current.Session["excelTD"]) + "\"";
        excelTotal = "\"" + (String)(HttpContext.Current.Session["excelTotal"]) + "\"";
        excelMainHeader = "\"" + (String)(HttpContext.Current.Session["excelMainHeader"]) + "\"";

    }

    /// <summary>
    /// Builds the report as HTML table text that the page saves with an .xls extension. It returns
    /// the markup, and it clears Session["GeneratedOnDateTime"] in every case through the finally
    /// block.
    /// </summary>
    public string Export_To_Excel(String CName, String ReportTitle, String Control, String WC, String Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        fetchExcelCss();
        string report_time = "";
        System.Text.StringBuilder oStringBuilder = null;
        // Clearing CName keeps the passed company name out of the output.
        CName = "";
        System.Web.HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        System.Web.HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        try
        {
            if (System.Web.HttpContext.Current.Session["GeneratedOnDateTime"] != null)
            {
                report_time = (string)System.Web.HttpContext.Current.Session["GeneratedOnDateTime"];
            }
            else
            {
                DateTime dt = DateTime.Now;
                report_time = dt.ToString("dd-MMM-yyyy HH:mm:ss");
            }


            System.IO.StringWriter stringWrite = new System.IO.StringWriter();
            System.Web.UI.HtmlTextWriter htmlWrite = new System.Web.UI.HtmlTextWriter(stringWrite);
            oStringBuilder = new System.Text.StringBuilder();
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";

            oStringBuilder.Append("<table>");
            // The title cell spans the column count of the first table, but its closing tags are
            // written inside the loop only when isColumnHeader is true.
            oStringBuilder.Append("<table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">" + ReportTitle);


            // Tables are written from last to first. Each one gets its own block of title rows and
            // a bordered data table.
            for (int t = oDS.Tables.Count - 1; t > -1; t--)
            {
                int columns = oDS.Tables[t].Columns.Count;
                if (isColumnHeader == true)
                {
                    oStringBuilder.Append("</TD></tr>");
                    oStringBuilder.Append("<tr><TD colspan=" + columns + " style=" + excelTitle.ToString() + "> Generated On " + report_time);
                    oStringBuilder.Append("</TD></tr>");
                    oStringBuilder.Append("<tr><TD colspan=" + columns + " style=" + excelTitle.ToString() + ">" + Control);
                    oStringBuilder.Append("</TD></tr>");
                    oStringBuilder.Append("<tr><TD colspan=" + columns + " style=" + excelTitle.ToString() + ">" + WC);
                    oStringBuilder.Append("</TD></tr>");

                    oStringBuilder.Append("<tr><TD colspan=" + columns + " style=" + excelTitle.ToString() + ">" + Criteria);
                    oStringBuilder.Append("</TD></tr></table>");
                    oStringBuilder.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");

                    oStringBuilder.Append("<tr style=" + excelHeader.ToString() + ">");
                    // Column names are written only when isSrno is true as well as isColumnHeader.
                    for (int j = 0; j <= oDS.Tables[t].Columns.Count - 1; j++)
                    {
                        if (isSrno)
                        {
                            if (isColumnHeader == true)
                            {
                                oStringBuilder.Append("<td style=\"font-size:10pt;align=right;\"> " + oDS.Tables[t].Columns[j].ColumnName.ToString() + " </td>");
                            }
                        }
                    }

                    oStringBuilder.Append("</tr>");
                }

                for (int i = 0; i <= oDS.Tables[t].Rows.Count - 1; i++)
                {
                    // skipColumn is reset for each row. Once it is set, the rest of that row's
                    // cells are left out.
                    bool skipColumn = false, isDate = false;
                    string strDate = string.Empty;
                    oStringBuilder.Append("<tr style=" + excelHeader.ToString() + ">");
                    for (int j = 0; j <= oDS.Tables[t].Columns.Count - 1; j++)
                    {
                        if (!skipColumn)
                        {
                            //if row is not days available row
                            bool isNumber = IsNumeric(oDS.Tables[t].Rows[i][j].ToString()); string strName = oDS.Tables[t].Rows[i][1].ToString(); DateTime dateVal;
                            // Numbers are checked first, so a numeric value such as a NoOfDays
                            // count is never reformatted as a date. Other parseable text is
                            // rewritten as dd-MMM-yyyy HH:mm:ss.
                            if (!string.IsNullOrEmpty(oDS.Tables[t].Rows[i][j].ToString()) && !isNumber && DateTime.TryParse(oDS.Tables[t].Rows[i][j].ToString(), out dateVal))
                            {
                                strDate = dateVal.ToString("dd-MMM-yyyy HH:mm:ss");
                                isDate = true;
                            }
                            if (isSrno)
                            {
                                if (isColumnHeader == true)
                                {
                                    // Rows whose second column is TOTAL or GRANDTOTAL are written
                                    // in white bold, with text cells aligned left.
                                    if (strName == "TOTAL" || strName == "GRANDTOTAL")
                                    {
                                        if (isNumber)
                                        {
                                            oStringBuilder.Append("<td>" + "<font color='white'><b>" + oDS.Tables[t].Rows[i][j].ToString() + "</b></font>" + "</td>");
                                        }
                                        else
                                        {
                                            oStringBuilder.Append("<td align=left>" + "<font color='white'><b>" + oDS.Tables[t].Rows[i][j].ToString() + "</b></font>" + "</td>");
                                        }
                                    }
                                    else if (isNumber)
                                    {
                                        oStringBuilder.Append("<td>" + oDS.Tables[t].Rows[i][j].ToString() + "</td>");
                                    }
                                    else if (isDate)
                                    {
                                        oStringBuilder.Append("<td align=left>" + strDate + "</td>");
                                    }
                                    else
                                    {
                                        oStringBuilder.Append("<td align=left>" + oDS.Tables[t].Rows[i][j].ToString() + "</td>");
                                    }
                                }
                            }
                            // This branch and the two below run only when isColumnHeader is false.
                            // Both callers on this page pass true for isSrno and isColumnHeader,
                            // so only the branch above writes cells here.
                            if (isSrno && !isColumnHeader && oDS.Tables[t].Columns[j].ColumnName != "GRANDTOTAL")
                            {
                                string strVal = oDS.Tables[t].Rows[i][j].ToString();
                                if (strVal == "GRANDTOTAL" || strVal == "AVAILABILITY")
                                {
                                    skipColumn = true;
                                }
                                else
                                {
                                    oStringBuilder.Append("<td>" + oDS.Tables[t].Rows[i][j].ToString() + "</td>");
                                }
                            }
                            if (!isSrno)
                            {
                                if (isColumnHeader == true && oDS.Tables[t].Columns[j].ColumnName != "SL")
                                {
                                    oStringBuilder.Append("<td>" + oDS.Tables[t].Rows[i][j].ToString() + "</td>");
                                }
                            }
                            if (!isSrno && !isColumnHeader && oDS.Tables[t].Columns[j].ColumnName != "SL" && oDS.Tables[t].Columns[j].ColumnName != "GRANDTOTAL")
                            {
                                string strVal = oDS.Tables[t].Rows[i][j].ToString();
                                if (strVal == "GRANDTOTAL" || strVal == "AVAILABILITY")
                                {
                                    skipColumn = true;
                                }
                                else
                                {
                                    oStringBuilder.Append("<td>" + oDS.Tables[t].Rows[i][j].ToString() + "</td>");
                                }
                            }

                        }
                    }
                    oStringBuilder.Append("</tr>");
                }
            }
            oStringBuilder.Append("</table>");
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
        }
        catch (OdbcException)
        {
        }
        finally
        {
            // Clearing the stored time makes the next export without a new search show the current
            // time instead.
            System.Web.HttpContext.Current.Session["GeneratedOnDateTime"] = null;
        }
        return oStringBuilder.ToString();
    }
    /// <summary>
    /// Returns true when the text parses as an int or, failing that, as a double under the current
    /// culture. For example "12" and "3.5" are numeric, while "" and "abc" are not.
    /// </summary>
    private Boolean IsNumeric(string NDays)
    {
        bool isNum;
        int retNum;
        isNum = Int32.TryParse(NDays, out retNum);
        if (!isNum)
        {
            double retNum1;
            isNum = Double.TryParse(NDays, out retNum1);
        }
        return isNum;
    }
}

/*
 * Builds the packwise availability report page. Page_Load reads the user's area and the
 * first-month setting, fills default From and To dates and the executive list, and can replay a
 * saved recent report. btnGenerate_Click runs SP_PackwiseAvailability either with parameters
 * parsed from a saved report or with the chosen executive, dates, brand and customer class. New
 * runs are recorded through InsertRecentReport, and the text returned by the export helper is
 * shown in lblDataGrid. The DataSet is kept in Session["ds"] for btnExportToExcel_Click, while
 * ddlUser_SelectedIndexChanged refills the brand and customer-class lists for the chosen
 * executive.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Configuration;
using System.Data.Odbc;
using System.IO;
using System.Data.OleDb;
using InventorysoftwareNamespace;
using Excel = Microsoft.Office.Interop.Excel;
using Microsoft.VisualBasic;
using Microsoft.Web.UI.WebControls;
using Microsoft.VisualBasic.CompilerServices;
using AjaxControlToolkit;

    
    public class PackwiseAvailabilityReport : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
	{
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    
    protected System.Web.UI.ScriptManager Scriptmanager2;
    
    protected System.Web.UI.WebControls.Label lblErrorMessage;
    
    protected System.Web.UI.UpdatePanel UpdatePanel1;
    
    protected System.Web.UI.WebControls.Label lblFromDate;
    
    protected System.Web.UI.WebControls.TextBox txtFromDt;
    
    protected AjaxControlToolkit.CalendarExtender CalendarExtender2;
    
    protected System.Web.UI.WebControls.Label lblExecutive;
    
    protected System.Web.UI.WebControls.DropDownList ddlUser;
    
    protected System.Web.UI.WebControls.Label lblBrand;
    
    protected System.Web.UI.WebControls.DropDownList ddlBrand;
    
    protected System.Web.UI.WebControls.Label lblCustClass;
    
    protected System.Web.UI.WebControls.DropDownList ddlCustClass;
    
    protected System.Web.UI.WebControls.Label lblToDate;
    
    protected System.Web.UI.WebControls.TextBox txtToDt;
    
    protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
    
    protected System.Web.UI.WebControls.Label lblRecentCriteria;
    
    protected System.Web.UI.WebControls.Button btnGenerate;
    
    protected System.Web.UI.WebControls.Button btnExportToExcel;
    
    protected System.Web.UI.WebControls.Button btnAddFavourite;
    
    protected System.Web.UI.WebControls.Label lblDataGrid;
    
    protected System.Web.UI.HtmlControls.HtmlForm Form1;
    new protected System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }

    new protected ASP.global_asax ApplicationInstance
    {
        get
        {
            return ((ASP.global_asax)(this.Context.ApplicationInstance));
        }
    }
    GenClass dmGen = new GenClass();
		
		/// <summary>
		/// A single ODBC connection for the page instance, opened and closed inside each handler.
		/// The finally blocks close it if an exception left it open.
		/// </summary>
		OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        string strSelDivision = "";
        string strQuery = "";
        DataSet ds = new DataSet();
        string abc = "";
        Export exp = new Export();
        
        OdbcCommand cm;
        string strLoginId,strAreaId;
        string strFirstMonth;
        /// <summary>
        /// RecentReportParameter is set only in Page_Load when a recent report is replayed. On
        /// later postbacks it is empty again, because fields reset per request, so the generate
        /// button then uses the dropdowns.
        /// </summary>
        string ControlId="",fvClause="",execStmt="",execStmtCriteria="",RecentReportParameter="";

		//<<Page load>>
		protected void Page_Load(object sender, System.EventArgs e)
		{
			try
			{
					// Each button disables itself and then posts back, so a second click is
					// ignored while the request runs.
					btnGenerate.Attributes.Add("onclick", "this.disabled=true;" + this.ClientScript.GetPostBackEventReference(btnGenerate, ""));
					btnExportToExcel.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnExportToExcel, ""));
					btnAddFavourite.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnAddFavourite, ""));
				
					strLoginId = ((string)(Session["LoginId"]));
					// Both lookups run on every request, postbacks included, before the first-load
					// block.
					con.Open();
					cm = new OdbcCommand("select AreaId from UserMaster where id=?", con);
					// A missing login id is sent as an empty string rather than null.
					cm.Parameters.AddWithValue("@id", strLoginId ?? "");
					strAreaId = (string)(cm.ExecuteScalar());
					cm = new OdbcCommand("select Name from Settings where id='FIRSTMONTH'", con);
					//FIND FIRST MONTH OF SETTINGS
					strFirstMonth = (string)(cm.ExecuteScalar());
					con.Close();
					if(IsPostBack == false)
					{

						lblBrand.Text = dmGen.getLabelName("BRAND");
						lblExecutive.Text = dmGen.getLabelName("SALESMAN");
						lblCustClass.Text = dmGen.getLabelName("CUSTOMERCLASS");
						DateTime SOrderDateTime;

						int YearVal = System.DateTime.Now.Year - 1;
						// The From date defaults to the first day of the first-month setting in
						// the previous year. PadLeft turns a one-digit month such as 4 into 04.
						txtFromDt.Text = "01-" + strFirstMonth.PadLeft(2, '0') + "-" + YearVal.ToString();
						// The To date is the last day of the previous month: the first of the
						// current month minus one day, formatted dd-MMM-yyyy.
						SOrderDateTime = new DateTime(DateTime.Today.Year,DateTime.Today.Month,1).AddDays(-1);
						txtToDt.Text = SOrderDateTime.ToString("dd-MMM-yyyy");
						// Lists the login's subordinate users from fngetuserchildren whose type is
						// 1 or 2. A CommandTimeout of 0 waits without a limit.
						OdbcDataAdapter cmd = new OdbcDataAdapter("select upper(NAME) as Name,Id  from UserMaster where id in(select usercode from fngetuserchildren(?)) and type in(1,2) order by Name", con);
						cmd.SelectCommand.Parameters.AddWithValue("@id", strLoginId ?? "");
						cmd.SelectCommand.CommandTimeout = 0;
						cmd.Fill(ds);
						ddlUser.DataSource = ds;
						ddlUser.DataTextField = "Name";
						ddlUser.DataValueField = "Id";
						ddlUser.DataBind();
	                    // The prompt text is the executive label minus its last two characters.
	                    // btnGenerate_Click compares against exactly this text to detect that no
	                    // executive was chosen. A label shorter than two characters makes
	                    // Substring throw.
	                    ddlUser.Items.Insert(0, "Select " + lblExecutive.Text.Substring(0, lblExecutive.Text.Length-2));
						OdbcDataReader dr;
						// DisplayRecent replays a saved report. The text after its last underscore
						// is passed to SearchRecentRecord, each returned row sets the criteria
						// label and parameter string (so the last row wins), and btnGenerate_Click
						// then runs at once.
						if ((Request.QueryString["DisplayRecent"] != null) && (Request.QueryString["DisplayRecent"].ToString()!=""))
						{
							dr = dmGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_')+1));
							while (dr.Read())
							{
								lblRecentCriteria.Text = dr["criteria"].ToString();
								RecentReportParameter = dr["parameter"].ToString();
							}
							dr.Close();
							btnGenerate_Click(sender, e);
						}
					}
				
				
        }
        catch (Exception ex)
        {
            exp.WriteToLog("PackwiseAvailabilityReport.aspx.cs :Page_Load ", ex.ToString());
        }
        finally
        {
            // Closes the connection if an exception after con.Open skipped the normal close.
            if (con.State == System.Data.ConnectionState.Open)
            {
                con.Close();
            }
        }
    }

        //<<btnGenerate_Click>>
        
        protected void btnGenerate_Click(object sender, EventArgs e)
        {
            // Follows one of three paths: replay saved parameters, build a new run from the
            // dropdowns, or show a validation message. strSQL stays empty on the last path, which
            // skips the fill below.
            try
            {
                lblErrorMessage.Text="";
                OdbcDataAdapter cmd = new OdbcDataAdapter();
                 
                string strSQL;
                con.Open();
                strSQL = "";
                if (RecentReportParameter != "")
                {
                    // Each value from the saved list gets its own ? placeholder, bound in order. A
                    // six-value list gives exec SP_PackwiseAvailability ?,?,?,?,?,?, and NULL
                    // tokens arrive as DBNull.
                    System.Collections.Generic.List<object> recentValues = SplitParameterList(RecentReportParameter);
                    string[] placeholders = new string[recentValues.Count];
                    for (int p = 0; p < placeholders.Length; p++)
                    {
                        placeholders[p] = "?";
                    }
                    strSQL = "exec SP_PackwiseAvailability " + string.Join(",", placeholders);
                    cmd = new OdbcDataAdapter(strSQL, con);
                    for (int p = 0; p < recentValues.Count; p++)
                    {
                        cmd.SelectCommand.Parameters.AddWithValue("@p" + p.ToString(), recentValues[p]);
                    }
                }
				
                else if (ddlUser.SelectedItem.ToString() != "Select " + lblExecutive.Text.Substring(0, lblExecutive.Text.Length-2))
                {
					execStmtCriteria = "EXECUTIVE:" + ddlUser.SelectedItem.ToString();
					string strBrandId = "", strCustomerClassId = "";
					
					// Index 0 is the All item, so a brand or class id is sent only for a real
					// choice; otherwise an empty string goes to the procedure.
					if (ddlBrand.SelectedIndex != 0)
					{
						strBrandId = ddlBrand.SelectedValue.ToString();
						execStmtCriteria = execStmtCriteria + ", BRAND:" + ddlBrand.SelectedItem.ToString();
					}
                    if (ddlCustClass.SelectedIndex != 0)
                    {
						strCustomerClassId = ddlCustClass.SelectedValue.ToString();
						execStmtCriteria = execStmtCriteria + ", CUSTOMERCLASS:" + ddlCustClass.SelectedItem.ToString();
                    }
					
					lblRecentCriteria.Text = "";
					// execStmt is the saved parameter list, in the same order as the live call,
					// with each value quoted and inner single quotes doubled. For example, a value
					// a'b is stored as 'a''b', which SplitParameterList turns back into a'b on
					// replay.
					execStmt = "'" + ddlUser.SelectedValue.ToString().Replace("'", "''") + "','" + txtFromDt.Text.Replace("'", "''") + "','" + txtToDt.Text.Replace("'", "''") + "','','" + strBrandId.Replace("'", "''") + "','" + strCustomerClassId.Replace("'", "''") + "'";
					execStmtCriteria = execStmtCriteria + ", FROMDATE:"+txtFromDt.Text+", TODATE"+txtToDt.Text;
					
					Session["ProcedureName"] = "SP_PackwiseAvailability";
					string gMenu;
					// Session SubMenu must be set; it is appended after an underscore to the
					// procedure name passed to InsertRecentReport.
					gMenu = Session["SubMenu"].ToString();
					
					// The run is recorded before the procedure executes, so it is saved even if
					// the fill below fails.
					dmGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], System.DateTime.Now.ToString(), dmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path),0), "0", (string)Session["ProcedureName"] + "_" + gMenu, execStmt, execStmtCriteria, "");

					// The six placeholders are bound in the same order as the saved execStmt, with
					// an empty fourth value.
					strSQL = "EXEC SP_PackwiseAvailability ?,?,?,?,?,?";
					cmd = new OdbcDataAdapter(strSQL, con);
					cmd.SelectCommand.Parameters.AddWithValue("@user", ddlUser.SelectedValue.ToString());
					cmd.SelectCommand.Parameters.AddWithValue("@fromDate", txtFromDt.Text);
					cmd.SelectCommand.Parameters.AddWithValue("@toDate", txtToDt.Text);
					cmd.SelectCommand.Parameters.AddWithValue("@unused", "");
					cmd.SelectCommand.Parameters.AddWithValue("@brand", strBrandId);
					cmd.SelectCommand.Parameters.AddWithValue("@customerClass", strCustomerClassId);
				}
				else
				{
					lblErrorMessage.Text = "Please select valid " + lblExecutive.Text.Substring(0, lblExecutive.Text.Length-2) + "."; 
				}
				if (strSQL != "")
				{
					// A fresh DataSet replaces the one Page_Load filled with executives, so
					// Tables[0] is the procedure's first result set.
					ds = new DataSet();
					cmd.SelectCommand.CommandTimeout = 0;
					Session["ErrorPosition"] = "After EXEC SP_PackwiseAvailability ";
					cmd.Fill(ds);
					Session["ds"] = ds;   
					int intcnt;
					intcnt = ds.Tables[0].Columns.Count;
					DateTime dtfrom;
					DateTime dtto;   
					dtfrom = System.Convert.ToDateTime(txtFromDt.Text);
					dtto = System.Convert.ToDateTime(txtToDt.Text);
					
					// Formats the result with an empty title for on-screen display. The Excel
					// export calls the same helper with a title.
					abc = exp.Export_Master_ExcelPackwiseAvailability((String)Session["CompName"], "", "", "", "", ds, true, true);
					lblDataGrid.Text = abc;
					btnExportToExcel.Visible = true;
					btnAddFavourite.Enabled = true;					
					btnExportToExcel.Enabled = true;
				}
				con.Close();
            }
            catch (Exception ex)
            {
                exp.WriteToLog("PackwiseAvailabilityReport.aspx.cs :btnGenerate() ", ex.ToString());
            }
            finally
            {
                if (con.State == System.Data.ConnectionState.Open)
                {
                    con.Close();
                }
            }
        }


        /// <summary>
        /// Parses a comma-separated list of SQL-style literals back into values. Quotes are removed
        /// and '' becomes ', text after a closing quote up to the next comma is skipped, and
        /// unquoted items are trimmed. NULL in any case becomes DBNull.Value. For example, 'a''b',
        /// 12 ,NULL gives a'b, "12" and DBNull, with numbers kept as strings.
        /// </summary>
        private static System.Collections.Generic.List<object> SplitParameterList(string list)
        {
            System.Collections.Generic.List<object> values = new System.Collections.Generic.List<object>();
            int i = 0;
            while (i < list.Length)
            {
                while (i < list.Length && char.IsWhiteSpace(list[i])) i++;
                if (i < list.Length && list[i] == '\'')
                {
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    i++;
                    while (i < list.Length)
                    {
                        if (list[i] == '\'')
                        {
                            // Inside quotes, a doubled quote is an escaped quote and a single
                            // quote ends the item.
                            if (i + 1 < list.Length && list[i + 1] == '\'') { sb.Append('\''); i += 2; continue; }
                            i++;
                            break;
                        }
                        sb.Append(list[i++]);
                    }
                    values.Add(sb.ToString());
                    while (i < list.Length && list[i] != ',') i++;
                }
                else
                {
                    int start = i;
                    while (i < list.Length && list[i] != ',') i++;
                    string token = list.Substring(start, i - start).Trim();
                    values.Add(token.Equals("NULL", StringComparison.OrdinalIgnoreCase) ? (object)DBNull.Value : token);
                }
                // Steps past the comma, or past the end, before reading the next item. So a
                // trailing comma adds no empty item.
                i++;
            }
            return values;
        }

        /// <summary>
        /// Requires Session ds from an earlier generate run and Session ExcelFileExtension. The
        /// lower-cased extension is used both in the file name and by AddExcelObject.
        /// </summary>
        protected void btnExportToExcel_Click(object sender, EventArgs e)
        {
			string strDelimiter = string.Empty, fileName = string.Empty, resultData = string.Empty,strOpenWindow = string.Empty,ss = string.Empty;
			
			Session["ErrorLocation"] = "Error in PackwiaseavailabilityReport.aspx.cs :btnExportToExcel_Click()";
			Session["ErrorPosition"] = "Before btnExportToExcel_Click()";
			try
			{
				ss = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
				
				// The name joins Session UserId, PackwiseAvailability and the current time as
				// yyyyMMMddhhmmss, followed by the extension.
				strDelimiter = Session["UserId"]+"_PackwiseAvailability_" + System.Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "."+ss;
					
				resultData = string.Empty;
				resultData = exp.Export_Master_ExcelPackwiseAvailability((String)Session["CompName"],"Packwise Availability Report","","","",(DataSet) Session["ds"],true,true);
				
				Session["ErrorPosition"] = "After calling btnExcel_Click()";
				// MapPath places the file relative to the page, so the same relative name opened
				// in the popup reaches it.
				fileName = Server.MapPath(strDelimiter);
				exp.AddExcelObject(fileName, resultData, ss);
				
				strOpenWindow = "<script language=JavaScript>window.open('" + strDelimiter + "', 'Packwise Availability Report','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
				if(!(ClientScript.IsStartupScriptRegistered("clientScript")))
				{
					ClientScript.RegisterStartupScript(this.GetType(), "clientScript" , strOpenWindow);
				}
			}
			catch (OdbcException Ex)
			{
				// Only ODBC errors are logged; other exceptions propagate to the page.
				exp.WriteToLog("PackwiaseavailabilityReport.aspx.cs :btnExportToExcel_Click()", Ex.ToString());
			}
		}


        //<<btnAddFavourite_Click>>
        //******Navigate to popup window to Add Favourites**************
		protected void btnAddFavourite_Click(System.Object sender, System.EventArgs e)
		{
			// Opens AddFavouriteReport.aspx in a popup with control id 520 and the fvClause text
			// as the selection. The script is written into the response ahead of the page markup.
			ControlId = "520";
			string strOpenNewWindow = "AddFavouriteReport.aspx?ControlId=" + ControlId + "&RptTitle=&selection=" + fvClause + "&ReportHead=&ID=";
			string strOpenWindow;
			strOpenWindow = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=100\");mywin.location.href=\"" + strOpenNewWindow + "\";mywin.focus();</script>";
			Response.Write(strOpenWindow);
		}

		/// <summary>
		/// Refills the customer-class and brand lists for the chosen executive, or for Session
		/// UserId when the prompt item is selected.
		/// </summary>
		protected void ddlUser_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			string strSQL = "";
			string strId = "";
			if (ddlUser.SelectedIndex > 0)
			{
 				strId = ddlUser.SelectedValue.ToString();
			}
			else
			{
 				strId = (string)(Session["UserId"]);
			}
			// Quotes are doubled because the id is placed inside SQL string literals below, and a
			// null id becomes an empty string.
			strId = (strId ?? "").Replace("'", "''");

			// Customer classes come from customers returned by fnGetCustomersOnly for that id,
			// listed once each and sorted by name.
			strSQL = "select distinct customerclassid, customerclass from pcustomer ,(select distinct customerid as CustId from fnGetCustomersOnly('" + strId + "')) as Customers where PCustomer.CustomerId = Customers.CustId order by customerclass";
			
			ddlCustClass.DataSource = dmGen.SearchRecord(ConfigurationSettings.AppSettings["ConnectionString"], strSQL);
			ddlCustClass.DataTextField = "customerclass";
			ddlCustClass.DataValueField = "customerclassid";
			ddlCustClass.DataBind();
			// Each list gets an All item at index 0, which btnGenerate_Click treats as no filter.
			ddlCustClass.Items.Insert(0, "All " + lblCustClass.Text.Substring(0, lblCustClass.Text.Length-2));

			// Brands are those of items whose division appears in the fnGetCustomersOfUser results
			// for the id.
			strSQL = "select distinct brandid, brand from pitem,(select distinct DivisionId as DivId from fnGetCustomersOfUser('" + strId + "')) as Divisions where pitem.DIVISIONID = Divisions.DivId order by brand";
			ddlBrand.DataSource = dmGen.SearchRecord(ConfigurationSettings.AppSettings["ConnectionString"], strSQL);
			ddlBrand.DataTextField = "brand";
			ddlBrand.DataValueField = "brandid";
			ddlBrand.DataBind();
			ddlBrand.Items.Insert(0, "All " + lblBrand.Text.Substring(0, lblBrand.Text.Length-2));			
		}
	}

/*
 * Code-behind for a depletion report page that checks the user's access, runs the
 * prSelsalixDepletion stored procedure over a date range, shows the rows in a paged grid and
 * exports them to CSV. Page_Load runs the access check first and sets isAccessDenied, which every
 * later handler reads before it does any work. The result DataSet is kept in Session["dsReport"]
 * so paging and export reuse it without querying again. A "recent report" link puts the saved
 * argument text into RecentReportParameter and then calls btnGo_Click, which turns that text back
 * into positional parameters.
 */
using System;
using System.Data;
using System.Configuration;
using System.Data.Odbc;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Globalization;
using System.Collections.Generic;
using System.Text;
using Smile.net;


namespace prjESpirt
{
    public partial class SelsalixDepletionReport : System.Web.UI.Page
    {
        GenClass cmGen = new GenClass();
        /// <summary>
        /// Filled once per btnGo_Click and then stored in the session for the paging and CSV
        /// handlers.
        /// </summary>
        private DataSet dataSet = new DataSet();
        private Export exp = new Export();
        private DataSet oDS = new DataSet();
        string execStmt = "";
        string execStmtCriteria = "";
        /// <summary>
        /// Quoted argument list taken from a saved report; it must be set before btnGo_Click runs,
        /// because that handler branches on whether it is empty.
        /// </summary>
        string RecentReportParameter = "";
		string query = string.Empty;

        private string strLoginId;
        private string strConn;
        private string strUserAreaId;
        private OdbcConnection odbcConn;
        private OdbcConnection conUrl;
        private OdbcCommand cmdUrl;
        private OdbcCommand cm;

		/// <summary>
		/// Chooses which login page the access check sends the user to when it fails.
		/// </summary>
		Boolean _IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);

		protected void ucId_Init(Object sender, EventArgs e)
		{
			ucId.Redirect();
		}

		/// <summary>
		/// Set only when the access check redirects, so the handlers return before touching
		/// odbcConn, which Page_Load leaves unassigned on that path.
		/// </summary>
		private bool isAccessDenied;
		 protected void Page_Load(object sender, EventArgs e)
        {
			try
			{
				conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
				string Url = HttpContext.Current.Request.FilePath;
				if ((conUrl.State == ConnectionState.Closed)) { conUrl.Open(); }
				// Returns a row only if this user has a rights entry for the control whose Url
				// matches this page.
				query = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId" +
					" and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
				cm = new OdbcCommand(query, conUrl);
				cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
				// The path has its slashes removed before matching, so
				// "/SelsalixDepletionReport.aspx" is matched as "SelsalixDepletionReport.aspx".
				cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = Url.Replace("/", "");
				cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
				cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = Url.Replace("/", "");
				// Denies access only when the page is registered but the user has no rights row; a
				// page that is not registered at all stays open.
				if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
				{ Response.Redirect("Menu.aspx", false); this.Context.ApplicationInstance.CompleteRequest(); isAccessDenied = true; conUrl.Close(); return; }
				conUrl.Close();
				exp.WriteToLog("SelsalixDepletionReport.aspx.cs :Page Load ", "");
			}
			catch (Exception ex)
			{
				if (_IsOktaLogin)
				{ Response.Redirect("DefaultOkta.aspx"); }
				else
				{ Response.Redirect("DynamicLogin.html"); }
				exp.WriteToLog("SelsalixDepletionReport.aspx.cs :Page Load ", ex.ToString());
			}

            strConn = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
            odbcConn = new OdbcConnection(strConn);
            strLoginId = (string)Session["LoginId"];
            strUserAreaId = (string)Session["UserAreaID"];
            try
            {
                if (!Page.IsPostBack)
                {
                    navigatorSetting(false);
                    // Both dates default to today in dd-MMM-yyyy form, which btnGo_Click later
                    // parses with Convert.ToDateTime.
                    txtFromDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
                    txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");

                    //Dashboard "Last searched Reports" feature
                    OdbcDataReader dr;
                    if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
                    {
                        // The record key is the text after the last underscore, so "name_42" gives
                        // "42"; with no underscore, LastIndexOf returns -1 and the whole string is
                        // used.
                        dr = cmGen.SearchRecentRecord(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                        // If several rows come back, the last one read sets the criteria label and
                        // the parameter text.
                        while (dr.Read())
                        {
                            lblRecentCriteria.Text = dr["criteria"].ToString();
                            RecentReportParameter = dr["parameter"].ToString();
                        }
                        dr.Close();
                        // Runs the report right away with the restored parameters, since
                        // RecentReportParameter is now non-empty.
                        btnGo_Click(sender, e);
                    }
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("SelsalixDepletionReport.aspx.cs :Page_Load()", ex.ToString());
            }
        }
		#region  Go button click event

		protected void btnGo_Click(object sender, EventArgs e)
		{
			if (isAccessDenied) { return; }
			try
			{
				odbcConn.Open();
				if (txtFromDate.Text.Trim() != "" && txtToDate.Text.Trim() != "")
				{
					// Unparsable date text throws here and ends in the catch below, which shows
					// the generic error.
					if ((Convert.ToDateTime(txtFromDate.Text) <= Convert.ToDateTime(txtToDate.Text.Trim())))
					{
						OdbcDataAdapter da;
						if (RecentReportParameter != "")
                        {
                            string[] recentValues = ParseRecentParameters(RecentReportParameter);
                            // Builds one placeholder per saved value, so six values give "EXEC
                            // [prSelsalixDepletion] ?, ?, ?, ?, ?, ?", which ODBC binds in order.
                            StringBuilder recentStmt = new StringBuilder("EXEC [prSelsalixDepletion] ");
                            for (int p = 0; p < recentValues.Length; p++)
                            {
                                recentStmt.Append(p == 0 ? "?" : ", ?");
                            }
                            OdbcCommand recentCmd = new OdbcCommand(recentStmt.ToString(), odbcConn);
                            for (int p = 0; p < recentValues.Length; p++)
                            {
                                recentCmd.Parameters.Add(new OdbcParameter("P" + p, OdbcType.VarChar)).Value = recentValues[p];
                            }
                            da = new OdbcDataAdapter(recentCmd);
                        }
                        else
						{
                            lblRecentCriteria.Text = "";
                            // Builds the quoted argument text that is saved as the recent report
                            // and later read back by ParseRecentParameters; the checkbox becomes
                            // "True" or "False" and a login such as O'Neil becomes 'O''Neil'.
                            this.execStmt = "'" + QuoteText(strLoginId) + "', '" + QuoteText(strUserAreaId) + "','"  + QuoteText(txtFromDate.Text) + "','" + QuoteText(txtToDate.Text) + "','"
                            + chkIncludePromotion.Checked + "','" + QuoteText(ddlSalesfor.SelectedValue) + "'";
                            execStmtCriteria = "";
						    Session["ProcedureName"] = "prSelsalixDepletion";
						    string SQueryIdentifier = Session["SubMenu"].ToString();
						    // Saves this run under the key "prSelsalixDepletion_" plus the
						    // sub-menu value, whose part after the last underscore is what
						    // Page_Load looks up later.
						    cmGen.InsertRecentReport(ConfigurationManager.AppSettings["ConnectionString"], (string)Session["UserId"], System.DateTime.Now.ToString(), cmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0), "0", (string)Session["ProcedureName"] + "_" + SQueryIdentifier, execStmt, execStmtCriteria, "");

							OdbcCommand cmd = new OdbcCommand("EXEC prSelsalixDepletion @UserId=?, @AreaId=?,@FromDate = ?, @ToDate=?, @IncludePromotion=?, @SalesDataFor=?", odbcConn);

						    cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strLoginId;
						    cmd.Parameters.Add(new OdbcParameter("AreaId", OdbcType.VarChar)).Value = txtAreaID.Text;
						    cmd.Parameters.Add(new OdbcParameter("FromDate", OdbcType.DateTime)).Value = txtFromDate.Text;
						    cmd.Parameters.Add(new OdbcParameter("ToDate", OdbcType.DateTime)).Value = txtToDate.Text;
						    cmd.Parameters.Add(new OdbcParameter("IncludePromotion", OdbcType.Bit)).Value = chkIncludePromotion.Checked;
						    cmd.Parameters.Add(new OdbcParameter("SalesDataFor", OdbcType.VarChar)).Value = ddlSalesfor.SelectedValue;
						    da = new OdbcDataAdapter(cmd);
						}
						// A timeout of zero lets the procedure run with no time limit.
						da.SelectCommand.CommandTimeout = 0;
						da.Fill(this.dataSet);

						dgReportGrid.DataSource = this.dataSet;
						dgReportGrid.DataBind();

						// The navigators stay hidden from the first load until a search returns at
						// least one row.
						if (dgReportGrid.Items.Count > 0)
						{
							navigatorSetting(true);
						}

						// Paging and CSV export read this session copy instead of running the
						// procedure again.
						Session["dsReport"] = this.dataSet;
						Session["strCSVName"] = "SelsalixDepletion";
						btnCSV.Enabled = true;
					}
					else
					{
						lblErrorMsg.Text = "From Date Must be less than To Date.";
					}
				}
				else
				{
					lblErrorMsg.Text = "Please select From and To Date.";
				}
			}
			catch (Exception ex)
			{
				exp.WriteToLog("SelsalixDepletionReport.aspx.cs :btnGo_Click()", ex.ToString());
				lblErrorMsg.Text = "Error while generating report";
			}
			finally
			{
				//To close database connection
				if (odbcConn.State == System.Data.ConnectionState.Open)
				{
					odbcConn.Close();
				}
			}
		}

		#endregion


		/// <summary>
		/// Doubles single quotes so that a value can sit inside '...' in the saved argument text;
		/// null becomes an empty string.
		/// </summary>
		private static string QuoteText(string value)
		{
			return (value ?? "").Replace("'", "''");
		}

		/// <summary>
		/// Reverses the quoting done with QuoteText: "'a', 'O''Neil'" gives ["a", "O'Neil"]. Spaces
		/// and commas between values are skipped, and any other character outside quotes, or a
		/// value with no closing quote, throws FormatException, which btnGo_Click catches.
		/// </summary>
		private static string[] ParseRecentParameters(string parameter)
		{
			List<string> values = new List<string>();
			int i = 0;
			while (i < parameter.Length)
			{
				char c = parameter[i];
				if (c == ' ' || c == ',') { i++; continue; }
				if (c != '\'') { throw new FormatException("Invalid report parameter."); }
				StringBuilder sb = new StringBuilder();
				i++;
				while (true)
				{
					if (i >= parameter.Length) { throw new FormatException("Invalid report parameter."); }
					if (parameter[i] == '\'')
					{
						// A doubled quote inside a value stands for one literal quote; a single
						// quote closes the value.
						if (i + 1 < parameter.Length && parameter[i + 1] == '\'') { sb.Append('\''); i += 2; continue; }
						i++;
						break;
					}
					sb.Append(parameter[i]);
					i++;
				}
				values.Add(sb.ToString());
			}
			return values.ToArray();
		}

		#region Navigator Code

		/// <summary>
		/// Shows or hides all three grid navigators together.
		/// </summary>
		private void navigatorSetting(bool bVal)
		{
			dgCenterNav.Visible = bVal;
			dgLeftNav.Visible = bVal;
			dgRightNav.Visible = bVal;
		}
		protected void dgLeftNav_Command(object sender, CommandEventArgs e)
		{
			if (isAccessDenied) { return; }
			// The command argument must hold a boxed int page index, or the cast throws.
			dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
			// Rebinds from the session copy, because the grid's data is not kept between
			// postbacks.
			oDS = (DataSet)Session["dsReport"];
			dgReportGrid.DataSource = oDS;
			dgReportGrid.DataBind();
		}

		protected void dgCenterNav_Command(Object sender, CommandEventArgs e)
		{
			if (isAccessDenied) { return; }
			dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
			oDS = (DataSet)Session["dsReport"];
			dgReportGrid.DataSource = oDS;
			dgReportGrid.DataBind();
			exp.WriteToLog("SelsalixDepletionReport.aspx.cs :", " dgCenterNav_Command()");
		}

		protected void dgRightNav_Command(Object sender, CommandEventArgs e)
		{
			if (isAccessDenied) { return; }
			dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
			oDS = (DataSet)Session["dsReport"];
			dgReportGrid.DataSource = oDS;
			dgReportGrid.DataBind();
			exp.WriteToLog("SelsalixDepletionReport.aspx.cs :", " dgCenterNav_Command2()");
		}

		#endregion



		#region Export To CSV

		protected void btnCSV_Click(object sender, EventArgs e)
		{
			if (isAccessDenied) { return; }
			string ItemString = "";
			string sCSVName = string.Empty;
			string fname = string.Empty;
			string path = string.Empty;
			try
			{
				// The file name joins the user name, the report name and a timestamp to the
				// second, so each export by the same user writes a new file.
				sCSVName = (string)Session["UserName"] + "_" + (string)Session["strCSVName"] + "_" + DateTime.Now.ToString("yyyyMMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture) + ".csv";
				// MapPath resolves the bare name against the current request's folder, which is
				// also the folder the browser opens it from below.
				path = Server.MapPath(sCSVName);
				StreamWriter writer = new StreamWriter(path, false);
				DataSet oDS = (DataSet)Session["dsReport"];
				int iColCount = oDS.Tables[0].Columns.Count;
				for (int i = 0; i < iColCount; i++)
				{
					ItemString += oDS.Tables[0].Columns[i].ColumnName + ",";
				}
				if (ItemString.Length > 0)
				{
					// Drops the trailing comma, so columns A, B and C give the header A,B,C.
					ItemString = ItemString.Substring(0, ItemString.Length - 1);
					writer.Write(ItemString);
					writer.Write(writer.NewLine);
				}
				foreach (DataRow dr in oDS.Tables[0].Rows)
				{
					ItemString = "";
					for (int i = 0; i < iColCount; i++)
					{
						// Data cells are wrapped in double quotes but header names are not.
						ItemString += "\"" + dr[i].ToString() + "\",";
					}
					if (ItemString.Length > 0)
					{
						ItemString = ItemString.Substring(0, ItemString.Length - 1);
						writer.Write(ItemString);
						writer.Write(writer.NewLine);
					}
				}
				writer.Close();
				fname = "<script language=JavaScript>window.open('" + sCSVName + "','DepletionReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
				// Registers the pop-up script only once per response, under the key
				// "clientScript".
				if ((!ClientScript.IsStartupScriptRegistered("clientScript")))
				{
					ClientScript.RegisterStartupScript(this.GetType(), "clientScript", fname);
				}
			}

			catch (Exception ex)
			{
				exp.WriteToLog("SelsalixDepletionReport.aspx.cs :btnCSV_Click()", ex.ToString());
				lblErrorMsg.Text = "Error while exporting report";

			}
		}
		#endregion
    }
}

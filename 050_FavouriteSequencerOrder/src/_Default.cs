/*
 * Produces a secondary sales report from the stored procedure prSecondarySales and offers it as an
 * Excel download. On first load the date box defaults to today. When the query string carries
 * DisplayRecent, the saved criteria and parameters are loaded and the report runs at once.
 * btnGenerate_Click fills oDS through ODBC, and for a date run it records that run as a recent
 * report. gridbind then turns every result set into HTML that goes into lblSecSalesReport.
 * btnExcel_Click writes that label's HTML into a .xls file on the server and opens it in a new
 * window. RecentReportParameter is set only during the DisplayRecent load, because page fields are
 * rebuilt on each request; later postbacks therefore run from the date box.
 */
using Smile.net;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public class _Default : System.Web.UI.Page
{
	protected HtmlHead Head1;
	protected ScriptManager Scriptmanager2;
	protected Label Label2;
	protected TextBox txtDt;
	protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
	protected Button btnGenerate;
	protected Button btnExcel;
	protected Label lblRecentCriteria;
	protected Label lblSecSalesReport;
	protected HtmlForm Form1;

	DataSet oDS = new DataSet();
	Export exp = new Export();
	string strCmd = "";
	Report rpt = new Report();
	GenClass objGen = new GenClass();
	string execStmt = "";
	string execStmtCriteria = "";
	double currentvalue;
	string RecentReportParameter = "";

	protected void Page_Load(object sender, EventArgs e)
	{
		// The button disables itself and then posts back via the generated postback call, since a
		// disabled submit button would not post its own click; this blocks repeated clicks while
		// the report runs.
		btnGenerate.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGenerate, "").ToString());
		btnExcel.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnExcel, "").ToString());

		if (!this.Page.IsPostBack)
		{
			DateTime currentDate = DateTime.Today;
			// Day is zero padded and the month comes from getMonthInWords, e.g. day 5 gives "05-"
			// then the month word, a dash and the four-digit year.
			txtDt.Text = currentDate.Day.ToString().PadLeft(2, '0') + '-' + rpt.getMonthInWords(currentDate.Month) + '-' + currentDate.Year.ToString();

			if (Request.QueryString["DisplayRecent"] != null)
			{
				if (Request.QueryString["DisplayRecent"].ToString() != "")
				{
					// The recent record id is the text after the last underscore, e.g. "x_y_17"
					// gives "17"; with no underscore LastIndexOf is -1 and the whole value is
					// used.
					OdbcDataReader odrecent = objGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
					// If the reader returns several rows, the last one's values win.
					while (odrecent.Read())
					{
						lblRecentCriteria.Text = odrecent["criteria"].ToString();
						RecentReportParameter = odrecent["parameter"].ToString();
					}
					odrecent.Close();
					// Runs the report in the same request so the saved parameters in
					// RecentReportParameter are still set.
					btnGenerate_Click(sender, e);
				}
			}
		}
	}

	/// <summary>
	/// Renders every table in oDS as HTML. Style values from Session are wrapped in double quotes
	/// for use as attribute values; a missing entry yields an empty quoted string.
	/// </summary>
	public string gridbind(DataSet oDS)
	{
		int i, j;
		string tLeft = "\"" + (string)HttpContext.Current.Session["excelHeader"] + "\"";
		string tTitle = "\"" + (string)HttpContext.Current.Session["excelTitle"] + "\"";
		string tTD = "\"" + (string)HttpContext.Current.Session["excelTD"] + "\"";
		string tTotal = "\"" + (string)HttpContext.Current.Session["excelTotal"] + "\"";
		string periodCondition = "SecondarySales as on ";

		// DateTime.Parse reads the date box with the current culture and throws FormatException on
		// text it cannot read.
		DateTime ddt = DateTime.Parse(txtDt.Text);
		DateTime dt = new DateTime(ddt.Year, ddt.Month, ddt.Day);
		// Recent runs get no heading; otherwise the heading uses unpadded numbers, e.g. day 5 of
		// month 3 gives "5-3-" and the year.
		if (RecentReportParameter != "")
			periodCondition = "";

		else
			periodCondition = periodCondition + dt.Day + '-' + dt.Month + '-' + dt.Year;

		StringBuilder sb = null;
		sb = new StringBuilder();
		bool skipflag = true;
		bool Flag = true;
		HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";

		sb.Append("<table>");
		// The title cell spans the column count of the first table, so at least one result set is
		// required here.
		sb.Append("<table><tr align=center><TD align=center colspan=" + oDS.Tables[0].Columns.Count + "> <FONT face=\"Book Antiqua\" color=" + tLeft.ToString() + " size=\"3\">" + periodCondition + "</FONT>");
		// Each result set becomes its own bordered table with a header row, followed by a spacer
		// row.
		for (i = 0; i < oDS.Tables.Count; i++)
		{
			if (Flag)
			{
				sb.Append("</TD></tr></table>");
				sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\" style=\"font-family: Verdana, Arial, Helvetica, sans-serif;\" >");
				sb.Append("<tr style=" + tLeft.ToString() + ">");
				for (j = 0; j <= oDS.Tables[i].Columns.Count - 1; j++)
				{
					string testColumn = oDS.Tables[i].Columns[j].ColumnName.ToString();
					int lengthofoccurs = 0;

					CLImport.TestMailImport testMailImport = new CLImport.TestMailImport();

					string strBrandAlias = "";

					if (testColumn.Contains("-"))
					{
					}
					else if (testColumn.Contains("-"))
					{
					}

					else if (strBrandAlias != null)
					{
						if (strBrandAlias.Contains("BRAND") || strBrandAlias.Contains("BRANDALIAS") || strBrandAlias.Contains("ITEMALIAS") || strBrandAlias.Contains("ITEM"))
						{
							if (testColumn.Contains("~"))
							{
								lengthofoccurs = testColumn.IndexOf("~");
								string newName = testColumn.Substring(lengthofoccurs + 1);
								testColumn = newName;
								oDS.Tables[i].Columns[j].ColumnName = newName;
								oDS.Tables[i].AcceptChanges();
							}
						}
					}

					// Column renames change oDS in place: MTD and LYMTD get a "%" suffix,
					// CURRENTYEAR becomes the chosen date as d-M-yyyy, PREVIOUSYEAR the same date
					// with the year minus one, and DIST a single space.
					if (testColumn == "MTD" || testColumn == "LYMTD")
					{
						testColumn = testColumn + "%";
						oDS.Tables[i].Columns[j].ColumnName = testColumn;
						oDS.Tables[i].AcceptChanges();
					}

					if (testColumn == "CURRENTYEAR")
					{
						dt = new DateTime(ddt.Year, ddt.Month, ddt.Day);
						testColumn = dt.Day + "-" + dt.Month + "-" + dt.Year;
						oDS.Tables[i].Columns[j].ColumnName = testColumn;
						oDS.Tables[i].AcceptChanges();
					}

					if (testColumn == "PREVIOUSYEAR")
					{
						dt = new DateTime(ddt.Year, ddt.Month, ddt.Day);
						testColumn = dt.Day + "-" + dt.Month + "-" + (dt.Year - 1);
						oDS.Tables[i].Columns[j].ColumnName = testColumn;
						oDS.Tables[i].AcceptChanges();
					}

					if (testColumn == "DIST")
					{
						testColumn = " ";
						oDS.Tables[i].Columns[j].ColumnName = testColumn;
						oDS.Tables[i].AcceptChanges();
					}

					// One header cell is written per column, using the possibly renamed column
					// name.
					if (skipflag)
					{
						if (Flag)
							sb.Append("<td style=" + tTD.ToString() + "> " + oDS.Tables[i].Columns[j].ColumnName.ToString() + " </td>");
					}

					if (!skipflag)
					{
						if (Flag && oDS.Tables[i].Columns[j].ColumnName != "SL")
							sb.Append("<td style=" + tTD.ToString() + "> " + oDS.Tables[i].Columns[j].ColumnName.ToString() + " </td>");
					}

				}

				sb.Append("</tr>");
			}

			for (int iRowCount = 0; iRowCount <= oDS.Tables[i].Rows.Count - 1; iRowCount++)
			{
				bool firstCol = false;
				sb.Append("<tr align=right style=\"background-color:#FFF;font-size:10px;\">");

				for (int jColCount = 0; jColCount <= oDS.Tables[i].Columns.Count - 1; jColCount++)
				{
					// Cells that parse as a number are right aligned and shown red when negative,
					// e.g. "-12.5"; all other text is left aligned in black.
					if (!firstCol)
					{
						bool isnum = IsNumeric(oDS.Tables[i].Rows[iRowCount][jColCount].ToString());
						if (isnum)
						{
							currentvalue = double.Parse(oDS.Tables[i].Rows[iRowCount][jColCount].ToString());
							if (currentvalue < 0)
								sb.Append("<td style=" + tTD.ToString() + " align=right ><font color='Red'>" + oDS.Tables[i].Rows[iRowCount][jColCount].ToString() + "</font></td>");
							else
								sb.Append("<td style=" + tTD.ToString() + " align=right ><font color='Black'>" + oDS.Tables[i].Rows[iRowCount][jColCount].ToString() + "</font></td>");
						}
						else
							sb.Append("<td style=" + tTD.ToString() + " align=left ><font color='Black'>" + oDS.Tables[i].Rows[iRowCount][jColCount].ToString() + "</font></td>");

					}
				}
				sb.Append("</tr>");
			}
			// Blank spacer row that separates consecutive result sets.
			sb.Append("<tr style=\"Height:20px;\"><td></td></tr>");
		}


		sb.Append("</table>");

		HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";

		return sb.ToString();
	}

	/// <summary>
	/// Tries an int parse first, then a double parse; the double parse uses the current culture and
	/// accepts thousands separators and exponents, so "1,000" counts as numeric and "" does not.
	/// </summary>
	private bool IsNumeric(string NDays)
	{
		bool result;
		int intResult;

		result = Int32.TryParse(NDays, out intResult);
		if (!result)
		{
			double TryDoubleOut;
			result = Double.TryParse(NDays, out TryDoubleOut);
		}
		return result;
	}

	/// <summary>
	/// Splits a comma list where values may be single quoted with '' as an escaped quote. Example:
	/// "'a,b', 'it''s', 7" yields "a,b", "it's" and "7"; unquoted values are trimmed, an unclosed
	/// quote takes the rest of the string, and text after a closing quote starts a new value.
	/// </summary>
	private static List<string> ParseParameterList(string list)
	{
		List<string> values = new List<string>();
		int i = 0;
		while (i < list.Length)
		{
			while (i < list.Length && (list[i] == ',' || char.IsWhiteSpace(list[i])))
				i++;
			if (i >= list.Length)
				break;
			StringBuilder value = new StringBuilder();
			if (list[i] == '\'')
			{
				i++;
				while (i < list.Length)
				{
					if (list[i] == '\'')
					{
						if (i + 1 < list.Length && list[i + 1] == '\'')
						{
							value.Append('\'');
							i += 2;
						}
						else
						{
							i++;
							break;
						}
					}
					else
						value.Append(list[i++]);
				}
				values.Add(value.ToString());
			}
			else
			{
				while (i < list.Length && list[i] != ',')
					value.Append(list[i++]);
				values.Add(value.ToString().Trim());
			}
		}
		return values;
	}

	protected void btnExcel_Click(object sender, EventArgs e)
	{
		// Named from the user name plus a timestamp; the format uses the 12-hour clock, and the
		// path is relative to the current page.
		String Path = (string)Session["UserName"] + "_Secondary_Sales_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";

		String sPath = string.Empty;
		sPath = Server.MapPath(Path);
		// Removes any existing file so the AppendText below starts from an empty file.
		if (System.IO.File.Exists(sPath))
		{
			System.IO.File.Delete(sPath);
		}

		System.IO.StringWriter oStringWriter = new System.IO.StringWriter();
		HtmlTextWriter oHtmlTextWriter = new HtmlTextWriter(oStringWriter);
		String strFileString;
		String srcContents;
		srcContents = lblSecSalesReport.Text;

		StreamWriter sw;
		sw = File.AppendText(sPath);
		// The mso-number-format rule makes Excel keep cells with class "text" as text; the file
		// body is the report HTML already held by the label.
		strFileString = "<style>.text { mso-number-format:\\@; } </style>";
		sw.WriteLine(strFileString);
		sw.WriteLine(srcContents);
		sw.Close();
		String s;
		s = "<script language=JavaScript>window.open('" + Path + "','SecondarySales','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
		// Registers the popup script only once per request.
		if (!Page.ClientScript.IsStartupScriptRegistered("clientScript"))
		{
			Page.ClientScript.RegisterStartupScript(this.GetType(), "clientScript", s);
		}
	}
	protected void btnGenerate_Click(object sender, EventArgs e)
	{
		String connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
		OdbcConnection DBConn = new OdbcConnection(connectionString);
		OdbcCommand cmdExcel = new OdbcCommand();

		try
		{
			OdbcDataAdapter DataAdapter = new OdbcDataAdapter();
			DBConn.Open();

			// Saved parameters are bound in list order to positional "?" markers; ODBC matches
			// parameters by position, so the "@p" names are not used for binding.
			if (RecentReportParameter != "")
			{
				List<string> values = ParseParameterList(RecentReportParameter);
				string[] markers = new string[values.Count];
				for (int k = 0; k < values.Count; k++)
				{
					markers[k] = "?";
					cmdExcel.Parameters.AddWithValue("@p" + k, values[k]);
				}
				strCmd = "{call prSecondarySales(" + string.Join(", ", markers) + ")}";
			}

			else
			{
				bool validateDate = true;
				// An 11-character entry has a two-digit day ("dd-MMM-yyyy"); any other length is
				// checked as a single-digit day.
				if (txtDt.Text.Length == 11)
					validateDate = rpt.ValidateDate(txtDt.Text, "dd-MMM-yyyy");
				else
					validateDate = rpt.ValidateDate(txtDt.Text, "d-MMM-yyyy");

				// An invalid date leaves strCmd empty, so nothing runs and the label keeps its
				// previous content.
				if (validateDate)
				{
					lblRecentCriteria.Text = "";
					// The parameters are saved in the quoted comma form that ParseParameterList
					// splits back into user id and date.
					execStmt = "'" + Session["UserId"].ToString() + "','" + txtDt.Text + "'";
					execStmtCriteria = "DATE:" + txtDt.Text;
					Session["ProcedureName"] = "prSecondarySales";
					string strRight = Session["SubMenu"].ToString();
					objGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], DateTime.Now.ToString(), objGen.getPageHeading(Path.GetFileName(Request.Path), 0), "0", (string)Session["ProcedureName"] + "_" + strRight, execStmt, execStmtCriteria, "");
					strCmd = "{call prSecondarySales(?, ?)}";
					cmdExcel.Parameters.AddWithValue("@UserId", Session["UserId"].ToString());
					cmdExcel.Parameters.AddWithValue("@Date", txtDt.Text);
				}
			}

			if (strCmd != "")
			{
				cmdExcel.Connection = DBConn;
				cmdExcel.CommandText = strCmd;
				// A timeout of 0 lets the procedure run without a time limit.
				cmdExcel.CommandTimeout = 0;
				DataAdapter = new OdbcDataAdapter();
				DataAdapter.SelectCommand = cmdExcel;
				// Fill adds one DataTable to oDS for each result set the procedure returns.
				DataAdapter.Fill(oDS);
				string tResponse = gridbind(oDS);
				lblSecSalesReport.Text = tResponse;
				btnExcel.Enabled = true;
			}

		}
		catch (OdbcException ex)
		{
			exp.WriteToLog("SecondarySales.aspx.cs :btnGenerate_Click()", ex.ToString());
		}
		finally
		{
			if (DBConn.State == ConnectionState.Open)
			{
				DBConn.Close();
			}
		}
	}
}

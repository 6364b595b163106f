/*
 * Builds a scheme-definition report for a scheme chosen by area and name, shows it on the page and
 * exports it as a spreadsheet-type file or a PDF. Page_Load lists the scheme areas under the
 * user's mapped areas, and choosing an area calls fillCombo to list that area's scheme names.
 * btnSchemeDefine_Click runs prSchemeDefination, stores the result in
 * Session["dsSchemeDefination"] and renders it with ExportSchemeDefination. Both export handlers
 * rebuild the same HTML table from that stored DataSet, so they need a successful Define earlier
 * in the session. One OdbcConnection field serves every query on the page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Text;
using System.Data;
using System.IO;
using System.Data.Odbc;
using System.Configuration;
using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.tool.xml;
public partial class SchemeDefination : System.Web.UI.Page
{
  OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
  Export exp = new Export();
  DataSet ds = new DataSet();
  GenClass objGen = new GenClass();
  string strLoginId;
  string strUserAreaId;
  /// <summary>
  /// Quoted style strings, filled by fetchExcelCss from session values before each table is built.
  /// </summary>
  string excelHeader, excelTitle, excelTD, excelTotal, excelMainHeader, excelTable;

  protected void Page_Load(object sender, EventArgs e)
  {
    // These are read on every request, postbacks included, because fillCombo needs strUserAreaId
    // on postback and page fields do not survive between requests.
    strLoginId = (string)Session["LoginId"];
    strUserAreaId = (string)Session["UserAreaID"];
    if (!IsPostBack)
    {
      try
      {
        con.Open();
        ds = new DataSet();
        // ODBC binds "?" markers by position, not by parameter name. An area is listed if it is
        // some scheme's SchemeArea and its AreaParentId contains one of the user's UserAreaId
        // values as a substring, through LIKE '%id%'.
        OdbcDataAdapter objDataAdapter = new OdbcDataAdapter("SELECT DISTINCT SUBGROUPMASTER.Name,SUBGROUPMASTER.Id FROM SUBGROUPMASTER,SCHEMEMASTER,(SELECT Areaid as AREACODE FROM AreaParentList,(select userareaid from UserAreaMapping where UserId = ?) as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') AS USERAREA WHERE SCHEMEMASTER.SchemeArea = SUBGROUPMASTER.Id AND USERAREA.AREACODE = SCHEMEMASTER.SchemeArea order by SUBGROUPMASTER.Name", con);
        // A missing LoginId is sent as "" so the positional parameter is still bound.
        objDataAdapter.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? "");
        // A timeout of 0 lets the query run with no time limit.
        objDataAdapter.SelectCommand.CommandTimeout = 0;
        objDataAdapter.Fill(ds);
        ddlSchemeArea.DataSource = ds;
        ddlSchemeArea.DataTextField = "Name";
        ddlSchemeArea.DataValueField = "Id";
        ddlSchemeArea.DataBind();
        ddlSchemeArea.Items.Insert(0, "Select Scheme Area");

      }
      catch (OdbcException oe)
      {
        exp.WriteToLog("SchemeDefination.aspx.cs :Page_Load ", oe.ToString());
      }
      finally
      {
        // The connection is closed here whether or not the fill succeeded, so the shared field is
        // left closed for later handlers.
        if (con.State == System.Data.ConnectionState.Open)
        {
          con.Close();
        }
      }
    }
  }

  private void fillCombo()
  {
    try
    {
      string strSqlSchemeName;
      string strSchemeParam;
      // Index 0 is the placeholder, so any higher index means a real area is chosen.
      if (ddlSchemeArea.SelectedIndex > 0)
      {
        // Each name is cut at its first ';', and DISTINCT then merges names sharing that prefix:
        // for "Gold;2", CHARINDEX gives 5 and SUBSTRING(Name,0,5) returns "Gold".
        strSqlSchemeName = "SELECT distinct case when charindex(';',Schememaster.Name) > 0 then SUBSTRING(Schememaster.Name,0,charindex(';',Schememaster.Name)) else Schememaster.Name end as Name FROM SCHEMEMASTER where schemearea = ? order by name";
        strSchemeParam = ddlSchemeArea.SelectedValue ?? "";
      }
      else
      {
        // With no area chosen, schemes from every area returned by fnGetAreaChildren for the
        // user's area are listed.
        strSqlSchemeName = "SELECT distinct case when charindex(';',Schememaster.Name) > 0 then SUBSTRING(Schememaster.Name,0,charindex(';',Schememaster.Name)) else Schememaster.Name end as Name FROM SCHEMEMASTER where schemearea in (SELECT AREACODE FROM fnGetAreaChildren(?)) order by name";
        strSchemeParam = strUserAreaId ?? "";
      }
      ds = new DataSet();
      OdbcDataAdapter objDataAdapter = new OdbcDataAdapter(strSqlSchemeName, con);
      objDataAdapter.SelectCommand.Parameters.AddWithValue("@SchemeParam", strSchemeParam);
      objDataAdapter.SelectCommand.CommandTimeout = 0;
      // Fill opens and closes the connection itself when it finds it closed.
      objDataAdapter.Fill(ds);
      ddlSchemeName.DataSource = ds;
      ddlSchemeName.DataTextField = "Name";
      // Text and value are both the shortened name, and that shortened name is what
      // prSchemeDefination later receives as the scheme name.
      ddlSchemeName.DataValueField = "Name";
      ddlSchemeName.DataBind();
      ddlSchemeName.Items.Insert(0, "Select Scheme Name");
    }
    catch (OdbcException oe)
    {
      exp.WriteToLog("SchemeDefination.aspx.cs :fillCombo ", oe.ToString());
    }
  }

  protected void ddlSchemeArea_SelectedIndexChanged(object sender, EventArgs e)
  {
    fillCombo();
  }

  protected void btnSchemeDefine_Click(object sender, EventArgs e)
  {
    lblErrorMessage.Text = "";
    string strSqlSchemeDef = "";
    ds = new DataSet();
    string strSchemeDef = string.Empty;
    OdbcDataAdapter objDataAdapter = new OdbcDataAdapter();
    try
    {
      // The choice is checked against the placeholder texts inserted at index 0 of both dropdowns.
      if (ddlSchemeArea.SelectedItem.ToString() != "Select Scheme Area" && ddlSchemeName.SelectedItem.ToString() != "Select Scheme Name")
      {
        strSqlSchemeDef = "EXEC prSchemeDefination ?,?";
        objDataAdapter = new OdbcDataAdapter(strSqlSchemeDef, con);
        objDataAdapter.SelectCommand.Parameters.AddWithValue("@SchemeName", ddlSchemeName.SelectedValue.ToString());
        objDataAdapter.SelectCommand.Parameters.AddWithValue("@SchemeArea", ddlSchemeArea.SelectedValue.ToString());
      }
      else
      {
        lblErrorMessage.Text = "Please Select valid Scheme.";
      }
      // An empty command string means the selection failed the check above, so no query runs.
      if (strSqlSchemeDef != "")
      {
        objDataAdapter.SelectCommand.CommandTimeout = 0;
        Session["ErrorPosition"] = "After EXEC prSchemeDefination";
        objDataAdapter.Fill(ds);
        // The result is kept in session so both export handlers can rebuild the table on later
        // postbacks.
        Session["dsSchemeDefination"] = ds;
        strSchemeDef = ExportSchemeDefination(ds);
        Label1.Text = strSchemeDef;
        ExportToExcel.Enabled = true;
      }
    }
    catch (Exception a)
    {
      // Any failure, not only ODBC errors, shows this message and is logged.
      lblErrorMessage.Text = "Errror while generating Defination.";
      exp.WriteToLog("SchemeDefination.aspx.cs :btnGo_Click()", a.ToString());
    }
  }

  protected void ExportToExcel_Click(object sender, EventArgs e)
  {
    string ReportName = string.Empty;
    string strPath = string.Empty;
    string excelextension = string.Empty;
    Session["ErrorLocation"] = "Error in SchemeDefination.aspx.cs :ExportToExcel_Click()";
    Session["ErrorPosition"] = "Before ExportToExcel_Click()";
    try
    {
      excelextension = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
      // The name is the user name, "_SchemeDefination_", a timestamp with an abbreviated month
      // name and a 12-hour clock, and the extension from session.
      ReportName = (string)Session["UserName"] + "_SchemeDefination_" + Convert.ToString((DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")).ToString()) + "." + excelextension;
      DataSet ods = (DataSet)Session["dsSchemeDefination"];
      // The stored DataSet is null until Define has succeeded in this session.
      if (ods == null)
      {
        lblErrorMessage.Text = "Please Select valid Scheme.";
        return;
      }
      string strDiv = string.Empty;
      strDiv = ExportSchemeDefination(ods);
      Session["ErrorPosition"] = "After calling Export()";
      // The file is written next to this page, and the popup opens the same relative name, so the
      // browser requests the file just written.
      strPath = Server.MapPath(ReportName);
      exp.AddExcelObject(strPath, strDiv, excelextension);
      string popUpScriptManual = "<script language=JavaScript>" +
                            "window.open('" +
                            ReportName + "', 'SchemeDefination'," +
                            "'width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');" +
                            "</script>";
      // The popup script is registered under the key "clientScript" at most once per response.
      if (!ClientScript.IsStartupScriptRegistered("clientScript"))
      {
        ClientScript.RegisterStartupScript(this.GetType(), "clientScript", popUpScriptManual);
      }
    }
    catch (OdbcException oe)
    {
      exp.WriteToLog("  SchemeDefination.aspx.cs :ExportToExcel_Click()", oe.ToString());
    }

  }

  private void fetchExcelCss()
  {
    // Each value is wrapped in double quotes so it can be placed straight after style=; a missing
    // session value gives an empty quoted string.
    excelHeader = "\"" + (string)Session["excelHeader"] + "\"";
    excelTitle = "\"" + (string)Session["excelTitle"] + "\"";
    excelTD = "\"" + (string)Session["excelTD"] + "\"";
    excelTotal = "\"" + (string)Session["excelTotal"] + "\"";
    excelMainHeader = "\"" + (string)Session["excelMainHeader"] + "\"";
    excelTable = "\"" + (string)Session["excelTable"] + "\"";
  }

  /// <summary>
  /// Renders the first table as HTML rows. Column 0 is never output and the last column is a marker
  /// ("1" header style, "2" bold, anything else plain), so only columns 1 to iCols-2 are displayed:
  /// with 6 columns, columns 1 to 4 are shown.
  /// </summary>
  private string ExportSchemeDefination(DataSet oDS)
  {
    fetchExcelCss();
    bool bSlab = false;
    StringBuilder sb = null;
    Session["ErrorLocation"] = "ExportSchemeDefination";
    Session["ErrorPosition"] = "ExportSchemeDefination";
    try
    {
      StringWriter sw = new StringWriter();
      HtmlTextWriter htw = new HtmlTextWriter(sw);
      sb = new StringBuilder();
      Session["ErrorPosition"] = "ExportSchemeDefination, After StringBuilder Object";
      int iCols = oDS.Tables[0].Columns.Count;
      sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
      for (int h = 0; h <= oDS.Tables[0].Rows.Count - 1; h++)
      {
        sb.Append("<tr style = " + excelTD.ToString() + ">");
        // A row whose column 1 is "Slabs" starts a slab section, and that row is itself rendered
        // in slab layout.
        if (oDS.Tables[0].Rows[h][1].ToString() == "Slabs")
        {
          bSlab = true;
        }
        // The first row with an empty column 1 ends the section and falls through to the branches
        // below, normally becoming a blank spacer.
        if (bSlab && oDS.Tables[0].Rows[h][1].ToString() == "")
        {
          bSlab = false;
        }
        if (bSlab)
        {
          // In a slab section each displayed column gets its own cell, styled by the marker in the
          // last column.
          for (int hh = 1; hh <= oDS.Tables[0].Columns.Count - 2; hh++)
          {
            if (oDS.Tables[0].Rows[h][iCols - 1].ToString() == "1")
            {
              sb.Append("<td style=" + excelHeader.ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[0].Rows[h][hh].ToString()) + "</td>");
            }
            else if (oDS.Tables[0].Rows[h][iCols - 1].ToString() == "2")
            {
              sb.Append("<td align='left'><b>" + HttpUtility.HtmlEncode(oDS.Tables[0].Rows[h][hh].ToString()) + "</b></td>");
            }
            else
            {
              sb.Append("<td align='left'>" + HttpUtility.HtmlEncode(oDS.Tables[0].Rows[h][hh].ToString()) + "</td>");
            }
          }
        }
        else if (oDS.Tables[0].Rows[h][iCols - 1].ToString() == "1")
        {
          sb.Append("<td style=" + excelHeader.ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[0].Rows[h][1].ToString()) + "</td>");
          // The second cell spans iCols-3 columns so the two cells cover the same width as a slab
          // row: with 6 columns, 1 + 3 = 4.
          sb.Append("<td style=" + excelHeader.ToString() + " colspan ='" + Convert.ToString(iCols - 3) + "'>" + HttpUtility.HtmlEncode(oDS.Tables[0].Rows[h][2].ToString()) + "</td>");
        }
        else if (oDS.Tables[0].Rows[h][iCols - 1].ToString() == "2")
        {
          sb.Append("<td align='left'><b>" + HttpUtility.HtmlEncode(oDS.Tables[0].Rows[h][1].ToString()) + "</b></td>");
          sb.Append("<td align='left' colspan ='" + Convert.ToString(iCols - 3) + "'><b>" + HttpUtility.HtmlEncode(oDS.Tables[0].Rows[h][2].ToString()) + "</b></td>");
        }
        else if (oDS.Tables[0].Rows[h][1].ToString() == "")
        {
          // A row with an empty label becomes a blank 20px spacer across all displayed columns.
          sb.Append("<td align='left' colspan ='" + Convert.ToString(iCols - 2) + "' height='20px'></td>");
        }
        else
        {
          sb.Append("<td align='left'>" + HttpUtility.HtmlEncode(oDS.Tables[0].Rows[h][1].ToString()) + "</td>");
          sb.Append("<td align='left' colspan ='" + Convert.ToString(iCols - 3) + "'>" + HttpUtility.HtmlEncode(oDS.Tables[0].Rows[h][2].ToString()) + "</td>");
        }
        sb.Append("</tr>");
      }
      sb.Append("</table>");
      Session["ErrorPosition"] = "SchemeDefination: ExportSchemeDefination End";
    }
    catch (OdbcException oe)
    {
      exp.WriteToLog("ScheemDefination: ExportSchemeDefination Function", oe.ToString());
    }
    // The table markup built so far is returned.
    return sb.ToString();
  }

  protected void ExportToPDF_Click(object sender, EventArgs e)
  {
    string strFileName = (string)Session["UserName"] + "_SchemeDefination_" + Convert.ToString((DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")).ToString()) + ".pdf";
    // The PDF goes into the ManualExcelSheet folder, which is the folder the popup script opens it
    // from.
    string strPath = Server.MapPath(@"ManualExcelSheet\" + strFileName);
    string strDiv = string.Empty;
    DataSet ods = (DataSet)Session["dsSchemeDefination"];
    if (ods == null)
    {
      lblErrorMessage.Text = "Please Select valid Scheme.";
      return;
    }
    strDiv = ExportSchemeDefination(ods);
    string htmlSource = strDiv;
    // The popup opens the PDF from the ManualExcelSheet folder once the response reaches the browser.
    string popUpScriptPdf = "<script language=JavaScript>" +
                          "window.open('ManualExcelSheet/" +
                          strFileName + "', 'SchemeDefination'," +
                          "'width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');" +
                          "</script>";
    if (!ClientScript.IsStartupScriptRegistered("clientScript"))
    {
      ClientScript.RegisterStartupScript(this.GetType(), "clientScript", popUpScriptPdf);
    }

    // Square 1024×1024 pt pages with 88 pt left and right margins and 10 pt top and bottom
    // margins.
    using (Document document = new Document(new RectangleReadOnly(1024f, 1024f), 88f, 88f, 10f, 10f))
    {
      PdfWriter writer = PdfWriter.GetInstance(document, new FileStream(strPath, FileMode.Create));
      document.Open();
      StringReader reader = new StringReader(htmlSource);
      // XMLWorker parses the table as XHTML, so the markup must stay well-formed; HtmlEncode on
      // each cell keeps cell text from breaking the tags.
      XMLWorkerHelper.GetInstance().ParseXHtml(writer, document, reader);    
      document.Close();
    }            
  }
}

/*
 * An ASP.NET page that lets a user pick a scheme area and a scheme name, runs the stored procedure
 * prSchemeDefination, shows the result as an HTML table, and can save that table as a spreadsheet
 * file or a PDF. Page_Load fills the area list on the first request, and changing the area refills
 * the scheme-name list. The define button keeps the result DataSet in session under
 * "dsSchemeDefination". Both export handlers read that DataSet back, so the define step must
 * succeed first in the same session. Every table is built by ExportSchemeDefination, which takes
 * its style strings from session through fetchExcelCss.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using System.Text;

using iTextSharp.tool.xml;
using iTextSharp.text;
using iTextSharp.text.pdf;

public partial class SchemeDefination : System.Web.UI.Page
{
    /// <summary>
    /// One connection per page instance, built from the "ConnectionString" app setting; only
    /// Page_Load opens it explicitly, and the other handlers rely on the data adapter's Fill to
    /// open and close it.
    /// </summary>
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    Export exp = new Export();
    /// <summary>
    /// Shared result holder, replaced with a new DataSet by each handler before it is filled.
    /// </summary>
    DataSet ds = new DataSet();
    GenClass objGen = new GenClass();
    string strLoginId;
    string strUserAreaId;
    /// <summary>
    /// Quoted inline style values, set by fetchExcelCss and placed straight after style= in the
    /// generated cells.
    /// </summary>
    string excelHeader, excelTitle, excelTD, excelTotal, excelMainHeader, excelTable;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Session values may be null; the queries then bind DBNull instead.
        strLoginId = (string)Session["LoginId"];
        strUserAreaId = (string)Session["UserAreaID"];
        if (!this.Page.IsPostBack)
        {
            try
            {
                con.Open();
                ds = new DataSet();
                // ODBC binds parameters by position at each ?, so the "@LoginId" name has no
                // effect. The inner query keeps areas whose parent list contains any of the user's
                // mapped area ids as a substring (LIKE '%id%'), and only sub-groups used as a
                // scheme area in those areas are listed.
                OdbcDataAdapter dacmd = new OdbcDataAdapter(" SELECT DISTINCT SUBGROUPMASTER.Name,SUBGROUPMASTER.Id FROM SUBGROUPMASTER,SCHEMEMASTER,(SELECT Areaid as AREACODE FROM AreaParentList,(select userareaid from UserAreaMapping where UserId = ?) as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') AS USERAREA WHERE SCHEMEMASTER.SchemeArea = SUBGROUPMASTER.Id AND USERAREA.AREACODE = SCHEMEMASTER.SchemeArea order by SUBGROUPMASTER.Name", con);
                dacmd.SelectCommand.Parameters.AddWithValue("@LoginId", (object)strLoginId ?? DBNull.Value);
                // A timeout of 0 lets the query run without a time limit.
                dacmd.SelectCommand.CommandTimeout = 0;
                dacmd.Fill(ds);
                ddlSchemeArea.DataSource = ds;
                ddlSchemeArea.DataTextField = "Name";
                ddlSchemeArea.DataValueField = "Id";
                ddlSchemeArea.DataBind();
                // Placeholder at index 0; fillCombo and the define button treat it as no
                // selection.
                ddlSchemeArea.Items.Insert(0, "Select Scheme Area");
            }
            catch (OdbcException Err)
            {
                exp.WriteToLog("SchemeDefination.aspx.cs :Page_Load ", Err.ToString());
            }
            finally
            {
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
            }
        }
    }

    /// <summary>
    /// Fills the scheme-name list for the selected area, or for every child area of the user's own
    /// area when the placeholder is selected.
    /// </summary>
    private void fillCombo()
    {
        string strSchemeNameSql = "";
        object areaParam;
        try
        {
            if (ddlSchemeArea.SelectedIndex > 0)
            {
                // The CASE keeps only the text before the first ';', for example "Gold;2" becomes
                // "Gold". DISTINCT then merges names that differ only after the semicolon.
                strSchemeNameSql = " SELECT distinct case when charindex(';',Schememaster.Name) > 0 then SUBSTRING(Schememaster.Name,0,charindex(';',Schememaster.Name)) else Schememaster.Name end as Name FROM SCHEMEMASTER where schemearea = ? order by name";
                areaParam = (object)ddlSchemeArea.SelectedValue ?? DBNull.Value;
            }
            else
            {
                // fnGetAreaChildren is given the session area id, so with no area chosen the list
                // covers the user's whole area tree.
                strSchemeNameSql = " SELECT distinct case when charindex(';',Schememaster.Name) > 0 then SUBSTRING(Schememaster.Name,0,charindex(';',Schememaster.Name)) else Schememaster.Name end as Name FROM SCHEMEMASTER where schemearea in (SELECT AREACODE FROM fnGetAreaChildren(?)) order by name";
                areaParam = (object)strUserAreaId ?? DBNull.Value;
            }
            ds = new DataSet();
            OdbcDataAdapter dacmd = new OdbcDataAdapter(strSchemeNameSql, con);
            dacmd.SelectCommand.Parameters.AddWithValue("@SchemeArea", areaParam);
            dacmd.SelectCommand.CommandTimeout = 0;
            dacmd.Fill(ds);
            ddlSchemeName.DataSource = ds;
            ddlSchemeName.DataTextField = "Name";
            // The value is the trimmed name, so prSchemeDefination receives the text before any
            // ';'.
            ddlSchemeName.DataValueField = "Name";
            ddlSchemeName.DataBind();
            ddlSchemeName.Items.Insert(0, "Select Scheme Name");
        }
        catch (OdbcException Err)
        {
            exp.WriteToLog("SchemeDefination.aspx.cs :fillCombo ", Err.ToString());
        }
    }
    /// <summary>
    /// Each change of area reloads the name list, discarding any earlier name selection.
    /// </summary>
    protected void ddlSchemeArea_SelectedIndexChanged(object sender, EventArgs e)
    {
        fillCombo();
    }

    protected void btnSchemeDefine_Click(object sender, EventArgs e)
    {
        lblErrorMessage.Text = "";
        string strSql = "";
        ds = new DataSet();
        string excelPath = string.Empty;
        OdbcDataAdapter dacmd = new OdbcDataAdapter();
        try
        {
            // Validation compares the shown text against the two placeholder captions inserted at
            // index 0.
            if (ddlSchemeArea.SelectedItem.ToString() != "Select Scheme Area" && ddlSchemeName.SelectedItem.ToString() != "Select Scheme Name")
            {
                // The parameters are bound in the order they are added: scheme name first, then
                // scheme area.
                strSql = "EXEC prSchemeDefination ?,?";
                dacmd = new OdbcDataAdapter(strSql, con);
                dacmd.SelectCommand.Parameters.AddWithValue("@SchemeName", ddlSchemeName.SelectedValue.ToString());
                dacmd.SelectCommand.Parameters.AddWithValue("@SchemeArea", ddlSchemeArea.SelectedValue.ToString());
            }
            else
            {
                lblErrorMessage.Text = "Please Select valid Scheme.";
            }
            // strSql stays empty when validation fails, so no query runs and the session DataSet
            // keeps its previous value.
            if (strSql != "")
            {
                dacmd.SelectCommand.CommandTimeout = 0;
                Session["ErrorPosition"] = "After EXEC prSchemeDefination";
                dacmd.Fill(ds);
                // Kept for ExportToExcel_Click and ExportToPDF_Click, which build their output
                // from this copy.
                Session["dsSchemeDefination"] = ds;
                excelPath = ExportSchemeDefination(ds);

                // The label shows the generated table markup on the page, and exporting is allowed
                // only after a successful fill.
                Label1.Text = excelPath;
                ExportToExcel.Enabled = true;
            }
        }
        catch (Exception Err)
        {
            lblErrorMessage.Text = "Errror while generating Defination.";
            exp.WriteToLog("SchemeDefination.aspx.cs :btnGo_Click()", Err.ToString());
        }
    }

    protected void ExportToExcel_Click(object sender, EventArgs e)
    {
        string strExcelPath = string.Empty;
        string strServerPath = string.Empty;
        string strExcelFileExtn = string.Empty;
        Session["ErrorLocation"] = "Error in SchemeDefination.aspx.cs :ExportToExcel_Click()";
        Session["ErrorPosition"] = "Before ExportToExcel_Click()";
        try
        {
            // The extension comes from session and is used both in the file name and as the format
            // hint for AddExcelObject.
            strExcelFileExtn = Convert.ToString(Session["ExcelFileExtension"]).ToLower();

            // The file name joins the user name and a timestamp down to seconds. It is relative,
            // so it serves both as the browser URL and as the input to MapPath.
            strExcelPath = Session["UserName"] + "_SchemeDefination_" + System.Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strExcelFileExtn;
            string strData, strFinalData, strScript;
            // This local shadows the ds field and holds the DataSet saved by the define button.
            DataSet ds = (DataSet)Session["dsSchemeDefination"];
            if (ds == null)
            {
                lblErrorMessage.Text = "Please generate the Defination first.";
                return;
            }
            strData = string.Empty;
            // The table is rebuilt from the DataSet instead of reusing Label1's text.
            strData = ExportSchemeDefination(ds);


            Session["ErrorPosition"] = "After calling Export()";

            // MapPath resolves the relative name against the page's folder, so the file lands
            // where the window.open URL below expects it.
            strServerPath = Server.MapPath(strExcelPath);

            exp.AddExcelObject(strServerPath, strData, strExcelFileExtn);

            // A startup script opens the written file in a new browser window once the page
            // reloads; the key check registers it no more than once per response.
            strFinalData = "<script language=JavaScript>window.open('" + strExcelPath + "', 'SchemeDefination','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strFinalData);
            }
        }
        catch (OdbcException Err)
        {
            exp.WriteToLog("  SchemeDefination.aspx.cs :ExportToExcel_Click()", Err.ToString());
        }
    }

    /// <summary>
    /// Each value is wrapped in double quotes so it forms a complete attribute value; a missing
    /// session entry becomes an empty quoted string.
    /// </summary>
    private void fetchExcelCss()
    {
        excelHeader = "\"" + (string)Session["excelHeader"] + "\"";
        excelTitle = "\"" + (string)Session["excelTitle"] + "\"";
        excelTD = "\"" + (string)Session["excelTD"] + "\"";
        excelTotal = "\"" + (string)Session["excelTotal"] + "\"";
        excelMainHeader = "\"" + (string)Session["excelMainHeader"] + "\"";
        excelTable = "\"" + (string)Session["excelTable"] + "\"";
    }

    /// <summary>
    /// Builds one HTML table from the first DataTable. Column 0 is never printed. The last column
    /// is a row flag: "1" applies the header style, "2" makes the row bold, and any other value
    /// gives plain cells. Rows normally show column 1 plus column 2 spanning ColCnt-3 cells. From a
    /// row whose column 1 is "Slabs" up to the next row with an empty column 1, each of columns
    /// 1..ColCnt-2 gets its own cell. Both layouts are equally wide: with ColCnt 6 a grid row has 4
    /// cells and a label row has 1 + colspan 3.
    /// </summary>
    private string ExportSchemeDefination(DataSet oDS)
    {
        fetchExcelCss();
        
        bool isBCS = false;
       
        StringBuilder stringTable = null;

        HttpContext.Current.Session["ErrorLocation"] = "ExportSchemeDefination";
        HttpContext.Current.Session["ErrorPosition"] = "ExportSchemeDefination";
        try
        {
            StringWriter stringWrite = new StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

            stringTable = new StringBuilder();

            HttpContext.Current.Session["ErrorPosition"] = "ExportSchemeDefination, After StringBuilder Object";
            int ColCnt = oDS.Tables[0].Columns.Count;

            stringTable.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
            for (int rc = 0; rc <= oDS.Tables[0].Rows.Count - 1; rc++)
            {
                stringTable.Append("<tr style = " + excelTD.ToString() + ">");
                // The "Slabs" row itself is laid out in grid mode, so it serves as the grid's
                // heading row.
                if (oDS.Tables[0].Rows[rc][1].ToString() == "Slabs")
                {
                    isBCS = true;
                }
                // The empty row that ends grid mode is then laid out by the non-grid branches
                // below.
                if (isBCS && oDS.Tables[0].Rows[rc][1].ToString() == "")
                {
                    isBCS = false;
                }
                if (isBCS)
                {
                    // The loop stops before the last column, so the flag column is never printed.
                    for (int c = 1; c <= oDS.Tables[0].Columns.Count - 2; c++)
                    {
                        if (oDS.Tables[0].Rows[rc][ColCnt - 1].ToString() == "1")
                        {
                            // Cell text is HTML-encoded so data characters such as < or & cannot
                            // change the table markup.
                            stringTable.Append("<td style=" + excelHeader.ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[0].Rows[rc][c].ToString()) + "</td>");
                        }
                        else if (oDS.Tables[0].Rows[rc][ColCnt - 1].ToString() == "2")
                        {
                            stringTable.Append("<td align='left'><b>" + HttpUtility.HtmlEncode(oDS.Tables[0].Rows[rc][c].ToString()) + "</b></td>");
                        }
                        else
                        {
                            stringTable.Append("<td align='left'>" + HttpUtility.HtmlEncode(oDS.Tables[0].Rows[rc][c].ToString()) + "</td>");
                        }
                    }
                }
                else
                {
                    if (oDS.Tables[0].Rows[rc][ColCnt - 1].ToString() == "1")
                    {
                        stringTable.Append("<td style=" + excelHeader.ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[0].Rows[rc][1].ToString()) + "</td>");
                        stringTable.Append("<td style=" + excelHeader.ToString() + " colspan ='" + Convert.ToString(ColCnt - 3) + "'>" + HttpUtility.HtmlEncode(oDS.Tables[0].Rows[rc][2].ToString()) + "</td>");
                    }
                    else if (oDS.Tables[0].Rows[rc][ColCnt - 1].ToString() == "2")
                    {
                        stringTable.Append("<td align='left'><b>" + HttpUtility.HtmlEncode(oDS.Tables[0].Rows[rc][1].ToString()) + "</b></td>");
                        stringTable.Append("<td align='left' colspan ='" + Convert.ToString(ColCnt - 3) + "'><b>" + HttpUtility.HtmlEncode(oDS.Tables[0].Rows[rc][2].ToString()) + "</b></td>");
                    }
                    else if (oDS.Tables[0].Rows[rc][1].ToString() == "")
                    {
                        // An empty row with a plain flag becomes one blank spacer cell spanning
                        // the full width of ColCnt-2.
                        stringTable.Append("<td align='left' colspan ='" + Convert.ToString(ColCnt - 2) + "' height='20px'></td>");
                    }
                    else
                    {
                        stringTable.Append("<td align='left'>" + HttpUtility.HtmlEncode(oDS.Tables[0].Rows[rc][1].ToString()) + "</td>");
                        stringTable.Append("<td align='left' colspan ='" + Convert.ToString(ColCnt - 3) + "'>" + HttpUtility.HtmlEncode(oDS.Tables[0].Rows[rc][2].ToString()) + "</td>");
                    }
                }






                stringTable.Append("</tr>");
            }
            stringTable.Append("</table>");

            HttpContext.Current.Session["ErrorPosition"] = "SchemeDefination: ExportSchemeDefination End";
        }
        catch (OdbcException Err)
        {
            exp.WriteToLog("ScheemDefination: ExportSchemeDefination Function", Err.ToString());
        }
        // The finished markup is returned for on-screen display, the spreadsheet export or the PDF
        // conversion.
        return stringTable.ToString();
    }
    protected void ExportToPDF_Click(object sender, EventArgs e)
    {
        // The PDF name follows the same user-and-timestamp pattern as the spreadsheet, with a
        // fixed .pdf extension.
        string filename = (string)Session["UserName"] + "_SchemeDefination_" + System.Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".pdf";
        // The file is written under the ManualExcelSheet folder beneath the page's directory.
        string TemplatePath = Server.MapPath(@"ManualExcelSheet\" + filename);
        string excelPath = string.Empty;
        DataSet ds = (DataSet)Session["dsSchemeDefination"];
        if (ds == null)
        {
            lblErrorMessage.Text = "Please generate the Defination first.";
            return;
        }
        // The variable name aside, this holds the HTML table markup, not a path.
        excelPath = ExportSchemeDefination(ds);

        string html = excelPath;

        // A square page of 1024 by 1024 points, with 88-point left and right margins and 10-point
        // top and bottom margins.
        Document doc = new Document(new RectangleReadOnly(1024f, 1024f), 88f, 88f, 10f, 10f);

        PdfWriter writer;
        try
        {
            // FileMode.Create overwrites any existing file with the same name.
            writer = PdfWriter.GetInstance(doc, new FileStream(TemplatePath, FileMode.Create));

            doc.Open();
            StringReader sr = new StringReader(html);
            // XMLWorker parses the table markup as XHTML and lays it out on the open document.
            XMLWorkerHelper.GetInstance().ParseXHtml(writer, doc, sr);
            doc.Close();
        }
        finally
        {
            // Dispose runs even if the PDF writer or the parser throws, so the document is
            // released on every path.
            if (doc != null)
            {
                ((IDisposable)doc).Dispose();
            }
        }
    }

       
}

/*
 * Lets a user pick a scheme area and a scheme name, runs the prSchemeDefination procedure for them
 * and shows the result as an HTML table that can also be saved as an Excel file or a PDF.
 * Page_Load first looks up the request path in CONTROLMASTER and CONTROLACCESSRIGHTS and sets
 * isAccessDenied, which each event handler checks before doing anything; on the first request it
 * also fills the area list. Choosing an area fills the scheme list through fillCombo. The define
 * button stores the procedure's DataSet in Session["dsSchemeDefination"], and both export handlers
 * read it back from there, so exports need a definition generated earlier in the same session. All
 * three outputs are built by ExportSchemeDefination, which takes its style strings from session
 * through fetchExcelCss.
 */
using System;
using System.IO;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Net.Mail;
using System.Globalization;
using System.Resources;
using System.Text;
using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.text.html.simpleparser;
using iTextSharp.tool.xml;

namespace pridaTia
{
    public partial class SchemeDefination : System.Web.UI.Page
    {
        #region Veriable Declaration

        /// <summary>
        /// Connection shared by the handlers; each method that opens it closes it again in a
        /// finally block, and fillCombo leaves opening and closing to the data adapter.
        /// </summary>
        OdbcConnection con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
        Export exp = new Export();
        /// <summary>
        /// Reassigned by each handler, so it only ever holds the DataSet loaded in the current
        /// request.
        /// </summary>
        DataSet ds = new DataSet();
        /// <summary>
        /// Decides which login page Page_Load redirects to when the access check throws; a missing
        /// setting converts to false.
        /// </summary>
        bool _IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
        string query = "";
        OdbcCommand cmd = new OdbcCommand();
        string strLoginId;
        string strUserAreaId;
        /// <summary>
        /// The excel* fields are filled by fetchExcelCss and already carry surrounding double
        /// quotes, so they can be placed straight after style= in the generated markup.
        /// </summary>
        string excelHeader;
        string excelTitle;
        string excelTD;
        string excelTotal;
        string excelMainHeader;
        string excelTable;
        /// <summary>
        /// These three objects are used only by the access check in Page_Load.
        /// </summary>
        OdbcConnection conUrl;
        OdbcCommand cmdUrl;
        OdbcCommand cm;
        #endregion

        #region Page Querystring

        /// <summary>
        /// Runs when the user control initializes, which happens before Page_Load and its access
        /// check.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }

        #endregion

        /// <summary>
        /// A new page object serves each request, so this starts false every time and only the
        /// access check in Page_Load sets it.
        /// </summary>
        private bool isAccessDenied;
        /// <summary>
        /// PageLoad Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Both values may be null when the session lacks them; strLoginId binds the area query
            // below, and strUserAreaId binds the fnGetAreaChildren query in fillCombo.
            strLoginId = (string)Session["LoginId"];
            strUserAreaId = (string)Session["UserAreaID"];

            try
            {
                //Previlage Check For User
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                // The path with every slash removed is the key matched against CONTROLMASTER.Url;
                // for example "/SchemeDefination.aspx" becomes "SchemeDefination.aspx", and
                // "/app/SchemeDefination.aspx" becomes "appSchemeDefination.aspx".
                string strUrl = HttpContext.Current.Request.FilePath.ToString();

                // State 0 is ConnectionState.Closed.
                if (conUrl.State == 0)
                    //Open Connection
                    conUrl.Open();

                // ODBC binds '?' markers by position, not by name, so the Add calls below must
                // stay in the order UserId, then Url.
                query = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where " +
                    "CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and " +
                    "UserId = ? and CONTROLACCESSRIGHTS.ControlId = " +
                    "(select top 1 Id from CONTROLMASTER where Url = ?)";

                cm = new OdbcCommand(query, conUrl);

                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (String)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strUrl.Replace("/", "");

                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strUrl.Replace("/", "");

                // Access is denied only when the page is registered in CONTROLMASTER and the user
                // has no matching rights row; a page with no CONTROLMASTER entry passes for every
                // user.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    // Passing false plus CompleteRequest avoids the thread abort, so the rest of
                    // Page_Load would still run: isAccessDenied is set and Page_Load returns here,
                    // and every handler returns at once.
                    Response.Redirect("Menu.aspx", false);
                    this.Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                conUrl.Close();
                exp.WriteToLog("SchemeDefination.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any exception in the check, a failed Open included, sends the user to the login
                // page chosen by IsOktaLogin.
                if (_IsOktaLogin)
                    Response.Redirect("DefaultOkta.aspx");
                else
                    Response.Redirect("DynamicLogin.html");
                exp.WriteToLog("SchemeDefination.aspx.cs :Page Load ", ex.ToString());
            }
            // The area list is loaded only on the first request; fillCombo and
            // btnSchemeDefine_Click rely on it keeping its items across postbacks.
            if (!Page.IsPostBack)
            {
                try
                {
                    con.Open();
                    ds = new DataSet();

                    // Returns the distinct subgroups that own schemes in one of the user's areas,
                    // where those areas are the AreaParentList rows whose AreaParentId contains
                    // any UserAreaMapping id of the user as a substring; Name is shown and Id is
                    // the value.
                    cmd = new OdbcCommand("SELECT DISTINCT SUBGROUPMASTER.Name,SUBGROUPMASTER.Id " +
                        "FROM SUBGROUPMASTER,SCHEMEMASTER,(SELECT Areaid as AREACODE FROM AreaParentList,(select userareaid from UserAreaMapping where UserId = ?) as usermultiarea where " +
                        "AreaParentId like  '%' + usermultiarea.UserAreaId + '%') AS USERAREA " +
                        "WHERE SCHEMEMASTER.SchemeArea = SUBGROUPMASTER.Id AND USERAREA.AREACODE = SCHEMEMASTER.SchemeArea order by SUBGROUPMASTER.Name", con);
                    cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strLoginId;
                    OdbcDataAdapter da = new OdbcDataAdapter(cmd);
                    // A timeout of 0 removes the time limit, so a slow query holds the request
                    // instead of failing.
                    da.SelectCommand.CommandTimeout = 0;
                    da.Fill(ds);
                    ddlSchemeArea.DataSource = ds;
                    ddlSchemeArea.DataTextField = "Name";
                    ddlSchemeArea.DataValueField = "Id";
                    ddlSchemeArea.DataBind();
                    // The placeholder sits at index 0 with the same text and value; fillCombo
                    // tests SelectedIndex > 0 and btnSchemeDefine_Click compares this exact text.
                    ddlSchemeArea.Items.Insert(0, "Select Scheme Area");
                }
                catch (OdbcException ex)
                {
                    exp.WriteToLog("SchemeDefination.aspx.cs :Page_Load ", ex.ToString());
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
        /// To Fill the Scheme Name Combo
        /// </summary>
        private void fillCombo()
        {
            string sSQL = "";
            try
            {
                // With an area chosen, only that area's schemes are listed; with the placeholder
                // selected, the list covers every area that fnGetAreaChildren returns for the
                // user's own area id.
                if (ddlSchemeArea.SelectedIndex > 0)
                {
                    // Names are cut at the first ';' and then made distinct: for "Alpha;2",
                    // CHARINDEX gives 6 and SUBSTRING(name, 0, 6) yields the five characters
                    // "Alpha", so "Alpha;1" and "Alpha;2" merge into one entry.
                    sSQL = "SELECT distinct case when charindex(';',Schememaster.Name) > 0 then SUBSTRING(Schememaster.Name,0,charindex(';',Schememaster.Name)) " +
                    "else Schememaster.Name end as Name FROM SCHEMEMASTER where schemearea = ? order by name";

                    cmd = new OdbcCommand(sSQL, con);
                    cmd.Parameters.Add(new OdbcParameter("schemearea", OdbcType.VarChar)).Value = ddlSchemeArea.SelectedValue;
                }
                else
                {
                    sSQL = "SELECT distinct case when charindex(';',Schememaster.Name) > 0 then SUBSTRING(Schememaster.Name,0,charindex(';',Schememaster.Name)) " +
                    "else Schememaster.Name end as Name FROM SCHEMEMASTER where schemearea in (SELECT AREACODE FROM fnGetAreaChildren(?)) order by name";

                    cmd = new OdbcCommand(sSQL, con);
                    cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = strUserAreaId;
                }

                ds = new DataSet();
                // con is not opened in this method; Fill opens a closed connection itself and
                // closes it again afterwards.
                OdbcDataAdapter da = new OdbcDataAdapter(cmd);
                da.SelectCommand.CommandTimeout = 0;
                da.Fill(ds);
                ddlSchemeName.DataSource = ds;
                ddlSchemeName.DataTextField = "Name";
                // The value is the shortened name as well, so prSchemeDefination receives the text
                // before ';' as @SPRName.
                ddlSchemeName.DataValueField = "Name";
                ddlSchemeName.DataBind();
                ddlSchemeName.Items.Insert(0, "Select Scheme Name");
            }
            catch (OdbcException ex)
            {
                // Only ODBC errors are caught; DataBind is then skipped, and the scheme list keeps
                // its previous items.
                exp.WriteToLog("SchemeDefination.aspx.cs :fillCombo ", ex.ToString());
            }
        }

        protected void ddlSchemeArea_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            fillCombo();
        }

        /// <summary>
        /// To Generate the Scheme Defination
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnSchemeDefine_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Clears any message left over from an earlier postback.
            lblErrorMessage.Text = "";
            
            string strSQL = "";
            ds = new DataSet();
            String strText = string.Empty;

            OdbcDataAdapter odda = new OdbcDataAdapter();

            if (con.State != ConnectionState.Open)
            {
                con.Open();
            }

            #region Scheme Defination
            try
            {
                // Both checks compare display text with the placeholders. Failing either one
                // leaves strSQL empty, which skips the query below. An empty list makes
                // SelectedItem null, and the resulting exception ends in the generic error
                // message.
                if (ddlSchemeArea.SelectedItem.ToString() != "Select Scheme Area")
                {
                    if (ddlSchemeName.SelectedItem.ToString() != "Select Scheme Name")
                    {
                        // The procedure arguments are bound by position: the scheme name first,
                        // then the area, whose value is the SUBGROUPMASTER.Id from the area list.
                        strSQL = "EXEC prSchemeDefination @SPRName = ? , @SchemeArea = ?";

                        cmd = new OdbcCommand(strSQL, con);
                        cmd.Parameters.Add(new OdbcParameter("SPRName", OdbcType.VarChar)).Value = ddlSchemeName.SelectedValue.ToString();
                        cmd.Parameters.Add(new OdbcParameter("SchemeArea", OdbcType.VarChar)).Value = ddlSchemeArea.SelectedValue.ToString();
                        odda = new OdbcDataAdapter(cmd);
                    }
                    else
                    {
                        lblErrorMessage.Text = "Please Select valid Scheme.";
                    }
                }
                else
                {
                    lblErrorMessage.Text = "Please Select valid Scheme.";
                }

                // strSQL is non-empty only when the command was built, so this guard also keeps
                // the default adapter, whose SelectCommand is still null, from being used.
                if (strSQL != "")
                {
                    odda.SelectCommand.CommandTimeout = 0;
                    Session["ErrorPosition"] = "After EXEC prSchemeDefination";
                    odda.Fill(ds);

                    // The export handlers read this entry. It is replaced only on a successful
                    // run, so after a failed validation they still export the previous definition.
                    Session["dsSchemeDefination"] = ds;

                    strText = ExportSchemeDefination(ds);

                    // Label1 receives the table markup as is; only the cell text was HTML-encoded
                    // by ExportSchemeDefination.
                    Label1.Text = strText;

                    ExportToExcel.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                lblErrorMessage.Text = "Errror while generating Defination.";
                exp.WriteToLog("SchemeDefination.aspx.cs :btnGo_Click()", ex.ToString());
            }
            finally
            {
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
            }
            #endregion
        }

        /// <summary>
        /// To Export the Scheme Defination to Excel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void ExportToExcel_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string strAppend = string.Empty;
            string strSourcePath = string.Empty;

            string strExt = string.Empty;
            Session["ErrorLocation"] = "Error in SchemeDefination.aspx.cs :ExportToExcel_Click()";
            Session["ErrorPosition"] = "Before ExportToExcel_Click()";
            try
            {
                // A missing session value converts to an empty string before lowercasing.
                strExt = Convert.ToString(Session["ExcelFileExtension"]).ToLower();

                // The name joins the user name, a fixed tag, a timestamp and the extension; MMM
                // with the invariant culture writes the month as a three-letter English
                // abbreviation.
                strAppend = Session["UserName"] + "_SchemeDefination_" + DateTime.Now.ToString("yyyyMMMddHHmmss", CultureInfo.InvariantCulture) + "." + strExt; ; 
                ds = (DataSet)Session["dsSchemeDefination"];
                // Covers a session in which no definition has been generated yet.
                if (ds == null)
                {
                    lblErrorMessage.Text = "Please Select valid Scheme.";
                    return;
                }
                string ResultTable;
                ResultTable = string.Empty;
                // The table is rebuilt from the stored DataSet rather than taken from Label1, so
                // it uses the session style strings as they are now.
                ResultTable = ExportSchemeDefination(ds);
                Session["ErrorPosition"] = "After calling Export()";

                // The path is resolved relative to the page, and window.open below requests the
                // same relative name, so the browser fetches the file written here.
                strSourcePath = Server.MapPath(strAppend);
                exp.AddExcelObject(strSourcePath, ResultTable, strExt);

                string s = "<script language=JavaScript>window.open('" + strAppend + "', 'SchemeDefination','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

                //to open the file in a javascript window 
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    // ExportToPDF_Click uses the same "clientScript" key, and the check above lets
                    // only the first registration in a response through.
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", s);
                }
            }
            catch (OdbcException ex)
            {
                // Only ODBC errors are caught; exceptions from writing the file leave the handler
                // unhandled.
                exp.WriteToLog("  SchemeDefination.aspx.cs :ExportToExcel_Click()", ex.ToString());
            }
        }

        #region Excel Css

        //To Fetch the Css to Apply at Excel Sheet
        private void fetchExcelCss()
        {
            // Each value is wrapped in double quotes so it can follow style= directly; a missing
            // session entry gives an empty pair of quotes.
            excelHeader = "\"" + (string)Session["excelHeader"] + "\"";
            excelTitle = "\"" + (string)Session["excelTitle"] + "\"";
            excelTD = "\"" + (string)Session["excelTD"] + "\"";
            excelTotal = "\"" + (string)Session["excelTotal"] + "\"";
            excelMainHeader = "\"" + (string)Session["excelMainHeader"] + "\"";
            excelTable = "\"" + (string) Session["excelTable"] + "\"";
            exp.WriteToLog("excelTitle", excelTitle);
            exp.WriteToLog("excelTable", excelTable);
            exp.WriteToLog("excelTotal", excelTotal);
            exp.WriteToLog("excelMainHeader", excelMainHeader);
        }

        #endregion
        
        /// <summary>
        /// To Get the values from the DataSet to put inside the Excel Sheet
        /// </summary>
        /// <param name="oDS"></param>
        /// <returns></returns>
        private String ExportSchemeDefination(DataSet oDS)
        {
            // Must run first, because the loop below writes the quoted style fields.
            fetchExcelCss();
            Boolean bSlab = false;
            StringBuilder oStringBuilder = null;
            HttpContext.Current.Session["ErrorLocation"] = "ExportSchemeDefination";
            HttpContext.Current.Session["ErrorPosition"] = "ExportSchemeDefination";

            try
            {
                oStringBuilder = new StringBuilder();
                HttpContext.Current.Session["ErrorPosition"] = "ExportSchemeDefination, After StringBuilder Object";

                // The last column (index intCount - 1) is a row-kind flag, and column 0 is never
                // written. For example, with 6 columns, cells come only from columns 1 to 4, and
                // column 5 is the flag.
                Int32 intCount = oDS.Tables[0].Columns.Count;
                oStringBuilder.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");

                for (int i = 0; i <= oDS.Tables[0].Rows.Count - 1; i++)
                {
                    oStringBuilder.Append("<tr style = " + excelTD.ToString() + ">");

                    // Slab mode starts at the row whose column 1 reads "Slabs", and that row is
                    // itself drawn in slab layout. It ends at the next row whose column 1 is
                    // empty, and that row is drawn in normal layout.
                    if (oDS.Tables[0].Rows[i][1].ToString() == "Slabs")
                    {
                        bSlab = true;
                    }

                    if (bSlab == true && oDS.Tables[0].Rows[i][1].ToString() == "")
                    {
                        bSlab = false;
                    }

                    if (bSlab == true)
                    {
                        // In slab mode each of columns 1 to intCount-2 gets its own cell; with 6
                        // columns, j runs from 1 to 4, giving 4 cells.
                        for (int j = 1; j <= oDS.Tables[0].Columns.Count - 2; j++)
                        {
                            // Flag "1" gives the cell the excelHeader style, flag "2" makes it
                            // bold, and any other value leaves it plain.
                            if (oDS.Tables[0].Rows[i][intCount - 1].ToString() == "1")
                            {
                                oStringBuilder.Append("<td style=" + excelHeader.ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[0].Rows[i][j].ToString()) + "</td>");
                            }
                            else if (oDS.Tables[0].Rows[i][intCount - 1].ToString() == "2")
                            {
                                oStringBuilder.Append("<td align='left'><b>" + HttpUtility.HtmlEncode(oDS.Tables[0].Rows[i][j].ToString()) + "</b></td>");
                            }
                            else
                            {
                                oStringBuilder.Append("<td align='left'>" + HttpUtility.HtmlEncode(oDS.Tables[0].Rows[i][j].ToString()) + "</td>");
                            }
                        }
                    }
                    else
                    {
                        if (oDS.Tables[0].Rows[i][intCount - 1].ToString() == "1")
                        {
                            oStringBuilder.Append("<td style=" + excelHeader.ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[0].Rows[i][1].ToString()) + "</td>");
                            // Spanning intCount-3 columns makes the label cell plus this cell as
                            // wide as a slab row: with 6 columns, 1 + 3 = 4 cells.
                            oStringBuilder.Append("<td style=" + excelHeader.ToString() + " colspan ='" + Convert.ToString(intCount - 3) + "'>" + HttpUtility.HtmlEncode(oDS.Tables[0].Rows[i][2].ToString()) + "</td>");
                        }
                        else if (oDS.Tables[0].Rows[i][intCount - 1].ToString() == "2")
                        {
                            oStringBuilder.Append("<td align='left'><b>" + HttpUtility.HtmlEncode(oDS.Tables[0].Rows[i][1].ToString()) + "</b></td>");
                            oStringBuilder.Append("<td align='left' colspan ='" + Convert.ToString(intCount - 3) + "'><b>" + HttpUtility.HtmlEncode(oDS.Tables[0].Rows[i][2].ToString()) + "</b></td>");
                        }
                        else if (oDS.Tables[0].Rows[i][1].ToString() == "")
                        {
                            // Reached only when the flag is neither "1" nor "2"; an empty column 1
                            // produces a blank spacer row spanning all intCount-2 columns.
                            oStringBuilder.Append("<td align='left' colspan ='" + Convert.ToString(intCount - 2) + "' height='20px'></td>");
                        }
                        else
                        {
                            oStringBuilder.Append("<td align='left'>" + HttpUtility.HtmlEncode(oDS.Tables[0].Rows[i][1].ToString()) + "</td>");
                            oStringBuilder.Append("<td align='left' colspan ='" + Convert.ToString(intCount - 3) + "'>" + HttpUtility.HtmlEncode(oDS.Tables[0].Rows[i][2].ToString()) + "</td>");
                        }
                    }
                    oStringBuilder.Append("</tr>");
                }

                oStringBuilder.Append("</table>");
                HttpContext.Current.Session["ErrorPosition"] = "SchemeDefination: ExportSchemeDefination End";
            }
            catch (OdbcException ex)
            {
                // Only ODBC errors are caught here; others, such as a DataSet without tables,
                // propagate to the caller.
                exp.WriteToLog("ScheemDefination: ExportSchemeDefination Function", ex.ToString());
            }
            // After a caught error this returns whatever markup was built up to that point.
            return oStringBuilder.ToString();
        }

        protected void ExportToPDF_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Named like the Excel export, but with a fixed .pdf extension and saved under the
            // ManualExcelSheet folder.
            string sFileName = Session["UserName"] + "_SchemeDefination_" + DateTime.Now.ToString("yyyyMMMddHHmmss", CultureInfo.InvariantCulture) + ".pdf";
            string fullPath = Server.MapPath("ManualExcelSheet\\" + sFileName);
            ds = (DataSet)Session["dsSchemeDefination"];
            if (ds == null)
            {
                lblErrorMessage.Text = "Please Select valid Scheme.";
                return;
            }
            string ResultTable;
            ResultTable = string.Empty;
            ResultTable = ExportSchemeDefination(ds);

            string sHTMLContent;
            sHTMLContent = ResultTable;
            // The popup opens the PDF from the ManualExcelSheet folder once the response reaches the browser.
            string s = "<script language=JavaScript>window.open('ManualExcelSheet/" + sFileName + "', 'SchemeDefination','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", s);
            }
            // The page is 1024 by 1024 points, with margins of 88 on the left and right and 10 at
            // the top and bottom.
            using (iTextSharp.text.Document document = new iTextSharp.text.Document(new RectangleReadOnly(1024f, 1024f), 88f, 88f, 10f, 10f))
            {
                PdfWriter writer = PdfWriter.GetInstance(document, new FileStream(fullPath, FileMode.Create));
                document.Open();

                StringReader str = new StringReader(sHTMLContent);
                // XMLWorker parses the markup as XHTML, so the table from ExportSchemeDefination
                // must stay well formed; HTML-encoding the cell text keeps characters such as '<'
                // out of the tags.
                XMLWorkerHelper.GetInstance().ParseXHtml(writer, document, str);
                // Closing the document writes the finished PDF to the file before the using block
                // disposes it.
                document.Close();
            }
        }
    }
}

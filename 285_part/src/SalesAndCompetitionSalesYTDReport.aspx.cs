/*
 * Serves a sales and competition-sales report page. The user picks a brand, item type, sub-group,
 * unit and date range, and each generate handler runs prSaleAndCompetitionSaleIndustryFormat with
 * those filters plus a trailing '0' or '1' flag. The on-screen generate handlers store the result
 * DataSet, unit label, encoded criteria line and report id in Session. The Export and Text buttons
 * later read those Session values to build a download, so a generate must run first in the same
 * session. The two Excel-generate handlers run the query and write the .xls file at once. On each
 * request Page_Load reads the user's role-access XML and turns on Export and Text when matching
 * entries appear.
 */
#region " USING"
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Xml;
using System.Data.Odbc;
using System.Web.UI.Adapters;
#endregion


#region " CLASS "
public partial class SalesAndCompetitionSales : System.Web.UI.Page
{
   #region "Variable Declaration"
    /// <summary>
    /// Instance fields are rebuilt on every request, so values a later postback needs (DataSet,
    /// unit label, report id, criteria) are carried in Session rather than in these fields.
    /// </summary>
    private GenClass cmGen = new GenClass();
    /// <summary>
    /// Opened in Page_Load only on the first request and closed in its finally block; the report
    /// handlers open their own connections.
    /// </summary>
    private OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    private OdbcCommand cm;
    private string strConn;
    private CustomerClass cmCust = new CustomerClass();
    private Report rpt = new Report();
    private string Criteria = "";
    private Export exp = new Export();
    int Oldds;
    private int PageCount;
    private string strLoginId;
    private string strLoginAreaId;
    private string strQuery = "";
    /// <summary>
    /// Filled from the settings table on the first request only; as a page field it does not
    /// survive into postbacks.
    /// </summary>
    private string strGrpAppNotIn = "";
    /// <summary>
    /// These style strings are filled by fetchExcelCss from Session, each wrapped in double quotes.
    /// </summary>
    private string excelHeader;
    private string excelTitle;
    private string excelTD;
    private string excelTotal;
    private string excelMainHeader;
    private string excelTable;
    /// <summary>
    /// Unit description shown as "Output In:" in exports; the generate handlers set it from the
    /// uommaster lookup, and Export_Click restores it from Session.
    /// </summary>
    private string strUOM = "";
    private string colGroup;
    #endregion
    #region "Protected Events"
      protected void Page_Load(object sender, EventArgs e)
      {
         try
          {
              // Login and area ids are read from Session on every request. The login id also names
              // the role-access XML file and becomes the first procedure argument, where null is
              // sent as an empty string.
              strLoginId = (string)Session["LoginId"];
              strLoginAreaId = (string)Session["UserAreaID"];

              lblMsg.Text = "";
              // Lookups, dropdown binding and hiding the export buttons run only on the first
              // request, so a postback does not rebind the dropdowns and reset the user's
              // selections.
              if (!Page.IsPostBack)
              {
                  strQuery = "Select id from settings where name='GroupApplicabilityNotIn'";
                  strGrpAppNotIn = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                  fillCombo();
                  // Export and Text stay hidden until a generate handler finds data.
                  navigatorSetting(false);
                  con.Open();
              }
              XmlTextReader reader = new XmlTextReader(System.Web.HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));

              // Dropping whitespace nodes keeps indentation text out of lbNodes, and a null
              // resolver stops external references from being fetched while the file loads.
              reader.WhitespaceHandling = WhitespaceHandling.None;
              reader.XmlResolver = null;

              XmlDocument doc = new XmlDocument();
              doc.Load(reader);
              reader.Close();
              XmlNode rootNode = doc.DocumentElement;

              // Starting at level 1, every node value in the tree lands in lbNodes for the
              // permission check below.
              AddWithChildren(rootNode, 1);

              // Each permission string enables one button. The buttons stay hidden until data is
              // generated, so a button is usable only when both Enabled and Visible are true.
              foreach (ListItem li in lbNodes.Items)
              {
                  string str = li.ToString();
                  switch (str)
                  {

                      case "Target - ExportToExcel":
                         
                          Export.Enabled = true;
                          break;

                      case "Target - ExportToText":

                          Text.Enabled = true;
                          break;
                  }
              }




              // An expiry in the past plus no-cache makes the browser request the page again
              // instead of showing a stored copy with stale report data.
              Response.Buffer = true;
              Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1d);
              Response.Expires = 0;
              Response.CacheControl = "no-cache"; 

          }
          catch (OdbcException odbcex)
          {
              // Only ODBC failures are caught and logged here; other exceptions still propagate
              // out of Page_Load.
              exp.WriteToLog("TargetMaster.aspx.cs :Page_Load()", odbcex.ToString());
          }
          finally
          {
              // Closes the first-request connection only if it was actually opened.
              if (con.State == ConnectionState.Open)
              {
                  con.Close();
              }
          }
   
      }
    #endregion
    #region "Function"

    
    /// <summary>
    /// Walks the XML tree depth first. Any node with a non-null Value, such as text or a comment,
    /// adds that value to lbNodes, and only element nodes are descended into. Elements themselves
    /// have a null Value. For &lt;a&gt;Target - ExportToExcel&lt;/a&gt;, the element adds nothing
    /// and its text child adds "Target - ExportToExcel". intLevel grows by one per level of depth.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
       
        string strText = new string(' ', 2 * intLevel);

        if (xnod.Value != null)
        {
            string strbName = xnod.Value.ToString();
            lbNodes.Items.Add(strbName);

        }
        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap at = xnod.Attributes;
            foreach (XmlNode m in at)
            {
            }
            if (xnod.HasChildNodes)
            {
                for (XmlNode theChild = xnod.FirstChild; theChild != null; theChild = theChild.NextSibling)
                {
                    AddWithChildren(theChild, intLevel + 1);
                }
            }
        }
    }

    /// <summary>
    /// Binds the four filter dropdowns, each from its own query, with Name as text and id as value,
    /// then inserts a prompt at index 0. The generate handlers treat SelectedIndex 0 as "no
    /// filter", so the prompt must stay the first item.
    /// </summary>
    private void fillCombo()
    {
       
        ddlItemSubGroup.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct ItemSubGroupId as id,ItemSubGroup as name from VW_PITEM ");
        ddlItemSubGroup.DataTextField = "Name";
        ddlItemSubGroup.DataValueField = "id";
        ddlItemSubGroup.DataBind();
        // The inserted prompt uses the same string as both text and value.
        ddlItemSubGroup.Items.Insert(0, "Select ItemSubGroup");

        ddlUOM.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "SELECT Id as Id, UOMDescription as Name FROM UOMMASTER order by name");
        ddlUOM.DataTextField = "Name";
        ddlUOM.DataValueField = "id";
        ddlUOM.DataBind();
        ddlUOM.Items.Insert(0, "Select UOM");

        ddlItemType.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "SELECT distinct ItemTypeId as Id, ItemType as Name FROM VW_PITEM");
        ddlItemType.DataTextField = "Name";
        ddlItemType.DataValueField = "id";
        ddlItemType.DataBind();
        ddlItemType.Items.Insert(0, "Select ItemType");

        ddlBrand.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct BrandId as id,Brand as name from VW_PITEM");
        ddlBrand.DataTextField = "Name";
        ddlBrand.DataValueField = "id";
        ddlBrand.DataBind();
        ddlBrand.Items.Insert(0, "Select Brand");
    }

    
    
    /// <summary>
    /// Shows or hides the two export buttons together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        Export.Visible = bVal;
        Text.Visible = bVal;
    }

    /// <summary>
    /// Builds a text download from the DataSet a generate handler left in Session; does nothing if
    /// that DataSet is missing or has no tables.
    /// </summary>
    protected void Text_Click(object sender, EventArgs e)
    {
        DataSet ds = (DataSet)Session["ds"];
        if (ds != null && ds.Tables.Count > 0)
        {          
            #region Text File Export

            string strLicenceReportName = "SalesAndCompetitionSalesIndustryFormat.txt";
            string strAppFileName = "Sales And CompetitionSales IndustryFormat";
            string strLicenceReportFileExtention = "text";

            Export objExport = new Export();
            // Clearing first drops any page markup already buffered, so the attachment holds only
            // the exported text; content-disposition makes the browser save it under the given
            // name.
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + strLicenceReportName);
            Response.Charset = "";
            Response.ContentType = "application/vnd." + strLicenceReportFileExtention;
            string outputStr = "";
            outputStr = objExport.Export_To_Text(ConfigurationSettings.AppSettings["CompName"],strAppFileName, "", "", "", ds, true, true);

            Response.Write(outputStr);
            // End finishes the response here, so no page HTML is appended after the text.
            Response.End();

            Export.Attributes.Add("onclick", "self.close()");

            #endregion
        }
    }

    
    /// <summary>
    /// Writes an Excel file from the Session DataSet and opens it in a new browser window. Session
    /// ReportId picks the name: "0", set by btnGenerate, gives the YTD file and title, and any
    /// other value gives the daily order data ones.
    /// </summary>
    protected void Export_Click(object sender, EventArgs e)
    {
        string filname = string.Empty; string serverFileName = string.Empty; string strFileExtension = string.Empty;

        // ErrorLocation and ErrorPosition in Session record how far processing has reached.
        Session["ErrorLocation"] = "Error in SalesAndCompetitionSalesYTDReport.aspx.cs :Export_Click()";
        Session["ErrorPosition"] = "Before Export_Click()";
        try
        {
            DataSet ds = (DataSet)Session["ds"];
            if (ds != null && ds.Tables.Count > 0)
            {
                Export objExport = new Export();
                strUOM = (string)Session["strUOM"];
                string AppFileName = string.Empty;
                string Criteria = "";
                string ReportId = (string)Session["ReportId"];
                // The extension comes from Session and is lower-cased; Convert.ToString turns a
                // missing value into an empty string.
                strFileExtension = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
                if (ReportId == "0")
                {
                    // The name is user name, report tag and timestamp. The format yyyyMMMddhhmmss
                    // gives the year, a three-letter month, the day and a 12-hour clock time.
                    filname = Session["UserName"] + "_SalesAndCompetitionSalesYTDReport_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strFileExtension;
                    AppFileName = "Sales And Competition Sales YTD Report";
               
                }
                else
                {
                    filname = Session["UserName"] + "_SalesAndCompetitionSalesDailyOrderData_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strFileExtension;

                    AppFileName = "Sales And Competition Sales Daily Order Data";
                }

                Criteria = string.Empty;

                // Criteria holds the full export markup: company name, title, the encoded criteria
                // line and the "Output In:" unit label around the DataSet.
                Criteria = objExport.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], AppFileName, (string)Session["TargetMasterCriteria"], "", "Output In: " + strUOM, ds, true, true);
                Session["ErrorPosition"] = "After calling btnExcel_Click()";
                // MapPath resolves the bare name relative to this page, so the file is written
                // beside the page and the same relative name opens it in the browser.
                serverFileName = Server.MapPath(filname);
               objExport.AddExcelObject(serverFileName, Criteria, strFileExtension);

               string strScript = "<script language=JavaScript>window.open('" + filname + "','" + AppFileName + "','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
               // The script is registered under a fixed key at most once per response, so only one
               // window opens.
               if (!ClientScript.IsStartupScriptRegistered("clientScript"))
               {
                   ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
               }
               Export.Visible = true;
               Text.Visible = true;
            }

        }
        catch (OdbcException odbcex)
        {
            // Only ODBC failures are logged; other exceptions propagate.
            exp.WriteToLog("SalesAndCompetitionSalesYTDReport.aspx.cs :btnExcel_Click()", odbcex.ToString());
        }

    }

      /// <summary>
      /// Returns every filter to its prompt or to empty and hides the export buttons; Session data
      /// from an earlier generate is left in place.
      /// </summary>
      protected void btnReset_Click(object sender, EventArgs e)
      {
          txtAreaID.Text = "";
          txtFromDt.Text = "";
          txtToDt.Text = "";
          ddlItemType.SelectedIndex = 0;
          ddlItemSubGroup.SelectedIndex = 0;
          ddlBrand.SelectedIndex = 0;
          ddlUOM.SelectedIndex = 0;
          navigatorSetting(false);
          Export.Visible = false;
          Text.Visible = false;
      }

      /// <summary>
      /// Runs the report with flag '0' and shows it on the page. Command text and parameter list
      /// are built in step: a selected dropdown adds a '?' and a matching parameter, while an
      /// unselected one adds a literal '' with no parameter. This keeps placeholders and parameters
      /// equal in number and order.
      /// </summary>
      protected void btnGenerate_Click(object sender, EventArgs e)
      {
          string strConn1 = ConfigurationSettings.AppSettings["ConnectionString"];
          OdbcConnection conn = new OdbcConnection(strConn1);
          // Opened before try, so a failed Open skips the finally; once the connection is open,
          // the finally closes it.
          conn.Open();
          try
          {

          OdbcCommand cmd = new OdbcCommand();
          DataSet ds = new DataSet();

          DataTable dataTable = new DataTable();

          string selectSQL = "";
          string strCriteriaValue = "";

          // ODBC parameters match by position, not by the @ names, so the AddWithValue calls must
          // follow the placeholder order: login id, brand, from date, to date, item type,
          // sub-group, unit.
          selectSQL = "  exec prSaleAndCompetitionSaleIndustryFormat ?";
          cmd.Parameters.AddWithValue("@LoginId", strLoginId ?? "");

          // Example: with only a brand chosen, the text becomes "exec
          // prSaleAndCompetitionSaleIndustryFormat ?,?,?,?,'','','','0'" with four parameters.
          if (ddlBrand.SelectedIndex != 0)
          {
              selectSQL += ",?";
              cmd.Parameters.AddWithValue("@Brand", ddlBrand.SelectedValue.ToString());

              strCriteriaValue += "Brand: " + ddlBrand.SelectedItem.ToString() + ",";
          }
          else
          {
              selectSQL += "," + "''";
          }
          selectSQL += ",?,?";
          // Dates go to the procedure as the typed text with no parsing here, so blank boxes send
          // empty strings.
          cmd.Parameters.AddWithValue("@FromDt", txtFromDt.Text);
          cmd.Parameters.AddWithValue("@ToDt", txtToDt.Text);

          // The criteria line always carries the dates; brand, item type and sub-group are added
          // only when chosen, and this handler leaves the unit out.
          strCriteriaValue += " FromDate: " + txtFromDt.Text + ","
                            + " ToDate: " + txtToDt.Text;

          if (ddlItemType.SelectedIndex != 0)
          {
              selectSQL += ",?";
              cmd.Parameters.AddWithValue("@ItemType", ddlItemType.SelectedValue.ToString());

              strCriteriaValue += " ItemType: " + ddlItemType.SelectedItem.ToString() + ",";
          }
          else
          {
              selectSQL += "," + "''";
          }

          if (ddlItemSubGroup.SelectedIndex != 0)
          {
              selectSQL += ",?";
              cmd.Parameters.AddWithValue("@ItemSubGroup", ddlItemSubGroup.SelectedValue.ToString());

              strCriteriaValue += " ItemSubGroup: " + ddlItemSubGroup.SelectedItem.ToString() + ",";
          }
          else
          {
              selectSQL += "," + "''";
          }

          if (ddlUOM.SelectedIndex != 0)
          {
              selectSQL += ",?";
              cmd.Parameters.AddWithValue("@UOM", ddlUOM.SelectedValue.ToString());


          }
          else
          {
              selectSQL += "," + "''";

          }

          // Trailing flag '0' pairs with ReportId "0" below, which Export_Click uses to pick the
          // YTD file name.
          selectSQL += "," + "'0'";



          // Stored HTML-encoded under the key that every export reads as its criteria line.
          Session["TargetMasterCriteria"] = HttpUtility.HtmlEncode(strCriteriaValue);
          cmd.Connection = conn;
          cmd.CommandText = selectSQL;
          // A timeout of 0 lets the command run with no time limit.
          cmd.CommandTimeout = 0;
          OdbcDataAdapter da = new OdbcDataAdapter();
          da.SelectCommand = cmd;

          DateTime sTime = DateTime.Now;
          sTime.ToString("T");

          Session["GeneratedOnDateTime"] = DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");

          // Fill runs on the already open connection and leaves it open; the finally block closes
          // it.
          da.Fill(ds);
          if (ds != null)
          {
              // A procedure call that returns no result set leaves ds with zero tables and shows
              // "No Data"; a table with zero rows still counts as data.
              if (ds.Tables.Count > 0)
              {
                  // Quotes in the selected value are doubled to keep it inside the SQL literal.
                  // When the lookup returns an empty string, as it may when the prompt is
                  // selected, the label falls back to "ReportingUOM".
                  strQuery = "select uomdescription from uommaster where id  ='" + ddlUOM.SelectedValue.ToString().Replace("'", "''") + "'";
                  strUOM = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                  if (strUOM == "")
                  {
                      strUOM = "ReportingUOM";
                  }

                  Session["strUOM"] = strUOM;
                  Session["ReportId"] = "0";

                  // Label4 shows the same markup the Excel export builds, with the heading looked
                  // up from this page's file name.
                  Label4.Text = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], cmGen.getPageHeading(Path.GetFileName(Request.Path), 0), (string)Session["TargetMasterCriteria"], "", "Output In: " + strUOM, ds, true, true);
                  // Keeping the DataSet in Session lets Export and Text reuse it without running
                  // the procedure again.
                  Session["ds"] = ds;
                  Export.Visible = true;
                  Text.Visible = true;
              }
              else
              {
                  Label4.Text = "No Data";
              }
          }
          else
          {
              Label4.Text = "No Data";
          }
          }
          finally
          {
          // The connection is closed here whether or not Fill or the lookups throw.
          conn.Close();
          }

      }

      #region " Excel CSS Setup "
        /// <summary>
        /// Wraps each Excel style value from Session in double quotes for use as an attribute
        /// value; a missing value gives an empty quoted string.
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
        #endregion

        #region " isNumeric() "
        /// <summary>
        /// Accepts text that parses as an int or, failing that, as a double under the current
        /// culture. For example, "12" passes as an int, "12.5" fails as an int but passes as a
        /// double, and "abc", empty or null return false.
        /// </summary>
        private bool IsNumeric(string NDays)
        {
            bool NonZero;
            int intValue;

            NonZero = int.TryParse(NDays, out intValue);
            if (NonZero == false)
            {
                double doubleValue;
                NonZero = double.TryParse(NDays, out doubleValue);
            }
            return NonZero;
        }
        #endregion

     /// <summary>
     /// Works like btnGenerate but ends the call with flag '1' and stores ReportId "1", so
     /// Export_Click names the daily order data file. It also adds the unit to the criteria line.
     /// </summary>
     protected void btnGenerate0_Click(object sender, EventArgs e)
     {
         string strConn1 = ConfigurationSettings.AppSettings["ConnectionString"];
         OdbcConnection conn = new OdbcConnection(strConn1);
         conn.Open();
         try
         {

         OdbcCommand cmd = new OdbcCommand();
         DataSet ds = new DataSet();

         DataTable dataTable = new DataTable();

         string selectSQL = "";
         string strCriteriaValue = "";

         selectSQL = "  exec prSaleAndCompetitionSaleIndustryFormat ?";
         cmd.Parameters.AddWithValue("@LoginId", strLoginId ?? "");


         if (ddlBrand.SelectedIndex != 0)
         {
             selectSQL += ",?";
             cmd.Parameters.AddWithValue("@Brand", ddlBrand.SelectedValue.ToString());

             strCriteriaValue += "Brand: " + ddlBrand.SelectedItem.ToString() + ",";
         }
         else
         {
             selectSQL += "," + "''";
         }
         selectSQL += ",?,?";
         cmd.Parameters.AddWithValue("@FromDt", txtFromDt.Text);
         cmd.Parameters.AddWithValue("@ToDt", txtToDt.Text);

         strCriteriaValue += " FromDate: " + txtFromDt.Text + ","
                           + " ToDate: " + txtToDt.Text;

         if (ddlItemType.SelectedIndex != 0)
         {
             selectSQL += ",?";
             cmd.Parameters.AddWithValue("@ItemType", ddlItemType.SelectedValue.ToString());

             strCriteriaValue += " ItemType: " + ddlItemType.SelectedItem.ToString() + ",";
         }
         else
         {
             selectSQL += "," + "''";
         }

         if (ddlItemSubGroup.SelectedIndex != 0)
         {
             selectSQL += ",?";
             cmd.Parameters.AddWithValue("@ItemSubGroup", ddlItemSubGroup.SelectedValue.ToString());

             strCriteriaValue += " ItemSubGroup: " + ddlItemSubGroup.SelectedItem.ToString() + ",";
         }
         else
         {
             selectSQL += "," + "''";
         }

         if (ddlUOM.SelectedIndex != 0)
         {
             selectSQL += ",?";
             cmd.Parameters.AddWithValue("@UOM", ddlUOM.SelectedValue.ToString());

             strCriteriaValue += " UOM: " + ddlUOM.SelectedItem.ToString() + ",";
         }
         else
         {
             // Without a unit, the criteria line reads "UOM: ReportingUOM". The strUOM set here is
             // replaced by the lookup below once data comes back.
             selectSQL += "," + "''";
             strUOM = "ReportingUOM";
             strCriteriaValue += " UOM: ReportingUOM,";
         }

         // Flag '1' pairs with ReportId "1" set below.
         selectSQL += "," + "'1'";

         Session["TargetMasterCriteria"] = HttpUtility.HtmlEncode(strCriteriaValue);
         cmd.Connection = conn;
         cmd.CommandText = selectSQL;
         cmd.CommandTimeout = 0;
         OdbcDataAdapter da = new OdbcDataAdapter();
         da.SelectCommand = cmd;

         DateTime sTime = DateTime.Now;
         sTime.ToString("T");

         Session["GeneratedOnDateTime"] = DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");

         da.Fill(ds);
         if (ds != null)
         {
             if (ds.Tables.Count > 0)
             {
                 strQuery = "select uomdescription from uommaster where id  ='" + ddlUOM.SelectedValue.ToString().Replace("'", "''") + "'";
                 strUOM = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                 if (strUOM == "")
                 {
                     strUOM = "ReportingUOM";
                 }

                 Session["strUOM"] = strUOM;
                 Session["ReportId"] = "1";

                 Label4.Text = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], cmGen.getPageHeading(Path.GetFileName(Request.Path), 0), (string)Session["TargetMasterCriteria"], "", "Output In: " + strUOM, ds, true, true);
                 Session["ds"] = ds;
                 Export.Visible = true;
                 Text.Visible = true;
             }
             else
             {
                 Label4.Text = "No Data";
             }
         }
         else
         {
             Label4.Text = "No Data";
         }
         }
         finally
         {
         conn.Close();
         }

     }

     /// <summary>
     /// Runs the same query as btnGenerate with flag '0' but writes the result straight to an .xls
     /// file and opens it. It does not store the DataSet or ReportId in Session or show the export
     /// buttons.
     /// </summary>
     protected void btnGenerateExcel_Click(object sender, EventArgs e)
     {
         string strConn1 = ConfigurationSettings.AppSettings["ConnectionString"];
         OdbcConnection conn = new OdbcConnection(strConn1);
         conn.Open();
         try
         {

         OdbcCommand cmd = new OdbcCommand();
         DataSet ds = new DataSet();

         DataTable dataTable = new DataTable();

         string selectSQL = "";
         string strCriteriaValue = "";

         selectSQL = "  exec prSaleAndCompetitionSaleIndustryFormat ?";
         cmd.Parameters.AddWithValue("@LoginId", strLoginId ?? "");


         if (ddlBrand.SelectedIndex != 0)
         {
             selectSQL += ",?";
             cmd.Parameters.AddWithValue("@Brand", ddlBrand.SelectedValue.ToString());

             strCriteriaValue += "Brand: " + ddlBrand.SelectedItem.ToString() + ",";
         }
         else
         {
             selectSQL += "," + "''";
         }
         selectSQL += ",?,?";
         cmd.Parameters.AddWithValue("@FromDt", txtFromDt.Text);
         cmd.Parameters.AddWithValue("@ToDt", txtToDt.Text);

         strCriteriaValue += " FromDate: " + txtFromDt.Text + ","
                           + " ToDate: " + txtToDt.Text;

         if (ddlItemType.SelectedIndex != 0)
         {
             selectSQL += ",?";
             cmd.Parameters.AddWithValue("@ItemType", ddlItemType.SelectedValue.ToString());

             strCriteriaValue += " ItemType: " + ddlItemType.SelectedItem.ToString() + ",";
         }
         else
         {
             selectSQL += "," + "''";
         }

         if (ddlItemSubGroup.SelectedIndex != 0)
         {
             selectSQL += ",?";
             cmd.Parameters.AddWithValue("@ItemSubGroup", ddlItemSubGroup.SelectedValue.ToString());

             strCriteriaValue += " ItemSubGroup: " + ddlItemSubGroup.SelectedItem.ToString() + ",";
         }
         else
         {
             selectSQL += "," + "''";
         }

         if (ddlUOM.SelectedIndex != 0)
         {
             selectSQL += ",?";
             cmd.Parameters.AddWithValue("@UOM", ddlUOM.SelectedValue.ToString());
         }
         else
         {
             selectSQL += "," + "''";
         }

         selectSQL += "," + "'0'";

         Session["TargetMasterCriteria"] = HttpUtility.HtmlEncode(strCriteriaValue);
         cmd.Connection = conn;
         cmd.CommandText = selectSQL;
         cmd.CommandTimeout = 0;
         OdbcDataAdapter da = new OdbcDataAdapter();
         da.SelectCommand = cmd;

         DateTime sTime = DateTime.Now;
         sTime.ToString("T");

         Session["GeneratedOnDateTime"] = DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");

         da.Fill(ds);
         if (ds != null)
         {
             if (ds.Tables.Count > 0)
             {
                 Export objExport = new Export();
                 // Same unit lookup and "ReportingUOM" fallback as in btnGenerate.
                 strQuery = "select uomdescription from uommaster where id  ='" + ddlUOM.SelectedValue.ToString().Replace("'", "''") + "'";
                 strUOM = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                 if (strUOM == "")
                 {
                     strUOM = "ReportingUOM";
                 }

                 Session["strUOM"] = strUOM;
                 string AppFileName = string.Empty;
                 string filname= string.Empty;
                 string serverFileName = string.Empty;
                 string Criteria = "";

                 // The extension is fixed to .xls here instead of coming from Session.
                 filname = Session["UserName"] + "_SalesAndCompetitionSalesYTDReport_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                 AppFileName = "Sales And Competition Sales YTD Report";
                 serverFileName = Server.MapPath(filname);
                 // AppendText adds to an existing file, so a leftover file with the same name is
                 // deleted first to keep only this export.
                 if (File.Exists(serverFileName))
                 {
                     File.Delete(serverFileName);
                 }

                 System.IO.StringWriter stringWrite = new System.IO.StringWriter();
                 System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

                 Criteria = "";

                 Criteria = objExport.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], AppFileName, (string)Session["TargetMasterCriteria"], "", "Output In: " + strUOM, ds, true, true);
                    // The using block flushes and closes the file before the browser is told to
                    // open it.
                    using (StreamWriter a=File.AppendText(serverFileName))
                    {
                    a.WriteLine(Criteria);
                    }

                 // The window opens the relative file name, which MapPath placed beside this page.
                 string strScript = "<script language=JavaScript>window.open('" + filname + "','" + AppFileName + "','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                 if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                 {
                     ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
                 }
             }
             else
             {
                 Label4.Text = "No Data";
             }
         }
         else
         {
             Label4.Text = "No Data";
         }
         }
         finally
         {
         conn.Close();
         }

     }


     /// <summary>
     /// Daily counterpart of btnGenerateExcel: it uses flag '1' and the daily order data file name
     /// and title, and otherwise follows the same steps.
     /// </summary>
     protected void btnGenerateDailyExcel_Click(object sender, EventArgs e)
     {
         string strConn1 = ConfigurationSettings.AppSettings["ConnectionString"];
         OdbcConnection conn = new OdbcConnection(strConn1);
         conn.Open();
         try
         {

         OdbcCommand cmd = new OdbcCommand();
         DataSet ds = new DataSet();

         DataTable dataTable = new DataTable();

         string selectSQL = "";
         string strCriteriaValue = "";

         selectSQL = "  exec prSaleAndCompetitionSaleIndustryFormat ?";
         cmd.Parameters.AddWithValue("@LoginId", strLoginId ?? "");


         if (ddlBrand.SelectedIndex != 0)
         {
             selectSQL += ",?";
             cmd.Parameters.AddWithValue("@Brand", ddlBrand.SelectedValue.ToString());

             strCriteriaValue += "Brand: " + ddlBrand.SelectedItem.ToString() + ",";
         }
         else
         {
             selectSQL += "," + "''";
         }
         selectSQL += ",?,?";
         cmd.Parameters.AddWithValue("@FromDt", txtFromDt.Text);
         cmd.Parameters.AddWithValue("@ToDt", txtToDt.Text);

         strCriteriaValue += " FromDate: " + txtFromDt.Text + ","
                           + " ToDate: " + txtToDt.Text;

         if (ddlItemType.SelectedIndex != 0)
         {
             selectSQL += ",?";
             cmd.Parameters.AddWithValue("@ItemType", ddlItemType.SelectedValue.ToString());

             strCriteriaValue += " ItemType: " + ddlItemType.SelectedItem.ToString() + ",";
         }
         else
         {
             selectSQL += "," + "''";
         }

         if (ddlItemSubGroup.SelectedIndex != 0)
         {
             selectSQL += ",?";
             cmd.Parameters.AddWithValue("@ItemSubGroup", ddlItemSubGroup.SelectedValue.ToString());

             strCriteriaValue += " ItemSubGroup: " + ddlItemSubGroup.SelectedItem.ToString() + ",";
         }
         else
         {
             selectSQL += "," + "''";
         }

         if (ddlUOM.SelectedIndex != 0)
         {
             selectSQL += ",?";
             cmd.Parameters.AddWithValue("@UOM", ddlUOM.SelectedValue.ToString());
         }
         else
         {
             selectSQL += "," + "''";
         }

         // Flag '1' matches the call made by btnGenerate0.
         selectSQL += "," + "'1'";

         Session["TargetMasterCriteria"] = HttpUtility.HtmlEncode(strCriteriaValue);
         cmd.Connection = conn;
         cmd.CommandText = selectSQL;
         cmd.CommandTimeout = 0;
         OdbcDataAdapter da = new OdbcDataAdapter();
         da.SelectCommand = cmd;

         DateTime sTime = DateTime.Now;
         sTime.ToString("T");

         Session["GeneratedOnDateTime"] = DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");

         da.Fill(ds);
         if (ds != null)
         {
             if (ds.Tables.Count > 0)
             {
                 Export objExport = new Export();
                 strQuery = "select uomdescription from uommaster where id  ='" + ddlUOM.SelectedValue.ToString().Replace("'", "''") + "'";
                 strUOM = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                 if (strUOM == "")
                 {
                     strUOM = "ReportingUOM";
                 }

                 Session["strUOM"] = strUOM;
                 string AppFileName = string.Empty;
                 string filname= string.Empty;
                 string serverFileName = string.Empty;
                 string Criteria = "";

                 // Follows the same naming pattern as Export_Click's daily case, but with a fixed
                 // .xls extension.
                 filname = Session["UserName"] + "_SalesAndCompetitionSalesDailyOrderData_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                 AppFileName = "Sales And Competition Sales Daily Order Data";
                 serverFileName = Server.MapPath(filname);
                 if (File.Exists(serverFileName))
                 {
                     File.Delete(serverFileName);
                 }

                 System.IO.StringWriter stringWrite = new System.IO.StringWriter();
                 System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

                 Criteria = "";

                 Criteria = objExport.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], AppFileName, (string)Session["TargetMasterCriteria"], "", "Output In: " + strUOM, ds, true, true);
                    using (StreamWriter a=File.AppendText(serverFileName))
                    {
                    a.WriteLine(Criteria);
                    }

                 string strScript = "<script language=JavaScript>window.open('" + filname + "','" + AppFileName + "','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                 if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                 {
                     ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
                 }
             }
             else
             {
                 Label4.Text = "No Data";
             }
         }
         else
         {
             Label4.Text = "No Data";
         }
         }
         finally
         {
         conn.Close();
         }

     }
      #endregion

}
#endregion

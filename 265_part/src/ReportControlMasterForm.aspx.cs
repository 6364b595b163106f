/*
 * Searches ReportControlMaster by a name prefix and shows the results in a grid that can be paged.
 * The result DataSet and the paging position are kept in session. btnGo_Click runs the search and
 * goes back to the first page. The three navigation handlers set the page from their command
 * argument and store the page index, page count and rows on the page. btnSelectedRecord_Click runs
 * the query again and uses those stored values to choose which page to show.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class ReportControlMasterForm : System.Web.UI.Page
{
	GenClass cmGen = new GenClass();
  string strQuery = "";
  CustomerClass cmCust = new CustomerClass();
  /// <summary>
  /// Working values used only to work out Session["Pages"].
  /// </summary>
  private int Oldds, PageCount;
  private string connectionString;
  protected void Page_Load(object sender, EventArgs e)
  {

      btnGo.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(this.btnGo, "").ToString());
      
      connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
      if (!this.Page.IsPostBack)
      {
          navigatorSetting(false);
          // Session["RowCount"] sets the page size; zero or a missing value turns paging off.
          int rowCount = Convert.ToInt32(Session["RowCount"]);
          if (rowCount > 0)
          {
              dgRptControl.AllowPaging = true;
              dgRptControl.PageSize = rowCount;
          }
          else
          {
              dgRptControl.AllowPaging = false;
          }
      }
  }
  protected void btnGo_Click(object sender, System.EventArgs e)
  {
      if (txtName.Text != "")
      {
          // Single quotes are doubled so the typed name stays inside the literal, and the trailing
          // % makes it a prefix match.
          strQuery = "select * from ReportControlMaster where ControlName Like '" + txtName.Text.Replace("'", "''") + "%' order by controlname";
      }
      else
      {
          strQuery = "select * from reportcontrolmaster order by controlname";
      }
      // Going back to page 0 means a smaller result set cannot leave the grid on a page index that
      // no longer exists.
      dgRptControl.CurrentPageIndex = 0;
      dgRptControl.DataSource = cmCust.Search(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
      dgRptControl.DataBind();
      if (dgRptControl.Items.Count != 0)
      {
          navigatorSetting(true);
      }
      else
      {
          navigatorSetting(false);
      }
      // Runs the query again to keep a copy in session, which BindGrid and the navigation handlers
      // rebind from.
      Session["ds"] = cmCust.Search(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
  }
  private void navigatorSetting(bool bVal)
  {
      dgCenterNav.Visible = bVal;
      dgLeftNav.Visible = bVal;
      dgRightNav.Visible = bVal;
  }
  private void BindGrid()
  {
      dgRptControl.DataSource = (DataSet)Session["ds"];
      dgRptControl.DataBind();
  }
    protected void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
  {
      // The command argument must be a boxed int, or the cast throws.
      dgRptControl.CurrentPageIndex = (int)e.CommandArgument;
      BindGrid();
      Session["CustMasterPgIndex"] = dgRptControl.CurrentPageIndex;
      Session["CustMasterPgCount"] = dgRptControl.PageCount;
      Session["OldDataSet"] = dgRptControl.Items.Count;
      PageCount = Convert.ToInt32(Session["CustMasterPgCount"]);
      Oldds = Convert.ToInt32(Session["OldDataSet"]);
      // Pages is the page count times the rows on the page now shown, e.g. 4 pages with 10 rows
      // gives 40, but on a last page with 1 row it gives 4.
      Session["Pages"] = PageCount * Oldds;
  }
  protected void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
  {
      dgRptControl.CurrentPageIndex = (int)e.CommandArgument;
      BindGrid();
      Session["CustMasterPgIndex"] = dgRptControl.CurrentPageIndex;
      Session["CustMasterPgCount"] = dgRptControl.PageCount;
      Session["OldDataSet"] = dgRptControl.Items.Count;
      PageCount = Convert.ToInt32(Session["CustMasterPgCount"]);
      Oldds = Convert.ToInt32(Session["OldDataSet"]);
      Session["Pages"] = PageCount * Oldds;
  }
  protected void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
  {
      dgRptControl.CurrentPageIndex = (int)e.CommandArgument;
      BindGrid();
      Session["CustMasterPgIndex"] = dgRptControl.CurrentPageIndex;
      Session["CustMasterPgCount"] = dgRptControl.PageCount;
      Session["OldDataSet"] = dgRptControl.Items.Count;
      PageCount = Convert.ToInt32(Session["CustMasterPgCount"]);
      Oldds = Convert.ToInt32(Session["OldDataSet"]);
      Session["Pages"] = PageCount * Oldds;
  }


  #region SelectedRecord
  /// <summary>
  /// Returns the whole query, built the same way as in btnGo_Click.
  /// </summary>
  private string GetWhereClause()
  {
      string strNew = "";
      if (txtName.Text != "")
      {
          strNew = "select * from ReportControlMaster where ControlName Like '" + txtName.Text.Replace("'", "''") + "%' order by controlname";
      }
      else
      {
          strNew = "select * from reportcontrolmaster order by controlname";
      }
      return strNew;
  }
  protected void btnSelectedRecord_Click(object sender, System.EventArgs e)
  {
      string strNew = GetWhereClause();
      DataSet dsSELECT = cmCust.Search(ConfigurationSettings.AppSettings["ConnectionString"], strNew);
      dgRptControl.DataSource = dsSELECT;
      Session["SessiondsSELECT"] = dsSELECT.Tables[0].Rows.Count;
      int dsSELECTCount = Convert.ToInt32(Session["SessiondsSELECT"]);
      int Pg_Index = Convert.ToInt32(Session["CustMasterPgIndex"]);
      int RecPerPage = Convert.ToInt32(Session["RowCount"]);
      int PgCount = Convert.ToInt32(Session["CustMasterPgCount"]);
      // PrevPg is the index of the last page.
      int PrevPg = PgCount - 1;
      int Remainder;
      if (RecPerPage == 0)
      {
          Remainder = 0;
      }
      else
      {
          // Remainder is the row count on a partial last page, forced to 0 when paging is off so
          // there is no division by zero.
          Remainder = dsSELECTCount % RecPerPage;
      }
      int Pages = Convert.ToInt32(Session["Pages"]);

      // Fewer rows than one page means everything fits on page 0.
      if (dsSELECTCount < RecPerPage)
      {
          dgRptControl.CurrentPageIndex = 0;
          dgRptControl.DataBind();
      }
      else
          if (Pg_Index < PrevPg)
          {
              // Any page before the last still exists, so the stored index is kept.
              dgRptControl.CurrentPageIndex = Convert.ToInt32(Session["CustMasterPgIndex"]);
              dgRptControl.DataBind();
          }
          else
              if (Remainder == 0)
              {
                  // No partial page and an index on or after the last page, e.g. 10 rows a page,
                  // 30 rows now and stored index 3. If Pages was 4, 30 differs from 4 and the grid
                  // moves back to index 2; if the count equals Pages, it stays.
                  int i = Pg_Index - 1;
                  if (i < 0)
                  {
                      dgRptControl.CurrentPageIndex = Convert.ToInt32(Session["CustMasterPgIndex"]);
                      dgRptControl.DataBind();
                  }
                  else
                  {
                      if (dsSELECTCount == Pages)
                      {
                          dgRptControl.CurrentPageIndex = Pg_Index;
                          dgRptControl.DataBind();
                          Session["CustMasterPgIndex"] = dgRptControl.CurrentPageIndex;
                      }
                      else
                      {
                          dgRptControl.CurrentPageIndex = (Pg_Index) - 1;
                          dgRptControl.DataBind();
                          Session["CustMasterPgIndex"] = dgRptControl.CurrentPageIndex;
                      }
                  }
              }
              else
              {
                  // A partial last page still exists, so the stored index is used.
                  dgRptControl.CurrentPageIndex = Convert.ToInt32(Session["CustMasterPgIndex"]);
                  dgRptControl.DataBind();
              }
      if (dgRptControl.Items.Count != 0)
      {
          navigatorSetting(true);
      }
      else
      {
          navigatorSetting(false);
      }
      // Stores the refreshed results so later navigation rebinds the current data.
      Session["ds"] = cmCust.Search(ConfigurationSettings.AppSettings["ConnectionString"], strNew); ;
  }
  #endregion
}

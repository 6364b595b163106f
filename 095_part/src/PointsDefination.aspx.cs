/*
 * Lets a user assign point values to item classification entries for a date range. On first load
 * the page fills the classification dropdown from GROUPAPPLICABILITY and stores the point-category
 * column name from Settings in Session["Category"]. Picking a classification loads its subgroups
 * into ddlDemo. Picking a subgroup, changing either date or pressing Go runs BindGrid, which saves
 * the dates and the result table in Session. btnupdate_Click reads those Session dates to insert,
 * update or delete PointsDefination rows, then rebinds, and gdv_PreRender locks the points boxes
 * of saved rows whose range differs from the selected one.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Text.RegularExpressions;
using System.Collections.Generic;

public partial class PointsDefination : System.Web.UI.Page
{
    /// <summary>
    /// Both connections use the same configured string; ConnOdbc serves lookups and writes, while
    /// ConnOdbc1 is opened only for the grid query in BindGrid.
    /// </summary>
    OdbcConnection ConnOdbc = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    OdbcConnection ConnOdbc1 = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    /// <summary>
    /// One command object is shared by every method, so each caller resets CommandText, Connection
    /// and, where it binds values, Parameters before executing it.
    /// </summary>
    OdbcCommand Cmdodbc = new OdbcCommand();
    /// <summary>
    /// A new DataSet is created on every request, so after a single Fill, Tables[0] is the table
    /// just filled.
    /// </summary>
    private DataSet ds = new DataSet();

    DataSet specialDs = new DataSet();
    Export exp = new Export();
    DataTable dt1 = new DataTable();
    DataTable dt2 = new DataTable();
    string strSelectedFilter = string.Empty;
    string strQuery = string.Empty;
    string strClassificationSelected = string.Empty;
    string SelectedPOINTCATEGORY = string.Empty;
    string strFromDate = string.Empty;
    string strToDate = string.Empty;
    string strid = string.Empty;
    string strquery1 = string.Empty;
    private int Points;
    private int Oldds;
    private int PageCount;
    private Dictionary<string, int> dictionary = new Dictionary<string, int>();
    protected void Page_Load(object sender, EventArgs e)
    {

        try
        {
            // The lookups run only on the first request, so postbacks keep the user's current
            // selections instead of rebinding the dropdown.
            if (!Page.IsPostBack)
            {
                lblerrMessage.Text = "";
                navigatorsetting(false);

                // Group ids in this exclusion list are never offered as classifications.
                strQuery = "select GroupId from GROUPAPPLICABILITY where Applicable='ITEM' and GROUPID not in  ('BRAND','DISTRIBUTOR','DISTRIBUTORGROUP','UOM','ITEMALIAS','ITEM','DISTBRANCH') order by GroupId ";


                Cmdodbc.CommandText = strQuery;
                Cmdodbc.Connection = ConnOdbc;
                ConnOdbc.Open();
                OdbcDataAdapter DascitemFiltername = new OdbcDataAdapter(Cmdodbc);
                DascitemFiltername.Fill(ds, "Group");
                ConnOdbc.Close();
                ddlClasification.DataSource = ds.Tables[0];
                ddlClasification.DataTextField = "GroupId";
                ddlClasification.DataValueField = "GroupId";
                ddlClasification.DataBind();
                // Index 0 is a placeholder, and every handler treats SelectedIndex 0 as "nothing
                // chosen".
                ddlClasification.Items.Insert(0, "Select Item Classification");
                strQuery = string.Empty;
                // Clearing removes the rows so that a later Fill into this DataSet starts empty.
                ds.Clear();



                dictionary.Clear();

                // The returned NAME is used by BindGrid as a column-name prefix in Pitem, building
                // both "<Category>ID" and "<Category>".
                strQuery = "select NAME from Settings where Id='POINTCATEGORY'";

                Cmdodbc.CommandText = strQuery;
                Cmdodbc.Connection = ConnOdbc;
                ConnOdbc.Open();
                // Convert.ToString turns a null scalar (no matching Settings row) into an empty
                // string, so Session["Category"] is never null after this line.
                SelectedPOINTCATEGORY = Convert.ToString(Cmdodbc.ExecuteScalar());
                Session["Category"] = SelectedPOINTCATEGORY;
                ConnOdbc.Close();


                int index = ddlClasification.SelectedIndex;

            }
        }
        catch (OdbcException odbcex)
        {

            // Only ODBC errors are caught and logged here; any other exception propagates out of
            // the page.
            exp.WriteToLog("PointsDefination.aspx.cs :Page_Load ", odbcex.ToString());
        }
        finally
        {
            // If a query threw while the connection was open, it is closed here.
            if (ConnOdbc.State == ConnectionState.Open)
            {
                ConnOdbc.Close();
            }
        }


    }
    protected void ddlClasification_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {

            // The placeholder entry is ignored, so the grid and ddlDemo stay as they are.
            if (ddlClasification.SelectedIndex != 0)
            {

                // The grid is emptied so that results for the previous classification are not
                // shown under the new one.
                gdv.DataSource = null;
                gdv.DataBind();
                ddlDemo.DataSource = null;
                string strOption = "Select ";
                ddlDemo.Visible = true;
                lblItemFilterddl.Text = ddlClasification.SelectedItem.Value.ToString();

                // The selected group id is kept in Session because BindGrid uses it as a column
                // prefix, e.g. a group "COLOR" becomes the filter "COLORId=?".
                strClassificationSelected = ddlClasification.SelectedItem.ToString();
                Session["ClassificationSelected"] = strClassificationSelected;
                // This builds the subgroup placeholder text, e.g. "Select COLOR", which is
                // inserted at index 0 below.
                strOption = strOption + strClassificationSelected;

                strQuery = "select Id,Name from SUBGROUPMASTER where GroupId=? order by Name";



                Cmdodbc.CommandText = strQuery;
                // Parameters are cleared because the shared command may still hold values from an
                // earlier call.
                Cmdodbc.Parameters.Clear();
                Cmdodbc.Parameters.AddWithValue("@GroupId", strClassificationSelected);
                Cmdodbc.Connection = ConnOdbc;
                ConnOdbc.Open();
                OdbcDataAdapter DasCity = new OdbcDataAdapter(Cmdodbc);
                DasCity.Fill(ds, "ItemClassficationwise");

                ddlDemo.DataSource = ds.Tables[0];
                ddlDemo.DataTextField = "Name";
                ddlDemo.DataValueField = "Id";
                ddlDemo.DataBind();
                ddlDemo.Items.Insert(0, strOption);

                strQuery = string.Empty;
                ds.Clear();
                ConnOdbc.Close();

                // The update button is hidden until BindGrid runs again for the new filter.
                btnupdate.Visible = false;
            }
        }
        catch (Exception ex)
        {

            exp.WriteToLog("PointsDefination.aspx.cs :ddlClasification_SelectedIndexChanged ", ex.ToString());
        }


    }
    protected void ddlDemo_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The subgroup Id (not its name) is stored as Session["SecondFilter"], and BindGrid binds
        // it as the value of each "<Classification>Id=?" test.
        if (ddlDemo.SelectedIndex != 0)
        {
            strSelectedFilter = ddlDemo.SelectedItem.Value.ToString();
            Session["SecondFilter"] = strSelectedFilter;
            BindGrid();
        }
    }
    /// <summary>
    /// Walks every grid row and applies one database change per row, depending on the entered
    /// points and the row's flag, then rebinds the grid.
    /// </summary>
    protected void btnupdate_Click(object sender, EventArgs e)
    {
        try
        {


            if (txtFromDate.Text != "" && txtTodate.Text != "")
            {
                string strId = string.Empty;
                string strFlag = string.Empty;
                double iPoints = 0;
                foreach (DataGridItem DtGridItm in gdv.Items)
                {
                    // The value is reset for each row, so a blank box counts as 0.
                    iPoints = 0;
                    TextBox TxtPoints = (TextBox)DtGridItm.FindControl("txtPOINTS");
                    if (!string.IsNullOrEmpty(TxtPoints.Text))
                    {
                        iPoints = Convert.ToDouble(TxtPoints.Text.Trim());
                    }
                    Label lblId = (Label)DtGridItm.FindControl("lblId");
                    Label lblFlag = (Label)DtGridItm.FindControl("lblFlag");
                    strId = lblId.Text;
                    // The flag is "True" for rows that already have a PointsDefination entry in
                    // range and "false" for items that came from BindGrid's third union branch.
                    strFlag = lblFlag.Text;

                    // Boxes that gdv_PreRender disabled, meaning saved rows with a different date
                    // range, are skipped entirely.
                    if (TxtPoints.Enabled == true)
                    {
                        // Positive points update the existing definition or insert a new one;
                        // negative values match neither this branch nor the zero branch, so they
                        // change nothing.
                        if (iPoints > 0)
                        {

                            if (strFlag == "True")
                            {
                                strQuery = "";
                                strQuery = "update PointsDefination set points=? ,EditedBy=?,EditedDate=GETDATE()"
                                    + "  where ClassificationID=? and FROMDATE=? and ToDate=? ";



                                Cmdodbc.CommandText = strQuery;
                                Cmdodbc.Parameters.Clear();
                                Cmdodbc.Parameters.AddWithValue("@Points", iPoints);
                                Cmdodbc.Parameters.AddWithValue("@EditedBy", Session["UserId"].ToString());
                                Cmdodbc.Parameters.AddWithValue("@ClassificationID", strId);
                                // The range comes from the Session dates of the last BindGrid, not
                                // from the text boxes, reformatted as dd-MMM-yyyy before binding.
                                Cmdodbc.Parameters.AddWithValue("@FromDate", Convert.ToDateTime(Session["strFromDate"]).ToString("dd-MMM-yyyy"));
                                Cmdodbc.Parameters.AddWithValue("@ToDate", Convert.ToDateTime(Session["strToDate"]).ToString("dd-MMM-yyyy"));
                                Cmdodbc.Connection = ConnOdbc;
                                ConnOdbc.Open();
                                Cmdodbc.ExecuteNonQuery();
                                ConnOdbc.Close();
                            }
                            else
                            {
                                strQuery = "insert into [PointsDefination] (ClassificationId,InsertBy,InsertDate,FromDate,ToDate,Points)VALUES(?,?, GETDATE() ,?,?,?)";


                                Cmdodbc.CommandText = strQuery;
                                Cmdodbc.Parameters.Clear();
                                Cmdodbc.Parameters.AddWithValue("@ClassificationId", strId);
                                // The user id is left-padded with zeros to 15 characters, e.g.
                                // "42" becomes "000000000000042".
                                Cmdodbc.Parameters.AddWithValue("@InsertBy", Session["UserId"].ToString().PadLeft(15, '0'));
                                Cmdodbc.Parameters.AddWithValue("@FromDate", Convert.ToDateTime(Session["strFromDate"]).ToString("dd-MMM-yyyy"));
                                Cmdodbc.Parameters.AddWithValue("@ToDate", Convert.ToDateTime(Session["strToDate"]).ToString("dd-MMM-yyyy"));
                                Cmdodbc.Parameters.AddWithValue("@Points", iPoints);
                                Cmdodbc.Connection = ConnOdbc;
                                ConnOdbc.Open();
                                Cmdodbc.ExecuteNonQuery();
                                ConnOdbc.Close();
                            }

                        }
                        else if (iPoints == 0 && strFlag == "True")
                        {

                            strQuery = "";
                            strQuery = "delete PointsDefination where  FROMDATE=? and ToDate=?  and ClassificationID=? and InsertBy=? ";

                            Cmdodbc.CommandText = strQuery;
                            Cmdodbc.Parameters.Clear();
                            // Here the Session date strings are bound as typed, without the
                            // dd-MMM-yyyy reformatting used by the update and insert.
                            Cmdodbc.Parameters.AddWithValue("@FromDate", (string)Session["strFromDate"] ?? "");
                            Cmdodbc.Parameters.AddWithValue("@ToDate", (string)Session["strToDate"] ?? "");
                            Cmdodbc.Parameters.AddWithValue("@ClassificationID", strId);
                            Cmdodbc.Parameters.AddWithValue("@InsertBy", Session["UserId"].ToString().PadLeft(15, '0'));
                            Cmdodbc.Connection = ConnOdbc;
                            ConnOdbc.Open();
                            Cmdodbc.ExecuteNonQuery();
                            ConnOdbc.Close();
                        }




                    }


                }

                // Rebinding refreshes the flags, so rows just inserted now show "True" and rows
                // just deleted fall back to 0.
                BindGrid();
            }
            else
            {
                lblerrMessage.Text = "Please select FromDate,ToDate ";
                gdv.DataSource = null;
                gdv.DataBind();

            }
        }
        catch (Exception ex)
        {

            exp.WriteToLog("PointsDefination.aspx.cs :btnupdate_Click ", ex.ToString());
            // The grid is rebuilt before the message is set, so the user sees the current saved
            // state next to the error.
            BindGrid();
            lblerrMessage.Text = "Points could not be updated. Please check the values entered.";
        }



    }
    /// <summary>
    /// Attaches Page_Load to the Load event before the base class raises Init.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }
    private void InitializeComponent()
    {
        this.Load += new System.EventHandler(Page_Load);
    }
    /// <summary>
    /// Moves the grid to the page number carried in CommandArgument and rebinds it from the cached
    /// Session table without querying the database. Session["Pages"] is the page count times the
    /// rows on the current page, e.g. 4 pages with 10 rows gives 40.
    /// </summary>
    private void dgLeftNav_Command(Object sender, CommandEventArgs e)
    {

        gdv.CurrentPageIndex = ((Int32)e.CommandArgument);

        FillGrid();
        Session["DiffReportPgIndex"] = gdv.CurrentPageIndex;
        Session["DiffReportPgCount"] = gdv.PageCount;
        Session["OldDataSet"] = gdv.Items.Count;
        PageCount = Convert.ToInt32(Session["DiffReportPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = (PageCount) * (Oldds);

    }
    /// <summary>
    /// Behaves the same as dgLeftNav_Command.
    /// </summary>
    private void dgCenterNav_Command(Object sender, CommandEventArgs e)
    {

        gdv.CurrentPageIndex = ((Int32)e.CommandArgument);

        FillGrid();
        Session["DiffReportPgIndex"] = gdv.CurrentPageIndex;
        Session["DiffReportPgCount"] = gdv.PageCount;
        Session["OldDataSet"] = gdv.Items.Count;
        PageCount = Convert.ToInt32(Session["DiffReportPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = (PageCount) * (Oldds);

    }

    /// <summary>
    /// Behaves the same as dgLeftNav_Command.
    /// </summary>
    private void dgRightNav_Command(Object sender, CommandEventArgs e)
    {

        gdv.CurrentPageIndex = ((Int32)e.CommandArgument);

        FillGrid();
        Session["DiffReportPgIndex"] = gdv.CurrentPageIndex;
        Session["DiffReportPgCount"] = gdv.PageCount;
        Session["OldDataSet"] = gdv.Items.Count;
        PageCount = Convert.ToInt32(Session["DiffReportPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = (PageCount) * (Oldds);

    }
    /// <summary>
    /// Binds the table cached by the last BindGrid, so paging shows the data as it was when that
    /// query ran.
    /// </summary>
    private void FillGrid()
    {
        DataTable dt = new DataTable();
        dt = (DataTable)Session["GrdData"];
        gdv.DataSource = dt;
        gdv.DataBind();

    }

    public void navigatorsetting(Boolean Value)
    {

    }

    /// <summary>
    /// Clears any old message and reruns the grid query with the current filters and dates.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        lblerrMessage.Text = "";
        BindGrid();
    }

    /// <summary>
    /// Builds and runs a three-branch UNION over PointsDefination and Pitem for the selected dates
    /// and filters, binds the result to the grid and caches it in Session for paging.
    /// </summary>
    public void BindGrid()
    {
        try
        {
            // Both dates are required; otherwise the grid is emptied and the update button is
            // hidden.
            if (txtFromDate.Text != "" && txtTodate.Text != "")
            {
                lblerrMessage.Text = "";
               
                strFromDate = txtFromDate.Text;
                strToDate = txtTodate.Text;

                // These Session values are later read by btnupdate_Click and gdv_PreRender, so
                // they always reflect the last grid that was bound.
                Session["strFromDate"] = strFromDate;
                Session["strToDate"] = strToDate;

                DateTime strDate;
                // DateTime.Parse throws on unreadable text; the exception is only logged by the
                // catch below, and no message is shown to the user.
                strDate = DateTime.Parse(strFromDate);
                DateTime strToDate1;
                strToDate1 = DateTime.Parse(strToDate);

                // Equal dates pass, so a single-day range is allowed.
                if (strDate <= strToDate1)
                {

                    string strWhere = "";
                    Cmdodbc.Parameters.Clear();

                    // The subgroup filter applies only when both dropdowns hold a real choice; it
                    // is spliced into each Pitem subquery.
                    if (ddlClasification.SelectedIndex != 0 && ddlDemo.SelectedIndex != 0)
                    {
                        strWhere = " where " + Session["ClassificationSelected"].ToString() + "Id=?";
                    }

                    // Branch one returns items whose saved definition starts inside the range,
                    // with flag 'True'. Style 106 produces "dd mon yyyy", and replacing the spaces
                    // gives "dd-mon-yyyy", which gdv_PreRender compares with the Session strings.
                    strquery1 = "select a.id, a.Name, [PointsDefination].Points,'True' as flag, REPLACE(CONVERT(VARCHAR(15), FromDate, 106),' ','-') as FromDate,"

     + "REPLACE(CONVERT(VARCHAR(15), ToDate, 106),' ','-') as ToDate from [PointsDefination],"
    + "(select distinct " + Session["Category"].ToString() + "ID  as Id," + Session["Category"].ToString() + "  as Name from Pitem " + strWhere + " ) as a Where classificationId =a.Id ";
                    // ODBC binds "?" markers by position and ignores parameter names. The filter
                    // value therefore has to be added before the two date values, because its
                    // marker sits inside the subquery that comes first in the text.
                    if (strWhere != "")
                    {
                        Cmdodbc.Parameters.AddWithValue("@Filter1", Session["SecondFilter"].ToString());
                    }

                    strquery1 = strquery1 + " and (fromdate>=? and fromdate<=?)";
                    Cmdodbc.Parameters.AddWithValue("@FromDate1", (string)Session["strFromDate"]);
                    Cmdodbc.Parameters.AddWithValue("@ToDate1", (string)Session["strToDate"]);
                    // Branch two repeats branch one for definitions that end inside the range;
                    // UNION drops rows that both branches return.
                    strquery1 = strquery1 + " union select a.id, a.Name, [PointsDefination].Points,'True' as flag, REPLACE(CONVERT(VARCHAR(15), FromDate, 106),' ','-') as FromDate,REPLACE(CONVERT(VARCHAR(15), ToDate, 106),' ','-') as ToDate from [PointsDefination],(select distinct " + Session["Category"].ToString() + "ID  as Id," + Session["Category"].ToString() + "  as Name from Pitem " + strWhere + " ) as a Where classificationId =a.Id ";
                    if (strWhere != "")
                    {
                        Cmdodbc.Parameters.AddWithValue("@Filter2", Session["SecondFilter"].ToString());
                    }
                    strquery1 = strquery1 + " and (todate>=? and todate<=?)";
                    Cmdodbc.Parameters.AddWithValue("@FromDate2", (string)Session["strFromDate"]);
                    Cmdodbc.Parameters.AddWithValue("@ToDate2", (string)Session["strToDate"]);



                    // Branch three lists items that have no definition starting or ending in the
                    // range, with 0 points, flag 'false' and blank dates, so the user can enter
                    // new points for them.
                    strquery1 = strquery1 + " union select distinct " + Session["Category"].ToString() + "ID  as Id," + Session["Category"].ToString() + " as Name , 0 as Points,'false' as flag,'' as FromDate,'' as ToDate from Pitem Where   " + Session["Category"].ToString() + "ID not in ( select classificationid from [PointsDefination] where (fromdate>=? and fromdate<=?) or (todate>=? and todate<=?))";
                    Cmdodbc.Parameters.AddWithValue("@FromDate3", (string)Session["strFromDate"]);
                    Cmdodbc.Parameters.AddWithValue("@ToDate3", (string)Session["strToDate"]);
                    Cmdodbc.Parameters.AddWithValue("@FromDate4", (string)Session["strFromDate"]);
                    Cmdodbc.Parameters.AddWithValue("@ToDate4", (string)Session["strToDate"]);




                    // The filter marker for branch three comes after its four date markers, so its
                    // value is added last.
                    if (ddlClasification.SelectedIndex != 0 && ddlDemo.SelectedIndex != 0)
                    {
                        strquery1 = strquery1 + " and " + Session["ClassificationSelected"].ToString() + "Id=?  ";
                        Cmdodbc.Parameters.AddWithValue("@Filter3", Session["SecondFilter"].ToString());
                    }

                    // Items with points sort first, then the rest by name.
                    strquery1 += " order by points desc, name";

                    Cmdodbc.CommandText = strquery1;
                    Cmdodbc.Connection = ConnOdbc1;
                    ConnOdbc1.Open();
                    OdbcDataAdapter DaspointsDef = new OdbcDataAdapter(Cmdodbc);
                    // Old rows are cleared because BindGrid can run more than once in a single
                    // request, and Fill would otherwise append to the same table.
                    if (ds.Tables.Contains("GrdData"))
                    {
                        ds.Tables["GrdData"].Clear();
                    }
                    DaspointsDef.Fill(ds, "GrdData");
                    gdv.DataSource = ds.Tables["GrdData"];
                    gdv.DataBind();
                    // Caching the table lets the navigation handlers page through the data without
                    // running the query again.
                    Session["GrdData"] = ds.Tables["GrdData"];
                    ConnOdbc1.Close();
                    if (gdv.Items.Count > 0)
                    {
                        btnupdate.Visible = true;
                        navigatorsetting(true);
                    }
                    else
                    {
                        navigatorsetting(false);
                    }

                    btnupdate.Visible = true;
                }
                else
                {
                    lblerrMessage.Text = "FromDate must be less than ToDate ";
                    gdv.DataSource = null;
                    gdv.DataBind();
                    btnupdate.Visible = false;
                }
            }
            else
            {
                lblerrMessage.Text = "Please select FromDate,ToDate ";
                gdv.DataSource = null;
                gdv.DataBind();
                btnupdate.Visible = false;
            }
        }
        catch (Exception ex)
        {

            // Any failure is only logged, and the grid keeps whatever it showed before.
            exp.WriteToLog("PointsDefination.aspx.cs :BindGrid ", ex.ToString());
        }

    }

    protected void gdv_ItemDataBound(object sender, DataGridItemEventArgs e)
    {



    }
    /// <summary>
    /// Runs after any rebind in the request. For each row with positive points, the box is enabled
    /// only when the row's dates exactly match the selected date strings; rows with zero or blank
    /// points are left as they are.
    /// </summary>
    protected void gdv_PreRender(object sender, EventArgs e)
    {

        foreach (DataGridItem gdvrow in gdv.Items)
        {
            Label lblFromDate = (Label)gdvrow.FindControl("lblFromDate");
            Label lblToDate = (Label)gdvrow.FindControl("lblToDate");
            TextBox txtPoints = (TextBox)gdvrow.FindControl("txtPoints");
            double dPoints;
            if (double.TryParse(txtPoints.Text, out dPoints) && dPoints > 0)
            {
                if (lblFromDate.Text == (string)Session["strFromDate"] && lblToDate.Text == (string)Session["strToDate"])
                {
                    txtPoints.Enabled = true;
                }
                else
                {
                    txtPoints.Enabled = false;
                }
            }


        }

    }
    /// <summary>
    /// Each date change reruns the query, so the grid and the Session dates stay in step with the
    /// text boxes.
    /// </summary>
    protected void txtFromDate_TextChanged(object sender, EventArgs e)
    {
        BindGrid();
    }
    protected void txtTodate_TextChanged(object sender, EventArgs e)
    {
        BindGrid();
    }
}

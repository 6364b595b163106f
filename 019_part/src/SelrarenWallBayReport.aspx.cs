/*
 * Builds a wall bay report page for one outlet and asset. Page_Load signs the user in from
 * query-string credentials, or reuses the login id already in Session. DataShow runs a stored
 * procedure over ODBC, reshapes its first row into an outlet information list and a month-wise
 * sales table, keeps both in Session and renders them into server tables. createSalesGraph turns
 * the sales table into chart series text for the client LoadLineChart function.
 * CreateKPIWallReport renders three KPI tables from a second procedure. DataShow must run first,
 * since it fills AssetAllocatedDate and Session["dtmonthwiseSale"], which the graph reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Data;
using System.Net.Mail;
using System.Data.SqlTypes;
using Excel = Microsoft.Office.Interop.Excel;
using System.Drawing;
using System.Data.Common;
using System.Globalization;
using System.Text.RegularExpressions;

public partial class SelrarenWallBayReport : System.Web.UI.Page
{
    private string UserId = string.Empty;
    /// <summary>
    /// Database id of the signed-in user. IsAuthorizedUser sets it from usermaster, and Page_Load
    /// reads it back from Session when the query-string keys are missing.
    /// </summary>
    private string strLoginId;
    GenClass genClass = new GenClass();
    /// <summary>
    /// Result of the wall bay procedure, filled by DataShow; its first table is the only one read.
    /// </summary>
    DataSet ds = new DataSet();
    Export exp = new Export();
    SqlDataAdapter sqlDAdapter;
    DataSet dSet;
    /// <summary>
    /// DataShow overwrites this with Session["LoginId"], so it holds the usermaster id, not the
    /// login name from the query string, when the procedure and the KPI report run.
    /// </summary>
    string userid = string.Empty;
    string usertype = string.Empty;
    string userarea = string.Empty;
    string username = string.Empty;
    string strManagerName = string.Empty;
    string strAssetId = string.Empty;
    /// <summary>
    /// Outlet id from the query string, left-padded with zeros to 15 characters by DataShow before
    /// it is bound as a procedure parameter.
    /// </summary>
    string strcustomerId = string.Empty;
    /// <summary>
    /// Used for two tables in turn: the name/value outlet information list built in DataShow, then
    /// the month-wise sales table that DisplayDataSales reloads from Session.
    /// </summary>
    DataTable dtlist = new DataTable();
    SqlConnection sqlConn;
    string strApiUrl = ConfigurationSettings.AppSettings["SelsalixApiUrl"];
    string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
    /// <summary>
    /// "Month Of Installation" from the first procedure row, set by DataShow and parsed by
    /// createSalesGraph as dd-MM-yyyy to mark the allocation month on the chart.
    /// </summary>
    string AssetAllocatedDate = string.Empty;
    /// <summary>
    /// With userid, password, assetid and outletid all present, the credentials are checked on
    /// every request, and the report, graph and KPI tables are built only on the first,
    /// non-postback request. Without those keys, only the data tables are rebuilt, from the login
    /// id already in Session, and no graph or KPI tables are produced.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        sqlConn = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]);
        // These two session keys are cleared on every load, whichever branch runs afterwards.
        Session["UType"] = null;
        Session["USession"] = null;

        // All four keys must be present. If any one is missing, the request falls through to the
        // Session-based branch.
        if (Request.QueryString.AllKeys.Contains("userid") &&
                Request.QueryString.AllKeys.Contains("password") &&
                Request.QueryString.AllKeys.Contains("assetid") && Request.QueryString.AllKeys.Contains("outletid"))
        {
            // A failed check leaves only the error label set and stops the load, so none of the
            // report sections are built.
            if (!IsAuthorizedUser())
            {
                lblErrormsg.Text = "Not Authoriesed User. Please Contact to admin";
                return;
            }
            if (!IsPostBack)
            {
                trgr.Visible = true;
                // DataShow returns true only when the procedure returned at least one row. The
                // graph and the KPI tables depend on its Session output and fields, so they are
                // built only in that case.
                bool showData = DataShow();
                if (showData == true)
                {
                    createSalesGraph();
                    CreateKPIWallReport(userid, strcustomerId);
                }
            }
        }
        else
        {
            // Set earlier by IsAuthorizedUser in this session. In this branch DataShow still reads
            // assetid and outletid from the query string, defaulting each to an empty string.
            strLoginId = (string)Session["LoginId"];
            if (string.IsNullOrEmpty(strLoginId) == false && strLoginId != "")
            {
                DataShow();
            }
        }
    }
    /// <summary>
    /// Runs the wall bay procedure for the session user, outlet and asset and returns whether any
    /// row came back. The procedure's single wide row is split by column name into an information
    /// list and a month-wise sales grid, both stored in Session and rendered into server tables.
    /// Both the split and the rendering depend on the exact names and word layout of the columns
    /// the procedure returns.
    /// </summary>
    private bool DataShow()
    {
        bool flag = false;
        string IntCurrMonth1 = string.Empty;
        string CumCurMonth1 = string.Empty;
        string Prev2 = string.Empty;
        string Cur2 = string.Empty;
        string Curr_Year = DateTime.Now.Year.ToString();
        try
        {


            #region "ds code"
            string qry = string.Empty;
            string strPrevYear = string.Empty;
            System.Data.DataTable dtImport = new System.Data.DataTable();

            // Missing keys become empty strings, so the padding loop below and the parameter
            // binding never see null.
            userid = Request.QueryString["userid"] ?? "";
            strAssetId = Request.QueryString["assetid"] ?? "";
            strcustomerId = Request.QueryString["outletid"] ?? "";
            // Prepends zeros until the id is 15 characters long. For example, "1234" gains eleven
            // zeros to become "000000000001234". An id already 15 or more characters long is left
            // as it is.
            for (int i = strcustomerId.Length; i < 15; i++)
            {
                strcustomerId = "0" + strcustomerId;
            }
            #endregion

            // This replaces the query-string userid. A missing Session value becomes null, which
            // the parameter binding below turns into an empty string.
            userid = (string)Session["LoginId"];

            // ODBC binds '?' placeholders by position, not by name, so the three parameters must
            // be added in the order user, customer, asset. The current year is written into the
            // text directly.
            qry = "prWallBayReport_LIVE ?,'','" + Curr_Year + "',25,'',?,?";

            exp.WriteToLog("Exec Stmt: " + qry, null);

            OdbcConnection odobcConn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            OdbcDataAdapter orCmd = new OdbcDataAdapter(qry, odobcConn);
            orCmd.SelectCommand.Parameters.AddWithValue("@UserId", userid ?? string.Empty);
            orCmd.SelectCommand.Parameters.AddWithValue("@CustomerId", strcustomerId);
            orCmd.SelectCommand.Parameters.AddWithValue("@AssetId", strAssetId);
            // A timeout of zero lets the procedure run without a time limit.
            orCmd.SelectCommand.CommandTimeout = 0;
            orCmd.Fill(ds);




            // A procedure that returns no result set makes Tables[0] throw. That exception is not
            // an OdbcException, so the catch below does not handle it.
            if (ds.Tables[0].Rows.Count > 0)
            {
                flag = true;
                dtImport = ds.Tables[0];

                System.Data.DataTable dtsf = new System.Data.DataTable();
                System.Data.DataTable dtInformation = new System.Data.DataTable();
                System.Data.DataTable dtBeam = new System.Data.DataTable();
                System.Data.DataTable dtCumValue = new System.Data.DataTable();
                System.Data.DataTable dtsfBeamvalue = new System.Data.DataTable();
                System.Data.DataTable dtCumbeam = new System.Data.DataTable();
                // Only the first row is read throughout. Any further rows the procedure returns
                // are ignored.
                AssetAllocatedDate = dtImport.Rows[0]["Month Of Installation"].ToString();

                // The column order given here is the order the name/value list below is built in,
                // because that loop pairs each column name with the item at the same index.
                dtInformation = dtImport.DefaultView.ToTable(true, "Outlet Name", "Address", "City", "State", "Category", "S R Name", "Existing WOW Converted to Wall Bay", "Discontinued WOW Converted to Wall Bay", "New Wall Bay OL", "Wall Bay Description", "Wall Bay Size -Sq Feet", "Asset Code", "Month Of Installation", "Total Monthly Payout(Incl.GST)");

                DataRow fristrow = dtImport.Rows[0];

                Label1.Text = fristrow["Gr%"].ToString();
                string Reson = string.Empty;
                // Each flag counts when its text is "YES" in any letter case. If Volume and Image
                // are "YES", the result is "Volume,Image". If only Volume and M.S are, the
                // trailing comma is trimmed, giving "Volume,M.S".
                if (fristrow["Reasons For Wall Bay Installation_Volume"].ToString().ToUpper() == "YES")
                {
                    Reson = Reson + "Volume" + ",";
                }

                if (fristrow["Reasons For Wall Bay Installation_M.S"].ToString().ToUpper() == "YES")
                {
                    Reson = Reson + "M.S" + ",";
                }
                if (fristrow["Reasons For Wall Bay Installation_Image"].ToString().ToUpper() == "YES")
                {
                    Reson = Reson + "Image";
                }

                Reson = Reson.TrimEnd(',');

                string[] allcolumns = dtImport.Columns.Cast<DataColumn>().Select(x => x.ColumnName).ToArray();
                var GetCumColumn = new List<string>();
                var GetPrevValueColumn = new List<string>();
                var GetCurValueColumn = new List<string>();
                var GetjanCurValueColumn = new List<string>();
                var GetCumcurValueColumn = new List<string>();
                var columns = dtImport.Columns;
                string CumColumns = string.Empty;
                // Every column name containing "CUM" is joined with spaces, so the later split
                // yields the words of all those names as one flat array.
                foreach (System.Data.DataColumn column in columns)
                {

                    if (column.ColumnName.Contains("CUM"))
                    {
                        CumColumns = CumColumns + column.ColumnName + " ";
                    }

                }
                // The period labels are taken from fixed word positions in that array. This only
                // works while the procedure returns the same number of CUM columns with the same
                // word layout. Fewer words make the indexing throw IndexOutOfRangeException.
                string[] strCum = CumColumns.Split(' ');
                strPrevYear = "- " + strCum[3].ToString();
                IntCurrMonth1 = "- " + strCum[5].ToString();
                Prev2 = strCum[7].ToString() + " " + strCum[8].ToString() + " " + strCum[9].ToString();
                Cur2 = strCum[11].ToString() + " " + strCum[12].ToString() + " " + strCum[13].ToString();
                // A column is picked by substring match on its name, and any name containing
                // "Projections" is skipped. One column can land in more than one list.
                for (int i = 0; i < allcolumns.Length; i++)
                {
                    if (allcolumns[i].ToString().Contains(strPrevYear) == true && allcolumns[i].ToString().Contains("Projections") == false)
                    {
                        GetPrevValueColumn.Add(allcolumns[i].ToString());
                    }
                    if (allcolumns[i].ToString().Contains(IntCurrMonth1) == true && allcolumns[i].ToString().Contains("Projections") == false)
                    {
                        GetCurValueColumn.Add(allcolumns[i].ToString());
                    }
                    if (allcolumns[i].ToString().Contains(Cur2) == true && allcolumns[i].ToString().Contains("Projections") == false)
                    {
                        GetCumColumn.Add(allcolumns[i].ToString());
                    }
                }
                // The labels are rebuilt without the "- " prefix and with any trailing '-'
                // removed. These cleaned labels become the column names of the month-wise sales
                // table.
                CumCurMonth1 = strCum[1].ToString().TrimEnd('-');
                strPrevYear = strCum[3].ToString().TrimEnd('-');
                IntCurrMonth1 = strCum[5].ToString().TrimEnd('-'); //current year


                dtsf = dtImport.DefaultView.ToTable(true, GetPrevValueColumn.ToArray());
                dtBeam = dtImport.DefaultView.ToTable(true, GetCurValueColumn.ToArray());
                dtCumValue = dtImport.DefaultView.ToTable(true, GetjanCurValueColumn.ToArray());
                dtsfBeamvalue = dtImport.DefaultView.ToTable(true, GetCumcurValueColumn.ToArray());
                dtCumbeam = dtImport.DefaultView.ToTable(true, GetCumColumn.ToArray());

                // dtlist becomes a two-column list with one row per information column, which
                // DisplayDataOfphInformation renders as "name: value" lines.
                dtlist.Columns.Add("ColumnName");
                dtlist.Columns.Add("ColumnValue");
                dtlist.AcceptChanges();
                string[] gridcolumn = dtInformation.Columns.Cast<DataColumn>().Select(x => x.ColumnName).ToArray();

                DataRow dtrow = dtInformation.Rows[0];
                for (int i = 0; i < gridcolumn.Length; i++)
                {
                    DataRow rowAdd = dtlist.NewRow();
                    rowAdd["ColumnName"] = gridcolumn[i].ToString();
                    rowAdd["ColumnValue"] = dtrow.ItemArray[i].ToString();
                    dtlist.Rows.Add(rowAdd);
                    dtlist.AcceptChanges();
                }

                // The list is put in Session before the reasons row is appended.
                // DisplayDataOfphInformation reads it back from Session rather than from the
                // field.
                Session["dtlist"] = dtlist;

                DataRow dr = dtlist.NewRow();
                dr["ColumnName"] = "Reasons For Wall Bay Installation";
                dr["ColumnValue"] = Reson;
                dtlist.Rows.Add(dr);
                dtlist.AcceptChanges();
                // The information block is rendered only when an asset id was supplied.
                if (string.IsNullOrEmpty(strAssetId) == false) { DisplayDataOfphInformation(); }

                #region monthwise Sale

                // The column names are the five period labels derived above. If two labels come
                // out equal, Columns.Add throws a DuplicateNameException.
                DataTable dtmonthwiseSale = new DataTable();
                dtmonthwiseSale.Columns.Add("Month/Year");
                dtmonthwiseSale.Columns.Add(strPrevYear);
                dtmonthwiseSale.Columns.Add(IntCurrMonth1);
                dtmonthwiseSale.Columns.Add(CumCurMonth1);
                dtmonthwiseSale.Columns.Add(Prev2);
                dtmonthwiseSale.Columns.Add(Cur2);
                dtmonthwiseSale.AcceptChanges();

                // The first data row repeats the column labels. DisplayDataSales renders that row
                // as the header, and DataTableToJson skips it.
                DataRow dtSaleRow = dtmonthwiseSale.NewRow();
                dtSaleRow["Month/Year"] = "Month/Year";
                dtSaleRow[strPrevYear] = strPrevYear;
                dtSaleRow[IntCurrMonth1] = IntCurrMonth1;
                dtSaleRow[CumCurMonth1] = CumCurMonth1;
                dtSaleRow[Prev2] = Prev2;
                dtSaleRow[Cur2] = Cur2;
                dtmonthwiseSale.Rows.Add(dtSaleRow);
                dtmonthwiseSale.AcceptChanges();

                // Row labels are taken by column position in the previous-year table, so that
                // table may have at most 14 columns. Its j-th column becomes the row labelled
                // getMonth[j].
                string[] getMonth = new string[] { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec", "Beam Sales", "Cum Sales(Month)" };

                DataRow drPrev = dtsf.Rows[0];

                DataRow dtrowCum = dtCumValue.Rows[0];
                DataRow drCumCuryear = dtsfBeamvalue.Rows[0];
                DataRow drCumBMSales = dtCumbeam.Rows[0];




                // This adds one row per previous-year column. With 14 columns the table ends with
                // 15 rows: the header copy, twelve months, and the two summary rows.
                for (int j = 0; j < drPrev.ItemArray.Length; j++)
                {
                    DataRow rsales = dtmonthwiseSale.NewRow();
                    rsales["Month/Year"] = getMonth[j].ToString();
                    rsales[strPrevYear] = drPrev.ItemArray[j].ToString();
                    // When the cumulative table has one column or fewer, the cumulative month cell
                    // is left empty for every row.
                    if (dtrowCum.ItemArray.Length > 1)
                    {
                        rsales[CumCurMonth1] = dtrowCum.ItemArray[j].ToString();
                    }
                    else
                    {
                        rsales[CumCurMonth1] = "";
                    }
                    rsales[Prev2] = drCumCuryear.ItemArray[j].ToString();
                    rsales[Cur2] = drCumBMSales.ItemArray[j].ToString();
                    dtmonthwiseSale.Rows.Add(rsales);
                    dtmonthwiseSale.AcceptChanges();
                }

                // Flattens the current-year columns into name/value pairs, so they can be matched
                // to the month-wise rows by label below.
                DataTable dtCurValue = new DataTable();
                dtCurValue.Columns.Add("ColumnName");
                dtCurValue.Columns.Add("ColumnValue");
                dtCurValue.AcceptChanges();
                string[] strcolumncurrvalue = dtBeam.Columns.Cast<DataColumn>().Select(x => x.ColumnName).ToArray();
                DataRow drCurr1 = dtBeam.Rows[0];
                for (int j = 0; j < strcolumncurrvalue.Length; j++)
                {
                    DataRow rsales = dtCurValue.NewRow();
                    rsales["ColumnName"] = strcolumncurrvalue[j].ToString();
                    rsales["ColumnValue"] = drCurr1.ItemArray[j].ToString();
                    dtCurValue.Rows.Add(rsales);
                    dtCurValue.AcceptChanges();
                }
                string CurnameCompare = "CUM" + IntCurrMonth1;
                // Each month-wise row is compared with every current-year column name. When a
                // column name contains the row's label, for example "Jan", that column's value
                // fills the current-year cell. If more than one column matches, the last one wins.
                foreach (DataRow odr in dtmonthwiseSale.Rows)
                {
                    foreach (DataRow cr in dtCurValue.Rows)
                    {
                        if (cr["ColumnName"].ToString().Contains(odr["Month/Year"].ToString()) == true)
                        {
                            odr[IntCurrMonth1] = cr["ColumnValue"].ToString();
                            dtmonthwiseSale.AcceptChanges();
                        }
                        if (cr["ColumnName"].ToString().Contains(CurnameCompare))
                        {
                            if (odr.ItemArray.Contains("Cum Sales"))
                            {
                                odr[IntCurrMonth1] = cr["ColumnValue"].ToString();
                                dtmonthwiseSale.AcceptChanges();
                            }
                        }
                    }
                }


                // createSalesGraph reads this table back from Session to build the chart, so it
                // must be stored before that method runs.
                Session["dtmonthwiseSale"] = dtmonthwiseSale;
                DisplayDataSales(strPrevYear, IntCurrMonth1, CumCurMonth1, Prev2, Cur2);

                #endregion
            }

            else
            {
                // An empty result hides the report section, and the method returns false, so
                // Page_Load builds neither the graph nor the KPI tables.
                lblErrormsg.Text = "Record not found.";
                trgr.Visible = false;
                exp.WriteToLog("Data not return from procedure", null);

            }

        }
        catch (OdbcException ex)
        {
            // Only ODBC failures are caught and logged here. Any other exception leaves this
            // method and propagates to the page.
            flag = false;
            exp.WriteToLog("SelrarenWallBayReport.aspx.cs :PageLoad()", ex.ToString());
        }




        return flag;
    }


    /// <summary>
    /// Renders the month-wise sales table from Session into tblSales. Each source row becomes a
    /// table row whose cells show the label, the PrevYear column, the CurYear column and the text5
    /// column, in that order. Empty values are shown as "-".
    /// </summary>
    private void DisplayDataSales(string PrevYear, string CurYear, string text3, string text4, string text5)
    {
        dtlist = (DataTable)Session["dtmonthwiseSale"];
        if (dtlist != null)
        {
            int count = 0;
            TableRow tr = new TableRow();

            foreach (DataRow dr in dtlist.Rows)
            {
                TableCell cell1 = new TableCell();
                TableCell cell2 = new TableCell();
                TableCell cell3 = new TableCell();
                TableCell cell4 = new TableCell();
                TableCell cell5 = new TableCell();
                Label l1 = new Label();
                Label l2 = new Label();
                // Before the first data row, an extra leading row with four cells is added. It
                // carries fixed captions over the value columns.
                if (count == 0)
                {
                    l2.Text = "9BL";
                    l1.Text = "Growth %";

                    tr.Attributes.Add("colspan", "2");
                    tr.Style.Add("background-color", "#C9E9FC");
                    tr.Cells.Add(cell1);
                    tr.Cells.Add(cell2);
                    tr.Cells.Add(cell3);
                    tr.Cells.Add(cell4);
                    cell2.Controls.Add(l2);
                    cell4.Controls.Add(l1);

                    cell1.Style.Add("border-left", "hidden");
                    cell1.Style.Add("border-top", "hidden");
                    cell1.Style.Add("background-color", "white");
                    cell1.Style.Add("border-color", "white");
                    cell2.Style.Add("text-align", "right");
                    cell2.Style.Add("font-weight", "bold");
                    cell2.Style.Add("font-size", "17px");
                    cell2.Style.Add("font-family", "Calibri");
                    cell2.Style.Add("text-align", "center");
                    cell3.Style.Add("border-right", "1px solid black");

                    cell4.Style.Add("text-align", "right");
                    cell4.Style.Add("font-weight", "bold");
                    cell4.Style.Add("font-size", "17px");
                    cell4.Style.Add("font-family", "Calibri");
                    cell4.Style.Add("text-align", "center");
                }
                tblSales.Rows.Add(tr);

                Label l = new Label();
                l1 = new Label();
                tr = new TableRow();
                cell1 = new TableCell();
                cell2 = new TableCell();
                cell3 = new TableCell();
                cell5 = new TableCell();
                l = new Label();
                Label l3 = new Label();
                l1 = new Label();
                l2 = new Label();
                Label l5 = new Label();


                // Row 0 is the copy of the column labels, so its cells get the header style. All
                // later rows get the data style, centred.
                string crow = dr["Month/Year"].ToString();
                l.Text = crow;
                l.CssClass = "labelData";
                cell1.Controls.Add(l);
                tr.Cells.Add(cell1);
                cell1.CssClass = "tblHeaderstyle";
                string prevYearValue = dr[PrevYear].ToString();
                // An empty cell shows "-" rather than a blank.
                if (!string.IsNullOrEmpty(prevYearValue))
                {
                    l3.Text = prevYearValue;


                }
                else
                {
                    l3.Text = "-";


                }
                l3.CssClass = "labelData";
                cell2.Controls.Add(l3);
                if (count == 0) { cell2.CssClass = "tblHeaderstyle"; }
                else
                {
                    cell2.CssClass = "tblstyle";
                    cell2.Style.Add("text-align", "center");


                }
                tr.Cells.Add(cell2);
                string curryear = dr[CurYear].ToString();
                if (!string.IsNullOrEmpty(curryear))
                {
                    l1.Text = curryear;


                }
                else
                {
                    l1.Text = "-";


                }
                l1.CssClass = "labelData";
                cell3.Controls.Add(l1);
                if (count == 0) { cell3.CssClass = "tblHeaderstyle"; }
                else
                {
                    cell3.CssClass = "tblstyle";
                    cell3.Style.Add("text-align", "center");


                }
                tr.Cells.Add(cell3);
                // The third value cell is read from text5, not from text3 or text4. It uses cell5,
                // while cell4 stays unused for data rows.
                string cumcurrymonth = dr[text5].ToString();
                if (!string.IsNullOrEmpty(cumcurrymonth))
                {

                    l5.Text = cumcurrymonth;


                }
                else
                {
                    l5.Text = "-";


                }
                l5.CssClass = "labelData";
                cell5.Controls.Add(l5);
                if (count == 0) { cell5.CssClass = "tblHeaderstyle"; }
                else
                {
                    cell5.CssClass = "tblstyle";
                    cell5.Style.Add("text-align", "center");


                }
                tr.Cells.Add(cell5);
                tblSales.Rows.Add(tr);


                // count tells the header row (0) apart from all later rows.
                count++;




            }
        }
    }
    /// <summary>
    /// Renders each name/value pair of the information list from Session as one table row. Each row
    /// holds a single cell with the name, followed by ": " and the value.
    /// </summary>
    private void DisplayDataOfphInformation()
    {

        dtlist = (DataTable)Session["dtlist"];

        if (dtlist != null)
        {

            foreach (DataRow dr in dtlist.Rows)
            {
                TableRow tr = new TableRow();
                TableCell cell1 = new TableCell();
                Label l1 = new Label();
                Label l2 = new Label();

                cell1.Style.Add("padding", "0px;");
                string crow = dr["ColumnName"].ToString() + ": ";
                l1.Text = crow;


                l1.CssClass = "label";
                cell1.Controls.Add(l1);
                l2.Text = dr["ColumnValue"].ToString();
                l2.CssClass = "labelData";
                cell1.Controls.Add(l2);



                tr.Cells.Add(cell1);

                tblInformation.Rows.Add(tr);
            }
        }
    }
    /// <summary>
    /// Looks up usermaster by login and by the value PasswordPolicyHelper.MD5Hash returns for the
    /// query-string password. On a match it stores the user id in Session["LoginId"] and fills the
    /// name, type and area fields. Returns false when either key is missing, when no row matches,
    /// or when any exception occurs; exceptions are logged and not rethrown.
    /// </summary>
    private bool IsAuthorizedUser()
    {
        bool flag = false;
        try
        {

            exp.WriteToLog("IsAuthorizedUser", "Start IsAuthorizedUser code");
            string ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"].ToString();


            // This local DataSet hides the ds field, so the login lookup never puts tables into
            // the field DataShow fills later.
            DataSet ds = new DataSet();

            if (Request.QueryString.AllKeys.Contains("userid") && Request.QueryString.AllKeys.Contains("password"))
            {


                // The two '?' placeholders are bound by position: the login first, then the hashed
                // password.
                string SSQL = "select id, Name, type, Areaid from usermaster where Login=? and password=?";

                OdbcDataAdapter authAdapter = new OdbcDataAdapter(SSQL, new OdbcConnection(ConnectionString));
                authAdapter.SelectCommand.Parameters.AddWithValue("@Login", Request.QueryString["userid"].ToString());
                authAdapter.SelectCommand.Parameters.AddWithValue("@Password", PasswordPolicyCL.PasswordPolicyHelper.MD5Hash(Request.QueryString["password"].ToString()));
                authAdapter.Fill(ds);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    // If several rows match, each overwrites the fields and the Session id in
                    // turn, so the last row's values remain.
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        strLoginId = ds.Tables[0].Rows[i]["id"].ToString();
                        Session["LoginId"] = strLoginId;
                        username = ds.Tables[0].Rows[i]["Name"].ToString();
                        usertype = ds.Tables[0].Rows[i]["type"].ToString();
                        userarea = ds.Tables[0].Rows[i]["Areaid"].ToString();
                        flag = true;
                    }

                }
            }
            else
            {
                flag = false;


            }
            exp.WriteToLog("IsAuthorizedUser", "End IsAuthorizedUser code");
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ReportUserAchivementPoints.aspx.cs :IsAuthorizedUser()", ex.ToString());
        }

        return flag;
    }
    /// <summary>
    /// Works out the chart's highlight month and year from AssetAllocatedDate, converts the
    /// month-wise table to chart series text, and registers a startup script that passes that text
    /// to LoadLineChart. It depends on DataShow having already set AssetAllocatedDate and
    /// Session["dtmonthwiseSale"].
    /// </summary>
    protected void createSalesGraph()
    {
        string strJson = string.Empty;
        string strJSonData = string.Empty;
        string allocationDate = AssetAllocatedDate;
        DateTimeFormatInfo dtfi = new DateTimeFormatInfo();
        // The date is parsed with a dd-MM-yyyy short date pattern, then written back in the same
        // pattern with the invariant culture. This gives a fixed day-month-year split on '-'.
        dtfi.ShortDatePattern = @"dd-MM-yyyy";
        DateTime conDate = Convert.ToDateTime(allocationDate.ToString(), dtfi);
        allocationDate = conDate.ToString("dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture);
        string month = "";
        string[] splitlength = allocationDate.Split('-');
        string strLastAllocationDate = string.Empty;
        if (splitlength.Count() > 1)
        {

            // The month is turned into the zero-based two-digit form that ReturnMonth produces.
            // For example, "03" becomes 2 and is padded to "02". strLastAllocationDate is ordered
            // year, month, day.
            int iMonth = Convert.ToInt32(splitlength[1]) - 1;
            month = iMonth.ToString().PadLeft(2, '0');
            strLastAllocationDate = splitlength[2] + ", " + month + ", " + splitlength[0];
        }

        // The table stored by DataShow is passed to DataTableToJson. splitlength[2], the year
        // part, is passed as the highlight year.
        DataTable dtmonthwiseSale = (DataTable)Session["dtmonthwiseSale"];
        strJSonData = DataTableToJson(dtmonthwiseSale);
        strJson = LineGraphJSON(strJSonData, strLastAllocationDate, splitlength[2], month);
        // The series text is embedded in a single-quoted JavaScript string. The chart text uses
        // backticks and double quotes for its own strings, so it never contains a single quote.
        System.Web.UI.ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "LoadLineChart", "LoadLineChart('" + strJson + "');", true);
    }
    /// <summary>
    /// Builds the line chart series from the json data, one line per year; the point of the allocation month is highlighted.
    /// </summary>
    /// <param name="json">Json string</param>
    /// <param name="allocationDate">Max asset allocation date</param>
    /// <param name="year">Allocation year</param>
    /// <param name="month">Allocation month</param>
    /// <returns></returns>
    protected string LineGraphJSON(string json, string allocationDate, string year, string month)
    {
        string dataPoint = string.Empty;
        // Series i takes colour i, so the number of series must stay below the number of entries
        // in this array.
        string[] chartLineColor = new string[] { "Black", "Red", "Green", "Blue", "Chocolate", "BlueViolet", "HotPink", "Indigo", "Teal", "MediumOrchid", "YellowGreen"
                           ,"Violet", "LawnGreen", "Bisque", "LightBlue", "LightCoral", "LightCyan", "LightGoldenRodYellow", "LightGray",
                          "LightGrey", "LightGreen", "LightPink", "LightSalmon", "LightSeaGreen", "LightSkyBlue", "LightSlateGray", "LightSlateGrey",
                          "LightSteelBlue", "LightYellow", "Lime", "LimeGreen", "Linen", "Magenta", "Maroon", "MediumAquaMarine", "MediumBlue",
                          "MediumOrchid", "MediumPurple"
                           ,"Black", "Red", "Green", "Blue", "Chocolate", "BlueViolet", "HotPink", "Indigo", "Teal", "MediumOrchid", "YellowGreen"
                           ,"Violet", "LawnGreen", "Bisque", "LightBlue", "LightCoral", "LightCyan", "LightGoldenRodYellow", "LightGray",
                          "LightGrey", "LightGreen", "LightPink", "LightSalmon", "LightSeaGreen", "LightSkyBlue", "LightSlateGray", "LightSlateGrey",
                          "LightSteelBlue", "LightYellow", "Lime", "LimeGreen", "Linen", "Magenta", "Maroon", "MediumAquaMarine", "MediumBlue",
                          "MediumOrchid", "MediumPurple"
                           }; ;
        string getMonth = string.Empty;

        // The text from DataTableToJson is parsed back into rows with x, y and name columns. The
        // distinct name values, the two year columns, become one series each.
        DataTable dt = JsonStringToDataTable(json);
        DataView dtView = new DataView(dt);
        DataTable dtPolygon = new DataTable();
        dtPolygon = dtView.ToTable(true, "name");

        // Create Data Points for year names
        for (int i = 0; i < dtPolygon.Rows.Count; i++)
        {
            string row = dtPolygon.Rows[i][0].ToString();
            dataPoint = dataPoint + ",{type:`line`,name:`" + dtPolygon.Rows[i][0] + "`,dataPoints:[";
            string tempDataPoint = string.Empty;
            // The filter selects the points of one series. A name containing a single quote would
            // break this filter expression.
            DataRow[] dtRow = dt.Select("name='" + dtPolygon.Rows[i][0] + "'");
            if (dtRow != null)
            {
                string Date = "new Date(" + allocationDate + ")";
                foreach (DataRow dr in dtRow)
                {
                    Date = ReturnDate(dr["x"].ToString(), dr["name"].ToString());
                    getMonth = ReturnMonth(dr["x"].ToString());
                    // A point is given a large green marker when its zero-based month equals the
                    // allocation month and its series name equals the allocation year.
                    if (getMonth == month && year == row)
                    {
                        tempDataPoint = tempDataPoint + ",{ x:" + Date + ", y:" + dr["y"] + ",markerColor:\"green\", markerType:\"circle\",markerSize: 15 }";
                    }
                    else
                    {
                        tempDataPoint = tempDataPoint + ",{ x:" + Date + ", y:" + dr["y"] + " }";
                    }

                }
            }
            if (!string.IsNullOrEmpty(tempDataPoint))
            {
                // Each point and each series is written with a leading comma. The first comma is
                // dropped, and the whole list is wrapped in brackets, giving text such as
                // [{type:`line`,name:`...`,dataPoints:[{ x:..., y:... }],lineColor:`Black`}].
                tempDataPoint = tempDataPoint.Substring(1);
            }
            dataPoint = dataPoint + tempDataPoint + "],lineColor:`" + chartLineColor[i] + "`}";
        }
        if (!string.IsNullOrEmpty(dataPoint))
        {
            dataPoint = "[" + dataPoint.Substring(1) + "]";
        }
        return dataPoint;

    }
    /// <summary>
    /// Maps a three-letter month name, in any case, to a JavaScript Date constructor expression for
    /// the first day of that month. The month argument is zero-based, so "JAN" gives month 00 and
    /// "DEC" gives 11. All expressions use the same fixed year literal. Any other input returns an
    /// empty string.
    /// </summary>
    protected string ReturnDate(string month, string year)
    {
        string Date = "new Date(2018";
        string strMonth = month.ToUpper();
        string MonthName = string.Empty;

        switch (strMonth)
        {
            case "JAN":
                MonthName = Date + ", 00, 01)";
                break;
            case "FEB":
                MonthName = Date + ", 01, 01)";
                break;
            case "MAR":
                MonthName = Date + ", 02, 01)";
                break;
            case "APR":
                MonthName = Date + ", 03, 01)";
                break;
            case "MAY":
                MonthName = Date + ", 04, 01)";
                break;
            case "JUN":
                MonthName = Date + ", 05, 01)";
                break;
            case "JUL":
                MonthName = Date + ", 06, 01)";
                break;
            case "AUG":
                MonthName = Date + ", 07, 01)";
                break;
            case "SEP":
                MonthName = Date + ", 08, 01)";
                break;
            case "OCT":
                MonthName = Date + ", 09, 01)";
                break;
            case "NOV":
                MonthName = Date + ", 10, 01)";
                break;
            case "DEC":
                MonthName = Date + ", 11, 01)";
                break;
        }

        return MonthName;

    }
    /// <summary>
    /// This function convert the normal json to datatable
    /// </summary>
    /// <param name="jsonString">Json string</param>
    /// <returns></returns>
    public DataTable JsonStringToDataTable(string jsonString)
    {
        DataTable dt = new DataTable();
        //strip out bad characters
        jsonString = jsonString.Substring(1, jsonString.Length - 1);

        // Every bracket is removed, and the text is split into objects on "},{". Values must
        // therefore contain none of the characters [ ] { } or a comma, or the pairs would split in
        // the wrong places.
        string[] jsonParts = Regex.Split(jsonString.Replace("[", "").Replace("]", ""), "},{");

        #region "check to see if the data has datatable and remove it if needed"
        List<string> columnNameCollection = new List<string>();
        // Column names are taken from the first object only, because the loop ends with a break.
        // Every later object is expected to have the same keys.
        foreach (string part in jsonParts)
        {
            string[] keyValuePairs = Regex.Split(part.Replace("{", "").Replace("}", ""), ",");
            foreach (string keyValuePair in keyValuePairs)
            {
                try
                {
                    //We use index of ':' because of the way regex works, an array item in
                    //the split won't contain both ,, ie. message": ["blah
                    string colName = string.Empty;


                    // Keys containing "Table" have their quotes, line breaks and spaces stripped,
                    // and their first six characters cut off, before the name is read up to the
                    // colon.
                    if (keyValuePair.Contains("Table"))
                    {
                        colName = keyValuePair.Trim();

                        colName = colName.Replace("\"", "");
                        colName = colName.Replace(Environment.NewLine, "");
                        colName = colName.Replace(" ", "");
                        colName = colName.Substring(6);
                        int indx = colName.IndexOf(":");
                        colName = colName.Substring(0, indx).Replace("\"", "");
                    }
                    else
                    {
                        // The name ends one character before the colon, which drops a closing
                        // quote. For example, "x":Jan has its colon at index 3, so the name is
                        // taken from the first two characters and, once the quotes are removed,
                        // becomes x.
                        int valueStartIndex = keyValuePair.IndexOf(":");
                        colName = keyValuePair.Substring(0, valueStartIndex - 1).Replace("\"", "");
                        
                        colName = colName.Replace(Environment.NewLine, "").Trim();
                    }
                    if (!columnNameCollection.Contains(colName))
                    {
                        columnNameCollection.Add(colName);
                    }
                }
                catch (Exception exc)
                {
                    throw new Exception(string.Format("Error Parsing Column Name : {0}", keyValuePair));
                }
            }
            break;
        }
        foreach (string columnName in columnNameCollection)
        {
            dt.Columns.Add(columnName);
        }

        #endregion

        //parse each part of json into datatable rows
        foreach (string part in jsonParts)
        {
            string[] keyValuePairs = Regex.Split(part.Replace("{", "").Replace("}", ""), ",");
            // Values are placed into the current row by key. Once as many values as there are
            // columns have been stored, the row is added and a new one begun. Errors on single
            // pairs are silently skipped.
            int columnCount = dt.Columns.Count;
            int ci = 0;
            DataRow row = dt.NewRow();

            foreach (string keyValuePair in keyValuePairs)
            {
                try
                {
                    //We use index of ':' because of the way regex works, an array item in
                    //the split won't contain both ,, ie. message": ["blah
                    string colName = string.Empty;
                    string RowValue = string.Empty;


                    if (keyValuePair.Contains("Table"))
                    {
                        colName = keyValuePair.Trim();

                        colName = colName.Replace("\"", "");
                        colName = colName.Replace(Environment.NewLine, "");
                        colName = colName.Replace(" ", "");
                        colName = colName.Substring(6);
                        int indx = colName.IndexOf(":");

                        RowValue = colName.Substring(indx + 1).Replace("\"", "");
                        colName = colName.Substring(0, indx).Replace("\"", "");
                    }
                    else
                    {
                        int valueStartIndex = keyValuePair.IndexOf(":");
                        colName = keyValuePair.Substring(0, valueStartIndex - 1).Replace("\"", "");
                        
                        colName = colName.Replace(Environment.NewLine, "").Trim();
                        RowValue = keyValuePair.Substring(valueStartIndex + 1).Replace("\"", "");
                        RowValue = RowValue.Replace(Environment.NewLine, "").Trim();
                    }

                    row[colName] = RowValue;
                    //Add the new row once all expected columns are present
                    ci++;
                    if (columnCount == ci)
                    {
                        dt.Rows.Add(row);
                        dt.AcceptChanges();
                        ci = 0;
                        row = dt.NewRow();
                    }

                }
                catch (Exception exc)
                {
                }
            }
        }
        return dt;
    }
    /// <summary>
    /// Return the json string of the datatable
    /// </summary>
    /// <param name="dt"></param>
    /// <returns></returns>
    public string DataTableToJson(DataTable dt)
    {
        string strjson = string.Empty;
        // Row 0 (the header copy) and the last two rows are left out. With 15 rows, i runs from 1
        // to 12, so only the twelve month rows are emitted.
        for (int i = 1; i < dt.Rows.Count - 2; i++)
        {
            string countRow = dt.Rows[i][1].ToString();
            if (string.IsNullOrEmpty(countRow))
            {
                countRow = "0";
            }
            // Each row gives two points: column 1 (the previous year) and column 2 (the current
            // year). The x value is the row label, and the series name is the column's name.
            // Values are written without quotes, and an empty y becomes 0.
            strjson = strjson + "[{\"x\":" + dt.Rows[i][0] + ",\"y\":" + countRow + ",\"name\":" + dt.Columns[1].ColumnName + "},";

            countRow = dt.Rows[i][2].ToString();
            if (string.IsNullOrEmpty(countRow))
            {
                countRow = "0";
            }
            strjson = strjson + "{\"x\":" + dt.Rows[i][0] + ",\"y\":" + countRow + ",\"name\":" + dt.Columns[2].ColumnName + "},";
        }
        // The trailing comma is removed. If no rows were emitted, the string is empty and Remove
        // throws ArgumentOutOfRangeException.
        strjson = strjson.Remove(strjson.Length - 1);
        strjson = strjson + "]";

        return strjson;
    }
    /// <summary>
    /// Maps a three-letter month name, in any case, to its zero-based two-digit number. "JAN" gives
    /// "00" and "DEC" gives "11". Any other input returns an empty string. The result is compared
    /// with the month computed in createSalesGraph.
    /// </summary>
    protected string ReturnMonth(string month)
    {
        string strMonth = month.ToUpper();
        string MonthName = string.Empty;

        switch (strMonth)
        {
            case "JAN":
                MonthName = "00";
                break;
            case "FEB":
                MonthName = "01";
                break;
            case "MAR":
                MonthName = "02";
                break;
            case "APR":
                MonthName = "03";
                break;
            case "MAY":
                MonthName = "04";
                break;
            case "JUN":
                MonthName = "05";
                break;
            case "JUL":
                MonthName = "06";
                break;
            case "AUG":
                MonthName = "07";
                break;
            case "SEP":
                MonthName = "08";
                break;
            case "OCT":
                MonthName = "09";
                break;
            case "NOV":
                MonthName = "10";
                break;
            case "DEC":
                MonthName = "11";
                break;
        }

        return MonthName;
    }

    /// <summary>
    /// Runs prOutletWiseKPIReport through SqlClient and renders its first three result sets as HTML
    /// tables in three labels: Effective Coverage, Volume Growth and Premium Contribution. Each
    /// table has one header cell per column and one data cell per item. Any exception, including
    /// fewer than three result sets, is logged and leaves the remaining labels unset.
    /// </summary>
    private void CreateKPIWallReport(string userId, string customerId)
    {
        try
        {
            DataTable dtActualResult = new DataTable();
            DataTable dtActualResultVG = new DataTable();
            DataTable dtActualResultPC = new DataTable();

            
            string connectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];
            // The guard tests the userid and strcustomerId fields, while the call binds the userId
            // and customerId parameters. Page_Load passes those same fields, so the two agree
            // there.
            if (string.IsNullOrEmpty(userid) == false && string.IsNullOrEmpty(strcustomerId) == false)
            {
                using (SqlConnection sqlConnection = new SqlConnection(connectionString))
                {

                    SqlDataAdapter odaResultKPI = new SqlDataAdapter();
                    DataSet ds = new DataSet();
                    // CommandType is StoredProcedure, so the parameters are bound by name. A
                    // timeout of zero lets the procedure run without a time limit.
                    odaResultKPI.SelectCommand = new SqlCommand("prOutletWiseKPIReport", sqlConnection);
                    odaResultKPI.SelectCommand.Parameters.Add(new SqlParameter("@UserId", userId));
                    odaResultKPI.SelectCommand.Parameters.Add(new SqlParameter("@Customerid", customerId));
                    odaResultKPI.SelectCommand.CommandTimeout = 0;
                    odaResultKPI.SelectCommand.CommandType = CommandType.StoredProcedure;
                    odaResultKPI.Fill(ds);

                    dtActualResult = ds.Tables[0];
                    dtActualResultVG = ds.Tables[1];
                    dtActualResultPC = ds.Tables[2];

                    #region "Effective Coverage"

                    // Column names and cell values are joined into the markup exactly as they are,
                    // so any markup characters in the data become part of the page.
                    string strTableEc = "<table style='width:100%;text-align: center;margin-bottom: 2%;'><thead><h5 style='font-size: 17px;font-weight: bold'>Effective Coverage</h5></thead><tr style='font-size: 15px;font-family: calibri'>";
                    //Add the Header row for Table.
                    foreach (DataColumn column in dtActualResult.Columns)
                    {
                        strTableEc += "<th class='tblHeaderstyle'>";
                        strTableEc += column.ColumnName;
                        strTableEc += "</th>";
                    }
                    strTableEc += "</tr>";

                    //Add the Data rows for Table.
                    foreach (DataRow row in dtActualResult.Rows)
                    {
                        strTableEc += "<tr>";
                        for (int i = 0; i < row.ItemArray.Length; i++)
                        {
                            strTableEc += " <td class='tblstyle'>" + row.ItemArray[i] + "</td>";
                        }
                        strTableEc += "</tr>";
                    }
                    strTableEc += "</table>";
                    
                    lblTableEC.Text = strTableEc;

                    exp.WriteToLog("SelrarenWallBayReport.aspx.cs :CreateKPIWallReport()", "Effective Coverage Table created");
                    #endregion

                    #region "Volume Growth"

                    string strTableVG = "<table style='width:100%;text-align: center;margin-bottom: 2%;'><thead><h5 style='font-size: 17px;font-weight: bold'>Volume Growth</h5></thead><tr style='font-size: 15px;font-family: calibri'>";
                    //Add the Header row for Table.
                    foreach (DataColumn column in dtActualResultVG.Columns)
                    {
                        strTableVG += "<th class='tblHeaderstyle'>";
                        strTableVG += column.ColumnName;
                        strTableVG += "</th>";
                    }
                    strTableVG += "</tr>";

                    //Add the Data rows for Table.
                    foreach (DataRow row in dtActualResultVG.Rows)
                    {
                        strTableVG += "<tr>";
                        for (int i = 0; i < row.ItemArray.Length; i++)
                        {
                            strTableVG += " <td class='tblstyle'>" + row.ItemArray[i] + "</td>";
                        }
                        strTableVG += "</tr>";
                    }
                    strTableVG += "</table>";
                    lblTableVG.Text = strTableVG;

                    exp.WriteToLog("SelrarenWallBayReport.aspx.cs :CreateKPIWallReport()", "Volume Growth Table created");
                    #endregion

                    #region "Premium Contribution"

                    string strPC = "<table style='width:100%;text-align: center;margin-bottom: 2%;'><thead><h5 style='font-size: 17px;font-weight: bold'>Premium Contribution</h5></thead><tr style='font-size: 15px;font-family: calibri'>";
                    //Add the Header row for Table.
                    foreach (DataColumn column in dtActualResultPC.Columns)
                    {
                        strPC += "<th class='tblHeaderstyle'>";
                        strPC += column.ColumnName;
                        strPC += "</th>";
                    }
                    strPC += "</tr>";

                    //Add the Data rows for Table.
                    foreach (DataRow row in dtActualResultPC.Rows)
                    {

                        strPC += "<tr>";
                        for (int i = 0; i < row.ItemArray.Length; i++)
                        {
                            strPC += " <td class='tblstyle'>" + row.ItemArray[i] + "</td>";
                        }
                        strPC += "</tr>";
                    }
                    strPC += "</table>";
                    lbltablePC.Text = strPC;

                    exp.WriteToLog("SelrarenWallBayReport.aspx.cs :CreateKPIWallReport()", "premiun Contribution Table created");
                    #endregion
                }

            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelrarenWallBayReport.aspx.cs :CreateKPIWallReport()", ex.ToString());
        }
    }
}

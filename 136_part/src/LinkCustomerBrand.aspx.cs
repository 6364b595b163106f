/*
 * Lets a user pick customers and brands from filterable grids and records each customer–brand
 * pairing in CUSTOMERBRANDLINK. Page_Load opens two ODBC connections on every request and, on the
 * first request only, loads the customer, division, area, licence, octroi, customer class,
 * customer group, brand and subzone grids into one DataSet. Checkbox handlers narrow the grids:
 * subzone and the customer attribute filters call the prFilterCustomer procedure and check every
 * returned customer, while a division change reloads the brands for the chosen distributor.
 * btnGetSelected_Click copies the checked customer and brand ids into Session, and btnUpdate_Click
 * must run after it, because it reads those lists to insert each missing pair. OnUnload closes
 * both connections.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Data.SqlClient;

public partial class LinkCustomerBrand : System.Web.UI.Page
{
    #region Initialization

        /// <summary>
        /// Connection string for the SQL Server connection that GetMyAttendance opens. Page_Load
        /// sets it from configuration on every request.
        /// </summary>
        string connection;
        Order order = new Order();
        /// <summary>
        /// Per-request DataSet that every loader fills, with tables named after the grid they feed
        /// (CUSTOMERMASTER, BRAND, ...). A new page object is built for each request, so a postback
        /// starts with this DataSet empty.
        /// </summary>
        DataSet oDS = new DataSet();
        GenClass cmGen = new GenClass();
        /// <summary>
        /// con serves the first grid loads, the filter queries and the existence check in
        /// btnUpdate_Click. con1 carries only the inserts there, which run while a reader on con is
        /// still open.
        /// </summary>
        private OdbcConnection con, conn, con1, conn1;
        private OdbcDataAdapter da;

        /// <summary>
        /// Selection strings built from checked rows by joining ids with commas. Each postback
        /// starts with them null, and the handlers read null as "nothing checked".
        /// </summary>
        public String strCustomer, strArea, strDivision, strBranch, strLicense, strSalesman, strOctroi, strBrand,
            strCustomerClass, strItemType, strItemClass, strFlavour,strItemSize,strCustomerGroup,strItemGroup,strSubZone;
        public string strPageName;
        public string filename;
        /// <summary>
        /// Scratch reference that every row loop reuses for the current row's TextBox. Its Text
        /// supplies the id that goes into Session and SQL, while the row CheckBox's Text supplies
        /// the name shown in the summary boxes.
        /// </summary>
        TextBox txtBox;

    #endregion

    #region Page Events

        protected void Page_Load(object sender, EventArgs e)
        {
            // connection is the SQL Server string; str is the ODBC string and is trimmed before
            // use.
            connection = ConfigurationSettings.AppSettings["SqlConnectionString"];
            string str = ConfigurationSettings.AppSettings["ConnectionString"];
            // Both connections are opened on every request, postbacks included, because the event
            // handlers below use con and con1 without opening them. OnUnload closes them.
            con = new OdbcConnection(str.Trim());
            con.Open();
            con1 = new OdbcConnection(str.Trim());
            con1.Open();
            // On postbacks none of the loading below runs, so no grid is reloaded here.
            if (!Page.IsPostBack)
            {
                #region Blank Selected Values

                    // Only some selection strings are set to empty here, and only on the first
                    // request. On postbacks all of them start as null.
                    strCustomer = "";
                    strArea = "";
                    strDivision = "";
                    strBranch = "";
                    strLicense = "";
                    strSalesman = "";
                    strOctroi = "";
                    // Captions come from cmGen.getLabelName, keyed by entity name.
                    lblCity.Text = cmGen.getLabelName("SUBZONE");
                    lblArea.Text = cmGen.getLabelName("AREA");
                    lblBrand.Text = cmGen.getLabelName("BRAND");
                    lblCustomer.Text = cmGen.getLabelName("PARTY");
                    lblCustomerClass.Text = cmGen.getLabelName("CUSTOMERCLASS");
                    lblCustomerGroup.Text = cmGen.getLabelName("CUSTOMERGROUP");
                    lblDivision.Text = cmGen.getLabelName("DIVISION");
                    lblLicense.Text = cmGen.getLabelName("LICENCETYPE");
                    lblOctriZone.Text = cmGen.getLabelName("OCTROIZONE");
                    lblDistributor.Text = cmGen.getLabelName("DISTRIBUTOR");
                    // Each "All" caption drops the last two characters of its label, so a label
                    // "Area :" would give "All Area". A label shorter than two characters would
                    // make Substring throw.
                    chkAllcities.Text = "All " + lblCity.Text.Substring(0,lblCity.Text.Length-2);
                    chAllArea.Text = "All " + lblArea.Text.Substring(0, lblArea.Text.Length - 2);
                    chkAllBrand.Text = "All " + lblBrand.Text.Substring(0, lblBrand.Text.Length - 2);
                    chkAllCustomer.Text = "All " + lblCustomer.Text.Substring(0, lblCustomer.Text.Length - 2);
                    chkAllCustClass.Text = "All " + lblCustomerClass.Text.Substring(0, lblCustomerClass.Text.Length - 2);
                    chkAllCustGroup.Text = "All " + lblCustomerGroup.Text.Substring(0, lblCustomerGroup.Text.Length - 2);
                    chkAllDivision.Text = "All " + lblDivision.Text.Substring(0, lblDivision.Text.Length - 2);
                    chkAllLICType.Text = "All " + lblLicense.Text.Substring(0, lblLicense.Text.Length - 2);
                    chkAllOctroi.Text = "All " + lblOctriZone.Text.Substring(0, lblOctriZone.Text.Length - 2);

                #endregion

                // Distributor list. Its SelectedValue later limits the brand and customer filters
                // to that distributor.
                ddlDistributor.DataSource = order.FillDropDown(@"select distributorid as id,distributor as name from pdistributor order by distributor");
                ddlDistributor.DataTextField = "Name";
                ddlDistributor.DataValueField = "Id";
                ddlDistributor.DataBind();
                
                #region Customer
                
                    string strSql = "";
                    // Lists only customers returned by fnGetCustomersOnly for the login whose area
                    // appears under one of the user's mapped areas, matched by substring within
                    // AreaParentId. Inactive customers get " (CLOSED)" appended to their name.
                    strSql = @"select customerid as id, CASE WHEN isActive = 1 then RTRIM(PARTY) when isActive = 0 then RTRIM(PARTY) + ' (CLOSED)' end as name from pcustomer,(select distinct customerid as CustId from fnGetCustomersOnly("
                   + "?)) as Customers,(select areaid from AreaParentList,(select UserAreaId from UserAreaMapping where UserId = ?" 
                    + " ) as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%') as AreaParentList where pcustomer.CustomerId = Customers.CustId and PCustomer.AREAID = AreaParentList.Areaid ";
                    da = new OdbcDataAdapter(strSql, con);
                    // ODBC binds '?' markers by position, not by name, so these two values fill
                    // the function argument and then the UserId, in that order. Both come from
                    // Session["LoginId"]; an absent value becomes an empty string through
                    // Convert.ToString.
                    da.SelectCommand.Parameters.AddWithValue("@LoginId", Convert.ToString(Session["LoginId"]));
                    da.SelectCommand.Parameters.AddWithValue("@UserId", Convert.ToString(Session["LoginId"]));
                    // A CommandTimeout of 0 means no time limit; every query on this page uses it.
                    da.SelectCommand.CommandTimeout = 0;
                    da.Fill(oDS, "CUSTOMERMASTER");
                    // The sort is set on DefaultView, which a bound DataTable exposes, so the grid
                    // lists customers by name.
                    oDS.Tables["CUSTOMERMASTER"].DefaultView.Sort = "name";
                    da.Dispose();
                    // con is closed after each load and reopened by the next region.
                    con.Close();
                    grdCustomer.DataSource = oDS.Tables["CUSTOMERMASTER"];
                    grdCustomer.DataBind();
                
                #endregion

                #region Division
                
                    con.Open();
                    strSql = "";
                    // Divisions are the distinct values in PITEM.
                    strSql = @"SELECT DISTINCT DIVISIONID AS ID,DIVISION AS NAME FROM PITEM ORDER BY NAME";
                    da = new OdbcDataAdapter(strSql, con);
                    da.SelectCommand.CommandTimeout = 0;
                    da.Fill(oDS, "DIVISION");
                    da.Dispose();
                    con.Close();
                    grdDivision.DataSource = oDS.Tables["DIVISION"];
                    grdDivision.DataBind();
                
                #endregion

                #region Area

                    con.Open();
                    strSql = "";
                    // Areas, licences, octroi zones, customer classes and customer groups are all
                    // distinct values read from PCUSTOMER. Unlike the customer list, none of them
                    // is filtered by user or distributor.
                    strSql = @"SELECT DISTINCT AREAID AS ID,AREA AS NAME FROM PCUSTOMER ORDER BY NAME";
                    da = new OdbcDataAdapter(strSql, con);
                    da.SelectCommand.CommandTimeout = 0;                    
                    da.Fill(oDS, "AREA");
                    da.Dispose();
                    con.Close();
                    grdArea.DataSource = oDS.Tables["AREA"];
                    grdArea.DataBind();

                #endregion

                #region License

                    con.Open();
                    strSql = "";
                    strSql = @"SELECT DISTINCT LICENCETYPEID AS ID,LICENCETYPE AS NAME FROM PCUSTOMER ORDER BY NAME";
                    da = new OdbcDataAdapter(strSql, con);
                    da.SelectCommand.CommandTimeout = 0;
                    da.Fill(oDS, "LICENSE");
                    da.Dispose();
                    con.Close();
                    grdLicense.DataSource = oDS.Tables["LICENSE"];
                    grdLicense.DataBind();

                #endregion

                #region Octroi

                    con.Open();
                    strSql = "";
                    strSql = @"SELECT DISTINCT OCTROIZONEID AS ID,OCTROIZONE AS NAME FROM PCUSTOMER ORDER BY NAME";
                    da = new OdbcDataAdapter(strSql, con);
                    da.SelectCommand.CommandTimeout = 0;
                    da.Fill(oDS, "OCTROIZONE");
                    da.Dispose();
                    con.Close();
                    grdOctroi.DataSource = oDS.Tables["OCTROIZONE"];
                    grdOctroi.DataBind();
                
                #endregion

                #region Customer Class

                    con.Open();
                    strSql = "";
                    strSql = @"SELECT DISTINCT CUSTOMERCLASSID AS ID,CUSTOMERCLASS AS NAME FROM PCUSTOMER ORDER BY NAME";
                    da = new OdbcDataAdapter(strSql, con);
                    da.SelectCommand.CommandTimeout = 0;
                    da.Fill(oDS, "CUSTOMERCLASS");
                    da.Dispose();
                    con.Close();
                    grdCustomerClass.DataSource = oDS.Tables["CUSTOMERCLASS"];
                    grdCustomerClass.DataBind();

                #endregion

                #region Customer Group

                    con.Open();
                    strSql = "";
                    strSql = @"SELECT DISTINCT CUSTOMERGROUPID AS ID,CUSTOMERGROUP AS NAME FROM PCUSTOMER ORDER BY NAME"; ;
                    da = new OdbcDataAdapter(strSql, con);
                    da.SelectCommand.CommandTimeout = 0;
                    da.Fill(oDS, "CUSTOMERGROUP");
                    da.Dispose();
                    con.Close();
                    grdCustomerGroup.DataSource = oDS.Tables["CUSTOMERGROUP"];
                    grdCustomerGroup.DataBind();

                #endregion

                #region Brand

                    con.Open();
                    strSql = "";
                    // The first brand list holds every brand in PITEM.
                    // chkboxDivision_CheckedChanged later replaces it with a list limited to the
                    // distributor.
                    strSql = @"SELECT DISTINCT BRANDID AS ID,BRAND AS NAME FROM PITEM ORDER BY NAME";
                    da = new OdbcDataAdapter(strSql, con);
                    da.SelectCommand.CommandTimeout = 0;
                    da.Fill(oDS, "BRAND");
                    da.Dispose();
                    con.Close();
                    grdBrand.DataSource = oDS.Tables["BRAND"];
                    grdBrand.DataBind();

                #endregion

                #region Subzone

                    con.Open();
                    strSql = "";
                    // Subzones are the AREA entries of SUBGROUPMASTER whose id sits at one fixed
                    // level of AREATREE. Their ids feed the subzone filters.
                    strSql = @"Select Id,Name FROM SUBGROUPMASTER WHERE GroupId = 'AREA' and id in (select AreaId from AREATREE where levelid='0000000004') ORDER BY Name";
                    da = new OdbcDataAdapter(strSql, con);
                    da.SelectCommand.CommandTimeout = 0;
                    da.Fill(oDS, "SUBGROUP");
                    da.Dispose();
                    con.Close();
                    grdSubzone.DataSource = oDS.Tables["SUBGROUP"];
                    grdSubzone.DataBind();

                #endregion

            }

        }

        protected override void OnUnload(EventArgs e)
        {
            // Closes both connections opened in Page_Load, whichever handler ran. The null checks
            // cover a request where Page_Load failed before creating them.
            base.OnUnload(e);
            if (con != null)
            {
                con.Close();
            }
            if (con1 != null)
            {
                con1.Close();
            }
        }

    #endregion

    #region Other Events

        /// <summary>
        /// Execute The Given Command And Return Whether Any Row Was Affected
        /// </summary>
        /// <param name="strSP">Stored Procedure</param>
        /// <returns>Bool Value</returns>
        public Boolean GetMyAttendance(string strSP)
        {
            // Uses the SQL Server connection string, not the ODBC connections used everywhere else
            // on the page.
            SqlConnection myConnection = new SqlConnection(connection);
            myConnection.Open();
            SqlCommand myCommand = new SqlCommand(strSP, myConnection);
            myCommand.CommandTimeout = 0;
            // The result is true only when ExecuteNonQuery reports at least one affected row. A
            // statement that affects nothing, or for which the count is -1 (such as a SELECT),
            // gives false.
            int n = myCommand.ExecuteNonQuery();
            myConnection.Close();
            if (n > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Cancel Button And Redirect To Home
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnCancel_Click(object sender, EventArgs e)
        {
            // Leaves without saving. Session lists stored by btnGetSelected_Click stay in place.
            Response.Redirect("Home.aspx");
        }

        /// <summary>
        /// Get Selected Record
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnGetSelected_Click(object sender, EventArgs e)
        {
            // Clears both summary boxes, then rebuilds them and the Session entries from the rows
            // checked now. btnUpdate_Click reads the CustomerList and BrandList stored at the end.
            txtLstCustomer.Text = ""; //Customer
            txtLstBrand.Text = ""; //Brand
            List<string> strCustomerList = new List<string>();
            List<string> strBrandList = new List<string>();

            //Customer
            foreach (GridViewRow row in grdCustomer.Rows)
            {
                CheckBox chkBox = (CheckBox)row.FindControl("chkbox");
                txtBox = (TextBox)row.FindControl("txtCustomer");
                if (chkBox.Checked)
                {
                    txtLstCustomer.Text = txtLstCustomer.Text + chkBox.Text.Trim() + ",";
                    // strCustomer starts null on a postback, and null plus a string gives just
                    // that string. Two checked ids C1 and C2 therefore build "'C1','C2',", and the
                    // trailing comma is cut below.
                    strCustomer += "'" + txtBox.Text + "',";
                    strCustomerList.Add(txtBox.Text); //Get Independent Value
                }
            }

            // strCustomer stays null when no row is checked, so this test means "at least one
            // checked". Substring then drops the last comma, turning "'C1','C2'," into
            // "'C1','C2'".
            if (strCustomer != null)
            {
                strCustomer = strCustomer.Substring(0, strCustomer.Length - 1);
                Session.Add("strCustomer",strCustomer);
            }
            else
            {
                // With nothing checked, the stored value is a quoted single space, not an empty
                // string.
                Session.Add("strCustomer", "'" + " " + "'");
            }

            //Brand
            foreach (GridViewRow row in grdBrand.Rows)
            {
                CheckBox chkBox = (CheckBox)row.FindControl("chkboxBrand");
                txtBox = (TextBox)row.FindControl("txtBrand");
                if (chkBox.Checked)
                {
                    txtLstBrand.Text = txtLstBrand.Text + chkBox.Text.Trim() + ",";
                    // Built the same way as the customer string, with the same comma trimming and
                    // the same quoted-space value when no brand is checked.
                    strBrand += "'" + txtBox.Text + "',";
                    strBrandList.Add(txtBox.Text); //Get Independent Value
                }
            }

            if (strBrand != null)
            {
                strBrand = strBrand.Substring(0, strBrand.Length - 1);
                Session.Add("strBrand", strBrand);
            }
            else
            {
                Session.Add("strBrand", "'" + " " + "'");
            }

            // Session.Add overwrites existing entries with the same name, so each click replaces
            // the earlier selection. An empty list is stored when nothing is checked.
            Session.Add("CustomerList", strCustomerList);
            Session.Add("BrandList", strBrandList);

            lblErrorMsg.Text = "";
        }

        /// <summary>
        /// Reset Button And All Values Shold Be Blank.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnReset_Click(object sender, EventArgs e)
        {
            //Subzone
            foreach (GridViewRow row in grdSubzone.Rows)
            {
                // Unchecks every row checkbox in each grid. The grids keep their rows, the "All"
                // header checkboxes keep their state, and the Session entries from
                // btnGetSelected_Click are left as they were.
                CheckBox chkBox = (CheckBox)row.FindControl("chkboxSubzone");
                if (chkBox.Checked)
                {
                    chkBox.Checked = false;
                }
            }

            //Customer
            foreach (GridViewRow row in grdCustomer.Rows)
            {
                CheckBox chkBox = (CheckBox)row.FindControl("chkbox");                
                if (chkBox.Checked)
                {
                    chkBox.Checked = false;
                }
            }

            //Area
            foreach (GridViewRow row in grdArea.Rows)
            {
                CheckBox chkBox = (CheckBox)row.FindControl("chkboxArea");
                if (chkBox.Checked)
                {
                    chkBox.Checked = false;
                }
            }

            //Brand
            foreach (GridViewRow row in grdBrand.Rows)
            {
                CheckBox chkBox = (CheckBox)row.FindControl("chkboxBrand");
                if (chkBox.Checked)
                {
                    chkBox.Checked = false;
                }
            }

            //Customer Class
            foreach (GridViewRow row in grdCustomerClass.Rows)
            {
                CheckBox chkBox = (CheckBox)row.FindControl("chkboxCustomerClass");
                if (chkBox.Checked)
                {
                    chkBox.Checked = false;
                }
            }

            //Customer Group
            foreach (GridViewRow row in grdCustomerGroup.Rows)
            {
                CheckBox chkBox = (CheckBox)row.FindControl("chkboxCustomerGroup");
                if (chkBox.Checked)
                {
                    chkBox.Checked = false;
                }
            }

            //Division
            foreach (GridViewRow row in grdDivision.Rows)
            {
                CheckBox chkBox = (CheckBox)row.FindControl("chkboxDivision");
                if (chkBox.Checked)
                {
                    chkBox.Checked = false;
                }
            }

            //License
            foreach (GridViewRow row in grdLicense.Rows)
            {
                CheckBox chkBox = (CheckBox)row.FindControl("chkboxLicense");
                if (chkBox.Checked)
                {
                    chkBox.Checked = false;
                }
            }

            //Octroi Zone
            foreach (GridViewRow row in grdOctroi.Rows)
            {
                CheckBox chkBox = (CheckBox)row.FindControl("chkboxOctroi");
                if (chkBox.Checked)
                {
                    chkBox.Checked = false;
                }
            }

            //Brand
            foreach (GridViewRow row in grdBrand.Rows)
            {
                CheckBox chkBox = (CheckBox)row.FindControl("chkboxBrand");
                if (chkBox.Checked)
                {
                    chkBox.Checked = false;
                }
            }

            //Customer
            txtLstCustomer.Text = "";

            //Brand
            txtLstBrand.Text = "";
        }

        /// <summary>
        /// Update Button. Will Get All Selected Values, And Update Into Database
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnUpdate_Click(object sender, EventArgs e)
        {
            // The guard reads the summary boxes that btnGetSelected_Click fills, not the grids.
            // Boxes checked after the last Get Selected click are therefore not saved.
            if (txtLstCustomer.Text != ""  && txtLstBrand.Text != "")
            {
                OdbcDataReader dr;
                List<string> customerList = new List<string>();
                // These lists come from Session as stored by btnGetSelected_Click. If that button
                // was never clicked in this session, the cast gives null and Count below throws.
                customerList = (List<string>)Session["CustomerList"];

                List<string> brandList = new List<string>();
                brandList = (List<string>)Session["BrandList"];

                //Filter By Customer Wise And Inside Brand
                for (int i = 0; i < customerList.Count; i++)
                {

                    for (int j = 0; j < brandList.Count; j++)
                    {
                        
                        // The lookup runs on con, which Page_Load left open for this postback.
                        OdbcCommand selQry = new OdbcCommand("select * from CUSTOMERBRANDLINK where CustomerId=? and  BrandId=?", con);
                        selQry.Parameters.AddWithValue("@CustomerId", customerList[i].ToString());
                        selQry.Parameters.AddWithValue("@BrandId", brandList[j].ToString());
                        dr = selQry.ExecuteReader();
                        if (!dr.HasRows)
                        {
                            // The insert uses con1 while the reader on con is still open. Values
                            // are given by position, so they fill the table's first two columns as
                            // customer, then brand.
                            OdbcCommand insQry = new OdbcCommand(@"insert into CUSTOMERBRANDLINK values (?,?)", con1);
                            insQry.Parameters.AddWithValue("@CustomerId", customerList[i].ToString());
                            insQry.Parameters.AddWithValue("@BrandId", brandList[j].ToString());
                            insQry.ExecuteNonQuery();
                        }
                        // The reader is closed before the next ExecuteReader on the same
                        // connection, and con1 is closed and reopened after each pair.
                        dr.Close();
                        con1.Close();
                        con1.Open();
                        
                    }
                    
                }
            }
            else
            {
                // Shown when either summary box is empty. Nothing is written.
                lblErrorMsg.Text = "Select Customer And Brand";
            }

        }


        /// <summary>
        /// Dynamically Select Selected Area Record And Based On Selected Area Record. And Fetch Customer.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void chkboxArea_CheckedChanged(object sender, EventArgs e)
        {
            // An area change reruns the whole attribute filter through AutoGetSelected, which
            // reads every filter grid, not only the area grid.
            AutoGetSelected();
        }

        /// <summary>
        /// Dynamically Select Selected Division Record And Based On Selected Division Record. And Fetch Brand.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void chkboxDivision_CheckedChanged(object sender, EventArgs e)
        {
            // Collects the ids of checked divisions.
            List<string> divisionList = new List<string>();
            foreach (GridViewRow row in grdDivision.Rows)
            {
                CheckBox chkBox = (CheckBox)row.FindControl("chkboxDivision");
                txtBox = (TextBox)row.FindControl("txtDivision");
                if (chkBox.Checked)
                {
                    divisionList.Add(txtBox.Text);
                }
            }

            // With no division checked, the brand grid is emptied, not reset to the full list.
            if (divisionList.Count > 0)
            {
                OdbcCommand cmd = new OdbcCommand();
                cmd.Connection = con;
                string strSql = "";
                // AddListParameters adds the division values before the distributor value,
                // matching the order of the '?' markers in the text. Divisions D1 and D2 give "in
                // (?,?)" with @p0 and @p1, and the distributor becomes the third parameter. Brands
                // are limited to items under those divisions in BRANCHDIVISIONITEM that are linked
                // to the distributor in itemlink.
                strSql = @"Select distinct brandid as Id,brand as Name FROM pitem WHERE itemid in (select distinct itemid from BRANCHDIVISIONITEM where divisionid in (" + AddListParameters(cmd, divisionList) + ")) and itemid in (select targetid from itemlink where distributorid=?) ORDER BY Name";
                cmd.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue);
                cmd.CommandText = strSql;
                da = new OdbcDataAdapter(cmd);
                da.SelectCommand.CommandTimeout = 0;
                da.Fill(oDS, "BRAND");
                da.Dispose();
                grdBrand.DataSource = oDS.Tables["BRAND"];
                grdBrand.DataBind();

                // Every returned brand is checked.
                foreach (GridViewRow row in grdBrand.Rows)
                {
                    CheckBox chkBox = (CheckBox)row.FindControl("chkboxBrand");
                    chkBox.Checked = true;
                }

            }
            else
            {
                grdBrand.DataSource = null;
                grdBrand.DataBind();
            }

        }

        
        /// <summary>
        /// Dynamically Select Selected Subzone Record And Based On Selected Subzone Record. And Fetch Customer, Area, License,Octroi Zone, Customer Class, Customer Group
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void chkboxSubzone_CheckedChanged(object sender, EventArgs e)
        {
            string strSql = "";

            string strSubzoneDy = ""; //Subzone            
            foreach (GridViewRow row in grdSubzone.Rows)
            {
                CheckBox chkBox = (CheckBox)row.FindControl("chkboxSubzone");
                txtBox = (TextBox)row.FindControl("txtSubzone");
                if (chkBox.Checked)
                {
                    // Subzone ids are joined without quotes, so S1 and S2 give "S1,S2," and then
                    // "S1,S2" after the trim.
                    strSubzoneDy = strSubzoneDy + txtBox.Text + ",";
                }
            }
            if (strSubzoneDy != "")
            {
                strSubzoneDy = strSubzoneDy.Substring(0, strSubzoneDy.Length - 1);
            }

            // prFilterCustomer gets nine arguments here: the subzone list, '1', six empty strings
            // and the distributor id. AutoGetSelected passes '' as the second argument instead of
            // '1'.
            strSql = @"set QUOTED_IDENTIFIER OFF exec prFilterCustomer ?,'1','','','','','','',?";
            da = new OdbcDataAdapter(strSql, con);
            // An empty string is passed when no subzone is checked.
            da.SelectCommand.Parameters.AddWithValue("@SubZone", strSubzoneDy);
            da.SelectCommand.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue);
            da.SelectCommand.CommandTimeout = 0;
            // Fill without a table name adds one table per result set (Table, Table1, ...). oDS
            // starts empty on this postback, so its table count equals the number of result sets
            // returned.
            da.Fill(oDS);
            da.Dispose();

            // The grids are rebound only when exactly six result sets come back, taken by
            // position: area, licence, octroi zone, customer class, customer group, customers. Any
            // other count leaves every grid as it was.
            if (oDS.Tables.Count == 6)
            {

                grdArea.DataSource = oDS.Tables[0];
                grdArea.DataBind();

                grdLicense.DataSource = oDS.Tables[1];
                grdLicense.DataBind();

                grdOctroi.DataSource = oDS.Tables[2];
                grdOctroi.DataBind();

                grdCustomerClass.DataSource = oDS.Tables[3];
                grdCustomerClass.DataBind();

                grdCustomerGroup.DataSource = oDS.Tables[4];
                grdCustomerGroup.DataBind();

                grdCustomer.DataSource = oDS.Tables[5];
                grdCustomer.DataBind();

                // Every returned customer is checked.
                checkAllCustomer();

            }
        }

        /// <summary>
        /// Dynamically Select Selected License Record And Based On Selected License Record. And Fetch Customer.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void chkboxLicense_CheckedChanged(object sender, EventArgs e)
        {
            AutoGetSelected();
        }

        /// <summary>
        /// Dynamically Select Selected Customer Group Record And Based On Selected Customer Group Record. And Fetch Customer.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void chkboxCustomerGroup_CheckedChanged(object sender, EventArgs e)
        {
           AutoGetSelected();
        }

        /// <summary>
        /// Dynamically Select Selected Customer Class Record And Based On Selected Customer Class Record. And Fetch Customer.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void chkboxCustomerClass_CheckedChanged(object sender, EventArgs e)
        {
            AutoGetSelected();
        }

        /// <summary>
        /// Dynamically Select Selected Octroi Zone Record And Based On Selected Octroi Zone Record. And Fetch Customer.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void chkboxOctroi_CheckedChanged(object sender, EventArgs e)
        {
            AutoGetSelected();
        }

        /// <summary>
        /// Fetch Customers Matching All Selected Filters And Check Them
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnAutoGetSelected_Click(object sender, EventArgs e)
        {
            // Each list collects the ids of checked rows in its grid.
            List<string> areaList = new List<string>();
            List<string> subzoneList = new List<string>();
            List<string> licenseList = new List<string>();
            List<string> customerGroupList = new List<string>();
            List<string> customerClassList = new List<string>();
            List<string> octroiList = new List<string>();

            foreach (GridViewRow row in grdArea.Rows)
            {
                CheckBox chkBox = (CheckBox)row.FindControl("chkboxArea");
                txtBox = (TextBox)row.FindControl("txtArea");
                if (chkBox.Checked)
                {
                    areaList.Add(txtBox.Text);
                }
            }

            foreach (GridViewRow row in grdSubzone.Rows) //Subzone
            {
                CheckBox chkBox = (CheckBox)row.FindControl("chkboxSubzone");
                txtBox = (TextBox)row.FindControl("txtSubzone");
                if (chkBox.Checked)
                {
                    subzoneList.Add(txtBox.Text);
                }
            }

            foreach (GridViewRow row in grdLicense.Rows)
            {
                CheckBox chkBox = (CheckBox)row.FindControl("chkboxLicense");
                txtBox = (TextBox)row.FindControl("txtLicense");
                if (chkBox.Checked)
                {
                    licenseList.Add(txtBox.Text);
                }
            }

            foreach (GridViewRow row in grdCustomerGroup.Rows)
            {
                CheckBox chkBox = (CheckBox)row.FindControl("chkboxCustomerGroup");
                txtBox = (TextBox)row.FindControl("txtCustGroup");
                if (chkBox.Checked)
                {
                    customerGroupList.Add(txtBox.Text);
                }
            }

            foreach (GridViewRow row in grdCustomerClass.Rows)
            {
                CheckBox chkBox = (CheckBox)row.FindControl("chkboxCustomerClass");
                txtBox = (TextBox)row.FindControl("txtCustClass");
                if (chkBox.Checked)
                {
                    customerClassList.Add(txtBox.Text);
                }
            }

            foreach (GridViewRow row in grdOctroi.Rows)
            {
                CheckBox chkBox = (CheckBox)row.FindControl("chkboxOctroi");
                txtBox = (TextBox)row.FindControl("txtOctroi");
                if (chkBox.Checked)
                {
                    octroiList.Add(txtBox.Text);
                }
            }

            OdbcCommand cmd = new OdbcCommand();
            cmd.Connection = con;
            string strSql = "";
            // The WHERE clause is built from fragments that each end in "and". The distributor
            // clause added last closes the chain, so the query stays valid with any set of
            // filters, including none.
            strSql = "select distinct customerid as id,party as name from pcustomer where ";

            // strCustomer is placed into the text as it stands. On a postback it is null unless
            // set earlier in the same request.
            if (strCustomer != null)
            {
                strSql = strSql + " Customerid in (" + strCustomer + ") and ";
            }

            if (areaList.Count > 0)
            {
                // AddListParameters must be called in the same order the fragments are appended,
                // because the driver matches values to '?' markers by position.
                strSql = strSql + " areaid in (" + AddListParameters(cmd, areaList) + ") and";
            }

            if (subzoneList.Count > 0) {
                List<string> subzoneQueries = new List<string>();
                foreach (string subzone in subzoneList)
                {
                    // Each subzone adds its own subquery with one marker, and the subqueries are
                    // joined by union. With two subzones, a customer qualifies if its area's
                    // AreaParentId contains either id.
                    subzoneQueries.Add("SELECT AreaId FROM AreaParentList where AreaParentId like ('%' + ? + '%')");
                    cmd.Parameters.AddWithValue("@p" + cmd.Parameters.Count, subzone);
                }
                strSql = strSql + " areaid in (" + string.Join(" union ", subzoneQueries) + ") and"; 
            }

            if (licenseList.Count > 0)
            {
                strSql = strSql + " licencetypeid in (" + AddListParameters(cmd, licenseList) + ") and";
            }

            if (customerClassList.Count > 0)
            {
                strSql = strSql + " CustomerClassId in (" + AddListParameters(cmd, customerClassList) + ") and";
            }

            if (customerGroupList.Count > 0)
            {
                strSql = strSql + " CustomerGroupId in (" + AddListParameters(cmd, customerGroupList) + ") and";
            }

            if (octroiList.Count > 0)
            {
                strSql = strSql + " OctroiZoneId in (" + AddListParameters(cmd, octroiList) + ") and";
            }
            
            // The distributor parameter is added last, matching the final marker.
            strSql = strSql + " customerid in (select targetid from customerlink where distributorid=?) order by  party";
            cmd.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue);
            cmd.CommandText = strSql;
            da = new OdbcDataAdapter(cmd);
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(oDS, "CUSTOMERMASTER");
            da.Dispose();
            
            grdCustomer.DataSource = oDS.Tables["CUSTOMERMASTER"];
            grdCustomer.DataBind();

            // Every matching customer comes back checked.
            foreach (GridViewRow row in grdCustomer.Rows)
            {
                CheckBox chkBox = (CheckBox)row.FindControl("chkbox");
                chkBox.Checked = true;
            }
        }

        protected void btnSelectedRecord_Click(object sender, EventArgs e)
        {

        }

    #endregion

    #region Function

        /// <summary>
        /// If Any Checkbox is checked Then Get Those Selected Values And Fetch Records
        /// </summary>
        protected void AutoGetSelected()
        {
            // Unlike btnAutoGetSelected_Click, this builds comma-joined strings in the page fields
            // and passes each one to prFilterCustomer as a single argument.
            foreach (GridViewRow row in grdArea.Rows)
            {
                CheckBox chkBox = (CheckBox)row.FindControl("chkboxArea");
                txtBox = (TextBox)row.FindControl("txtArea");
                if (chkBox.Checked)
                {
                    // Area ids are quoted one by one, so A1 and A2 give "'A1','A2'" once the
                    // trailing comma is cut. Subzone ids below are left unquoted.
                    strArea = strArea + "'" + txtBox.Text + "',";
                }
            }
            // The field is still null when nothing was checked, because it starts null on the
            // postback, so only a built list is trimmed. If it were an empty string, Substring
            // would throw.
            if (strArea != null)
            {
                strArea = strArea.Substring(0, strArea.Length - 1);

            }

            foreach (GridViewRow row in grdSubzone.Rows) //Subzone
            {
                CheckBox chkBox = (CheckBox)row.FindControl("chkboxSubzone");
                txtBox = (TextBox)row.FindControl("txtSubzone");
                if (chkBox.Checked)
                {
                    strSubZone = strSubZone + txtBox.Text + ",";
                }
            }
            if (strSubZone != null)
            {
                strSubZone = strSubZone.Substring(0, strSubZone.Length - 1);

            }

            foreach (GridViewRow row in grdLicense.Rows)
            {
                CheckBox chkBox = (CheckBox)row.FindControl("chkboxLicense");
                txtBox = (TextBox)row.FindControl("txtLicense");
                if (chkBox.Checked)
                {
                    strLicense = strLicense + "'" + txtBox.Text + "',";
                }
            }
            if (strLicense != null)
            {
                strLicense = strLicense.Substring(0, strLicense.Length - 1);

            }

            foreach (GridViewRow row in grdCustomerGroup.Rows)
            {
                CheckBox chkBox = (CheckBox)row.FindControl("chkboxCustomerGroup");
                txtBox = (TextBox)row.FindControl("txtCustGroup");
                if (chkBox.Checked)
                {
                    strCustomerGroup = strCustomerGroup + "'" + txtBox.Text + "',";
                }
            }
            if (strCustomerGroup != null)
            {
                strCustomerGroup = strCustomerGroup.Substring(0, strCustomerGroup.Length - 1);

            }

            foreach (GridViewRow row in grdCustomerClass.Rows)
            {
                CheckBox chkBox = (CheckBox)row.FindControl("chkboxCustomerClass");
                txtBox = (TextBox)row.FindControl("txtCustClass");
                if (chkBox.Checked)
                {
                    strCustomerClass = strCustomerClass + "'" + txtBox.Text + "',";
                }
            }
            if (strCustomerClass != null)
            {
                strCustomerClass = strCustomerClass.Substring(0, strCustomerClass.Length - 1);

            }

            foreach (GridViewRow row in grdOctroi.Rows)
            {
                CheckBox chkBox = (CheckBox)row.FindControl("chkboxOctroi");
                txtBox = (TextBox)row.FindControl("txtOctroi");
                if (chkBox.Checked)
                {
                    strOctroi = strOctroi + "'" + txtBox.Text + "',";
                }
            }
            if (strOctroi != null)
            {
                strOctroi = strOctroi.Substring(0, strOctroi.Length - 1);

            }

            OdbcCommand cmd = new OdbcCommand();
            cmd.Connection = con;
            string strSql = "";
            // Arguments map by position: subzone, an empty argument, area, an empty argument,
            // licence, octroi, customer class, customer group, distributor. A filter with nothing
            // checked is written as the literal '' to keep the positions fixed. With only licence
            // and group checked, the text becomes "'','','','',?,'','',?,?", with parameters
            // License, CustomerGroup and DistributorId.
            strSql = @"set QUOTED_IDENTIFIER OFF exec prFilterCustomer ";
            if (strSubZone != null) {
                strSql = strSql + @"?,'',";
                cmd.Parameters.AddWithValue("@SubZone", strSubZone);
            }
            else {
                strSql += "'','',";
            }
            if (strArea != null)
            {
                strSql = strSql + @"?,'',";
                cmd.Parameters.AddWithValue("@Area", strArea);
            }
            else
            {
                strSql += "'','',";
            }
            if (strLicense != null)
            {
                strSql = strSql + @"?,";
                cmd.Parameters.AddWithValue("@License", strLicense);
            }
            else
            {
                strSql += "'',";
            }
            if (strOctroi != null)
            {
                strSql = strSql + @"?,";
                cmd.Parameters.AddWithValue("@Octroi", strOctroi);
            }
            else
            {
                strSql += "'',";
            }
            if (strCustomerClass != null)
            {
                strSql = strSql + @"?,";
                cmd.Parameters.AddWithValue("@CustomerClass", strCustomerClass);
            }
            else
            {
                strSql += "'',";
            }
            if (strCustomerGroup != null)
            {
                strSql = strSql + @"?,";
                cmd.Parameters.AddWithValue("@CustomerGroup", strCustomerGroup);
            }
            else
            {
                strSql += "'',";
            }

            strSql = strSql + "?";
            cmd.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue);
            cmd.CommandText = strSql;

            da = new OdbcDataAdapter(cmd);
            da.SelectCommand.CommandTimeout = 0;
            // Results go into CUSTOMERMASTER. If the procedure returned more result sets, Fill
            // would add them as CUSTOMERMASTER1 and so on, and only the first would feed the grid.
            da.Fill(oDS,"CUSTOMERMASTER");
            da.Dispose();
            grdCustomer.DataSource = oDS.Tables["CUSTOMERMASTER"];
            grdCustomer.DataBind();

            // Every returned customer is checked.
            checkAllCustomer();
        }

        private string AddListParameters(OdbcCommand command, List<string> values)
        {
            List<string> markers = new List<string>();
            foreach (string value in values)
            {
                command.Parameters.AddWithValue("@p" + command.Parameters.Count, value);
                markers.Add("?");
            }
            return string.Join(",", markers);
        }

    #endregion

    #region All Checkbox Checked and UnChidek Events
        
        /// <summary>
        /// Select All Subzone Checkbox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void chkAllcities_CheckedChanged(object sender, EventArgs e)
        {
            // Sets every subzone row checkbox to the header's state; the two tests together amount
            // to copying it. Only rows now in the grid change, and no filter query runs.
            foreach (GridViewRow row in grdSubzone.Rows)
            {
                CheckBox chkBox = (CheckBox)row.FindControl("chkboxSubzone");
                if (!chkAllcities.Checked)
                {
                    chkBox.Checked = false;
                }
                if (chkAllcities.Checked)
                {
                    chkBox.Checked = true;
                }
            }

        }

        /// <summary>
        /// Select All Area Checkbox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void chAllArea_CheckedChanged(object sender, EventArgs e)
        {
            // Copies the header state to every area row. This does not call AutoGetSelected
            // itself.
            foreach (GridViewRow row in grdArea.Rows)
            {
                CheckBox chkBox = (CheckBox)row.FindControl("chkboxArea");
                if (!chAllArea.Checked)
                {
                    chkBox.Checked = false;
                }
                if (chAllArea.Checked)
                {
                    chkBox.Checked = true;
                }
            }
        }

        /// <summary>
        /// Select All License Checkbox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void chkAllLICType_CheckedChanged(object sender, EventArgs e)
        {
            // Copies the header state to every licence row. No customer filtering runs here.
            foreach (GridViewRow row in grdLicense.Rows)
            {
                CheckBox chkBox = (CheckBox)row.FindControl("chkboxLicense");
                if (!chkAllLICType.Checked)
                {
                    chkBox.Checked = false;
                }
                if (chkAllLICType.Checked)
                {
                    chkBox.Checked = true;
                }
            }
        }

        /// <summary>
        /// Select All Octroi Checkbox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void chkAllOctroi_CheckedChanged(object sender, EventArgs e)
        {
            // Copies the header state to every octroi zone row. No customer filtering runs here.
            foreach (GridViewRow row in grdOctroi.Rows)
            {
                CheckBox chkBox = (CheckBox)row.FindControl("chkboxOctroi");
                if (!chkAllOctroi.Checked)
                {
                    chkBox.Checked = false;
                }
                if (chkAllOctroi.Checked)
                {
                    chkBox.Checked = true;
                }
            }
        }

        /// <summary>
        /// Select All Cusomer Class Checkbox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void chkAllCustClass_CheckedChanged(object sender, EventArgs e)
        {
            // Copies the header state to every customer class row. No customer filtering runs
            // here.
            foreach (GridViewRow row in grdCustomerClass.Rows)
            {
                CheckBox chkBox = (CheckBox)row.FindControl("chkboxCustomerClass");
                if (!chkAllCustClass.Checked)
                {
                    chkBox.Checked = false;
                }
                if (chkAllCustClass.Checked)
                {
                    chkBox.Checked = true;
                }
            }

        }

        /// <summary>
        /// Select All Customer Group Checkbox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void chkAllCustGroup_CheckedChanged(object sender, EventArgs e)
        {
            // Copies the header state to every customer group row. No customer filtering runs
            // here.
            foreach (GridViewRow row in grdCustomerGroup.Rows)
            {
                CheckBox chkBox = (CheckBox)row.FindControl("chkboxCustomerGroup");
                if (!chkAllCustGroup.Checked)
                {
                    chkBox.Checked = false;
                }
                if (chkAllCustGroup.Checked)
                {
                    chkBox.Checked = true;
                }
            }
        }

        /// <summary>
        /// Select All Customer Checkbox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void chkAllCustomer_CheckedChanged(object sender, EventArgs e)
        {
            // Copies the header state to every customer row. The customer set in Session changes
            // only when Get Selected is clicked again.
            foreach (GridViewRow row in grdCustomer.Rows)
            {
                CheckBox chkBox = (CheckBox)row.FindControl("chkbox");
                if (!chkAllCustomer.Checked)
                {
                    chkBox.Checked = false;
                }
                if (chkAllCustomer.Checked)
                {
                    chkBox.Checked = true;
                }
            }
        }

        public void checkAllCustomer()
        {
                // Checks every customer row regardless of chkAllCustomer. The filters call it
                // after rebinding the customer grid, so the whole filtered set starts selected.
                foreach (GridViewRow row in grdCustomer.Rows)
                {
                    CheckBox chkBox = (CheckBox)row.FindControl("chkbox");                
                    chkBox.Checked = true;
                }
        }

        /// <summary>
        /// Select All Division Checkbox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void chkAllDivision_CheckedChanged(object sender, EventArgs e)
        {
            // Copies the header state to every division row. Brands are reloaded only in
            // chkboxDivision_CheckedChanged, not here.
            foreach (GridViewRow row in grdDivision.Rows)
            {
                CheckBox chkBox = (CheckBox)row.FindControl("chkboxDivision");
                if (!chkAllDivision.Checked)
                {
                    chkBox.Checked = false;
                }
                if (chkAllDivision.Checked)
                {
                    chkBox.Checked = true;
                }
            }

        }
       
        /// <summary>
        /// Select Brand Checkbox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void chkAllBrand_CheckedChanged(object sender, EventArgs e)
        {
            // Copies the header state to every brand row now in the grid, whether it came from the
            // first load or from a division filter.
            foreach (GridViewRow row in grdBrand.Rows)
            {
                CheckBox chkBox = (CheckBox)row.FindControl("chkboxBrand");
                if (!chkAllBrand.Checked)
                {
                    chkBox.Checked = false;
                }
                if (chkAllBrand.Checked)
                {
                    chkBox.Checked = true;
                }
            }
        }

    #endregion

}

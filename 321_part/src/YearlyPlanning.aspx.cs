/*
 * Lets a user choose a salesman, brand, month and year, enter four weekly projection figures and
 * save them as one BrandMonthWeekProjection row, inserted the first time and updated afterwards.
 * Choosing a salesman reloads the brands, and any change of the four lists reloads the saved weeks
 * once all are chosen. Save locks the form, Edit copies the week texts to session and unlocks it,
 * Cancel restores them and relocks. Fetch lists the salesman's active customers with their
 * projection in a pageable grid kept in Session["ds"]; a row click opens a popup to enter that
 * customer's projection.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc; 
using System.Configuration;

using Smile.net;

/// <summary>
	/// To Maintain the weekly projections of a salesman for a brand and month.
	/// </summary>
    public class WeeklyPlanning : System.Web.UI.Page
    {
        #region Declaration
        GenClass genObj = new GenClass();
        Export exp = new Export();
        /// <summary>
        /// Target date built by dgProjection_ItemCommand and btnSave_Click; it starts empty on each
        /// request, as a page object lives for one request only.
        /// </summary>
        string Date = "";
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.WebControls.Label lblTSE;
        protected System.Web.UI.WebControls.DropDownList ddlTSE;
        protected System.Web.UI.WebControls.Label lblBrand;
        protected System.Web.UI.WebControls.DropDownList ddlBrand;
        protected System.Web.UI.WebControls.Label LblMonth;
        protected System.Web.UI.WebControls.DropDownList ddlMonth;
        protected System.Web.UI.WebControls.Label lblYear;
        protected System.Web.UI.WebControls.DropDownList ddlYear;
        protected System.Web.UI.WebControls.Label LblWeek1;
        protected System.Web.UI.WebControls.TextBox txtWeek1;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        protected System.Web.UI.WebControls.Label lblWeek2;
        protected System.Web.UI.WebControls.TextBox txtWeek2;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
        protected System.Web.UI.WebControls.Label lblWeek3;
        protected System.Web.UI.WebControls.TextBox txtWeek3;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator3;
        protected System.Web.UI.WebControls.Label lblWeek4;
        protected System.Web.UI.WebControls.TextBox txtWeek4;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator4;
        protected System.Web.UI.WebControls.Label lblErrorMessage;
        protected System.Web.UI.WebControls.Button btnSave;
        protected System.Web.UI.WebControls.Button btnEdit;
        protected System.Web.UI.WebControls.Button btnFetch;
        protected System.Web.UI.WebControls.Button btnCancel;
        protected System.Web.UI.WebControls.DataGrid dgProjection;
        protected System.Web.UI.HtmlControls.HtmlGenericControl DIV1;
        protected Smile.net.DataGridNavigator dgLeftNav;
        protected Smile.net.DataGridNavigator dgCenterNav;
        protected Smile.net.DataGridNavigator dgRightNav;
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        private int Oldds;
        private int PageCount;
        /// <summary>
        /// Shared SQL text; each handler overwrites it before use.
        /// </summary>
        private string query;
        #endregion
        new protected System.Web.Profile.DefaultProfile Profile
        {
            get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; }
        }
        new protected ASP.global_asax ApplicationInstance
        {
            get { return (ASP.global_asax)this.Context.ApplicationInstance; }
        }
        protected void Page_Load(object sender, System.EventArgs e)
        {
            
            // Lists are filled only on first load; their items and selections carry across
            // postbacks in view state.
            if (!Page.IsPostBack)
            {
                lblBrand.Text = genObj.getLabelName("BRAND");
                lblTSE.Text = genObj.getLabelName("SALESMAN");

                try
                {
                    query = "";
                    // Salesmen are those whose PARENTIDLIST contains the login id as a substring
                    // (CHARINDEX above 0); the id is quote-escaped before it is embedded.
                    query = "select distinct userid,salesman from customerdivisionsalesman where charindex('" + ToSqlText(System.Convert.ToString(Session["LoginId"])) + "',CUSTOMERDIVISIONSALESMAN.PARENTIDLIST) > 0 order by salesman";
                    ddlTSE.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                    ddlTSE.DataTextField = "salesman";
                    ddlTSE.DataValueField = "userid";
                    ddlTSE.DataBind();
                    // The prompt goes at index 0, which every handler below treats as nothing
                    // selected; Substring drops the label's last two characters, so a label
                    // shorter than two characters would throw.
                    ddlTSE.Items.Insert(0, "Select " + lblTSE.Text.Substring(0, lblTSE.Text.Length - 2));

                    query = "";
                    query = "select distinct month,monthName,MonthNameOrder from pdate order by MonthNameOrder";
                    ddlMonth.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                    ddlMonth.DataTextField = "monthName";
                    ddlMonth.DataValueField = "month";
                    ddlMonth.DataBind();
                    ddlMonth.Items.Insert(0, "Select Month");
                    // Preselects today's month, so month values must be the unpadded month number,
                    // such as 7. Setting a value no item has throws, which the catch below logs,
                    // leaving the year list and paging unset.
                    ddlMonth.SelectedValue = DateTime.Now.Month.ToString();


                    query = "";
                    query = "select distinct year from pdate order by year";
                    ddlYear.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                    ddlYear.DataTextField = "year";
                    ddlYear.DataValueField = "year";
                    ddlYear.DataBind();
                    ddlYear.Items.Insert(0, "Select Year");
                    ddlYear.SelectedValue = DateTime.Now.Year.ToString();

                    navigatorSetting(false);
                    int RowCount;
                    RowCount = System.Convert.ToInt32(Session["RowCount"]);
                    // A page size of 0 or a missing session value switches paging off.
                    if (RowCount > 0)
                    {
                        dgProjection.AllowPaging = true;
                        dgProjection.PageSize = RowCount;
                    }
                    else
                    {
                        dgProjection.AllowPaging = false;
                    }

                }
                catch (Exception ex)
                {
                    // Any failure is logged and the page still renders with whatever lists were
                    // filled.
                    exp.WriteToLog(" WeeklyPlanning.aspx.cs :Page_Load", ex.ToString());
                }
            }
        }

        #region Web Form Designer generated code
        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.dgProjection.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgProjection_ItemCommand);
            this.dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgLeftNav_Command);
            this.dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgCenterNav_Command);
            this.dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgRightNav_Command);

        }

        #endregion 

        private void dgProjection_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
        {
            // The row's command argument and name are handed to InsertCustomerProjection.aspx
            // together with the current selections.
            string lnkStand = (string)e.CommandArgument;
            string lnkName = e.CommandName;
            
                // A target date is added only when year and month are chosen; otherwise Date stays
                // empty. The day is the TARGETDAY setting if non-zero, else the month's day count:
                // month 3 with no setting gives year-03-31, a setting of 5 gives year-03-5, as the
                // day is not padded. A non-numeric setting makes int.Parse throw.
                if (ddlYear.SelectedIndex != 0 && ddlMonth.SelectedIndex != 0)
                {
                    int TargetDays = 0;
                    string Days = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT Name FROM SETTINGS WHERE ID='TARGETDAY'");
                    if (Days != "")
                    {
                        TargetDays = int.Parse(Days);
                    }
                    if (TargetDays == 0)
                    {
                        TargetDays = DateTime.DaysInMonth(int.Parse(ddlYear.SelectedValue), int.Parse(ddlMonth.SelectedValue));
                    }
                    Date = ddlYear.SelectedValue.ToString() + "-" + ddlMonth.SelectedValue.PadLeft(2, '0') + "-" + TargetDays;
                }
                string url = "InsertCustomerProjection.aspx?id=" + lnkStand + "&Name=" + lnkName + "&Brand=" + ddlBrand.SelectedValue + "&TSE=" + ddlTSE.SelectedValue + "&Year=" +  ddlYear.SelectedValue + "&Month=" + ddlMonth.SelectedValue + "&Date= " + Date;
                string OpenWin = "<Script language=javascript>mywin=window.open('','insert','status=no,width=700,height=250,left=70,top=250');mywin.location.href='" + url + "';mywin.focus();</script>";
                // Written before the page renders, so the script reaches the browser ahead of the
                // markup and opens or reuses the window named insert.
                Response.Write(OpenWin);
        }
        private void BindGrid()
        {
            // Rebinds from the result kept by btnFetch_Click instead of querying again.
            dgProjection.DataSource = (DataSet)Session["ds"];
            dgProjection.DataBind();
        }

        private void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            // The command argument is the page to show; the index, page count and rows on the
            // page, plus their product in Pages, are kept under session keys. The centre and right
            // navigators below do the same.
            dgProjection.CurrentPageIndex = ((int)(e.CommandArgument));
            BindGrid();
            Session["CustMasterPgIndex"] = dgProjection.CurrentPageIndex;
            Session["CustMasterPgCount"] = dgProjection.PageCount;
            Session["OldDataSet"] = dgProjection.Items.Count;
            PageCount = System.Convert.ToInt32(Session["CustMasterPgCount"]);
            Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;

        }

        private void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            dgProjection.CurrentPageIndex = ((int)(e.CommandArgument));
            BindGrid();
            Session["CustMasterPgIndex"] = dgProjection.CurrentPageIndex;
            Session["CustMasterPgCount"] = dgProjection.PageCount;
            Session["OldDataSet"] = dgProjection.Items.Count;
            PageCount = System.Convert.ToInt32(Session["CustMasterPgCount"]);
            Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
        }

        private void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            dgProjection.CurrentPageIndex = ((int)(e.CommandArgument));
            BindGrid();
            Session["CustMasterPgIndex"] = dgProjection.CurrentPageIndex;
            Session["CustMasterPgCount"] = dgProjection.PageCount;
            Session["OldDataSet"] = dgProjection.Items.Count;
            PageCount = System.Convert.ToInt32(Session["CustMasterPgCount"]);
            Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
        }

        private void navigatorSetting(bool bVal)
        {
            // Shows or hides all three grid navigators together.
            dgCenterNav.Visible = bVal;
            dgLeftNav.Visible = bVal;
            dgRightNav.Visible = bVal;
        }

        // To pass a week value to SQL only as a number
        private static string ToSqlNumber(string value)
        {
            // Accepts only text that parses as a decimal in the invariant culture and writes it
            // back unquoted in invariant form; anything else becomes SQL NULL. NumberStyles.Float
            // allows a sign, a dot and an exponent but no thousands separator: 12.5 gives 12.5,
            // 1e3 gives 1000, while 1,5 and an empty box give NULL.
            decimal number;
            if (decimal.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                return number.ToString(CultureInfo.InvariantCulture);
            }
            return "NULL";
        }

        // To pass a text value to SQL inside a quoted literal
        private static string ToSqlText(string value)
        {
            // Doubles single quotes so the value can sit inside a quoted SQL literal, and turns
            // null into an empty string: O'Neil becomes O''Neil.
            return value == null ? "" : value.Replace("'", "''");
        }

        protected void btnSave_Click(object sender, System.EventArgs e)
        {
            int TargetDays = 0;
            string strValue="0";
            try
            {
                // Index 0 of each list is its prompt, so all four need a real choice before
                // anything is written.
                if (ddlBrand.SelectedIndex != 0 && ddlTSE.SelectedIndex != 0 && ddlYear.SelectedIndex != 0 && ddlMonth.SelectedIndex != 0)
                {
                    query = "select count(*) from BrandMonthWeekProjection where userid ='" + ToSqlText(ddlTSE.SelectedValue) + "' and brandid='" + ToSqlText(ddlBrand.SelectedValue) + "' and year='" + ToSqlText(ddlYear.SelectedValue) + "' and month ='" + ToSqlText(ddlMonth.SelectedValue) + "'";
                    // ReturnScaler gives the count as text; exactly 0 means no row yet and leads
                    // to an insert, any other text to an update of the existing row.
                    strValue = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);

                    if (strValue == "0")
                    {
                        // The stored date's day is the TARGETDAY setting when non-zero, otherwise
                        // the month's day count, as in dgProjection_ItemCommand; the date is also
                        // kept in Session["DateProj"].
                        string Days = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT * FROM SETTINGS WHERE ID='TARGETDAY'");
                        if (Days != "")
                        {
                            TargetDays = int.Parse(Days);
                        }

                        if (TargetDays == 0)
                        {
                            TargetDays = DateTime.DaysInMonth(int.Parse(ddlYear.SelectedValue), int.Parse(ddlMonth.SelectedValue));
                        }
                        Date = ddlYear.SelectedValue.ToString() + "-"+ddlMonth.SelectedValue.PadLeft(2,'0')+"-"+TargetDays;
                        Session["DateProj"] = Date;
                        // Values are positional, so they must stay in the table's column order:
                        // user, brand, year, month, date, then weeks 1 to 4. An empty or
                        // non-numeric week goes in as NULL.
                        query = "insert into BrandMonthWeekProjection values('" + ToSqlText(ddlTSE.SelectedValue) + "','" + ToSqlText(ddlBrand.SelectedValue) + "','" + ToSqlText(ddlYear.SelectedValue) + "','" + ToSqlText(ddlMonth.SelectedValue) + "','" + ToSqlText(Date) + "'," + ToSqlNumber(txtWeek1.Text) + "," + ToSqlNumber(txtWeek2.Text) + "," + ToSqlNumber(txtWeek3.Text) + "," + ToSqlNumber(txtWeek4.Text) + ")";
                        genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], query);

                    }
                    else
                    {
                        // The update keeps the row's date and replaces only the four weeks.
                        query = "update BrandMonthWeekProjection set week1=" + ToSqlNumber(txtWeek1.Text) + ",week2=" + ToSqlNumber(txtWeek2.Text) + ",week3=" + ToSqlNumber(txtWeek3.Text) + ",week4=" + ToSqlNumber(txtWeek4.Text) + " where userid='" + ToSqlText(ddlTSE.SelectedValue) + "' and brandid='" + ToSqlText(ddlBrand.SelectedValue) + "' and year='" + ToSqlText(ddlYear.SelectedValue) + "' and month='" + ToSqlText(ddlMonth.SelectedValue) + "'";
                        genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], query);
                    }
                    // After a save the selections and week boxes are locked, and only Fetch and
                    // Edit are offered.
                    btnFetch.Visible = true;
                    btnSave.Visible = false;
                    btnEdit.Visible = true;
                    ddlMonth.Enabled = false;
                    ddlYear.Enabled = false;
                    ddlTSE.Enabled = false;
                    ddlBrand.Enabled = false;
                    txtWeek1.Enabled = false;
                    txtWeek2.Enabled = false;
                    txtWeek3.Enabled = false;
                    txtWeek4.Enabled = false;
                    btnCancel.Visible = false;
                }
                else
                {
                    // Names the required fields using the labels without their last two
                    // characters.
                    lblErrorMessage.Text = lblBrand.Text.Substring(0, lblBrand.Text.Length - 2) + "," + lblTSE.Text.Substring(0, lblTSE.Text.Length - 2) + ",Month or Year are not selected ";
                }
            }
            catch (Exception ex)
            {
                // Any failure, a non-numeric TARGETDAY setting included, is logged and shown as a
                // general message; the form then stays editable.
                exp.WriteToLog(" WeeklyPlanning.aspx.cs : btnSave_Click", ex.ToString());
                lblErrorMessage.Text = "The plan could not be saved. Please check the week values and try again.";

            }
        }

        protected void btnEdit_Click(object sender, System.EventArgs e)
        {
            // The week texts are copied to session before unlocking, so btnCancel_Click can put
            // them back.
            Session["week1"] = txtWeek1.Text;
            Session["week2"] = txtWeek2.Text;
            Session["week3"] = txtWeek3.Text;
            Session["week4"] = txtWeek4.Text;


            btnFetch.Visible = false;
            btnSave.Visible = true;
            btnEdit.Visible = false;
            ddlMonth.Enabled = true;
            ddlYear.Enabled = true;
            ddlTSE.Enabled = true;
            ddlBrand.Enabled = true;
            txtWeek1.Enabled = true;
            txtWeek2.Enabled = true;
            txtWeek3.Enabled = true;
            txtWeek4.Enabled = true;
            btnSave.Text = "Update";
            btnCancel.Visible = true;

        }

        protected void btnFetch_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Lists each active customer from fnGetCustomersOnly for the chosen salesman with
                // the customertarget quantity for the chosen brand, year, month and target type 3;
                // the left join keeps customers without a target, and isnull shows them as 0.
                query = "select A.*,isnull(quantity,0) as Projection from (select customerid as Id, party as Name from pcustomer inner join (select distinct customerid as CustId from fnGetCustomersOnly('" + ToSqlText(ddlTSE.SelectedValue) + "')) as Customers ";
             query =query+ " on PCustomer.CustomerId = Customers.CustId and pcustomer.isactive=1) as A ";
                query = query + "  left join customertarget on A.id = customertarget.customerid and brandid ='" + ToSqlText(ddlBrand.SelectedValue) + "' and year ='" + ToSqlText(ddlYear.SelectedValue) + "' and month ='" + ToSqlText(ddlMonth.SelectedValue) + "' and targetType='3'";
                // A new fetch always starts on the first page.
                dgProjection.CurrentPageIndex = 0;
                dgProjection.DataSource = genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], query);
                dgProjection.DataBind();
                if (dgProjection.Items.Count != 0)
                {
                    navigatorSetting(true);
                }
                else
                {
                    navigatorSetting(false);
                }
                // The bound source is kept so the navigators can page it through BindGrid without
                // rerunning the query.
                Session["ds"] = dgProjection.DataSource;
            }
            catch (Exception ex)
            {
                exp.WriteToLog(" WeeklyPlanning.aspx.cs : btnSave_Click", ex.ToString());

            }
        }
        protected void btnCancel_Click(object sender, System.EventArgs e)
        {
            // Restores the texts saved by btnEdit_Click and relocks the form as after a save.
            txtWeek1.Text = (string)Session["week1"];
            txtWeek2.Text = (string)Session["week2"];
            txtWeek3.Text = (string)Session["week3"];
            txtWeek4.Text = (string)Session["week4"];
            btnFetch.Visible = true;
            btnSave.Visible = false;
            btnEdit.Visible = true;
            ddlMonth.Enabled = false;
            ddlYear.Enabled = false;
            ddlTSE.Enabled = false;
            ddlBrand.Enabled = false;
            txtWeek1.Enabled = false;
            txtWeek2.Enabled = false;
            txtWeek3.Enabled = false;
            txtWeek4.Enabled = false;
            btnCancel.Visible = false;
             
        }

        protected void ddlBrand_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Any change among the four lists reloads the saved weeks through fetchRecords.
            fetchRecords();
        }

        protected void ddlTSE_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            query = "";
            // Brands are those of items in the divisions of the chosen salesman's customers,
            // further limited to Session["SelDevision"] as item type when that is non-empty. The
            // session entry must exist, since ToString on a missing entry throws.
            if (Session["SelDevision"].ToString() == "")
            {
                query = "select distinct brandid,brand,brandsequence from pitem,(select distinct DivisionId as DivId from fnGetCustomersOfUser('"+ToSqlText(ddlTSE.SelectedValue)+"')) as Divisions where pitem.DIVISIONID = Divisions.DivId order by brandsequence";            
            }
            else
            {
                query = "select distinct brandid,brand,brandsequence from pitem,(select distinct DivisionId as DivId from fnGetCustomersOfUser('"+ToSqlText(ddlTSE.SelectedValue)+"')) as Divisions where pitem.DIVISIONID = Divisions.DivId and itemtypeid ='" + ToSqlText(Session["SelDevision"].ToString()) + "' order by brandsequence";
            } 
            ddlBrand.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlBrand.DataTextField = "brand";
            ddlBrand.DataValueField = "brandid";
            ddlBrand.DataBind();
            ddlBrand.Items.Insert(0, "Select "+lblBrand.Text.Substring(0,lblBrand.Text.Length-2)+"");

            // The week boxes are cleared, and refilled only if all four lists still hold a real
            // choice.
            fetchRecords();

        }

        protected void ddlMonth_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            fetchRecords();

        }

        protected void ddlYear_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            fetchRecords();
        }

        public void fetchRecords()
        {
            // Clears the week boxes first, so a selection with no saved row shows them empty while
            // the Save caption is left as it was.
            txtWeek1.Text = "";
            txtWeek2.Text = "";
            txtWeek3.Text = "";
            txtWeek4.Text = "";
            DataSet ds = new DataSet();
            if (ddlBrand.SelectedIndex != 0 && ddlTSE.SelectedIndex != 0 && ddlYear.SelectedIndex != 0 && ddlMonth.SelectedIndex != 0)
            {
                query = "select week1,week2,week3,week4 from BrandMonthWeekProjection where userid ='" + ToSqlText(ddlTSE.SelectedValue) + "' and brandid='" + ToSqlText(ddlBrand.SelectedValue) + "' and year='" + ToSqlText(ddlYear.SelectedValue) + "' and month ='" + ToSqlText(ddlMonth.SelectedValue) + "'";
                ds = genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], query);
                // Only the first matching row is read; columns 0 to 3 are week1 to week4 in the
                // select order, and a found row relabels Save as Update.
                if (ds.Tables[0].Rows.Count != 0)
                {

                    txtWeek1.Text = ds.Tables[0].Rows[0][0].ToString();
                    txtWeek2.Text = ds.Tables[0].Rows[0][1].ToString();
                    txtWeek3.Text = ds.Tables[0].Rows[0][2].ToString();
                    txtWeek4.Text = ds.Tables[0].Rows[0][3].ToString();
                    btnSave.Text = "Update";
                    btnFetch.Visible = true;
                }

            }
        }
    }

/*
 * Lets a user pick a brand, enter planned and actual quantities for each item size plus outlet
 * planned and actual counts for a date, preview a summary table and save it. Page_Load fills the
 * brand list from a settings row. Go checks that no DSRLAUNCH record exists for the date, user and
 * brand, then loads the size grid. Generate validates the entries, repeats that check and renders
 * an HTML preview into the second view of MultiView1. Submit sends the entries to a stored
 * procedure as XML. Each handler opens its own ODBC connection in the shared con field and closes
 * it in finally.
 */
using System;
using System.Data;
using System.Configuration;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Odbc;

public partial class _DSRLaunch: System.Web.UI.Page
{
    /// <summary>
    /// Move supplies month names and date validation, and exp logs caught exceptions. Each request
    /// builds a new page instance, so con, cmd, query and the other plain fields start empty, and
    /// every handler assigns them again.
    /// </summary>
    Report Move = new Report();
    string strSelDivision = "";
    GenClass genObj = new GenClass();
    DataSet dsBrand = new DataSet();
    DateTime t;
    Export exp = new Export();
    /// <summary>
    /// Scratch references that each grid loop points at the controls of its current row.
    /// </summary>
    TextBox txtPQTY, txtAQTY;
    Label lblItemSize;
    string query, strItemSize;
    OdbcConnection con;
    OdbcCommand cmd;
    DataSet oDs;
    OdbcDataAdapter adpt;
    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs before the IsPostBack check, so the labels and the size column header are set on
        // every request.
        lblBrand.Text = genObj.getLabelName("BRAND");
        strItemSize = genObj.getLabelName("ITEMSIZE");
        // The header is the item size label minus its last two characters, so a 10-character label
        // gives an 8-character header. A label shorter than two characters makes Substring throw.
        dgDSRLaunch.Columns[0].HeaderText = strItemSize.Substring(0, (strItemSize.Length - 2));
        // Cleared on each request, so a message from an earlier postback does not carry over.
        lblErrorMsg.Text = "";
        if (!IsPostBack)
        {
            try
            {
                t =System.DateTime.Today;
                // Go and Generate check this text against d-MMM-yyyy, so getMonthInWords must
                // return a month form that pattern accepts.
                txtSysDate.Text = t.Day + "-" + Move.getMonthInWords(t.Month) + "-" + t.Year;
                lblUserName.Text = (string)Session["UserName"];
                con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
                con.Open();
                // The NAME value of the DSRLAUNCH settings row is pasted as-is into the IN list
                // below, so it must be a list of brand IDs that is valid SQL, for example 3,7
                // giving brandid in (3,7).
                query = "SELECT NAME FROM SETTINGS WHERE ID = 'DSRLAUNCH'";
                cmd = new OdbcCommand(query, con);
                string strBrandID = (string)cmd.ExecuteScalar();
                if (strBrandID != "")
                {
                    if (Session["ItemClassificationCriteria"].ToString() == "")
                    {
                        this.strSelDivision = "";
                    }
                    else
                    {
                        // Appends the session's classification filter to the WHERE clause with a
                        // leading " and ". Double quotes become single quotes so the filter's text
                        // values read as SQL string literals. An empty session value adds nothing.
                        this.strSelDivision = " and " + (Session["ItemClassificationCriteria"].ToString()).Replace("\"", "'") + " ";
                    }
                    this.query = "select distinct BrandID , Brand from pitem where brandid in (" + strBrandID + ")" + this.strSelDivision + " order by Brand";
                    // The following lines read the result from a table named Brand, the name
                    // passed here.
                    dsBrand = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Brand", this.query);
                    if (dsBrand.Tables["Brand"].Rows.Count > 0)
                    {
                        ddlBrand.DataSource = dsBrand.Tables["Brand"];
                        ddlBrand.DataTextField = "Brand";
                        // The visible text is the brand name. The posted value is BrandID, which
                        // Go, Generate and Submit send as brandid.
                        ddlBrand.DataValueField = "BrandID";
                        ddlBrand.DataBind();
                    }
                    else
                    {
                        // No brand matched, so Go and Reset are hidden and nothing can be started.
                        btnGo.Visible = false;
                        btnReset.Visible = false;
                    }
                }
                else
                {
                    btnGo.Visible = false;
                    btnReset.Visible = false;
				}
            }
            catch (Exception ex)
            {
                // Failures are only logged, and the page renders with whatever was filled before
                // the error.
                exp.WriteToLog("DSRLaunch Page_Load()", ex.ToString());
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
    protected void btnGo_Click(object sender, EventArgs e)
    {
        bool valid = true;
        // The date is checked as d-MMM-yyyy, which takes a one- or two-digit day (5-Mar-2024, 05-Mar-2024).
        valid = Move.ValidateDate(txtSysDate.Text, "d-MMM-yyyy");
        if (valid)
        {
            try
            {

                con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
                con.Open();
                // ODBC binds ? markers by position and ignores the parameter names, so the
                // AddWithValue calls must stay in date, userid, brandid order. The date goes to
                // the server as the text from the box.
                query = "select id from [DSRLAUNCH] where date = ? and userid = ? and brandid = ?";
                cmd = new OdbcCommand(query, con);
                cmd.Parameters.AddWithValue("@date", txtSysDate.Text);
                // A missing UserId in the session is sent as an empty string rather than null.
                cmd.Parameters.AddWithValue("@userid", (string)Session["UserId"] ?? "");
                cmd.Parameters.AddWithValue("@brandid", ddlBrand.SelectedValue.ToString());
                string strID;
                strID = (string)cmd.ExecuteScalar();
                // ExecuteScalar gives null when no row matches, so nothing is saved yet for this
                // date, user and brand. Any found id blocks a second entry.
                if (strID == null)
                {
                    // The '' columns give the grid PLANNEDQTY and ACTUALQTY fields to bind the
                    // empty boxes to. sizesequence is in the DISTINCT list because SQL Server
                    // requires ORDER BY items to appear in the select list when DISTINCT is used.
                    query = "select distinct ITEMSIZEID,ITEMSIZE,'' as PLANNEDQTY,'' as ACTUALQTY,sizesequence from pitem where brandid = ? order by sizesequence";
                    cmd = new OdbcCommand(query, con);
                    cmd.Parameters.AddWithValue("@brandid", ddlBrand.SelectedValue.ToString());
                    oDs = new DataSet();
                    adpt = new OdbcDataAdapter(cmd);
                    adpt.Fill(oDs);
                    dgDSRLaunch.DataSource = oDs.Tables[0];
                    dgDSRLaunch.DataBind();
                    // Generate and the outlet fields appear only once a size grid is loaded. Focus
                    // moves to the outlet plan box.
                    btnGenerate.Visible = true;
                    lblOActual.Visible = true;
                    lblOplan.Visible = true;
                    txtOutletActual.Visible = true;
                    txtOutletPlan.Visible = true;
                    txtOutletPlan.Focus();
                }
                else
                {
                    lblErrorMsg.Text = "Already Exists";
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("DSRLaunch btnGo_Click()", ex.ToString());
			}
			finally
			{
				if (con.State == ConnectionState.Open)
				{
					con.Close();
				}
			}
        }
        else
        {
            lblErrorMsg.Text = "Incorrect Date";
        }
    }
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        Label lblID;
        bool valid = true;
        bool blItemExist = false;
        try
        {
            con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
            con.Open();
            // The date is checked again because the text box can be edited after Go.
            valid = Move.ValidateDate(txtSysDate.Text, "d-MMM-yyyy");
            
            if (valid)
            {
                // A return inside the try still runs the finally block, so the connection is
                // closed on these early exits.
                if (txtOutletActual.Text == "")
                {
                    lblErrorMsg.Text = "Please enter Outlet Actual";
                    return;
                }
                if (txtOutletPlan.Text == "")
                {
                    lblErrorMsg.Text = "Please enter Outlet Plan";
                    return;
                }

                DataTable dt = new DataTable();

                // This loop only detects whether at least one row has its ID, planned and actual
                // values all filled. Rows with partial entries still appear in the preview, but
                // Submit leaves them out.
                foreach (DataGridItem dgItem in dgDSRLaunch.Items)
                {
                    DataRow dr = dt.NewRow();
                    lblID = (Label)dgItem.FindControl("lblID");
                    txtPQTY = (TextBox)dgItem.FindControl("txtPQTY");
                    txtAQTY = (TextBox)dgItem.FindControl("txtAQTY");
                    if ((lblID.Text != "") && (txtPQTY.Text != "") && (txtAQTY.Text != ""))
                    {
                        blItemExist = true;
                    }
                }
                if (blItemExist)
                {
                    // Repeats Go's lookup with the same positional parameter order. A record saved
                    // after the grid was loaded still blocks the preview.
                    query = "select id from [DSRLAUNCH] where date = ? and userid = ? and brandid = ?";
                    cmd = new OdbcCommand(query, con);
                    cmd.Parameters.AddWithValue("@date", txtSysDate.Text);
                    cmd.Parameters.AddWithValue("@userid", (string)Session["UserId"] ?? "");
                    cmd.Parameters.AddWithValue("@brandid", ddlBrand.SelectedValue.ToString());
                    string strID;
                    strID = (string)cmd.ExecuteScalar();
                    if (strID == null)
                    {
                        // Switches MultiView1 to its second view, which holds Label1 with the
                        // rendered preview.
                        Label1.Text = ConvertToTable();
                        MultiView1.ActiveViewIndex = 1;
                    }
                    else
                    {
                        lblErrorMsg.Text = "Already exists";
                    }
                }
                else
                {
                    lblErrorMsg.Text = "Please enter qty for atleast one size";
                }
            }
            else
            {
                lblErrorMsg.Text = "Incorrect Date";
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DSRLaunch btnGenerate_Click()", ex.ToString());
		}
		finally
		{
			if (con.State == ConnectionState.Open)
			{
				con.Close();
			}
		}
    }
    protected void btnReset_Click(object sender, EventArgs e)
    {
        ResetPage();
    }
    /// <summary>
    /// Changing brand drops the loaded size grid and hides Generate, so quantities typed against
    /// one brand's sizes are not generated under another brand.
    /// </summary>
    protected void ddlBrand_SelectedIndexChanged(object sender, EventArgs e)
    {
        dgDSRLaunch.DataSource = null;
        dgDSRLaunch.DataBind();
        btnGenerate.Visible = false;
    }
    /// <summary>
    /// Returns to brand choice: first brand selected, outlet boxes cleared and hidden, grid
    /// emptied. Reset calls it, and so does a successful Submit.
    /// </summary>
    private void ResetPage()
    {
		ddlBrand.SelectedIndex = 0;
		txtOutletActual.Text = "";
        txtOutletPlan.Text = "";
        dgDSRLaunch.DataSource = null;
        dgDSRLaunch.DataBind();
        btnGenerate.Visible = false;
        lblOActual.Visible = false;
        lblOplan.Visible = false;
        txtOutletActual.Visible = false;
        txtOutletPlan.Visible = false;
    }
    /// <summary>
    /// Builds the preview as one HTML table string from the current page values, HTML-encoding
    /// every user-entered value before inserting it.
    /// </summary>
    public String ConvertToTable()
    {
        StringBuilder sb = null;
        float totplan = 0;
        float totact = 0;
        try
        {
            System.IO.StringWriter stringWrite = new System.IO.StringWriter();
            System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
            sb = new StringBuilder();
            sb.Append("<table border=\"1\" bordercolor = \"#C6C6C6\" cellspacing=\"0\" cellpadding=\"3\" style=\"font-family: Verdana, Arial, Helvetica, sans-serif;\"><tr align=left><TD align=left colspan=8 style=\"" + "background-color:" + "#FFF" + ";font-size:8pt;" + "\"> Date :" + HttpUtility.HtmlEncode(txtSysDate.Text) + "</FONT>");
            sb.Append("</TD></tr>");
            sb.Append("<tr><TD align=left colspan=8 style=\"" + "background-color:" + "#FFF" + ";font-size:8pt;" + "\"> User :" + HttpUtility.HtmlEncode(lblUserName.Text) + "</FONT>");
            sb.Append("</TD></tr>");
            sb.Append("<tr><TD align=left colspan=8 style=\"" + "background-color:" + "#FFF" + ";font-size:8pt;" + "\"> PRODUCT :" + HttpUtility.HtmlEncode(ddlBrand.SelectedItem.Text) + "</FONT>");
            sb.Append("</TD></tr>");
            sb.Append("<tr style=\"color:#FFF;background-color:#03668D;font-weight:bold;text-align:left;font-size: 10px;\">");
            sb.Append("<td width ='100px' style=\"" + "font-family:" + "Verdana, Arial, Helvetica, sans-serif" + ";font-size:10pt;align=right;" + "\">" + " O/L Planned " + "</td>");
            sb.Append("<td width ='100px' style=\"" + "font-family:" + "Verdana, Arial, Helvetica, sans-serif" + ";font-size:10pt;align=right;" + "\">" + " O/L Actual " + "</td>");
            sb.Append("<td width ='50px' style=\"" + "font-family:" + "Verdana, Arial, Helvetica, sans-serif" + ";font-size:10pt;align=right;" + "\">" + " %ACH " + "</td>");
            sb.Append("<td width ='140px' style=\"" + "font-family:" + "Verdana, Arial, Helvetica, sans-serif" + ";font-size:10pt;align=right;" + "\">" + " Vol Planned for size " + "</td>");
            sb.Append("<td width ='50px' style=\"" + "font-family:" + "Verdana, Arial, Helvetica, sans-serif" + ";font-size:10pt;align=right;" + "\">" + " Qty " + "</td>");
            sb.Append("<td width ='120px' style=\"" + "font-family:" + "Verdana, Arial, Helvetica, sans-serif" + ";font-size:10pt;align=right;" + "\">" + " Vol Actual for size " + "</td>");
            sb.Append("<td width ='50px' style=\"" + "font-family:" + "Verdana, Arial, Helvetica, sans-serif" + ";font-size:10pt;align=right;" + "\">" + " Qty " + "</td>");
            sb.Append("<td width ='50px' style=\"" + "font-family:" + "Verdana, Arial, Helvetica, sans-serif" + ";font-size:10pt;align=right;" + "\">" + " %ACH " + "</td>");
            sb.Append("</tr>");
            // One row for each size plus the totals row. With 3 sizes, rows is 4, and the three
            // outlet cells span all size rows and the totals row.
            int rows = dgDSRLaunch.Items.Count + 1;
            sb.Append("<tr align=right style=\"" + "background-color:" + "#FFF" + ";font-size:8pt;" + "\">");
            sb.Append("<td align=center rowspan=" + rows + ">" + HttpUtility.HtmlEncode(txtOutletPlan.Text) + "</td>");
            sb.Append("<td align=center rowspan=" + rows + ">" + HttpUtility.HtmlEncode(txtOutletActual.Text) + "</td>");
            // Outlet %ACH is actual divided by plan, times 100, rounded to 2 places: plan 200 and
            // actual 150 give 75. Both boxes must hold numbers. Otherwise Convert.ToDecimal throws
            // a FormatException, which passes up to btnGenerate_Click's catch and is logged.
            sb.Append("<td align=center rowspan=" + rows + ">" + Math.Round(((Convert.ToDecimal(txtOutletActual.Text) / Convert.ToDecimal(txtOutletPlan.Text)) * 100), 2) + "</td>");
            foreach (DataGridItem dgItem in dgDSRLaunch.Items)
            {
                lblItemSize = (Label)dgItem.FindControl("lblItemSize");
                txtPQTY = (TextBox)dgItem.FindControl("txtPQTY");
                txtAQTY = (TextBox)dgItem.FindControl("txtAQTY");
                // Each size name appears twice, once beside its planned quantity and once beside
                // its actual quantity, matching the two pairs of size and Qty headers.
                sb.Append("<td align=left>" + HttpUtility.HtmlEncode(lblItemSize.Text) + "</td>");
                sb.Append("<td align=right>" + HttpUtility.HtmlEncode(txtPQTY.Text) + "&nbsp; </td>");
                sb.Append("<td align=left>" + HttpUtility.HtmlEncode(lblItemSize.Text) + "</td>");
                sb.Append("<td align=right>" + HttpUtility.HtmlEncode(txtAQTY.Text) + "&nbsp; </td>");
                // A row missing either quantity gets an empty %ACH cell and is left out of both
                // totals. With sizes (100, 80) and (50, blank), the totals are 100 and 80, giving
                // 80.
                if (txtPQTY.Text == "" || txtAQTY.Text == "")
                {
                    sb.Append("<td align=right> &nbsp; </td>");
                }
                else
                {
                    sb.Append("<td align=right>" + Math.Round(((Convert.ToDecimal(txtAQTY.Text) / Convert.ToDecimal(txtPQTY.Text)) * 100), 2) + "</td>");
                    // Totals are accumulated as float from each row's text.
                    totplan = (float)(totplan + Convert.ToDouble(txtPQTY.Text));
                    totact = (float)(totact + Convert.ToDouble(txtAQTY.Text));
                }
                sb.Append("</tr>");
                // Opens the next row. After the last size, this row becomes the totals row, which
                // is why rows counts one extra.
                sb.Append("<tr align=right style=\"" + "background-color:" + "#FFF" + ";font-size:8pt;" + "\">");
            }
            sb.Append("<td align=left>Total </td>");
            // Math.Round with no digits gives a whole number and rounds .5 to even, so 12.5 shows
            // as 12. The percentage uses the unrounded sums.
            sb.Append("<td align=right>" + Math.Round(totplan) + "</td>");
            sb.Append("<td align=left>&nbsp; </td>");
            sb.Append("<td align=right>" + Math.Round(totact) + "</td>");
            sb.Append("<td align=right>" + Math.Round(((totact / totplan) * 100), 2) + "</td>");
            sb.Append("</tr>");
            sb.Append("</table>");
            // Records in the session that the method reached its end.
            Session["ErrorPosition"] = "DSR LAUNCH, ConvertToTable, End";
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("DSRLaunch ConvertToTable()", ex.ToString());
        }
        return sb.ToString();
    }
    /// <summary>
    /// Collects the fully filled grid rows into XML and saves the whole entry with one stored
    /// procedure call.
    /// </summary>
    protected void btnSubmit_Click(object sender, EventArgs e)
    {
        Label lblID;
        DataTable dt = new DataTable();
        try
        {
            con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
            con.Open();

            // WriteXml uses the table name as the element for each row, so the procedure receives
            // mytable elements with ID, PQTY and AQTY children.
            dt.TableName = "mytable";
            dt.Columns.Add("ID");
            dt.Columns.Add("PQTY");
            dt.Columns.Add("AQTY");

            foreach (DataGridItem dgItem in dgDSRLaunch.Items)
            {
                DataRow dr = dt.NewRow();
                lblID = (Label)dgItem.FindControl("lblID");
                txtPQTY = (TextBox)dgItem.FindControl("txtPQTY");
                txtAQTY = (TextBox)dgItem.FindControl("txtAQTY");
                // Applies the same all-three-filled rule as Generate. Partially filled rows are
                // dropped from the XML.
                if ((lblID.Text != "") && (txtPQTY.Text != "") && (txtAQTY.Text != ""))
                {
                    dr[0] = lblID.Text;
                    dr[1] = txtPQTY.Text;
                    dr[2] = txtAQTY.Text;
                    dt.Rows.Add(dr);
                }
            }

            string xmlString;
            using (System.IO.StringWriter writer = new System.IO.StringWriter())
            {
                dt.WriteXml(writer);
                xmlString = writer.ToString();
            }

            // Six positional markers, bound in the order date, userid, brandid, outlet plan,
            // outlet actual, xml. That order must match the procedure's parameters.
            query = "Exec [DSRLAUNCH_INSERT] ?,?,?,?,?,?";
            cmd = new OdbcCommand(query, con);
            cmd.Parameters.AddWithValue("@date", txtSysDate.Text);
            cmd.Parameters.AddWithValue("@userid", (string)Session["UserId"] ?? "");
            cmd.Parameters.AddWithValue("@brandid", ddlBrand.SelectedValue.ToString());
            cmd.Parameters.AddWithValue("@outletplan", txtOutletPlan.Text);
            cmd.Parameters.AddWithValue("@outletactual", txtOutletActual.Text);
            cmd.Parameters.AddWithValue("@xml", xmlString);
            cmd.ExecuteNonQuery();
            // After a save, the page returns to brand selection and the entry view.
            ResetPage();
            MultiView1.ActiveViewIndex = 0;
        }

        catch (OdbcException ex)
        {
            exp.WriteToLog("DSRLaunch ConvertToTable()", ex.ToString());
        }
		finally
		{
			if (con.State == ConnectionState.Open)
			{
				con.Close();
			}
		}
    }
    /// <summary>
    /// Goes back to the entry view without resetting, so the values can be edited and Generate
    /// clicked again.
    /// </summary>
    protected void btnClose_Click(object sender, EventArgs e)
    {
        MultiView1.ActiveViewIndex = 0;
    }
}

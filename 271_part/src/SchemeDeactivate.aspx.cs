/*
 * Lists the schemes that fall in an area and a date range as a checkbox list, and writes the boxes
 * back to SchemeMaster as Active flags. On the first request Page_Load sets the range to the
 * current month and fills the list; btnGo_Click refills it with whatever filters are entered.
 * FillSchemeData builds the WHERE text in the strQuery field and ticks each scheme whose Active is
 * false. btnUpdate_Click reverses that mapping, so a ticked box means inactive in both directions.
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
using System.Data.Odbc;

public partial class SchemeDeactivate : System.Web.UI.Page
{
    GenClass genobj = new GenClass();
    Export exp = new Export();
    string strQuery = string.Empty;
    string strAreaId = string.Empty;
    string valuesBeforeOperation = "";
    string valuesAfterOperation = "";
    DateTime date = DateTime.Now;
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            // A range built from the 1st of this month to one day before the 1st of next month
            // always covers the whole current month, whatever its length; a 30-day month gives the
            // 1st through the 30th.
            DateTime FromDt = new DateTime(date.Year, date.Month, 1);
            DateTime ToDt = FromDt.AddMonths(1).AddDays(-1);
            txtFromDt.Text = FromDt.ToString("dd-MMM-yyyy");
            txtToDt.Text = ToDt.ToString("dd-MMM-yyyy");

            FillSchemeData();

        }
    }
    protected void btnGo_Click(object sender, EventArgs e)
    {
        FillSchemeData();
    }
    protected void btnUpdate_Click(object sender, EventArgs e)
    {

        string strDeactive = "0";
        try
        {
            string strConn;
            strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

            OdbcConnection Conn;
            Conn = new OdbcConnection(strConn.Trim());
            Conn.Open();
            // Every listed item is written, not only the ones the user changed, so a click
            // rewrites Active for the whole displayed set.
            foreach (ListItem li in chkScheme.Items)
            {
                // A ticked box stores "0" (inactive) and an unticked one stores "1", matching how
                // FillSchemeData ticks inactive schemes.
                if (li.Selected)
                {
                    strDeactive = "0";
                }
                else
                {
                    strDeactive = "1";
                }
                string strUpdate;
                strUpdate = "update SchemeMaster set Active=? where id=? ";
                valuesBeforeOperation = "Before Update Record From SchemeMaster Active column With schemeId=" + li.Value;
                // A failing row is logged here and the loop moves on to the next scheme; the outer
                // catch only sees errors from opening the connection or the loop itself.
                try
                {
                    OdbcCommand objCommand1;
                    objCommand1 = new OdbcCommand(strUpdate, Conn);
                    objCommand1.Parameters.AddWithValue("@Active", strDeactive);
                    objCommand1.Parameters.AddWithValue("@Id", li.Value);
                    objCommand1.ExecuteNonQuery();
                    objCommand1.Dispose();
                    valuesAfterOperation = "After Update Record From SchemeMaster With schemeId=" + li.Value;
                }
                catch (OdbcException odbcEx)
                {
                    exp.WriteToLog("SchemeDeactivate ASPX.CS, btnUpdate_Click", odbcEx.ToString());
                }
                Session["ErrorPosition"] = "After Update Into SchemeMaster Active column";
            }
            Conn.Close();
        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("SchemeDeactivate ASPX.CS, btnUpdate_Click Function", Ex.ToString());
        }
    }


    void FillSchemeData()
    {
        DataSet oSchemeData = new DataSet();
        try
        {
            // An area name typed in the textbox switches the filter to the ID in txtAreaID;
            // otherwise it uses the session's area plus every area mapped to the login in
            // UserAreaMapping.
            if (txtAreaName.Text != "")
            {
                strAreaId = txtAreaID.Text;
                // Each clause ends in " and " so the next one can be appended; the last four
                // characters are cut off before the query is wrapped.
                strQuery = " schemearea in(select areacode as Areaid from fnGetUserAreaParent('" + EscapeSql(strAreaId) + "') union SELECT Areaid FROM AreaParentList where AreaParentid like '%" + EscapeSql(strAreaId) + "%') and ";
            }
            else
            {
                strAreaId = (string)Session["UserAreaID"];
                strQuery = " schemearea in(select areacode as Areaid from fnGetUserAreaParent('" + EscapeSql(strAreaId) + "') union SELECT Areaid FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + EscapeSql((string)Session["LoginId"]) + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') and ";
            }
            if (txtFromDt.Text.Trim() != "")
            {
                strQuery += " FromDate >='" + EscapeSql(txtFromDt.Text.Trim()) + "' and ";
            }
            if (txtToDt.Text.Trim() != "")
            {
                strQuery += " ToDate <='" + EscapeSql(txtToDt.Text.Trim()) + "' and ";
            }
            if (strQuery.Length > 0)
            {
                // Dropping the last four characters removes the trailing "and " and keeps a space,
                // e.g. "... ToDate <='31-Mar-2024' and " becomes "... ToDate <='31-Mar-2024' "
                // before "Order by" is added.
                strQuery = strQuery.Substring(0, strQuery.Length - 4);
                strQuery = "SELECT distinct SchemeMaster.Id,Schememaster.Name,active FROM SCHEMEMASTER where " + strQuery + "Order by Name";
            }
            else
            {
                strQuery = "SELECT distinct SchemeMaster.Id,Schememaster.Name,active FROM SCHEMEMASTER Order by Name";
                strQuery += "Order by Name";
            }
            oSchemeData = genobj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Scheme", strQuery);
            chkScheme.DataSource = oSchemeData.Tables[0];
            chkScheme.DataTextField = "Name";
            chkScheme.DataValueField = "Id";
            chkScheme.DataBind();
            // DataBind creates one item per row in the same order, so item i pairs with row i; the
            // Id check only ticks an item when that pairing holds.
            for (int i = 0; i < oSchemeData.Tables[0].Rows.Count; i++)
            {
                if (chkScheme.Items[i].Value == oSchemeData.Tables[0].Rows[i]["Id"].ToString())
                {
                    // bool.Parse accepts only "True" or "False" text; any other Active value
                    // throws, is logged below, and leaves the remaining items unticked.
                    if (bool.Parse(oSchemeData.Tables[0].Rows[i]["Active"].ToString()) == true)
                    {
                        chkScheme.Items[i].Selected = false;
                    }
                    else
                    {
                        chkScheme.Items[i].Selected = true;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeDeactivate FillSchemeData Function", ex.ToString());
            exp.WriteToLog("SchemeDeactivate FillSchemeData Function,query", strQuery);
        }
    }

    /// <summary>
    /// Doubles every single quote so the value stays inside one quoted SQL literal, e.g. O'Neil
    /// becomes O''Neil; null stays null and concatenates as an empty string.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }
}

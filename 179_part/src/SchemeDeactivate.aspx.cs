/*
 * Lists schemes filtered by date range and area as a checklist in which a ticked box means
 * inactive, and writes the box states back to SchemeMaster.Active. FillSchemeData builds a
 * filtered ODBC query with positional parameters and binds the checklist. btnUpdate_Click then
 * updates every listed scheme from its box. Both methods share the strQuery field, which the
 * loader logs when a query fails.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;

public partial class SchemeDeactivate : System.Web.UI.Page
{
    GenClass genobj = new GenClass();
    Export exp = new Export();
    protected void Page_Load(object sender, EventArgs e)
    {
        // On first load the range defaults to the current month. AddMonths(1).AddDays(-1) on the
        // 1st gives the month's last day, so a 30-day month yields the 1st to the 30th.
        if (!Page.IsPostBack)
        {
            DateTime FirstDay = new DateTime(date.Year, date.Month, 1);
            DateTime lastDay = FirstDay.AddMonths(1).AddDays(-1);
            txtFromDt.Text = FirstDay.ToString("dd-MMM-yyyy");
            txtToDt.Text = lastDay.ToString("dd-MMM-yyyy");
            FillSchemeData();
        }
    }
    string strQuery = string.Empty;
    string strAreaId = string.Empty;
    string valuesBeforeOperation = "";
    string valuesAfterOperation = "";
    /// <summary>
    /// This field is set when the page object is built, so it has a value before Page_Load uses it
    /// even though it is declared later.
    /// </summary>
    DateTime date = DateTime.Now;
    protected void btnGo_Click(object sender, EventArgs e)
    {

        FillSchemeData();
    }
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        string strCheckSts = "0";
        try
        {
           string strSconn = ConfigurationSettings.AppSettings["ConnectionString"];
            OdbcConnection sConn = new OdbcConnection(strSconn.Trim());
            sConn.Open();
            // Every listed item is written, whether changed or not. A ticked box stores Active 0
            // and an unticked one stores 1, matching how FillSchemeData ticks inactive schemes.
            foreach (ListItem items in chkScheme.Items)
            {
                if (items.Selected)
                {
                    strCheckSts = "0";
                }
                else
                {
                    strCheckSts = "1";
                }
                strQuery = "update SchemeMaster set Active=? where id=? ";
                valuesBeforeOperation = "Before Update Record From SchemeMaster Active column With schemeId=" + items.Value;
                // Each update has its own catch, so a failed scheme is logged and the remaining
                // schemes are still updated.
                try
                {
                    OdbcCommand cmdUpdate = new OdbcCommand(strQuery, sConn);
                    cmdUpdate.Parameters.AddWithValue("@Active", strCheckSts);
                    cmdUpdate.Parameters.AddWithValue("@Id", items.Value);
                    cmdUpdate.ExecuteNonQuery();
                    cmdUpdate.Dispose();
                    valuesAfterOperation = "After Update Record From SchemeMaster With schemeId=" + items.Value;
                }
                catch (OdbcException oEx)
                {
                    exp.WriteToLog("SchemeDeactivate ASPX.CS, btnUpdate_Click", oEx.ToString());
                }
                Session["ErrorPosition"] = "After Update Into SchemeMaster Active column";

            }
            sConn.Close();

        }
        catch (OdbcException oEx)
        {
            exp.WriteToLog("SchemeDeactivate ASPX.CS, btnUpdate_Click Function", oEx.ToString());

        }
    }
    #region FillSchammeData()
    private void FillSchemeData()
    {
        DataSet ds = new DataSet();
        string strFromDt = string.Empty;
        string strToDt = string.Empty;
        string strVoucherNo = string.Empty;
        string strReferenceNo = string.Empty;
        OdbcCommand cmdScheme = new OdbcCommand();
        try
        {

            // A typed area name filters by the area id text box and the areas listed under it.
            // Otherwise the user's session area is used, together with the areas under any area
            // mapped to the user in UserAreaMapping.
            if (txtAreaName.Text != "")
            {
                strAreaId = txtAreaID.Text;
                strQuery = " schemearea in(select areacode as Areaid from fnGetUserAreaParent(?) " +
                    "union SELECT Areaid FROM AreaParentList where AreaParentid like '%' + ? + '%') and ";
                // ODBC parameters are positional, so they must be added in the same order as the ?
                // marks appear in the final text: area first, then the dates.
                cmdScheme.Parameters.AddWithValue("@AreaId", strAreaId ?? string.Empty);
                cmdScheme.Parameters.AddWithValue("@AreaParentId", strAreaId ?? string.Empty);
            }
            else
            {
                strAreaId = (string)Session["UserAreaID"];
                strQuery = " schemearea in(select areacode as Areaid from fnGetUserAreaParent(?) " +
                    "union SELECT Areaid FROM AreaParentList,(select userareaid from UserAreaMapping where UserId =?) as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') and ";
                cmdScheme.Parameters.AddWithValue("@AreaId", strAreaId ?? string.Empty);
                cmdScheme.Parameters.AddWithValue("@UserId", (string)Session["LoginId"] ?? string.Empty);
            }
            if (txtFromDt.Text.Trim() != "")
            {
                // The dates are passed as the trimmed text in the boxes.
                strQuery = strQuery + " FromDate >=? and ";
                cmdScheme.Parameters.AddWithValue("@FromDate", txtFromDt.Text.Trim());
            }

            if (txtToDt.Text.Trim() != "")
            {
                strQuery = strQuery + " ToDate <=? and ";
                cmdScheme.Parameters.AddWithValue("@ToDate", txtToDt.Text.Trim());
            }

            if (strQuery.Length > 0)
            {
                // Every fragment ends with " and ", and cutting four characters leaves a trailing
                // space. For example, "... ToDate <=? and " becomes "... ToDate <=? " before Order
                // by Name is appended.
                strQuery = strQuery.Substring(0, strQuery.Length - 4);
                strQuery = "SELECT distinct SchemeMaster.Id,Schememaster.Name,active FROM SCHEMEMASTER where " + strQuery + "Order by Name";
            }
            else
            {
                strQuery = "SELECT distinct SchemeMaster.Id,Schememaster.Name,active FROM SCHEMEMASTER Order by Name";
                strQuery = strQuery + "Order by Name";
            }



            // The connection is never opened here. The adapter's Fill opens it and closes it
            // again.
            using (OdbcConnection sConn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]))
            {
                cmdScheme.CommandText = strQuery;
                cmdScheme.Connection = sConn;
                OdbcDataAdapter adpScheme = new OdbcDataAdapter(cmdScheme);
                adpScheme.Fill(ds, "Scheme");
            }
            chkScheme.DataSource = ds.Tables[0];
            chkScheme.DataTextField = "Name";
            chkScheme.DataValueField = "Id";
            chkScheme.DataBind();
            // Items are bound in the same order as the rows, so position i pairs them and the Id
            // comparison confirms the pairing. Active true leaves the box clear and false ticks
            // it. A value that Boolean.Parse cannot read ends in the catch below.
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                if (chkScheme.Items[i].Value == ds.Tables[0].Rows[i]["Id"].ToString())
                {
                    if (Boolean.Parse(ds.Tables[0].Rows[i]["Active"].ToString()))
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
        catch (Exception expnFillSchemeData)
        {
            exp.WriteToLog("SchemeDeactivate FillSchemeData Function", expnFillSchemeData.ToString());
            // The query text is logged as well, since it is assembled from optional filters.
            exp.WriteToLog("SchemeDeactivate FillSchemeData Function,query", strQuery);
        }
    }
    #endregion
}

/*
 * Changes which parent a user has in OrganizationTree. Page_Load reads DispOrder, DivisionId, Name
 * and ChildID from the query string on every request. On the first request it also shows the
 * organisation level and child name and fills ddlParent with the distinct parents already used at
 * that level and display order. btnUpdate_Click writes the chosen parent for the ChildID user,
 * relying on Page_Load having reloaded UserId in the same postback.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Configuration;
using System.Data.Odbc;
using genFun;


public partial class editChildParentOrgn : System.Web.UI.Page
{
    /// <summary>
    /// One shared connection, opened and closed around each command.
    /// </summary>
    OdbcConnection odbcCon = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
    OdbcCommand insertCmd = new OdbcCommand();
    OdbcCommand SelectCmd = new OdbcCommand();
    OdbcDataReader odbcReader;
    DataSet ds = new DataSet();
    DataSet ds1 = new DataSet();
    GenClass objgen = new GenClass();
    Export exp = new Export();

    string ChildName = "";
     string UserId = "";

     string strQuery = "";
     string strQuery1 = "";

    int ParentSequenceNo;
    int SelectedParentID;
    int QrId;
    int Qr;
    int QrOlid;
    int DispOrder;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (Request.QueryString.Count > 0)
        {
            // Convert.ToInt32 of a missing key gives 0, but ToString on a missing Name or ChildID
            // throws outside the try.
            DispOrder = Convert.ToInt32(Request.QueryString["DispOrder"]);
            QrId = Convert.ToInt32(Request.QueryString["DivisionId"]);
            ChildName = Request.QueryString["Name"].ToString();
            UserId = Request.QueryString["ChildID"].ToString();
        }

        try
        {
            if (!this.Page.IsPostBack)
            {
                strQuery = "Select ID,Name From OrganizationLevel where Id='"+QrId+"' ";
                insertCmd.Connection = odbcCon;
                insertCmd.CommandText = strQuery;
                odbcCon.Open();
                OdbcDataReader dr1 = insertCmd.ExecuteReader();
                // Read is called once, so only the first matching level is used; column 1 is Name.
                if (dr1.Read())
                {
                    lblOrgType.Text = dr1[1].ToString();
                }
                lblNameBind.Text = ChildName;

                odbcCon.Close();
                insertCmd.Dispose();

                // Offers as parents only users who already appear as ParentId for this orgid and
                // DisplayOrder.
                strQuery1 = @"  select distinct OT.ParentId,UMP.Name from OrganizationTree OT 
                    inner Join USERMASTER UMP on OT.ParentId=UMP.Id
                    where OT.orgid='" + QrId+"' and OT.DisplayOrder='"+DispOrder+"'";

                insertCmd.Connection = odbcCon;
                insertCmd.CommandText = strQuery1;
                odbcCon.Open();
                OdbcDataAdapter da = new OdbcDataAdapter(insertCmd);
                da.Fill(ds1, "Parent");
                ddlParent.DataSource = ds1.Tables["Parent"];
                ddlParent.DataTextField = "Name";
                ddlParent.DataValueField = "ParentId";
                ddlParent.DataBind();
                // The placeholder sits at index 0, so btnUpdate_Click treats SelectedIndex 0 as no
                // choice.
                ddlParent.Items.Insert(0, "Select Parent");
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog(" Page_load event of editChildParentOrgn", ex.Message);
        }


    }
    protected void btnDelete_Click(object sender, EventArgs e)
    {
        
    }
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        // Closes the browser window through script.
        string strClose = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(strClose);
    }
    protected void ddlOrgLevel_SelectedIndexChanged(object sender, EventArgs e)
    {

    }
    protected void ddlParent_SelectedIndexChanged(object sender, EventArgs e)
    {

    }
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        try
        {
            #region Parent Update

            if (ddlParent.SelectedIndex > 0)
            {
                string strSelectedParent = ddlParent.SelectedItem.Value;
                // The two ? markers bind by position to ParentId and then UserId; every
                // OrganizationTree row for that UserId is updated, whatever its orgid.
                SelectCmd.CommandText = "update OrganizationTree" + " set ParentId=? where UserId=?";
                SelectCmd.Parameters.AddWithValue("@ParentId", strSelectedParent);
                SelectCmd.Parameters.AddWithValue("@UserId", UserId);
                SelectCmd.Connection = odbcCon;
                odbcCon.Open();
                SelectCmd.ExecuteNonQuery();
                odbcCon.Close();
            }

            #endregion
        }
        catch (OdbcException ex)
        {
            // Only OdbcException is caught here; any other exception propagates out of the
            // handler.
            exp.WriteToLog("btnUpdate_Click  event of editChildParentOrgn", ex.Message);
        }
    }
}

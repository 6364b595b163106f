/*
 * Lets a user reorder the octroi zone list and save the new order. fillCombo loads each zone with
 * its sequence entry into lbItemSequence, using "Name (order)" as the text and the zone id as the
 * value. On first load, oldDispOrder, newDispOrder and Id in the query string move one item. The
 * up and down buttons call reorderList on the selected entry. btAdd_Click writes positions 1 to n
 * back to the sequence table and rebuilds the sequence-prefixed zone columns of customer rows.
 * btAdd is disabled at the start of every request and enabled only by a move made in that request.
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

public partial class OctoriZoneSequence : System.Web.UI.Page
{
    GenClass getItems = new GenClass();
    private string strConn,strsql, DispOrder, Id;
    private OdbcDataReader rdr;
    private OdbcCommand cmd;
    Report Move = new Report();
    private string buttonClick = "";
    OdbcConnection conn = new OdbcConnection();
    Export exp = new Export();
    /// <summary>
    /// Audit texts. Page_Load rebuilds the "before" text on every request, and oldItem is set only
    /// when a query-string move runs, so on other requests the text ends with "Item".
    /// </summary>
    string valuesBeforeOperation = "";
    string valuesAfterOperation = "";
    private string oldItem,strAreaId,strOctriZone;
    AreaTree areaObj = new AreaTree();
    protected void Page_Load(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in OctroiZoneSequence.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before call to fillCombo()";
        strConn = ConfigurationSettings.AppSettings["connectionstring"];

        strAreaId = (string)Session["UserAreaID"];

        btAdd.Enabled = false;
        
        try
        {
            if (!Page.IsPostBack)
            {
                strOctriZone = getItems.getLabelName("OCTROIZONE");
                // Drops the last two characters of the label name before appending " List :", so
                // "ABCDE" gives "ABC List :".
                lblOctriZone.Text = strOctriZone.Substring(0, strOctriZone.Length-2)+ " List :";
                fillCombo();
                string strOldDispOrder = Request.QueryString["oldDispOrder"];
                string strNewDispOrder = Request.QueryString["newDispOrder"];
                string strItemID = Request.QueryString["Id"];
                if (strNewDispOrder != null)
                {


                    // A target beyond the list is rejected: with 5 items, newDispOrder 7 only sets
                    // the error message.
                    if (int.Parse(strNewDispOrder) > lbItemSequence.Items.Count)
                    {

                        lblErrorMsg.Text = "Display order should not greater than the number of Octroi Zone Sequences";
                    }
                    else
                    {
                        // Entry texts end with " (n)", so cutting at the last space keeps the
                        // name: "North Zone (2)" becomes "North Zone".
                        String selText = lbItemSequence.Items[int.Parse(strOldDispOrder) - 1].Text;
                        string selValue = selText.Remove(selText.LastIndexOf(' '));

                        // The moved entry is rebuilt with its new order in the label and the
                        // query-string Id as its value.
                        ListItem li3 = new ListItem(selValue + " (" + strNewDispOrder + ")", strItemID);
                        // Name of the entry now at the target position, used only in the audit
                        // text.
                        oldItem = lbItemSequence.Items[int.Parse(strNewDispOrder) - 1].Text;
                        oldItem = oldItem.Remove(oldItem.LastIndexOf(' '));

                        // Moving down (old 2 to new 4 in a list A,B,C,D): inserting at index 4
                        // first leaves the old item still at index 1, so it is removed there. The
                        // order is insert, then remove.
                        if ((int.Parse(strOldDispOrder) - int.Parse(strNewDispOrder)) < 0)
                        {
                            lbItemSequence.Items.Insert(int.Parse(strNewDispOrder), li3);
                            lbItemSequence.Items.RemoveAt(int.Parse(strOldDispOrder) - 1);

                        }
                        else if ((int.Parse(strOldDispOrder) - int.Parse(strNewDispOrder)) > 0)
                        {
                            // Moving up (old 4 to new 2 in A,B,C,D) removes first, giving A,B,C,
                            // and then inserts at index 1, giving A,D,B,C. Equal orders change
                            // nothing. Other entries keep their old "(n)" labels, because saving
                            // uses list position and not labels.
                            lbItemSequence.Items.RemoveAt(int.Parse(strOldDispOrder) - 1);
                            lbItemSequence.Items.Insert(int.Parse(strNewDispOrder) - 1, li3);


                        }
                        
                      
                        
                        btAdd.Enabled = true;

                    }
                    Session["ErrorPosition"] = "After call to fillCombo()";
                    lbItemSequence.SelectedIndex = 0;
                }
            }
            valuesBeforeOperation = "Before Changes in OctroiZone Sequence with Item" + oldItem;
            
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("OctroiZoneSequence.aspx.cs:In Page_Load() Function", ex.ToString());
        }
        
    }
      
    private void fillCombo()
    {
        Session["ErrorLocation"] = "Error in OctroiZoneSequence.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before binding lbOctroiZoneSequence";
        
        try
        {
            

            // Joins each OCTROIZONE subgroup with its sequence row, ordered by display order, so
            // list position starts out matching the stored order.
            lbItemSequence.DataSource = FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"],
                       "select Name + ' ' + '(' +CAST(DisplayOrder AS varchar)+ ')' AS Name,Id, DisplayOrder from subgroupmaster, subgroupmastersequence where groupid='OCTROIZONE' and subgroupmaster.id=subgroupmastersequence.subgroupid order by displayorder");
                     
            lbItemSequence.DataTextField = "Name";
            lbItemSequence.DataValueField = "id";
            lbItemSequence.DataBind();
            Session["ErrorPosition"] = "After binding lbOctroiZone";

        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("OctroiZoneSequence.aspx.cs:In fillCombo() Function", ex.ToString());
        }
       
    }
    /// <summary>
    /// Runs the SQL passed as TableName and also uses that text as the DataTable name. Binding the
    /// DataSet lets the list use its first table. ODBC errors are logged and the DataSet is
    /// returned possibly empty.
    /// </summary>
    public DataSet FillDropDown(String connectionString, String TableName)
    {
        Session["ErrorLocation"] = "Error in OctroiZoneSequence.aspx.cs:In FillDropDown()";
        Session["ErrorPosition"] = "Before OdbcConnection";

        DataSet ds = new DataSet();
        OdbcConnection cn = new OdbcConnection(connectionString);
        try
        {
            
            cn.Open();
            OdbcDataAdapter da = new OdbcDataAdapter(TableName, cn);
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds, TableName);

            Session["ErrorPosition"] = "After da.Fill()";
            
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("OctroiZoneSequence.aspx.cs:In FillDropDown() Function", ex.ToString());
            
        }
        finally
        {
            if (cn.State == ConnectionState.Open)
            {
                cn.Close();
            }
        }
        return ds;
    }

    /// <summary>
    /// Enables saving and records the direction in session, where btAdd_Click reads it back.
    /// </summary>
    protected void btnRowsUP_Click(object sender, EventArgs e)
    {
        btAdd.Enabled = true;
        Move.reorderList(lbItemSequence, true);

        buttonClick = "Up";
        Session["sessbuttonClick"] = buttonClick;
    }
    protected void btnRowDown_Click(object sender, EventArgs e)
    {
        btAdd.Enabled = true;
        Move.reorderList(lbItemSequence, false);
        buttonClick = "Down";
        Session["sessbuttonClick"] = buttonClick;

    }
    /// <summary>
    /// Saves the list order as it appears: the first entry gets DisplayOrder 1, the second 2, and
    /// so on, keyed by each entry's value as subgroupid. An audit entry is added before and after
    /// each update, so a list of n entries writes 2n entries.
    /// </summary>
    protected void btAdd_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in OctroiZoneSequence.aspx.cs:In btAdd_Click()";
        Session["ErrorPosition"] = "Before Updation in subgroupmaster Table";
        string btnOpns            = (string)Session["sessbuttonClick"];
        
        int i = 1;
        try
        {
            conn = new OdbcConnection(strConn);
            conn.Open();
            for (int cntr= 0;cntr<lbItemSequence.Items.Count;cntr++)
            {
               areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesBeforeOperation,
                 DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                string selText = lbItemSequence.Items[cntr].Text;
                string selValue = selText.Remove(selText.LastIndexOf(' '));

                strsql = "Update subgroupmastersequence set Displayorder=? where subgroupid =?";

                valuesAfterOperation = "After Updated Record From subgroupmastersequence with Displayorder " +
                                              i + " And Name=" + lbItemSequence.Items[cntr].Text;
               
               cmd = new OdbcCommand(strsql, conn);
               cmd.Parameters.AddWithValue("@DisplayOrder", i);
               cmd.Parameters.AddWithValue("@SubGroupId", lbItemSequence.Items[cntr].Value);
               cmd.ExecuteNonQuery();
               areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation,
                   DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
               i=i+1;
            }
            
           

            // Rebuilds each customer's sequence column as "{" + two-digit order + "}" + zone name:
            // order 3 gives "{03}North" and 12 gives "{12}North". Orders of 100 or more keep all
            // their digits.
            strsql = "UPDATE PCUSTOMER SET OCTROIZONESEQUENCE = '{'+  case when len(cast(A.DISPLAYORDER as varchar)) = 1 then '0'+cast(A.DISPLAYORDER as varchar) else cast(A.DISPLAYORDER as varchar) end  +'}' + OCTROIZONE FROM PCUSTOMER P,(SELECT DISTINCT DISPLAYORDER,SUBGROUPID FROM SUBGROUPMASTERSEQUENCE,PCUSTOMER WHERE SUBGROUPID=PCUSTOMER.OCTROIZONEID)AS A  WHERE A.SUBGROUPID=P.OCTROIZONEID";
            cmd = new OdbcCommand(strsql, conn);
            cmd.ExecuteNonQuery();
            
            strsql = "UPDATE PCUSTOMER SET OCTROIZONEALIASSEQUENCE = '{'+ case when len(cast(A.DISPLAYORDER as varchar)) = 1 then '0'+cast(A.DISPLAYORDER as varchar) else cast(A.DISPLAYORDER as varchar) end  +'}' + OCTROIZONEALIAS FROM PCUSTOMER P,(SELECT DISTINCT DISPLAYORDER,SUBGROUPID FROM SUBGROUPMASTERSEQUENCE,PCUSTOMER WHERE SUBGROUPID=PCUSTOMER.OCTROIZONEID)AS A  WHERE A.SUBGROUPID=P.OCTROIZONEID";
            cmd = new OdbcCommand(strsql, conn);
            cmd.ExecuteNonQuery();

            // The flag must be the exact string "true" for the distributor customer table to be
            // updated the same way.
            if (Session["flagIsDiffImport"].ToString() == "true")
            {
                strsql = "UPDATE DISTRIBUTORITEMCUSTOMER SET OCTROIZONESEQUENCE = '{'+  case when len(cast(A.DISPLAYORDER as varchar)) = 1 then '0'+cast(A.DISPLAYORDER as varchar) else cast(A.DISPLAYORDER as varchar) end  +'}' + OCTROIZONE FROM DISTRIBUTORITEMCUSTOMER P,(SELECT DISTINCT DISPLAYORDER,SUBGROUPID FROM SUBGROUPMASTERSEQUENCE,DISTRIBUTORITEMCUSTOMER WHERE SUBGROUPID=DISTRIBUTORITEMCUSTOMER.OCTROIZONEID)AS A  WHERE A.SUBGROUPID=P.OCTROIZONEID";
                cmd = new OdbcCommand(strsql, conn);
                cmd.ExecuteNonQuery();

                strsql = "UPDATE DISTRIBUTORITEMCUSTOMER SET OCTROIZONEALIASSEQUENCE = '{'+ case when len(cast(A.DISPLAYORDER as varchar)) = 1 then '0'+cast(A.DISPLAYORDER as varchar) else cast(A.DISPLAYORDER as varchar) end  +'}' + OCTROIZONEALIAS FROM DISTRIBUTORITEMCUSTOMER P,(SELECT DISTINCT DISPLAYORDER,SUBGROUPID FROM SUBGROUPMASTERSEQUENCE,DISTRIBUTORITEMCUSTOMER WHERE SUBGROUPID=DISTRIBUTORITEMCUSTOMER.OCTROIZONEID)AS A  WHERE A.SUBGROUPID=P.OCTROIZONEID";
                cmd = new OdbcCommand(strsql, conn);
                cmd.ExecuteNonQuery();
            }

            
           
            // Reloads from the database so the labels show the newly saved orders.
            fillCombo();
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("OctroiZoneSequence.aspx.cs:In btAdd_Click() Function", ex.ToString());
        }
        finally
        {
            if(conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        lbItemSequence.SelectedIndex = 0;
    }
    

    protected void btnUpdateDisp_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in OctroiZoneSequence.aspx.cs:In btnUpdateDisp_Click()";
        Session["ErrorPosition"] = "Before Select Query";
        // A selection is required. If SelectedIndex is -1, nothing is done.
        if (lbItemSequence.SelectedIndex < 0)
        {
            return;
        }
        String selText = lbItemSequence.Items[lbItemSequence.SelectedIndex].Text;
        string selValue = selText.Remove(selText.LastIndexOf(' '));
        try
        {
            // Looks up the selected zone by name within OCTROIZONE. If several rows share the
            // name, the loop leaves the last row's values.
            strsql = "SELECT ID,DISPLAYORDER FROM SUBGROUPMASTER, SUBGROUPMASTERSEQUENCE WHERE SUBGROUPMASTER.ID = SUBGROUPMASTERSEQUENCE.SUBGROUPID AND NAME=? AND GROUPID='OCTROIZONE'";
            conn = new OdbcConnection(strConn);
            conn.Open();
            cmd = new OdbcCommand(strsql, conn);
            cmd.Parameters.AddWithValue("@Name", selValue);
            rdr = cmd.ExecuteReader();
            Session["ErrorPosition"] = "After cmd.ExecuteReader()";
            while (rdr.Read())
            {
                Id = rdr["id"].ToString();
                DispOrder = rdr["DisplayOrder"].ToString();
            }

        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("OctroiZoneSequence.aspx.cs:In btnUpdateDisp_Click() Function", ex.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }

        // If no row matched, Id and DispOrder remain null and concatenate as empty strings in the
        // URL.
        String win = "SequenceDetails.aspx?GroupId=OCTROIZONE&PageName=OctoriZoneSequence&DispOrder=" + DispOrder + "&Id=" + Id;


        // Opens SequenceDetails.aspx in a popup named "AddDisplayOrder", passing the group, this
        // page's name and the selected entry's order and id.
        String strScript = "<Script language=javascript>mywin=window.open('','AddDisplayOrder','status=no,scrollbars=0,width=500,height=300,location=centre,top=200');mywin.location.href='" + win +"';mywin.focus();</script>";
        
        Response.Write(strScript);
      
        
    }
       
}

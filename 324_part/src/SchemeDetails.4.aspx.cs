/*
 * Handles postbacks for editing a scheme. It deletes slab rows inside a transaction with audit
 * entries, builds and duplicate-checks a scheme name, and re-checks a scheme's stored items in the
 * brand tree when an existing scheme is picked. It also toggles the customer and group controls
 * and keeps the chosen areas and group values in session state. Several members share
 * Session["TempSchemeArea"], Session["CopySchemeArea"] and Session["dtGroupValue"], along with a
 * ViewState flag that decides between the customer-group tree and the checklist. Single-value
 * lookups and the audit insert go through ReturnScalerWithParameters, which opens its own
 * connection for each call.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Data.Odbc;
using System.Data.Sql;
public partial class SchemeDetails : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState 
{
    /// <summary>
    /// Only the "Delete" command acts. The slab number is read from cell 1 of the clicked row and
    /// deleted together with the scheme id held in hfSchemeid. Audit entries are written before and
    /// after, and the page is reloaded through Button2_Click.
    /// </summary>
    protected void dgSchemeSlabs_ItemCommand(object source, DataGridCommandEventArgs e)
    {
        if (e.CommandName == "Delete")
        {
            // Int32.Parse throws FormatException when the cell text is not a number, and that
            // exception is not an OdbcException, so the catch block below does not handle it.
            int intSchemeSlab = Int32.Parse(e.Item.Cells[1].Text);
            OdbcConnection objCon = null;
            OdbcCommand objCmd = null;
            OdbcTransaction objTrans = null;
            try
            {
                // ErrorLocation and ErrorPosition are overwritten as each step passes, so the last
                // stored value shows how far the method got before a failure.
                Session["ErrorLocation"] = "SchemeDetails ASPX.CS Class, btnDelete_Click Event";

                Session["ErrorPosition"] = "Before OdbcConnection";
                objCon = new OdbcConnection();
                objCon.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
                objCon.Open();
                Session["ErrorPosition"] = "After OdbcConnection";
                objCmd = new OdbcCommand();
                // The transaction starts only after Open. The command is then bound to both the
                // connection and the transaction, because ADO.NET refuses to run a command on a
                // connection with a pending local transaction unless the command's Transaction is
                // set.
                objTrans = objCon.BeginTransaction();
                Session["ErrorPosition"] = "After BeginTransaction";

                objCmd.Connection = objCon;
                objCmd.Transaction = objTrans;

                Session["ErrorPosition"] = "Before ExecuteNonQuery For Delete On SchemeSlabs";
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                
                WriteToSelsalixAuditLog("Logging in for Scheme Master Slab Delete");

                // ODBC binds ? markers by position, so the parameters must be added in this order,
                // SchemeId then Slab; the names given to AddWithValue are ignored.
                string strDelCmd = "DELETE FROM schemeslabs WHERE SchemeId=? and Slab = ?";

                valuesAfterOperation = "After Deleted Record From schemeslabs with SchemeId " + hfSchemeid.Value;


                objCmd.CommandText = strDelCmd;
                objCmd.Parameters.AddWithValue("@SchemeId", hfSchemeid.Value);
                // The slab goes back to text after parsing, so cell text "3" is sent as "3".
                objCmd.Parameters.AddWithValue("@Slab", intSchemeSlab.ToString());
                objCmd.ExecuteNonQuery();

                // This second audit entry uses the text set just above, which names the scheme id
                // whose slab was removed.
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                Session["ErrorPosition"] = "After ExecuteNonQuery For Delete On SchemeSlabs";

                // Commit is reached only when every earlier step succeeded; on an OdbcException
                // the rollback in the catch block undoes the delete.
                objTrans.Commit();

                WriteToSelsalixAuditLog("Logging out for Scheme Master Slab Delete");

            }
            catch (OdbcException SelectException)
            {
                // The ODBC failure is logged, the transaction is rolled back if it was started,
                // and the message is shown in lblErrorMsg instead of being rethrown.
                exp.WriteToLog("SchemeDetails ASPX.CS Class, btnDelete_Click Event", SelectException.ToString());
                if (objTrans != null)
                {
                    objTrans.Rollback();
                }
                lblErrorMsg.Text = "Can't Delete Record !" + SelectException.Message.ToString ();

                WriteToSelsalixAuditLog("Logging out for Scheme Master Slab Delete with exception");
            }
            finally
            {
                objCon.Close();
            }
            // The refresh runs after a successful delete and after a handled ODBC failure alike,
            // so the grid is rebound in both cases.
            Button2_Click(null,null);
        }
    }


    /// <summary>
    /// Changing the scheme type rebuilds the item tree for the new type.
    /// </summary>
    protected void rblSchemeType_SelectedIndexChanged(object sender, EventArgs e)
    {
        PopulateBrandTree();
    }
    /// <summary>
    /// Builds the name as alias_monthyear_brand_sizes, with _remark added when a remark is entered.
    /// The items come from the stored SCHEMEDETAILS value when an existing scheme is selected, and
    /// from Item otherwise. A duplicate in SCHEMEMASTER only sets an error message; the name is
    /// still returned. For example, alias "AR", month text "X", brand "BR", sizes "S1_S2" and no
    /// remark give "AR_X_BR_S1_S2".
    /// </summary>
    public string SchemeName(string[] Item)
    {
        string Name = "";
        string strFromDate = "";
        string strToDate = "";
        string _Brand = "";
        string _ItemSize = "";
        string SPFileName = "";
        string SelectedItem = "";
        string FromToDate = "";
        string MonthYearFormat = "";
        List<string> lstItemIds = new List<string>();
        if(ddlScheme.SelectedIndex > 0)
        {
            SPFileName = "SELECT CONTROLVALUE FROM SCHEMEDETAILS WHERE CONTROLID='ITEM' AND SCHEMEID = ?";
            SelectedItem = ReturnScalerWithParameters(SPFileName, ddlScheme.SelectedValue.ToString());
            // The stored value is a comma list of quoted ids, so "'A1','B2'" becomes the plain
            // parameter values A1 and B2.
            foreach (string strItem in SelectedItem.Split(new char[] { ',' }))
            {
                lstItemIds.Add(strItem.Replace("'", ""));
            }
        }

        else
        {
            // Null slots in Item are skipped, so only real ids reach the list.
            for (int I = 0; I < Item.Length; I++)
            {
                if (Item[I] != null)
                {
                    SelectedItem = SelectedItem + "'" + Item[I] + "'" + ",";
                    lstItemIds.Add(Item[I]);
                }

            }
            // This drops the trailing comma. If every slot was null, SelectedItem is empty and
            // Substring(0, -1) throws ArgumentOutOfRangeException.
            SelectedItem = SelectedItem.Substring(0, SelectedItem.Length - 1);
        }
        // One marker is made per id, so three ids give "?,?,?" and the IN lists below stay
        // parameterized, with the ids bound in list order.
        string strItemParameters = string.Join(",", lstItemIds.ConvertAll(s => "?"));

        // TempSchemeArea is a comma list of area ids, and only the first area's alias is used.
        // Despite its name, strFromDate receives that alias.
        string[] strSchemeArea = (Session["TempSchemeArea"].ToString().Split(','));
        SPFileName = "select Alias from SUBGROUPMASTER where id = ?";
        strFromDate = ReturnScalerWithParameters(SPFileName, strSchemeArea[0]);

        // Two SETTINGS rows choose which date label supplies the month/year part and the format
        // string for it. Any other setting value leaves strToDate empty, so the name gets an empty
        // segment.
        FromToDate = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["connectionstring"], "select Name from SETTINGS where ID ='MONTHYEARFORSCHEME'");
        MonthYearFormat = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["connectionstring"], "select Name from SETTINGS where ID ='MONTHYEARFORMATFORSCHEME'");

        if (FromToDate == "FROMDATE")
        {
            DateTime d = DateTime.Parse(lblFromDt.Text);
            strToDate = d.ToString(MonthYearFormat);
        }
        else if (FromToDate == "TODATE")
        {
            strToDate = DateTime.Parse(lblToDt.Text).ToString(MonthYearFormat);
        } 
    
        // "top 1" with no ORDER BY returns a single brand alias even when the items span several
        // brands.
        SPFileName = "select top 1 BRANDALIAS from PItem where ItemId in(" + strItemParameters + ")";
        _Brand = ReturnScalerWithParameters(SPFileName, lstItemIds.ToArray());

        // FOR XML PATH('') joins the distinct size aliases, each followed by "_", into one string;
        // sizes S1 and S2 give "S1_S2_".
        SPFileName = "SELECT SUBSTRING((SELECT '' + ITEMSIZEALIAS + '_' FROM (select distinct ITEMSIZEALIAS from PItem where ItemId in(" + strItemParameters + ")) as ptem FOR XML PATH('')),0,150000)";
        _ItemSize = ReturnScalerWithParameters(SPFileName, lstItemIds.ToArray());
        // The trailing underscore is cut, so "S1_S2_" becomes "S1_S2". When no size row exists,
        // the helper returns "" and this Substring throws.
        _ItemSize = _ItemSize.Substring(0, _ItemSize.Length - 1);
        
        // The remark is tested after trimming, but the untrimmed text is what gets appended.
        if (txtRemark.Text.Trim() == "")
        {
            Name = strFromDate +"_"+ strToDate + "_" +  _Brand + "_" + _ItemSize;

        }
        else
        {
            Name = strFromDate + "_" + strToDate + "_" + _Brand + "_" + _ItemSize + "_" + txtRemark.Text;
        }

        // hfEdit "1" means an existing scheme is being edited, so its own id is excluded from the
        // duplicate count. Quotes are doubled because these values are placed straight into the
        // SQL text.
        if (hfEdit.Value == "1")
        {
            SPFileName = "select COUNT(*) from SCHEMEMASTER where Name ='" + Name.Replace("'", "''") + "' and id <> '" + hfSchemeid.Value.Replace("'", "''") + "'";
          
        }
        else
        {
            SPFileName = "select COUNT(*) from SCHEMEMASTER where Name ='" + Name.Replace("'", "''") + "'";
       
        }
        int cnt = Int32.Parse(cmGen.ReturnScaler(ConfigurationSettings.AppSettings["connectionstring"], SPFileName));
        // A clash only sets the message; the method still returns the name, so any save decision
        // must be made after this call.
        if (cnt > 0)
        {
            lblErrorMsg.Text = "Scheme Name allready exists.";

        }
        return Name;
    }
    /// <summary>
    /// The tree is rebuilt only when the first scheme type is chosen and ddlScheme is at index 0.
    /// </summary>
    protected void lblFromDt_TextChanged(object sender, EventArgs e)
    {

        if (rblSchemeType.SelectedIndex == 0 && ddlScheme.SelectedIndex == 0)
        {
            PopulateBrandTree();
        }
      
    }
    /// <summary>
    /// Applies the same condition as the from-date handler, so either date change rebuilds the tree
    /// the same way.
    /// </summary>
    protected void lblToDt_TextChanged(object sender, EventArgs e)
    {

        if (rblSchemeType.SelectedIndex == 0 && ddlScheme.SelectedIndex == 0)
        {
            PopulateBrandTree();
        }
      
    }
    /// <summary>
    /// Rebuilds the tree, then loads the chosen scheme's settings. A group scheme keeps the tree
    /// editable. Any other scheme has its stored items re-checked and the tree locked. Index 0
    /// restores the user's own area and unlocks the controls.
    /// </summary>
    protected void ddlScheme_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The tree must be repopulated before the stored items are checked, otherwise there are no
        // nodes to mark.
        PopulateBrandTree();
        string strGroupScheme = string.Empty;
        //Remove Session Variable For Populating Values While Editing Existing RECORD.
        if (Session["SchemeArray"] != null)
            Session.Remove("SchemeArray");
        try
        {
            if (ddlScheme.SelectedIndex > 0)
            {
                // isnull turns a NULL flag into false. The result is compared with "True", which
                // is the text a boolean result gives.
                strQuery = "select isnull(groupscheme,'false') from schememaster where id=?";
                strGroupScheme = ReturnScalerWithParameters(strQuery, ddlScheme.SelectedValue);

                

                strQuery = "select SchemeArea from SCHEMEMASTER where ID = ?";
                string strSchemeArea = ReturnScalerWithParameters(strQuery, ddlScheme.SelectedValue);


                // SchemeAreaID now follows the selected scheme's stored area instead of the user's
                // area.
                Session["SchemeAreaID"] = strSchemeArea;

                rblSchemeType.Enabled = false;
                if (strGroupScheme == "True")
                {
                    tvBrand.Enabled = true;
                    chkGroupScheme.Enabled = false;
                }
                else
                {
                    // The shared connection con is opened here, and the finally block closes it
                    // even if the lookup or the tree walk throws.
                    con.Open();
                    strQuery = "SELECT CONTROLVALUE FROM SCHEMEDETAILS WHERE CONTROLID='ITEM' AND SCHEMEID = ?";
                    cm = new OdbcCommand(strQuery, con);
                    cm.Parameters.AddWithValue("@SchemeId", ddlScheme.SelectedValue);
                    object objItemvalue = cm.ExecuteScalar();

                    string[] strItemvalue = null;
                    if (!(objItemvalue == null || objItemvalue == DBNull.Value))
                    {
                        strItemvalue = objItemvalue.ToString().Split(new char[] { ',' });
                        for (int getitemval = 0; getitemval < strItemvalue.Length; getitemval++)
                        {
                            int nodeCount = tvBrand.Nodes.Count;
                            // For each stored id, every top-level node is tried. Nodes with
                            // children are searched through FindChildNodes, while a childless top
                            // node is compared directly and checked, and its parent is expanded
                            // when it has one.
                            for (int nodes = 0; nodes < tvBrand.Nodes.Count; nodes++)
                            {
                                TreeNode parentNode = tvBrand.Nodes[nodes];
                                if (parentNode.ChildNodes.Count > 0)
                                {
                                    FindChildNodes(parentNode, strItemvalue[getitemval].Replace("'", ""));
                                }
                                else
                                {
                                    if (parentNode.Value == strItemvalue[getitemval].Replace("'", ""))
                                    {
                                        parentNode.Checked = true;
                                        if (parentNode.Parent != null)
                                            parentNode.Parent.Expand();
                                    }
                                }

                            }

                        }
                    }
                    // A non-group scheme is locked to its stored items, and group-scheme selection
                    // stays available instead.
                    tvBrand.Enabled = false;
                    chkGroupScheme.Enabled = true;
                    con.Close();
                }

                // Generation rates are loaded for the chosen scheme after the tree state is
                // settled.
                ReturnGenerationRateDictionary(ddlScheme.SelectedValue);

            }
            else
            {
                Session["SchemeAreaID"] = (string)Session["UserAreaID"];
                rblSchemeType.Enabled = true;
                tvBrand.Enabled = true;
                chkGroupScheme.Enabled = true;
            }
        }
        catch (Exception ex)
        {
            // Any failure is logged and swallowed, so the page still renders. The finally block
            // closes both connections if they are still open.
            exp.WriteToLog("SchemeDetails.aspx.cs :ddlScheme_SelectedIndexChanged ", ex.ToString());
        }
        finally
        {
            if(con.State == System.Data.ConnectionState.Open)
                con.Close();
            if (conn.State == System.Data.ConnectionState.Open)
                conn.Close();
        }
    }
    /// <summary>
    /// Value "1" forces the beneficiary to "1" and disables all customer and group selection
    /// controls. Any other value re-enables them but leaves the beneficiary choice as it was.
    /// </summary>
    protected void rblSchemeApplicable_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (rblSchemeApplicable.SelectedValue == "1")
        {
            rblSchemeBeneficiary.SelectedValue = "1";
            rblSchemeBeneficiary.Enabled = false;
            txtCustomerName.Enabled = false;
            btnAddCustomer.Enabled = false;
            btnRemove.Enabled = false;
            lstCustomer.Enabled = false;

            ddlGroup.Enabled = false;
            chkAllGroup.Enabled = false;
            chkGroup.Enabled = false;
            btnAddGroupValue.Enabled = false;
            btnRemoveGroupValue.Enabled = false;
            lstValue.Enabled = false;
            tvCustomerGroup.Enabled = false;

        }
        else
        {
            rblSchemeBeneficiary.Enabled = true;
            txtCustomerName.Enabled = true;
            btnAddCustomer.Enabled = true;
            btnRemove.Enabled = true;
            lstCustomer.Enabled = true;

            ddlGroup.Enabled = true;
            chkAllGroup.Enabled = true;
            chkGroup.Enabled = true;
            btnAddGroupValue.Enabled = true;
            btnRemoveGroupValue.Enabled = true;
            lstValue.Enabled = true;
            tvCustomerGroup.Enabled = true;


        }
    }
    /// <summary>
    /// Index 0 resets to the empty checklist mode; any other group loads its values.
    /// </summary>
    protected void ddlGroup_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The tree flag is kept in ViewState and copied back into the field on each postback,
        // because page fields do not survive between requests.
        strSchemeCustomerGroupTree = (string)ViewState["strSchemeCustomerGroupTree"];
        if (ddlGroup.SelectedIndex == 0)
        {
            tvCustomerGroup.Visible = false;
            chkGroup.Visible = true;
            chkAllGroup.Visible = true;
            chkAllGroup.Checked = false;
            chkGroup.Items.Clear();
        
        }
        else
        {
            LoadClassification();
        }
    }
    /// <summary>
    /// The customer-group tree is shown only for CUSTOMERGROUP when the ViewState flag is "1";
    /// otherwise the checklist is shown. The checklist is then bound to distinct id and name pairs
    /// from PCustomer, and the values saved earlier for this group are marked again.
    /// </summary>
    private void LoadClassification()
    {
        strSchemeCustomerGroupTree = (string)ViewState["strSchemeCustomerGroupTree"];
        if (ddlGroup.SelectedValue =="CUSTOMERGROUP" && strSchemeCustomerGroupTree == "1")
        {
            tvCustomerGroup.Visible = true;
            chkAllGroup.Visible = false;
            chkGroup.Visible = false;
        }
        else
        {
            tvCustomerGroup.Visible = false;
            chkGroup.Visible = true;
            chkAllGroup.Visible = true;
            chkAllGroup.Checked = false;
        }

        // The group value is used as a column name, with "]" doubled so it stays inside the
        // bracketed identifier. Group "Region" reads columns [RegionID] and [Region].
        string strGroupColumn = ddlGroup.SelectedValue.Replace("]", "]]");
        string strQuery = "select distinct [" + strGroupColumn + "ID] as ID,[" + strGroupColumn + "] as Name from PCustomer where [" + strGroupColumn  + "ID] <> '' or [" + strGroupColumn +"ID] is not null order by Name"; 
        DataSet ds = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
        chkGroup.DataSource = ds;
        chkGroup.DataTextField = "Name";
        chkGroup.DataValueField = "id";
        chkGroup.DataBind();
        chkAllGroup.Text = "All " + ddlGroup.SelectedItem.Text;

        // dtGroupValue has the columns GroupID, ControlID and ControlText, and only the rows of
        // the current group are taken.
        dtGroupValue = (DataTable)Session["dtGroupValue"];
        DataRow[] rows = dtGroupValue.Select("GroupID ='" + ddlGroup.SelectedValue.Replace("'", "''") + "'");

        string strGroupId="";
        if (ddlGroup.SelectedValue =="CUSTOMERGROUP" && strSchemeCustomerGroupTree == "1")
        {
            // The whole tree is cleared first, so afterwards only the saved ids remain checked.
            UncheckTreeView(tvCustomerGroup);
            foreach(DataRow dr in rows)
            { 
                int nodeCount = tvCustomerGroup.Nodes.Count;
                for (int nodes = 0; nodes < tvCustomerGroup.Nodes.Count; nodes++)
                {
                    strGroupId = dr["ControlID"].ToString();
                    TreeNode parentNode = tvCustomerGroup.Nodes[nodes];
                    if (parentNode.ChildNodes.Count > 0)
                    {
                        FindChildNodes(parentNode, strGroupId );
                    }
                    else
                    {
                        if (parentNode.Value == strGroupId )
                        {
                            parentNode.Checked = true;
                        }
                    }
                }
             }  
        }
        else
        {
            // In checklist mode, each saved ControlID selects the list item with the same value.
            foreach (DataRow dr in rows)
            {
                strGroupId = dr["ControlID"].ToString();
                foreach (ListItem li in chkGroup.Items)
                {
                    if (li.Value == strGroupId)
                    {
                        chkGroup.Items[chkGroup.Items.IndexOf(li)].Selected = true;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Replaces the current group's saved values with the current selection. The old rows for the
    /// GroupID are removed, then one row is added for each checked leaf node or selected checklist
    /// item. If nothing is selected, the group's entries are simply cleared. The list box is then
    /// rebound from the table.
    /// </summary>
    protected void btnAddGroupValue_Click(object sender, EventArgs e)
    {
        dtGroupValue = (DataTable)Session["dtGroupValue"];

        DataRow[] rows = dtGroupValue.Select("GroupID ='" + ddlGroup.SelectedValue.Replace("'", "''") + "'");
        foreach (DataRow row in rows)
            dtGroupValue.Rows.Remove(row);
        strSchemeCustomerGroupTree = (string)ViewState["strSchemeCustomerGroupTree"];
        if (ddlGroup.SelectedValue == "CUSTOMERGROUP" && strSchemeCustomerGroupTree == "1")
        {
            if (tvCustomerGroup.CheckedNodes.Count > 0)
            {
                foreach (TreeNode node in tvCustomerGroup.CheckedNodes)
                {
                    // Only checked leaf nodes are stored; checked parent nodes are skipped.
                    if (node.ChildNodes.Count == 0 && node.Checked)
                    {
                        // Rows.Add fills columns by position: GroupID, ControlID, then display
                        // text such as "Region:North".
                        dtGroupValue.Rows.Add(ddlGroup.SelectedValue, node.Value, ddlGroup.SelectedItem.Text.ToString() + ":" + node.Text);
                    }
                } 
            }
        }
        else
        {
            foreach (ListItem li in chkGroup.Items)
            {
                if (li.Selected)
                {
                    dtGroupValue.Rows.Add(ddlGroup.SelectedValue, li.Value, ddlGroup.SelectedItem.Text.ToString() + ":" + li.Text);
                }
            }
        }

        Session["dtGroupValue"] = dtGroupValue;
        lstValue.Items.Clear();
        lstValue.DataSource = dtGroupValue;
        lstValue.DataTextField = "ControlText";
        lstValue.DataValueField = "ControlID";
        lstValue.DataBind();
    }
    /// <summary>
    /// Removes the selected entry from lstValue and the row at the same index in dtGroupValue. This
    /// relies on the list and the table being in the same order, which holds because the list is
    /// bound from the table. If the entry belongs to the group now shown, its checklist item is
    /// also cleared.
    /// </summary>
    protected void btnRemoveGroupValue_Click(object sender, EventArgs e)
    {
        int a=0;
        string strGroup="";
        string strGroupId="";
        dtGroupValue = (DataTable)Session["dtGroupValue"];
        for (int i = 0; i <= lstValue.Items.Count; i++)
        {
            if (lstValue.SelectedIndex != -1)
            {
                strGroup = lstValue.SelectedItem.Text;
                // The group name is the text before the first colon, so "Region:North" gives
                // "Region". Texts added by btnAddGroupValue_Click always contain the colon.
                strGroup = strGroup.Substring(0, strGroup.IndexOf(":"));
                if (strGroup == ddlGroup.SelectedItem.Text)
                {
                    strGroupId = lstValue.SelectedValue;
                    foreach (ListItem li in chkGroup.Items)
                    {
                        if (li.Value == strGroupId)
                        {
                            chkGroup.Items[chkGroup.Items.IndexOf(li)].Selected = false;
                        }
                    }
                }


                // The index is taken before the item is removed, so the list item and the table
                // row at the same position are dropped together.
                a = lstValue.SelectedIndex;
                lstValue.Items.RemoveAt(a);
                dtGroupValue.Rows[a].Delete();
            }

        }
        // The list is rebound from the table after removal so it matches the rows that remain.
        lstValue.Items.Clear();
        lstValue.DataSource = dtGroupValue;
        lstValue.DataTextField = "ControlText";
        lstValue.DataValueField = "ControlID";
        lstValue.DataBind();
        Session["dtGroupValue"] = dtGroupValue;
        if (ddlGroup.SelectedIndex == 0)
        {
            tvCustomerGroup.Visible = false;
            chkGroup.Visible = true;
            chkAllGroup.Visible = true;
            chkAllGroup.Checked = false;
            chkGroup.Items.Clear();

        }
        else
        {
            LoadClassification();
        }
    }
    /// <summary>
    /// Clears every root node, and the node overload walks down through all descendants
    /// recursively.
    /// </summary>
    public void UncheckTreeView(TreeView tv)
    {
        foreach (TreeNode tn in tv.Nodes)
        {
            tn.Checked = false;
            UncheckTreeView(tn);
        }
    }
    public void UncheckTreeView(TreeNode node)
    {
        foreach (TreeNode tn in node.ChildNodes)
        {
            tn.Checked = false;
            UncheckTreeView(tn);
        }
    }
    /// <summary>
    /// Adds the area typed in the name and id boxes to lstArea unless an identical item is already
    /// there. The id is appended to the comma list TempSchemeArea and its integer form to the pipe
    /// list CopySchemeArea. With "3,7" and "3|7", adding id "012" gives "3,7,012" and "3|7|12".
    /// Distributors and the tree are then reloaded.
    /// </summary>
    protected void btnAddArea_Click(object sender, EventArgs e)
    {
        string strSchemeArea = (string)Session["TempSchemeArea"];
        string strCopySchemeArea = (string)Session["CopySchemeArea"];
        if (txtAreaName.Text != "")
        {
            ListItem li = new ListItem();
            li.Text = txtAreaName.Text;
            li.Value = txtAreaID.Text;
            // ListItem equality compares both Text and Value, so the same id under a different
            // name is still added to the list box.
            if (! lstArea.Items.Contains(li))
            {
                lstArea.Items.Add(li);

                // Wrapping the list in commas matches whole ids only, so id "1" is not found
                // inside "11,21".
                if (!("," + strSchemeArea + ",").Contains("," + li.Value + ","))
                {
                    if (strSchemeArea == "")
                    {
                        strSchemeArea = li.Value;
                        // Convert.ToInt32 throws for an id that is not numeric.
                        strCopySchemeArea = Convert.ToInt32(li.Value).ToString();
                    }
                    else
                    {
                        strSchemeArea = strSchemeArea + "," + li.Value;
                        strCopySchemeArea = strCopySchemeArea + "|" + Convert.ToInt32(li.Value).ToString();
                    }
                    Session["TempSchemeArea"] = strSchemeArea;
                    Session["CopySchemeArea"] = strCopySchemeArea;
                }
            }
            txtAreaName.Text = "";
            txtAreaID.Text = "";
            LoadDistributor();
            if (rblSchemeType.SelectedIndex == 0 && ddlScheme.SelectedIndex == 0)
            {
                PopulateBrandTree();
            }

        }
    }
    /// <summary>
    /// Rebuilds both session lists without the selected area. The comma list keeps every other id
    /// as it was, and the pipe list drops the entry equal to the area's integer form.
    /// </summary>
    protected void btnRemoveArea_Click(object sender, EventArgs e)
    {
        string strSchemeArea = (string)Session["TempSchemeArea"];
        // The split runs before the selection check, so a missing TempSchemeArea throws here even
        // when nothing is selected.
        string[] strTemp = strSchemeArea.Split(new char[] { ',' });
        ListItem li = new ListItem();
        strSchemeArea = "";
        if (lstArea.SelectedIndex != -1)
        {
            li = lstArea.SelectedItem;
            lstArea.Items.Remove(li);
            for (int i = 0; i < strTemp.Length; i++)
            {
                if (strTemp[i] != li.Value)
                {
                    if (strSchemeArea == "")
                    {
                        strSchemeArea = strTemp[i];
                    }
                    else
                    {
                        strSchemeArea = strSchemeArea + "," + strTemp[i];
                    }
                }
            }
            Session["TempSchemeArea"] = strSchemeArea;
            string strCopySchemeArea = "";
            // A missing CopySchemeArea is treated as empty, and empty segments are dropped while
            // the pipe list is rebuilt.
            foreach (string strCopy in ((string)Session["CopySchemeArea"] ?? "").Split('|'))
            {
                if (strCopy != "" && strCopy != Convert.ToInt32(li.Value).ToString())
                    strCopySchemeArea = strCopySchemeArea == "" ? strCopy : strCopySchemeArea + "|" + strCopy;
            }
            Session["CopySchemeArea"] = strCopySchemeArea;
            //remove area wise distributor
            LoadDistributor();
            if (rblSchemeType.SelectedIndex == 0 && ddlScheme.SelectedIndex == 0)
            {
                PopulateBrandTree();
            }
        }

    }
    /// <summary>
    /// Writes one row to the monthly SelsalixAuditLog table, creating that table through
    /// prCreateMonthWiseTables when it does not exist yet. Errors are logged rather than thrown, so
    /// the caller continues.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string strSPCall = string.Empty;
        try
        {
            string strYYYYMM = "";
            string strTableExists = "";
            // The suffix comes from the database server's clock. The case pads a one-digit month,
            // so month 3 gives "03" and month 11 stays "11".
            strYYYYMM = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");

            strTableExists = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strYYYYMM + "'");
            if (strTableExists == "0")
            {
                strSPCall = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSPCall);
            }

            // Five ? markers take, in order, the user id, the page file name, the description, the
            // IP address and the session id. MasterId and the value columns are fixed to empty
            // strings.
            strSPCall = "insert into SelsalixAuditLog_" + strYYYYMM + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values(?,''" +
                                                  ",getdate(),?,?" +
                                                  ",'','','',?,?)";

            // The helper is used only to run the insert, and its result is discarded. A missing
            // session value is sent as "".
            ReturnScalerWithParameters(strSPCall, (string)Session["UserId"] ?? "", System.IO.Path.GetFileName(Request.Path), ChangeDescription, (string)Session["IPAddress"] ?? "", Session.SessionID);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeDetails ASPX.CS, WriteToSelsalixAuditLog function", ex.ToString());
        }
    }
    /// <summary>
    /// Opens a fresh connection for each call and adds each value as a positional parameter, with
    /// null sent as DBNull. It returns "" for no row or a NULL result, and the result's text
    /// otherwise. The using blocks dispose the command and the connection, including when a call
    /// throws.
    /// </summary>
    private string ReturnScalerWithParameters(string strSql, params object[] values)
    {
        using (OdbcConnection objConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]))
        using (OdbcCommand objCommand = new OdbcCommand(strSql, objConnection))
        {
            foreach (object value in values)
                objCommand.Parameters.AddWithValue("?", value ?? DBNull.Value);
            objConnection.Open();
            object result = objCommand.ExecuteScalar();
            return (result == null || result == DBNull.Value) ? "" : result.ToString();
        }
    }
    /// <summary>
    /// The checkbox shows or hides the contribution button and records "1" or "0" in
    /// Session["AdditionalRebate"].
    /// </summary>
    protected void chkAdditionalRebate_CheckedChanged(object sender, EventArgs e)
    {
        if (chkAdditionalRebate.Checked==true)
        {
            btnAddContributition.Visible = true;
            Session["AdditionalRebate"] = "1";
        }
        else
        {
            btnAddContributition.Visible = false;
            Session["AdditionalRebate"] = "0";
        }
    }
    /// <summary>
    /// At least one brand node must be checked. fillDictionary runs before the popup is registered,
    /// and the popup opens AddSchemeAdditionalRebate.aspx on the client once the page loads.
    /// </summary>
    protected void btnAddContributition_Click(object sender, EventArgs e)
    {
        lblErrorMsg.Text = "";
        if (tvBrand.CheckedNodes.Count > 0)
        {
            fillDictionary();
            string strWindowName = "AddSchemeAdditionalRebate.aspx";
            ClientScript.RegisterStartupScript(GetType(), "newWindow", String.Format("<script>window.open('{0}','Popup', 'status=no, scrollbars=1, width=600,height=250,left=120,location=center,top=200');</script>", strWindowName));
        }
        else
        {
            // The message reuses lblItem's text minus its last two characters, so that label must
            // be at least two characters long.
            lblErrorMsg.Text = "Please select contribution " + lblItem.Text.Substring(0, lblItem.Text.Length - 2) + ".";
        }
    }
    /// <summary>
    /// Stores the checked leaf node values in Session["SelectedItem"] as a quoted, comma-separated
    /// list, so values A1 and B2 give "'A1','B2'".
    /// </summary>
    private void SelectedItemString()
    {
        string[] arrSelectedItem = null;
        string strSelectedItem = "";
        if (Request.QueryString["id"] != "")
        {
            string AdminId = Request.QueryString["id"];
        }
        else if (ddlScheme.SelectedIndex > 0)
        {
            string strId = ddlScheme.SelectedValue;
        }

        arrSelectedItem = new string[tvBrand.CheckedNodes.Count];
        if (tvBrand.CheckedNodes.Count > 0)
        {
            i = 0;
            foreach (TreeNode node in tvBrand.CheckedNodes)
            {
                // Only leaf nodes are taken; checked parent nodes are skipped.
                if (node.ChildNodes.Count == 0)
                {
                    arrSelectedItem[i++] = node.Value;
                    strSelectedItem = strSelectedItem +"'"+ node.Value+"'"+",";
                }

            }
        }
        // Strips the trailing comma. If no leaf node is checked, the string stays empty.
        strSelectedItem = strSelectedItem.TrimEnd(',');
        Session["SelectedItem"] = strSelectedItem;
    }
}

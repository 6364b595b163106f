/*
 * Handles the postback events of a scheme-editing page. It deletes slab rows inside an ODBC
 * transaction, builds a composite scheme name from area, date, brand and size aliases, and
 * re-checks brand and customer-group selections from stored scheme details. Selections live in
 * session state between postbacks: TempSchemeArea and CopySchemeArea hold the chosen area ids, and
 * dtGroupValue holds a table of picked group values with columns GroupID, ControlID and
 * ControlText. Area and scheme changes reload distributors and, under set conditions, rebuild the
 * brand tree. Audit rows go to a month-suffixed table that is created on demand.
 */
using System;
using System.Web.UI;
using System.Data.Odbc;
using System.Configuration;
using System.Data;
using System.Web.UI.WebControls;

public partial class SchemeDetails : Page, System.Web.SessionState.IRequiresSessionState 
{
    /// <summary>
    /// Acts only on the "Delete" command. It removes one slab of the current scheme, writes audit
    /// entries before and after the delete, and then refreshes the page through Button2_Click.
    /// </summary>
    protected void dgSchemeSlabs_ItemCommand(object source, DataGridCommandEventArgs e)
    {
        if (e.CommandName == "Delete")
        {
            // The slab number is read from the second cell of the clicked row, so that cell must
            // hold an integer. Parsing happens before the try block, so an exception here falls
            // outside the OdbcException handler.
            int Slab = int.Parse(e.Item.Cells[1].Text);

            OdbcConnection con = null;
            OdbcCommand cm = null;
            OdbcTransaction trans = null;


            try
            {
                // These session entries record how far the method got. Each later step overwrites
                // ErrorPosition, so after a failure it names the last step that was reached.
                Session["ErrorLocation"] = "SchemeDetails ASPX.CS Class, btnDelete_Click Event";
                Session["ErrorPosition"] = "Before OdbcConnection";
                con = new OdbcConnection();
                con.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
                con.Open();
                Session["ErrorPosition"] = "After OdbcConnection";
                cm = new OdbcCommand();
                // With ODBC, a command on a connection that has an open transaction must carry
                // that transaction. Without the assignment two lines below, ExecuteNonQuery would
                // throw.
                trans = con.BeginTransaction();
                Session["ErrorPosition"] = "After BeginTransaction";
                cm.Connection = con;
                cm.Transaction = trans;
                Session["ErrorPosition"] = "Before ExecuteNonQuery For Delete On SchemeSlabs";
                // This first audit call logs whatever the valuesAfterOperation field already
                // holds. The field is reassigned below, before the second audit call.
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                // Write To SelsalixAuditLog
                WriteToSelsalixAuditLog("Logging in for Scheme Master Slab Delete");

                // ODBC binds "?" placeholders by position and ignores parameter names. The
                // parameters must therefore be added in SchemeId, then Slab order.
                String strQueryAudit = "DELETE FROM schemeslabs WHERE SchemeId=? and Slab = ?";

                valuesAfterOperation = "After Deleted Record From schemeslabs with SchemeId " + hfSchemeid.Value;
                cm.CommandText = strQueryAudit;
                cm.Parameters.AddWithValue("@SchemeId", hfSchemeid.Value);
                cm.Parameters.AddWithValue("@Slab", Slab.ToString());
                // Removes every row that matches the scheme and slab. If no row matches, nothing
                // is deleted and no exception is raised.
                cm.ExecuteNonQuery();
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));


                Session["ErrorPosition"] = "After ExecuteNonQuery For Delete On SchemeSlabs";

                // Commit is reached only when every earlier step succeeded. An OdbcException skips
                // it and goes to the rollback, while other exception types propagate uncommitted,
                // with the finally block still closing the connection.
                trans.Commit();

                // Write To SelsalixAuditLog
                WriteToSelsalixAuditLog("Logging out for Scheme Master Slab Delete");


            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("SchemeDetails ASPX.CS Class, " +
                               "btnDelete_Click Event", ex.ToString());

                // trans is still null when the failure came before BeginTransaction, for example
                // in Open. In that case there is nothing to roll back.
                if (trans != null)
                {
                    trans.Rollback();
                }

                // The database message is appended directly after the fixed text, so the user sees
                // the driver's reason for the failure.
                lblErrorMsg.Text = "Can't Delete Record !" +
                                    ex.Message.ToString();

                // Write To SelsalixAuditLog
                WriteToSelsalixAuditLog("Logging out for Scheme Master Slab Delete with exception");

            }
            finally
            {
                con.Close();
            }
            // Runs after both success and failure, with null sender and arguments, so the handler
            // it calls must not depend on either.
            Button2_Click(null, null);
        }
    }
    /// <summary>
    /// A change of scheme type rebuilds the brand tree from scratch.
    /// </summary>
    protected void rblSchemeType_SelectedIndexChanged(object sender, EventArgs e)
    {
        PopulateBrandTree();
    }
    /// <summary>
    /// Returns "areaAlias_date_brandAlias_sizeAliases", with "_remark" added when a remark is
    /// given. Item ids come from the stored ITEM detail of the selected scheme, or else from the
    /// Item array; for example {"A1", null, "B2"} gives the IN list 'A1','B2'. A duplicate name is
    /// reported only through lblErrorMsg, and the name is returned either way.
    /// </summary>
    public string SchemeName(string[] Item)
    {
        string SchemeName = "";
        string SchemeAreaName = "";
        string FromDate = "";
        string ItemName = "";
        string ItemSizeName = "";
        string strCount = "";
        string strSelect = "";
        string strSettingYear = "";
        string strFromatYear = "";
        string strItemid = "";
        int iRec;

        if (ddlScheme.SelectedIndex > 0)
        {
            strSelect = "SELECT CONTROLVALUE FROM SCHEMEDETAILS WHERE CONTROLID='ITEM' AND SCHEMEID = '" + ddlScheme.SelectedValue.ToString().Replace("'", "''") + "'";
            // The stored CONTROLVALUE is placed unchanged inside the IN (...) list further down.
            // It must therefore already be a comma-separated list of quoted ids.
            strItemid = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["connectionstring"], strSelect);
        }
        else
        {
            // Null entries are skipped. Each id has its quotes doubled and is wrapped in quotes
            // with a trailing comma.
            for (iRec = 0; iRec < Item.Length; iRec++)
            {
                if (Item[iRec] != null)
                {
                    strItemid = strItemid + "'" + Item[iRec].Replace("'", "''") + "',";
                }
            }
            // Drops the final comma. This needs at least one non-null entry, because an empty
            // string would make Substring(0, -1) throw.
            strItemid = strItemid.Substring(0, strItemid.Length - 1);
        }



        // Only the first id in the comma-separated TempSchemeArea list supplies the area alias.
        // The session value must be non-null.
        string strArea = Session["TempSchemeArea"].ToString();
        string[] splitStrArea;
        splitStrArea = strArea.Split(',');

        strSelect = "select Alias from SUBGROUPMASTER where id = '" + splitStrArea[0].Replace("'", "''") + "'";



        SchemeAreaName = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["connectionstring"], strSelect);

        // Two SETTINGS rows decide which page date goes into the name and the .NET format string
        // used to print it.
        strSettingYear = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["connectionstring"], "select Name from SETTINGS where ID ='MONTHYEARFORSCHEME'");
        strFromatYear = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["connectionstring"], "select Name from SETTINGS where ID ='MONTHYEARFORMATFORSCHEME'");

        // If the setting is neither FROMDATE nor TODATE, FromDate stays empty. The name then gets
        // a double underscore, such as "N1__Brand_Size".
        if (strSettingYear == "FROMDATE")
        {
            // DateTime.Parse reads the label text using the current culture's date rules.
            DateTime dt = DateTime.Parse(lblFromDt.Text);
            FromDate = dt.ToString(strFromatYear);
        }
        else if (strSettingYear == "TODATE")
        {
            FromDate = DateTime.Parse(lblToDt.Text).ToString(strFromatYear);
        }

        // Takes one brand alias from the selected items. Without an ORDER BY, SQL Server does not
        // fix which alias is returned when the items span brands.
        strSelect = "select top 1 BRANDALIAS from PItem where ItemId in(" + strItemid + ")";
        ItemName = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["connectionstring"], strSelect);


        // FOR XML PATH('') joins the distinct size aliases, each followed by "_". For example,
        // sizes S1 and S2 give "S1_S2_".
        strSelect = "SELECT SUBSTRING((SELECT '' + ITEMSIZEALIAS + '_' FROM (select distinct ITEMSIZEALIAS from PItem where ItemId in(" + strItemid + ")) as ptem FOR XML PATH('')),0,150000)";
        ItemSizeName = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["connectionstring"], strSelect);

        // Removes the trailing underscore, turning "S1_S2_" into "S1_S2".
        ItemSizeName = ItemSizeName.Substring(0, ItemSizeName.Length - 1);

        // The remark is added only when it is non-blank after trimming. The untrimmed text is what
        // gets appended.
        if (txtRemark.Text.Trim() == "")
        {
            SchemeName = SchemeAreaName + "_" + FromDate + "_" + ItemName + "_" + ItemSizeName;
        }
        else
        {
            SchemeName = SchemeAreaName + "_" + FromDate + "_" + ItemName + "_" + ItemSizeName + "_" + txtRemark.Text;
        }


        // In edit mode the scheme's own id is excluded from the count. Saving an existing scheme
        // under its current name is therefore not reported as a clash.
        if (hfEdit.Value == "1")
        {
            strSelect = "select COUNT(*) from SCHEMEMASTER where Name ='" + SchemeName.Replace("'", "''") + "' and id <> '" + hfSchemeid.Value.Replace("'", "''") + "'";
        }
        else
        {
            strSelect = "select COUNT(*) from SCHEMEMASTER where Name ='" + SchemeName.Replace("'", "''") + "'";
        }

        int iRecord = int.Parse(cmGen.ReturnScaler(ConfigurationSettings.AppSettings["connectionstring"], strSelect));
        // A duplicate sets the error label but does not stop the method. Callers must check
        // lblErrorMsg to detect it.
        if (iRecord > 0)
        {
            lblErrorMsg.Text = "Scheme Name allready exists.";
        }

        return SchemeName;

    }
    /// <summary>
    /// The brand tree is rebuilt only for the first scheme type when no existing scheme is
    /// selected. Otherwise the tree reflects stored scheme data and is left alone.
    /// </summary>
    protected void lblFromDt_TextChanged(object sender, EventArgs e)
    {
        if (rblSchemeType.SelectedIndex == 0 && ddlScheme.SelectedIndex == 0)
        {
            PopulateBrandTree();
        }
    }
    /// <summary>
    /// Uses the same rule as the from-date handler: rebuild only for the first scheme type with no
    /// existing scheme selected.
    /// </summary>
    protected void lblToDt_TextChanged(object sender, EventArgs e)
    {
        if (rblSchemeType.SelectedIndex == 0 && ddlScheme.SelectedIndex == 0)
        {
            PopulateBrandTree();
        }
    }
    /// <summary>
    /// Rebuilds the brand tree first, so that the check marks applied below land on fresh nodes. It
    /// then clears SchemeArray and configures the controls for either an existing scheme or a new
    /// one.
    /// </summary>
    protected void ddlScheme_SelectedIndexChanged(object sender, EventArgs e)
    {
        PopulateBrandTree();

        string strGroupscheme = string.Empty;

        if (Session["SchemeArray"] != null)
            Session.Remove("SchemeArray");



        try
        {
            if (ddlScheme.SelectedIndex > 0)
            {

                // isnull supplies 'false' when groupscheme is NULL.
                strQuery = "select isnull(groupscheme,'false') from schememaster where id='" + ddlScheme.SelectedValue.Replace("'", "''") + "'";

                strGroupscheme = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["connectionstring"], strQuery);


                strQuery = "select SchemeArea from SCHEMEMASTER where ID = '" + ddlScheme.SelectedValue.Replace("'", "''") + "'";

                string strSchemeArea = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["connectionstring"], strQuery);
                // Later area-dependent logic reads SchemeAreaID from the session. For an existing
                // scheme it becomes that scheme's stored area.
                Session["SchemeAreaID"] = strSchemeArea;

                rblSchemeType.Enabled = false;
                
                // Only the exact string "True" counts as a group scheme. Any other value,
                // including the 'false' default, takes the else branch.
                if (strGroupscheme == "True")
                {
                    tvBrand.Enabled = true;
                    chkGroupScheme.Enabled = false;
                }
                else
                {
                    // con, cm and conn are class fields. The finally block closes both connections
                    // if they are still open, which also covers an exception thrown after this
                    // Open.
                    con.Open();

                    strQuery = "SELECT CONTROLVALUE FROM SCHEMEDETAILS WHERE CONTROLID='ITEM' AND SCHEMEID = ?";
                    cm = new OdbcCommand(strQuery, con);
                    cm.Parameters.AddWithValue("@SchemeId", ddlScheme.SelectedValue);

                    object resul = cm.ExecuteScalar();

                    string[] items = null;


                    if (resul != null && resul != DBNull.Value)
                    {
                        string result = (resul.ToString());
                        // Stored items look like "'A1','B2'". After splitting, each piece still
                        // carries its quotes, which are stripped before comparing with node
                        // values, so "'A1'" matches a node whose value is A1.
                        items = result.Split(',');

                        for (int rec = 0; rec < items.Length; rec++)
                        {
                            // Top-level nodes with children are passed to FindChildNodes. Leaf
                            // nodes at the top level are compared and checked directly.
                            for (int i = 0; i < tvBrand.Nodes.Count; i++)
                            {
                                TreeNode node = tvBrand.Nodes[i];

                                if (node.ChildNodes.Count > 0)
                                {
                                    FindChildNodes(node, items[rec].Replace("'", ""));
                                }
                                else
                                {
                                    if (node.Value == items[rec].Replace("'", ""))
                                    {
                                        node.Checked = true;
                                        if (node.Parent != null)
                                        {
                                            node.Parent.Expand();
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // For a non-group scheme the tree is locked, so its stored item selection
                    // cannot be changed, while the group-scheme checkbox stays usable.
                    tvBrand.Enabled = false;
                    chkGroupScheme.Enabled = true;
                    con.Close();
                }
                // Called for every existing scheme, whether or not it is a group scheme.
                ReturnGenerationRateDictionary(ddlScheme.SelectedValue);
            }
            else
            {
                // With no existing scheme selected, the area falls back to the user's own area and
                // all selection controls are enabled again.
                Session["SchemeAreaID"] = (string)Session["UserAreaID"];
                rblSchemeType.Enabled = true;
                tvBrand.Enabled = true;
                chkGroupScheme.Enabled = true;
            }
        }

        catch (Exception ex)
        {
            // Exceptions are logged and swallowed. Controls set before the failure keep their new
            // state.
            exp.WriteToLog("SchemeDetails.aspx.cs :" + "ddlScheme_SelectedIndexChanged ", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }

            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }





    }
    /// <summary>
    /// Value "1" forces the beneficiary to "1" and disables all customer and group selection
    /// controls. Any other value re-enables them but does not reset the beneficiary.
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
    /// The tree-mode flag is read from ViewState. The first entry resets the group area to an empty
    /// checkbox list, and any other entry loads that classification.
    /// </summary>
    protected void ddlGroup_SelectedIndexChanged(object sender, EventArgs e)
    {
        strSchemeCustomerGroupTree = (string)this.ViewState["strSchemeCustomerGroupTree"];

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
    /// Shows the customer-group tree only for CUSTOMERGROUP when the ViewState flag is "1", and
    /// shows the checkbox list otherwise. It then loads the group's distinct values from PCustomer
    /// and re-marks the values already saved in dtGroupValue for this group.
    /// </summary>
    private void LoadClassification()
    {
        strSchemeCustomerGroupTree = (string)this.ViewState["strSchemeCustomerGroupTree"];
        if (ddlGroup.SelectedValue == "CUSTOMERGROUP" && strSchemeCustomerGroupTree == "1")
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

        // Column names come from the dropdown value. For example, "REGION" yields the columns
        // [REGIONID] and [REGION].
        string strGroupIdColumn = QuoteColumnName(ddlGroup.SelectedValue + "ID");
        string strGroupNameColumn = QuoteColumnName(ddlGroup.SelectedValue);
        String strSelect = "select distinct " + strGroupIdColumn + " as ID," + strGroupNameColumn + " as Name from PCustomer where " + strGroupIdColumn + " <> '' or " + strGroupIdColumn + " is not null order by Name";
        DataSet ds;
        ds = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSelect);

        chkGroup.DataSource = ds;
        chkGroup.DataTextField = "Name";
        chkGroup.DataValueField = "id";
        chkGroup.DataBind();

        chkAllGroup.Text = "All " + ddlGroup.SelectedItem.Text;

        // dtGroupValue must already be in the session. Quotes in the group value are doubled
        // because DataTable.Select uses its own string-literal syntax.
        dtGroupValue = (DataTable)Session["dtGroupValue"];
        DataRow[] foundRows;
        foundRows = dtGroupValue.Select("GroupID ='" + ddlGroup.SelectedValue.Replace("'", "''") + "'");
        string items = "";

        if (ddlGroup.SelectedValue == "CUSTOMERGROUP" && strSchemeCustomerGroupTree == "1")
        {
            // The tree is cleared before re-checking, so nodes saved for this group are the only
            // ones left checked.
            UncheckTreeView(tvCustomerGroup);
            foreach (DataRow dr in foundRows)
            {
                for (int i = 0; i < tvCustomerGroup.Nodes.Count; i++)
                {
                    items = dr["ControlID"].ToString();
                    TreeNode node = tvCustomerGroup.Nodes[i];

                    if (node.ChildNodes.Count > 0)
                    {
                        FindChildNodes(node, items);
                    }
                    else
                    {
                        if (node.Value == items)
                        {
                            node.Checked = true;
                        }
                    }
                }
            }
        }
        else
        {
            // Every checkbox whose value equals a saved ControlID is selected. Matching the same
            // value twice has no further effect.
            foreach (DataRow dr in foundRows)
            {
                items = dr["ControlID"].ToString();
                foreach (ListItem li in chkGroup.Items)
                {
                    if (li.Value == items)
                    {
                        chkGroup.Items[chkGroup.Items.IndexOf(li)].Selected = true;
                    }
                }
            }

        }
    }

    /// <summary>
    /// Wraps a name in brackets and doubles any "]" inside it. For example, "A]B" becomes "[A]]B]",
    /// so the name cannot close the bracket early.
    /// </summary>
    private static string QuoteColumnName(string name)
    {
        return "[" + name.Replace("]", "]]") + "]";
    }

    /// <summary>
    /// Replaces this group's rows in dtGroupValue. All existing rows for the current GroupID are
    /// removed first, then the current selection is added, so pressing Add twice does not create
    /// duplicates.
    /// </summary>
    protected void btnAddGroupValue_Click(object sender, EventArgs e)
    {
        dtGroupValue = (DataTable)Session["dtGroupValue"];
        DataRow[] foundRows;
        foundRows = dtGroupValue.Select("GroupID ='" + ddlGroup.SelectedValue.Replace("'", "''") + "'");
        foreach (DataRow dt in foundRows)
        {
            dtGroupValue.Rows.Remove(dt);
        }

        strSchemeCustomerGroupTree = (string)this.ViewState["strSchemeCustomerGroupTree"];

        if (ddlGroup.SelectedValue == "CUSTOMERGROUP" && strSchemeCustomerGroupTree == "1")
        {

            if (tvCustomerGroup.CheckedNodes.Count > 0)
            {
                // In tree mode only leaf nodes become rows. Checked parent nodes are ignored.
                foreach (TreeNode node in tvCustomerGroup.CheckedNodes)
                {
                    if (node.ChildNodes.Count == 0)
                    {
                        if (node.Checked == true)
                        {
                            // The values are positional: GroupID, ControlID, then a ControlText
                            // such as "Region:North". The table's column order must match.
                            dtGroupValue.Rows.Add(new object[] {
                            ddlGroup.SelectedValue, 
                            node.Value,
                            ddlGroup.SelectedItem.Text.ToString() + ":" + node.Text
                            });
                        }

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
                    dtGroupValue.Rows.Add(new object[] {
                    ddlGroup.SelectedValue, 
                    li.Value,
                    ddlGroup.SelectedItem.Text.ToString() + ":" + li.Text
                    });
                }
            }
        }

        // The list box is bound to the whole table, so it shows the values of every group, not
        // just the current one.
        Session["dtGroupValue"] = dtGroupValue;
        lstValue.Items.Clear();
        lstValue.DataSource = dtGroupValue;
        lstValue.DataTextField = "ControlText";
        lstValue.DataValueField = "ControlID";
        lstValue.DataBind();
    }

    /// <summary>
    /// Removes the selected entries from the list box and the matching rows from dtGroupValue. It
    /// then rebinds the list and reloads the current group's checkboxes.
    /// </summary>
    protected void btnRemoveGroupValue_Click(object sender, EventArgs e)
    {
        int selIndex = 0;
        string strDelText = "";
        string strID = "";
        dtGroupValue = (DataTable)Session["dtGroupValue"];

        // Each pass removes the first currently selected entry, if there is one. Passes that find
        // nothing selected do nothing.
        for (int i = 0; i <= lstValue.Items.Count; i++)
        {
            if (lstValue.SelectedIndex != -1)
            {
                strDelText = lstValue.SelectedItem.Text;
                // The text before the first colon is the group's display name, so "Region:North"
                // gives "Region". An entry without a colon would make IndexOf return -1 and
                // Substring throw.
                strDelText = strDelText.Substring(0, strDelText.IndexOf(":"));
                // When the entry belongs to the group shown now, its checkbox is also cleared, so
                // the visible list stays consistent.
                if (strDelText == ddlGroup.SelectedItem.Text)
                {

                    strID = lstValue.SelectedValue;
                    foreach (ListItem li in chkGroup.Items)
                    {
                        if (li.Value == strID)
                        {
                            chkGroup.Items[chkGroup.Items.IndexOf(li)].Selected = false;
                        }
                    }
                }
                selIndex = lstValue.SelectedIndex;
                lstValue.Items.RemoveAt(selIndex);
                // Deletes the table row at the list position. This relies on the list order
                // matching the table's row order, because the list is bound from that table.
                dtGroupValue.Rows[selIndex].Delete();
            }
        }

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
    /// Clears the root nodes and hands each one to the TreeNode overload. Together the two
    /// overloads uncheck every node at any depth.
    /// </summary>
    public void UncheckTreeView(TreeView tv)
    {
        foreach (TreeNode node in tv.Nodes)
        {
            node.Checked = false;
            UncheckTreeView(node);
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
    /// Adds the typed area to the list and to two session lists. TempSchemeArea keeps the raw ids
    /// joined by commas, and CopySchemeArea keeps integer-converted ids joined by pipes; adding
    /// "12" then "5" gives "12,5" and "12|5".
    /// </summary>
    protected void btnAddArea_Click(object sender, EventArgs e)
    {
        string strSchemeArea = "";
        string strCopySchemeArea = "";

        strSchemeArea = (string)Session["TempSchemeArea"];
        strCopySchemeArea = (string)Session["CopySchemeArea"];

        if (txtAreaName.Text != "")
        {
            ListItem item = new ListItem();
            item.Text = txtAreaName.Text;
            item.Value = txtAreaID.Text;
            // ListItem equality compares both text and value. The same id under different text
            // therefore counts as a new list item.
            if (lstArea.Items.Contains(item) == false)
            {
                lstArea.Items.Add(item);
                // Wrapping the list and the id in commas stops a partial match. For example, id
                // "1" is not found inside "12,5".
                if (("," + strSchemeArea + ",").Contains("," + item.Value + ",") == false)
                {
                    if (strSchemeArea == "")
                    {
                        strSchemeArea = item.Value;
                        // Convert.ToInt32 requires a numeric id and drops leading zeros, so "007"
                        // is stored as "7".
                        strCopySchemeArea = Convert.ToInt32(item.Value).ToString();
                    }
                    else
                    {
                        strSchemeArea = strSchemeArea + "," + item.Value;
                        strCopySchemeArea = strCopySchemeArea + "|" + Convert.ToInt32(item.Value);
                    }
                    Session["TempSchemeArea"] = strSchemeArea;
                    Session["CopySchemeArea"] = strCopySchemeArea;
                }
            }

            // Runs even when the item was already listed, so the inputs are cleared and
            // distributors reloaded on every add.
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
    /// Rebuilds TempSchemeArea without the selected id; removing 5 from "12,5,9" gives "12,9". Only
    /// TempSchemeArea is rebuilt, while CopySchemeArea keeps its entries. The session value is
    /// split before the selection check, so it must be non-null even when nothing is selected.
    /// </summary>
    protected void btnRemoveArea_Click(object sender, EventArgs e)
    {
        string strSchemeArea = (string)Session["TempSchemeArea"];
        string strCopyScheme = strSchemeArea;
        string[] result;

        result = strCopyScheme.Split(',');

        ListItem li = new ListItem();

        strSchemeArea = "";
        if (lstArea.SelectedIndex != -1)
        {
            li = lstArea.SelectedItem;
            lstArea.Items.Remove(li);

            for (int i = 0; i < result.Length; i++)
            {
                if (result[i] != li.Value)
                {
                    if (strSchemeArea == "")
                    {
                        strSchemeArea = result[i];
                    }
                    else
                    {
                        strSchemeArea = strSchemeArea + "," + result[i];
                    }
                }
            }

            Session["TempSchemeArea"] = strSchemeArea;
            LoadDistributor();

            if (rblSchemeType.SelectedIndex == 0 && ddlScheme.SelectedIndex == 0)
            {
                PopulateBrandTree();
            }
        }

    }

    #region Other Function
    /// <summary>
    /// Writes one audit row into the table for the current month. Any failure is logged and
    /// swallowed, so auditing never interrupts the caller.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string strInsertSelsalixAuditLog = string.Empty;

        try
        {
            // Builds a year-plus-month suffix from the database server's clock. Month 3 becomes
            // "03" and month 11 stays "11", so the month part is always two digits.
            string strYearMonth = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"],
                                            "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + " +
                                            "case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) " +
                                            "else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");

            string strTableExists = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strYearMonth + "'");
            // Only a count of "0" triggers the stored procedure that creates the month's tables.
            // The insert that follows assumes the table then exists.
            if (strTableExists == "0")
            {
                strInsertSelsalixAuditLog = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strInsertSelsalixAuditLog);
            }

            // ControlName is the page's file name taken from the request path. MasterId,
            // OperationType, BeforeValue and AfterValue are written as empty strings.
            strInsertSelsalixAuditLog = "insert into SelsalixAuditLog_" + strYearMonth + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) " +
                                                "values('" + Convert.ToString(Session["UserId"]).Replace("'", "''") + "','',getdate(),'" + System.IO.Path.GetFileName(Request.Path).Replace("'", "''") + "','" + ChangeDescription.Replace("'", "''") + "','','','','" + Convert.ToString(Session["IPAddress"]).Replace("'", "''") + "','" + Session.SessionID.Replace("'", "''") + "')";

            cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strInsertSelsalixAuditLog);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeDetails ASPX.CS, " +
                                "WriteToSelsalixAuditLog function", ex.ToString());
        }
    }
    #endregion

    /// <summary>
    /// Shows the contribution button and sets the session flag to "1" when checked. It hides the
    /// button and sets the flag to "0" when unchecked.
    /// </summary>
    protected void chkAdditionalRebate_CheckedChanged(object sender, EventArgs e)
    {
        if (chkAdditionalRebate.Checked == true)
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
    /// Requires at least one checked brand node. It fills the dictionary, then opens the
    /// additional-rebate page in a popup through a startup script, and the early return skips the
    /// error message.
    /// </summary>
    protected void btnAddContributition_Click(object sender, EventArgs e)
    {
        lblErrorMsg.Text = "";
        if (tvBrand.CheckedNodes.Count > 0)
        {

            fillDictionary();
            string sURL;
            sURL = "AddSchemeAdditionalRebate.aspx";
            ClientScript.RegisterStartupScript(this.GetType(), "newWindow",
                                                 String.Format("<script>window.open('{0}','Popup', 'status=no, scrollbars=1, width=600,height=250,left=120,location=center,top=200');</script>", sURL));
            return;
        }

        // Drops the last two characters of the item label, so "Item :" becomes "Item". The label
        // must have at least two characters.
        lblErrorMsg.Text = "Please select contribution " + lblItem.Text.Substring(0, lblItem.Text.Length - 2) + ".";
    }

    /// <summary>
    /// Stores the checked leaf values in Session["SelectedItem"] as a quoted, comma-separated list
    /// such as "'A1','B2'". This is the same format used for the IN lists in SchemeName.
    /// </summary>
    private void SelectedItemString()
    {
        string[] items = null;
        string strItemID = "";

        // The array is sized for all checked nodes, including parents. Because only leaves are
        // written, trailing slots can stay null.
        items = new string[tvBrand.CheckedNodes.Count];
        if (tvBrand.CheckedNodes.Count > 0)
        {
            i = 0;
            foreach (TreeNode node in tvBrand.CheckedNodes)
            {
                if (node.ChildNodes.Count == 0)
                {
                    items[i++] = node.Value;
                    strItemID = strItemID + "'" + node.Value + "',";
                }
            }
        }

        // TrimEnd removes the final comma. With no checked leaves the stored value is an empty
        // string.
        strItemID = strItemID.TrimEnd(',');

        Session["SelectedItem"] = strItemID;

    }
}

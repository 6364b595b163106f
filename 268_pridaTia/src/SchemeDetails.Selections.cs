/*
 * Handles the scheme page's selections and the server-side work behind them. Checked item leaves
 * of tvBrand become a quoted list in Session["SelectedItem"], and a scheme's stored item and
 * generation-rate lists become an item-to-rate dictionary in Session["SchemeArray"]. Other parts
 * delete slabs inside a transaction with audit entries, build and duplicate-check a scheme name,
 * and keep the customer-group picks in sync between the DataTable in Session["dtGroupValue"] and
 * lstValue. Areas are kept in step across lstArea and two session strings. Most handlers return at
 * once when isAccessDenied is set, and many steps share the fields con, conn, cmd, cm and
 * strQuery, so a call can replace a connection another method is using.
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
using System.Xml.Linq;
using System.Data.Odbc;
using System.Collections.Generic;
using System.IO;

namespace pridaTia
{
    public partial class SchemeDetails : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {


        /// <summary>
        /// Collects the values of checked leaf nodes in tvBrand as a quoted, comma-joined list in
        /// Session["SelectedItem"], and loads generation rates for the scheme. For example, checked
        /// leaves 12 and 15 give "'12','15'".
        /// </summary>
        public void fillDictionary()
        {

            string[] selectedArray = null;
            string range = "";
            string selectedValue = "";


            // An id in the query string wins over the dropdown, and dropdown index 0 counts as no
            // scheme. When neither is set, range stays "" and ReturnGenerationRateDictionary does
            // nothing.
            if (!string.IsNullOrEmpty(Request.QueryString["id"]))
                range = Request.QueryString["id"];
            else if (ddlScheme.SelectedIndex > 0)
                range = ddlScheme.SelectedValue;

            // The array is sized to every checked node, brand parents included, so slots past the
            // last leaf stay null.
            selectedArray = new string[tvBrand.CheckedNodes.Count];

            if (tvBrand.CheckedNodes.Count > 0)
            {
                // i is a class field, not a local, so this reset is needed before it is used as
                // the write position.
                i = 0;

                foreach (TreeNode node in tvBrand.CheckedNodes)
                {
                    //Child node consist of items
                    //Parent node consist of brands
                    //so we need to get items from brand  to check
                    if (node.ChildNodes.Count == 0)
                    {
                        // Only leaves (items) are taken. A checked brand parent adds nothing by
                        // itself.
                        selectedArray[i++] = node.Value;
                        selectedValue = selectedValue + "'" + node.Value + "',";
                    }
                }
            }

            ReturnGenerationRateDictionary(range);
            // Drops the last comma. With no checked leaves the session gets an empty string.
            selectedValue = selectedValue.TrimEnd(',');
            Session["SelectedItem"] = selectedValue;
        }

        /// <summary>
        /// Pairs the scheme's stored ITEM and GENERATIONRATE lists by position into an item-to-rate
        /// dictionary in Session["SchemeArray"]. It runs only for a non-empty id and only when no
        /// dictionary is cached yet, which is why ddlScheme_SelectedIndexChanged removes the cached
        /// one first.
        /// </summary>
        public void ReturnGenerationRateDictionary(string schemeID)
        {
            if (schemeID != "" && Session["SchemeArray"] == null)
            {
                string itemOnSession = "";
                string generationRateOnSession = "";

                // con is a shared field and may already be open from an earlier step. It is closed
                // again after both reads.
                if (con.State == System.Data.ConnectionState.Closed)
                {
                    con.Open();
                }

                strQuery = "select controlvalue from schemedetails where schemeid = ? and controlid='ITEM'";
                cmd = new OdbcCommand(strQuery, con);
                cmd.Parameters.Add(new OdbcParameter("schemeid", OdbcType.VarChar)).Value = schemeID;
                Object obj = cmd.ExecuteScalar();
                if (obj != null && obj != DBNull.Value)
                {
                    itemOnSession = obj.ToString();
                }


                strQuery = "select controlvalue from schemedetails where schemeid = ? and controlid='GENERATIONRATE'";
                cmd = new OdbcCommand(strQuery, con);
                cmd.Parameters.Add(new OdbcParameter("schemeid", OdbcType.VarChar)).Value = schemeID;
                obj = cmd.ExecuteScalar();
                if (obj != null && obj != DBNull.Value)
                {
                    generationRateOnSession = obj.ToString();
                }

                con.Close();

                // A missing value leaves an empty string, and Split on "" yields one empty
                // element, so the loop below adds nothing for it.
                string[] itemArray = itemOnSession.Split(',');
                string[] generationRateArray = generationRateOnSession.Split(',');
                Dictionary<string, string> schemeArrayOnSession = new Dictionary<string, string>();
                for (int i = 0; i < itemArray.Length; i++)
                {
                    // Entries are added only when both lists have the same count; otherwise the
                    // dictionary stays empty. Substring strips the first and last character, which
                    // are the quotes around each stored item. For example, ITEM "'12','15'" and
                    // GENERATIONRATE "2.5,3" give {12: 2.5, 15: 3}. A repeated item id makes
                    // Dictionary.Add throw.
                    if (generationRateArray.Length == itemArray.Length && itemArray[i].Length >= 2)
                    {
                        schemeArrayOnSession.Add(itemArray[i].Substring(1, itemArray[i].Length - 2),
                            generationRateArray[i].ToString());
                    }
                }
                Session["SchemeArray"] = schemeArrayOnSession;
            }
        }

        /// <summary>
        /// Handles the grid's Delete command. It removes one slab of the scheme in hfSchemeid
        /// inside a transaction, writes audit entries around the delete, and then refreshes through
        /// Button2_Click.
        /// </summary>
        protected void dgSchemeSlabs_ItemCommand(object source, DataGridCommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            if (e.CommandName == "Delete")
            {
                // The slab number comes from the grid's second cell. int.Parse runs before the try
                // block, so non-numeric text throws out of this handler.
                int ID = int.Parse(e.Item.Cells[1].Text);
                OdbcCommand cmd = null;
                OdbcTransaction ODBCTrans = null;

                try
                {
                    // These session breadcrumbs record how far the delete got, so a failure can be
                    // placed at a step.
                    Session["ErrorLocation"] = "SchemeDetails ASPX.CS Class, btnDelete_Click Event";
                    Session["ErrorPosition"] = "Before OdbcConnection";
                    conn = new OdbcConnection();
                    conn.ConnectionString = ConfigurationManager.AppSettings["ConnectionString"];
                    conn.Open();
                    Session["ErrorPosition"] = "After OdbcConnection";
                    cmd = new OdbcCommand();
                    //Starting The Transaction
                    ODBCTrans = conn.BeginTransaction();
                    Session["ErrorPosition"] = "After BeginTransaction";

                    //To Save The Updated Data
                    cmd.Connection = conn;
                    cmd.Transaction = ODBCTrans;
                    Session["ErrorPosition"] = "Before ExecuteNonQuery For Delete On SchemeSlabs";
                    // This first audit call passes valuesAfterOperation before it is set below, so
                    // it carries whatever that field held from earlier.
                    areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"],
                                        Session.SessionID, (string)Session["UserId"],
                                        valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                    // WriteToSelsalixAuditLog assigns the conn field to a connection of its own.
                    // After this call, conn no longer refers to the connection holding ODBCTrans,
                    // while the local cmd keeps the original connection and transaction.
                    WriteToSelsalixAuditLog("Logging in for Scheme Master Slab Delete");
                    string deleteQuery = "DELETE FROM schemeslabs WHERE SchemeId= ? and Slab = ?";
                    cmd.CommandText = deleteQuery;
                    cmd.Parameters.Add(new OdbcParameter("SchemeId", OdbcType.VarChar)).Value = hfSchemeid.Value;
                    // ODBC binds by position, so these two parameters must stay in the order of
                    // the ? marks: scheme id first, then slab.
                    cmd.Parameters.Add(new OdbcParameter("Slab", OdbcType.VarChar)).Value = ID;
                    valuesAfterOperation = "After Deleted Record From schemeslabs with SchemeId " + hfSchemeid.Value;
                    cmd.ExecuteNonQuery();
                    areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"],
                                        Session.SessionID, (string)Session["UserId"],
                                        valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                    Session["ErrorPosition"] = "After ExecuteNonQuery For Delete On SchemeSlabs";
                    // The commit comes only after the second audit entry. An OdbcException in
                    // either step rolls the delete back.
                    ODBCTrans.Commit();

                    WriteToSelsalixAuditLog("Logging out for Scheme Master Slab Delete");
                }
                catch (OdbcException err)
                {
                    exp.WriteToLog("SchemeDetails ASPX.CS Class, btnDelete_Click Event", err.ToString());
                    if (ODBCTrans != null)
                        ODBCTrans.Rollback();
                    lblErrorMsg.Text = "Can't Delete Record !" + err.Message.ToString();
                    WriteToSelsalixAuditLog("Logging out for Scheme Master Slab Delete with exception");
                }
                finally
                {
                    conn.Close();
                }
                // The refresh runs after both success and a caught failure, so the grid reloads
                // either way.
                Button2_Click(null, null);
            }
        }

        protected void rblSchemeType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Changing the scheme type rebuilds the brand/item tree for that type.
            PopulateBrandTree();
        }

        /// <summary>
        /// Builds the name areaAlias_monthYear_brandAlias_sizes, with _remark added when a remark
        /// is given. For example, AR, X, BR and sizes S1_S2 give "AR_X_BR_S1_S2". If another scheme
        /// already has the name, lblErrorMsg is set.
        /// </summary>
        public string SchemeName(string[] Item)
        {
            List<string> itemIds = new List<string>();
            object obj;

            // With a saved scheme selected, item ids come from its stored ITEM list, quotes
            // removed. Otherwise they come from the argument, skipping null slots such as those
            // fillDictionary leaves.
            if (ddlScheme.SelectedIndex > 0)
            {
                // The shared con is closed before the field is replaced with a new connection.
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }

                con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                con.Open();
                strSqlQuery = "SELECT CONTROLVALUE FROM SCHEMEDETAILS WHERE CONTROLID='ITEM' AND SCHEMEID = ?";
                cm = new OdbcCommand(strSqlQuery, con);
                cm.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = ddlScheme.SelectedValue.ToString();

                obj = cm.ExecuteScalar();
                if (obj != null && obj != DBNull.Value)
                {
                    foreach (string storedItem in obj.ToString().Split(','))
                    {
                        itemIds.Add(storedItem.Replace("'", ""));
                    }
                }
                con.Close();

            }
            else
            {
                for (int i = 0; i < Item.Length; i++)
                {
                    if (Item[i] != null)
                    {
                        itemIds.Add(Item[i]);
                    }
                }
            }

            // Makes one ? per item id; for example, three ids give "?,?,?".
            // ReturnScalerWithParameters binds the ids in the same order.
            string itemPlaceholders = string.Join(",", itemIds.Select(itemId => "?").ToArray());

            // Only the first area in Session["TempSchemeArea"] is used for the alias. If that
            // session value is missing, ToString throws.
            string[] seleArea = Session["TempSchemeArea"].ToString().Split(',');
            strSqlQuery = "select Alias from SUBGROUPMASTER where id = ?";
            areaAlias = ReturnScalerWithParameters(strSqlQuery, seleArea[0]);
            // Two SETTINGS rows decide which date label feeds the month-year part and which format
            // string is applied to it.
            strMonthYearFrom = cmGen.ReturnScaler(ConfigurationManager.AppSettings["connectionstring"], "select Name from SETTINGS where ID ='MONTHYEARFORSCHEME'");
            strMonthYearFormat = cmGen.ReturnScaler(ConfigurationManager.AppSettings["connectionstring"], "select Name from SETTINGS where ID ='MONTHYEARFORMATFORSCHEME'");

            // If the setting is neither FROMDATE nor TODATE, monthYear keeps whatever value the
            // field already held.
            if (strMonthYearFrom == "FROMDATE")
            {
                monthYear = DateTime.Parse(lblFromDt.Text).ToString(strMonthYearFormat);
            }
            else if (strMonthYearFrom == "TODATE")
            {
                monthYear = DateTime.Parse(lblToDt.Text).ToString(strMonthYearFormat);
            }

            // TOP 1 has no ORDER BY, so the brand alias is taken from any one matching item.
            strSqlQuery = "select top 1 BRANDALIAS from PItem where ItemId in(" + itemPlaceholders + ")";
            brandAlias = ReturnScalerWithParameters(strSqlQuery, itemIds.ToArray());

            // FOR XML PATH('') joins the distinct size aliases, each followed by '_', into one
            // string such as "S1_S2_".
            strSqlQuery = "SELECT SUBSTRING((SELECT '' + " +
                                                    "ITEMSIZEALIAS + '_' FROM " +
                                                    "(select distinct ITEMSIZEALIAS from PItem where ItemId in(" + itemPlaceholders + ")) as ptem FOR XML PATH('')),0,150000)";
            sizeList = ReturnScalerWithParameters(strSqlQuery, itemIds.ToArray());
            // Removes the trailing underscore, so "S1_S2_" becomes "S1_S2". An empty result makes
            // Substring throw ArgumentOutOfRangeException.
            sizeList = sizeList.Substring(0, sizeList.Length - 1);

            // The remark is added only if it is non-blank after trimming, but it is added
            // untrimmed.
            if ((txtRemark.Text.Trim()) == "")
                schemeName = areaAlias + "_" + monthYear + "_" + brandAlias + "_" + sizeList;
            else
                schemeName = areaAlias + "_" + monthYear + "_" + brandAlias + "_" + sizeList + "_" + txtRemark.Text;

            // In edit mode (hfEdit "1"), the scheme's own id is left out of the count, so keeping
            // the same name is not counted as a duplicate.
            if (hfEdit.Value == "1")
                strSqlQuery = "select COUNT(*) from SCHEMEMASTER where Name = ? and id <> ?";
            else
                strSqlQuery = "select COUNT(*) from SCHEMEMASTER where Name = ?";

            int c;
            using (OdbcConnection countCon = new OdbcConnection(ConfigurationManager.AppSettings["connectionstring"]))
            {
                OdbcCommand countCmd = new OdbcCommand(strSqlQuery, countCon);
                countCmd.Parameters.Add(new OdbcParameter("Name", OdbcType.VarChar)).Value = schemeName;
                if (hfEdit.Value == "1")
                    countCmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = hfSchemeid.Value;
                countCon.Open();
                c = Convert.ToInt32(countCmd.ExecuteScalar());
            }
            // The name is returned even when it is a duplicate; the clash is signalled only
            // through lblErrorMsg.
            if (c > 0)
                lblErrorMsg.Text = "Scheme Name allready exists.";

            return schemeName;
        }

        /// <summary>
        /// Runs a scalar query on its own short-lived connection. Each value is bound in order as
        /// VarChar p0, p1 and so on, since ODBC matches parameters to ? marks by position. A null
        /// or DBNull result becomes "".
        /// </summary>
        private string ReturnScalerWithParameters(string query, params string[] values)
        {
            using (OdbcConnection scalarCon = new OdbcConnection(ConfigurationManager.AppSettings["connectionstring"]))
            using (OdbcCommand scalarCmd = new OdbcCommand(query, scalarCon))
            {
                for (int p = 0; p < values.Length; p++)
                {
                    scalarCmd.Parameters.Add(new OdbcParameter("p" + p, OdbcType.VarChar)).Value = values[p];
                }
                scalarCon.Open();
                object result = scalarCmd.ExecuteScalar();
                return (result == null || result == DBNull.Value) ? "" : result.ToString();
            }
        }

        protected void lblFromDt_TextChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Date changes rebuild the tree only for the first scheme type with no saved scheme
            // selected.
            if (rblSchemeType.SelectedIndex == 0 && ddlScheme.SelectedIndex == 0)
            {
                PopulateBrandTree();
            }
        }

        protected void lblToDt_TextChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Same rule as the from-date handler: only the first scheme type with no saved scheme
            // rebuilds the tree.
            if (rblSchemeType.SelectedIndex == 0 && ddlScheme.SelectedIndex == 0)
            {
                PopulateBrandTree();
            }
        }

        /// <summary>
        /// Rebuilds the tree, drops the cached rate dictionary, and, for a saved scheme, loads its
        /// group flag and area and locks the scheme type. For a non-group scheme it then checks the
        /// stored items in the tree and locks it. Finally it reloads the rate dictionary.
        /// </summary>
        protected void ddlScheme_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            PopulateBrandTree();
            strIsGroupScheme = string.Empty;
            if (Session["SchemeArray"] != null)
            {
                // Removing the cache is what lets ReturnGenerationRateDictionary load the newly
                // selected scheme below.
                Session.Remove("SchemeArray");
            }

            try
            {
                if (ddlScheme.SelectedIndex > 0)
                {
                    if (con.State == ConnectionState.Open)
                    {
                        con.Close();
                    }

                    con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                    con.Open();
                    // isnull gives 'false' for a missing flag. The value is compared below with
                    // the exact text "True".
                    strQuery = "select isnull(groupscheme,'false') from schememaster where id= ?";
                    cm = new OdbcCommand(strQuery, con);
                    cm.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = ddlScheme.SelectedValue;

                    Object obj = cm.ExecuteScalar();
                    if (obj != null && obj != DBNull.Value)
                    {
                        strIsGroupScheme = obj.ToString();
                    }

                    string strSchemeArea = string.Empty;
                    if (con.State == ConnectionState.Open)
                    {
                        con.Close();
                    }
                    con.Open();
                    strQuery = "select SchemeArea from SCHEMEMASTER where ID = ?";
                    cm = new OdbcCommand(strQuery, con);
                    cm.Parameters.Add(new OdbcParameter("ID", OdbcType.VarChar)).Value = ddlScheme.SelectedValue;

                    obj = cm.ExecuteScalar();
                    if (obj != null && obj != DBNull.Value)
                    {
                        strSchemeArea = obj.ToString();
                    }

                    // The scheme's own area replaces the session area while a saved scheme is
                    // selected.
                    Session["SchemeAreaID"] = strSchemeArea;

                    strArray = null;

                    rblSchemeType.Enabled = false;

                   

                    // Group schemes keep the tree editable and disable the group checkbox. Other
                    // schemes get their stored items checked, and then the tree is disabled.
                    if (strIsGroupScheme == "True")
                    {

                        tvBrand.Enabled = true;
                        chkGroupScheme.Enabled = false;
                    }
                    else
                    {
                        if (con.State == ConnectionState.Open)
                        {
                            con.Close();
                        }

                        con.Open();
                        strQuery = "SELECT CONTROLVALUE FROM SCHEMEDETAILS WHERE CONTROLID='ITEM' AND SCHEMEID = ?";
                        cm = new OdbcCommand(strQuery, con);
                        cm.Parameters.Add(new OdbcParameter("SCHEMEID", OdbcType.VarChar)).Value = ddlScheme.SelectedValue;

                        obj = cm.ExecuteScalar();
                        strArray = null;
                        if (obj != null && obj != DBNull.Value)
                        {
                            strArray = obj.ToString().Split(',');
                            for (int index = 0; index < strArray.Length; index++)
                            {
                                // Every stored item, quotes stripped, is matched against every top
                                // node. Nodes with children are searched through FindChildNodes;
                                // childless top nodes are compared directly.
                                for (int k = 0; k < tvBrand.Nodes.Count; k++)
                                {
                                    TreeNode StrNodeTop;
                                    StrNodeTop = tvBrand.Nodes[k];
                                    //if node have aleady child nodes
                                    if (StrNodeTop.ChildNodes.Count > 0)
                                    {
                                        FindChildNodes(StrNodeTop, strArray[index].Replace("'", ""));
                                    }
                                    else  // Make Check if Perent Node
                                    {
                                        if (StrNodeTop.Value == strArray[index].Replace("'", ""))
                                        {
                                            StrNodeTop.Checked = true;
                                            if (StrNodeTop.Parent != null) StrNodeTop.Parent.Expand();
                                        }
                                    }
                                }
                            }
                        }
                        tvBrand.Enabled = false;     //=============disable for Normal Brand Slab Scheme =============
                        chkGroupScheme.Enabled = true;

                        con.Close();
                    }
                    // Capture the generation rates of the selected scheme
                    ReturnGenerationRateDictionary(ddlScheme.SelectedValue);
                }
                else
                {
                    // With no saved scheme, the area falls back to the user's own area and the
                    // controls are unlocked.
                    Session["SchemeAreaID"] = (string)Session["UserAreaID"];
                    rblSchemeType.Enabled = true;
                    tvBrand.Enabled = true;
                    chkGroupScheme.Enabled = true;
                }


            }
            catch (Exception ex)
            {
                exp.WriteToLog("SchemeDetails.aspx.cs :ddlScheme_SelectedIndexChanged ", ex.ToString());
            }
            finally
            {
                // Both shared connection fields are closed here whichever path ran, including
                // after a logged exception.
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

        protected void rblSchemeApplicable_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Value "1" forces beneficiary "1" and disables every customer and group picker. Any
            // other value re-enables them but leaves the beneficiary choice as it is.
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

        protected void ddlGroup_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Index 0 means no group: the tree is hidden and the checkbox list is emptied. Any
            // other group is loaded by LoadClassification.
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
        /// Shows either the customer-group tree or the checkbox list, binds chkGroup to the
        /// selected group's values from PCustomer, and re-applies the picks saved for that group in
        /// Session["dtGroupValue"].
        /// </summary>
        private void LoadClassification()
        {

            strSchemeCustomerGroupTree = (string)ViewState["strSchemeCustomerGroupTree"];
            // The tree is used only for CUSTOMERGROUP when the ViewState flag is "1"; every other
            // case uses the checkbox lists.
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

            // Column names come from the dropdown value; for example, "REGION" reads REGIONID as
            // ID and REGION as Name.
            string strGroupQuery = "select distinct " + ddlGroup.SelectedValue +
                            "ID as ID," +
                            ddlGroup.SelectedValue +
                            " as Name " +
                            "from PCustomer where " +
                            ddlGroup.SelectedValue + "ID <> '' or " +
                            ddlGroup.SelectedValue + "ID is not null " +
                            "order by Name";

            dsResult = cmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", strGroupQuery);


            chkGroup.DataSource = dsResult;
            chkGroup.DataTextField = "Name";
            chkGroup.DataValueField = "id";
            chkGroup.DataBind();
            chkAllGroup.Text = "All " + ddlGroup.SelectedItem.Text;


            // The session table holds one row per saved pick, with GroupID, ControlID and
            // ControlText in that order, as the add handler fills them.
            dtGroupValue = (DataTable)Session["dtGroupValue"];
            drValue = dtGroupValue.Select("GroupID ='" + ddlGroup.SelectedValue + "'");

            value = "";

            if (ddlGroup.SelectedValue == "CUSTOMERGROUP" && strSchemeCustomerGroupTree == "1")
            {
                // All tree checks are cleared first, so only the saved values end up checked.
                UncheckTreeView(tvCustomerGroup);

                foreach (DataRow row in drValue)
                {
                    for (int k = 0; k < tvCustomerGroup.Nodes.Count; k++)
                    {
                        value = row["ControlID"].ToString();
                        TreeNode StrNodeTop;
                        StrNodeTop = tvCustomerGroup.Nodes[k];
                        //if node have aleady child nodes
                        if (StrNodeTop.ChildNodes.Count > 0)
                        {
                            FindChildNodes(StrNodeTop, value);
                        }
                        else  // Make Check if Perent Node
                        {
                            if (StrNodeTop.Value == value)
                            {
                                StrNodeTop.Checked = true;
                            }
                        }
                    }
                }
            }
            else
            {
                // In list mode, each saved ControlID marks the matching chkGroup entry selected.
                foreach (DataRow row in drValue)
                {
                    value = row["ControlID"].ToString();
                    foreach (ListItem listItem in chkGroup.Items)
                    {
                        if (listItem.Value == value)
                            chkGroup.Items[chkGroup.Items.IndexOf(listItem)].Selected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the saved picks for the current group with what is now selected. Old rows for
        /// that group are removed, one row is added per checked tree leaf or selected checkbox with
        /// text "GroupText:ItemText", and lstValue is rebound to the whole table.
        /// </summary>
        protected void btnAddGroupValue_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dtGroupValue = (DataTable)Session["dtGroupValue"];

            drValue = dtGroupValue.Select("GroupID ='" + ddlGroup.SelectedValue + "'");

            foreach (DataRow row in drValue)
            {
                // Select returns an array, so removing rows from the table does not disturb this
                // loop.
                dtGroupValue.Rows.Remove(row);
            }

            strSchemeCustomerGroupTree = (string)ViewState["strSchemeCustomerGroupTree"];
            if (ddlGroup.SelectedValue == "CUSTOMERGROUP" && strSchemeCustomerGroupTree == "1")
            {
                if (tvCustomerGroup.CheckedNodes.Count > 0)
                {
                    foreach (TreeNode node in tvCustomerGroup.CheckedNodes)
                    {
                        //Parent node consist of ccustomer group
                        //Child node consist of customers
                        if (node.ChildNodes.Count == 0 && node.Checked)
                            dtGroupValue.Rows.Add(new object[] { ddlGroup.SelectedValue.ToString(), node.Value, ddlGroup.SelectedItem.Text.ToString() + ":" + node.Text.ToString() });
                    }
                }
            }
            else
            {
                foreach (ListItem li in chkGroup.Items)
                {
                    if (li.Selected)
                    {
                        dtGroupValue.Rows.Add(new object[] { ddlGroup.SelectedValue.ToString(), li.Value, ddlGroup.SelectedItem.Text.ToString() + ":" + li.Text.ToString() });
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


        protected void btnRemoveGroupValue_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            int removeGroup = 0;
            string GroupName = "";
            string CustomerId = "";

            dtGroupValue = (DataTable)Session["dtGroupValue"];

            // Each pass removes the first selected list entry and the table row at the same index,
            // which relies on lstValue being bound in table row order. With no selection left, the
            // remaining passes do nothing.
            for (int i = lstValue.Items.Count; i > 0; i--)
            {
                if (lstValue.SelectedIndex != -1)
                {
                    GroupName = lstValue.SelectedItem.Text;
                    // The display text before ":" is the group name written by the add handler.
                    GroupName = GroupName.Substring(0, GroupName.IndexOf(":"));

                    // If the removed value belongs to the group now shown, its checkbox is cleared
                    // too.
                    if (GroupName == ddlGroup.SelectedItem.Text)
                    {
                        CustomerId = lstValue.SelectedValue;

                        foreach (ListItem listItem in chkGroup.Items)
                        {
                            if (listItem.Value == CustomerId)
                                chkGroup.Items[chkGroup.Items.IndexOf(listItem)].Selected = false;
                        }
                    }

                    removeGroup = lstValue.SelectedIndex;
                    lstValue.Items.RemoveAt(removeGroup);
                    dtGroupValue.Rows.RemoveAt(removeGroup);
                }
            }

            // The list is rebound from the table so both stay in the same order.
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
        /// Clears Checked on every root node and, through the overload below, on every node beneath
        /// it at any depth.
        /// </summary>
        public void UncheckTreeView(TreeView tv)
        {
            foreach (TreeNode n in tv.Nodes)
            {
                n.Checked = false;
                UncheckTreeView(n);
            }
        }

        public void UncheckTreeView(TreeNode node)
        {
            foreach (TreeNode n in node.ChildNodes)
            {
                n.Checked = false;
                UncheckTreeView(n);
            }
        }

        /// <summary>
        /// Adds the typed area to lstArea if it is not already there; ListItem equality compares
        /// both Text and Value. The id is appended to TempSchemeArea (comma-separated) and its
        /// integer form to CopySchemeArea (pipe-separated). For example, "3,7" plus "012" gives
        /// "3,7,012" and "3|7|12".
        /// </summary>
        protected void btnAddArea_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string schemaArea = (string)Session["TempSchemeArea"];
            string tempSchemaArea = (string)Session["CopySchemeArea"];
            if (txtAreaName.Text != "")
            {
                area = new ListItem();
                area.Text = txtAreaName.Text;
                area.Value = txtAreaID.Text;
                if (!lstArea.Items.Contains(area))
                {
                    lstArea.Items.Add(area);
                    // Wrapping in commas forces whole-id matches, so "1" is not found inside
                    // ",11,".
                    if (!("," + schemaArea + ",").Contains("," + area.Value + ","))
                    {
                        if (schemaArea == "")
                        {
                            schemaArea = area.Value;
                            // Convert.ToInt32 throws if the area id is not numeric.
                            tempSchemaArea = Convert.ToInt32(area.Value).ToString();
                        }
                        else
                        {
                            schemaArea = schemaArea + "," + area.Value;
                            tempSchemaArea = tempSchemaArea + "|" + Convert.ToInt32(area.Value);
                        }
                        Session["TempSchemeArea"] = schemaArea;
                        Session["CopySchemeArea"] = tempSchemaArea;
                    }
                }
                txtAreaName.Text = "";
                txtAreaID.Text = "";
                // Distributors are reloaded for the new area set, and the tree is rebuilt under
                // the same rule as the date handlers.
                LoadDistributor();
                if (rblSchemeType.SelectedIndex == 0 && ddlScheme.SelectedIndex == 0)
                {
                    PopulateBrandTree();
                }
            }
        }

        /// <summary>
        /// Rebuilds TempSchemeArea without the selected area and CopySchemeArea without its integer
        /// form. For example, removing "7" turns "3,7,12" into "3,12" and "3|7|12" into "3|12".
        /// </summary>
        protected void btnRemoveArea_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string schemaArea = (string)Session["TempSchemeArea"];

            // Split needs Session["TempSchemeArea"] to be set; a null value throws here.
            string[] schemeAreaArray = schemaArea.Split(',');
            area = new ListItem();
            schemaArea = "";

            // With nothing selected, neither session value is changed.
            if (lstArea.SelectedIndex != -1)
            {
                area = lstArea.SelectedItem;
                lstArea.Items.Remove(area);

                for (int i = 0; i < schemeAreaArray.Length; i++)
                {
                    if (schemeAreaArray[i] != area.Value)
                    {
                        if (schemaArea == "")
                        {
                            schemaArea = schemeAreaArray[i].ToString() + ",";
                        }
                        else
                        {
                            // Each later id first removes the trailing comma the first id left, so
                            // the string stays "a,b,c". A single survivor keeps its comma until
                            // the trim below.
                            schemaArea = schemaArea.TrimEnd(',');
                            schemaArea = schemaArea + "," + schemeAreaArray[i].ToString();
                        }
                    }
                }
                Session["TempSchemeArea"] = schemaArea.TrimEnd(',');
                string tempSchemaArea = "";
                foreach (string copyArea in ((string)Session["CopySchemeArea"] ?? "").Split('|'))
                {
                    if (copyArea != "" && copyArea != Convert.ToInt32(area.Value).ToString())
                        tempSchemaArea = tempSchemaArea == "" ? copyArea : tempSchemaArea + "|" + copyArea;
                }
                Session["CopySchemeArea"] = tempSchemaArea;

                LoadDistributor();
                if (rblSchemeType.SelectedIndex == 0 && ddlScheme.SelectedIndex == 0)
                {
                    PopulateBrandTree();
                }
            }
        }

        /// <summary>
        /// Adds an entry to the current month's audit table, creating the table first when it does
        /// not exist. Any error is written to the log and not rethrown. The method replaces the
        /// shared conn and cmd fields.
        /// </summary>
        private void WriteToSelsalixAuditLog(string ChangeDescription)
        {
            strQuery = string.Empty;

            try
            {

                // Builds year plus a two-digit month on the database server; a one-digit month 3
                // becomes "03", while two-digit months pass unchanged.
                string strCurrentMonthYear = cmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"],
                                  "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");

                string strCheckIfTableExist = cmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"],
                                  "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strCurrentMonthYear + "'");

                // The count comes back as text, so the check is against the string "0".
                if (strCheckIfTableExist == "0")
                {
                    strQuery = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                    cmGen.ExecuteSQLQuery(ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                }

                // Values bind to the ? marks in column order; ChangeDateTime is filled by
                // getdate() on the server, not by a parameter.
                strQuery = "insert into  SelsalixAuditLog_" + strCurrentMonthYear + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) " +
                                                 "values(?,?,getdate(),?,?,?,?,?,?,?)";

                conn = new OdbcConnection();
                cmd = new OdbcCommand();
                conn = new OdbcConnection(ConfigurationManager.AppSettings["Connectionstring"]);

                conn.Open();
                cmd = new OdbcCommand(strQuery, conn);

                cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["UserId"];
                cmd.Parameters.Add(new OdbcParameter("MasterId", OdbcType.VarChar)).Value = Request.QueryString["Id"];
                cmd.Parameters.Add(new OdbcParameter("ControlName", OdbcType.VarChar)).Value = Path.GetFileName(Request.Path);
                cmd.Parameters.Add(new OdbcParameter("ChangeDescription", OdbcType.VarChar)).Value = ChangeDescription;
                // Operation type and before/after values are always stored as empty strings here.
                cmd.Parameters.Add(new OdbcParameter("OperationType", OdbcType.VarChar)).Value = "";
                cmd.Parameters.Add(new OdbcParameter("BeforeValue", OdbcType.VarChar)).Value = "";
                cmd.Parameters.Add(new OdbcParameter("AfterValue", OdbcType.VarChar)).Value = "";
                cmd.Parameters.Add(new OdbcParameter("IpAddress", OdbcType.VarChar)).Value = (string)Session["IPAddress"];
                cmd.Parameters.Add(new OdbcParameter("SessionId", OdbcType.VarChar)).Value = Session.SessionID;

                cmd.ExecuteNonQuery();

                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("SchemeDetails ASPX.CS, WriteToSelsalixAuditLog function", ex.ToString());
            }
        }

        protected void chkAdditionalRebate_CheckedChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // The session flag "1" or "0" records the checkbox state along with the button's
            // visibility.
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

        protected void btnAddContributition_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            lblErrorMsg.Text = "";
            // At least one checked tree node is needed. fillDictionary runs first, so the selected
            // items and rate dictionary are in session before the popup window opens.
            if (tvBrand.CheckedNodes.Count > 0)
            {
                fillDictionary();

                string url = "AddSchemeAdditionalRebate.aspx";

                ClientScript.RegisterStartupScript(this.GetType(), "newWindow", String.Format(
                                "<script>window.open('{0}','Popup', 'status=no, scrollbars=1, width=600,height=250,left=120,location=center,top=200');</script>",
                                url));
            }
            else
            {
                // Drops the label's last two characters; for example, "Items :" gives "Items". A
                // label shorter than two characters makes Substring throw.
                lblErrorMsg.Text = "Please select contribution " + lblItem.Text.Substring(0, lblItem.Text.Length - 2) + ".";
            }
        }

        /// <summary>
        /// Same leaf collection as fillDictionary, storing Session["SelectedItem"] without loading
        /// generation rates.
        /// </summary>
        private void SelectedItemString()
        {
            string[] selectedArray = null;

            selectedArray = new string[tvBrand.CheckedNodes.Count];

            string selectedValue = "";

            if (tvBrand.CheckedNodes.Count > 0)
            {
                i = 0;

                foreach (TreeNode node in tvBrand.CheckedNodes)
                {
                    //Child node consist of items
                    //Parent node consist of brands
                    //so we need to get items from brand  to check
                    if (node.ChildNodes.Count == 0)
                    {
                        selectedArray[i++] = node.Value;
                        selectedValue = selectedValue + "'" + node.Value + "',";
                    }
                }
            }

            selectedValue = selectedValue.TrimEnd(',');
            Session["SelectedItem"] = selectedValue;
        }
    }
}

/*
 * Maintains allocation conditions for each distributor. Each DISTRIBUTORALLOCATION row pairs a
 * distributor and a serial number with SQL WHERE-clause text built from the checked octroi zones,
 * licence options and brands. Page_Load opens a connection on every request and, on the first load
 * only, fills the distributor list and the brand and octroi-zone check grids, limited to the
 * user's mapped areas. Add and Edit store a mode in Session["IsUpdate"], and btSave_Click reads it
 * to insert a new serial or overwrite the chosen one. Picking a distributor lists its serials,
 * picking a serial parses the stored text back into the check boxes, and Delete removes the
 * selected serial.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;


public partial class DistributorAllocation : System.Web.UI.Page
{
    /// <summary>
    /// Created anew in Page_Load on every request. The event handlers, which ASP.NET runs after
    /// Page_Load, reuse it, and each one closes it in its finally block.
    /// </summary>
    private OdbcConnection conn;
    private string connectionString;
    private string strCmd;
    private OdbcDataAdapter da;
    /// <summary>
    /// Used by ddlCondition_SelectedIndexChanged for alias lookups; btSave_Click declares its own
    /// local with the same name.
    /// </summary>
    OdbcCommand cmd;
    /// <summary>
    /// Replaced by a fresh DataSet before each fill, so Tables[0] always holds the result of the
    /// latest query.
    /// </summary>
    private DataSet oDS = new DataSet();
    private Export exp = new Export();
    CLImport.TestMailImport clImport = new CLImport.TestMailImport();
    GenClass cmGen = new GenClass();
    string strLoginId;


    protected void Page_Load(object sender, EventArgs e)
    {
   
        // Null when the session has no login; the queries below then bind an empty string in its
        // place.
        strLoginId = (string)Session["LoginId"];
        dateSelect.ID = "a1";
        // Kept in a field because the adapters below open their own connections from this string
        // rather than using conn.
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

        conn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);

        try
        {
            conn.Open();

            OdbcCommand lvcmd = new OdbcCommand(@"select AreaId from UserMaster where id=?", conn);
            lvcmd.Parameters.AddWithValue("@LoginId", strLoginId ?? "");
            string lvAreaId = (string)lvcmd.ExecuteScalar();
            CriteriaEngine.Visible = false;

            lblErrorMessage.Text = "";
            // Lists and grids are bound only on the first request; on postbacks their items and
            // check-box states come back from view state.
            if (Page.IsPostBack == false)
            {
                lblDistributor.Text = cmGen.getLabelName("DISTRIBUTOR");
                oDS = new DataSet();

                // Keeps distributors whose area's AreaParentId text contains one of the user's
                // mapped area ids. This is a substring match, so one mapped area can match many
                // areas.
                strCmd = @"select DistributorId as Id,DistributorAlias as ALIAS from PDistributor,AreaParentList,(select UserAreaId from UserAreaMapping where UserId = ?) as a where AreaParentId like '%' + a.UserAreaId + '%' and PDistributor.AREAID = AreaParentList.Areaid ORDER BY Alias";

                da = new OdbcDataAdapter(strCmd, connectionString);
                da.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? "");
                // Zero removes the command timeout, so a slow query holds the request until the
                // database answers.
                da.SelectCommand.CommandTimeout = 0;
                da.Fill(oDS);
                ddlDistributor.DataSource = oDS.Tables[0];
                ddlDistributor.DataTextField = "ALIAS";
                ddlDistributor.DataValueField = "ID";
                ddlDistributor.DataBind();
                // Adds a placeholder at index 0 made from the label minus its last two characters,
                // which is why the handlers treat SelectedIndex 0 as no distributor. A label
                // shorter than two characters would throw here.
                ddlDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));

                oDS = new DataSet();
                // The brand grid rows come from this stored procedure; each row's check-box text
                // is later matched against BRAND aliases in SUBGROUPMASTER.
                strCmd = @"exec prBrandSequence";
                da = new OdbcDataAdapter(strCmd, connectionString);
                da.SelectCommand.CommandTimeout = 0;
                da.Fill(oDS);
                dgBrand.DataSource = oDS.Tables[0];
                dgBrand.DataBind();

                oDS = new DataSet();
                // Applies the same area filter to customers, and distinct keeps one row per octroi
                // zone.
                strCmd = @"    select distinct OctroiZoneId as id,OctroiZone as Name from PCustomer,AreaParentList,(select UserAreaId from UserAreaMapping where UserId = ?) as a where AreaParentId like '%' + a.UserAreaId + '%' and PCustomer.AREAID = AreaParentList.Areaid ORDER BY NAME";
                da = new OdbcDataAdapter(strCmd, connectionString);
                da.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? "");
                da.Fill(oDS);

                dgOctroiZone.DataSource = oDS.Tables[0];
                dgOctroiZone.DataBind();
            }
        }
        catch (OdbcException Ex)
        {
            // Only ODBC errors are caught and logged, so the page still renders, with unbound
            // lists if the failure came before binding.
            exp.WriteToLog("DistributorAllocation.aspx.cs : Page_Load ", Ex.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }
    /// <summary>
    /// Builds the WHERE-clause text from the page state and inserts or updates one allocation row.
    /// Quotes are written doubled throughout, and the final Replace("''", "'") halves them. Example
    /// for distributor D01, zone id Z1, Both checked and no brand: the saved text is " DISTID='D01'
    /// AND CUSTID IN (SELECT ID FROM VW_CUSTOMERMASTER WHERE OCTROIZONEID IN('Z1') AND
    /// LICENCETYPEID IN(SELECT ID FROM SUBGROUPMASTER WHERE GROUPID='LICENCETYPE'))".
    /// </summary>
    protected void btSave_Click(object sender, EventArgs e)
    {
        OdbcCommand cmd;

        string strValue = "";
        string strValue1 = "";
        string strBrand = "";
        int seqNo = 0;
        // flag records that at least one criterion was chosen; without it nothing is saved. flag1
        // tracks whether the current check-box loop found a checked item.
        bool flag = false;
        bool flag1 = false;
        string strCmd = "";
        string oid = "";
        string strLicence = "";
        string DistWhrCond = "";

        // Holds "Add" or "Update", set by btnAdd_Click or btnEdit_Click; any other value, null
        // included, leads to the error message.
        string isUpdate = (string)Session["IsUpdate"];
        try
        {
            // Each single quote in the value becomes four, and the final halving turns those into
            // two, an escaped quote inside the stored literal.
            DistWhrCond = " DISTID=''" + ddlDistributor.SelectedItem.Value.Replace("'", "''''") + "''";
            conn.Open();

            // Left open-ended. Each later step tests EndsWith("WHERE") to know whether a predicate
            // has been added yet.
            strValue = " AND CUSTID IN (SELECT ID FROM VW_CUSTOMERMASTER WHERE";
            foreach (DataGridItem dgItem in dgOctroiZone.Items)
            {
                CheckBox oChkOctroiZone = (CheckBox)dgItem.FindControl("chkbox");
                if (oChkOctroiZone.Checked)
                {
                    flag = true;
                    flag1 = true;
                    OdbcCommand oCmd = new OdbcCommand("SELECT ID FROM SUBGROUPMASTER WHERE ALIAS=? AND GROUPID='OCTROIZONE'", conn);
                    oCmd.Parameters.AddWithValue("@Alias", oChkOctroiZone.Text);
                    // Runs one lookup per checked zone. A check-box text with no matching alias
                    // makes ExecuteScalar return null, ToString then throws, and the catch reports
                    // a failed save.
                    oid = oCmd.ExecuteScalar().ToString();
                    // Collects ids with a trailing comma; for example, zones Z1 and Z2 give
                    // ''Z1'',''Z2'',.
                    strValue1 += "''" + oid + "'',";
                }
            }


            if (flag1)
            {
                if (strValue.EndsWith("WHERE"))
                {
                    strValue += " OCTROIZONEID IN(";
                }
                else
                {
                    strValue += " AND OCTROIZONEID IN(";
                }
                // Trims the trailing comma. The quote added by the next line is removed again by
                // the line after it, leaving IN(''Z1'',''Z2'')) and a space, which closes both the
                // IN list and the CUSTID subquery.
                strValue1 = strValue1.Remove(strValue1.Length - 1);
                strValue += strValue1 + "'";
                strValue = strValue.Remove(strValue.Length - 1);
                strValue += ")) ";
                // Reset so that the brand loop below starts with its own flag.
                flag1 = false;
            }



            // Both overrides On and Off: the condition keeps customers whose licence type is any
            // id in group LICENCETYPE.
            if (ChkBoth.Checked)
            {
                flag = true;
                if (strValue.EndsWith("WHERE"))
                {
                    strValue += "  LICENCETYPEID IN(SELECT ID FROM SUBGROUPMASTER WHERE GROUPID=''LICENCETYPE'')";
                }
                else
                {
                    // Drops the trailing ") " so the new AND lands inside the still-open CUSTID
                    // subquery. The next two steps then replace the last parenthesis with "))" and
                    // a space to close it again.
                    strValue = strValue.Remove(strValue.Length - 2);
                    strValue += " AND LICENCETYPEID IN(SELECT ID FROM SUBGROUPMASTER WHERE GROUPID=''LICENCETYPE'')";
                }
                strValue = strValue.Remove(strValue.Length - 1);
                strValue += ")) ";
            }
            else
            {
                // On and Off are tested separately, so when both are checked each adds a predicate
                // in turn.
                if (ChkOn.Checked)
                {
                    flag = true;
                    // The setting's text goes inside IN(...) as it stands, with its quotes doubled
                    // here so the final halving restores them. On excludes these licence types.
                    OdbcCommand Ocmd = new OdbcCommand("select name  from SETTINGS where id = 'offlicence'", conn);
                    object dr = Ocmd.ExecuteScalar();

                    if (dr != null && dr != DBNull.Value)
                    {
                        strLicence = dr.ToString();
                        if (strValue.EndsWith("WHERE"))
                        {
                            strValue += " LICENCETYPEID NOT IN(" + strLicence.Replace("'", "''") + ")";
                        }
                        else
                        {
                            strValue = strValue.Remove(strValue.Length - 2);
                            strValue += " AND LICENCETYPEID NOT IN(" + strLicence.Replace("'", "''") + ")";
                        }
                        strValue = strValue.Remove(strValue.Length - 1);
                        strValue += ")) ";
                    }
                    else
                    {
                        // When the setting has no value, the predicate falls back to all licence
                        // types and is appended without the WHERE test or the ") " trim used
                        // above.
                        flag = true;
                        strValue += "AND LICENCETYPEID IN(SELECT ID FROM SUBGROUPMASTER WHERE GROUPID=''LICENCETYPE'')";
                        strValue = strValue.Remove(strValue.Length - 1);
                        strValue += ")) ";
                    }
                }
                if (ChkOff.Checked)
                {
                    flag = true;
                    // Off keeps only customers whose licence type is in the same settings list.
                    OdbcCommand Ocmd = new OdbcCommand("select name  from SETTINGS where id = 'offlicence'", conn);
                    object dr = Ocmd.ExecuteScalar();
                    if (dr != null && dr != DBNull.Value)
                    {
                        strLicence = dr.ToString();
                        if (strValue.EndsWith("WHERE"))
                        {
                            strValue += " LICENCETYPEID IN(" + strLicence.Replace("'", "''") + ")";
                        }
                        else
                        {
                            strValue = strValue.Remove(strValue.Length - 2);
                            strValue += " AND LICENCETYPEID IN(" + strLicence.Replace("'", "''") + ")";
                        }
                        strValue = strValue.Remove(strValue.Length - 1);
                        strValue += ")) ";
                    }
                    else
                    {
                        flag = true;
                        strValue += " AND LICENCETYPEID IN(SELECT ID FROM SUBGROUPMASTER WHERE GROUPID=''LICENCETYPE'')";
                        strValue = strValue.Remove(strValue.Length - 1);
                        strValue += ")) ";
                    }
                }
            }


            /* Brand Where Clause */
            strBrand = "";
            // Reused as the brand id list, since the zone list has already been copied into
            // strValue.
            strValue1 = "";
            foreach (DataGridItem dgItem in dgBrand.Items)
            {
                CheckBox oChkBrand = (CheckBox)dgItem.FindControl("chkbox");
                if (oChkBrand.Checked)
                {
                    flag = true;
                    flag1 = true;
                    // Runs one lookup per checked brand row, matching the check-box text to a
                    // BRAND alias.
                    OdbcCommand oCmdBrand = new OdbcCommand("SELECT ID FROM SUBGROUPMASTER WHERE ALIAS=? AND GROUPID='BRAND'", conn);
                    oCmdBrand.Parameters.AddWithValue("@Alias", oChkBrand.Text);
                    strBrand = oCmdBrand.ExecuteScalar().ToString();
                    strValue1 += "''" + strBrand + "'',";

                }
            }
            if (flag1)
            {
                // No customer predicate was added, so strValue is discarded and the clause
                // restricts items only; the open CUSTID subquery never reaches the saved text.
                if (strValue.EndsWith("WHERE"))
                {
                    strValue = "";
                    // For example, brand ids B1 and B2 give " AND ITEMID IN(SELECT ITEMID FROM
                    // ITEMDETAILS WHERE SUBGROUPID IN (''B1'',''B2''))".
                    strValue += " AND ITEMID IN(SELECT ITEMID FROM ITEMDETAILS WHERE SUBGROUPID IN (";
                    strValue1 = strValue1.Remove(strValue1.Length - 1);
                    strValue += strValue1 + "'";
                    strValue = strValue.Remove(strValue.Length - 1);
                    strValue += "))";
                }
                else
                {
                    strValue += " AND ITEMID IN(SELECT ITEMID FROM ITEMDETAILS WHERE SUBGROUPID IN (";
                    strValue1 = strValue1.Remove(strValue1.Length - 1);
                    strValue += strValue1 + "'";
                    strValue = strValue.Remove(strValue.Length - 1);
                    strValue += "))";
                }
                flag1 = false;
            }
            else
            {
                // Without brands, this removes the space left after "))". If nothing at all was
                // checked it cuts the last letter off WHERE, but flag is then false and nothing is
                // saved.
                strValue = strValue.Remove(strValue.Length - 1);
            }

            if (flag)
            {
                #region Choosing Sequence So that Updation of Distributor Allocation will be done accordingly
                // The next serial is the distributor's current maximum plus one, or 1 when the
                // distributor has none; only the Add branch uses it.
                OdbcCommand togetseqno = new OdbcCommand("SELECT MAX(SERIALNO) FROM DISTRIBUTORALLOCATION WHERE DISTRIBUTORID=?", conn);
                togetseqno.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedItem.Value);
                OdbcDataReader sno = togetseqno.ExecuteReader();
                if (sno.Read())
                {
                    if (sno[0] != DBNull.Value)
                    {
                        seqNo = System.Convert.ToInt32(sno[0].ToString());
                        seqNo++;
                    }
                    else
                    {
                        seqNo = 1;
                    }
                }
                sno.Close();
                #endregion
                // Update needs a real distributor and a real serial, since index 0 is each list's
                // placeholder. It overwrites only the clause text of that row.
                if (isUpdate == "Update" && ddlDistributor.SelectedIndex > 0 && ddlCondition.SelectedIndex > 0)
                {
                    strCmd = "UPDATE DISTRIBUTORALLOCATION SET WHERECLAUSE =? WHERE DISTRIBUTORID=? AND SERIALNO =?";
                    cmd = new OdbcCommand(strCmd, conn);
                    cmd.Parameters.AddWithValue("@WhereClause", (DistWhrCond + strValue).Replace("''", "'"));
                    cmd.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedItem.Value);
                    cmd.Parameters.AddWithValue("@SerialNo", ddlCondition.SelectedItem.Value);
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();
                    // Clearing both selections after an update makes the user pick again before
                    // another save.
                    ddlDistributor.SelectedIndex = -1;
                    ddlCondition.SelectedIndex = -1;
                }
                else if (isUpdate == "Add" && ddlDistributor.SelectedIndex > 0)
                {

                    // A positional insert, so the table's columns must be in the order
                    // distributor, serial, clause, matching the parameters below.
                    strCmd = @"INSERT INTO DISTRIBUTORALLOCATION VALUES(?,?,?)";

                    cmd = new OdbcCommand(strCmd, conn);
                    cmd.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedItem.Value);
                    cmd.Parameters.AddWithValue("@SerialNo", seqNo);
                    cmd.Parameters.AddWithValue("@WhereClause", (DistWhrCond + strValue).Replace("''", "'"));
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();
                }
                else
                {
                    // Reached when the mode is missing or its selection requirement is not met.
                    lblErrorMessage.Text = "Give Valid Input";
                }

            }
            else
            {
                lblErrorMessage.Text = "Give Valid Input";
            }
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("DistributorAllocation.aspx.cs : btSave_Click ", Ex.ToString());
            // Any exception, including a failed alias lookup, is logged and shown as a general
            // message.
            lblErrorMessage.Text = "Allocation could not be saved";
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }
    /// <summary>
    /// Lists the chosen distributor's serial numbers for Edit and Delete. The adapter opens its own
    /// connection from connectionString, so the finally block closes conn only if another step left
    /// it open.
    /// </summary>
    protected void ddlDistributor_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            txtWhereClause.Text = "";
            oDS = new DataSet();
            strCmd = "SELECT SERIALNO FROM DISTRIBUTORALLOCATION WHERE DISTRIBUTORID = ? ORDER BY SERIALNO ";
            da = new OdbcDataAdapter(strCmd, connectionString);
            da.SelectCommand.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedItem.Value);
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(oDS);
            ddlCondition.DataSource = oDS.Tables[0];
            ddlCondition.DataTextField = "SERIALNO";
            ddlCondition.DataValueField = "SERIALNO";
            ddlCondition.DataBind();
            // Placeholder at index 0, which the condition handler and the update and delete checks
            // treat as no condition.
            ddlCondition.Items.Insert(0, "Select Condition");

            // In Edit mode the condition list is visible, so the criteria panel stays hidden until
            // a serial is picked; in Add mode the panel shows straight away.
            if (ddlCondition.Visible)
            {
                CriteriaEngine.Visible = false;
            }
            else
            {
                CriteriaEngine.Visible = true;
            }

        }
        catch (Exception Ex)
        {
            exp.WriteToLog("DistributorAllocation.aspx.cs : ddlDistributor_SelectedIndexChanged ", Ex.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }
    /// <summary>
    /// Switches to Add mode. It hides the serial list and Delete, shows the criteria with every
    /// check box cleared, and stores "Add" in the session for btSave_Click.
    /// </summary>
    protected void btnAdd_Click(object sender, EventArgs e)
    {
        lblDistributor.Visible = true; ddlDistributor.Visible = true;
        lblCondition.Visible = false; ddlCondition.Visible = false;
        btnDelete.Visible = false;
        txtWhereClause.Visible = false;
        btSave.Visible = true;

        CriteriaEngine.Visible = true;
        Session["IsUpdate"] = "Add";
        foreach (DataGridItem dgItem in dgOctroiZone.Items)
        {
            CheckBox oChkOctroiZone = (CheckBox)dgItem.FindControl("chkbox");
            if (oChkOctroiZone.Checked)
            {
                oChkOctroiZone.Checked = false;
            }
        }
        foreach (DataGridItem dgItem in dgBrand.Items)
        {
            CheckBox oChkBrand = (CheckBox)dgItem.FindControl("chkbox");
            if (oChkBrand.Checked)
            {
                oChkBrand.Checked = false;
            }
        }
        ChkOn.Checked = false;
        ChkOff.Checked = false;
        ChkBoth.Checked = false;

    }
    /// <summary>
    /// Switches to Update mode. It resets both lists and hides the criteria until a distributor and
    /// a serial are chosen.
    /// </summary>
    protected void btnEdit_Click(object sender, EventArgs e)
    {
        lblDistributor.Visible = true; ddlDistributor.Visible = true;
        lblCondition.Visible = true;
        ddlCondition.Visible = true;

        btSave.Visible = true;
        btnDelete.Visible = true;
        CriteriaEngine.Visible = false;

        ddlDistributor.SelectedIndex = 0;
        // Clearing the items before setting -1 leaves no serials from a previous distributor.
        ddlCondition.Items.Clear();
        ddlCondition.SelectedIndex = -1;
        txtWhereClause.Text = "";
        Session["IsUpdate"] = "Update";
    }
    /// <summary>
    /// Loads the stored clause for the chosen distributor and serial and sets the check boxes by
    /// parsing that text. All boxes are cleared first, so only the stored choices show.
    /// </summary>
    protected void ddlCondition_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            string strWhrClause = "";
            string strValue = "";
            string[] strlicenceValue = null;
            string[] strBrandValue = null;
            int init = 0;
            int end = 0;

            foreach (DataGridItem dgItem in dgOctroiZone.Items)
            {
                CheckBox oChkOctroiZone = (CheckBox)dgItem.FindControl("chkbox");
                if (oChkOctroiZone.Checked)
                {
                    oChkOctroiZone.Checked = false;
                }
            }
            foreach (DataGridItem dgItem in dgBrand.Items)
            {
                CheckBox oChkBrand = (CheckBox)dgItem.FindControl("chkbox");
                if (oChkBrand.Checked)
                {
                    oChkBrand.Checked = false;
                }
            }
            ChkOn.Checked = false;
            ChkOff.Checked = false;
            ChkBoth.Checked = false;

            // The placeholder resets the form instead of loading a clause.
            if (ddlCondition.SelectedIndex == 0)
            {
                txtWhereClause.Text = "";
                txtWhereClause.Visible = false;
                ddlDistributor.SelectedIndex = 0;
            }
            else
            {
                if (ddlDistributor.SelectedIndex > 0)
                {
                    oDS = new DataSet();
                    strCmd = "SELECT WHERECLAUSE FROM DISTRIBUTORALLOCATION WHERE DISTRIBUTORID = ? AND SERIALNO =?";
                    // conn may already be open from an earlier step in the same request, so it is
                    // opened only when closed.
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    OdbcCommand getWhrClause = new OdbcCommand(strCmd, conn);
                    getWhrClause.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedItem.Value);
                    getWhrClause.Parameters.AddWithValue("@SerialNo", ddlCondition.SelectedItem.Value);
                    // A missing row makes ExecuteScalar return null and ToString throw; the catch
                    // only logs it.
                    strValue = getWhrClause.ExecuteScalar().ToString();

                    CriteriaEngine.Visible = true;
                    //checking contains operators
                    if (strValue.Contains("OCTROIZONEID"))
                    {
                        init = 0;
                        end = 0;
                        // "OCTROIZONEID IN(" is 16 characters, so +17 also skips the opening
                        // quote, and end is the first "')" anywhere in the text. For "OCTROIZONEID
                        // IN('Z1','Z2')" the slice is Z1','Z2, which gives the ids Z1 and Z2 after
                        // quote removal and a comma split.
                        init = strValue.IndexOf("OCTROIZONEID IN(") + 17;
                        end = strValue.IndexOf("')");
                        strlicenceValue = strValue.Substring(init, end - init).Replace("'", "").Split(',');

                        // Each zone row runs one alias query per stored id, so r rows and n ids
                        // cost r×n round trips. A row is checked when its text equals any returned
                        // alias.
                        foreach (DataGridItem dgItem in dgOctroiZone.Items)
                        {
                            CheckBox oChkOctroiZone = (CheckBox)dgItem.FindControl("chkbox");
                            for (int i = 0; i < strlicenceValue.Length; i++)
                            {
                                cmd = new OdbcCommand("SELECT ALIAS as NAME FROM SUBGROUPMASTER WHERE ID=? AND GROUPID='OCTROIZONE'", conn);
                                cmd.Parameters.AddWithValue("@Id", strlicenceValue[i]);
                                strWhrClause = cmd.ExecuteScalar().ToString();

                                if (oChkOctroiZone.Text == strWhrClause)
                                {
                                    oChkOctroiZone.Checked = true;
                                }

                            }
                        }
                    }

                    // The order of tests decides the box: the doubled-quote LICENCETYPE subquery
                    // text searched for below means Both, otherwise NOT IN means On, otherwise
                    // Off.
                    if (strValue.Contains("LICENCETYPEID"))
                    {
                        init = 0; end = 0;

                        //To Check For Both Condition
                        init = strValue.IndexOf("SELECT ID FROM SUBGROUPMASTER WHERE GROUPID=''LICENCETYPE''");
                        end = strValue.IndexOf("LICENCETYPEID NOT IN");
                        if (init > 0)
                        {
                            ChkBoth.Checked = true;
                        }
                        else if (end > 0)
                        {
                            ChkOn.Checked = true;
                        }
                        else
                        {
                            ChkOff.Checked = true;
                        }

                    }

                    if (strValue.Contains("SUBGROUPID"))
                    {
                        init = 0; end = 0;
                        // "SUBGROUPID IN ('" is 16 characters, so +15 lands on the opening quote,
                        // which the Replace below removes. The search for "')" starts at init, so
                        // the end of an earlier zone list is skipped.
                        init = strValue.IndexOf("SUBGROUPID IN ('") + 15;
                        end = strValue.IndexOf("')", init);
                        strBrandValue = strValue.Substring(init, end - init).Replace("'", "").Split(',');

                        // Matches brand rows against BRAND aliases the same way the zone rows are
                        // matched above.
                        foreach (DataGridItem dgItem in dgBrand.Items)
                        {
                            CheckBox oChkBrand = (CheckBox)dgItem.FindControl("chkbox");
                            for (int i = 0; i < strBrandValue.Length; i++)
                            {
                                cmd = new OdbcCommand("SELECT ALIAS as NAME FROM SUBGROUPMASTER WHERE ID=? AND GROUPID='BRAND'", conn);
                                cmd.Parameters.AddWithValue("@Id", strBrandValue[i]);
                                strWhrClause = cmd.ExecuteScalar().ToString();

                                if (oChkBrand.Text == strWhrClause)
                                {
                                    oChkBrand.Checked = true;
                                }

                            }
                        }
                    }
                }

            }
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("DistributorAllocation.aspx.cs : ddlCondition_SelectedIndexChanged ", Ex.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }
    /// <summary>
    /// Deletes only when both a real distributor and a real serial are selected; otherwise it does
    /// nothing and shows no message.
    /// </summary>
    protected void btnDelete_Click(object sender, EventArgs e)
    {
        try
        {
            if (ddlDistributor.SelectedIndex > 0 && ddlCondition.SelectedIndex > 0)
            {
                strCmd = "DELETE DISTRIBUTORALLOCATION WHERE DISTRIBUTORID = ? AND SERIALNO =?";
                conn.Open();
                OdbcCommand delCmd = new OdbcCommand(strCmd, conn);
                delCmd.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedItem.Value);
                delCmd.Parameters.AddWithValue("@SerialNo", ddlCondition.SelectedItem.Value);
                delCmd.ExecuteNonQuery();
                // Closed here on success; the finally block covers the failure path.
                conn.Close();
                ddlDistributor.SelectedIndex = 0;
                ddlCondition.SelectedIndex = 0;
                // After this reset the condition list is empty, so a distributor must be chosen
                // again to list serials.
                ddlCondition.Items.Clear();

                txtWhereClause.Visible = false;
            }
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("DistributorAllocation.aspx.cs : btnDelete_Click ", Ex.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }
}

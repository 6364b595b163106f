/*
 * Maintains per-distributor allocation conditions. Each condition is a SQL where-clause fragment,
 * stored in DISTRIBUTORALLOCATION under a distributor id and serial number, that filters customers
 * by octroi zone and licence type and items by brand. Page_Load opens the shared ODBC connection
 * on every request and, on first load, fills the distributor list and the brand and octroi zone
 * checkbox grids. Add and Edit set a session mode that btSave_Click reads to choose between
 * inserting a new serial and updating the selected one. In edit mode, choosing a distributor loads
 * its serials, choosing a serial parses the stored clause back into checkbox states, and
 * btnDelete_Click removes the selected serial.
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
using System.Data.OleDb;
using CLImport;

public partial class DistributorAllocation : System.Web.UI.Page
{
    /// <summary>
    /// Replaced with a fresh DataSet before each fill, so tables from earlier queries are not
    /// picked up at index 0.
    /// </summary>
    DataSet oDS = new DataSet();
    Export exp = new Export();
    CLImport.TestMailImport clImport = new CLImport.TestMailImport();
    /// <summary>
    /// Created in Page_Load on every request, which runs before any click or change handler, so the
    /// handlers can open it. Each handler's finally closes it again.
    /// </summary>
    private OdbcConnection conn;
    private string connectionString;
    string strCmd;
    string strLoginId;
    OdbcDataAdapter da;
    OdbcCommand cmd;
    GenClass cmGen = new GenClass();

    protected void Page_Load(object sender, EventArgs e)
    {
        // The login id keys the user's area mappings below; a missing session value is sent as an
        // empty string.
        strLoginId = (string)Session["LoginId"];       

        dateSelect.ID = "a1";

        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);

        try
        {
            conn.Open();
            OdbcCommand cmd = new OdbcCommand("select AreaId from UserMaster where id=?", conn);
            cmd.Parameters.AddWithValue("@id", strLoginId ?? "");
            string strAreaId = (string)cmd.ExecuteScalar();
            // The criteria panel starts hidden on every request. Only the add, distributor-change
            // and condition-change handlers show it again.
            this.CriteriaEngine.Visible = false;
            lblErrorMessage.Text = "";
            if (!Page.IsPostBack)
            {

                lblDistributor.Text = cmGen.getLabelName("DISTRIBUTOR");

                oDS = new DataSet();
                // Limits distributors to areas under the user's mapped areas. An area matches when
                // its AreaParentId text contains the mapped UserAreaId.
                strCmd = "select DistributorId as Id,DistributorAlias as ALIAS from PDistributor," +
                        "AreaParentList,(select UserAreaId from UserAreaMapping where UserId = ?) as a " +
                        "where AreaParentId like '%' + a.UserAreaId + '%' and PDistributor.AREAID = AreaParentList.Areaid ORDER BY Alias";


                da = new OdbcDataAdapter(strCmd, connectionString);
                da.SelectCommand.Parameters.AddWithValue("@UserId", strLoginId ?? "");
                // A timeout of 0 lets the query run with no time limit.
                da.SelectCommand.CommandTimeout = 0;
                da.Fill(oDS);
                ddlDistributor.DataSource = oDS.Tables[0];
                ddlDistributor.DataTextField = "ALIAS";
                ddlDistributor.DataValueField = "ID";
                ddlDistributor.DataBind();
                // Index 0 becomes a prompt, which is why later handlers test SelectedIndex > 0.
                // Its text drops the label's last two characters, so a label of 'Distributor :'
                // yields 'Select Distributor'. A label shorter than two characters throws
                // ArgumentOutOfRangeException, which the OdbcException catch below does not
                // handle.
                ddlDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0,lblDistributor.Text.Length -2));

                oDS = new DataSet();
                // Brand rows come from the prBrandSequence procedure. The save and reload handlers
                // look up a chkbox control in each grid row and treat its text as a SUBGROUPMASTER
                // alias.
                strCmd = "exec prBrandSequence";
                da = new OdbcDataAdapter(strCmd, connectionString);
                da.SelectCommand.CommandTimeout = 0;
                da.Fill(oDS);
                dgBrand.DataSource = oDS.Tables[0];
                dgBrand.DataBind();


                oDS = new DataSet();
                // Uses the same area filter as the distributor list, applied to customers;
                // DISTINCT collapses zones shared by many customers.
                strCmd = "    select distinct OctroiZoneId as id,OctroiZone as Name from PCustomer," +
                         "AreaParentList,(select UserAreaId from UserAreaMapping where UserId = ?) as a " +
                         "where AreaParentId like '%' + a.UserAreaId + '%' and PCustomer.AREAID = AreaParentList.Areaid ORDER BY NAME";
                

                da = new OdbcDataAdapter(strCmd, connectionString);
                da.SelectCommand.Parameters.AddWithValue("@UserId", strLoginId ?? "");
                da.Fill(oDS);
                dgOctroiZone.DataSource = oDS.Tables[0];
                dgOctroiZone.DataBind();




            }

        }

        catch (System.Data.Odbc.OdbcException ex)
        {
            exp.WriteToLog("DistributorAllocation.aspx.cs : Page_Load " , ex.ToString());
        }
        finally
        {
            // Runs on success and failure alike, so the connection opened above is released on
            // each request.
            if (conn.State == System.Data.ConnectionState.Open)
                conn.Close();
        }
    }

    protected void btSave_Click(object sender, EventArgs e)
    {
        OdbcCommand cmd;
        string subgroup = "";
        string innerSubgroup = "";
        string str = "";
        int iMaxSerial = 0;
        bool bFlag = false;
        bool bIncluded = false;
        string strWhereClause = "DELETE FROM DISTRIBUTORALLOCATION WHERE DISTRIBUTORID='" + ddlDistributor.SelectedItem.Value + "'";
        string myValue = "";
        string distributor = "";
        // Mode set by btnAdd_Click ('Add') or btnEdit_Click ('Update'); with neither, nothing is
        // written.
        string strUpdate = (string)Session["IsUpdate"];
        try
        {
            // Leading part of the clause for the chosen distributor, with single quotes doubled
            // for the SQL text.
            distributor = " DISTID='" + ddlDistributor.SelectedItem.Value.Replace("'", "''") + "'";
            conn.Open();

            // Customer filters are appended inside this subquery. While the text still ends with
            // WHERE, no customer filter exists. Once one is added the text ends with ')) ',
            // closing the filter and the CUSTID IN, and each later filter strips the last two
            // characters to reopen the subquery before adding ' AND ...'.
            subgroup = " AND CUSTID IN (SELECT ID FROM VW_CUSTOMERMASTER WHERE" ;
            foreach (DataGridItem MyItem in dgOctroiZone.Items)
            {
                CheckBox MyCheckBox = (CheckBox)MyItem.FindControl("chkbox");
                if (MyCheckBox.Checked)
                {
                    bFlag = true;
                    bIncluded = true;
                    // Maps each checked zone alias to its SUBGROUPMASTER id. An alias with no row
                    // makes ExecuteScalar return null, and ToString then throws into the catch
                    // below.
                    cmd = new OdbcCommand("SELECT ID FROM SUBGROUPMASTER WHERE ALIAS=? AND GROUPID='OCTROIZONE'", conn);
                    cmd.Parameters.AddWithValue("@ALIAS", MyCheckBox.Text);
                    myValue = cmd.ExecuteScalar().ToString();
                    // Ids are wrapped in doubled quotes, e.g. ''Z1'',''Z2'',; every doubled quote
                    // is collapsed back to one just before the clause is stored.
                    innerSubgroup = innerSubgroup + "''" + myValue + "'',";
                }
            }

            if (bIncluded)
            {
                if (subgroup.EndsWith("WHERE"))
                {
                    subgroup += " OCTROIZONEID IN(";
                }
                else
                { 
                    subgroup += " AND OCTROIZONEID IN(";
                }
                // Drops the trailing comma. The quote appended next is removed straight after, so
                // only the id list goes between the parentheses. With Z1 and Z2 checked, the
                // result is ' AND CUSTID IN (SELECT ID FROM VW_CUSTOMERMASTER WHERE OCTROIZONEID
                // IN(''Z1'',''Z2'')) '.
                innerSubgroup = innerSubgroup.Remove(innerSubgroup.Length - 1);
                subgroup = subgroup + innerSubgroup + "'";
                subgroup = subgroup.Remove(subgroup.Length - 1);
                subgroup += ")) ";
                bIncluded = false;

            }
            // Loop ends Here...
            // Code To Include Both Offlicence & Onlicence
            if (ChkBoth.Checked)
            {
                // Both matches any id in the LICENCETYPE group. The Remove and ')) ' below drop
                // the subquery's closing parenthesis, then close both that subquery and the CUSTID
                // IN.
                bFlag = true;
                if (subgroup.EndsWith("WHERE"))
                {
                    subgroup += "  LICENCETYPEID IN(SELECT ID FROM SUBGROUPMASTER WHERE GROUPID=''LICENCETYPE'')";
                }
                else
                {
                    subgroup = subgroup.Remove(subgroup.Length - 2);
                    subgroup += " AND LICENCETYPEID IN(SELECT ID FROM SUBGROUPMASTER WHERE GROUPID=''LICENCETYPE'')";
                }
                subgroup = subgroup.Remove(subgroup.Length - 1);
                subgroup += ")) ";


            }

            else
            {
                if (ChkOn.Checked)
                {
                    bFlag = true;
                    // The 'offlicence' setting holds the licence type id list placed inside the
                    // IN. On excludes the listed types with NOT IN, and the Off branch below
                    // includes them with IN. When the setting is missing, a filter on every
                    // LICENCETYPE id is appended instead.
                    OdbcCommand cmd1 = new OdbcCommand("select name  from SETTINGS where id = 'offlicence'", conn);
                    Object obj = cmd1.ExecuteScalar();
                    if (obj != null && obj != DBNull.Value)
                    {
                        strWhereClause = obj.ToString();

                        if (subgroup.EndsWith("WHERE"))
                        {
                            // The setting text is inserted as SQL with quotes doubled, so e.g.
                            // 'L1','L2' becomes ''L1'',''L2'' and returns to single quotes when
                            // stored.
                            subgroup = subgroup + " LICENCETYPEID NOT IN(" + strWhereClause.Replace("'", "''") + ")";
                        }
                        else
                        {
                            subgroup = subgroup.Remove(subgroup.Length - 2);
                            subgroup = subgroup + " AND LICENCETYPEID NOT IN(" + strWhereClause.Replace("'", "''") + ")";
                        }

                        subgroup = subgroup.Remove(subgroup.Length - 1);
                        subgroup += ")) ";
                    }
                    else
                    {
                        bFlag = true;
                        subgroup += "AND LICENCETYPEID IN(SELECT ID FROM SUBGROUPMASTER WHERE GROUPID=''LICENCETYPE'')";
                        subgroup = subgroup.Remove(subgroup.Length - 1);
                        subgroup += ")) ";
                    }

                }
                // On and Off are not exclusive; with both checked, each adds its own filter,
                // joined by AND.
                if (ChkOff.Checked)
                {
                    bFlag = true;
                    OdbcCommand cmd1 = new OdbcCommand("select name  from SETTINGS where id = 'offlicence'", conn);
                    Object obj = cmd1.ExecuteScalar();
                    if (obj != null && obj != DBNull.Value)
                    {
                        strWhereClause = obj.ToString();

                        if (subgroup.EndsWith("WHERE"))
                        {
                            subgroup = subgroup + " LICENCETYPEID IN(" + strWhereClause.Replace("'", "''") + ")";
                        }
                        else
                        {
                            subgroup = subgroup.Remove(subgroup.Length - 2);
                            subgroup = subgroup + " AND LICENCETYPEID IN(" + strWhereClause.Replace("'", "''") + ")";
                        }

                        subgroup = subgroup.Remove(subgroup.Length - 1);
                        subgroup += ")) ";
                    }
                    else
                    {
                        bFlag = true;
                        subgroup += " AND LICENCETYPEID IN(SELECT ID FROM SUBGROUPMASTER WHERE GROUPID=''LICENCETYPE'')";
                        subgroup = subgroup.Remove(subgroup.Length - 1);
                        subgroup += ")) ";
                    }

                }


            }
            // Ends Here..
           
            myValue = "";
            // bIncluded was reset after the zone loop, so it now reports brand selections only.
            innerSubgroup = "";
            foreach (DataGridItem MyItem in dgBrand.Items)
            {
                CheckBox MyCheckBox = (CheckBox)MyItem.FindControl("chkbox");
                if (MyCheckBox.Checked)
                {
                    bFlag = true;
                    bIncluded = true;
                    cmd = new OdbcCommand("SELECT ID FROM SUBGROUPMASTER WHERE ALIAS=? AND GROUPID='BRAND'", conn);
                    cmd.Parameters.AddWithValue("@ALIAS", MyCheckBox.Text);
                    myValue = cmd.ExecuteScalar().ToString();
                    innerSubgroup = innerSubgroup + "''" + myValue + "'',";
                }
            }

            if (bIncluded)
            {
                if (subgroup.EndsWith("WHERE"))
                {
                    // With no customer filter, the unused CUSTID prefix is dropped and the clause
                    // holds only the item filter, e.g. ' AND ITEMID IN(SELECT ITEMID FROM
                    // ITEMDETAILS WHERE SUBGROUPID IN (''B1'',''B2''))'.
                    subgroup = "";
                    subgroup += " AND ITEMID IN(SELECT ITEMID FROM ITEMDETAILS WHERE SUBGROUPID IN (";
                    innerSubgroup = innerSubgroup.Remove(innerSubgroup.Length - 1);
                    subgroup = subgroup + innerSubgroup + "'";
                    subgroup = subgroup.Remove(subgroup.Length - 1);
                    subgroup += "))";
                }
                else
                {
                    // Otherwise the item filter follows the closed customer subquery.
                    subgroup += " AND ITEMID IN(SELECT ITEMID FROM ITEMDETAILS WHERE SUBGROUPID IN (";
                    innerSubgroup = innerSubgroup.Remove(innerSubgroup.Length - 1);
                    subgroup = subgroup + innerSubgroup + "'";
                    subgroup = subgroup.Remove(subgroup.Length - 1);
                    subgroup += "))";
                }
                bIncluded = false;
            }
            else
            {
                // With no brand chosen, the last character is trimmed. A save then needs bFlag,
                // which is set only when a zone or licence filter was added, so the trimmed
                // character is the trailing space.
                subgroup = subgroup.Remove(subgroup.Length - 1);

            }
            //Loop Ends Here..

            

            // Code to insert or Update Values in the DistributorAllocation Table

            if (bFlag)
            {
                // The next serial for a distributor is its current maximum plus one, or 1 when it
                // has none. MAX returns a NULL row, not an empty result, for a distributor without
                // conditions.
                cmd = new OdbcCommand("SELECT MAX(SERIALNO) FROM DISTRIBUTORALLOCATION WHERE DISTRIBUTORID=?", conn);
                cmd.Parameters.AddWithValue("@DISTRIBUTORID", ddlDistributor.SelectedItem.Value);
                OdbcDataReader dr = cmd.ExecuteReader();
                if (dr.Read())
                {
                    if (dr[0] != System.DBNull.Value)
                    {
                        iMaxSerial = System.Convert.ToInt32(dr[0].ToString());
                        iMaxSerial++;
                    }
                    else
                    {
                        iMaxSerial = 1;
                    }
                }
                dr.Close();

                // Update needs Edit mode plus a real distributor and serial chosen. It rewrites
                // that serial's clause and then clears both selections.
                if (strUpdate == "Update" && ddlDistributor.SelectedIndex > 0 &&  ddlCondition.SelectedIndex > 0 )
                {
                    str = "UPDATE DISTRIBUTORALLOCATION SET WHERECLAUSE =? WHERE DISTRIBUTORID=? AND SERIALNO =?";
                    cmd = new OdbcCommand(str, conn);
                    // Stored form, e.g. " DISTID='D1' AND CUSTID IN (SELECT ID FROM
                    // VW_CUSTOMERMASTER WHERE OCTROIZONEID IN('Z1','Z2')) ", which
                    // ddlCondition_SelectedIndexChanged parses back.
                    cmd.Parameters.AddWithValue("@WHERECLAUSE", distributor + subgroup.Replace("''", "'"));
                    cmd.Parameters.AddWithValue("@DISTRIBUTORID", ddlDistributor.SelectedItem.Value);
                    cmd.Parameters.AddWithValue("@SERIALNO", ddlCondition.SelectedItem.Value);
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();
                    ddlDistributor.SelectedIndex = -1;
                    ddlCondition.SelectedIndex = -1;
                
                }

                else if (strUpdate == "Add" && ddlDistributor.SelectedIndex > 0 )
                {
                    // The new serial is spliced into the text, while distributor and clause are
                    // parameters. Values are given by position, in the order distributor id,
                    // serial, clause.
                    str = "INSERT INTO DISTRIBUTORALLOCATION VALUES(?," + iMaxSerial + ",?)";
                    cmd = new OdbcCommand(str, conn);
                    cmd.Parameters.AddWithValue("@DISTRIBUTORID", ddlDistributor.SelectedItem.Value);
                    cmd.Parameters.AddWithValue("@WHERECLAUSE", distributor + subgroup.Replace("''", "'"));
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();

                }
                else
                {
                    lblErrorMessage.Text = "Give Valid Input";
                }
            }
            else
            {
                lblErrorMessage.Text = "Give Valid Input";
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistributorAllocation.aspx.cs : btSave_Click ", ex.ToString());
            // Any error, including a failed alias lookup, is logged and reported to the user with
            // one message.
            lblErrorMessage.Text = "Allocation could not be saved";
        }
        finally
        {
            if (conn.State == System.Data.ConnectionState.Open)
                conn.Close();
        }
    }



    protected void ddlDistributor_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            txtWhereClause.Text = "";
            oDS = new DataSet();
            // Lists the distributor's saved serials for the condition list, with a prompt at index
            // 0.
            strCmd = "SELECT SERIALNO FROM DISTRIBUTORALLOCATION WHERE DISTRIBUTORID = ? ORDER BY SERIALNO ";
            da = new OdbcDataAdapter(strCmd, connectionString);
            da.SelectCommand.Parameters.AddWithValue("@DISTRIBUTORID", ddlDistributor.SelectedItem.Value);
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(oDS);
            ddlCondition.DataSource = oDS.Tables[0];
            ddlCondition.DataTextField = "SERIALNO";
            ddlCondition.DataValueField = "SERIALNO";
            ddlCondition.DataBind();
            ddlCondition.Items.Insert(0, "Select Condition");


            // ddlCondition is hidden only in Add mode, so the criteria panel appears straight away
            // when adding. In Edit mode it waits until a serial is chosen.
            if (ddlCondition.Visible)
            {
                this.CriteriaEngine.Visible = false;
            }
            else
            {
                this.CriteriaEngine.Visible = true;
            }

        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistributorAllocation.aspx.cs : ddlDistributor_SelectedIndexChanged ", ex.ToString());
        }
        finally
        {
            // The adapter works from the connection string, so the shared connection is normally
            // not opened here; this check only closes it if it is open.
            if (conn.State == System.Data.ConnectionState.Open)
                conn.Close();
        }
    }
    /// <summary>
    /// Switches to Add mode. It hides the condition list and delete button, shows the criteria
    /// panel and clears every checkbox, so a new condition starts empty.
    /// </summary>
    protected void btnAdd_Click(object sender, EventArgs e)
    {
        lblDistributor.Visible = true;
        ddlDistributor.Visible = true;
        lblCondition.Visible = false;
        ddlCondition.Visible = false;
        btnDelete.Visible = false;
        txtWhereClause.Visible = false;
        btSave.Visible = true;
        this.CriteriaEngine.Visible = true;
        Session["IsUpdate"] = "Add";

        foreach (DataGridItem item in this.dgOctroiZone.Items)
        {
            CheckBox chkOctroiZone = (CheckBox)item.FindControl("chkbox");
            if (chkOctroiZone.Checked)
            {
                chkOctroiZone.Checked = false;
            }
        }

        foreach (DataGridItem item in this.dgBrand.Items)
        {
            CheckBox chkBrand = (CheckBox)item.FindControl("chkbox");
            if (chkBrand.Checked)
            {
                chkBrand.Checked = false;
            }
        }

        ChkOn.Checked = false;
        ChkOff.Checked = false;
        ChkBoth.Checked = false;

    }
    /// <summary>
    /// Switches to Edit mode. It resets the distributor to its prompt and empties the condition
    /// list, so the user must pick a distributor and then a serial before the criteria are loaded.
    /// </summary>
    protected void btnEdit_Click(object sender, EventArgs e)
    {
        lblDistributor.Visible = true;
        ddlDistributor.Visible = true;
        lblCondition.Visible = true;
        ddlCondition.Visible = true;
        btSave.Visible = true;
        btnDelete.Visible = true;
        this.CriteriaEngine.Visible = false;
        ddlDistributor.SelectedIndex = 0;
        ddlCondition.Items.Clear();
        ddlCondition.SelectedIndex = -1;
        txtWhereClause.Text = "";
        Session["IsUpdate"] = "Update";

    }
    protected void ddlCondition_SelectedIndexChanged(object sender, EventArgs e)
    {

        try
        {

            string clause = "";
            string val = "";
            string[] arrOctroiZone = null;
            string[] arrBrand = null;

            int iStart = 0;
            int iEnd = 0;


            // All checkboxes are cleared first, so only the parts of the chosen clause end up
            // checked.
            foreach (DataGridItem item in this.dgOctroiZone.Items)
            {
                CheckBox chkOctroiZone = (CheckBox)item.FindControl("chkbox");
                if (chkOctroiZone.Checked)
                {
                    chkOctroiZone.Checked = false;
                }
            }

            foreach (DataGridItem item in this.dgBrand.Items)
            {
                CheckBox chkBrand = (CheckBox)item.FindControl("chkbox");
                if (chkBrand.Checked)
                {
                    chkBrand.Checked = false;
                }
            }

            ChkOn.Checked = false;
            ChkOff.Checked = false;
            ChkBoth.Checked = false;

            // Choosing the prompt resets the form instead of loading a clause.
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
                    if (conn.State == ConnectionState.Closed)
                        conn.Open();
                    cmd = new OdbcCommand(strCmd, conn);
                    cmd.Parameters.AddWithValue("@DISTRIBUTORID", ddlDistributor.SelectedItem.Value);
                    cmd.Parameters.AddWithValue("@SERIALNO", ddlCondition.SelectedItem.Value);
                    // A serial with no row makes ExecuteScalar return null, and ToString then
                    // throws into the catch below.
                    clause = cmd.ExecuteScalar().ToString();
                    this.CriteriaEngine.Visible = true;

                    #region Octroi Zone Checked
                    if (clause.Contains("OCTROIZONEID"))
                    {
                        iStart = 0;
                        iEnd = 0;
                        iStart = clause.IndexOf("OCTROIZONEID IN(");
                        // The +17 skips the 16 characters of 'OCTROIZONEID IN(' and the opening
                        // quote. iEnd is the first "')" in the clause, which follows the last zone
                        // id. For OCTROIZONEID IN('Z1','Z2')) the substring is Z1','Z2, giving ids
                        // Z1 and Z2 once quotes are removed.
                        iStart = clause.IndexOf("OCTROIZONEID IN(") + 17;
                        iEnd = clause.IndexOf("')");
                        arrOctroiZone = clause.Substring(iStart, iEnd - iStart).Replace("'", "").Split(',');
                        foreach (DataGridItem item in this.dgOctroiZone.Items)
                        {
                            CheckBox chkOctroiZone = (CheckBox)item.FindControl("chkbox");
                            // Each checkbox is compared with the alias of every parsed id, one
                            // database query per pair, and is checked on any match.
                            for (int i = 0; i < arrOctroiZone.Length; i++)
                            {
                                cmd = new OdbcCommand("SELECT ALIAS as NAME FROM SUBGROUPMASTER WHERE ID=? AND GROUPID='OCTROIZONE'", conn);
                                cmd.Parameters.AddWithValue("@ID", arrOctroiZone[i]);
                                val = cmd.ExecuteScalar().ToString();

                                if (chkOctroiZone.Text == val)
                                    chkOctroiZone.Checked = true;
                            }
                        }
                    }
                    #endregion

                    #region LicenceType Checked
                    if (clause.Contains("LICENCETYPEID"))
                    {
                        iStart = 0;
                        iEnd = 0;
                        // Both is chosen when the doubled-quote LICENCETYPE subquery text is
                        // found, On when NOT IN is found, and Off otherwise. IndexOf returns -1
                        // when a text is absent, and neither text can sit at index 0 of a clause
                        // that starts with DISTID.
                        iStart = clause.IndexOf("SELECT ID FROM SUBGROUPMASTER WHERE GROUPID=''LICENCETYPE''");
                        iEnd = clause.IndexOf("LICENCETYPEID NOT IN"); 
                        if (iStart > 0)
                        {
                            ChkBoth.Checked = true; //Both
                        }
                        else if (iEnd > 0)
                        {
                            ChkOn.Checked = true; //OnLicence
                        }
                        else
                        {
                            ChkOff.Checked = true; //OfLicence
                        }
                    }
                    #endregion

                    #region Brand Checked
                    if (clause.Contains("SUBGROUPID"))
                    {
                        iStart = 0;
                        iEnd = 0;
                        // The +15 stops on the opening quote after 'SUBGROUPID IN ('. The search
                        // for "')" starts there, so the end of the customer subquery is skipped.
                        // Quotes are stripped afterwards, so ('B1','B2')) yields B1 and B2.
                        iStart = clause.IndexOf("SUBGROUPID IN ('")+15;
                        iEnd = clause.IndexOf("')",iStart);
                        arrBrand = clause.Substring(iStart, iEnd - iStart).Replace("'", "").Split(',');
                        foreach (DataGridItem item in this.dgBrand.Items)
                        {
                            CheckBox chkBrand = (CheckBox)item.FindControl("chkbox");
                            for (int i = 0; i < arrBrand.Length; i++)
                            {
                                cmd = new OdbcCommand("SELECT ALIAS as NAME FROM SUBGROUPMASTER WHERE ID=? AND GROUPID='BRAND'", conn);
                                cmd.Parameters.AddWithValue("@ID", arrBrand[i]);
                                val = cmd.ExecuteScalar().ToString();

                                if (chkBrand.Text == val)
                                    chkBrand.Checked = true;
                            }
                        }
                    }
                    #endregion



                }

            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistributorAllocation.aspx.cs : ddlCondition_SelectedIndexChanged ", ex.ToString());
        }
        finally
        {
            if (conn.State == System.Data.ConnectionState.Open)
                conn.Close();
        }
    }

    protected void btnDelete_Click(object sender, EventArgs e)
    {

        try
        {
            if (ddlDistributor.SelectedIndex > 0 && ddlCondition.SelectedIndex > 0)
            {
                // Deletes only the chosen distributor's selected serial. The remaining serials are
                // kept, so numbers can have gaps and the next add continues from the maximum.
                strCmd = "DELETE DISTRIBUTORALLOCATION WHERE DISTRIBUTORID = ? AND SERIALNO =?";
                conn.Open();
                OdbcCommand cmd = new OdbcCommand(strCmd, conn);
                cmd.Parameters.AddWithValue("@DISTRIBUTORID", ddlDistributor.SelectedItem.Value);
                cmd.Parameters.AddWithValue("@SERIALNO", ddlCondition.SelectedItem.Value);
                cmd.ExecuteNonQuery();
                conn.Close();
                // Resets both lists; the condition list is emptied because its serials belonged to
                // the distributor just cleared.
                ddlDistributor.SelectedIndex = 0;
                ddlCondition.SelectedIndex = 0;
                ddlCondition.Items.Clear();
                txtWhereClause.Visible = false;

            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistributorAllocation.aspx.cs : btnDelete_Click ", ex.ToString());
        }
        finally
        {
            if (conn.State == System.Data.ConnectionState.Open)
                conn.Close();
        }
    }
}

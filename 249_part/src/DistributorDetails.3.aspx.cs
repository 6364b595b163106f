/*
 * Saves the distributor form. UpdateMaster reads every field listed in the view-state table
 * dtMasterInfo from its page control. It then groups the new values by target table into in-memory
 * rows shaped from INFORMATION_SCHEMA, and links key columns between those tables through a
 * sequence table and a relation table. Every row is written with generated INSERT or UPDATE
 * statements on one ODBC transaction, with an auditlog row after each statement; for a new
 * distributor, default customer, product, DBSR user and supplier data are written first on the
 * same transaction. Alongside this it fills one flattened row for the Pdistributor table, which is
 * written only after the commit through a separate call. An empty Id query value selects the
 * create path, and any other value is the distributor being edited.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Data.Odbc;

public partial class DistributorDetails : System.Web.UI.Page
{
    /// <summary>
    /// Returns false when the chosen area has no level-7 area code under it, or when any step
    /// throws; the transaction is then rolled back if it was open. Otherwise it returns true.
    /// Messages for the user go to lblErrorMsg and details go to the log. Each row of dtMasterInfo
    /// is expected to carry ControlName, ColumnName, TableName, GroupId, OldValue and NewValue,
    /// because those columns are read by name throughout.
    /// </summary>
    private bool UpdateMaster()
    {
        // Becomes false only on the missing-area path or in the catch block; every other outcome,
        // including the message-only paths, leaves it true.
        bool blnResult = true;
        string strTable = string.Empty;
        string strCol = string.Empty;
        string strGroup = string.Empty;
        string strRefTable = string.Empty;
        string strRefCol = string.Empty;
        string strSql = string.Empty;
        DataSet dsT = new DataSet();
        DataTable dtTable = new DataTable();
        string strColumn = string.Empty;
        string strcondition = string.Empty;
        string strValue = string.Empty;
        string strInsertCols = string.Empty;
        string strInsertVals = string.Empty;
        string strInsertCols2 = string.Empty;
        string strInsertVals2 = string.Empty;
        string strAuditLog = string.Empty;
        int intTemp = 0;
        int intTempUM = 0;
        int intTempCM = 0;
        int intTempDM = 0;
        string strUserId = string.Empty;
        string strDistributorId = string.Empty;
        // These strMaxId strings hold 15-digit zero-padded ids. They are filled only when a new
        // distributor is created and stay empty on edit, so the code that reads them checks the
        // create path first.
        string strMaxIdForCM = string.Empty;
        string strMaxId = string.Empty;
        string strMaxCUSTIdForCS = string.Empty;
        string strMaxIdForIM = string.Empty;
        string strMaxIdForDBSRM = string.Empty;

        int intCount = 0;
        string strMaxIdForSM = string.Empty;
        string strDefaultCondition = string.Empty;
        string strDefaultCondition2 = string.Empty;
        string strCount = string.Empty;
        string strnewid = string.Empty;
        DataSet dsCM = new DataSet();
        DataSet ds2 = new DataSet();
        string strOLogOfChanges = string.Empty;
        string strDistrictId = string.Empty;
        string strareaId = string.Empty;
        string strDistrictAlias = string.Empty;
        string strDistrictName = string.Empty;
        string strBaseTable = string.Empty;
        string strTerritoryCode = string.Empty;
        string strLevelname = string.Empty;
        string strLevelLevelname = string.Empty;
        DataSet dsDistrict = new DataSet();
        DataTable dtCPData = new DataTable();
        DataSet dsCPD = new DataSet();
        DataTable dtCSData = new DataTable();
        DataSet dsCSD = new DataSet();
        DataTable dtPData = new DataTable();
        DataSet dsPD = new DataSet();
        DataTable dtSData = new DataTable();
        DataSet dsSD = new DataSet();
        // myCommand and myTrans are shared by every statement run inside the transaction. myTrans
        // stays null until the connection opens, and the catch block tests it before rolling back.
        OdbcCommand myCommand = new OdbcCommand();
        OdbcTransaction myTrans = null;

        // The connection is opened only just before writing. Every lookup before that goes through
        // dmGen with the connection string and not with myCommand, so those lookups do not run on
        // this transaction.
        OdbcConnection myConnection = new OdbcConnection();
        myConnection.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        try
        {
            // dtMasterInfo holds one row per form field, kept in view state from an earlier
            // request. Without it nothing is written and only the error message is set.
            if (this.ViewState["dtMasterInfo"] != null)
            {
                dtMasterInfo = (DataTable)(this.ViewState["dtMasterInfo"]);
                // The first pass copies each control's current value into NewValue, so that later
                // steps can compare it with OldValue and decide what to write.
                for (int intLoop = 0; intLoop < dtMasterInfo.Rows.Count; intLoop++)
                {
                    strColumn = dtMasterInfo.Rows[intLoop]["ControlName"].ToString();
                    // Page.FindControl searches only the page's own naming container. A control
                    // nested in another naming container is therefore not found, and its row keeps
                    // whatever NewValue it already held.
                    System.Web.UI.Control h = this.FindControl(strColumn);
                    if (h != null)
                    {
                        if (h is System.Web.UI.WebControls.TextBox)
                        {
                            System.Web.UI.WebControls.TextBox t = (System.Web.UI.WebControls.TextBox)h;
                            dtMasterInfo.Rows[intLoop]["NewValue"] = t.Text;
                        }
                        else if (h is System.Web.UI.WebControls.CheckBox)
                        {
                            System.Web.UI.WebControls.CheckBox c = (System.Web.UI.WebControls.CheckBox)h;
                            // A check box is stored as the character '1' when checked and '0' when
                            // not, whatever it held before.
                            if (c.Checked)
                            {
                                dtMasterInfo.Rows[intLoop]["NewValue"] = '1';
                            }
                            else
                            {
                                dtMasterInfo.Rows[intLoop]["NewValue"] = '0';
                            }
                        }
                        else if (h is System.Web.UI.WebControls.DropDownList)
                        {
                            System.Web.UI.WebControls.DropDownList d = (System.Web.UI.WebControls.DropDownList)h;
                            dtMasterInfo.Rows[intLoop]["NewValue"] = d.SelectedValue;

                        }
                        else if (h is System.Web.UI.WebControls.RadioButtonList)
                        {
                            System.Web.UI.WebControls.RadioButtonList r = (System.Web.UI.WebControls.RadioButtonList)h;
                            // The selected index is stored as-is, which is -1 when nothing is
                            // chosen. The two columns below replace it with a 0/1 flag.
                            dtMasterInfo.Rows[intLoop]["NewValue"] = r.SelectedIndex;
                            // UPCFromTextFile becomes "1" only when the second item (index 1) is
                            // selected. Index 0 or -1 gives "0".
                            if (dtMasterInfo.Rows[intLoop]["ColumnName"].ToString() == "UPCFromTextFile")
                            {
                                if (r.SelectedIndex.ToString() == "1")
                                {
                                    dtMasterInfo.Rows[intLoop]["NewValue"] = "1";
                                }
                                else
                                {
                                    dtMasterInfo.Rows[intLoop]["NewValue"] = "0";
                                }
                            }
                            else if (dtMasterInfo.Rows[intLoop]["ColumnName"].ToString() == "UnitFromVolume")
                            {
                                if (r.SelectedIndex.ToString() == "2")
                                {
                                    dtMasterInfo.Rows[intLoop]["NewValue"] = "1";
                                }
                                else
                                {
                                    dtMasterInfo.Rows[intLoop]["NewValue"] = "0";
                                }
                            }
                        }

                    }
                }

                // Only the first AREA row is used. DataTable.Select compares strings without
                // regard to case by default.
                DataRow[] drArea = dtMasterInfo.Select("GroupId = 'AREA'");
                if (drArea.Length >= 1)
                {
                    strareaId = drArea[0]["NewValue"].ToString();
                    // The chosen area is replaced by the first area code at arealevel 7 that
                    // fnGetTreeAreaChildren returns for it, with quotes doubled in the argument.
                    // An empty result stops the save with the root-level message. The raw AREA
                    // value is read again from dtMasterInfo later for USERMASTER.AreaId, so this
                    // converted code is used only as the gate.
                    strareaId = (dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select top 1 areacode from fnGetTreeAreaChildren('" + strareaId.Trim().Replace("'", "''") + "') where convert(int,arealevel) = 7"));
                }
                if (!string.IsNullOrEmpty(strareaId))
                {
                    // A non-empty Id is the distributor being edited. Its linked user id is looked
                    // up from DISTRIBUTORMASTER so that the USERMASTER row and its UPDATE target
                    // that same user.
                    if (Request.QueryString["Id"] != "")
                    {
                        strDistributorId = Request.QueryString["Id"].ToString();
                        strSql = "select UserId from DISTRIBUTORMASTER where id='" + strDistributorId.Replace("'", "''") + "'";
                        strUserId = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                    }
                    else
                    {
                        // For a new distributor, four consecutive user ids come from one base
                        // value. If GetIntID returns 41, strUserId is 000000000000041, strMaxId is
                        // 000000000000042, strMaxIdForDBSRM is 000000000000043 and
                        // strMaxCUSTIdForCS is 000000000000044. PadLeft keeps all of them 15
                        // characters long.
                        strSql = "select MAX(ID) from USERMASTER";
                        intTempUM = dmGen.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], strSql, false);
                        strUserId = intTempUM.ToString().Trim().PadLeft(15, '0');
                        intTempUM = intTempUM + 1;
                        strMaxId = intTempUM.ToString().Trim().PadLeft(15, '0');
                        intTempUM = intTempUM + 1;
                        strMaxIdForDBSRM = intTempUM.ToString().Trim().PadLeft(15, '0');
                        intTempUM = intTempUM + 1;
                        strMaxCUSTIdForCS = intTempUM.ToString().Trim().PadLeft(15, '0');
                        // The distributor, customer, item and supplier ids are used exactly as
                        // GetIntID returns them, each padded to 15 digits. Three of them are also
                        // put in session, under DistributorId, CustomerId and SupplierId.
                        strSql = "select MAX(ID) from DISTRIBUTORMASTER";
                        intTempDM = dmGen.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], strSql, false);
                        strDistributorId = intTempDM.ToString().Trim().PadLeft(15, '0');
                        Session["DistributorId"] = strDistributorId;
                        strSql = "select MAX(ID) from CUSTOMERMASTER";
                        intTempCM = dmGen.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], strSql, false);
                        strMaxIdForCM = intTempCM.ToString().Trim().PadLeft(15, '0');
                        Session["CustomerId"] = strMaxIdForCM;

                        strSql = "select MAX(ID) from ITEMMASTER";
                        int intTempIM = dmGen.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], strSql, false);
                        strMaxIdForIM = intTempIM.ToString().Trim().PadLeft(15, '0');

                        strSql = "select MAX(ID) from SUPPLIERMASTER";
                        int intTempSM = dmGen.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], strSql, false);
                        strMaxIdForSM = intTempSM.ToString().Trim().PadLeft(15, '0');
                        Session["SupplierId"] = strMaxIdForSM;
                        // The default party, supplier, product and DBSR tables are built from the
                        // form values now. They are written inside the transaction only on the
                        // create path, before the main tables.
                        dtCPData = CreateDefaultPartyData(dtMasterInfo);
                        dtPData = CreateDefaultSupplierData(dtMasterInfo);
                        dtCSData = CreateDefaultProductData(dtMasterInfo);
                        dtSData = CreateDBSR(dtMasterInfo);
                    }

                    // dtAll gets one column for each Pdistributor column in the live schema. The
                    // flattened row drp can then take any value whose name matches, and columns
                    // that are never filled stay empty.
                    strSql = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'Pdistributor'";
                    dsT = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);
                    DataTable dtAll = new DataTable();
                    dtAll.TableName = "Pdistributor";
                    for (int intLoop = 0; intLoop < dsT.Tables[0].Rows.Count; intLoop++)
                    {
                        dtAll.Columns.Add(dsT.Tables[0].Rows[intLoop]["COLUMN_NAME"].ToString());
                    }
                    // drp is the single Pdistributor row. It is filled while every table is
                    // processed, and is added to dtAll only after the loop.
                    DataRow drp = dtAll.NewRow();
                    DataView dv = dtMasterInfo.DefaultView;
                    DataTable dt2 = new DataTable();
                    // These are the distinct TableName values. Each one becomes one DataTable in
                    // ds2 whose columns mirror the live schema of that table.
                    dt2 = dv.ToTable(true, "TableName");
                    for (int intLoop = 0; intLoop < dt2.Rows.Count; intLoop++)
                    {
                        strTable = dt2.Rows[intLoop][0].ToString().ToUpper();
                        // strTable is uppercased, but Select matches without case, so it still
                        // finds the stored names. The same uppercase name becomes the DataTable
                        // name used in the generated SQL.
                        DataRow[] dr = dtMasterInfo.Select("TableName = '" + strTable + "'");
                        strSql = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'" + strTable + "'";
                        dsT = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);

                        dtTable = new DataTable();
                        dtTable.TableName = strTable;
                        // Only schema columns are created. Assigning dr3[strCol] for a field whose
                        // ColumnName is missing from the table throws, and the save ends in the
                        // catch block.
                        for (int intLoop1 = 0; intLoop1 < dsT.Tables[0].Rows.Count; intLoop1++)
                        {
                            dtTable.Columns.Add(dsT.Tables[0].Rows[intLoop1]["COLUMN_NAME"].ToString());
                        }
                        if (dr.Length >= 1)
                        {
                            // Tables whose name contains DETAILS get one new row per changed
                            // field. Each row carries only that field plus GroupId and
                            // DistributorId, and unchanged fields add no row at all.
                            if (strTable.ToUpper().Contains("DETAILS"))
                            {
                                foreach (DataRow dr2 in dr)
                                {
                                    strCol = dr2["ColumnName"].ToString();
                                    if (dr2["OldValue"].ToString().Trim() != dr2["NewValue"].ToString().Trim())
                                    {
                                        DataRow dr3 = dtTable.NewRow();
                                        dr3[strCol] = dr2["NewValue"].ToString();
                                        dr3["GroupId"] = dr2["GroupId"].ToString();
                                        dr3["DistributorId"] = strDistributorId;
                                        dtTable.Rows.Add(dr3);

                                        //Added to update subgroups in distributor master table itself.
                                        string strGroupId = dr2["GroupId"].ToString();
                                        // When Pdistributor has a column named after the group
                                        // plus Id, the new value is treated as a subgroupmaster
                                        // id, and its Name and Alias are copied as well. For
                                        // GroupId ZONE, ZONEId gets the id, ZONE the name and
                                        // ZONEAlias the alias, each only if that column exists.
                                        if (drp.Table.Columns.Contains(strGroupId + "Id"))
                                        {
                                            drp[strGroupId + "Id"] = dr2["NewValue"].ToString();
                                            string strSubgroupId = dr2["NewValue"].ToString();
                                            // An empty value still clears the Id column in drp but
                                            // skips the lookup, so the name and alias columns keep
                                            // their earlier content.
                                            if (Convert.ToString(dr2["NewValue"]) != "")
                                            {
                                                strSql = "Select Name,Alias from subgroupmaster where id='" + dr2["NewValue"].ToString().Replace("'", "''") + "'";
                                                dsCM = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);
                                                if (dsCM.Tables[0].Rows.Count > 0)
                                                {
                                                    if (drp.Table.Columns.Contains(strGroupId))
                                                    {
                                                        drp[strGroupId] = dsCM.Tables[0].Rows[0]["Name"].ToString();
                                                    }
                                                    if (drp.Table.Columns.Contains(strGroupId + "Alias"))
                                                    {
                                                        drp[strGroupId + "Alias"] = dsCM.Tables[0].Rows[0]["Alias"].ToString();
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Every other table gets exactly one row, dr3, filled from all of
                                // its fields in the loop below.
                                DataRow dr3 = dtTable.NewRow();
                                // The USERMASTER row also carries area, branch and user type, and
                                // it drives the district and state columns of Pdistributor. This
                                // path needs AreaId, BranchId and Type columns in USERMASTER, or
                                // the assignments throw.
                                if (strTable.ToUpper() == "USERMASTER")
                                {

                                    DataRow[] dr2 = dtMasterInfo.Select("GroupId = 'AREA'");
                                    if (dr2.Length >= 1)
                                    {
                                        dr3["AreaId"] = dr2[0]["NewValue"].ToString();
                                        strTerritoryCode = dr2[0]["NewValue"].ToString();
                                        // The query returns a ready-made filter text, not data.
                                        // For a level named CITY and area code A12 it yields
                                        // AREALEVELMASTER.CITYID='A12', which becomes the WHERE
                                        // clause of the AreaLevelMaster query below.
                                        strSql = "select distinct 'AREALEVELMASTER.' + levelname + 'ID=''" + strTerritoryCode.Trim().Replace("'", "''") + "''' as DISTRICT from areatree,AreaLevelSequence where areatree.AreaId = '" + strTerritoryCode.Trim().Replace("'", "''") + "' and areatree.LevelId = AreaLevelSequence.LevelId ";
                                        strDistrictName = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                                        // The state and district level names come from the
                                        // settings pdistributorstate and pdistributordistrict,
                                        // matched through SeqNo. When either setting yields
                                        // nothing, the level at sequence 4 (state) or 5 (district)
                                        // is used instead.
                                        strSql = "select LevelName from arealevelsequence,settings where settings.Id = 'pdistributorstate' and SETTINGS.Name = SeqNo";
                                        strLevelname = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                                        strSql = "select LevelName from arealevelsequence,settings where settings.Id = 'pdistributordistrict' and SETTINGS.Name = SeqNo";
                                        strLevelLevelname = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                                        if (strLevelname == string.Empty)
                                        {
                                            strSql = "select LevelName from arealevelsequence where seqNo='4'";
                                            strLevelname = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                                        }
                                        if (strLevelLevelname == string.Empty)
                                        {
                                            strSql = "select LevelName from arealevelsequence where seqNo='5'";
                                            strLevelLevelname = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                                        }
                                        // Reads one row of district and state ids and names from
                                        // AreaLevelMaster. Each value is copied to drp only where
                                        // Pdistributor has a column named after the level, for
                                        // example CITYID and CITY.
                                        strSql = "SELECT TOP 1 " + strLevelLevelname + "ID AS DISTRICTID, " + strLevelLevelname + " AS DISTRICT, " + strLevelname + "ID AS STATEID, " + strLevelname + " AS STATE FROM AreaLevelMaster WHERE " + strDistrictName;
                                        dsDistrict = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);
                                        // Cleared after use so the filter text is not carried
                                        // further.
                                        strDistrictName = "";
                                        if (dsDistrict.Tables[0].Rows.Count > 0)
                                        {
                                            if (drp.Table.Columns.Contains(strLevelLevelname + "ID"))
                                            {
                                                drp[strLevelLevelname + "ID"] = dsDistrict.Tables[0].Rows[0]["DISTRICTID"].ToString();
                                            }
                                            if (drp.Table.Columns.Contains(strLevelLevelname))
                                            {
                                                drp[strLevelLevelname] = dsDistrict.Tables[0].Rows[0]["DISTRICT"].ToString();
                                            }
                                            if (drp.Table.Columns.Contains(strLevelname + "ID"))
                                            {
                                                drp[strLevelname + "ID"] = dsDistrict.Tables[0].Rows[0]["STATEID"].ToString();
                                            }
                                            if (drp.Table.Columns.Contains(strLevelname))
                                            {
                                                drp[strLevelname] = dsDistrict.Tables[0].Rows[0]["STATE"].ToString();
                                            }
                                        }




                                    }

                                    // Only the first BRANCH row's value is used.
                                    DataRow[] dr4 = dtMasterInfo.Select("GroupId = 'BRANCH'");
                                    if (dr4.Length >= 1)
                                    {
                                        dr3["BranchId"] = dr4[0]["NewValue"].ToString();
                                    }
                                    // The type comes from the first master table found in dt2's
                                    // order: CUSTOMERMASTER gives 4, DISTRIBUTORMASTER gives 3 and
                                    // SUPPLIERMASTER gives 5. The break stops at that first match,
                                    // so the table order in dtMasterInfo decides when more than
                                    // one is present.
                                    for (int intLoop2 = 0; intLoop2 < dt2.Rows.Count; intLoop2++)
                                    {
                                        if (dt2.Rows[intLoop2][0].ToString().ToUpper() == "CUSTOMERMASTER")
                                        {
                                            dr3["Type"] = "4";
                                            if (drp.Table.Columns.Contains("Type")) { drp["Type"] = '4'; }
                                            break;
                                        }
                                        if (dt2.Rows[intLoop2][0].ToString().ToUpper() == "DISTRIBUTORMASTER")
                                        {
                                            dr3["Type"] = "3";
                                            if (drp.Table.Columns.Contains("Type")) { drp["Type"] = '3'; }
                                            break;
                                        }
                                        if (dt2.Rows[intLoop2][0].ToString().ToUpper() == "SUPPLIERMASTER")
                                        {
                                            dr3["Type"] = "5";
                                            if (drp.Table.Columns.Contains("Type")) { drp["Type"] = '5'; }
                                            break;
                                        }
                                    }

                                }

                                // Fills dr3 field by field. User id, distributor id, name and
                                // alias are written even when unchanged. Other columns are written
                                // only when the trimmed NewValue differs from the trimmed
                                // OldValue. Unchanged fields stay DBNull, and the statement
                                // builder treats DBNull as blank, so an UPDATE mostly carries the
                                // changed columns.
                                foreach (DataRow dr2 in dr)
                                {
                                    strCol = dr2["ColumnName"].ToString();
                                    // USERMASTER's ID is replaced by the looked-up or generated
                                    // user id, which is also copied to Pdistributor.UserId and
                                    // kept in session.
                                    if (strTable.ToUpper() == "USERMASTER" && strCol.ToUpper() == "ID")
                                    {
                                        dr3[strCol] = strUserId;
                                        if (drp.Table.Columns.Contains("UserId")) { drp["UserId"] = strUserId; }
                                        Session["UserIdOfDistributor"] = strUserId;
                                        continue;
                                    }
                                    else if (strTable.ToUpper() == "DISTRIBUTORMASTER" && strCol.ToUpper() == "ID" || strCol.ToUpper() == "DISTRIBUTORID")
                                    {
                                        dr3[strCol] = strDistributorId;
                                        if (drp.Table.Columns.Contains("DISTRIBUTORID")) { drp["DISTRIBUTORID"] = strDistributorId; }
                                        continue;
                                    }
                                    else if (strTable.ToUpper() == "USERMASTER" && strCol.ToUpper() == "NAME")
                                    {
                                        strValue = dr2["NewValue"].ToString(); ;
                                        // Drops the last eight characters, which is the length of
                                        // (CLOSED). For example, North Depot(CLOSED) is saved as
                                        // North Depot.
                                        if (strValue.Contains("(CLOSED)"))
                                        {
                                            strValue = strValue.Substring(0, strValue.Length - 8);

                                        }
                                        dr3[strCol] = strValue;
                                        if (drp.Table.Columns.Contains("Distributor")) { drp["Distributor"] = strValue; }
                                    }
                                    else if (strTable.ToUpper() == "DISTRIBUTORMASTER" && strCol.ToUpper() == "ALIAS")
                                    {
                                        strValue = dr2["NewValue"].ToString(); ;
                                        dr3[strCol] = strValue;
                                        if (drp.Table.Columns.Contains("DistributorAlias")) { drp["DistributorAlias"] = strValue; }
                                    }
                                    else if (dr2["OldValue"].ToString().Trim() != dr2["NewValue"].ToString().Trim())
                                    {
                                        dr3[strCol] = dr2["NewValue"].ToString();
                                        if (drp.Table.Columns.Contains(strCol))
                                        {
                                            // On the flattened row only, an empty reporting ERP
                                            // code falls back to txtERPCode.Text. dr3 keeps the
                                            // empty value.
                                            if (strTable.ToUpper() == "DISTRIBUTORMASTER" && strCol.ToUpper() == "REPORTINGERPCODE")
                                            {
                                                strValue = dr2["NewValue"].ToString();
                                                if (drp.Table.Columns.Contains("REPORTINGERPCODE") && string.IsNullOrEmpty(strValue))
                                                {
                                                    drp[strCol] = txtERPCode.Text;
                                                }
                                                else
                                                {
                                                    drp[strCol] = dr2["NewValue"].ToString();
                                                }
                                            }
                                            else
                                            {
                                                drp[strCol] = dr2["NewValue"].ToString();
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // When the ERP code was empty and is still empty, it never
                                        // reaches the branch above. Pdistributor still receives
                                        // txtERPCode.Text here.
                                        if (string.IsNullOrEmpty(dr2["OldValue"].ToString().Trim()) && string.IsNullOrEmpty(dr2["NewValue"].ToString().Trim()) && strTable.ToUpper() == "DISTRIBUTORMASTER" && strCol.ToUpper() == "REPORTINGERPCODE")
                                        {
                                            drp[strCol] = txtERPCode.Text;
                                        }
                                    }
                                }
                                // A new distributor's master row records the ids reserved above
                                // for its default customer, item, DBSR user and supplier. The same
                                // strings are passed to the helper calls at the write step.
                                if (Request.QueryString["Id"] == "" && strTable.ToUpper() == "DISTRIBUTORMASTER")
                                {
                                    dr3["UNKCUSTOMERID"] = strMaxIdForCM;
                                    if (drp.Table.Columns.Contains("UNKCUSTOMERID")) { drp["UNKCUSTOMERID"] = strMaxIdForCM; }
                                    dr3["UNKITEMID"] = strMaxIdForIM;
                                    if (drp.Table.Columns.Contains("UNKITEMID")) { drp["UNKITEMID"] = strMaxIdForIM; }
                                    dr3["UNKDBSRID"] = strMaxIdForDBSRM;
                                    if (drp.Table.Columns.Contains("UNKDBSRID")) { drp["UNKDBSRID"] = strMaxIdForDBSRM; }
                                    dr3["UNKSupplierId"] = strMaxCUSTIdForCS;
                                    if (drp.Table.Columns.Contains("UNKSupplierId")) { drp["UNKSupplierId"] = strMaxCUSTIdForCS; }
                                }

                                dtTable.Rows.Add(dr3);
                            }
                        }
                        // The table is added even when it received no rows, so every distinct
                        // TableName is present in ds2 for the sequence and relation steps.
                        ds2.Tables.Add(dtTable);

                    }
                    dtAll.Rows.Add(drp);
                    DataTable dtg = new DataTable();
                    // DefineSequence gives the order in which tables receive their keys. Column 1
                    // holds the table name, and rows are taken in SeqNo order.
                    dtg = DefineSequence(ds2, "3");
                    DataView view = dtg.DefaultView;
                    view.Sort = "SeqNo";
                    DataTable sortetdt = view.ToTable();
                    // Each relation row says that ReferenceColumn of RefrenceTable takes the
                    // BaseTableColumn value from the first row of BaseTable.
                    DataTable dtr = CreateRelations("3");
                    for (int intLoop = 0; intLoop < sortetdt.Rows.Count; intLoop++)
                    {
                        strBaseTable = sortetdt.Rows[intLoop][1].ToString().ToUpper();
                        // Every USERMASTER row gets strUserId as its ID.
                        if (strBaseTable == "USERMASTER")
                        {
                            for (int intLoop2 = 0; intLoop2 < ds2.Tables[strBaseTable].Rows.Count; intLoop2++)
                            {
                                ds2.Tables[strBaseTable].Rows[intLoop2]["ID"] = strUserId;
                                intTempUM = intTempUM + 1;
                            }
                        }
                        else if (strBaseTable == "CUSTOMERMASTER" | strBaseTable == "DISTRIBUTORMASTER" || strBaseTable == "SUPPLIERMASTER" || strBaseTable == "ITEMMASTER" || strBaseTable == "SUBGROUPMASTER")
                        {
                            for (int intLoop2 = 0; intLoop2 < ds2.Tables[strBaseTable].Rows.Count; intLoop2++)
                            {
                                ds2.Tables[strBaseTable].Rows[intLoop2]["ID"] = strDistributorId;
                            }
                        }
                        // Makes the Select below ignore case, since strBaseTable was uppercased.
                        dtr.CaseSensitive = false;
                        DataRow[] dr3 = dtr.Select("RefrenceTable = '" + strBaseTable + "'");
                        if (dr3 != null && dr3.Length > 0)
                        {

                            for (int intLoop2 = 0; intLoop2 < dr3.Length; intLoop2++)
                            {
                                strTable = dr3[intLoop2]["BaseTable"].ToString();
                                strCol = dr3[intLoop2]["BaseTableColumn"].ToString();
                                strRefTable = dr3[intLoop2]["RefrenceTable"].ToString();
                                strRefCol = dr3[intLoop2]["ReferenceColumn"].ToString();
                                // When the sequenced table is Pdistributor itself, the value goes
                                // into the flattened row instead of a ds2 table.
                                if (dtAll.TableName.ToUpper() == strBaseTable.ToUpper())
                                {
                                    dtAll.Rows[0][strRefCol] = ds2.Tables[strTable].Rows[0][strCol];
                                }
                                else
                                {
                                    // Copies the source value into every row of the current table.
                                    // The source table must be in ds2 with at least one row. An ID
                                    // assigned to a source later in the sequence would not be in
                                    // place yet, so sources must come earlier in SeqNo order.
                                    for (int intLoop3 = 0; intLoop3 < ds2.Tables[strBaseTable].Rows.Count; intLoop3++)
                                    {
                                        ds2.Tables[strRefTable].Rows[intLoop3][strRefCol] = ds2.Tables[strTable].Rows[0][strCol];
                                    }
                                }
                            }
                        }
                    }

                    // Marks the in-memory edits as unchanged. The write loop reads values
                    // directly, so row state does not affect what is written.
                    ds2.AcceptChanges();
                    dtAll.AcceptChanges();

                    myConnection.Open();
                    // All ds2 statements and the default-data helpers share this transaction.
                    // ReadUncommitted lets its count queries see rows that other transactions have
                    // not committed.
                    myTrans = myConnection.BeginTransaction(IsolationLevel.ReadUncommitted);
                    myCommand.Connection = myConnection;
                    myCommand.Transaction = myTrans;

                    // Default customer, product, DBSR user and supplier data are written first,
                    // and only for a new distributor. A failure there rolls back the whole save.
                    if (Request.QueryString["Id"] == "")
                    {
                        #region insert into partner,cs,p and so tables
                        UpdateCustomerMaster(dtCPData, strMaxId, strMaxIdForCM, myTrans);
                        UpdateProductMaster(dtCSData, strMaxIdForIM, myTrans);
                        UpdateDBSRUserMaster(dtSData, strMaxIdForDBSRM, myTrans);
                        UpdateSupplierMaster(dtPData, strMaxCUSTIdForCS, strMaxIdForSM, myTrans);
                        #endregion
                    }

                    // Builds one statement per row of each ds2 table. For each column it grows
                    // three lists: insert columns, insert values and SET pairs. It also grows the
                    // Pdistributor lists strInsertCols2, strInsertVals2 and strDefaultCondition2.
                    // Those three are never reset, so they gather entries across all tables.
                    for (int intLoop = 0; intLoop < ds2.Tables.Count; intLoop++)
                    {
                        for (int intLoop1 = 0; intLoop1 < ds2.Tables[intLoop].Rows.Count; intLoop1++)
                        {
                            strColumn = string.Empty;
                            strInsertCols = string.Empty;
                            strInsertVals = string.Empty;
                            strDefaultCondition = string.Empty;
                            strAuditLog = "";
                            strSql = string.Empty;
                            for (int intLoop2 = 0; intLoop2 < ds2.Tables[intLoop].Columns.Count; intLoop2++)
                            {
                                strColumn = string.Empty;
                                //To insert last edit date column
                                if (ds2.Tables[intLoop].Columns[intLoop2].ColumnName.ToUpper() == "LASTEDITDATE")
                                {
                                    strInsertCols = strInsertCols + ds2.Tables[intLoop].Columns[intLoop2].ColumnName + ",";
                                    strInsertVals = strInsertVals + "getdate(),";

                                    strDefaultCondition = strDefaultCondition + ds2.Tables[intLoop].Columns[intLoop2].ColumnName + " = getdate(),";

                                    if (drp.Table.Columns.Contains(ds2.Tables[intLoop].Columns[intLoop2].ColumnName) && !strInsertCols2.Contains(ds2.Tables[intLoop].Columns[intLoop2].ColumnName))
                                    {
                                        strInsertCols2 = strInsertCols2 + ds2.Tables[intLoop].Columns[intLoop2].ColumnName + ",";
                                        strInsertVals2 = strInsertVals2 + "getdate(),";

                                        strDefaultCondition2 = strDefaultCondition2 + ds2.Tables[intLoop].Columns[intLoop2].ColumnName + " = getdate(),";
                                    }
                                }
                                else if (Request.QueryString["Id"] != "" && ds2.Tables[intLoop].Columns[intLoop2].ColumnName.ToUpper() == "EDITEDBY")
                                {
                                    strInsertCols = strInsertCols + ds2.Tables[intLoop].Columns[intLoop2].ColumnName + ",";
                                    strInsertVals = strInsertVals + "'" + Session.SessionID + "|" + Session["UserId"] + "',";

                                    strDefaultCondition = strDefaultCondition + ds2.Tables[intLoop].Columns[intLoop2].ColumnName + " = '" + Session.SessionID + "|" + Session["UserId"] + "',";

                                    if (drp.Table.Columns.Contains(ds2.Tables[intLoop].Columns[intLoop2].ColumnName) && !strInsertCols2.Contains(ds2.Tables[intLoop].Columns[intLoop2].ColumnName))
                                    {
                                        strInsertCols2 = strInsertCols2 + ds2.Tables[intLoop].Columns[intLoop2].ColumnName + ",";
                                        strInsertVals2 = strInsertVals2 + "'" + Session["UserId"] + "',";

                                        strDefaultCondition2 = strDefaultCondition2 + ds2.Tables[intLoop].Columns[intLoop2].ColumnName + " = '" + Session["UserId"] + "',";
                                    }
                                }
                                else if (Request.QueryString["Id"] == "" && ds2.Tables[intLoop].Columns[intLoop2].ColumnName.ToUpper() == "CREATEDBY")
                                {
                                    strInsertCols = strInsertCols + ds2.Tables[intLoop].Columns[intLoop2].ColumnName + ",";

                                    strInsertVals = strInsertVals + "'" + Session.SessionID + "|" + Session["UserId"] + "',";

                                    if (drp.Table.Columns.Contains(ds2.Tables[intLoop].Columns[intLoop2].ColumnName) && !strInsertCols2.Contains(ds2.Tables[intLoop].Columns[intLoop2].ColumnName))
                                    {
                                        strInsertCols2 = strInsertCols2 + ds2.Tables[intLoop].Columns[intLoop2].ColumnName + ",";
                                        strInsertVals2 = strInsertVals2 + "'" + Session["UserId"] + "',";
                                    }
                                }
                                else if (Request.QueryString["Id"] == "" && ds2.Tables[intLoop].Columns[intLoop2].ColumnName.ToUpper() == "CREATEDDATE")
                                {
                                    strInsertCols = strInsertCols + ds2.Tables[intLoop].Columns[intLoop2].ColumnName + ",";
                                    strInsertVals = strInsertVals + "getdate(),";

                                    if (drp.Table.Columns.Contains(ds2.Tables[intLoop].Columns[intLoop2].ColumnName) && !strInsertCols2.Contains(ds2.Tables[intLoop].Columns[intLoop2].ColumnName))
                                    {
                                        strInsertCols2 = strInsertCols2 + ds2.Tables[intLoop].Columns[intLoop2].ColumnName + ",";
                                        strInsertVals2 = strInsertVals2 + "getdate(),";
                                    }
                                }
                                else if (Request.QueryString["Id"] != "" && ds2.Tables[intLoop].Columns[intLoop2].ColumnName.ToUpper() == "DELETEDBY")
                                {
                                    strInsertCols = strInsertCols + ds2.Tables[intLoop].Columns[intLoop2].ColumnName + ",";

                                    strInsertVals = strInsertVals + "'" + Session.SessionID + "|" + Session["UserId"] + "',";

                                    if (drp.Table.Columns.Contains(ds2.Tables[intLoop].Columns[intLoop2].ColumnName) && !strInsertCols2.Contains(ds2.Tables[intLoop].Columns[intLoop2].ColumnName))
                                    {
                                        strInsertCols2 = strInsertCols2 + ds2.Tables[intLoop].Columns[intLoop2].ColumnName + ",";
                                        strInsertVals2 = strInsertVals2 + "'" + Session["UserId"] + "',";
                                    }
                                }
                                else if (Request.QueryString["Id"] != "" && ds2.Tables[intLoop].Columns[intLoop2].ColumnName.ToUpper() == "DELETEDDATE")
                                {
                                    strInsertCols = strInsertCols + ds2.Tables[intLoop].Columns[intLoop2].ColumnName + ",";
                                    strInsertVals = strInsertVals + "getdate(),";

                                    if (drp.Table.Columns.Contains(ds2.Tables[intLoop].Columns[intLoop2].ColumnName) && !strInsertCols2.Contains(ds2.Tables[intLoop].Columns[intLoop2].ColumnName))
                                    {
                                        strInsertCols2 = strInsertCols2 + ds2.Tables[intLoop].Columns[intLoop2].ColumnName + ",";
                                        strInsertVals2 = strInsertVals2 + "getdate(),";
                                    }
                                }
                                else if (Request.QueryString["Id"] != "" && ds2.Tables[intLoop].Columns[intLoop2].ColumnName.ToUpper() == "DELETEFLAG")
                                {
                                    strInsertCols = strInsertCols + ds2.Tables[intLoop].Columns[intLoop2].ColumnName + ",";
                                    strInsertVals = strInsertVals + "'1',";
                                    if (drp.Table.Columns.Contains(ds2.Tables[intLoop].Columns[intLoop2].ColumnName) && !strInsertCols2.Contains(ds2.Tables[intLoop].Columns[intLoop2].ColumnName))
                                    {
                                        strInsertCols2 = strInsertCols2 + ds2.Tables[intLoop].Columns[intLoop2].ColumnName + ",";
                                        strInsertVals2 = strInsertVals2 + "'1',";
                                    }
                                }
                                else if (ds2.Tables[intLoop].Rows[intLoop1][intLoop2].ToString() != "")
                                {
                                    strValue = ds2.Tables[intLoop].Rows[intLoop1][intLoop2].ToString();
                                    strInsertCols = strInsertCols + ds2.Tables[intLoop].Columns[intLoop2].ColumnName + ",";
                                    strInsertVals = strInsertVals + "'" + strValue.Replace("'", "''") + "',";
                                    strAuditLog = strAuditLog + ds2.Tables[intLoop].Columns[intLoop2].ColumnName + " : " + strValue + ",";
                                    if (ds2.Tables[intLoop].Columns[intLoop2].ColumnName.ToUpper() != "ID" && ds2.Tables[intLoop].Columns[intLoop2].ColumnName.ToUpper() != "DISTRIBUTORID") { strDefaultCondition = strDefaultCondition + ds2.Tables[intLoop].Columns[intLoop2].ColumnName + " = '" + strValue.Replace("'", "''") + "',"; }
                                }
                                else
                                {
                                    strSql = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                                    string strMasterColumnWithBlankValue = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                                    strMasterColumnWithBlankValue = strMasterColumnWithBlankValue.ToUpper();
                                    if (!strMasterColumnWithBlankValue.StartsWith(","))
                                    {
                                        strMasterColumnWithBlankValue = "," + strMasterColumnWithBlankValue;
                                    }
                                    if (!strMasterColumnWithBlankValue.EndsWith(","))
                                    {
                                        strMasterColumnWithBlankValue = strMasterColumnWithBlankValue + ",";
                                    }
                                    if (strMasterColumnWithBlankValue.Contains("," + ds2.Tables[intLoop].Columns[intLoop2].ColumnName.ToUpper() + ","))
                                    {
                                        strValue = ds2.Tables[intLoop].Rows[intLoop1][intLoop2].ToString();
                                        strInsertCols = strInsertCols + ds2.Tables[intLoop].Columns[intLoop2].ColumnName + ",";
                                        strInsertVals = strInsertVals + "'" + strValue + "',";
                                        strAuditLog = strAuditLog + ds2.Tables[intLoop].Columns[intLoop2].ColumnName + " : " + strValue + ",";
                                    }
                                    //for saving the ERPCode entered by dealer.
                                    if (ds2.Tables[intLoop].TableName.ToUpper() == "DISTRIBUTORMASTER" && ds2.Tables[intLoop].Columns[intLoop2].ColumnName.ToUpper() == "REPORTINGERPCODE" && string.IsNullOrEmpty(txtDealerReportingErpCode.Text.Trim()))
                                    {
                                        strValue = ds2.Tables[intLoop].Rows[intLoop1][intLoop2].ToString();
                                        strInsertCols = strInsertCols + ds2.Tables[intLoop].Columns[intLoop2].ColumnName + ",";
                                        strInsertVals = strInsertVals + "'" + strValue + "',";
                                        strAuditLog = strAuditLog + ds2.Tables[intLoop].Columns[intLoop2].ColumnName + " : " + strValue + ",";
                                        strDefaultCondition = strDefaultCondition + ds2.Tables[intLoop].Columns[intLoop2].ColumnName + " = '" + strValue + "',";
                                    }
                                }
                            }

                            // Each list ends with a comma, and only the last one is removed. An
                            // empty list stays empty.
                            if (strInsertCols.Length > 0)
                            {
                                strInsertCols = strInsertCols.Substring(0, strInsertCols.Length - 1);
                            }
                            if (strInsertVals.Length > 0)
                            {
                                strInsertVals = strInsertVals.Substring(0, strInsertVals.Length - 1);
                            }
                            if (strDefaultCondition.Length > 0)
                            {
                                strDefaultCondition = strDefaultCondition.Substring(0, strDefaultCondition.Length - 1);
                            }
                            if (strAuditLog.Length > 0)
                            {
                                strAuditLog = strAuditLog.Substring(0, strAuditLog.Length - 1);
                            }
                            strSql = string.Empty;
                            // Edit path. Details, USERREPORTINGAREA, ORGANIZATIONTREE and
                            // ROUTEOUTLETMASTER rows may not exist yet, so a count by key decides
                            // between INSERT and UPDATE. All other tables are updated by Id.
                            if (Request.QueryString["Id"] != "")
                            {
                                if (ds2.Tables[intLoop].TableName.ToUpper().Contains("DETAILS") || ds2.Tables[intLoop].TableName.ToUpper() == "USERREPORTINGAREA" || ds2.Tables[intLoop].TableName.ToUpper() == "ORGANIZATIONTREE" || ds2.Tables[intLoop].TableName.ToUpper() == "ROUTEOUTLETMASTER")
                                {
                                    strCount = "";
                                    string strCountForUpdateOrInsert = string.Empty;
                                    // The key differs by table: the two user tables use userid,
                                    // route outlets use the edited Id, and details tables use
                                    // distributor plus GroupId.
                                    if (ds2.Tables[intLoop].TableName.ToUpper() == "USERREPORTINGAREA" || ds2.Tables[intLoop].TableName.ToUpper() == "ORGANIZATIONTREE")
                                    {
                                        strCount = "select count(*) from " + ds2.Tables[intLoop].TableName + " where userid ='" + strUserId + "'";
                                    }
                                    else if (ds2.Tables[intLoop].TableName.ToUpper() == "ROUTEOUTLETMASTER")
                                    {
                                        strCount = "select count(*) from " + ds2.Tables[intLoop].TableName + " where outletid ='" + Request.QueryString["Id"].ToString().Replace("'", "''") + "'";
                                    }
                                    else
                                    {
                                        strCount = "select count(*) from " + ds2.Tables[intLoop].TableName + " where DistributorId ='" + Request.QueryString["Id"].ToString().Replace("'", "''") + "' and groupid = '" + ds2.Tables[intLoop].Rows[intLoop1]["GroupId"].ToString() + "'";
                                    }
                                    myCommand.CommandText = strCount;
                                    myCommand.CommandTimeout = 0;

                                    // Runs inside the transaction. If the scalar is null, strCount
                                    // still holds the query text and not "0", so the update branch
                                    // is taken.
                                    object val = myCommand.ExecuteScalar();
                                    if (val != null && val != System.DBNull.Value)
                                    {
                                        strCount = val.ToString();
                                    }
                                    strSql = string.Empty;
                                    // With no existing row, the collected insert lists are used,
                                    // including any delete-audit columns. Otherwise an UPDATE uses
                                    // the SET list, and an empty SET list produces no statement.
                                    if (strCount == "0")
                                    {
                                        if (strInsertCols != "")
                                        {
                                            strSql = "Insert into " + ds2.Tables[intLoop].TableName + " (" + strInsertCols + ") Values(" + strInsertVals + ") ";
                                        }
                                    }
                                    else
                                    {
                                        if (strDefaultCondition != "")
                                        {
                                            if (ds2.Tables[intLoop].TableName.ToUpper() == "USERREPORTINGAREA" || ds2.Tables[intLoop].TableName.ToUpper() == "ORGANIZATIONTREE")
                                            {
                                                strSql = "Update " + ds2.Tables[intLoop].TableName + " set " + strDefaultCondition + " where UserId='" + strUserId + "'";
                                            }
                                            else if (ds2.Tables[intLoop].TableName.ToUpper() == "ROUTEOUTLETMASTER")
                                            {
                                                strSql = "Update " + ds2.Tables[intLoop].TableName + " set " + strDefaultCondition + " where outletid='" + Request.QueryString["Id"].ToString().Replace("'", "''") + "'";
                                            }
                                            else
                                            {
                                                strSql = "Update " + ds2.Tables[intLoop].TableName + " set " + strDefaultCondition + " where DistributorId='" + Request.QueryString["Id"].ToString().Replace("'", "''") + "' and groupid = '" + ds2.Tables[intLoop].Rows[intLoop1]["GroupId"].ToString() + "'";
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // USERMASTER is keyed by the user id looked up at the start;
                                    // other tables by the Id from the query string.
                                    if (ds2.Tables[intLoop].TableName.ToUpper() == "USERMASTER")
                                    {
                                        if (strDefaultCondition != "")
                                        {
                                            strSql = "Update " + ds2.Tables[intLoop].TableName + " set " + strDefaultCondition + " where Id='" + strUserId + "'";
                                        }
                                    }
                                    else
                                    {
                                        if (strDefaultCondition != "")
                                        {
                                            strSql = "Update " + ds2.Tables[intLoop].TableName + " set " + strDefaultCondition + " where Id='" + Request.QueryString["Id"].ToString().Replace("'", "''") + "'";
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Create path: each row with at least one collected column is
                                // inserted.
                                if (strInsertCols != "")
                                {
                                    strSql = "Insert into " + ds2.Tables[intLoop].TableName + " (" + strInsertCols + ") Values(" + strInsertVals + ") ";
                                }
                            }

                            // Only a statement that was actually built is run. Each is followed by
                            // an auditlog row with the column : value list, with its time stored
                            // as text in style 120, that is yyyy-mm-dd hh:mi:ss.
                            if (strSql != "")
                            {
                                myCommand.CommandText = strSql;
                                myCommand.CommandTimeout = 0;
                                myCommand.ExecuteNonQuery();
                                if (strAuditLog != "")
                                {
                                    strAuditLog = "Insert " + ds2.Tables[intLoop].TableName + " through DistributorDetails page with values," + strAuditLog;
                                    strSql = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID + "','" + ((string)Session["UserId"]) + "','" + strAuditLog.Replace("'", "''") + "',convert(varchar,getdate(),120))";
                                    myCommand.CommandText = strSql;
                                    myCommand.ExecuteNonQuery();
                                }
                                strSql = string.Empty;
                            }
                        }
                    }

                    // The commit happens before the audit-entry call and the Pdistributor write,
                    // so a failure in either cannot undo the master rows.
                    myTrans.Commit();
                    if (myConnection.State == ConnectionState.Open)
                    {
                        myConnection.Close();
                    }
                    // Called with the field table and the distributor id once the transaction is
                    // committed and the connection is closed.
                    SelsalixAuditLogEntry(dtMasterInfo, strDistributorId, "");
                    strSql = string.Empty;
                    // Adds each flattened-row column not already in the Pdistributor list. The
                    // list still ends in a comma here, so the test looks for the name followed by
                    // a comma.
                    for (int intLoop = 0; intLoop < dtAll.Columns.Count; intLoop++)
                    {
                        if (!strInsertCols2.Contains(dtAll.Columns[intLoop].ColumnName + ","))
                        {
                            if (dtAll.Rows[0][intLoop].ToString() != "")
                            {
                                strInsertCols2 = strInsertCols2 + dtAll.Columns[intLoop].ColumnName + ",";
                                strInsertVals2 = strInsertVals2 + "'" + dtAll.Rows[0][intLoop].ToString().Replace("'", "''") + "',";
                                strDefaultCondition2 = strDefaultCondition2 + dtAll.Columns[intLoop].ColumnName + " = '" + dtAll.Rows[0][intLoop].ToString().Replace("'", "''") + "',";
                            }
                            else
                            {
                                strSql = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                                string strMasterColumnWithBlankValue = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                                strMasterColumnWithBlankValue = strMasterColumnWithBlankValue.ToUpper();
                                if (!strMasterColumnWithBlankValue.StartsWith(","))
                                {
                                    strMasterColumnWithBlankValue = "," + strMasterColumnWithBlankValue;
                                }
                                if (!strMasterColumnWithBlankValue.EndsWith(","))
                                {
                                    strMasterColumnWithBlankValue = strMasterColumnWithBlankValue + ",";
                                }
                                if (strMasterColumnWithBlankValue.Contains("," + dtAll.Columns[intLoop].ColumnName.ToUpper() + ","))
                                {
                                    strInsertCols2 = strInsertCols2 + dtAll.Columns[intLoop].ColumnName + ",";
                                    strInsertVals2 = strInsertVals2 + "'" + dtAll.Rows[0][intLoop].ToString() + "',";
                                }
                            }
                        }
                    }
                    if (strInsertCols2.Length > 0)
                    {
                        strInsertCols2 = strInsertCols2.Substring(0, strInsertCols2.Length - 1);
                    }
                    if (strInsertVals2.Length > 0)
                    {
                        strInsertVals2 = strInsertVals2.Substring(0, strInsertVals2.Length - 1);
                    }
                    if (strDefaultCondition2.Length > 0)
                    {
                        strDefaultCondition2 = strDefaultCondition2.Substring(0, strDefaultCondition2.Length - 1);
                    }

                    // On edit, Pdistributor is updated by DISTRIBUTORID. On create, the gathered
                    // row is inserted.
                    if (Request.QueryString["Id"] != "")
                    {
                        if (strDefaultCondition2 != "")
                        {
                            strSql = "Update Pdistributor set " + strDefaultCondition2 + " where DISTRIBUTORID='" + Request.QueryString["Id"].ToString().Replace("'", "''") + "'";
                        }
                    }
                    else
                    {
                        if (strInsertCols2 != "")
                        {
                            strSql = "Insert into Pdistributor (" + strInsertCols2 + ") Values(" + strInsertVals2 + ") ";
                        }
                    }
                    if (strSql != "")
                    {
                        // Runs through dmGen, after and outside the committed transaction. A
                        // failure here is logged and shown, but blnResult stays true.
                        bool blnFlag = dmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                        if (!blnFlag)
                        {
                            exp.WriteToLog("DistributorDetails ASPX.CS, UpdateMaster function.", "Error while updating posted master pdistributor.");
                            lblErrorMsg.Text = "Error while updating posted data,please contact admin.";
                        }

                    }
                }
                else
                {
                    lblErrorMsg.Text = "Selected area does not have root level area";
                    blnResult = false;
                }
            }
            else
            {
                lblErrorMsg.Text = "Error while updating data,please contact admin.";
            }
        }
        catch (Exception ex)
        {

            // Logs the exception and the last SQL text built, which may be a statement that had
            // already run.
            exp.WriteToLog("DistributorDetails ASPX.CS, UpdateMaster function", ex.ToString());
            exp.WriteToLog("DistributorDetails ASPX.CS, UpdateMaster function", strSql);

            blnResult = false;
            // myTrans is null when the failure came before the connection opened. Otherwise the
            // open transaction is rolled back.
            if (myTrans != null)
            {
                myTrans.Rollback();
            }
            lblErrorMsg.Text = "Error while updating data,please contact admin.";
        }

        return blnResult;
    }
}

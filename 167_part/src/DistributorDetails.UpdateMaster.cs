/*
 * Saves the distributor entry form. Control values are copied into the dtMasterInfo rows kept in
 * ViewState. Those rows are regrouped into one in-memory table per target database table plus one
 * Pdistributor row, and written row by row through generated inserts and updates inside one ODBC
 * transaction. An empty Id query-string value means a new distributor: its ids come from the
 * current MAX(ID) of five master tables, and its default customer, product, DBSR and supplier
 * records are written first. Keys are pushed from base to referencing tables in DefineSequence's
 * SeqNo order, and Pdistributor is written last, after the commit, on dmGen's own connection.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace pridaTia
{
public partial class DistributorDetails : System.Web.UI.Page 
{
    #region Update chanes to Master
    /// <summary>
    /// This function update all changes to master tables.
    /// </summary>
    private bool UpdateMaster()
    {
        // The result becomes false only when the chosen area has no level-7 area under it or when
        // an exception is caught. A missing ViewState table or a failed Pdistributor write sets a
        // message but leaves it true.
        bool flag = true;
        string GroupId = string.Empty, TableName = string.Empty, sBaseTable = string.Empty;
        string ColumnName = string.Empty;
        string pUserId = string.Empty, pDistributorId = string.Empty, pCustomerId = string.Empty, pSupplierID = string.Empty;
        string UNKCustomerId = string.Empty, UnkItemId = string.Empty, UNKDBSRId = string.Empty, UNKSupplierId = string.Empty;
        string sAreaID = string.Empty, BranchId = string.Empty, sLevelName = string.Empty, strSQL = string.Empty;
        string PSCol = string.Empty, PSVal = string.Empty, PSFrmCol = string.Empty, sLogVal = string.Empty;
        DataTable dtResults = new DataTable();
        // iMaxID is the user-master base number from which the four new user-side ids are counted;
        // ipMaxID is the separate distributor-master number.
        int iMaxID = 0, ipMaxID = 0;
        string sCol = string.Empty, sval = string.Empty, sFrmCol = string.Empty, sRefTable = string.Empty, sRefCol = string.Empty;
        int iCustID = 0, iSuppID = 0,iItemID=0;
        string Distributor = string.Empty;
        string DistributorDist = string.Empty, DistributorState = string.Empty;
        // Default records for a new distributor. On an edit they stay empty and are never passed
        // on.
        DataTable dtCust = new DataTable ();
        DataTable dtSupp = new DataTable ();
        DataTable dtProd = new DataTable ();
        DataTable dtDBSR = new DataTable ();
        // dsTAble collects one DataTable per distinct TableName in dtMasterInfo, each named in
        // upper case; its rows are what become SQL statements.
        DataSet dsTAble = new DataSet ();
        DataSet dsTemp = new DataSet();
        DataSet dsColName = new DataSet ();
        OdbcCommand myCommand = new OdbcCommand();
        // Stays null until the connection is opened, so the catch block skips the rollback for
        // failures that happen before BeginTransaction.
        OdbcTransaction myTrans = null;
        OdbcConnection myConnection = new OdbcConnection();
        myConnection.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        try
        {
            // dtMasterInfo holds one row per form field (ControlName, TableName, ColumnName,
            // GroupId, OldValue, NewValue) and is kept in ViewState across the postback; without
            // it nothing is saved.
            if (ViewState["dtMasterInfo"] != null)
            {
                dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];
                #region update table new value and special for combo related columns(areacode and distributororerp code) and radio related values

                // Refreshes NewValue from the posted controls. Rows whose control is not found, or
                // is of some other control type, keep the NewValue they already had.
                for (int i = 0; i < dtMasterInfo.Rows.Count; i++)
                {
                    ColumnName = dtMasterInfo.Rows[i]["ControlName"].ToString();
                    Control ctr;
                    ctr = this.FindControl(ColumnName);
                    if (ctr != null)
                    {
                        if (ctr is TextBox)
                        {
                            TextBox ctrltextbox = (TextBox)ctr;
                            dtMasterInfo.Rows[i]["NewValue"] = ctrltextbox.Text;
                        }
                        else if (ctr is CheckBox)
                        {
                            CheckBox ctrlcheckbox = (CheckBox)ctr;
                            if (ctrlcheckbox.Checked)
                            {
                                dtMasterInfo.Rows[i]["NewValue"] = '1';
                            }
                            else
                            {
                                dtMasterInfo.Rows[i]["NewValue"] = '0';
                            }
                        }
                        else if (ctr is DropDownList)
                        {
                            DropDownList ctrldd = (DropDownList)ctr;
                            dtMasterInfo.Rows[i]["NewValue"] = ctrldd.SelectedValue;
                        }
                        else if (ctr is RadioButtonList)
                        {
                            RadioButtonList ctrlradiobutton = (RadioButtonList)ctr;
                            // By default a radio list stores its selected index, which is -1 when
                            // nothing is picked; the two columns below turn the index into a 0/1
                            // flag instead.
                            dtMasterInfo.Rows[i]["NewValue"] = ctrlradiobutton.SelectedIndex;

                            if (dtMasterInfo.Rows[i]["ColumnName"].ToString() == "UPCFromTextFile")
                            {

                                // UPCFromTextFile is on only when the second item (index 1) is
                                // selected; any other choice, including none, stores "0".
                                if (ctrlradiobutton.SelectedIndex.ToString() == "1")
                                {
                                    dtMasterInfo.Rows[i]["NewValue"] = "1";
                                }
                                else
                                {
                                    dtMasterInfo.Rows[i]["NewValue"] = "0";
                                }
                            }
                            else if (dtMasterInfo.Rows[i]["ColumnName"].ToString() == "UnitFromVolume")
                            {

                                // UnitFromVolume is on only for the third item (index 2); indexes
                                // 0, 1 and -1 all store "0".
                                if (ctrlradiobutton.SelectedIndex.ToString() == "2")
                                {
                                    dtMasterInfo.Rows[i]["NewValue"] = "1";
                                }
                                else
                                {
                                    dtMasterInfo.Rows[i]["NewValue"] = "0";
                                }
                            }
                        }
                    }
                }
                // The AREA field is checked before anything is written: the first level-7 area
                // returned under it by fnGetTreeAreaChildren becomes BranchId. This BranchId
                // serves only as that check; the BranchId column of the user row comes from the
                // BRANCH field further down.
                DataRow[] dr2 = dtMasterInfo.Select("GroupId = 'AREA'");
                if (dr2.Length >= 1)
                {
                    BranchId = dr2[0]["NewValue"].ToString();
                    BranchId = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"],
                                                  "select top 1 areacode from fnGetTreeAreaChildren('" + EscapeSqlValue(BranchId.Trim()) +
                                                  "') where convert(int,arealevel) = 7");
                }
                #endregion

                #region Insert or update master and all its detail table                
                // A blank BranchId skips every write. This covers a missing AREA row as well,
                // since BranchId then stays empty.
                if (!string.IsNullOrEmpty(BranchId))
                {
                    //if it is new record then generate new Distributorid and update to dataset
                    if (Request.QueryString["Id"] != "")
                    {
                        // Edit: the distributor id comes from the query string and its user id is
                        // read back from DISTRIBUTORMASTER, so no new ids are created.
                        pDistributorId = Request.QueryString["Id"].ToString();

                        strSQL = "select UserId from DISTRIBUTORMASTER where id='" + EscapeSqlValue(pDistributorId) + "'";
                        pUserId = dmGen.ReturnScaler(
                            ConfigurationSettings.AppSettings["ConnectionString"],
                            strSQL);
                    }
                    else
                    {
                        // User
                        strSQL = "select MAX(ID) from USERMASTER";
                        // New distributor: four consecutive ids are taken from the one GetIntID
                        // result on USERMASTER, each padded to 15 digits. If it returns 120, the
                        // user id is 000000000000120, the customer-side id ends in 121, the DBSR
                        // id in 122 and the supplier id in 123, all with the same padding.
                        iMaxID = dmGen.GetIntID(
                            ConfigurationSettings.AppSettings["ConnectionString"],
                            strSQL, false);
                        
                        pUserId = iMaxID.ToString().Trim().PadLeft(15, '0');

                        iMaxID = iMaxID + 1;
                        pCustomerId = iMaxID.ToString().Trim().PadLeft(15, '0');

                        iMaxID = iMaxID + 1;
                        UNKDBSRId = iMaxID.ToString().Trim().PadLeft(15, '0');

                        iMaxID = iMaxID + 1;
                        UNKSupplierId = iMaxID.ToString().Trim().PadLeft(15, '0');

                        // Branch
                        strSQL = "select MAX(ID) from DISTRIBUTORMASTER";
                        // The distributor, unknown customer, unknown item and supplier ids each
                        // come from their own table's GetIntID result, unrelated to the user-based
                        // numbers above. The distributor, customer and supplier ids are also
                        // stored in Session.
                        ipMaxID = dmGen.GetIntID(
                            ConfigurationSettings.AppSettings["ConnectionString"],
                            strSQL, false);
                        pDistributorId = ipMaxID.ToString().Trim().PadLeft(15, '0');
                        Session.Add("DistributorId", pDistributorId);

                        // Customer
                        strSQL = "select MAX(ID) from CUSTOMERMASTER";
                        iCustID = dmGen.GetIntID(
                            ConfigurationSettings.AppSettings["ConnectionString"],
                            strSQL, false);
                        UNKCustomerId = iCustID.ToString().Trim().PadLeft(15, '0');
                        Session.Add("CustomerId", UNKCustomerId);

                        // Item 
                        strSQL = "select MAX(ID) from ITEMMASTER";
                        iItemID = dmGen.GetIntID(
                            ConfigurationSettings.AppSettings["ConnectionString"],
                            strSQL, false);
                        UnkItemId = iItemID.ToString().Trim().PadLeft(15, '0');

                        // supplier
                        strSQL = "select MAX(ID) from SUPPLIERMASTER";
                        iSuppID = dmGen.GetIntID(
                            ConfigurationSettings.AppSettings["ConnectionString"],
                            strSQL, false);
                        pSupplierID = iSuppID.ToString().Trim().PadLeft(15, '0');
                        Session.Add("SupplierId", pSupplierID);

                        // Default records are built from the form's rows only for a new
                        // distributor; they are written inside the transaction before the master
                        // tables.
                        dtCust = CreateDefaultPartyData(dtMasterInfo);
                        dtSupp = CreateDefaultSupplierData(dtMasterInfo);
                        dtProd = CreateDefaultProductData(dtMasterInfo);
                        dtDBSR = CreateDBSR(dtMasterInfo);

                    }


                    //formulate table structure for datatable
                    strSQL = "SELECT " +
                             "* " +
                             "FROM INFORMATION_SCHEMA.COLUMNS " +
                             "WHERE TABLE_NAME = N'Pdistributor'";
                    // Pdistributor gets one string column for each column INFORMATION_SCHEMA
                    // reports for it. Its single row can then take values from any master table
                    // whose column names match.
                    dsColName =
                        dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"],
                                                   "", strSQL);
                    DataTable dtPdistributor = new DataTable();
                    dtPdistributor.TableName = "Pdistributor";
                    for (int i = 0; i <= dsColName.Tables[0].Rows.Count - 1; i++)
                    {
                        dtPdistributor.Columns.Add(dsColName.Tables[0].Rows[i]["COLUMN_NAME"].ToString());
                    }

                    //Update dataset related to master and its detail
                    DataRow drPdistributor = dtPdistributor.NewRow();

                    // One pass runs per distinct TableName in dtMasterInfo. Each pass builds a
                    // table with the database columns of that name and fills rows from the fields
                    // mapped to it.
                    DataTable dtTable = dtMasterInfo.DefaultView.ToTable(true, "TableName");

                   //update newvalue in Nameof the master and its detail and store in datatable.
                    for (int i = 0; i < dtTable.Rows.Count; i++)
                    {
                        // TableName is upper-cased here, so the dsTAble names and the later
                        // comparisons with "USERMASTER" and the other masters are all in upper
                        // case.
                        TableName = dtTable.Rows[i][0].ToString().ToUpper();
                        DataRow[] drResult = dtMasterInfo.Select("TableName = '" + TableName + "'");
                        strSQL = "SELECT " +
                                 "* " +
                                 "FROM INFORMATION_SCHEMA.COLUMNS " +
                                 "WHERE TABLE_NAME = N'" + EscapeSqlValue(TableName) + "'";
                        dsColName =
                            dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"],
                                                       "", strSQL);
                        dtResults = new DataTable();
                        dtResults.TableName = TableName;
                        for (int j = 0; j <= dsColName.Tables[0].Rows.Count - 1; j++)
                        {
                            dtResults.Columns.Add(dsColName.Tables[0].Rows[j]["COLUMN_NAME"].ToString());
                        }

                        if (drResult.Length >= 1)
                        {
                            //if table name(masterand its detail) contains 'DETAILS' then it forms user and branch details
                            if (TableName.ToUpper().Contains("DETAILS"))
                            {
                                // A details table gets one row per changed field, carrying only
                                // that column plus GroupId and DistributorId. Unchanged fields add
                                // no row, so an edit with no changes writes nothing to the table.
                                foreach (DataRow dr in drResult)
                                {
                                    ColumnName = dr["ColumnName"].ToString();

                                    //to updae only that particular column which is changed,here we campare old ad new value
                                    if (dr["OldValue"].ToString().Trim() != dr["NewValue"].ToString().Trim())
                                    {
                                        DataRow drNEw = dtResults.NewRow();
                                        drNEw[ColumnName] = dr["NewValue"].ToString();
                                        drNEw["GroupId"] = dr["GroupId"].ToString();
                                        drNEw["DistributorId"] = pDistributorId;
                                        dtResults.Rows.Add(drNEw);

                                        //update Pdistributor values in following lines
                                        GroupId = dr["GroupId"].ToString();
                                        // When Pdistributor has a GroupId + "Id" column, that
                                        // column takes the new id. A non-empty id is then looked
                                        // up in subgroupmaster to fill the columns named GroupId
                                        // and GroupId + "Alias". For a GroupId of G the columns
                                        // are GId, G and GAlias; DataColumnCollection.Contains
                                        // ignores case.
                                        if (drPdistributor.Table.Columns.Contains(GroupId + "Id"))
                                        {
                                            drPdistributor[GroupId + "Id"] = dr["NewValue"].ToString();
                                            if (Convert.ToString(dr["NewValue"])!="")
                                            {
                                                strSQL = "Select Name,Alias from subgroupmaster where id='" + EscapeSqlValue(dr["NewValue"].ToString()) + "'";
                                                dsTemp = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "",strSQL);
                                                if (dsTemp.Tables[0].Rows.Count > 0)
                                                {
                                                    if (drPdistributor.Table.Columns.Contains(GroupId))
                                                    {
                                                        drPdistributor[GroupId] = dsTemp.Tables[0].Rows[0]["Name"].ToString();
                                                    }
                                                    if (drPdistributor.Table.Columns.Contains(GroupId+"Alias"))
                                                    {
                                                        drPdistributor[GroupId + "Alias"] = dsTemp.Tables[0].Rows[0]["Alias"].ToString();
                                                    }
                                                }
                                            }
                                        }

                                    }
                                }
                            }
                            //if not present,it forms master tables like UserMaster,DistributorMaster
                            else
                            {
                                // Any other table name is treated as a master table and gets
                                // exactly one row, built from all its fields.
                                DataRow drNEw = dtResults.NewRow();
                                if (TableName.ToUpper() == "USERMASTER")
                                {
                                    // For the user master, the AREA field sets AreaId, and the
                                    // area's state and district are resolved for Pdistributor.
                                    DataRow[] dr1 = dtMasterInfo.Select("GroupId = 'AREA'");
                                    if (dr1.Length >= 1)
                                    {
                                        drNEw["AreaId"] = dr1[0]["NewValue"].ToString();
                                        sAreaID = dr1[0]["NewValue"].ToString();

                                        //Get state & Distrcit Name and ID For DistributorDistrict and DistributorState entry
                                        strSQL = "select distinct 'AREALEVELMASTER.' + levelname + 'ID=''" + EscapeSqlValue(EscapeSqlValue(sAreaID.Trim())) + "''' as DISTRICT from areatree,AreaLevelSequence where areatree.AreaId = '" + EscapeSqlValue(sAreaID.Trim()) + "' and areatree.LevelId = AreaLevelSequence.LevelId ";
                                        // Returns a where-clause fragment of the form
                                        // AREALEVELMASTER.<level name>ID='<area id>', where the
                                        // level name is the area's own level. The area id goes
                                        // through EscapeSqlValue twice because it sits inside a
                                        // literal of this query and again inside the literal of
                                        // the returned fragment.
                                        sLevelName = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSQL); 
                                        // The state and district level names come from the
                                        // settings rows pdistributorstate and
                                        // pdistributordistrict, matched to a SeqNo. When either is
                                        // missing, sequence 4 is used for the state and 5 for the
                                        // district.
                                        strSQL = "select LevelName from arealevelsequence,settings where settings.Id = 'pdistributorstate' and SETTINGS.Name = SeqNo";
                                        DistributorState = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSQL);
                                        strSQL = "select LevelName from arealevelsequence,settings where settings.Id = 'pdistributordistrict' and SETTINGS.Name = SeqNo";
                                        DistributorDist = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSQL);
                                        if(DistributorState == String.Empty)
                                        {
                                            strSQL = "select LevelName from arealevelsequence where seqNo='4'";
                                            DistributorState = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSQL);
                                        }
                                        if (DistributorDist == String.Empty)
                                        {
                                            strSQL = "select LevelName from arealevelsequence where seqNo='5'";
                                            DistributorDist = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSQL);
                                        }
                                        // The level names serve as column names. With a district
                                        // level named L, the query selects LID AS DISTRICTID and L
                                        // AS DISTRICT, filtered by the fragment above, and
                                        // likewise for the state level. Pdistributor columns named
                                        // after those levels receive the first row's values.
                                        strSQL = "SELECT TOP 1 " + DistributorDist + "ID AS DISTRICTID, " + DistributorDist + " AS DISTRICT, " +
                                                 DistributorState + "ID AS STATEID, " + DistributorState + " AS STATE FROM AreaLevelMaster WHERE " + sLevelName;
                                        dsTemp = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSQL);


                                        // sLevelName is cleared once the fragment has served its
                                        // query.
                                        sLevelName = "";
                                        if (dsTemp.Tables[0].Rows.Count > 0)
                                        {
                                            if (drPdistributor.Table.Columns.Contains(DistributorDist + "ID"))
                                            {
                                                drPdistributor[DistributorDist + "ID"] = dsTemp.Tables[0].Rows[0]["DISTRICTID"].ToString();
                                            }
                                            if (drPdistributor.Table.Columns.Contains(DistributorDist))
                                            {
                                                drPdistributor[DistributorDist] = dsTemp.Tables[0].Rows[0]["DISTRICT"].ToString();
                                            }
                                            if (drPdistributor.Table.Columns.Contains(DistributorState + "ID"))
                                            {
                                                drPdistributor[DistributorState + "ID"] = dsTemp.Tables[0].Rows[0]["STATEID"].ToString();
                                            }
                                            if (drPdistributor.Table.Columns.Contains(DistributorState))
                                            {
                                                drPdistributor[DistributorState] = dsTemp.Tables[0].Rows[0]["STATE"].ToString();
                                            }
                                        }
                                        
                                    }
                                    // The BRANCH field, not the BranchId found from the area tree,
                                    // fills the user row's BranchId.
                                    DataRow[] dr3 = dtMasterInfo.Select("GroupId = 'BRANCH'");
                                    if (dr3.Length >= 1)
                                    {
                                        drNEw["BranchId"] = dr3[0]["NewValue"].ToString(); 
                                    }

                                    // The user Type is set by whichever of CUSTOMERMASTER (4),
                                    // DISTRIBUTORMASTER (3) or SUPPLIERMASTER (5) comes first in
                                    // dtMasterInfo's table order. The loop stops at that match; if
                                    // none is present, Type is left unset.
                                    for (int k = 0; k < dtTable.Rows.Count; k++)
                                    {
                                        if (dtTable.Rows[k][0].ToString().ToUpper() == "CUSTOMERMASTER") //a for customer
                                        {
                                            drNEw["Type"] = "4";
                                            if (drPdistributor.Table.Columns.Contains("Type"))
                                            {
                                                drPdistributor["Type"] = '4';
                                            }
                                            break;
                                        }
                                        else if (dtTable.Rows[k][0].ToString().ToUpper() == "DISTRIBUTORMASTER") //a for distrubtor
                                        {
                                            drNEw["Type"] = "3";
                                            if (drPdistributor.Table.Columns.Contains("Type"))
                                            {
                                                drPdistributor["Type"] = '3';
                                            }
                                            break;
                                        }
                                        else if (dtTable.Rows[k][0].ToString().ToUpper() == "SUPPLIERMASTER") //a for supplier
                                        {
                                            drNEw["Type"] = "5";
                                            if (drPdistributor.Table.Columns.Contains("Type"))
                                            {
                                                drPdistributor["Type"] = '5';
                                            }
                                            break;
                                        }
                                    }
                                }
                                // Key and name fields are always written, changed or not. Any
                                // other field is written only when its trimmed OldValue and
                                // NewValue differ.
                                foreach (DataRow dr in drResult) //for master
                                {
                                    ColumnName = dr["ColumnName"].ToString();
                                    if (TableName.ToUpper() == "USERMASTER" && ColumnName.ToUpper() == "ID")
                                    {
                                        // The user id comes from the edit lookup or the new-id
                                        // block, never from the form. It is also copied to
                                        // Pdistributor.UserId and to Session.
                                        drNEw[ColumnName] = pUserId;
                                        if (drPdistributor.Table.Columns.Contains("UserId"))
                                        {
                                            drPdistributor["UserId"] = pUserId;                                          
                                        }
                                        Session["UserIdOfDistributor"] = pUserId;
                                    }
                                    else if (TableName.ToUpper() == "DISTRIBUTORMASTER" && ColumnName.ToUpper() == "ID" || ColumnName.ToUpper() ==
                                        "DISTRIBUTORID")
                                    {
                                        // Because && binds tighter than ||, this branch takes a
                                        // DISTRIBUTORID column of any table as well as
                                        // DISTRIBUTORMASTER's ID, and sets either to the
                                        // distributor id.
                                        drNEw[ColumnName] = pDistributorId;
                                        if (drPdistributor.Table.Columns.Contains("DISTRIBUTORID"))
                                        {
                                            drPdistributor["DISTRIBUTORID"] = pDistributorId;
                                        }
                                    }
                                    else if (TableName.ToUpper() == "USERMASTER" && ColumnName.ToUpper() == "NAME")
                                    {
                                        // A name containing "(CLOSED)" loses its last eight
                                        // characters, the length of that marker, so "Acme(CLOSED)"
                                        // becomes "Acme". The test is Contains, so the last eight
                                        // characters are cut wherever the marker sits.
                                        Distributor = dr["NewValue"].ToString();
                                        if (Distributor.Contains("(CLOSED)"))
                                        {
                                            Distributor = Distributor.Substring(0, Distributor.Length - 8);
                                        }
                                        drNEw[ColumnName] = Distributor;
                                        if (drPdistributor.Table.Columns.Contains("Distributor"))
                                        {
                                            drPdistributor["Distributor"] = Distributor;
                                        }
                                    }
                                    else if (TableName.ToUpper() == "DISTRIBUTORMASTER" && ColumnName.ToUpper() == "ALIAS")
                                    {
                                        Distributor = dr["NewValue"].ToString();
                                        drNEw[ColumnName] = Distributor;
                                        if (drPdistributor.Table.Columns.Contains("DistributorAlias"))
                                        {
                                            drPdistributor["DistributorAlias"] = Distributor;
                                        }
                                    }
                                    //to updae only that particular column which is changed,here we campare old ad new value
                                    else if (dr["OldValue"].ToString().Trim() != dr["NewValue"].ToString().Trim())
                                    {
                                        // A changed field also goes to the Pdistributor column of
                                        // the same name, when one exists.
                                        drNEw[ColumnName] = dr["NewValue"].ToString();
                                        if (drPdistributor.Table.Columns.Contains(ColumnName))
                                        {
                                            // A cleared REPORTINGERPCODE falls back to
                                            // txtERPCode.Text in Pdistributor only; the master row
                                            // still takes the empty value.
                                            if (TableName.ToUpper() == "DISTRIBUTORMASTER" && ColumnName.ToUpper() == "REPORTINGERPCODE")
                                            {
                                                Distributor = dr["NewValue"].ToString();
                                                if (drPdistributor.Table.Columns.Contains("REPORTINGERPCODE") && string.IsNullOrEmpty(Distributor))
                                                {
                                                    drPdistributor[ColumnName] = txtERPCode.Text;                                                       
                                                }
                                                else
                                                {
                                                    drPdistributor[ColumnName] = dr["NewValue"].ToString();
                                                }
                                            }
                                            else
                                            {
                                                drPdistributor[ColumnName] = dr["NewValue"].ToString();
                                            }
                                        }
                                    }
                                    else if(string.IsNullOrEmpty(dr["OldValue"].ToString().Trim()) && string.IsNullOrEmpty(dr["NewValue"].ToString().Trim()) && TableName.ToUpper() == "DISTRIBUTORMASTER" && ColumnName.ToUpper() == "REPORTINGERPCODE")
                                    {
                                        // When REPORTINGERPCODE is blank both before and after,
                                        // the master row gets nothing, but Pdistributor still
                                        // takes txtERPCode.Text.
                                        drPdistributor[ColumnName] = txtERPCode.Text;
                                    }
                                }
                                // A new distributor's master row also records the ids of its four
                                // default records: customer, item, DBSR user and supplier.
                                if (Request.QueryString["Id"] == "" && TableName.ToUpper() == "DISTRIBUTORMASTER") 
                                {

                                    drNEw["UNKCUSTOMERID"] = UNKCustomerId;
                                    if (drPdistributor.Table.Columns.Contains("UNKCUSTOMERID"))
                                    {
                                        drPdistributor["UNKCUSTOMERID"] = UNKCustomerId;
                                    }
                                    drNEw["UNKITEMID"] = UnkItemId;
                                    if (drPdistributor.Table.Columns.Contains("UNKITEMID"))
                                    {
                                        drPdistributor["UNKITEMID"] = UnkItemId;
                                    }
                                    drNEw["UNKDBSRID"] = UNKDBSRId;
                                    if (drPdistributor.Table.Columns.Contains("UNKDBSRID"))
                                    {
                                        drPdistributor["UNKDBSRID"] = UNKDBSRId;
                                    }
                                    drNEw["UNKSupplierId"] = UNKSupplierId;
                                    if (drPdistributor.Table.Columns.Contains("UNKSupplierId"))
                                    {
                                        drPdistributor["UNKSupplierId"] = UNKSupplierId;
                                    }
                                }
                                // The master row is added even when none of its fields changed, so
                                // each master table here gets one row.
                                dtResults.Rows.Add(drNEw);
                            }
                        }
                        // The table joins dsTAble even when it has no rows; an empty table then
                        // produces no statement.
                        dsTAble.Tables.Add(dtResults);
                    }

                    // The single Pdistributor row joins its table only now, after every master and
                    // details pass has filled it.
                    dtPdistributor.Rows.Add(drPdistributor);


                    // The SeqNo order matters. When a table's turn comes, its keys are copied from
                    // the first row of its base table, so the base table's own ID must already
                    // have been set at an earlier SeqNo.
                    DataTable dtSeq = DefineSequence(dsTAble, "3");
                    DataView dvResult = dtSeq.DefaultView;
                    dvResult.Sort = "SeqNo";
                    DataTable dtResultTable = dvResult.ToTable();

                    DataTable dtRelation = CreateRelations("3");

                   // Column 1 of the sorted sequence holds the table name, upper-cased here to
                   // match the dsTAble names.
                   for (int i = 0; i < dtResultTable.Rows.Count; i++)//for each table
                    {
                        TableName = dtResultTable.Rows[i][1].ToString().ToUpper();
                        if (TableName == "USERMASTER") //fpr master
                        {
                            for (int j = 0; j < dsTAble.Tables[TableName].Rows.Count; j++)//for master
                            {
                                dsTAble.Tables[TableName].Rows[j]["ID"] = pUserId;
                                iMaxID = iMaxID + 1;
                            }
                        }
                        else if ((TableName == "CUSTOMERMASTER" || TableName == "DISTRIBUTORMASTER" || TableName == "SUPPLIERMASTER" || TableName=="ITEMMASTER" || TableName=="SUBGROUPMASTER"))
                        {
                            // These masters all take the distributor id as their ID.
                            for (int j = 0; j < dsTAble.Tables[TableName].Rows.Count; j++)//for master
                            {
                                dsTAble.Tables[TableName].Rows[j]["ID"] = pDistributorId;
                            }
                        }
                        //here we take one detail and relate with master and detail
                        dtRelation.CaseSensitive = false;
                        // Setting CaseSensitive to false lets the upper-case TableName match
                        // RefrenceTable values of any case. Each matching relation copies
                        // BaseTable.BaseTableColumn from the base table's first row into
                        // ReferenceColumn of every row of the current table, so the base table
                        // must have at least one row by then.
                        DataRow[] drtRelRows = dtRelation.Select("RefrenceTable = '" + TableName + "'");
                        if (drtRelRows != null && drtRelRows.Length > 0)
                        {
                            for (int j = 0; j < drtRelRows.Length; j++)  // relation table
                            {
                                sBaseTable = drtRelRows[j]["BaseTable"].ToString();
                                ColumnName = drtRelRows[j]["BaseTableColumn"].ToString();
                                sRefTable = drtRelRows[j]["RefrenceTable"].ToString();
                                sRefCol = drtRelRows[j]["ReferenceColumn"].ToString();
                                if (dtPdistributor.TableName.ToUpper() == TableName.ToUpper()) //for drpdistribute as it it at end of the loop
                                {
                                    // Pdistributor is not in dsTAble, so a relation naming it
                                    // writes straight into its one row.
                                    dtPdistributor.Rows[0][sRefCol] = dsTAble.Tables[sBaseTable].Rows[0][ColumnName];
                                }
                                else
                                {
                                    for (int k = 0; k < dsTAble.Tables[TableName].Rows.Count; k++)
                                    {
                                        dsTAble.Tables[sRefTable].Rows[k][sRefCol] =
                                            dsTAble.Tables[sBaseTable].Rows[0][ColumnName];
                                    }
                                }
                            }
                        }
                    } 
                    // AcceptChanges only clears row states; the statements below are built from
                    // the current values, not from those states.
                    dsTAble.AcceptChanges();
                    dtPdistributor.AcceptChanges();
                    #endregion

                    // One ReadUncommitted transaction covers the default records, every master and
                    // details statement and their audit lines. A failure among them is rolled back
                    // in the catch block.
                    myConnection.Open();
                    myTrans = myConnection.BeginTransaction(IsolationLevel.ReadUncommitted);
                    myCommand.Connection = myConnection;
                    myCommand.Transaction = myTrans;

                    if (Request.QueryString["Id"] == "")
                    {
                        // The default records are written first, each helper receiving the open
                        // transaction. Their ids match those already placed in the distributor
                        // master row.
                        UpdateCustomerMaster(dtCust, pCustomerId, UNKCustomerId, myTrans);
                        UpdateProductMaster(dtProd, UnkItemId, myTrans);
                        UpdateDBSRUserMaster(dtDBSR, UNKDBSRId, myTrans);
                        UpdateSupplierMaster(dtSupp, UNKSupplierId, pSupplierID, myTrans);
                    }

                    #region Update masters and all its detail table
                    // For each row, sCol and sval are built for an insert, sFrmCol for an update
                    // and sLogVal for the audit text. Every entry ends in a comma that is trimmed
                    // after the column loop.
                    for (int i = 0; i < dsTAble.Tables.Count; i++) //for each table
                    {
                        for (int j = 0; j < dsTAble.Tables[i].Rows.Count; j++) //for each row or table
                        {
                            GroupId = string.Empty; ColumnName = string.Empty; strSQL = string.Empty;
                            sCol = string.Empty; sFrmCol = string.Empty; sval = string.Empty; sLogVal = string.Empty; Distributor = string.Empty;
                            //to form syntex
                            for (int k = 0; k < dsTAble.Tables[i].Columns.Count; k++)
                            {
                                // LastEditDate takes the server clock in both insert and update.
                                // Audit columns are also copied into the Pdistributor lists once;
                                // the PSCol check stops a second table from adding the same column
                                // again.
                                if (dsTAble.Tables[i].Columns[k].ColumnName.ToUpper() == "LASTEDITDATE")
                                {
                                    sCol = sCol + dsTAble.Tables[i].Columns[k].ColumnName + ",";
                                    sval = sval + "getdate(),";
                                    sFrmCol = sFrmCol + dsTAble.Tables[i].Columns[k].ColumnName + " = getdate(),";

                                    if (drPdistributor.Table.Columns.Contains(dsTAble.Tables[i].Columns[k].ColumnName) && (!PSCol.Contains(dsTAble.Tables[i].Columns[k].ColumnName)))
                                    {

                                        PSCol = PSCol + dsTAble.Tables[i].Columns[k].ColumnName + ",";
                                        PSVal = PSVal + "getdate(),";
                                        PSFrmCol = PSFrmCol + dsTAble.Tables[i].Columns[k].ColumnName + " = getdate(),";
                                    }
                                }
                                else if (Request.QueryString["Id"] != ""  && dsTAble.Tables[i].Columns[k].ColumnName.ToUpper() == "EDITEDBY")
                                {
                                    // On an edit, EditedBy takes the session id and user id joined
                                    // by | in both lists; Pdistributor gets only the user id.
                                    sCol = sCol + dsTAble.Tables[i].Columns[k].ColumnName + ",";
                                    sval = sval + "'" + Session.SessionID + "|" + (string)Session["UserId"] + "',";
                                    sFrmCol = sFrmCol + dsTAble.Tables[i].Columns[k].ColumnName + " = '" + Session.SessionID + "|"
                                                      + (string)Session["UserId"] + "',";
                                    if (drPdistributor.Table.Columns.Contains(dsTAble.Tables[i].Columns[k].ColumnName) && (!PSCol.Contains(dsTAble.Tables[i].Columns[k].ColumnName)))
                                    {

                                        PSCol = PSCol + dsTAble.Tables[i].Columns[k].ColumnName + ",";
                                        PSVal = PSVal + (string)Session["UserId"] + ",";
                                        PSFrmCol = PSFrmCol + dsTAble.Tables[i].Columns[k].ColumnName + " = '" + (string)Session["UserId"] + "',";
                                    }
                                }
                                else if (Request.QueryString["Id"] == "" && dsTAble.Tables[i].Columns[k].ColumnName.ToUpper() == "CREATEDBY")
                                {
                                    // CreatedBy and CreatedDate are set only for a new distributor
                                    // and only in the insert lists, so an update never changes
                                    // them.
                                    sCol = sCol + dsTAble.Tables[i].Columns[k].ColumnName + ",";
                                    sval = sval + "'" + Session.SessionID + "|" + (string)Session["UserId"] + "',";
                                    if (drPdistributor.Table.Columns.Contains(dsTAble.Tables[i].Columns[k].ColumnName) && (!PSCol.Contains(dsTAble.Tables[i].Columns[k].ColumnName)))
                                    {

                                        PSCol = PSCol + dsTAble.Tables[i].Columns[k].ColumnName + ",";
                                        PSVal = PSVal + "'" + EscapeSqlValue((string)Session["UserId"]) + "',";
                                    }
                                }
                                else if (Request.QueryString["Id"] == "" && dsTAble.Tables[i].Columns[k].ColumnName.ToUpper() == "CREATEDDATE")
                                {
                                    sCol = sCol + dsTAble.Tables[i].Columns[k].ColumnName + ",";
                                    sval = sval + "getdate(),";
                                    if (drPdistributor.Table.Columns.Contains(dsTAble.Tables[i].Columns[k].ColumnName) && (!PSCol.Contains(dsTAble.Tables[i].Columns[k].ColumnName)))
                                    {

                                        PSCol = PSCol + dsTAble.Tables[i].Columns[k].ColumnName + ",";
                                        PSVal = PSVal + "getdate(),";
                                    }
                                }
                                else if (Request.QueryString["Id"] != "" && dsTAble.Tables[i].Columns[k].ColumnName.ToUpper() == "DELETEDBY")
                                {
                                    // On an edit, DeletedBy, DeletedDate and DeleteFlag = '1'
                                    // enter only the insert lists. They take effect only when a
                                    // details-type row is inserted because no matching row
                                    // existed.
                                    sCol = sCol + dsTAble.Tables[i].Columns[k].ColumnName + ",";
                                    sval = sval + "'" + Session.SessionID + "|" + (string)Session["UserId"] + "',";
                                    if (drPdistributor.Table.Columns.Contains(dsTAble.Tables[i].Columns[k].ColumnName) && (!PSCol.Contains(dsTAble.Tables[i].Columns[k].ColumnName)))
                                    {

                                        PSCol = PSCol + dsTAble.Tables[i].Columns[k].ColumnName + ",";
                                        PSVal = PSVal + (string)Session["UserId"] + ",";
                                    }
                                }
                                else if (Request.QueryString["Id"] != "" && dsTAble.Tables[i].Columns[k].ColumnName.ToUpper() == "DELETEDDATE")
                                {
                                    sCol = sCol + dsTAble.Tables[i].Columns[k].ColumnName + ",";
                                    sval = sval + "getdate(),";
                                    if (drPdistributor.Table.Columns.Contains(dsTAble.Tables[i].Columns[k].ColumnName) && (!PSCol.Contains(dsTAble.Tables[i].Columns[k].ColumnName)))
                                    {

                                        PSCol = PSCol + dsTAble.Tables[i].Columns[k].ColumnName + ",";
                                        PSVal = PSVal + "getdate(),";
                                    }
                                }

                                else if (Request.QueryString["Id"] != "" && dsTAble.Tables[i].Columns[k].ColumnName.ToUpper() == "DELETEFLAG")
                                {
                                    sCol = sCol + dsTAble.Tables[i].Columns[k].ColumnName + ",";
                                    sval = sval + "'1',";
                                    if (drPdistributor.Table.Columns.Contains(dsTAble.Tables[i].Columns[k].ColumnName) && (!PSCol.Contains(dsTAble.Tables[i].Columns[k].ColumnName)))
                                    {
                                        PSCol = PSCol + dsTAble.Tables[i].Columns[k].ColumnName + ",";
                                        PSVal = PSVal + "'1',";
                                    }
                                }
                                    
                                else if (dsTAble.Tables[i].Rows[j][k].ToString() != "")
                                {                                    
                                    // A non-empty value is written quoted and escaped. ID and
                                    // DISTRIBUTORID are kept out of the update list, so an update
                                    // never rewrites a key, but they stay in the insert list and
                                    // the log.
                                    Distributor = dsTAble.Tables[i].Rows[j][k].ToString();
                                    sCol = sCol + dsTAble.Tables[i].Columns[k].ColumnName + ",";
                                    sval += "'" + EscapeSqlValue(Distributor) + "',";
                                    sLogVal = sLogVal + dsTAble.Tables[i].Columns[k].ColumnName + " : " + Distributor + ",";

                                    if (dsTAble.Tables[i].Columns[k].ColumnName.ToUpper() != "ID" && dsTAble.Tables[i].Columns[k].ColumnName.ToUpper() != "DISTRIBUTORID")
                                    {
                                        sFrmCol = sFrmCol + "" + dsTAble.Tables[i].Columns[k].ColumnName + " = '" + EscapeSqlValue(Distributor) + "',";
                                    }
                                }
                                else
                                {
                                    // A blank value is written only for columns listed in the
                                    // MasterColumnWithBlankValue setting, and only into the insert
                                    // lists. The list is upper-cased and wrapped in commas so that
                                    // only whole names match: "fax,email" becomes ",FAX,EMAIL,",
                                    // which a column Email matches as ",EMAIL," and a column Mail
                                    // does not. The setting is read again for each blank column,
                                    // outside the transaction.
                                    strSQL = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                                    string sSetting = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSQL);
                                    sSetting = sSetting.ToUpper();
                                    if (!sSetting.StartsWith(","))
                                    {
                                        sSetting = "," + sSetting;
                                    }
                                    if (!sSetting.EndsWith(","))
                                    {
                                        sSetting = sSetting + ",";
                                    }
                                    if (sSetting.Contains("," + dsTAble.Tables[i].Columns[k].ColumnName.ToUpper() + ","))
                                    {
                                        Distributor = dsTAble.Tables[i].Rows[j][k].ToString();
                                        sCol = sCol + dsTAble.Tables[i].Columns[k].ColumnName + ",";
                                        sval += "'" + Distributor + "',";
                                        sLogVal = sLogVal + dsTAble.Tables[i].Columns[k].ColumnName + " : " + Distributor + ",";
                                    }

                                    // A blank REPORTINGERPCODE on DISTRIBUTORMASTER goes into both
                                    // lists when txtDealerReportingErpCode is empty, so an update
                                    // can clear it.
                                    if (dsTAble.Tables[i].TableName.ToUpper() == "DISTRIBUTORMASTER" && dsTAble.Tables[i].Columns[k].ColumnName.ToUpper() == "REPORTINGERPCODE" && string.IsNullOrEmpty(txtDealerReportingErpCode.Text.Trim()))
                                    {
                                        Distributor = dsTAble.Tables[i].Rows[j][k].ToString();
                                        sCol = sCol + dsTAble.Tables[i].Columns[k].ColumnName + ",";
                                        sval += "'" + Distributor + "',";
                                        sLogVal = sLogVal + dsTAble.Tables[i].Columns[k].ColumnName + " : " + Distributor + ",";
                                        sFrmCol = sFrmCol + "" + dsTAble.Tables[i].Columns[k].ColumnName + " = '" + Distributor + "',";
                                    }
                                }
                            }

                            //to form syntex 
                            if (sCol.Length > 0)
                            {
                                // Drops the trailing comma. An empty list stays empty and later
                                // yields no statement.
                                sCol = sCol.Substring(0, sCol.Length - 1);
                            }
                            if (sval.Length > 0)
                            {
                                sval = sval.Substring(0, sval.Length - 1);
                            }
                            if (sFrmCol.Length > 0)
                            {
                                sFrmCol = sFrmCol.Substring(0, sFrmCol.Length - 1);
                            }
                            if (sLogVal.Length > 0)
                            {
                                sLogVal = sLogVal.Substring(0, sLogVal.Length - 1);
                            }
                            strSQL = string.Empty;

                            // On an edit, details-type tables and USERREPORTINGAREA,
                            // ORGANIZATIONTREE and ROUTEOUTLETMASTER are upserted: a count inside
                            // the transaction decides between insert and update. Other tables are
                            // only updated by Id. For a new distributor, every row with columns is
                            // inserted.
                            if (Request.QueryString["Id"] != "")
                            {
                                string strCount;
                                strCount = "";
                                if (dsTAble.Tables[i].TableName.ToUpper().Contains("DETAILS") || 
                                    dsTAble.Tables[i].TableName.ToUpper() == "USERREPORTINGAREA" ||
                                    dsTAble.Tables[i].TableName.ToUpper() == "ORGANIZATIONTREE" ||
                                    dsTAble.Tables[i].TableName.ToUpper() == "ROUTEOUTLETMASTER")
                                {
                                    if (dsTAble.Tables[i].TableName.ToUpper() == "USERREPORTINGAREA" ||
                                        dsTAble.Tables[i].TableName.ToUpper() == "ORGANIZATIONTREE") 
                                    {
                                        // These two tables are matched by the user id,
                                        // ROUTEOUTLETMASTER by the outlet id from the query
                                        // string, and details tables by distributor and the row's
                                        // GroupId.
                                        strSQL = "select count(*) from " + dsTAble.Tables[i].TableName + " where userid ='" + pUserId + "'";
                                    }
                                    else if (dsTAble.Tables[i].TableName.ToUpper() == "ROUTEOUTLETMASTER")
                                    {
                                        strSQL = "select count(*) from " + dsTAble.Tables[i].TableName + " where outletid ='" +
                                                 EscapeSqlValue(Request.QueryString["Id"].ToString()) + "'";
                                    }
                                    else
                                    {
                                        strSQL = "select count(*) from " + dsTAble.Tables[i].TableName + " where DistributorId ='" +
                                                 EscapeSqlValue(Request.QueryString["Id"].ToString()) + "' and groupid = '" + EscapeSqlValue(dsTAble.Tables[i].Rows[j]["GroupId"].ToString()) + "'";
                                    }
                                    myCommand.CommandText = strSQL;
                                    myCommand.CommandTimeout = 0;
                                    Object recordFound = myCommand.ExecuteScalar();
                                    // A null count leaves strCount empty, which takes the update
                                    // branch.
                                    if ((recordFound != null) && (recordFound != System.DBNull.Value))
                                    {
                                        strCount = recordFound.ToString();
                                    }
                                    strSQL = string.Empty;
                                    // No existing row means an insert from the insert lists;
                                    // otherwise the update uses sFrmCol with the same key as the
                                    // count.
                                    if (strCount == "0")
                                    {
                                        if (sCol != "")
                                        {
                                            strSQL = "Insert into " + dsTAble.Tables[i].TableName + " (" + sCol + ") Values(" + sval + ") ";
                                        }
                                    }
                                    else
                                    {
                                        if (sFrmCol != "")
                                        {
                                            if (dsTAble.Tables[i].TableName.ToUpper() == "USERREPORTINGAREA" ||
                                                dsTAble.Tables[i].TableName.ToUpper() == "ORGANIZATIONTREE")
                                            {
                                                strSQL = "Update " + dsTAble.Tables[i].TableName + " set " + sFrmCol + " where UserId='" + EscapeSqlValue(pUserId) + "'";
                                            }
                                            else if (dsTAble.Tables[i].TableName.ToUpper() == "ROUTEOUTLETMASTER")
                                            {
                                                strSQL = "Update " + dsTAble.Tables[i].TableName + " set " + sFrmCol +
                                                         " where outletid='" + EscapeSqlValue(Request.QueryString["Id"].ToString()) + "'";
                                            }
                                            else
                                            {
                                                strSQL = "Update " + dsTAble.Tables[i].TableName + " set " + sFrmCol + " where DistributorId='" + EscapeSqlValue(Request.QueryString["Id"].ToString()) + "' and groupid = '" + EscapeSqlValue(dsTAble.Tables[i].Rows[j]["GroupId"].ToString()) + "'";
                                            }
                                        }
                                    }
                                }
                                else if (sFrmCol != "")
                                {
                                    // The user master is keyed by the user id read from
                                    // DISTRIBUTORMASTER; every other master is keyed by the
                                    // query-string Id.
                                    if (dsTAble.Tables[i].TableName.ToUpper() == "USERMASTER")
                                    {
                                        strSQL = "Update " + dsTAble.Tables[i].TableName + " set " + sFrmCol + " where Id='" + pUserId + "'";
                                    }
                                    else
                                    {
                                        strSQL = "Update " + dsTAble.Tables[i].TableName + " set " + sFrmCol + " where Id='" + EscapeSqlValue(Request.QueryString["Id"].ToString()) + "'";
                                    }
                                }

                            }
                            else if (sCol != "")
                            {
                                strSQL = "Insert into " + dsTAble.Tables[i].TableName + " (" + sCol + ") Values(" + sval + ") ";
                            }

                            // Tables whose lists came out empty produce no statement and no log
                            // line.
                            if (strSQL != "")
                            {
                                //save changes to db
                                myCommand.CommandText = strSQL;
                                myCommand.CommandTimeout = 0;
                                myCommand.ExecuteNonQuery();

                                // The audit line lists column : value pairs and runs on the same
                                // command, so it is committed or rolled back with its statement.
                                if (sLogVal != "")
                                {
                                    sLogVal = "Insert " + dsTAble.Tables[i].TableName + " through DistributorDetails page with values," + sLogVal;

                                    strSQL = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID +
                                             "','" + (string)Session["UserId"] + "','" + EscapeSqlValue(sLogVal) + "',convert(varchar,getdate(),120))";
                                    myCommand.CommandText = strSQL;
                                    myCommand.ExecuteNonQuery();

                                }
                                strSQL = string.Empty;
                            }
                        }
                    }
                    // The commit comes before the audit helper and the Pdistributor write below,
                    // so neither of them runs inside this transaction.
                    myTrans.Commit();
                    if (myConnection.State == ConnectionState.Open)
                    {
                        myConnection.Close();
                    }

                    SelsalixAuditLogEntry(dtMasterInfo, pDistributorId, "");

                    #endregion
                    #region Update Pdistributor table
                    strSQL = string.Empty;
                    //to form syntex
                    for (int i = 0; i < dtPdistributor.Columns.Count; i++)
                        {
                            // Pdistributor columns already in PSCol from the audit-column step are
                            // skipped. The check looks for name + "," because PSCol still ends in
                            // a comma here. Non-empty values go into both lists; blank ones go
                            // only into the insert lists, and only when MasterColumnWithBlankValue
                            // names them.
                            if (!(PSCol.Contains(dtPdistributor.Columns[i].ColumnName + ",")))
                            {
                                if  (dtPdistributor.Rows[0][i].ToString() != "")
                                {
                                    PSCol = PSCol + dtPdistributor.Columns[i].ColumnName + ",";
                                    PSVal = PSVal + "'" + EscapeSqlValue(dtPdistributor.Rows[0][i].ToString()) + "',";
                                    PSFrmCol = PSFrmCol + dtPdistributor.Columns[i].ColumnName + " = '" + EscapeSqlValue(dtPdistributor.Rows[0][i].ToString()) + "',";
                                }
                                else
                                {
                                    strSQL = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                                    string sSetting = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSQL);
                                    sSetting = sSetting.ToUpper();
                                    if (!sSetting.StartsWith(","))
                                    {
                                        sSetting = "," + sSetting;
                                    }
                                    if (!sSetting.EndsWith(","))
                                    {
                                        sSetting = sSetting + ",";
                                    }
                                    if (sSetting.Contains("," + dtPdistributor.Columns[i].ColumnName.ToUpper() + ","))
                                    {
                                        PSCol = PSCol + dtPdistributor.Columns[i].ColumnName + ",";
                                        PSVal = PSVal + "'" + dtPdistributor.Rows[0][i].ToString() + "',";
                                    }
                                }
                            }
                        }
                        if (PSCol.Length > 0)
                        {
                            PSCol = PSCol.Substring(0, PSCol.Length - 1);
                        }
                        if (PSVal.Length > 0)
                        {
                            PSVal = PSVal.Substring(0, PSVal.Length - 1);
                        }
                        if (PSFrmCol.Length > 0)
                        {
                            PSFrmCol = PSFrmCol.Substring(0, PSFrmCol.Length - 1);
                        }


                        // On an edit, Pdistributor is updated by DISTRIBUTORID; for a new
                        // distributor, one row is inserted.
                        if (Request.QueryString["Id"] != "")
                        {
                            if (PSFrmCol != "")
                            {
                                strSQL = "Update Pdistributor set " + PSFrmCol + " where DISTRIBUTORID='" + EscapeSqlValue(Request.QueryString["Id"].ToString()) + "'";
                            }
                        }
                        else if (PSCol != "")
                        {
                            strSQL = "Insert into Pdistributor (" + PSCol + ") Values(" + PSVal + ") ";
                        }

                        if (strSQL != "")
                        {
                            //save changes to db
                            bool bhkl = dmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSQL);

                            // dmGen.ExecuteSQLQuery runs on its own connection after the commit. A
                            // false result leaves the master changes saved; it is logged and shown
                            // to the user, and the method still returns true.
                            if (bhkl == false)
                            {
                                exp.WriteToLog("DistributorDetails ASPX.CS, UpdateMaster function.", "Error while updating posted master pdistributor.");
                                lblErrorMsg.Text = "Error while updating posted data,please contact admin.";
                            }
                    } 
                    #endregion
                }
                else
                {
                    // Reached when no level-7 area is found under the chosen area; nothing has
                    // been written by this point.
                    lblErrorMsg.Text = "Selected area does not have root level area";
                    flag = false;
                }
            }
            else
            {
                // Reached when dtMasterInfo is missing from ViewState; nothing is saved and flag
                // stays true.
                lblErrorMsg.Text = "Error while updating data,please contact admin.";
            }

        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistributorDetails ASPX.CS, UpdateMaster function", ex.ToString());
            // strSQL holds the last SQL text assigned before the failure, which is logged beside
            // the exception.
            exp.WriteToLog("DistributorDetails ASPX.CS, UpdateMaster function", strSQL);
            flag = false;
            // Rolls back only when the transaction was begun; the reads done before that point
            // have nothing to undo.
            if (myTrans != null)
            {
                myTrans.Rollback();
            } 
            lblErrorMsg.Text = "Error while updating data,please contact admin.";
        }
        return flag;
    }
    #endregion
}
}

/*
 * Creates or edits a distributor inside one ODBC transaction, and separately runs caller-supplied
 * SELECT text into a DataSet. Update writes UserMaster, DISTRIBUTORMaster and DISTRIBUTORDETAILS
 * rows, then a flattened PDISTRIBUTOR row that also holds the branch, area, group, type, district
 * and state names looked up along the way. When Flag is '0' it first allocates new ids, reads
 * default sub-group codes and the UNK settings, and creates a placeholder customer and product
 * through CustomerClass and ItemClass before the user and distributor inserts. The transaction is
 * kept in the dmlTran field so the catch blocks can roll it back. Session keys record how far the
 * work got and the new distributor id. SetParameters binds values by position, so each value list
 * must follow the order of its ? markers.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Collections.Generic;

public class DistributorClass
{
    /// <summary>
    /// Transaction opened by Update and handed to the placeholder customer and product calls; the
    /// catch blocks use it for rollback.
    /// </summary>
    OdbcTransaction dmlTran;
    /// <summary>
    /// Logger used by both catch blocks in Update and by Search.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// Used only on the create path, to add the placeholder customer that the new distributor row
    /// points at.
    /// </summary>
    CustomerClass Cust = new CustomerClass();
    /// <summary>
    /// Used only on the create path, to add the placeholder product that the new distributor row
    /// points at.
    /// </summary>
    ItemClass ItemDtls = new ItemClass();
	public DistributorClass()
	{
		
	}

    /// <summary>
    /// Binds values to the positional ? markers, so the order of values must match the order of
    /// markers in the SQL text. The command object is reused for every statement in Update, so the
    /// old parameters are cleared first. Each value is sent as text: null becomes an empty string,
    /// and a bool becomes "True" or "False".
    /// </summary>
    private static void SetParameters(OdbcCommand command, params object[] values)
    {
        command.Parameters.Clear();
        foreach (object value in values)
        {
            command.Parameters.AddWithValue("?", value == null ? string.Empty : value.ToString());
        }
    }

    // To Implement Update
    public void Update(string ConnectionString, string mId, string uid, string Name, string Addrees, string Pin, string Phone, string Fax, string Login, string Password, string Email, string ContactPerson, string Alias, string ERPCode, char Transfer, string Branch, string Area, char Flag,bool loginStatus,bool IsActive, string DistributorGroupId, bool UPC, bool UFV,string strStockNorm, bool IsValidated, string ValidatedFromDate, bool IsDiffImport, string DistributorTypeId, string Mdmid)
    {
        // The ErrorPosition key is overwritten after each step, so after a failure it holds the
        // last step that finished.
        HttpContext.Current.Session["ErrorLocation"] = "DistributorClass Class, Update Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
        GenClass g=new GenClass();
        OdbcConnection myConnection = new OdbcConnection();
        OdbcCommand myCommand = new OdbcCommand();
        string cmdText, DistId = "0", CustomerATRangeFrom, CustomerStockRangeFrom, CS = "", CSG = "", CG = "", LT = "", OTZ = "", CustomerSegmentId = "", CustomerSubSegmentId = "", UNKRouteId = "";
        string BR = "", FL = "", SZ = "", IT = "", IC = "", IGRP = "", IsGRP = "";
        string tmpCustId = "", tmpItemId = "";
        OdbcDataReader tmpReader;
        string strVolumeId, strBPCId, strSBPCId, strRAId, strRQId;
        DistId = "0";
        string strArea, strDistrict, strState; string strAreaAlias;
        strArea = ""; string strBranch; string strBranchAlias;
        strDistrict = ""; strState = "";
        strBranch = ""; strBranchAlias = "";
        strArea = ""; strAreaAlias = "";
        string strDistrictLevel = "", strDistrictId = "", strStateId = "", strStateName = "";
        string DistributorGroup = string.Empty;
        string DistributorGroupAlias = string.Empty;
        string DistributorTypeName = string.Empty;
        string DistributorTypeAlias = string.Empty;
        try
        {
            myConnection.ConnectionString = ConnectionString;
            myConnection.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Open";
            // The transaction is bound to the shared command, so every statement run through
            // myCommand belongs to it.
            dmlTran=myConnection.BeginTransaction();
            myCommand .Connection=myConnection;
            myCommand.Transaction = dmlTran;
            HttpContext.Current.Session["ErrorPosition"] = "After BeginTransaction";
            
            // On the edit path mId is the existing distributor id. On the create path it is
            // replaced below.
            DistId = mId;
            // An empty stock norm is stored as "1", both in DISTRIBUTORMaster and in PDISTRIBUTOR.
            if (strStockNorm == "")
            {
                strStockNorm = "1";
            }
            if (Flag == '0')
            {
                // mId is reused for three new ids: first the distributor, then the customer, then
                // the item. DistId, tmpCustId and tmpItemId keep each value before mId is
                // overwritten. Each id comes from GetNextID and is widened by FillZero to 15.
                int tupleid = g.GetNextID(ConnectionString, "DistributorMaster", "Id");
                mId = g.FillZero(tupleid, 15);
                DistId = mId;
                HttpContext.Current.Session["ErrorPosition"] = "Inside If True condition";
                // This uid goes to the placeholder customer. The distributor's own user gets the
                // next number further down.
                int tmpuid = g.GetNextID(ConnectionString, "UserMaster", "Id");
                uid = g.FillZero(tmpuid, 15);
                tupleid = g.GetNextID(ConnectionString, "CustomerMaster", "Id");
                mId = g.FillZero(tupleid, 15);
                tmpCustId = mId;
                // Unknown Customer saved here
                myCommand.CommandText = "SELECT ID FROM SUBGROUPMASTER WHERE GROUPID ='CUSTOMERCLASS' AND ISDEFAULT ='1' ";
                tmpReader = myCommand.ExecuteReader();
                while (tmpReader.Read())
                {
                    CS = tmpReader["ID"].ToString();
                }
                tmpReader.Close();
                myCommand.CommandText = "SELECT ID FROM SUBGROUPMASTER WHERE GROUPID ='CUSTOMERCLASS2' AND ISDEFAULT ='1' ";
                tmpReader = myCommand.ExecuteReader();
                while (tmpReader.Read())
                {
                    CSG = tmpReader["ID"].ToString();
                }
                tmpReader.Close();
                myCommand.CommandText = "SELECT ID FROM SUBGROUPMASTER WHERE GROUPID ='CUSTOMERGROUP' AND ISDEFAULT ='1' ";
                tmpReader = myCommand.ExecuteReader();
                while (tmpReader.Read())
                {
                    CG = tmpReader["ID"].ToString();
                }
                tmpReader.Close();
                myCommand.CommandText = "SELECT ID FROM SUBGROUPMASTER WHERE GROUPID ='LICENCETYPE' AND ISDEFAULT ='1' ";
                tmpReader = myCommand.ExecuteReader();
                while (tmpReader.Read())
                {
                    LT = tmpReader["ID"].ToString();
                }
                tmpReader.Close();
                myCommand.CommandText = "SELECT ID FROM SUBGROUPMASTER WHERE GROUPID ='OCTROIZONE' AND ISDEFAULT ='1' ";
                tmpReader = myCommand.ExecuteReader();
                while (tmpReader.Read())
                {
                    OTZ = tmpReader["ID"].ToString();
                }
                tmpReader.Close();
                myCommand.CommandText = "SELECT ID FROM SUBGROUPMASTER WHERE GROUPID ='CUSTOMERSEGMENT' AND ISDEFAULT ='1' ";
                tmpReader = myCommand.ExecuteReader();
                while (tmpReader.Read())
                {
                    CustomerSegmentId = tmpReader["ID"].ToString();
                }
                tmpReader.Close();
                myCommand.CommandText = "SELECT ID FROM SUBGROUPMASTER WHERE GROUPID ='CUSTOMERSUBSEGMENT' AND ISDEFAULT ='1' ";
                tmpReader = myCommand.ExecuteReader();
                while (tmpReader.Read())
                {
                    CustomerSubSegmentId = tmpReader["ID"].ToString();
                }
                tmpReader.Close();

                // UNKRouteId stays empty when the UNKROUTE setting is missing or blank.
                object unkroute = g.ReturnScaler(ConnectionString, "SELECT Name FROM SETTINGS WHERE ID ='UNKROUTE'");
                if (unkroute != null && unkroute.ToString() != "")
                {
                    UNKRouteId = unkroute.ToString();
                }
               
                CustomerATRangeFrom = "0";
                CustomerStockRangeFrom = "";
                string cName = "NEWPARTY_" + Alias;
                // The placeholder customer is named "NEWPARTY_" plus the alias and gets the ERP
                // code "UNK" plus ERPCode. With alias "ABC" and ERP code "D01" that gives
                // "NEWPARTY_ABC" and "UNKD01". The open transaction is passed along with it.
                Cust.UpdateNewParty(ConfigurationSettings.AppSettings["ConnectionString"], tmpCustId, uid, "NEWPARTY_" + Alias, Addrees, Pin, Phone, Fax, Email, ContactPerson, CustomerATRangeFrom.ToString(), Transfer, Branch, Area, CS.Trim(), CSG.Trim(), CG.Trim(), LT.Trim(), Flag, OTZ.Trim(), CustomerSegmentId.Trim(), CustomerSubSegmentId.Trim(), loginStatus, CustomerStockRangeFrom.ToString(), "", cName.ToString(), "UNK"+ERPCode, IsActive, dmlTran, IsDiffImport, false, "0", UNKRouteId, Mdmid);
                // To Add Unknown item for DML File
                tupleid = g.GetNextID(ConnectionString, "ItemMaster", "Id");
                mId = g.FillZero(tupleid, 15);
                tmpItemId = mId;

                myCommand.CommandText = "SELECT ID FROM SUBGROUPMASTER WHERE GROUPID ='BRAND' AND ISDEFAULT ='1' ";
                tmpReader = myCommand.ExecuteReader();
                while (tmpReader.Read())
                {
                    BR = tmpReader["ID"].ToString();
                }
                tmpReader.Close();
                myCommand.CommandText = "SELECT ID FROM SUBGROUPMASTER WHERE GROUPID ='FLAVOUR' AND ISDEFAULT ='1' ";
                tmpReader = myCommand.ExecuteReader();
                while (tmpReader.Read())
                {
                    FL = tmpReader["ID"].ToString();
                }
                tmpReader.Close();
                myCommand.CommandText = "SELECT ID FROM SUBGROUPMASTER WHERE GROUPID ='ITEMSIZE' AND ISDEFAULT ='1' ";
                tmpReader = myCommand.ExecuteReader();
                while (tmpReader.Read())
                {
                    SZ = tmpReader["ID"].ToString();
                }
                tmpReader.Close();
                myCommand.CommandText = "SELECT ID FROM SUBGROUPMASTER WHERE GROUPID ='ITEMTYPE' AND ISDEFAULT ='1' ";
                tmpReader = myCommand.ExecuteReader();
                while (tmpReader.Read())
                {
                    IT = tmpReader["ID"].ToString();
                }
                tmpReader.Close();
                myCommand.CommandText = "SELECT ID FROM SUBGROUPMASTER WHERE GROUPID ='ITEMCLASS' AND ISDEFAULT ='1' ";
                tmpReader = myCommand.ExecuteReader();
                while (tmpReader.Read())
                {
                    IC = tmpReader["ID"].ToString();
                }
                tmpReader.Close();
                myCommand.CommandText = "SELECT ID FROM SUBGROUPMASTER WHERE GROUPID ='ITEMGROUP' AND ISDEFAULT ='1' ";
                tmpReader = myCommand.ExecuteReader();
                while (tmpReader.Read())
                {
                    IGRP = tmpReader["ID"].ToString();
                }
                tmpReader.Close();
                myCommand.CommandText = "SELECT ID FROM SUBGROUPMASTER WHERE GROUPID ='ITEMSUBGROUP' AND ISDEFAULT ='1' ";
                tmpReader = myCommand.ExecuteReader();
                while (tmpReader.Read())
                {
                    IsGRP = tmpReader["ID"].ToString();
                }
                tmpReader.Close();
                strVolumeId = "";
                strBPCId = "";
                strSBPCId = "";
                // strRAId starts at "0" and keeps that value only if no UNKRATEAPPLICABLE setting
                // row is found. The other UNK values fall back to empty strings.
                strRAId = "0";
                strRQId = "";
                string strVIMethod="0";
                
                
                string strUnit, strUnitId, strUnknownConv;
                strUnit = ""; strUnitId = ""; strUnknownConv = "0";
                string stTrade = "1";
                string strCForml = "0";
                string strSForml = "0";
                string strCValue = "0";
                string strSValue = "0";

                myCommand.CommandText = "select Name from settings where Id = 'UNKVOLUME'";
                tmpReader = myCommand.ExecuteReader();
                while (tmpReader.Read())
                {
                    strVolumeId = tmpReader["Name"].ToString();
                }
                tmpReader.Close();
                myCommand.CommandText = "select Name from settings where Id = 'UNKBPC'";
                tmpReader = myCommand.ExecuteReader();
                while (tmpReader.Read())
                {
                    strBPCId = tmpReader["Name"].ToString();
                }
                tmpReader.Close();
                myCommand.CommandText = "select Name from settings where Id = 'UNKSCHEMEBPC'";
                tmpReader = myCommand.ExecuteReader();
                while (tmpReader.Read())
                {
                    strSBPCId = tmpReader["Name"].ToString();
                }
                tmpReader.Close();
                myCommand.CommandText = "select Name from settings where Id = 'UNKRATEAPPLICABLE'";
                tmpReader = myCommand.ExecuteReader();
                while (tmpReader.Read())
                {
                    strRAId = tmpReader["Name"].ToString();
                }
                tmpReader.Close();
                myCommand.CommandText = "select Name from settings where Id = 'UNKREPORTINGQTY'";
                tmpReader = myCommand.ExecuteReader();
                while (tmpReader.Read())
                {
                    strRQId = tmpReader["Name"].ToString();
                }
                tmpReader.Close();

                // The base unit is the UOM row with convtobase '1'. If several rows match, the
                // last one read wins.
                myCommand.CommandText = "select ID,UOMDescription from UOMMaster where convtobase ='1'";
                tmpReader = myCommand.ExecuteReader();
                while (tmpReader.Read())
                {
                    strUnitId = tmpReader["ID"].ToString();
                    strUnit = tmpReader["UOMDescription"].ToString();
                }
                tmpReader.Close();

                // Conversion list for the placeholder product. The first entry is "1," plus the
                // UNKBPC value, and each further entry is "<index>,1".
                var ItemUOMconv = new List<string>();
                  DataSet uomdt;
            uomdt = g.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select * from UOMMaster where formula is null order by id");
            string sConv;
            sConv ="";
            sConv ="1," + strBPCId;
            ItemUOMconv.Add(sConv);
            // The loop starts at 2 and stops before the row count of UOMs without a formula. With
            // 4 such rows it adds "2,1" and "3,1", giving 3 entries. With 2 or fewer rows only the
            // first entry exists.
            for (int i = 2; i < uomdt.Tables[0].Rows.Count; i++)
            {

                sConv = i.ToString() + ",1";
                ItemUOMconv.Add(sConv);

            }

                // The placeholder product is named "NEWPRODUCT_" plus the trimmed alias and uses
                // the trimmed alias as its own alias. It is written under the same transaction.
                ItemDtls.UpdateNewProduct(ConfigurationSettings.AppSettings["ConnectionString"], tmpItemId, "NEWPRODUCT_" + Alias.Trim(), strVolumeId, strBPCId, Alias.Trim(), "", BR, FL, SZ, IT, IC, IGRP, IsGRP, Flag, strSBPCId, strRAId, IsActive, ERPCode, false, dmlTran, IsDiffImport, strRQId.ToString(), strStockNorm, strVIMethod, strCForml, strSForml, strCValue, strSValue, stTrade.ToString(), false, strUnitId, strUnit, ItemUOMconv, strUnknownConv.ToString(), null, "1");

                // The distributor's user id is the number after the one used for the placeholder
                // customer. For example, "000000000000012" is parsed to 12, incremented to 13 and
                // refilled to 15 characters.
                tmpuid = Convert.ToInt32(uid) + 1;
                uid = g.FillZero(tmpuid, 15);
                Boolean BlankERPCode = false;
                myCommand.CommandText = "select Name from settings where Id = 'BlankERPCode'";
                tmpReader = myCommand.ExecuteReader();
                while (tmpReader.Read())
                {
                    BlankERPCode = Convert.ToBoolean(tmpReader["Name"]);
                }
                tmpReader.Close();

                // The positional insert relies on UserMaster's column order. The ninth column is
                // fixed at '3', the fifteenth is blank, and the last is the current date. The 13
                // values must follow the markers in order.
                cmdText = "Insert Into UserMaster Values (?,?,?,?,?,?,?,?,'3',?,?,?,?,?,'',?,getdate())";
            myCommand.CommandText = cmdText;
            SetParameters(myCommand, uid, Name.Trim(), Addrees, Pin, Phone, Fax, Login, Password, Email.Trim(), Branch.Trim(), loginStatus, Area.Trim(), ERPCode.Trim(), IsActive);
            myCommand.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For UserMaster Insert";
            // The new distributor row links its own user (uid), the placeholder customer
            // (tmpCustId) and the placeholder item (tmpItemId). The order of the values must match
            // the table's column order.
            cmdText = "Insert Into DISTRIBUTORMaster Values(?,?,?,?,'','',?,?,?,?,?,?,?,getdate(),NULL,?)";
            myCommand.CommandText = cmdText;
            SetParameters(myCommand, DistId, Alias.Trim(), ContactPerson.Trim(), uid, tmpCustId, tmpItemId, UPC, UFV, strStockNorm, IsValidated, ValidatedFromDate, Mdmid);
            myCommand.ExecuteNonQuery();
            // The new id is exposed through the session only once both inserts have run. If
            // anything later fails on the create path, the catch blocks blank it again.
            HttpContext.Current.Session["DistributorId"] = DistId;
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For DISTRIBUTORMaster Insert";

              }
              else
              {
                  // "(CLOSED)" is eight characters long, so the last eight characters are dropped.
                  // For example, "ABC TRADERS(CLOSED)" becomes "ABC TRADERS" before it is saved.
                  if (Name.Contains("(CLOSED)"))
                  {
                      Name = Name.Substring(0, Name.Length - 8);
                  }

                  HttpContext.Current.Session["ErrorPosition"] = "Inside If False condition";
                  // On edit the trimmed fields and LASTEDITDATE are updated for the user row given
                  // by uid.
                  cmdText = "UPDATE UserMaster Set Name=?,Address= ?,Pin=?,TelePhone=?,Fax= ?,Login=?,Password=?,EmailId=?,BranchId=?,AreaId=?, ERPCode = ?,IsActive = ?,LASTEDITDATE=getdate() where id=?";
                myCommand.CommandText = cmdText;
                SetParameters(myCommand, Name.Trim(), Addrees.Trim(), Pin.Trim(), Phone.Trim(), Fax.Trim(), Login.Trim(), Password.Trim(), Email.Trim(), Branch.Trim(), Area.Trim(), ERPCode.Trim(), IsActive, uid);
                myCommand.ExecuteNonQuery();
                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For UserMaster UPDATE";

                // On edit the distributor's Name is not changed here. It is kept in UserMaster and
                // PDISTRIBUTOR.
                cmdText = "UPDATE DISTRIBUTORMaster Set ContactPerson=?, Alias=?, UPCFromTextFile=?, UnitFromVolume=?, StockNorm=?, IsValidated = ?, ValidatedFromDate=?,LASTEDITDATE=getdate() where id=?";
                myCommand.CommandText = cmdText;
                SetParameters(myCommand, ContactPerson.Trim(), Alias.Trim(), UPC, UFV, strStockNorm, IsValidated, ValidatedFromDate, DistId);
                myCommand.ExecuteNonQuery();
                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For DISTRIBUTORMaster UPDATE";
            }
               
            
            // Detail rows are rebuilt rather than patched. All rows for the distributor are
            // deleted, then BRANCH and AREA are inserted, and DISTRIBUTORGROUP and DISTRIBUTORTYPE
            // are inserted only when chosen. This leaves exactly the current selections on both
            // paths.
            cmdText = "DELETE FROM DISTRIBUTORDETAILS WHERE DistributorId=?";
            myCommand.CommandText = cmdText;
            SetParameters(myCommand, DistId);
            myCommand.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For DISTRIBUTORDETAILS DELETE For Particular Distributor";
            cmdText = "Insert Into DISTRIBUTORDETAILS Values(?,'BRANCH',?)";
            myCommand.CommandText = cmdText;
            SetParameters(myCommand, DistId, Branch.Trim());
            myCommand.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For DISTRIBUTORDETAILS Insert BRANCH";
            // The branch name and alias are fetched for the PDISTRIBUTOR columns. Both stay empty
            // if the branch id has no SUBGROUPMASTER row.
            myCommand.CommandText = "SELECT Name, Alias FROM SUBGROUPMASTER WHERE ID=? ";
            SetParameters(myCommand, Branch.Trim());
            tmpReader = myCommand.ExecuteReader();
            while (tmpReader.Read())
            {
                strBranch = tmpReader["Name"].ToString();
                strBranchAlias = tmpReader["Alias"].ToString();
            }
            tmpReader.Close();
            cmdText = "Insert Into DISTRIBUTORDETAILS Values(?,'AREA',?)";
            myCommand.CommandText = cmdText;
            SetParameters(myCommand, DistId, Area.Trim());
            myCommand.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For DISTRIBUTORDETAILS Insert AREA";
            // "Select Group" is the value meaning no group was chosen. No detail row is added, and
            // later the id is blanked so PDISTRIBUTOR stores empty group fields.
            if (DistributorGroupId != "Select Group")
            {
                cmdText = "Insert Into DISTRIBUTORDETAILS Values(?,'DISTRIBUTORGROUP',?)";
                myCommand.CommandText = cmdText;
                SetParameters(myCommand, DistId, DistributorGroupId.Trim());
                myCommand.ExecuteNonQuery();
                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For DISTRIBUTORDETAILS Insert DISTRIBUTORGROUP";
            }

            // "Select Type" plays the same role for the distributor type. No detail row is added,
            // and the id is blanked later.
            if (DistributorTypeId != "Select Type")
            {
                cmdText = "Insert Into DISTRIBUTORDETAILS Values(?,'DISTRIBUTORTYPE',?)";
                myCommand.CommandText = cmdText;
                SetParameters(myCommand, DistId, DistributorTypeId.Trim());
                myCommand.ExecuteNonQuery();
                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For DISTRIBUTORDETAILS Insert DISTRIBUTORTYPE";
            }

            myCommand.CommandText = "SELECT Name, Alias FROM SUBGROUPMASTER WHERE ID=? ";
            SetParameters(myCommand, Area.Trim());
            tmpReader = myCommand.ExecuteReader();
            while (tmpReader.Read())
            {
                strArea = tmpReader["Name"].ToString();
                strAreaAlias = tmpReader["Alias"].ToString();
            }
            tmpReader.Close();
            // Builds a WHERE condition as text, one per matching area level. For area "A01" at
            // level "TALUKA" the result is AREALEVELMASTER.TALUKAID='A01'. If several levels
            // match, only the last row's condition is kept.
            cmdText = "select distinct 'AREALEVELMASTER.' + levelname + 'ID=''' + ? + '''' as DISTRICT from areatree,AreaLevelSequence where areatree.AreaId = ? and areatree.LevelId = AreaLevelSequence.LevelId ";
                myCommand.CommandText = cmdText;
            SetParameters(myCommand, Area.Trim(), Area.Trim());
            tmpReader = myCommand.ExecuteReader();
            while (tmpReader.Read())
            {
                strDistrict = tmpReader["DISTRICT"].ToString();
            }
            tmpReader.Close();
            // Drops the two area parameters so the parameterless queries that follow run with an
            // empty collection.
            myCommand.Parameters.Clear();

            // The SETTINGS rows pdistributorstate and pdistributordistrict pick, by sequence
            // number, which area level names act as state and district.
            myCommand.CommandText = "select LevelName from arealevelsequence,settings where settings.Id = 'pdistributorstate' and SETTINGS.Name = SeqNo";
            tmpReader = myCommand.ExecuteReader();
            while (tmpReader.Read())
            {
                strState = tmpReader["LevelName"].ToString();
            }
            tmpReader.Close();

            myCommand.CommandText = "select LevelName from arealevelsequence,settings where settings.Id = 'pdistributordistrict' and SETTINGS.Name = SeqNo";
            tmpReader = myCommand.ExecuteReader();
            while (tmpReader.Read())
            {
                strDistrictLevel = tmpReader["LevelName"].ToString();
            }
            tmpReader.Close();

            // If no state level is configured, the level with seqNo 4 is used instead.
            if (strState == string.Empty)
            {
                myCommand.CommandText = "select LevelName from arealevelsequence where seqNo='4'";
                tmpReader = myCommand.ExecuteReader();
                while (tmpReader.Read())
                {
                    strState = tmpReader["LevelName"].ToString();
                }
                tmpReader.Close(); 
            }
            // If no district level is configured, the level with seqNo 5 is used instead.
            if (strDistrictLevel == string.Empty)
            {
                myCommand.CommandText = "select LevelName from arealevelsequence where seqNo='5'";
                tmpReader = myCommand.ExecuteReader();
                while (tmpReader.Read())
                {
                    strDistrictLevel = tmpReader["LevelName"].ToString();
                }
                tmpReader.Close();
            }

            // Column names come from the level names. With district level "DISTRICT" and state
            // level "STATE", the query selects DISTRICTID, DISTRICT, STATEID and STATE, filtered
            // by the condition built above. When no condition was built, "1=0" returns no row, so
            // every district and state value stays empty.
            cmdText = "SELECT TOP 1 " + strDistrictLevel + "ID AS DISTRICTID, " + strDistrictLevel + " AS DISTRICT, " + strState + "ID AS STATEID, " + strState + " AS STATE FROM AreaLevelMaster WHERE " + (strDistrict == "" ? "1=0" : strDistrict);
            myCommand.CommandText = cmdText;
            tmpReader = myCommand.ExecuteReader();
            // Cleared so that, when no row comes back, PDISTRIBUTOR receives an empty district
            // rather than the filter text held in strDistrict until now.
            strDistrict = "";
            while (tmpReader.Read())
            {
                strDistrictId = tmpReader["DISTRICTID"].ToString();
                strDistrict = tmpReader["DISTRICT"].ToString();
                strStateId = tmpReader["STATEID"].ToString();
                strStateName = tmpReader["STATE"].ToString();
            }
            tmpReader.Close();


            if (DistributorGroupId != "Select Group")
            {
                // The group's name and alias are copied into PDISTRIBUTOR. Both stay empty if the
                // id has no SUBGROUPMASTER row.
                myCommand.CommandText = "SELECT Name, Alias FROM SUBGROUPMASTER WHERE ID=? ";
                SetParameters(myCommand, DistributorGroupId.Trim());
                tmpReader = myCommand.ExecuteReader();
                while (tmpReader.Read())
                {
                    DistributorGroup = tmpReader["Name"].ToString();
                    DistributorGroupAlias = tmpReader["Alias"].ToString();
                }
                tmpReader.Close();
            }
            else
            {
                // Replacing the placeholder with an empty string makes the PDISTRIBUTOR group id
                // empty, not the literal "Select Group".
                DistributorGroupId = "";
            }

            if (DistributorTypeId != "Select Type")
            {
                // The type's name and alias are looked up the same way as the group's, for the
                // PDISTRIBUTOR type columns.
                myCommand.CommandText = "SELECT Name, Alias FROM SUBGROUPMASTER WHERE ID=? ";
                SetParameters(myCommand, DistributorTypeId.Trim());
                tmpReader = myCommand.ExecuteReader();
                while (tmpReader.Read())
                {
                    DistributorTypeName = tmpReader["Name"].ToString();
                    DistributorTypeAlias = tmpReader["Alias"].ToString();
                }
                tmpReader.Close();
            }
            else
            {
                // The type placeholder is blanked the same way, so PDISTRIBUTOR stores an empty
                // type id.
                DistributorTypeId = "";
            }
            if (Flag == '0')
            {
                // The PDISTRIBUTOR insert is positional. The 31 values must follow the table's
                // column order, with the creation date and three NULL columns fixed in the SQL
                // text.
                cmdText = "Insert Into PDISTRIBUTOR Values(?,?,?,?,?,?,?,?,?,?,getdate(),?,?,?,?,NULL,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,NULL,NULL)";
                myCommand.CommandText = cmdText;
                SetParameters(myCommand, DistId, uid, Name.Trim(), Alias.Trim(), IsActive, UPC, UFV, strStockNorm, IsValidated, ValidatedFromDate, tmpCustId, tmpItemId, ERPCode.Trim(), Email.Trim(), Area.Trim(), Mdmid, strArea.ToString(), strAreaAlias.ToString(), Branch.Trim(), strBranch.ToString(), strBranchAlias.ToString(), DistributorGroupId.Trim(), DistributorGroup.Trim(), DistributorGroupAlias.Trim(), DistributorTypeId.Trim(), DistributorTypeName.Trim(), DistributorTypeAlias.Trim(), strDistrictId.ToString(), strDistrict.ToString(), strStateId.ToString(), strStateName.ToString());
                myCommand.ExecuteNonQuery();
                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For PDISTRIBUTOR Insert";
            }
            else
            {
                // The district and state column names are spliced in from the configured level
                // names. PDISTRIBUTOR must therefore have a column named after each level, plus
                // one with an "ID" suffix, for example DISTRICT and DISTRICTID.
                cmdText = "UPDATE PDISTRIBUTOR Set ERPCode=?,Distributor=?,DistributorAlias=?, MDMID=?, AREAID=?,AREA=?,AREAALIAS=?,BRANCHID=?,BRANCH=?,BRANCHALIAS=?," + strDistrictLevel + "ID=?," + strDistrictLevel + "=?," + strState + "ID=?," + strState + "=?,IsActive=?, UPCFromTextFile=?, UnitFromVolume=?, StockNorm=?,DistributorGroupId=?,DistributorGroup=?,DistributorGroupAlias=?,EmailId=?, IsValidated = ?, ValidatedFromDate=?,LASTEDITDATE=getdate(),DistributorTypeId=?,DistributorType=?,DistributorTypeAlias=? where DistributorId=? ";
                myCommand.CommandText = cmdText;
                SetParameters(myCommand, ERPCode.Trim(), Name.Trim(), Alias.Trim(), Mdmid, Area.Trim(), strArea.ToString(), strAreaAlias.ToString(), Branch.Trim(), strBranch.ToString(), strBranchAlias.ToString(), strDistrictId.ToString(), strDistrict.ToString(), strStateId.ToString(), strStateName.ToString(), IsActive, UPC, UFV, strStockNorm, DistributorGroupId.Trim(), DistributorGroup.Trim(), DistributorGroupAlias.Trim(), Email.Trim(), IsValidated, ValidatedFromDate, DistributorTypeId.Trim(), DistributorTypeName.Trim(), DistributorTypeAlias.Trim(), DistId);
                myCommand.ExecuteNonQuery();
                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For PDISTRIBUTOR Update";
            }
            
            // Nothing written above is permanent until this commit. The customer and product calls
            // were given the same transaction.
            dmlTran.Commit();
        }
        catch (OdbcException e)
        {
            // ODBC failures are logged, rolled back, and rethrown wrapped in a general creation
            // error that keeps the original as its inner exception.
            exp.WriteToLog("DistributorClass Class, Update Function", e.ToString());
          if (dmlTran != null)
            {
              dmlTran.Rollback();
              // Only the create path set the session id, so only that path clears it on failure.
              if (Flag=='0')
              {
                  HttpContext.Current.Session["DistributorId"] ="";
              }
            }          
            throw (new Exception("Error while creating Distributor.", e));
        }

        catch (Exception e)
        {
            // Any other failure gets the same logging, rollback and session reset. It is then
            // rethrown unchanged, keeping its original stack trace.
            exp.WriteToLog("DistributorClass Class, Update Function", e.ToString());
            if (dmlTran != null)
            {
                dmlTran.Rollback();
                if (Flag == '0')
                {
                    HttpContext.Current.Session["DistributorId"] = "";
                }
            } 
            throw;
        }
        finally
        {
            // The connection is closed on every exit, whether the work succeeded, rolled back or
            // threw.
            if (myConnection.State == System.Data.ConnectionState.Open)
            {
                myConnection.Close();
            }
        }        
    }
    
    // To Implement Search
    public DataSet Search(string ConnectionString, string tableName)
    {
        // Returns null when opening the connection raises an OdbcException. If the failure happens
        // during Fill, the DataSet created just before is returned with whatever it holds. Other
        // exception types are not caught and propagate to the caller.
        DataSet dt = null;
        OdbcConnection myConnection = new OdbcConnection(ConnectionString);
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "DistributorClass Class, Search Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            myConnection.Open();
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection Open";
            string cmdText;
            cmdText = tableName;
            dt = new DataSet();
            // A CommandTimeout of 0 removes the time limit, so a slow query waits as long as the
            // database takes.
            var da1 = new OdbcDataAdapter(cmdText, myConnection) { SelectCommand = { CommandTimeout = 0 } };
            da1.Fill(dt);
            HttpContext.Current.Session["ErrorPosition"] = "After Filling  DataSet";
            myConnection.Close();
        }
        catch (OdbcException e)
        {
            // ODBC errors are logged and swallowed, so callers must check the returned value.
            exp.WriteToLog("DistributorClass Class, Search Function", e.ToString());
        }
        finally
        {
            // The connection is already closed on success. This check covers the failure cases.
            if (myConnection.State == System.Data.ConnectionState.Open)
            {
                myConnection.Close();
            }
        }
        return dt;
    }
   
  }

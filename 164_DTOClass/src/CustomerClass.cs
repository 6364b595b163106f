/*
 * Creates and edits customer parties and sales schemes in an ODBC database by concatenating
 * argument values into SQL text. The customer methods insert (Flag '0') or update UserMaster and
 * CustomerMaster rows, then rebuild the CustomerDetails classification rows. They read each
 * classification's Name and Alias from SUBGROUPMASTER and write one wide PCUSTOMER row that
 * repeats those values; UpdateNewParty works in the caller's transaction and Update in its own.
 * The scheme methods write a SchemeMaster row plus SCHEMEDETAILS rows holding quoted,
 * comma-separated id lists, and UpdateSchemeSlab writes SchemeSlabs. Progress is recorded in the
 * Session keys ErrorLocation and ErrorPosition, so every call needs a live ASP.NET request.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Net.Mail;
using System.Web.Services;

/// <summary>
/// Summary description for CustomerClass
/// </summary>
public class CustomerClass
{
    /// <summary>
    /// Does no setup. The exp logger and cmGen fields come from their initializers, and each data
    /// method builds its own GenClass and ODBC objects. An instance therefore holds no connection
    /// between calls; MDMLocal is the only field whose value carries from one call to the next.
    /// </summary>
    public CustomerClass()
    {
    }
    /// <summary>
    /// Function to Update
    /// </summary>
    /// <param name="ConnectionString"></param>
    /// <param name="mId"></param>
    /// <param name="uid"></param>
    /// <param name="Name"></param>
    /// <param name="Addrees"></param>
    /// <param name="Pin"></param>
    /// <param name="Phone"></param>
    /// <param name="Fax"></param>
    /// <param name="Email"></param>
    /// <param name="ContactPerson"></param>
    /// <param name="LicNo"></param>
    /// <param name="Trasfer"></param>
    /// <param name="Branch"></param>
    /// <param name="Area"></param>
    /// <param name="CustClass"></param>
    /// <param name="CustClass2"></param>
    /// <param name="CustGrp"></param>
    /// <param name="LicType"></param>
    /// <param name="Flag"></param>

    private string MDMLocal = string.Empty;
    /// <summary>
    /// Writes one party inside the caller's open transaction. dmlTran must be non-null with a live
    /// connection, because every command runs on dmlTran.Connection; committing or rolling back
    /// stays with the caller. The Area argument is first replaced by a level-7 area code, and the
    /// ERP code may be blanked by the BlankERPCode setting. Apart from those two differences the
    /// steps match Update. Failures other than PCUSTOMER write errors are logged and rethrown
    /// wrapped, so the real cause sits in InnerException.
    /// </summary>
    public void UpdateNewParty(string ConnectionString, string mId, string uid, string Name, string Addrees, string Pin, string Phone, string Fax, string Email, string ContactPerson, string LicNo, Char Trasfer, string Branch, string Area, string CustClass, string CustClass2, string CustGrp, string LicType, Char Flag,string OctZone, string Segment, string SubSegment,bool loginStatus, string defaultDistributor, string groupFirmId, string groupFirmName,string ERPCode,bool IsActive,OdbcTransaction dmlTran,bool IsDiffImport, bool IsConSale, string strVisitFrequency, string strRoute, string strMdmId)
    {
        MDMLocal = strMdmId;
        // These Session writes act as breadcrumbs. ErrorLocation names the routine, and each later
        // ErrorPosition write overwrites the last step reached, so after a failure the session
        // shows how far the call got. HttpContext.Current is null outside a request thread, so
        // calling this method from a background thread fails on this first line.
        HttpContext.Current.Session["ErrorLocation"] = "CustomerClass Class, Update Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before Creating Objects";
        // This local hides the class field of the same name. The GenClass calls below
        // (ReturnScaler, GetNextID, FillZero) receive ConnectionString and are never handed
        // dmlTran.
        GenClass cmGen = new GenClass();
        OdbcConnection myConnection = new OdbcConnection();
        OdbcCommand myCommand = new OdbcCommand();
        HttpContext.Current.Session["ErrorPosition"] = "After Creating Objects";
        // One reader variable serves every lookup below. Each reader is closed before myCommand
        // runs again, because an ADO.NET command cannot execute while a reader it opened is still
        // open.
        OdbcDataReader vdr;
        string SQLString = "";
        // The Name/Alias and sequence locals start as empty strings. A lookup that finds no row
        // leaves them empty, and that empty text is what PCUSTOMER receives for the matching
        // columns.
        string NewStateName = "";
        string NewStateAlias = "";
        string NewAreaName = "";
        string NewAreaAlias = "";
        string NewCustClassName = "";
        string NewCustClassAlias = "";
        string NewCustClass2Name = "";
        string NewCustClass2Alias = "";
        string NewCustGrpName = "";
        string NewCustGrpAlias = "";
        string NewLicTypeName = "";
        string NewLicTypeAlias = "";
        string NewCustOctName = "";
        string NewCustOctAlias = "";
        string NewCustSegName = "";
        string NewCustSegAlias = "";
        string NewCustSubSegName = "";
        string NewCustSubSegAlias = "";
        string NewCustOctSeq = "";
        string NewCustOctAliasSeq = "";
        string NewCustClassSeq = "";
        string NewCustClassAliasSeq = "";
        // Defaults to ON and becomes OFF only when the licence type matches the OFFLICENCE setting
        // further down. The value is stored in PCUSTOMER's ONOFF column.
        string PartyOnOff = "ON";
        string RouteName = "";
        string PartyHistoryName = "";
        string ERPValue = "";
        int nID;
        // This is the length limit for the party name inside PartyHistoryName. Longer names are
        // shortened to 12 + 3 + 10 = 25 characters in the PartyHistoryName step.
        int arealen = 25;
        try
        {
            // Replaces the incoming Area with the first code returned by fnGetTreeAreaChildren at
            // arealevel 7. Every later use of Area refers to that node: the UserMaster AreaId, the
            // AREA detail row, the area lookup and PCUSTOMER. The query runs through
            // cmGen.ReturnScaler with ConnectionString, not on dmlTran. Because 'top 1' has no
            // ORDER BY, the database decides which child is picked when several match.
            Area = cmGen.ReturnScaler(ConnectionString, "select top 1 areacode from fnGetTreeAreaChildren('" + Area.Trim() + "') where convert(int,arealevel) = 7");
            HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";
            HttpContext.Current.Session["ErrorPosition"] = "After BeginTransaction";
            // The command borrows the caller's connection and transaction, so every statement here
            // becomes part of dmlTran. Nothing in this method commits, so the caller must commit
            // for the writes to persist.
            myCommand.Connection = dmlTran.Connection;
            myCommand.Transaction = dmlTran;

            //to check blank erp code allowed or not
            bool IsBlankError = false;

            // Reads the BlankERPCode flag. Convert.ToBoolean parses the Name text, so it must read
            // True or False in any case. Other text throws FormatException and a NULL throws
            // InvalidCastException; both end in the wrapped exception below. With several rows the
            // last one read wins. With no row, IsBlankError stays false and ERPCode is used as
            // given.
            myCommand.CommandText = "select Name from settings where Id = 'BlankERPCode'";
            vdr = myCommand.ExecuteReader();
            while (vdr.Read())
            {
                IsBlankError = Convert.ToBoolean(vdr["Name"]);
            }
            vdr.Close();

            // VisitFrequency goes into the PCUSTOMER insert without quotes. Empty text would leave
            // two commas side by side in the VALUES list, so defaulting it to 0 keeps that
            // statement well formed.
            if (string.IsNullOrEmpty(strVisitFrequency))
            {
                strVisitFrequency = "0";
            }



            // Flag '0' means a new party: both ids are generated here and the incoming uid and mId
            // are replaced. Any other character means edit. In that case uid and mId must already
            // identify existing rows, because the updates below match on them and change nothing
            // when no row matches.
            if (Flag == '0')
            {
                HttpContext.Current.Session["ErrorPosition"] = "Before GetNextID For NO 1";
                // Two ids come from GetNextID on UserMaster.Id and CustomerMaster.Id, each passed
                // through FillZero with width 15. uid becomes the UserMaster key and also fills
                // the two columns after Fax. mId keys CustomerMaster, CustomerDetails and
                // PCUSTOMER. Both GetNextID calls use ConnectionString rather than dmlTran.
                nID = cmGen.GetNextID(ConnectionString, "UserMaster", "Id");
                HttpContext.Current.Session["ErrorPosition"] = "After GetNextID";
                uid = (cmGen.FillZero(nID, 15));
                HttpContext.Current.Session["ErrorPosition"] = "After FillZero For UID";
                nID = cmGen.GetNextID(ConnectionString, "CustomerMaster", "Id");
                HttpContext.Current.Session["ErrorPosition"] = "After GetNextID NO 1";
                mId = (cmGen.FillZero(nID, 15));
                HttpContext.Current.Session["ErrorPosition"] = "After FillZero For MID";

                // When BlankERPCode is set, the new UserMaster row gets an empty ERP code;
                // otherwise ERPCode is stored as given. The edit branch writes ERPCode directly
                // and does not consult this setting.
                if (IsBlankError)
                {
                    ERPValue = "";
                }
                else
                {
                    ERPValue = ERPCode;
                }

                // This insert is positional, so the values must follow the UserMaster column order
                // exactly. The bools are concatenated through ToString, so loginStatus and
                // IsActive arrive as the text True or False; IsActive = true yields
                // ...'True',getdate()). The constant '4' and the empty string before IsActive fill
                // fixed columns. Name and Email are trimmed, while Addrees, Pin, Phone and Fax go
                // in untrimmed.
                SQLString = "Insert Into UserMaster Values ('" + uid + "','" + Name.Trim() + "','"
                    + Addrees + "','" + Pin + "','" + Phone + "','" + Fax + "','" + uid + "','" + uid + "'" +
                    ",'4','" + Email.Trim() + "','" + Branch.Trim() + "','" + loginStatus + "'," + "'" + Area.Trim() + "','" + ERPValue + "'," + "'',"
                    + "'" + IsActive + "',getdate())";



                myCommand.CommandText = SQLString;
                myCommand.ExecuteNonQuery();

                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For UserMaster Insert";

                // Writes the CustomerMaster row that links mId to uid. Trasfer is a char, so it
                // appears as a single character between quotes, and IsConSale becomes 'True' or
                // 'False'. The empty string and the two nulls fill columns this path leaves unset,
                // getdate() stamps the row, and strMdmId goes in last.
                SQLString = "Insert Into CustomerMaster Values('" + mId + "','" + ContactPerson.Trim() + "'," + "'" + uid + "'" + ",'" + Trasfer + "'," + "'','"
                    + LicNo.Trim() + "', '" + defaultDistributor + "','" + groupFirmId + "','" + IsConSale + "',null,null,getdate(),'" + strMdmId + "')";
                myCommand.CommandText = SQLString;
                myCommand.ExecuteNonQuery();

                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For CustomerMaster Insert";
            }
            else
            {
                // On edit, the UserMaster row is rewritten from the arguments and matched on uid.
                // Login is set to uid and Password to whatever PasswordPolicyHelper.MD5Hash
                // returns for uid. Each edit therefore sets login and password back to values
                // derived from the user id.
                SQLString = "UPDATE UserMaster Set Name='" + Name.Trim() + "',Address= '"
                    + Addrees.Trim() + "',Pin='" + Pin.Trim() + "',TelePhone='" + Phone.Trim() + "',Fax= '"
                    + Fax.Trim() + "',Login='" + uid + "',Password='" + PasswordPolicyCL.PasswordPolicyHelper.MD5Hash(uid) + "',EmailId='" + Email.Trim() + "',BranchId='"
                    + Branch.Trim() + "',AreaId='" + Area.Trim() + "', ERPCode = '" + ERPCode + "',IsActive='" + IsActive + "' where id='" + uid + "'";
                myCommand.CommandText = SQLString;
                myCommand.ExecuteNonQuery();

                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For UserMaster Update";

                // Updates the CustomerMaster fields these arguments carry and stamps LASTEDITDATE.
                // The MDM value written on insert is not touched here.
                SQLString = "UPDATE CustomerMaster Set ContactPerson='" + ContactPerson.Trim() + "',Transfer= '"
               + Trasfer + "', LicenceNo='" + LicNo.Trim() + "', DefaultDistributorId= '" + defaultDistributor + "', GroupFirmId = '" + groupFirmId + "', OnConsignmentSale = '" + IsConSale + "',LASTEDITDATE=getdate() where id='" + mId + "'";
                myCommand.CommandText = SQLString;
                myCommand.ExecuteNonQuery();

                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For CustomerMaster Update";

            }

            // Rebuilds the classification rows from scratch. Deleting every CustomerDetails row
            // for mId first stops repeated edits from piling up rows. The nine inserts that follow
            // give one row per kind, from BRANCH through CUSTOMERSUBSEGMENT. The sequence queries
            // further down join on these rows, so the rebuild must finish before them.
            SQLString = "DELETE FROM CustomerDetails WHERE CustomerId='" + mId + "'";

            myCommand.CommandText = SQLString;
            myCommand.ExecuteNonQuery();

            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For CustomerDetails DELETE";

            // Each detail row holds CustomerId, the kind and a SUBGROUPMASTER id. Here the kind is
            // BRANCH and the id is the trimmed Branch.
            SQLString = "Insert Into CustomerDetails Values('" + mId + "','BRANCH','" + Branch.Trim() + "')";
            myCommand.CommandText = SQLString;
            myCommand.ExecuteNonQuery();

            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For CustomerDetails Insert Branch";

            // Reads the branch's display Name and Alias into NewStateName and NewStateAlias, which
            // PCUSTOMER stores as BRANCH and BRANCHALIAS. The loop keeps the last row read, and an
            // unknown id leaves both empty.
            myCommand.CommandText = "SELECT Name, Alias FROM SUBGROUPMASTER WHERE ID='" + Branch.Trim() + "' ";
            vdr = myCommand.ExecuteReader();
            while (vdr.Read())
            {
                NewStateName = vdr["Name"].ToString();
                NewStateAlias = vdr["Alias"].ToString();
            }
            vdr.Close();

            SQLString = "Insert Into CustomerDetails Values('" + mId + "','AREA','" + Area.Trim() + "')";
            myCommand.CommandText = SQLString;
            myCommand.ExecuteNonQuery();

            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For CustomerDetails Insert Area";

            // Reads the area Name and Alias for PCUSTOMER. NewAreaName is also one part of
            // PartyHistoryName, so an unknown area leaves that part empty, as in
            // Name__TypeName_LicNo.
            myCommand.CommandText = "SELECT Name, Alias FROM SUBGROUPMASTER WHERE ID='" + Area.Trim() + "' ";
            vdr = myCommand.ExecuteReader();
            while (vdr.Read())
            {
                NewAreaName = vdr["Name"].ToString();
                NewAreaAlias = vdr["Alias"].ToString();
            }
            vdr.Close();

            SQLString = "Insert Into CustomerDetails Values('" + mId + "','CUSTOMERCLASS','" + CustClass.Trim() + "')";
            myCommand.CommandText = SQLString;
            myCommand.ExecuteNonQuery();

            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For CustomerDetails Insert CustomerClass";

            // Reads the customer class Name and Alias, stored as CUSTOMERCLASS and
            // CUSTOMERCLASSALIAS. The display-order label for this class is read separately
            // further down.
            myCommand.CommandText = "SELECT Name, Alias FROM SUBGROUPMASTER WHERE ID='" + CustClass.Trim() + "' ";
            vdr = myCommand.ExecuteReader();
            while (vdr.Read())
            {
                NewCustClassName = vdr["Name"].ToString();
                NewCustClassAlias = vdr["Alias"].ToString();
            }
            vdr.Close();

            SQLString = "Insert Into CustomerDetails Values('" + mId + "','CUSTOMERCLASS2','" + CustClass2.Trim() + "')";
            myCommand.CommandText = SQLString;
            myCommand.ExecuteNonQuery();

            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For CustomerDetails Insert CustomerClass";

            // The second class id works the same way and fills the CUSTOMERCLASS2 name and alias
            // columns.
            myCommand.CommandText = "SELECT Name, Alias FROM SUBGROUPMASTER WHERE ID='" + CustClass2.Trim() + "' ";
            vdr = myCommand.ExecuteReader();
            while (vdr.Read())
            {
                NewCustClass2Name = vdr["Name"].ToString();
                NewCustClass2Alias = vdr["Alias"].ToString();
            }
            vdr.Close();

            SQLString = "Insert Into CustomerDetails Values('" + mId + "','CUSTOMERGROUP','" + CustGrp.Trim() + "')";
            myCommand.CommandText = SQLString;
            myCommand.ExecuteNonQuery();

            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For CustomerDetails Insert CustomerGroup";

            // Reads the group Name and Alias, written to CUSTOMERGROUP and CUSTOMERGROUPALIAS.
            myCommand.CommandText = "SELECT Name, Alias FROM SUBGROUPMASTER WHERE ID='" + CustGrp.Trim() + "' ";
            vdr = myCommand.ExecuteReader();
            while (vdr.Read())
            {
                NewCustGrpName = vdr["Name"].ToString();
                NewCustGrpAlias = vdr["Alias"].ToString();
            }
            vdr.Close();

            SQLString = "Insert Into CustomerDetails Values('" + mId + "','LICENCETYPE','" + LicType.Trim() + "')";
            myCommand.CommandText = SQLString;
            myCommand.ExecuteNonQuery();

            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For CustomerDetails Insert LicenceType";

            // The licence type Name feeds PartyHistoryName. The OFFLICENCE check below matches the
            // raw LicType id, not this name.
            myCommand.CommandText = "SELECT Name, Alias FROM SUBGROUPMASTER WHERE ID='" + LicType.Trim() + "' ";
            vdr = myCommand.ExecuteReader();
            while (vdr.Read())
            {
                NewLicTypeName = vdr["Name"].ToString();
                NewLicTypeAlias = vdr["Alias"].ToString();
            }
            vdr.Close();

            SQLString = "Insert Into CustomerDetails Values('" + mId + "','OCTROIZONE','" + OctZone.Trim() + "')";
            myCommand.CommandText = SQLString;
            myCommand.ExecuteNonQuery();

            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For CustomerDetails Insert OctroiZone";

            // Reads the zone Name and Alias. The zone's display-order labels come from the two
            // sequence queries below, which need the OCTROIZONE detail row inserted just above.
            myCommand.CommandText = "SELECT Name, Alias FROM SUBGROUPMASTER WHERE ID='" + OctZone.Trim() + "' ";
            vdr = myCommand.ExecuteReader();
            while (vdr.Read())
            {
                NewCustOctName = vdr["Name"].ToString();
                NewCustOctAlias = vdr["Alias"].ToString();
            }
            vdr.Close();

            SQLString = "Insert Into CustomerDetails Values('" + mId + "','CUSTOMERSEGMENT','" + Segment.Trim() + "')";
            myCommand.CommandText = SQLString;
            myCommand.ExecuteNonQuery();

            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For CustomerDetails Insert Segment";

            // Segment and sub segment are looked up the same way. Their names and aliases go to
            // the CUSTOMERSEGMENT and CUSTOMERSUBSEGMENT columns.
            myCommand.CommandText = "SELECT Name, Alias FROM SUBGROUPMASTER WHERE ID='" + Segment.Trim() + "' ";
            vdr = myCommand.ExecuteReader();
            while (vdr.Read())
            {
                NewCustSegName = vdr["Name"].ToString();
                NewCustSegAlias = vdr["Alias"].ToString();
            }
            vdr.Close();

            SQLString = "Insert Into CustomerDetails Values('" + mId + "','CUSTOMERSUBSEGMENT','" + SubSegment.Trim() + "')";
            myCommand.CommandText = SQLString;
            myCommand.ExecuteNonQuery();

            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For CustomerDetails Insert SubSegment";

            myCommand.CommandText = "SELECT Name, Alias FROM SUBGROUPMASTER WHERE ID='" + SubSegment.Trim() + "' ";
            vdr = myCommand.ExecuteReader();
            while (vdr.Read())
            {
                NewCustSubSegName = vdr["Name"].ToString();
                NewCustSubSegAlias = vdr["Alias"].ToString();
            }
            vdr.Close();

            // Builds a zone label: '{', the display order padded to two digits, '}', then the zone
            // Name. Order 3 with name North gives {03}North, 12 gives {12}North, and 105 stays
            // {105}. The zone id must exist in SUBGROUPMASTERSEQUENCE, in this customer's
            // CustomerDetails and under GROUPID OCTROIZONE. If any of those links is missing, no
            // row comes back and NewCustOctSeq stays empty.
            myCommand.CommandText = "SELECT '{' + case when len(CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR) ) = 1 then '0'+CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR)  else CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR)  end + '}' + SUBGROUPMASTER.NAME AS OCTROIZONESEQUENCE FROM SUBGROUPMASTERSEQUENCE , CUSTOMERDETAILS,SUBGROUPMASTER WHERE SUBGROUPMASTERSEQUENCE.SUBGROUPID= '" + OctZone.Trim() + "' AND CUSTOMERDETAILS.CUSTOMERID= '" + mId + "' AND SUBGROUPMASTERSEQUENCE.SUBGROUPID= SUBGROUPMASTER.ID AND CUSTOMERDETAILS.SUBGROUPID= SUBGROUPMASTER.ID AND SUBGROUPMASTER.GROUPID = 'OCTROIZONE'";
            vdr = myCommand.ExecuteReader();
            while (vdr.Read())
            {
                NewCustOctSeq = vdr["OCTROIZONESEQUENCE"].ToString();
            }
            vdr.Close();

            // Runs the same join as the previous query, but the label ends with the zone's Alias
            // instead of its Name.
            myCommand.CommandText = "SELECT '{' + case when len(CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR) ) = 1 then '0'+CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR)  else CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR)  end + '}' + SUBGROUPMASTER.ALIAS AS OCTROIZONEALIASSEQUENCE FROM SUBGROUPMASTERSEQUENCE , CUSTOMERDETAILS,SUBGROUPMASTER WHERE SUBGROUPMASTERSEQUENCE.SUBGROUPID= '" + OctZone.Trim() + "' AND CUSTOMERDETAILS.CUSTOMERID= '" + mId + "' AND SUBGROUPMASTERSEQUENCE.SUBGROUPID= SUBGROUPMASTER.ID AND CUSTOMERDETAILS.SUBGROUPID= SUBGROUPMASTER.ID AND SUBGROUPMASTER.GROUPID = 'OCTROIZONE'";
            vdr = myCommand.ExecuteReader();
            while (vdr.Read())
            {
                NewCustOctAliasSeq = vdr["OCTROIZONEALIASSEQUENCE"].ToString();
            }
            vdr.Close();

            // Builds the same padded-order label for the customer class. It joins under GROUPID
            // CUSTOMERCLASS on the CUSTOMERCLASS detail row inserted above.
            myCommand.CommandText = "SELECT '{' + case when len(CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR) ) = 1 then '0'+CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR)  else CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR)  end + '}' + SUBGROUPMASTER.NAME AS CUSTOMERCLASSSEQUENCE FROM SUBGROUPMASTERSEQUENCE , CUSTOMERDETAILS,SUBGROUPMASTER WHERE SUBGROUPMASTERSEQUENCE.SUBGROUPID= '" + CustClass.Trim() + "' AND CUSTOMERDETAILS.CUSTOMERID= '" + mId + "' AND SUBGROUPMASTERSEQUENCE.SUBGROUPID= SUBGROUPMASTER.ID AND CUSTOMERDETAILS.SUBGROUPID= SUBGROUPMASTER.ID AND SUBGROUPMASTER.GROUPID = 'CUSTOMERCLASS'";
            vdr = myCommand.ExecuteReader();
            while (vdr.Read())
            {
                NewCustClassSeq = vdr["CUSTOMERCLASSSEQUENCE"].ToString();
            }
            vdr.Close();

            // This is the alias form of the class label, used for CUSTOMERCLASSALIASSEQUENCE.
            myCommand.CommandText = "SELECT '{' + case when len(CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR) ) = 1 then '0'+CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR)  else CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR)  end + '}' + SUBGROUPMASTER.ALIAS AS CUSTOMERCLASSALIASSEQUENCE FROM SUBGROUPMASTERSEQUENCE , CUSTOMERDETAILS,SUBGROUPMASTER WHERE SUBGROUPMASTERSEQUENCE.SUBGROUPID= '" + CustClass.Trim() + "' AND CUSTOMERDETAILS.CUSTOMERID= '" + mId + "' AND SUBGROUPMASTERSEQUENCE.SUBGROUPID= SUBGROUPMASTER.ID AND CUSTOMERDETAILS.SUBGROUPID= SUBGROUPMASTER.ID AND SUBGROUPMASTER.GROUPID = 'CUSTOMERCLASS'";
            vdr = myCommand.ExecuteReader();
            while (vdr.Read())
            {
                NewCustClassAliasSeq = vdr["CUSTOMERCLASSALIASSEQUENCE"].ToString();
            }
            vdr.Close();

            // Switches the party OFF when the OFFLICENCE settings Name contains the licence type
            // id anywhere. LIKE '%id%' is a substring test, so a Name such as L01,L05 matches
            // LicType L05 and also matches L0. ExecuteScalar returns null when no row qualifies,
            // which leaves PartyOnOff at ON.
            myCommand.CommandText = "SELECT NAME FROM SETTINGS WHERE ID='OFFLICENCE' AND NAME LIKE ('%" + LicType.Trim() + "%') ";
            object offlic = myCommand.ExecuteScalar();
            if (offlic != null && offlic != DBNull.Value)
            {
                PartyOnOff = "OFF";
            }

            // Recomputes the ERP value for the PCUSTOMER insert. The PCUSTOMER update branch
            // writes ERPCode unchanged.
            if (IsBlankError)
            {
                ERPValue = "";
            }
            else
            {
                ERPValue = ERPCode;
            }

            // Builds PARTYHISTORY as name_area_licencetype_licenceno. A name longer than 25
            // characters keeps its first 12 and last 10 characters around '...'. The 30-character
            // name ABCDEFGHIJKLMNOPQRSTUVWXYZ1234 becomes ABCDEFGHIJKL...UVWXYZ1234, which is 25
            // characters, followed by _AreaName_LicTypeName_LicNo. A name of exactly 25 characters
            // is kept whole.
            if (Name.Trim().Length > arealen)
            {
                PartyHistoryName = Name.Trim().Substring(0, arealen - 13) + "..." + Name.Trim().Substring(Name.Trim().Length - 10) + "_" + NewAreaName.ToString() + "_" + NewLicTypeName.ToString() + "_" + LicNo.Trim();
            }
            else
            {
                PartyHistoryName = Name.Trim() + "_" + NewAreaName.ToString() + "_" + NewLicTypeName.ToString() + "_" + LicNo.Trim();
            }

            // Resolves strRoute to its RouteMaster name for the PCUSTOMER insert. A missing row or
            // a NULL name gives an empty RouteName, and an empty route id simply finds no row.
            myCommand.CommandText = "SELECT NAME FROM ROUTEMASTER WHERE ID='" + strRoute + "'";
            object route = myCommand.ExecuteScalar();
            if (route != null && route != DBNull.Value)
            {
                RouteName = route.ToString();
            }
            else
            {
                RouteName = "";
            }

            // PCUSTOMER is written last because it copies every value gathered above. Its insert
            // and its update each sit in their own try that catches OdbcException and logs the
            // SQL. Such a failure never reaches the outer catch, so the method returns normally
            // and the earlier writes stay in dmlTran.
            if (Flag == '0')
            {
                
                try
                {
                    // This positional insert follows PCUSTOMER's column order. It starts with the
                    // keys and core party fields, a null, the unquoted VisitFrequency, the
                    // creation time, route id and name, and MDMLocal. Then come each
                    // classification's id, Name and Alias, the four sequence labels, the firm name
                    // and PartyHistoryName. Adding or moving a PCUSTOMER column means changing
                    // this list and the matching one in Update.
                    SQLString = "Insert Into PCUSTOMER Values('" + mId + "','" + uid + "','" + Name.Trim() + "','" + LicNo.Trim() + "','" + PartyOnOff + "','" + ContactPerson + "','" + groupFirmId + "','" + IsActive + "','" + ERPValue + "','" + Trasfer + "','" + defaultDistributor + "','" + IsConSale + "',null,"+ strVisitFrequency +",getdate(),'" + strRoute + "','" + RouteName + "','" + MDMLocal + "','" +
                        Area.Trim() + "','" + NewAreaName.ToString() + "','" + NewAreaAlias.ToString() + "', '" + Branch.Trim() + "','" + NewStateName.ToString() + "','" + NewStateAlias.ToString() + "','" + CustClass.Trim() + "','" + NewCustClassName.ToString() + "','" + NewCustClassAlias.ToString() + "','" + CustClass2.Trim() + "','" + NewCustClass2Name.ToString() + "','" + NewCustClass2Alias.ToString() + "','" + CustGrp.Trim() + "','" +
                        NewCustGrpName.ToString() + "','" + NewCustGrpAlias.ToString() + "','" + Segment.Trim() + "', '" + NewCustSegName.ToString() + "', '" + NewCustSegAlias.ToString() +
                        "','" + SubSegment.Trim() + "', '" + NewCustSubSegName.ToString() + "', '" + NewCustSubSegAlias.ToString() +
                        "','" + LicType.Trim() + "' , '" + NewLicTypeName.ToString() + "','" + NewLicTypeAlias.ToString() + "','" + OctZone.Trim() + "', '" +
                        NewCustOctName.ToString() + "', '" + NewCustOctAlias.ToString() + "', '" + NewCustOctSeq.ToString() + "','" + NewCustOctAliasSeq.ToString() +
                        "','" + NewCustClassSeq.ToString() + "','" + NewCustClassAliasSeq.ToString() + "','" + groupFirmName + "','" + PartyHistoryName + "')";
                    myCommand.CommandText = SQLString;
                    myCommand.ExecuteNonQuery();

                    HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For PCUSTOMER Insert";
                }
                catch (OdbcException)
                {
                    exp.WriteToLog("CustomerClass Error Query ", SQLString);
                }
            }
            else
            {
                try
                {
                    // Rewrites every copied column of the PCUSTOMER row for mId, including the
                    // recomputed ONOFF and PARTYHISTORY. Unlike the update in Update, this one
                    // leaves VisitFrequency, RouteId and RouteName as they are, and it writes
                    // ERPCode as given.
                    SQLString = "UPDATE PCUSTOMER Set Party='" + Name.Trim() + "',LicenceNo='" + LicNo.Trim() +
                        "',AREAID='" + Area.Trim() + "',AREA='" + NewAreaName.ToString() + "',AREAALIAS='" + NewAreaAlias.ToString() +
                        "',BRANCHID='" + Branch.Trim() + "',BRANCH='" + NewStateName.ToString() + "',BRANCHALIAS='" + NewStateAlias.ToString() +
                        "',CUSTOMERCLASSID='" + CustClass.Trim() + "',CUSTOMERCLASS='" + NewCustClassName.ToString() + "',CUSTOMERCLASSALIAS='" + NewCustClassAlias.ToString() +
                        "',CUSTOMERCLASS2ID='" + CustClass2.Trim() + "',CUSTOMERCLASS2='" + NewCustClass2Name.ToString() + "',CUSTOMERCLASS2ALIAS='" + NewCustClass2Alias.ToString() +
                        "',CUSTOMERGROUPID='" + CustGrp.Trim() + "',CUSTOMERGROUP='" + NewCustGrpName.ToString() + "',CUSTOMERGROUPALIAS='" + NewCustGrpAlias.ToString() +
                        "',LICENCETYPEID='" + LicType.Trim() + "',LICENCETYPE='" + NewLicTypeName.ToString() + "',LICENCETYPEALIAS='" + NewLicTypeAlias.ToString() +
                        "',OCTROIZONEID='" + OctZone.Trim() + "',OCTROIZONE = '" + NewCustOctName.ToString() + "',OCTROIZONEALIAS = '" + NewCustOctAlias.ToString() +
                        "',CUSTOMERSEGMENTID='" + Segment.Trim() + "',CUSTOMERSEGMENT = '" + NewCustSegName.ToString() + "',CUSTOMERSEGMENTALIAS = '" + NewCustSegAlias.ToString() +
                        "',CUSTOMERSUBSEGMENTID='" + SubSegment.Trim() + "',CUSTOMERSUBSEGMENT = '" + NewCustSubSegName.ToString() + "',CUSTOMERSUBSEGMENTALIAS = '" + NewCustSubSegAlias.ToString() +
                        "',OCTROIZONESEQUENCE = '" + NewCustOctSeq.ToString() + "',OCTROIZONEALIASSEQUENCE = '" + NewCustOctAliasSeq.ToString() +
                        "', CUSTOMERCLASSSEQUENCE = '" + NewCustClassSeq.ToString() +
                        "', CUSTOMERCLASSALIASSEQUENCE = '" + NewCustClassAliasSeq.ToString() +
                        "', GROUPFIRMID= '" + groupFirmId + "', FIRMNAME='" + groupFirmName +
                        "', ONOFF= '" + PartyOnOff +
                        "',IsActive='" + IsActive + "',ERPCode='" + ERPCode + "',Transfer='" + Trasfer + "',ContactPerson='" + ContactPerson + "',PARTYHISTORY = '" + PartyHistoryName +
                        "', DefaultDistributorId ='" + defaultDistributor + "', OnConsignmentSale ='" + IsConSale +
                        "',LASTEDITDATE=getdate(),MDMID='" + MDMLocal + "' where CustomerId='" + mId + "' ";
                    myCommand.CommandText = SQLString;
                    myCommand.ExecuteNonQuery();

                    HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For PCUSTOMER Update";
                }
                catch (OdbcException)
                {
                    exp.WriteToLog("CustomerClass Error Query ", SQLString);
                }
            }
        }
        catch (OdbcException odbce)
        {
            // An ODBC failure is logged with its full text and the SQL text built last. It is then
            // rethrown as a plain Exception carrying this message, with the original as
            // InnerException.
            exp.WriteToLog("CustomerClass Class, Update", odbce.ToString());
            exp.WriteToLog("CustomerClass Error Query ", SQLString);
            throw new Exception("Error while creating Unknown Party for Distributor.", odbce);
        }
        catch (Exception larExp)
        {
            // Any other failure, such as the BlankERPCode conversion or trimming a null argument,
            // is logged and wrapped the same way. Callers therefore see one exception type and one
            // message in both cases.
            exp.WriteToLog("CustomerClass Class, Update", larExp.ToString());
            exp.WriteToLog("CustomerClass Error Query ", SQLString);
            throw new Exception("Error while creating Unknown Party for Distributor.", larExp);
        }
        finally
        {
            if (myConnection.State == ConnectionState.Open)
            {
                myConnection.Close();
            }
        }
    }

    /// <summary>
    /// Function to Update
    /// </summary>
    /// <param name="ConnectionString"></param>
    /// <param name="mId"></param>
    /// <param name="uid"></param>
    /// <param name="Name"></param>
    /// <param name="Addrees"></param>
    /// <param name="Pin"></param>
    /// <param name="Phone"></param>
    /// <param name="Fax"></param>
    /// <param name="Email"></param>
    /// <param name="ContactPerson"></param>
    /// <param name="LicNo"></param>
    /// <param name="Trasfer"></param>
    /// <param name="Branch"></param>
    /// <param name="Area"></param>
    /// <param name="CustClass"></param>
    /// <param name="CustClass2"></param>
    /// <param name="CustGrp"></param>
    /// <param name="LicType"></param>
    /// <param name="Flag"></param>

    public void Update(string ConnectionString, string mId, string uid, string Name, string Addrees, string Pin, string Phone, string Fax, string Email, string ContactPerson, string LicNo, Char Trasfer, string Branch, string Area, string CustClass, string CustClass2, string CustGrp, string LicType, Char Flag,string OctZone, string Segment, string SubSegment,bool loginStatus, string defaultDistributor, string groupFirmId, string groupFirmName,string ERPCode,bool IsActive,bool IsDiffImport, bool IsConSale, string strVisitFrequency, string strRoute, string MDMID, string mdmtextbox)
    {
        // Edits or creates a party in a transaction of its own. It opens a connection from
        // ConnectionString, begins myTran, runs the same detail, lookup and PCUSTOMER steps as
        // UpdateNewParty, and commits at the end. It also defaults an empty route, strips a
        // (CLOSED) marker from the name, writes the MDM integration row and moves route-outlet
        // rows on edit. It does not remap Area or consult BlankERPCode. ODBC errors roll back and
        // are rethrown unchanged.
        HttpContext.Current.Session["ErrorLocation"] = "CustomerClass Class, Update Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before Creating Objects";
        GenClass cmGen = new GenClass();
        OdbcConnection myConnection = new OdbcConnection();
        OdbcCommand myCommand = new OdbcCommand();
        OdbcDataReader vdr;
        // Starts null so the catch can tell whether BeginTransaction was reached before it calls
        // Rollback. If Open fails, there is nothing to roll back.
        OdbcTransaction myTran = null;
        HttpContext.Current.Session["ErrorPosition"] = "After Creating Objects";
        string SQLString = "";
        string NewStateName = "";
        string NewStateAlias = "";
        string NewAreaName = "";
        string NewAreaAlias = "";
        string NewCustClassName = "";
        string NewCustClassAlias = "";
        string NewCustClass2Name = "";
        string NewCustClass2Alias = "";
        string NewCustGrpName = "";
        string NewCustGrpAlias = "";
        string NewLicTypeName = "";
        string NewLicTypeAlias = "";
        string NewCustOctName = "";
        string NewCustOctAlias = "";
        string NewCustSegName = "";
        string NewCustSegAlias = "";
        string NewCustSubSegName = "";
        string NewCustSubSegAlias = "";
        string NewCustOctSeq = "";
        string NewCustOctAliasSeq = "";
        string NewCustClassSeq = "";
        string NewCustClassAliasSeq = "";
        string PartyOnOff = "ON";
        string RouteName = "";
        string PartyHistoryName = "";
        int nID;
        int arealen = 25;
        try
        {
            // Ties connection, transaction and command together. Every myCommand statement below
            // runs inside myTran until the Commit at the end of the try.
            myConnection.ConnectionString = ConnectionString;
            myConnection.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";
            myTran = myConnection.BeginTransaction();
            HttpContext.Current.Session["ErrorPosition"] = "After BeginTransaction";
            myCommand.Connection = myConnection;
            myCommand.Transaction = myTran;

            // Defaults to 0 because VisitFrequency is spliced without quotes into the
            // CustomerMaster insert and both PCUSTOMER statements. Empty text would break that
            // SQL.
            if (string.IsNullOrEmpty(strVisitFrequency))
            {
                strVisitFrequency = "0";
            }

            // An empty route falls back to the route id kept in the UNKROUTE setting. If that is
            // empty too, a RouteMaster row named N/A is created when none exists, and its Id
            // becomes the route. That Id is then stored under UNKROUTE so later calls find it
            // directly. The RouteMaster insert runs on myTran, while the setting read, the Id
            // lookup and the Settings insert go through cmGen with ConnectionString and are not
            // handed myTran.
            if (strRoute == "")
            {
                SQLString = cmGen.ReturnScaler(ConnectionString, "SELECT Name FROM SETTINGS WHERE ID ='UNKROUTE'");
                if (SQLString != null || SQLString != "")
                {
                    strRoute = SQLString.ToString();
                }

                if (strRoute == "")
                {
                    SQLString = cmGen.ReturnScaler(ConnectionString, "SELECT count(*) FROM ROUTEMASTER WHERE Name ='N/A'");
                    if (SQLString != null && SQLString != "")
                    {
                        // ReturnScaler returns the count as text, which is parsed here. A count of
                        // 0 means no N/A route exists yet, so one is inserted with name and alias
                        // N/A and the third column set to true.
                        int cnt = int.Parse(SQLString.ToString());
                        if (cnt == 0)
                        {
                            SQLString = "Insert Into RouteMaster Values ('N/A','N/A','true')";
                            myCommand.CommandText = SQLString;
                            myCommand.ExecuteNonQuery();
                        }

                        SQLString = cmGen.ReturnScaler(ConnectionString, "SELECT Id FROM ROUTEMASTER WHERE Name ='N/A'");
                        if (SQLString != null && SQLString != "")
                        {
                            strRoute = SQLString.ToString();
                        }

                        // strRoute is spliced without quotes, so the route Id is written under
                        // UNKROUTE as a bare value.
                        SQLString = "Insert Into Settings Values ('UNKROUTE'," + strRoute + ")";
                        cmGen.ExecuteSQLStmt(ConnectionString, SQLString);
                    }
                }
            }
            // Follows the same create path as UpdateNewParty: two new ids from GetNextID passed
            // through FillZero with width 15, then the UserMaster and CustomerMaster inserts. Here
            // the ERP code comes straight from ERPCode.
            if (Flag == '0')
            {
                HttpContext.Current.Session["ErrorPosition"] = "Before GetNextID For NO 1";
                nID = cmGen.GetNextID(ConnectionString, "UserMaster", "Id");
                HttpContext.Current.Session["ErrorPosition"] = "After GetNextID";
                uid = (cmGen.FillZero(nID, 15));
                HttpContext.Current.Session["ErrorPosition"] = "After FillZero For UID";
                nID = cmGen.GetNextID(ConnectionString, "CustomerMaster", "Id");
                HttpContext.Current.Session["ErrorPosition"] = "After GetNextID NO 1";
                mId = (cmGen.FillZero(nID, 15));
                HttpContext.Current.Session["ErrorPosition"] = "After FillZero For MID";
                // This positional UserMaster insert has the same shape as in UpdateNewParty. uid
                // fills the key and the two columns after Fax, the bools become True or False
                // text, and '4' fills the same fixed column.
                SQLString = "Insert Into UserMaster Values ('" + uid + "','" + Name.Trim() + "','"
                    + Addrees + "','" + Pin + "','" + Phone + "','" + Fax + "','" + uid + "','" + uid + "'" +
                    ",'4','" + Email.Trim() + "','" + Branch.Trim() + "','" + loginStatus + "'," + "'" + Area.Trim() + "','" + ERPCode + "'," + "'','"
                    + IsActive + "',getdate())";

                myCommand.CommandText = SQLString;
                myCommand.ExecuteNonQuery();

                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For UserMaster Insert";

                // Compared with UpdateNewParty's insert, the slot after the first null holds
                // strVisitFrequency unquoted instead of null. The final value is mdmtextbox rather
                // than strMdmId.
                SQLString = "Insert Into CustomerMaster Values('" + mId + "','" + ContactPerson.Trim() + "'," + "'" + uid + "'" + ",'" + Trasfer + "'," + "'','"
                    + LicNo.Trim() + "', '" + defaultDistributor + "','" + groupFirmId + "','" + IsConSale + "',null,"+ strVisitFrequency +",getdate(),'"+ mdmtextbox +"')";
                myCommand.CommandText = SQLString;
                myCommand.ExecuteNonQuery();

                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For CustomerMaster Insert";

                // Only a non-empty MDMID adds a (CustomerId, MDMID) mapping row, and only on
                // create. The row is written through myTran, so myTran.Rollback removes it again.
                if (!string.IsNullOrEmpty(MDMID))
                {
                    SQLString = string.Format("INSERT INTO DBO.SelsalixCustomerMDMIntegration(CustomerId,MDMID) Values('{0}','{1}')", mId, MDMID);
                    myCommand.CommandText = SQLString;
                    myCommand.ExecuteNonQuery();

                    HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For SelsalixCustomerMDMIntegration UPDATE";
                }
            }
            else
            {
                // Strips a (CLOSED) marker before the name is saved. The cut removes the last 8
                // characters, the length of (CLOSED), so a marker ending the name is removed
                // cleanly. Shop A (CLOSED) becomes Shop A with a trailing space, which Trim drops
                // below.
                if (Name.Contains("(CLOSED)"))
                {
                    Name = Name.Substring(0, Name.Length - 8);
                }
                // Performs the same UserMaster rewrite as UpdateNewParty, matched on uid, and also
                // stamps LASTEDITDATE. Login and Password are again reset from uid.
                SQLString = "UPDATE UserMaster Set Name='" + Name.Trim() + "',Address= '"
                    + Addrees.Trim() + "',Pin='" + Pin.Trim() + "',TelePhone='" + Phone.Trim() + "',Fax= '"
                    + Fax.Trim() + "',Login='" + uid + "',Password='" + PasswordPolicyCL.PasswordPolicyHelper.MD5Hash(uid) + "',EmailId='" + Email.Trim() + "',BranchId='"
                    + Branch.Trim() + "',AreaId='" + Area.Trim() + "', ERPCode = '" + ERPCode + "',IsActive='" + IsActive + "',LASTEDITDATE=getdate()  where id='" + uid + "'";
                myCommand.CommandText = SQLString;
                myCommand.ExecuteNonQuery();

                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For UserMaster Update";

                SQLString = "UPDATE CustomerMaster Set ContactPerson='" + ContactPerson.Trim() + "',Transfer= '"
               + Trasfer + "', LicenceNo='" + LicNo.Trim() + "', DefaultDistributorId= '" + defaultDistributor + "', GroupFirmId = '" + groupFirmId + "', OnConsignmentSale = '" + IsConSale + "', VisitFrequency = "+ strVisitFrequency +",LASTEDITDATE=getdate(),'"+ mdmtextbox +"', where id='" + mId + "'";
                myCommand.CommandText = SQLString;
                myCommand.ExecuteNonQuery();

                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For CustomerMaster Update";

            }

            // Rebuilds the nine CustomerDetails rows for mId exactly as in UpdateNewParty, each
            // followed by its SUBGROUPMASTER Name/Alias lookup. All of it runs on myTran, so an
            // ODBC failure that reaches the outer catch restores the old rows.
            SQLString = "DELETE FROM CustomerDetails WHERE CustomerId='" + mId + "'";

            myCommand.CommandText = SQLString;
            myCommand.ExecuteNonQuery();

            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For CustomerDetails DELETE";

            SQLString = "Insert Into CustomerDetails Values('" + mId + "','BRANCH','" + Branch.Trim() + "')";
            myCommand.CommandText = SQLString;
            myCommand.ExecuteNonQuery();

            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For CustomerDetails Insert Branch";

            // Branch Name and Alias go to NewStateName and NewStateAlias and are written to
            // PCUSTOMER as BRANCH and BRANCHALIAS. An unknown id leaves both empty.
            myCommand.CommandText = "SELECT Name, Alias FROM SUBGROUPMASTER WHERE ID='" + Branch.Trim() + "' ";
            vdr = myCommand.ExecuteReader();
            while (vdr.Read())
            {
                NewStateName = vdr["Name"].ToString();
                NewStateAlias = vdr["Alias"].ToString();
            }
            vdr.Close();

            SQLString = "Insert Into CustomerDetails Values('" + mId + "','AREA','" + Area.Trim() + "')";
            myCommand.CommandText = SQLString;
            myCommand.ExecuteNonQuery();

            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For CustomerDetails Insert Area";

            // The area Name feeds both the PCUSTOMER AREA column and the middle of
            // PartyHistoryName.
            myCommand.CommandText = "SELECT Name, Alias FROM SUBGROUPMASTER WHERE ID='" + Area.Trim() + "' ";
            vdr = myCommand.ExecuteReader();
            while (vdr.Read())
            {
                NewAreaName = vdr["Name"].ToString();
                NewAreaAlias = vdr["Alias"].ToString();
            }
            vdr.Close();

            SQLString = "Insert Into CustomerDetails Values('" + mId + "','CUSTOMERCLASS','" + CustClass.Trim() + "')";
            myCommand.CommandText = SQLString;
            myCommand.ExecuteNonQuery();

            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For CustomerDetails Insert CustomerClass";

            myCommand.CommandText = "SELECT Name, Alias FROM SUBGROUPMASTER WHERE ID='" + CustClass.Trim() + "' ";
            vdr = myCommand.ExecuteReader();
            while (vdr.Read())
            {
                NewCustClassName = vdr["Name"].ToString();
                NewCustClassAlias = vdr["Alias"].ToString();
            }
            vdr.Close();

            SQLString = "Insert Into CustomerDetails Values('" + mId + "','CUSTOMERCLASS2','" + CustClass2.Trim() + "')";
            myCommand.CommandText = SQLString;
            myCommand.ExecuteNonQuery();

            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For CustomerDetails Insert CustomerClass2 ";

            myCommand.CommandText = "SELECT Name, Alias FROM SUBGROUPMASTER WHERE ID='" + CustClass2.Trim() + "' ";
            vdr = myCommand.ExecuteReader();
            while (vdr.Read())
            {
                NewCustClass2Name = vdr["Name"].ToString();
                NewCustClass2Alias = vdr["Alias"].ToString();
            }
            vdr.Close();

            SQLString = "Insert Into CustomerDetails Values('" + mId + "','CUSTOMERGROUP','" + CustGrp.Trim() + "')";
            myCommand.CommandText = SQLString;
            myCommand.ExecuteNonQuery();

            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For CustomerDetails Insert CustomerGroup";

            myCommand.CommandText = "SELECT Name, Alias FROM SUBGROUPMASTER WHERE ID='" + CustGrp.Trim() + "' ";
            vdr = myCommand.ExecuteReader();
            while (vdr.Read())
            {
                NewCustGrpName = vdr["Name"].ToString();
                NewCustGrpAlias = vdr["Alias"].ToString();
            }
            vdr.Close();

            SQLString = "Insert Into CustomerDetails Values('" + mId + "','LICENCETYPE','" + LicType.Trim() + "')";
            myCommand.CommandText = SQLString;
            myCommand.ExecuteNonQuery();

            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For CustomerDetails Insert LicenceType";

            // The licence type Name is the second variable part of PartyHistoryName. The
            // OFFLICENCE check matches the LicType id instead.
            myCommand.CommandText = "SELECT Name, Alias FROM SUBGROUPMASTER WHERE ID='" + LicType.Trim() + "' ";
            vdr = myCommand.ExecuteReader();
            while (vdr.Read())
            {
                NewLicTypeName = vdr["Name"].ToString();
                NewLicTypeAlias = vdr["Alias"].ToString();
            }
            vdr.Close();

            SQLString = "Insert Into CustomerDetails Values('" + mId + "','OCTROIZONE','" + OctZone.Trim() + "')";
            myCommand.CommandText = SQLString;
            myCommand.ExecuteNonQuery();

            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For CustomerDetails Insert OctroiZone";

            // The zone's OCTROIZONE detail row was inserted just above, which the two zone
            // sequence queries below rely on.
            myCommand.CommandText = "SELECT Name, Alias FROM SUBGROUPMASTER WHERE ID='" + OctZone.Trim() + "' ";
            vdr = myCommand.ExecuteReader();
            while (vdr.Read())
            {
                NewCustOctName = vdr["Name"].ToString();
                NewCustOctAlias = vdr["Alias"].ToString();
            }
            vdr.Close();

            SQLString = "Insert Into CustomerDetails Values('" + mId + "','CUSTOMERSEGMENT','" + Segment.Trim() + "')";
            myCommand.CommandText = SQLString;
            myCommand.ExecuteNonQuery();

            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For CustomerDetails Insert Segment";

            myCommand.CommandText = "SELECT Name, Alias FROM SUBGROUPMASTER WHERE ID='" + Segment.Trim() + "' ";
            vdr = myCommand.ExecuteReader();
            while (vdr.Read())
            {
                NewCustSegName = vdr["Name"].ToString();
                NewCustSegAlias = vdr["Alias"].ToString();
            }
            vdr.Close();

            SQLString = "Insert Into CustomerDetails Values('" + mId + "','CUSTOMERSUBSEGMENT','" + SubSegment.Trim() + "')";
            myCommand.CommandText = SQLString;
            myCommand.ExecuteNonQuery();

            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For CustomerDetails Insert SubSegment";

            myCommand.CommandText = "SELECT Name, Alias FROM SUBGROUPMASTER WHERE ID='" + SubSegment.Trim() + "' ";
            vdr = myCommand.ExecuteReader();
            while (vdr.Read())
            {
                NewCustSubSegName = vdr["Name"].ToString();
                NewCustSubSegAlias = vdr["Alias"].ToString();
            }
            vdr.Close();

            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader For CustomerDetails SubSegment";

            // Builds the zone label in the form {NN}Name; display order 7 with name East gives
            // {07}East. Like the other three sequence queries, it depends on a detail row inserted
            // earlier in the same transaction. It leaves the value empty when nothing joins.
            myCommand.CommandText = "SELECT '{' + case when len(CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR) ) = 1 then '0'+CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR)  else CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR)  end + '}' + SUBGROUPMASTER.NAME AS OCTROIZONESEQUENCE FROM SUBGROUPMASTERSEQUENCE , CUSTOMERDETAILS,SUBGROUPMASTER WHERE SUBGROUPMASTERSEQUENCE.SUBGROUPID= '" + OctZone.Trim() + "' AND CUSTOMERDETAILS.CUSTOMERID= '" + mId + "' AND SUBGROUPMASTERSEQUENCE.SUBGROUPID= SUBGROUPMASTER.ID AND CUSTOMERDETAILS.SUBGROUPID= SUBGROUPMASTER.ID AND SUBGROUPMASTER.GROUPID = 'OCTROIZONE'";
            vdr = myCommand.ExecuteReader();
            while (vdr.Read())
            {
                NewCustOctSeq = vdr["OCTROIZONESEQUENCE"].ToString();
            }
            vdr.Close();

            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader For CustomerDetails Octroizonesequence";

            // Builds the alias form of the zone label, with the same padding rule and join.
            myCommand.CommandText = "SELECT '{' + case when len(CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR) ) = 1 then '0'+CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR)  else CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR)  end + '}' + SUBGROUPMASTER.ALIAS AS OCTROIZONEALIASSEQUENCE FROM SUBGROUPMASTERSEQUENCE , CUSTOMERDETAILS,SUBGROUPMASTER WHERE SUBGROUPMASTERSEQUENCE.SUBGROUPID= '" + OctZone.Trim() + "' AND CUSTOMERDETAILS.CUSTOMERID= '" + mId + "' AND SUBGROUPMASTERSEQUENCE.SUBGROUPID= SUBGROUPMASTER.ID AND CUSTOMERDETAILS.SUBGROUPID= SUBGROUPMASTER.ID AND SUBGROUPMASTER.GROUPID = 'OCTROIZONE'";
            vdr = myCommand.ExecuteReader();
            while (vdr.Read())
            {
                NewCustOctAliasSeq = vdr["OCTROIZONEALIASSEQUENCE"].ToString();
            }
            vdr.Close();

            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader For CustomerDetails OCTROIZONEALIASSEQUENCE";

            // Builds the class label from the CUSTOMERCLASS detail row and GROUPID CUSTOMERCLASS.
            myCommand.CommandText = "SELECT '{' + case when len(CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR) ) = 1 then '0'+CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR)  else CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR)  end + '}' + SUBGROUPMASTER.NAME AS CUSTOMERCLASSSEQUENCE FROM SUBGROUPMASTERSEQUENCE , CUSTOMERDETAILS,SUBGROUPMASTER WHERE SUBGROUPMASTERSEQUENCE.SUBGROUPID= '" + CustClass.Trim() + "' AND CUSTOMERDETAILS.CUSTOMERID= '" + mId + "' AND SUBGROUPMASTERSEQUENCE.SUBGROUPID= SUBGROUPMASTER.ID AND CUSTOMERDETAILS.SUBGROUPID= SUBGROUPMASTER.ID AND SUBGROUPMASTER.GROUPID = 'CUSTOMERCLASS'";
            vdr = myCommand.ExecuteReader();
            while (vdr.Read())
            {
                NewCustClassSeq = vdr["CUSTOMERCLASSSEQUENCE"].ToString();
            }
            vdr.Close();

            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader For CustomerDetails CUSTOMERCLASSSEQUENCE";

            // Builds the alias form of the class label.
            myCommand.CommandText = "SELECT '{' + case when len(CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR) ) = 1 then '0'+CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR)  else CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR)  end + '}' + SUBGROUPMASTER.ALIAS AS CUSTOMERCLASSALIASSEQUENCE FROM SUBGROUPMASTERSEQUENCE , CUSTOMERDETAILS,SUBGROUPMASTER WHERE SUBGROUPMASTERSEQUENCE.SUBGROUPID= '" + CustClass.Trim() + "' AND CUSTOMERDETAILS.CUSTOMERID= '" + mId + "' AND SUBGROUPMASTERSEQUENCE.SUBGROUPID= SUBGROUPMASTER.ID AND CUSTOMERDETAILS.SUBGROUPID= SUBGROUPMASTER.ID AND SUBGROUPMASTER.GROUPID = 'CUSTOMERCLASS'";
            vdr = myCommand.ExecuteReader();
            while (vdr.Read())
            {
                NewCustClassAliasSeq = vdr["CUSTOMERCLASSALIASSEQUENCE"].ToString();
            }
            vdr.Close();

            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader For CustomerDetails CUSTOMERCLASSALIASSEQUENCE";

            // Runs the same substring test against OFFLICENCE as UpdateNewParty: any settings Name
            // containing the LicType id turns the party OFF.
            myCommand.CommandText = "SELECT NAME FROM SETTINGS WHERE ID='OFFLICENCE' AND NAME LIKE ('%" + LicType.Trim() + "%') ";
            object offlic = myCommand.ExecuteScalar();
            if (offlic != null && offlic != DBNull.Value)
            {
                PartyOnOff = "OFF";
            }

            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader For CustomerDetails OFFLICENCE";

            // Applies the same PARTYHISTORY rule. A 40-character name keeps its first 12 and last
            // 10 characters around '...', 25 in all, before _area_licencetype_licenceno.
            if (Name.Trim().Length > arealen)
            {
                PartyHistoryName = Name.Trim().Substring(0, arealen - 13) + "..." + Name.Trim().Substring(Name.Trim().Length - 10) + "_" + NewAreaName.ToString() + "_" + NewLicTypeName.ToString() + "_" + LicNo.Trim();
            }
            else
            {
                PartyHistoryName = Name.Trim() + "_" + NewAreaName.ToString() + "_" + NewLicTypeName.ToString() + "_" + LicNo.Trim();
            }

            // strRoute may now be the UNKROUTE default chosen at the top. New parties without a
            // route therefore still get a RouteId and RouteName in PCUSTOMER.
            myCommand.CommandText = "SELECT NAME FROM ROUTEMASTER WHERE ID='" + strRoute + "'";
            object route = myCommand.ExecuteScalar();
            if (route != null && route != DBNull.Value)
            {
                RouteName = route.ToString();
            }
            else
            {
                RouteName = "";
            }

            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader For CustomerDetails ROUTEMASTER";

            // Uses the same column order as UpdateNewParty's PCUSTOMER insert but stores ERPCode
            // directly. The MDM slot reads the MDMLocal field, not the MDMID parameter. As there,
            // an ODBC failure is logged and not rethrown, so the remaining writes still commit.
            if (Flag == '0')
            {
                try
                {
                    SQLString = "Insert Into PCUSTOMER Values('" + mId + "','" + uid + "','" + Name.Trim() + "','" + LicNo.Trim() + "','" + PartyOnOff + "','" + ContactPerson + "','" + groupFirmId + "','" + IsActive + "','" + ERPCode + "','" + Trasfer + "','" + defaultDistributor + "','" + IsConSale + "',null,"+ strVisitFrequency +",getdate(),'" + strRoute + "','" + RouteName + "','" + MDMLocal + "','" +
                        Area.Trim() + "','" + NewAreaName.ToString() + "','" + NewAreaAlias.ToString() + "', '" + Branch.Trim() + "','" + NewStateName.ToString() + "','" + NewStateAlias.ToString() + "','" + CustClass.Trim() + "','" + NewCustClassName.ToString() + "','" + NewCustClassAlias.ToString() + "','" + CustClass2.Trim() + "','" + NewCustClass2Name.ToString() + "','" + NewCustClass2Alias.ToString() + "','" + CustGrp.Trim() + "','" +
                        NewCustGrpName.ToString() + "','" + NewCustGrpAlias.ToString() + "','" + Segment.Trim() + "', '" + NewCustSegName.ToString() + "', '" + NewCustSegAlias.ToString() +
                        "','" + SubSegment.Trim() + "', '" + NewCustSubSegName.ToString() + "', '" + NewCustSubSegAlias.ToString() +
                        "','" + LicType.Trim() + "' , '" + NewLicTypeName.ToString() + "','" + NewLicTypeAlias.ToString() + "','" + OctZone.Trim() + "', '" +
                        NewCustOctName.ToString() + "', '" + NewCustOctAlias.ToString() + "', '" + NewCustOctSeq.ToString() + "','" + NewCustOctAliasSeq.ToString() +
                        "','" + NewCustClassSeq.ToString() + "','" + NewCustClassAliasSeq.ToString() + "','" + groupFirmName + "','" + PartyHistoryName + "')";
                    myCommand.CommandText = SQLString;
                    myCommand.ExecuteNonQuery();

                    HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For PCUSTOMER Insert";
                }
                catch (OdbcException odbce)
                {
                    exp.WriteToLog("CustomerClass Class, Update", odbce.ToString());
                    exp.WriteToLog("Error Query ", SQLString);
                }
            }
            else
            {
                try
                {
                    // On edit, this update also writes VisitFrequency, RouteId and RouteName,
                    // unlike UpdateNewParty. A route changed on an edit therefore reaches
                    // PCUSTOMER.
                    SQLString = "UPDATE PCUSTOMER Set Party='" + Name.Trim() + "',LicenceNo='" + LicNo.Trim() +
                        "',AREAID='" + Area.Trim() + "',AREA='" + NewAreaName.ToString() + "',AREAALIAS='" + NewAreaAlias.ToString() +
                        "',BRANCHID='" + Branch.Trim() + "',BRANCH='" + NewStateName.ToString() + "',BRANCHALIAS='" + NewStateAlias.ToString() +
                        "',CUSTOMERCLASSID='" + CustClass.Trim() + "',CUSTOMERCLASS='" + NewCustClassName.ToString() + "',CUSTOMERCLASSALIAS='" + NewCustClassAlias.ToString() +
                        "',CUSTOMERCLASS2ID='" + CustClass2.Trim() + "',CUSTOMERCLASS2='" + NewCustClass2Name.ToString() + "',CUSTOMERCLASS2ALIAS='" + NewCustClass2Alias.ToString() +
                        "',CUSTOMERGROUPID='" + CustGrp.Trim() + "',CUSTOMERGROUP='" + NewCustGrpName.ToString() + "',CUSTOMERGROUPALIAS='" + NewCustGrpAlias.ToString() +
                        "',LICENCETYPEID='" + LicType.Trim() + "',LICENCETYPE='" + NewLicTypeName.ToString() + "',LICENCETYPEALIAS='" + NewLicTypeAlias.ToString() +
                        "',OCTROIZONEID='" + OctZone.Trim() + "',OCTROIZONE = '" + NewCustOctName.ToString() + "',OCTROIZONEALIAS = '" + NewCustOctAlias.ToString() +
                        "',CUSTOMERSEGMENTID='" + Segment.Trim() + "',CUSTOMERSEGMENT = '" + NewCustSegName.ToString() + "',CUSTOMERSEGMENTALIAS = '" + NewCustSegAlias.ToString() +
                        "',CUSTOMERSUBSEGMENTID='" + SubSegment.Trim() + "',CUSTOMERSUBSEGMENT = '" + NewCustSubSegName.ToString() + "',CUSTOMERSUBSEGMENTALIAS = '" + NewCustSubSegAlias.ToString() +
                        "',OCTROIZONESEQUENCE = '" + NewCustOctSeq.ToString() + "',OCTROIZONEALIASSEQUENCE = '" + NewCustOctAliasSeq.ToString() +
                        "', CUSTOMERCLASSSEQUENCE = '" + NewCustClassSeq.ToString() +
                        "', CUSTOMERCLASSALIASSEQUENCE = '" + NewCustClassAliasSeq.ToString() +
                        "', GROUPFIRMID= '" + groupFirmId + "', FIRMNAME='" + groupFirmName +
                        "', ONOFF= '" + PartyOnOff +
                        "',IsActive='" + IsActive + "',ERPCode='" + ERPCode + "',Transfer='" + Trasfer + "',ContactPerson='" + ContactPerson + "',PARTYHISTORY = '" + PartyHistoryName +
                        "', DefaultDistributorId ='" + defaultDistributor + "', OnConsignmentSale ='" + IsConSale + "', VisitFrequency =" + strVisitFrequency +
                        ", RouteId='" + strRoute + "', RouteName='" + RouteName + "', LASTEDITDATE=getdate() ,MDMID='" + MDMLocal + "' where CustomerId='" + mId + "' ";
                    myCommand.CommandText = SQLString;
                    myCommand.ExecuteNonQuery();

                    HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For PCUSTOMER Update";
                }
                catch (OdbcException odbce)
                {
                    exp.WriteToLog("CustomerClass Class, Update", odbce.ToString());
                    exp.WriteToLog("Error Query ", SQLString);
                }

                // On edit only, every route-outlet row for this customer is pointed at strRoute,
                // keeping it in step with PCUSTOMER.RouteId. Its own catch logs and continues, so
                // a failure here does not stop the commit.
                try
                {
                    SQLString = "UPDATE ROUTEOUTLETMASTER Set RouteId='" + strRoute +
                        "' where OutletId='" + mId + "' ";
                    myCommand.CommandText = SQLString;
                    myCommand.ExecuteNonQuery();
                }
                catch (OdbcException odbce)
                {
                    exp.WriteToLog("CustomerClass Class, Update", odbce.ToString());
                    exp.WriteToLog("Error Query ", SQLString);
                }
            }

            // Commit is reached only when every statement outside the inner try blocks has
            // succeeded. Failures inside those blocks were logged and do not prevent it.
            myTran.Commit();
        }
        catch (OdbcException odbce)
        {
            // Only OdbcException triggers the explicit Rollback. Other exception types, such as a
            // FormatException from int.Parse, leave the method without that call, and the finally
            // block just closes the connection.
            if (myTran != null)
            {
                myTran.Rollback();
            }
            exp.WriteToLog("CustomerClass Class, Update", odbce.ToString());
            exp.WriteToLog("Error Query ", SQLString);
            // Rethrows the original OdbcException with its stack trace intact. UpdateNewParty, by
            // contrast, wraps the exception.
            throw;
        }
        finally
        {
            // Closes the connection on every path, including after the rethrow.
            if (myConnection.State == ConnectionState.Open)
            {
                myConnection.Close();
            }
        }
    }
    /// <summary>
    /// Function to Search 
    /// </summary>
    /// <param name="ConnectionString"></param>
    /// <param name="tableName"></param>
    /// <returns></returns>
    public DataSet Search(string ConnectionString, string tableName)
    {
        // Runs the tableName argument as the complete SQL statement, so callers pass a whole
        // query. The result tables fill a new DataSet. CommandTimeout 0 lets the query run without
        // a time limit. An OdbcException is logged and the DataSet is returned as it stands,
        // possibly empty, so callers see a failure only as missing data. Other exceptions
        // propagate after the finally block. The returned reference is never null.
        HttpContext.Current.Session["ErrorLocation"] = "CustomerClass Class, Search Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before Creating Objects";

        DataSet ds = new DataSet();
        OdbcConnection myConnection = new OdbcConnection(ConnectionString);
        try
        {
            HttpContext.Current.Session["ErrorPosition"] = "Before Creating OdbcConnection Objects";

            myConnection.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Open";
            string SQLString = "";
            SQLString = tableName;
            OdbcDataAdapter myCommand = new OdbcDataAdapter(SQLString, myConnection);
            myCommand.SelectCommand.CommandTimeout = 0;
            myCommand.Fill(ds);
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
            // Closes the connection right after Fill. The finally block checks State again, so the
            // second close happens only when an exception skipped this line.
            myConnection.Close();

        }
        catch (OdbcException odbce)
        {
            exp.WriteToLog("CustomerClass Class, Search", odbce.ToString());
        }
        finally
        {
            if (myConnection.State == ConnectionState.Open)
            {
                myConnection.Close();
            }
        }
        return ds;
    }

    /// <summary>
    /// This logger is shared by the data methods for caught errors. In the scheme methods it also
    /// records numbered progress markers as each stage is passed.
    /// </summary>
    private Export exp = new Export();
    private GenClass cmGen = new GenClass();


    /// <summary>
    /// Creates (Flag '0') or edits a scheme in one transaction and reports its id through schemeid,
    /// which stays empty unless Commit succeeds. Create is skipped when GetID returns non-zero for
    /// the name, yet the transaction still commits and schemeid becomes the incoming mId. Edit
    /// rewrites SchemeMaster, copies GroupApplicable to child schemes, rebuilds SCHEMEDETAILS and
    /// pushes ITEM and GENERATIONRATE to children. All exceptions are rolled back, logged and
    /// printed but not rethrown, so callers detect failure by an empty schemeid.
    /// </summary>
    public void UpdateSchemeMaster(string ConnectionString, string mId, string uid, string schemeName, string fromDate, string toDate, Dictionary<string, string> DicGroup, string[] strDistributor, Dictionary<string, string> ItemRate, string[] Item, string[] strCustomer, Char Flag, bool loginStatus, string SchemeArea, bool strGroupCheck, string parentscheme, string[] strCustomerGroup, bool AvgGrp, bool strMultiLic, bool strExcludeExcp, string IsGeneration, int isStandard, string remark, bool IsProRata, bool maxLimitValidation, string schemeRounding, string SchemeApplicable, string SchemeBeneficiary, string LiftingUOM, string FreeProductUOM, string ClaimType, bool SlabAsPerDistributor, bool GroupScheme, bool AdditionalRebate, string ContributionItem, out string schemeid)
    {
        schemeid = "";
        HttpContext.Current.Session["ErrorLocation"] = "SchemeClass Class, Update Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before Creating Objects";
        GenClass cmGen = new GenClass();
        OdbcConnection myConnection = new OdbcConnection();
        OdbcCommand myCommand = new OdbcCommand();
        OdbcTransaction myTran = null;
        HttpContext.Current.Session["ErrorPosition"] = "After Creating Objects";
        string SQLString;
        string strDist = string.Empty;
        // These 0/1 integers mirror the bool arguments, because they are spliced into the SQL
        // without quotes as numeric column values.
        int nID, groupapp=0, Avggrp=0, Multilic=0,ExcludeException=0, Prorata = 0, maxlimit=0, SlabPerDist=0,Group = 0, contribution = 0;
        try
        {
            // The numbered markers trace progress: 10 at start, 20 or 22 for create or edit, then
            // 30 and up for later sections. The log therefore shows how far a call got.
            exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "10");
            myConnection.ConnectionString = ConnectionString;
            myConnection.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";
            myTran = myConnection.BeginTransaction();
            myCommand.Connection = myConnection;
            myCommand.Transaction = myTran;
            HttpContext.Current.Session["ErrorPosition"] = "After BeginTransaction";

            // Each bool becomes 1 or 0; for example, IsProRata = true puts ProRata=1 into the
            // insert or update text.
            if (AvgGrp)
                Avggrp = 1;
            else
                Avggrp = 0;

            if (strMultiLic)
                Multilic = 1;
            else
                Multilic = 0;

            if (strExcludeExcp)
                ExcludeException = 1;
            else
                ExcludeException = 0;

            if (IsProRata)
                Prorata = 1;
            else
                Prorata = 0;

            if (maxLimitValidation)
                maxlimit = 1;
            else
                maxlimit = 0;

            if (SlabAsPerDistributor)
                SlabPerDist = 1;
            else
                SlabPerDist = 0;

            if (GroupScheme)
                Group = 1;
            else
                Group = 0;

            if (AdditionalRebate)
                contribution = 1;
            else
                contribution = 0;

            // A child scheme takes GroupApplicable from its parent's row instead of from
            // strGroupCheck. Convert.ToInt32 turns a null scalar (no parent row) into 0. A NULL
            // column value arrives as DBNull and throws InvalidCastException, which the general
            // catch rolls back.
            if (parentscheme == "")
            {
                if (strGroupCheck)
                    groupapp = 1;
                else
                    groupapp = 0;
            }
            else
            {
                SQLString = "select groupapplicable from schememaster where id = '" + parentscheme + "'";
                myCommand.CommandText = SQLString;
                groupapp = Convert.ToInt32(myCommand.ExecuteScalar());
            }
           


            if (Flag == '0')
            {
                exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "20");

                int id = 0;
                // The create goes ahead only when GetID returns 0 for this scheme name; otherwise
                // nothing in this branch runs.
                id = cmGen.GetID(ConnectionString, "SchemeMaster", "Name", schemeName);
                if (id == 0)
                {
                    myCommand.CommandText = "Select max(Slab) from schemeslabs, schememaster where schemeslabs.schemeid=schememaster.id and schememaster.name='" + schemeName + "' and schememaster.fromdate='" + fromDate + "' and schememaster.todate='" + toDate + "'";

                    if (myCommand.ExecuteScalar().ToString() != "")
                        Convert.ToInt32(myCommand.ExecuteScalar().ToString());

                    exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "30");
                    HttpContext.Current.Session["ErrorPosition"] = "Before GetNextID For NO 1";
                    // One id from GetNextID, passed through FillZero with width 15, becomes both
                    // uid and mId. It keys every detail row written below and is what schemeid
                    // reports after commit.
                    nID = cmGen.GetNextID(ConnectionString, "SchemeMaster", "Id");
                    HttpContext.Current.Session["ErrorPosition"] = "After GetNextID";
                    uid = (cmGen.FillZero(nID, 15));
                    HttpContext.Current.Session["ErrorPosition"] = "After FillZero For UID";
                    mId = uid;

                    // In this insert, text values are quoted. groupapp, the 0/1 flags, isStandard,
                    // schemeRounding, SchemeApplicable, SchemeBeneficiary, LiftingUOM and
                    // FreeProductUOM are spliced bare, so those strings must already be valid SQL
                    // numbers or NULL. GeneratedOn, ValidatedOn, ValidatedByUser, UploadFlag,
                    // UploadedOn, UploadedByUser and Remarks start as NULL.
                    SQLString = "Insert Into SchemeMaster(Id,Name,FromDate,ToDate,SchemeArea,GroupApplicable,Parentscheme,Groupavg,IsMultipleLicences,ExcludeException,IsStandard,Remark,ProRata,MaxLimitValidation,SchemeRounding,SchemeApplicable,SchemeBeneficiary,LiftingUOM,FreeQuantityUOM,ClaimType,GeneratedOn,ValidatedOn,ValidatedByUser,SlabAsPerDistributor,UploadFlag,UploadedOn,UploadedByUser,Remarks,GroupScheme,AdditionalRebate)" +
                                " Values ('" + uid + "','" + schemeName + "','" + fromDate + "','" + toDate + "','" +
                                SchemeArea + "'," + groupapp + ",'" + parentscheme + "'," + Avggrp + "," + Multilic + ", " + ExcludeException +
                                 "," + isStandard + ",'" + remark + "'," + Prorata + "," + maxlimit + "," + schemeRounding +
                                 "," + SchemeApplicable + "," + SchemeBeneficiary + "," + LiftingUOM + "," + FreeProductUOM +
                                 ",'" + ClaimType + "'" +
                                ",NULL" +
                                ",NULL" +
                                ",NULL" +
                                "," + SlabPerDist + "" +
                                ",NULL" +
                                ",NULL" +
                                ",NULL" +
                                ",NULL" +
                                "," + Group + "" +
                                "," + contribution + "" +
                                ")";

                    myCommand.CommandText = SQLString;
                    myCommand.ExecuteNonQuery();

                    exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "40");
                    strDist = "";

                    // Each DicGroup entry becomes one SCHEMEDETAILS row, with the key as ControlId
                    // and the value as ControlValue. An empty dictionary adds none.
                    foreach (KeyValuePair<string, string> pair in DicGroup)
                    {
                        exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "70:" + pair.Key);
                        SQLString = "INSERT INTO SCHEMEDETAILS(SchemeId,ControlId,ControlValue) VALUES ('" + uid + "','" + pair.Key + "','" + pair.Value + "')";
                        myCommand.CommandText = SQLString;
                        myCommand.ExecuteNonQuery();
                    }
                    strDist = "";
                    // Builds a quoted list for one ControlValue. Each non-null entry is wrapped in
                    // doubled quotes and followed by a comma, and the final comma is cut off. For
                    // D1, null, D2 the text is ''D1'',''D2'', which trims to ''D1'',''D2''. Inside
                    // the SQL literal each '' stands for one quote, so the stored value reads
                    // 'D1','D2'. With no non-null entries, no DISTRIBUTOR row is written.
                    for (int i = 0; i < strDistributor.Length; i++)
                    {
                        if (strDistributor[i] != null)
                        {
                            strDist = strDist + "''" + strDistributor[i] + "'',";
                        }
                    }

                    if (strDist != "")
                    {
                        exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "75");
                        SQLString = "INSERT INTO SCHEMEDETAILS(SchemeId,ControlId,ControlValue) VALUES ('" + uid + "','DISTRIBUTOR','" + strDist.Remove(strDist.Length - 1, 1) + "')";
                        myCommand.CommandText = SQLString;
                        myCommand.ExecuteNonQuery();
                    }

                    strDist = "";
                    string generateRate = string.Empty;
                    // Collects the item list and, when IsGeneration is "1", each item's ItemRate
                    // value in the same order; rates 5 and 7.5 give 5,7.5 once the trailing comma
                    // goes. An item that is missing from ItemRate throws KeyNotFoundException.
                    for (int i = 0; i < Item.Length; i++)
                    {
                        if (Item[i] != null)
                        {
                            strDist = strDist + "''" + Item[i] + "'',";

                            if (IsGeneration == "1")
                                generateRate = generateRate + ItemRate[Item[i]] + ",";
                        }
                    }

                    // At least one non-null item is required here. With none, strDist is empty and
                    // Remove(-1, 1) throws ArgumentOutOfRangeException, which the general catch
                    // rolls back.
                    SQLString = "INSERT INTO SCHEMEDETAILS(SchemeId,ControlId,ControlValue) VALUES ('" + uid + "','ITEM','" + strDist.Remove(strDist.Length - 1, 1) + "')";

                    // From here strDist no longer holds a list. With IsGeneration "1" it holds the
                    // complete GENERATIONRATE statement, which runs further down.
                    if (IsGeneration == "1")
                        strDist = "INSERT INTO SCHEMEDETAILS(SchemeId,ControlId,ControlValue) VALUES ('" + uid + "','GENERATIONRATE','" + generateRate.Remove(generateRate.Length - 1, 1) + "')";

                    // strDist is non-empty at this point, holding either the item list or the
                    // GENERATIONRATE statement. The ITEM row prepared in SQLString is therefore
                    // written.
                    if (strDist != "")
                    {
                        exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "80");
                        myCommand.CommandText = SQLString;
                        // CommandTimeout 0 removes the time limit. The setting stays on myCommand
                        // for every later statement in this call.
                        myCommand.CommandTimeout = 0;
                        myCommand.ExecuteNonQuery();
                    }

                    // Runs the GENERATIONRATE statement built above, but only when rates were
                    // collected.
                    if (generateRate != "" && IsGeneration == "1")
                    {
                        myCommand.CommandText = strDist;
                        myCommand.CommandTimeout = 0;
                        myCommand.ExecuteNonQuery();
                    }

                    // When AdditionalRebate is set, ContributionItem is stored as its own row.
                    // Replace doubles each quote so the text survives inside the literal: A'B is
                    // written as 'A''B' and stored as A'B.
                    if (AdditionalRebate)
                    {
                        strDist = "INSERT INTO SCHEMEDETAILS(SchemeId,ControlId,ControlValue) VALUES ('" + uid + "','CONTRIBUTIONITEM','" + ContributionItem.Replace("'", "''") + "')";

                        exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "Before Additional Rebate");
                        myCommand.CommandText = strDist;
                        myCommand.CommandTimeout = 0;
                        myCommand.ExecuteNonQuery();
                    }

                    strDist = "";
                    // Customer ids are joined the same way into one CUSTOMER row. An empty or
                    // all-null array writes nothing.
                    for (int i = 0; i < strCustomer.Length; i++)
                    {
                        if (strCustomer[i] != null)
                        {
                            strDist = strDist + "''" + strCustomer[i] + "'',";
                        }
                    }

                    if (strDist != "")
                    {
                        exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "90");
                        SQLString = "INSERT INTO SCHEMEDETAILS(SchemeId,ControlId,ControlValue) VALUES ('" + uid + "','CUSTOMER','" + strDist.Remove(strDist.Length - 1, 1) + "')";
                        myCommand.CommandText = SQLString;
                        myCommand.ExecuteNonQuery();
                    }

                }
                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For UserMaster Insert";
            }
            else
            {
                exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "22");
                // Rewrites the scheme's master row by Id with the same quoting rules as the
                // insert, including ParentScheme and the computed GroupApplicable. The
                // numeric-looking strings are again spliced bare.
                SQLString = "UPDATE SchemeMaster Set Name='" + schemeName + "',FromDate= '"
                    + fromDate + "',ToDate='" + toDate + "',SchemeArea='" + SchemeArea + "',GroupApplicable=" + groupapp + ", ParentScheme='" + parentscheme + "', Groupavg=" + Avggrp +
               ",IsMultipleLicences=" + Multilic + ",ExcludeException=" + ExcludeException + ",IsStandard = " + isStandard + ",Remark = '" + remark + "',ProRata=" + Prorata +
                ",MaxLimitValidation = " + maxlimit + ",SchemeRounding= " + schemeRounding + ",SchemeApplicable= " + SchemeApplicable + ",SchemeBeneficiary= " + SchemeBeneficiary +
                 ",LiftingUOM= " + LiftingUOM + ",FreeQuantityUOM= " + FreeProductUOM + ",ClaimType = '" + ClaimType + "',SlabAsPerDistributor = " + SlabPerDist + ",GroupScheme=" + Group + ",AdditionalRebate=" + contribution + " where Id='" + mId + "'";
                myCommand.CommandText = SQLString;
                myCommand.ExecuteNonQuery();

                // Copies this scheme's GroupApplicable to every scheme whose ParentScheme is mId.
                // Children thus hold the same value that the create path copies from a parent.
                SQLString = "UPDATE SchemeMaster Set GroupApplicable=" + groupapp + " where ParentScheme ='" + mId + "'";
                myCommand.CommandText = SQLString;
                myCommand.ExecuteNonQuery();

                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For UserMaster Update";

                exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "33");
                exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "44");
                // Deletes the scheme's SCHEMEDETAILS rows and rebuilds them from the arguments, so
                // any detail not passed in this call is gone after commit.
                SQLString = "DELETE FROM SCHEMEDETAILS WHERE SCHEMEID='" + mId + "'";

                myCommand.CommandText = SQLString;
                myCommand.ExecuteNonQuery();

                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For SchemeDetails Delete";

                // Each DicGroup pair is reinserted as its own row, exactly as on create.
                foreach (KeyValuePair<string, string> pair in DicGroup)
                {
                    exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "66:" + pair.Key);
                    SQLString = "INSERT INTO SCHEMEDETAILS (SchemeId,ControlId,ControlValue) VALUES ('" + mId + "','" + pair.Key + "','" + pair.Value + "')";
                    myCommand.CommandText = SQLString;
                    myCommand.ExecuteNonQuery();
                }

                strDist = "";
                // Distributors are joined into one DISTRIBUTOR row using the doubled-quote list
                // format.
                for (int i = 0; i < strDistributor.Length; i++)
                {
                    if (strDistributor[i] != null)
                    {
                        strDist = strDist + "''" + strDistributor[i] + "'',";
                    }
                }

                if (strDist != "")
                {
                    exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "67");
                    SQLString = "INSERT INTO SCHEMEDETAILS(SchemeId,ControlId,ControlValue) VALUES ('" + mId + "','DISTRIBUTOR','" + strDist.Remove(strDist.Length - 1, 1) + "')";
                    myCommand.CommandText = SQLString;
                    myCommand.ExecuteNonQuery();
                }

                strDist = "";
                string generateRate = string.Empty;
                for (int i = 0; i < Item.Length; i++)
                {
                    if (Item[i] != null)
                    {
                        strDist = strDist + "''" + Item[i] + "'',";

                        if (IsGeneration == "1")
                            generateRate = generateRate + ItemRate[Item[i]] + ",";
                    }
                }

                // Drops the trailing comma from the rate list. With IsGeneration "1" and no
                // non-null items, the empty string makes Remove throw.
                if (IsGeneration == "1")
                    generateRate = generateRate.Remove(generateRate.Length - 1, 1);

                // Drops the trailing comma from the item list. An item array with no non-null
                // entries throws ArgumentOutOfRangeException here, and the whole edit rolls back.
                strDist = strDist.Remove(strDist.Length - 1, 1);
                if (strDist != "")
                {
                    SQLString = "INSERT INTO SCHEMEDETAILS(SchemeId,ControlId,ControlValue) VALUES ('" + mId + "','ITEM','" + strDist + "')";
                    exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "80");
                    myCommand.CommandText = SQLString;
                    myCommand.ExecuteNonQuery();

                    // Child schemes share the parent's item list: their ITEM rows are overwritten
                    // with the same text in the same transaction.
                    SQLString = "UPDATE SCHEMEDETAILS set Controlvalue = '" + strDist + "' where controlid = 'item' and schemeid in (select id from schememaster where parentscheme = '" + mId + "')";

                    myCommand.CommandText = SQLString;
                    myCommand.ExecuteNonQuery();
                }

                // generateRate is empty unless IsGeneration is "1". When it is set, the parent row
                // is inserted and the children's GENERATIONRATE rows are overwritten with the same
                // text.
                if (generateRate != "")
                {
                    SQLString = "INSERT INTO SCHEMEDETAILS(SchemeId,ControlId,ControlValue) VALUES ('" + mId + "','GENERATIONRATE','" + generateRate + "')";
                    exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "81");
                    myCommand.CommandText = SQLString;
                    myCommand.ExecuteNonQuery();

                    SQLString = "UPDATE SCHEMEDETAILS set Controlvalue = '" + generateRate + "' where controlid = 'GENERATIONRATE' and schemeid in (select id from schememaster where parentscheme = '" + mId + "')";

                    myCommand.CommandText = SQLString;
                    myCommand.ExecuteNonQuery();
                }

                strDist = "";
                // Customers are rebuilt into a single CUSTOMER row, and an empty or all-null array
                // writes none.
                for (int i = 0; i < strCustomer.Length; i++)
                {
                    if (strCustomer[i] != null)
                    {
                        strDist = strDist + "''" + strCustomer[i] + "'',";
                    }
                }

                if (strDist != "")
                {
                    exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "88");
                    SQLString = "INSERT INTO SCHEMEDETAILS(SchemeId,ControlId,ControlValue) VALUES ('" + mId + "','CUSTOMER','" + strDist.Remove(strDist.Length - 1, 1) + "')";
                    myCommand.CommandText = SQLString;
                    myCommand.ExecuteNonQuery();
                    
                }

                // The contribution item row is rewritten with quotes doubled, as on create.
                if (AdditionalRebate)
                {
                    strDist = "INSERT INTO SCHEMEDETAILS(SchemeId,ControlId,ControlValue) VALUES ('" + mId + "','CONTRIBUTIONITEM','" + ContributionItem.Replace("'", "''") + "')";

                    exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "Before Additional Rebate");
                    myCommand.CommandText = strDist;
                    myCommand.CommandTimeout = 0;
                    myCommand.ExecuteNonQuery();
                }
            }

            // schemeid is set only after Commit returns, so an exception anywhere earlier leaves
            // it as the empty string assigned at entry.
            myTran.Commit();
            schemeid = mId;
        }
        catch (OdbcException odbce)
        {
            if (myTran != null)
            {
                // Failures are rolled back, logged and printed to the console but not rethrown.
                // The caller learns of a failure only from schemeid being empty.
                myTran.Rollback();
            }
            exp.WriteToLog("SchemeClass Class, Update", odbce.ToString());
            Console.WriteLine(odbce.Message.ToString());
        }
        catch (Exception etor)
        {
            if (myTran != null)
            {
                myTran.Rollback();
            }
            exp.WriteToLog("SchemeClass Class, Update", etor.ToString());
            Console.WriteLine(etor.Message.ToString());
        }
        finally
        {
            if (myConnection.State == ConnectionState.Open)
            {
                myConnection.Close();
            }
        }
    }

    /// <summary>
    /// Adds or edits one slab of an existing scheme in its own transaction. Nothing is written
    /// unless GetID returns a positive value for mId in SchemeMaster. An empty slabNo appends a
    /// slab numbered one past the current highest; otherwise the slab with that number is updated.
    /// Only OdbcException is caught, rolled back and logged. Other exceptions, such as a
    /// non-numeric slabNo, reach the caller after the connection is closed.
    /// </summary>
    public void UpdateSchemeSlab(string ConnectionString, string mId, string liftQty, string disType, string disRate, string freeProduct, string freeQty, string slabNo, string SlabName, string CashDiscountType, string GiftId, string GiftQuantity, string ContributionPer,  string AdditionalBenefit)
    {
        HttpContext.Current.Session["ErrorLocation"] = "SchemeClass Class, Update Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before Creating Objects";
        GenClass cmGen = new GenClass();
        OdbcConnection myConnection = new OdbcConnection();
        OdbcCommand myCommand = new OdbcCommand();
        OdbcTransaction myTran = null;
        HttpContext.Current.Session["ErrorPosition"] = "After Creating Objects";
        string SQLString;

        try
        {

            exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "10");
            // Rebuilds placeholder text from the ITEM label: 'Select Free ' plus the label without
            // its last two characters, so label ABCDE gives Select Free ABC. When freeProduct
            // equals that text, it is replaced by 0. The label needs at least two characters or
            // Substring throws, and this runs before the connection opens.
            string noitem = cmGen.getLabelName("ITEM");
            if (freeProduct == "Select Free " + noitem.Substring(0, noitem.Length - 2))
            {
                freeProduct = "0";
            }

            myConnection.ConnectionString = ConnectionString;
            myConnection.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";
            myTran = myConnection.BeginTransaction();
            myCommand.Connection = myConnection;
            myCommand.Transaction = myTran;
            HttpContext.Current.Session["ErrorPosition"] = "After BeginTransaction";

            int id = 0;
            exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "20");
            // Any GetID result above 0 counts as an existing scheme. Otherwise the empty
            // transaction is committed and the call changes nothing.
            id = cmGen.GetID(ConnectionString, "SchemeMaster", "id", mId);
            if (id > 0)
            {
                // The new slab number is one more than the scheme's highest Slab. With slabs 1 and
                // 2 the max is 2, so 3 is used. With no slabs MAX returns NULL, whose ToString is
                // empty, so the first slab gets 1. The query runs twice, once to test the value
                // and once to read it.
                if (slabNo == "")
                {
                    // This second command is given myTran explicitly, because a command on a
                    // connection with a pending local transaction must carry that transaction to
                    // execute.
                    OdbcCommand myCommand1 = new OdbcCommand("Select max(Slab) from schemeslabs where schemeslabs.schemeid='" + mId + "'", myConnection);
                    myCommand1.Connection = myConnection;
                    myCommand1.Transaction = myTran;
              

                    int nID;
                    if (myCommand1.ExecuteScalar().ToString() != "")
                        nID = (Convert.ToInt32(myCommand1.ExecuteScalar().ToString())) + 1;
                    else
                        nID = 1;

                    exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "30");
                    // In this column-listed insert, CashDiscountType is the only value spliced
                    // bare, so it must be numeric text or NULL.
                    SQLString = "Insert Into SchemeSlabs(SchemeId,Slab,LiftingQuantity,FreeItemId,FreeItemQuantity,DiscountType,DiscountRate,SlabName,CashDiscountType,GiftId,GiftQuantity,ContributionPercentage,AdditionalBenefit) Values ('" + mId + "','" + nID + "','"
                        + liftQty + "','" + freeProduct + "','" + freeQty + "','" + disType + "','" + disRate + "','" + SlabName + "'," + CashDiscountType + ",'" + GiftId + "','" + GiftQuantity + "','" + ContributionPer + "','" + AdditionalBenefit + "')";
                    myCommand.CommandText = SQLString;
                    myCommand.ExecuteNonQuery();
                    exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "50");
                    HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For SchemeSlab insert";
                }
                else
                {

                    // Updates the slab matched by SchemeId and Slab number. Convert.ToInt32 parses
                    // slabNo before the SQL runs: text such as 2 works, while non-numeric text
                    // throws FormatException, which is not caught below. Here GiftId is spliced
                    // bare as well as CashDiscountType.
                    SQLString = "UPDATE SchemeSlabs Set LiftingQuantity= '"
                        + liftQty + "',FreeItemId='" + freeProduct + "',FreeItemQuantity='" + freeQty + "',DiscountType='" +
                            disType + "',DiscountRate='" + disRate + "',SlabName='" + SlabName + "',CashDiscountType = " + CashDiscountType + ",GiftId = " + GiftId + ",GiftQuantity = '" + GiftQuantity + "',ContributionPercentage= '" + ContributionPer + "',AdditionalBenefit= '" + AdditionalBenefit + "' where SchemeId='" + mId + "' and Slab=" + Convert.ToInt32(slabNo);
                    myCommand.CommandText = SQLString;
                    myCommand.ExecuteNonQuery();

                    HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For UserMaster Update";
                    exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeSlab() ", "44");
                }
            }
            myTran.Commit();
        }
        catch (OdbcException odbce)
        {
            if (myTran != null)
            {
                // Only ODBC errors reach this rollback and log entry, and the console line is the
                // only other trace.
                myTran.Rollback();
            }
            exp.WriteToLog("SchemeSlab Class, Update", odbce.ToString());
            Console.WriteLine(odbce.Message.ToString());
        }
        finally
        {
            if (myConnection.State == ConnectionState.Open)
            {
                myConnection.Close();
            }
        }
    }


    /// <summary>
    /// Saves a scheme in a simpler shape. SchemeMaster gets a positional six-value row: id, name,
    /// both dates, area and GroupApplicable. SCHEMEDETAILS gets LICENCETYPE, ITEM, GENERATIONRATE
    /// and CUSTOMER rows as quoted lists, inserted without a column list, so each must match the
    /// table's column order. Every non-null item needs an ItemRate entry whatever the scheme type.
    /// Only OdbcException is rolled back, and schemeid is set after commit.
    /// </summary>
    public void UpdateSchemeMasterBRINELIN(string ConnectionString, string mId, string uid, string schemeName, string fromDate, string toDate, string[] licType, Dictionary<string, string> ItemRate, string[] Item, string[] strCustomer, Char Flag, bool loginStatus, string SchemeArea, bool strGroupCheck, out string schemeid)
    {
        schemeid = "";
        HttpContext.Current.Session["ErrorLocation"] = "SchemeClass Class, Update Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before Creating Objects";
        GenClass cmGen = new GenClass();
        OdbcConnection myConnection = new OdbcConnection();
        OdbcCommand myCommand = new OdbcCommand();
        OdbcTransaction myTran = null;
        HttpContext.Current.Session["ErrorPosition"] = "After Creating Objects";
        string SQLString;
        int nID, groupapp;

        // GroupApplicable comes only from strGroupCheck here, because this variant has no parent
        // scheme to inherit from.
        if (strGroupCheck)
            groupapp = 1;
        else
            groupapp = 0;

        try
        {
            exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "10");
            myConnection.ConnectionString = ConnectionString;
            myConnection.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";
            myTran = myConnection.BeginTransaction();
            myCommand.Connection = myConnection;
            myCommand.Transaction = myTran;
            HttpContext.Current.Session["ErrorPosition"] = "After BeginTransaction";

            if (Flag == '0')
            {
                exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "20");

                OdbcCommand myCommand1 = new OdbcCommand("Select max(Slab) from schemeslabs, schememaster where schemeslabs.schemeid=schememaster.id and schememaster.name='" + schemeName + "' and schememaster.fromdate='" + fromDate + "' and schememaster.todate='" + toDate + "'", myConnection);
                myCommand1.Connection = myConnection;
                myCommand1.Transaction = myTran;

                if (myCommand1.ExecuteScalar().ToString() != "")
                    Convert.ToInt32(myCommand1.ExecuteScalar().ToString());

                exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "30");

                HttpContext.Current.Session["ErrorPosition"] = "Before GetNextID For NO 1";
                nID = cmGen.GetNextID(ConnectionString, "SchemeMaster", "Id");
                HttpContext.Current.Session["ErrorPosition"] = "After GetNextID";
                uid = (cmGen.FillZero(nID, 15));
                HttpContext.Current.Session["ErrorPosition"] = "After FillZero For UID";
                nID = cmGen.GetNextID(ConnectionString, "SchemeMaster", "Id");
                HttpContext.Current.Session["ErrorPosition"] = "After GetNextID NO 1";
                mId = (cmGen.FillZero(nID, 15));
                HttpContext.Current.Session["ErrorPosition"] = "After FillZero For MID";

                // Inserts six values by position in SchemeMaster's column order, with groupapp
                // spliced as 0 or 1.
                SQLString = "Insert Into SchemeMaster Values ('" + uid + "','" + schemeName + "','" + fromDate + "','" + toDate + "','" + SchemeArea + "'," + groupapp + ")";
                myCommand.CommandText = SQLString;
                myCommand.ExecuteNonQuery();

                exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "40");

                string strDist = "";
                strDist = "";
                // Licence types become one LICENCETYPE row; L1 and L2 are stored as 'L1','L2'. No
                // non-null entries means no row.
                for (int i = 0; i < licType.Length; i++)
                {
                    if (licType[i] != null)
                    {
                        strDist = strDist + "''" + licType[i] + "'',";
                    }
                }

                if (strDist != "")
                {
                    exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "70");
                    SQLString = "INSERT INTO SCHEMEDETAILS VALUES ('" + uid + "','LICENCETYPE','" + strDist.Remove(strDist.Length - 1, 1) + "')";
                    myCommand.CommandText = SQLString;
                    myCommand.ExecuteNonQuery();
                }


                strDist = "";
                string generateRate = "";
                // Items and rates are collected together, so each non-null item must be a key of
                // ItemRate. A missing key throws KeyNotFoundException, which the OdbcException
                // catch does not handle.
                for (int i = 0; i < Item.Length; i++)
                {
                    if (Item[i] != null)
                    {
                        strDist = strDist + "''" + Item[i] + "'',";
                        generateRate = generateRate + ItemRate[Item[i]] + ",";
                    }
                }

                if (strDist != "")
                {
                    exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "80");
                    SQLString = "INSERT INTO SCHEMEDETAILS VALUES ('" + uid + "','ITEM','" + strDist.Remove(strDist.Length - 1, 1) + "')";
                    myCommand.CommandText = SQLString;
                    myCommand.ExecuteNonQuery();
                }

                // Rates go into GENERATIONRATE in item order, such as 10,12.5, after the trailing
                // comma is trimmed.
                if (generateRate != "")
                {
                    exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster(),Add GENERATIONRATE ", "80");
                    SQLString = "INSERT INTO SCHEMEDETAILS VALUES ('" + uid + "','GENERATIONRATE','" + generateRate.Remove(generateRate.Length - 1, 1) + "')";
                    myCommand.CommandText = SQLString;
                    myCommand.ExecuteNonQuery();
                }

                strDist = "";
                for (int i = 0; i < strCustomer.Length; i++)
                {
                    if (strCustomer[i] != null)
                    {
                        strDist = strDist + "''" + strCustomer[i] + "'',";
                    }
                }

                if (strDist != "")
                {
                    exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "90");
                    SQLString = "INSERT INTO SCHEMEDETAILS VALUES ('" + uid + "','CUSTOMER','" + strDist.Remove(strDist.Length - 1, 1) + "')";
                    myCommand.CommandText = SQLString;
                    myCommand.ExecuteNonQuery();
                }


                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For UserMaster Insert";
            }
            else
            {
                // On edit, only name, dates, area and GroupApplicable are rewritten. All
                // SCHEMEDETAILS rows for mId are then deleted and rebuilt the same way as on
                // create.
                exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "22");
                SQLString = "UPDATE SchemeMaster Set Name='" + schemeName + "',FromDate= '"
                    + fromDate + "',ToDate='" + toDate + "',SchemeArea='" + SchemeArea + "',GroupApplicable=" + groupapp + " where Id='" + mId + "'";
                myCommand.CommandText = SQLString;
                myCommand.ExecuteNonQuery();

                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For UserMaster Update";

                exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "33");
                exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "44");
                SQLString = "DELETE FROM SCHEMEDETAILS WHERE SCHEMEID='" + mId + "'";
                myCommand.CommandText = SQLString;
                myCommand.ExecuteNonQuery();

                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For SchemeDetails Delete";

                string strDist = "";
                strDist = "";
                // The licence, item, rate and customer lists below follow the same rules as the
                // create branch, keyed on mId instead of uid.
                for (int i = 0; i < licType.Length; i++)
                {
                    if (licType[i] != null)
                    {
                        strDist = strDist + "''" + licType[i] + "'',";
                    }
                }

                if (strDist != "")
                {
                    exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "66");
                    SQLString = "INSERT INTO SCHEMEDETAILS VALUES ('" + mId + "','LICENCETYPE','" + strDist.Remove(strDist.Length - 1, 1) + "')";
                    myCommand.CommandText = SQLString;
                    myCommand.ExecuteNonQuery();
                }

                strDist = "";
                string generateRate = "";
                for (int i = 0; i < Item.Length; i++)
                {
                    if (Item[i] != null)
                    {
                        strDist = strDist + "''" + Item[i] + "'',";
                        generateRate = generateRate + ItemRate[Item[i]] + ",";
                    }
                }

                if (strDist != "")
                {
                    exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "77");
                    SQLString = "INSERT INTO SCHEMEDETAILS VALUES ('" + mId + "','ITEM','" + strDist.Remove(strDist.Length - 1, 1) + "')";
                    myCommand.CommandText = SQLString;
                    myCommand.ExecuteNonQuery();
                }

                if (generateRate != "")
                {
                    exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster(),Add GENERATIONRATE ", "80");
                    SQLString = "INSERT INTO SCHEMEDETAILS VALUES ('" + mId + "','GENERATIONRATE','" + generateRate.Remove(generateRate.Length - 1, 1) + "')";
                    myCommand.CommandText = SQLString;
                    myCommand.ExecuteNonQuery();
                }

                strDist = "";
                for (int i = 0; i < strCustomer.Length; i++)
                {
                    if (strCustomer[i] != null)
                    {
                        strDist = strDist + "''" + strCustomer[i] + "'',";
                    }
                }

                if (strDist != "")
                {
                    exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "88");
                    SQLString = "INSERT INTO SCHEMEDETAILS VALUES ('" + mId + "','CUSTOMER','" + strDist.Remove(strDist.Length - 1, 1) + "')";
                    myCommand.CommandText = SQLString;
                    myCommand.ExecuteNonQuery();
                }
            }
            myTran.Commit();
            schemeid = mId;
        }
        catch (OdbcException odbce)
        {
            if (myTran != null)
            {
                // Only ODBC failures are rolled back, logged and printed. They are not rethrown,
                // so schemeid stays empty.
                myTran.Rollback();
            }
            exp.WriteToLog("SchemeClass Class, Update", odbce.ToString());
            Console.WriteLine(odbce.Message.ToString());
        }
        finally
        {
            if (myConnection.State == ConnectionState.Open)
            {
                myConnection.Close();
            }
        }
    }

    /// <summary>
    /// Saves a scheme that targets brands or items and can have child schemes. A child (non-empty
    /// parentscheme) takes GroupApplicable and its BRAND or ITEM list from the parent's rows. A
    /// parent builds that list from Brand, or from Item when Brand[0] is null or empty. Create runs
    /// only when GetID returns 0 for the name. Edit rebuilds SCHEMEDETAILS and pushes the list and
    /// GroupApplicable to children. Brand needs at least one element, since Brand[0] is read
    /// directly.
    /// </summary>
    public void UpdateSchemeMasterTORNEVIO(string ConnectionString, string mId, string uid, string schemeName, string fromDate, string toDate, string[] licType, string[] Item, string[] Brand, string[] strCustomer, Char Flag, bool loginStatus, string SchemeArea, bool strGroupCheck, string parentscheme, string[] strCustomerGroup, bool AvgGrp, out string schemeid)
    {
        schemeid = "";
        HttpContext.Current.Session["ErrorLocation"] = "SchemeClass Class, Update Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before Creating Objects";
        GenClass cmGen = new GenClass();
        OdbcConnection myConnection = new OdbcConnection();
        OdbcCommand myCommand = new OdbcCommand();
        OdbcTransaction myTran = null;
        HttpContext.Current.Session["ErrorPosition"] = "After Creating Objects";
        string SQLString;
        int nID, groupapp, Avggrp;

        try
        {
            exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "10");
            myConnection.ConnectionString = ConnectionString;
            myConnection.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";
            myTran = myConnection.BeginTransaction();
            myCommand.Connection = myConnection;
            myCommand.Transaction = myTran;
            HttpContext.Current.Session["ErrorPosition"] = "After BeginTransaction";

            // Groupavg is stored as 1 or 0 from AvgGrp.
            if (AvgGrp)
                Avggrp = 1;
            else
                Avggrp = 0;

            // A child copies GroupApplicable from its parent's row. A null scalar becomes 0, and a
            // NULL value throws InvalidCastException.
            if (parentscheme == "")
            {
                if (strGroupCheck)
                    groupapp = 1;
                else
                    groupapp = 0;
            }
            else
            {
                SQLString = "select groupapplicable from schememaster where id = '" + parentscheme + "'";
                myCommand.CommandText = SQLString;
                groupapp = Convert.ToInt32(myCommand.ExecuteScalar());
            }

            if (Flag == '0')
            {
                exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "20");

                int id = 0;
                id = cmGen.GetID(ConnectionString, "SchemeMaster", "Name", schemeName);
                if (id == 0)
                {
                    OdbcCommand myCommand1 = new OdbcCommand("Select max(Slab) from schemeslabs, schememaster where schemeslabs.schemeid=schememaster.id and schememaster.name='" + schemeName + "' and schememaster.fromdate='" + fromDate + "' and schememaster.todate='" + toDate + "'", myConnection);
                    myCommand1.Connection = myConnection;
                    myCommand1.Transaction = myTran;

                    if (myCommand1.ExecuteScalar().ToString() != "")
                        Convert.ToInt32(myCommand1.ExecuteScalar().ToString());

                    exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "30");

                    HttpContext.Current.Session["ErrorPosition"] = "Before GetNextID For NO 1";
                    nID = cmGen.GetNextID(ConnectionString, "SchemeMaster", "Id");
                    HttpContext.Current.Session["ErrorPosition"] = "After GetNextID";
                    uid = (cmGen.FillZero(nID, 15));
                    HttpContext.Current.Session["ErrorPosition"] = "After FillZero For UID";
                    nID = cmGen.GetNextID(ConnectionString, "SchemeMaster", "Id");
                    HttpContext.Current.Session["ErrorPosition"] = "After GetNextID NO 1";
                    mId = (cmGen.FillZero(nID, 15));
                    HttpContext.Current.Session["ErrorPosition"] = "After FillZero For MID";

                    // Inserts eight values by position: the six of the simpler variant plus
                    // parentscheme and Groupavg.
                    SQLString = "Insert Into SchemeMaster Values ('" + uid + "','" + schemeName + "','" + fromDate + "','" + toDate + "','" + SchemeArea + "'," + groupapp + ",'" + parentscheme + "'," + Avggrp + ")";
                    myCommand.CommandText = SQLString;
                    myCommand.ExecuteNonQuery();

                    exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "40");
                    string strDist = "";
                    strDist = "";
                    for (int i = 0; i < licType.Length; i++)
                    {
                        if (licType[i] != null)
                        {
                            strDist = strDist + "''" + licType[i] + "'',";
                        }
                    }

                    if (strDist != "")
                    {
                        exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "70");
                        SQLString = "INSERT INTO SCHEMEDETAILS VALUES ('" + uid + "','LICENCETYPE','" + strDist.Remove(strDist.Length - 1, 1) + "')";
                        myCommand.CommandText = SQLString;
                        myCommand.ExecuteNonQuery();
                    }


                    strDist = "";
                    if (parentscheme == "")//Condition to ensure parent scheme's have Brand/Item saved
                    {
                        string strDist1 = "";
                        string hold = "";
                        string reqdist = "";
                        // A non-empty first brand selects brand mode: a BRAND row is stored and
                        // Item is ignored; otherwise the ITEM list is stored. In brand mode an
                        // entry is skipped only when it equals the brand added just before it,
                        // because hold keeps only the latest one. B1, B1, B2, B1 therefore gives
                        // ''B1'',''B2'',''B1''.
                        if (Brand[0] != null && Brand[0] != "")
                        {
                            for (int i = 0; i < Brand.Length; i++)
                            {
                                if (Brand[i] != null)
                                {
                                    strDist1 = "";
                                    strDist = strDist + "''" + Brand[i] + "'',";
                                    strDist1 = "''" + Brand[i] + "''";
                                    if (!(hold.Contains(strDist1)))
                                    {
                                        reqdist = reqdist + "''" + Brand[i] + "'',";
                                        hold = "''" + Brand[i] + "''";
                                    }
                                }
                            }
                            // reqdist supplies the stored brand list, with its trailing comma
                            // removed, rather than the running strDist.
                            strDist = "";
                            strDist = reqdist.Remove(reqdist.Length - 1, 1);
                            SQLString = "INSERT INTO SCHEMEDETAILS VALUES ('" + uid + "','BRAND','" + strDist + "')";
                        }
                        else
                        {
                            for (int i = 0; i < Item.Length; i++)
                            {
                                if (Item[i] != null)
                                {
                                    strDist = strDist + "''" + Item[i] + "'',";
                                }
                            }
                            // In item mode at least one non-null item is required. Otherwise
                            // Remove on the empty list throws ArgumentOutOfRangeException.
                            SQLString = "INSERT INTO SCHEMEDETAILS VALUES ('" + uid + "','ITEM','" + strDist.Remove(strDist.Length - 1, 1) + "')";

                        }
                    }
                    else
                    {
                        // A child copies the parent's stored BRAND list, so the parent must have
                        // that row. When it is missing, ExecuteScalar returns null and ToString
                        // throws NullReferenceException. Doubling the quotes of a stored value
                        // such as 'B1','B2' lets it sit inside the new literal and be stored
                        // unchanged.
                        if (Brand[0] != null && Brand[0] != "")
                        {
                            SQLString = "SELECT CONTROLVALUE FROM SCHEMEDETAILS WHERE CONTROLID='BRAND' AND SCHEMEID = '" + parentscheme + "'";
                            OdbcCommand cmd = new OdbcCommand(SQLString, myConnection);
                            cmd.Transaction = myTran;
                            Object val = (Object)cmd.ExecuteScalar();
                            strDist = val.ToString();
                            //To put quotes
                            strDist = strDist.Replace("'", "''");
                            SQLString = "INSERT INTO SCHEMEDETAILS VALUES ('" + uid + "','BRAND','" + strDist + "')";
                        }
                        else
                        {
                            // This is the item-mode form of the copy: the parent's ITEM row must
                            // exist, and its quotes are doubled the same way.
                            SQLString = "SELECT CONTROLVALUE FROM SCHEMEDETAILS WHERE CONTROLID='ITEM' AND SCHEMEID = '" + parentscheme + "'";
                            OdbcCommand cmd = new OdbcCommand(SQLString, myConnection);
                            cmd.Transaction = myTran;
                            Object val = (Object)cmd.ExecuteScalar();
                            strDist = val.ToString();
                            //To put quotes
                            strDist = strDist.Replace("'", "''");
                            SQLString = "INSERT INTO SCHEMEDETAILS VALUES ('" + uid + "','ITEM','" + strDist + "')";
                        }
                    }


                    // Runs the detail statement prepared by whichever branch ran, but only when a
                    // list was produced.
                    if (strDist != "")
                    {
                        exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "80");
                        myCommand.CommandText = SQLString;
                        myCommand.ExecuteNonQuery();
                    }


                    strDist = "";
                    for (int i = 0; i < strCustomer.Length; i++)
                    {
                        if (strCustomer[i] != null)
                        {
                            strDist = strDist + "''" + strCustomer[i] + "'',";
                        }
                    }

                    if (strDist != "")
                    {
                        exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "90");
                        SQLString = "INSERT INTO SCHEMEDETAILS VALUES ('" + uid + "','CUSTOMER','" + strDist.Remove(strDist.Length - 1, 1) + "')";
                        myCommand.CommandText = SQLString;
                        myCommand.ExecuteNonQuery();
                    }

                    strDist = "";
                    // Customer groups get their own CUSTOMERGROUP row, built the same way as the
                    // customer list.
                    for (int i = 0; i < strCustomerGroup.Length; i++)
                    {
                        if (strCustomerGroup[i] != null)
                        {
                            strDist = strDist + "''" + strCustomerGroup[i] + "'',";
                        }
                    }

                    if (strDist != "")
                    {
                        exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "90");
                        SQLString = "INSERT INTO SCHEMEDETAILS VALUES ('" + uid + "','CUSTOMERGROUP','" + strDist.Remove(strDist.Length - 1, 1) + "')";
                        myCommand.CommandText = SQLString;
                        myCommand.ExecuteNonQuery();
                    }
                }



                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For UserMaster Insert";
            }
            else
            {
                exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "22");
                // On edit, the master row is rewritten, including ParentScheme and Groupavg.
                // GroupApplicable is then copied to every child scheme of mId.
                SQLString = "UPDATE SchemeMaster Set Name='" + schemeName + "',FromDate= '"
                    + fromDate + "',ToDate='" + toDate + "',SchemeArea='" + SchemeArea + "',GroupApplicable=" + groupapp + ", ParentScheme='" + parentscheme + "', Groupavg=" + Avggrp
                    + " where Id='" + mId + "'";
                myCommand.CommandText = SQLString;
                myCommand.ExecuteNonQuery();

                SQLString = "UPDATE SchemeMaster Set GroupApplicable=" + groupapp + " where ParentScheme ='" + mId + "'";
                myCommand.CommandText = SQLString;
                myCommand.ExecuteNonQuery();

                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For UserMaster Update";

                exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "33");
                exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "44");
                // Deletes all detail rows for mId, which are then rebuilt from the arguments
                // within the same transaction.
                SQLString = "DELETE FROM SCHEMEDETAILS WHERE SCHEMEID='" + mId + "'";
                myCommand.CommandText = SQLString;
                myCommand.ExecuteNonQuery();

                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For SchemeDetails Delete";

                string strDist = "";
                strDist = "";
                for (int i = 0; i < licType.Length; i++)
                {
                    if (licType[i] != null)
                    {
                        strDist = strDist + "''" + licType[i] + "'',";
                    }
                }

                if (strDist != "")
                {
                    exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "66");
                    SQLString = "INSERT INTO SCHEMEDETAILS VALUES ('" + mId + "','LICENCETYPE','" + strDist.Remove(strDist.Length - 1, 1) + "')";
                    myCommand.CommandText = SQLString;
                    myCommand.ExecuteNonQuery();
                }


                strDist = "";
                // The parent/child split works as on create, except that here the list is only
                // prepared; the block further down stores it.
                if (parentscheme == "")//Condition to ensure parent scheme's have Brand/Item saved
                {
                    string strDist1 = "";
                    string hold = "";
                    string reqdist = "";
                    if (Brand[0] != null && Brand[0] != "")
                    {
                        for (int i = 0; i < Brand.Length; i++)
                        {
                            if (Brand[i] != null)
                            {
                                strDist1 = "";
                                strDist = strDist + "''" + Brand[i] + "'',";
                                strDist1 = "''" + Brand[i] + "''";
                                if (!(hold.Contains(strDist1)))
                                {
                                    reqdist = reqdist + "''" + Brand[i] + "'',";
                                    hold = "''" + Brand[i] + "''";
                                }
                            }
                        }
                        strDist = "";
                        strDist = reqdist.Remove(reqdist.Length - 1, 1);
                    }
                    else
                    {
                        for (int i = 0; i < Item.Length; i++)
                        {
                            if (Item[i] != null)
                            {
                                strDist = strDist + "''" + Item[i] + "'',";
                            }
                        }
                        // An item list with no non-null entries makes this Remove throw
                        // ArgumentOutOfRangeException.
                        strDist = strDist.Remove(strDist.Length - 1, 1);
                    }
                }
                else
                {
                    if (Brand[0] != null && Brand[0] != "")
                    {
                        SQLString = "SELECT CONTROLVALUE FROM SCHEMEDETAILS WHERE CONTROLID='BRAND' AND SCHEMEID = '" + parentscheme + "'";
                        OdbcCommand cmd = new OdbcCommand(SQLString, myConnection);
                        cmd.Transaction = myTran;
                        Object val = (Object)cmd.ExecuteScalar();
                        strDist = val.ToString();
                        //To put quotes
                        strDist = strDist.Replace("'", "''");
                    }
                    else
                    {
                        SQLString = "SELECT CONTROLVALUE FROM SCHEMEDETAILS WHERE CONTROLID='ITEM' AND SCHEMEID = '" + parentscheme + "'";
                        OdbcCommand cmd = new OdbcCommand(SQLString, myConnection);
                        cmd.Transaction = myTran;
                        Object val = (Object)cmd.ExecuteScalar();
                        strDist = val.ToString();
                        //To put quotes
                        strDist = strDist.Replace("'", "''");
                    }
                }

                // Stores the list under BRAND or ITEM for mId, then overwrites the same ControlId
                // on every child of mId. Children therefore follow the parent's selection after an
                // edit.
                if (strDist != "")
                {
                    if (Brand[0] != null && Brand[0] != "")
                    {
                        SQLString = "INSERT INTO SCHEMEDETAILS VALUES ('" + mId + "','BRAND','" + strDist + "')";
                        exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "79.50");
                        myCommand.CommandText = SQLString;
                        myCommand.ExecuteNonQuery();

                        SQLString = "UPDATE SCHEMEDETAILS set Controlvalue = '" + strDist + "' where controlid = 'BRAND' and schemeid in (select id from schememaster where parentscheme = '" + mId + "')";
                    }
                    else
                    {
                        SQLString = "INSERT INTO SCHEMEDETAILS VALUES ('" + mId + "','ITEM','" + strDist + "')";
                        exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "80");
                        myCommand.CommandText = SQLString;
                        myCommand.ExecuteNonQuery();

                        SQLString = "UPDATE SCHEMEDETAILS set Controlvalue = '" + strDist + "' where controlid = 'item' and schemeid in (select id from schememaster where parentscheme = '" + mId + "')";
                    }

                    myCommand.CommandText = SQLString;
                    myCommand.ExecuteNonQuery();
                }



                strDist = "";
                // Customers and then customer groups are rebuilt as single quoted-list rows, and
                // an empty or all-null array writes none.
                for (int i = 0; i < strCustomer.Length; i++)
                {
                    if (strCustomer[i] != null)
                    {
                        strDist = strDist + "''" + strCustomer[i] + "'',";
                    }
                }

                if (strDist != "")
                {
                    exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "88");
                    SQLString = "INSERT INTO SCHEMEDETAILS VALUES ('" + mId + "','CUSTOMER','" + strDist.Remove(strDist.Length - 1, 1) + "')";
                    myCommand.CommandText = SQLString;
                    myCommand.ExecuteNonQuery();
                }


                strDist = "";
                for (int i = 0; i < strCustomerGroup.Length; i++)
                {
                    if (strCustomerGroup[i] != null)
                    {
                        strDist = strDist + "''" + strCustomerGroup[i] + "'',";
                    }
                }

                if (strDist != "")
                {
                    exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "90");
                    SQLString = "INSERT INTO SCHEMEDETAILS VALUES ('" + mId + "','CUSTOMERGROUP','" + strDist.Remove(strDist.Length - 1, 1) + "')";
                    myCommand.CommandText = SQLString;
                    myCommand.ExecuteNonQuery();
                }
            }
            // schemeid is assigned only after a successful commit.
            myTran.Commit();
            schemeid = mId;
        }
        catch (OdbcException odbce)
        {
            if (myTran != null)
            {
                // Only ODBC failures are rolled back here. They are logged and printed but not
                // rethrown, which leaves schemeid empty.
                myTran.Rollback();
            }
            exp.WriteToLog("SchemeClass Class, Update", odbce.ToString());
            Console.WriteLine(odbce.Message.ToString());
        }
        finally
        {
            if (myConnection.State == ConnectionState.Open)
            {
                myConnection.Close();
            }
        }
    }

    /// <summary>
    /// Performs no work and returns true.
    /// </summary>
    public bool del()
    {

        return true;
    }
}

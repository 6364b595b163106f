/*
 * Serves type-ahead suggestions. Each web method takes the typed text, and often a context key,
 * and builds a SQL query limited to what the session's user may see. It runs that query on the
 * SqlConnectionString database and returns each row as a JSON Name/Id pair made by
 * AutoCompleteItem. The login, user or area id comes from the ASP.NET session, so callers need a
 * session that a prior login filled. Most methods open their own connection, read all rows, and
 * add a single "---no data found---" item with id 0 when nothing matched; on an error inside the
 * try they log through the Export instance and return whatever rows were already gathered.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Data.SqlClient;
using System.Data;
using System.Collections.Generic;

/// <summary>
/// Exposed as an ASMX service; the ScriptService attribute lets page script call these methods and
/// receive their string arrays as JSON.
/// </summary>
[WebService(Namespace = "http://tempuri.org/")]
[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
[System.Web.Script.Services.ScriptService]
public class Customer_history : System.Web.Services.WebService
{

    /// <summary>
    /// Logger used by every catch block below. Each method passes its own label and the full
    /// exception text, and the exception is not rethrown, so callers only ever see an array.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// Used only by GetCustomerDetails_Link, for single-value lookups against the
    /// "ConnectionString" setting rather than SqlConnectionString.
    /// </summary>
    GenClass objGen = new GenClass();
    public Customer_history()
    {

    }

    [WebMethod]
    public string HelloWorld()
    {
        return "Hello World";
    } 
    #region HistoryAnalysis

    /// <summary>
    /// Searches the user's customers, firms and groups in two passes, so names that start with the
    /// text come before names that only contain it. EnableSession = true is what gives this method
    /// a Session; without it Session is null and reading LoginId throws.
    /// </summary>
    [WebMethod(EnableSession = true)]
    public string[] GetCust_name(string prefixText)
    {
        string strCon, strSql;
        string strLoginId;
        strCon = ConfigurationSettings.AppSettings["SqlConnectionString"];
        strLoginId = ((string)(Session["LoginId"]));
        List<string> items = new List<string>();

        // strCon.Trim() runs before the try, so a missing SqlConnectionString setting throws out
        // of the method without being logged.
        SqlConnection sqlConn = new SqlConnection(strCon.Trim());

        try
        {
            sqlConn.Open();

           
            // Three kinds of rows are unioned, each limited to customers returned by
            // fnGetCustomersOfUser(@LoginId). Customers match on party but show PARTYHISTORY, with
            // id 'P' + customerid. Firms show FIRMNAME + '(F)' with id 'F' + GroupFirmId, and only
            // when GroupFirmId is not blank. Groups show CUSTOMERGROUP + '(G)' with id 'G' +
            // CUSTOMERGROUPID. The id letter tells the caller which kind was picked. UNION also
            // drops duplicate pairs, so a firm shared by many customers yields one row.
            strSql = "SELECT PARTYHISTORY as Name ,'P' + customerid as id FROM pcustomer,(select distinct customerid as CustId from fnGetCustomersOfUser(@LoginId)) as Customers where customerId = CustId and party like @prefixText union "
                + "select distinct FIRMNAME + '(F)' ,'F' + GroupFirmId from PCustomer ,(select distinct customerid as CustId from fnGetCustomersOfUser(@LoginId)) as Customers where customerId = CustId and FIRMNAME like @prefixText and GroupFirmId <> '' union "
                + "select distinct CUSTOMERGROUP + '(G)','G' + CUSTOMERGROUPID from PCustomer,(select distinct customerid as CustId from fnGetCustomersOfUser(@LoginId)) as Customers where customerId = CustId and CUSTOMERGROUP like @prefixText ";

            SqlCommand sqlCmd = new SqlCommand(strSql.Trim(), sqlConn);
            // Typed "abc " becomes "abc%", a starts-with pattern. Size 50 caps the value sent, so
            // a longer typed text loses its end.
            sqlCmd.Parameters.Add("@prefixText", SqlDbType.VarChar, 50).Value = prefixText.Trim() + "%";
            // A session without LoginId sends an empty string, so the query still runs, with ''
            // passed to the user function.
            sqlCmd.Parameters.Add("@LoginId", SqlDbType.VarChar).Value = strLoginId ?? string.Empty;
            SqlDataReader dataReader = sqlCmd.ExecuteReader();
            if (dataReader != null)
            {
                while (dataReader.Read())
                {
                    items.Add(AutoCompleteItem(Convert.ToString(dataReader["Name"]), Convert.ToString(dataReader["ID"])));
                }
            }
            // Closing the connection also ends the first reader. Without this, the open reader
            // would still hold the connection when the second command runs, and that command would
            // fail.
            sqlConn.Close();
            //to display remaining data other than search string starts with
            sqlConn.Open();
            // @prefixText already ends in '%', so '%' + @prefixText gives '%abc%'. With the "not
            // like 'abc%'" condition, this pass returns names that contain the text but do not
            // start with it. The two passes never return the same name, and these rows are
            // appended after the first pass's rows.
            strSql = "SELECT PARTYHISTORY as Name ,'P' + customerid as id FROM pcustomer,(select distinct customerid as CustId from fnGetCustomersOfUser(@LoginId)) as Customers where customerId = CustId and party not like @prefixText and party like '%' + @prefixText union "
                + "select distinct FIRMNAME + '(F)' ,'F' + GroupFirmId from PCustomer ,(select distinct customerid as CustId from fnGetCustomersOfUser(@LoginId)) as Customers where customerId = CustId and FIRMNAME not like @prefixText and FIRMNAME like '%' + @prefixText and GroupFirmId <> '' union "
                + "select distinct CUSTOMERGROUP + '(G)','G' + CUSTOMERGROUPID from PCustomer,(select distinct customerid as CustId from fnGetCustomersOfUser(@LoginId)) as Customers where customerId = CustId and CUSTOMERGROUP not like @prefixText and CUSTOMERGROUP like '%' + @prefixText ";
            sqlCmd = new SqlCommand(strSql.Trim(), sqlConn);
            sqlCmd.Parameters.Add("@prefixText", SqlDbType.VarChar, 50).Value = prefixText.Trim() + "%";
            sqlCmd.Parameters.Add("@LoginId", SqlDbType.VarChar).Value = strLoginId ?? string.Empty;
            dataReader = sqlCmd.ExecuteReader();
            if (dataReader != null)
            {
                while (dataReader.Read())
                {
                    items.Add(AutoCompleteItem(Convert.ToString(dataReader["Name"]), Convert.ToString(dataReader["ID"])));
                }
            }
            sqlConn.Close();
            // The cap counts both passes together. With 1001 rows, the caller gets one prompt item
            // with id 0 instead of a list; exactly 1000 rows are kept as they are.
            if (items.Count > 1000)
            {
                items.Clear();
                items.Add(AutoCompleteItem("---Modify search criteria---", "0"));
            }
            // Checked after the cap, so the no-data item appears only when both passes found
            // nothing.
            if (items.Count == 0)
            {
                items.Add(AutoCompleteItem("---no data found---", "0"));
            }

        }

        catch (Exception ex)
        {
            // The items gathered before the failure are still returned. For example, if the second
            // query fails, the caller gets the first pass's rows and no no-data item.
            exp.WriteToLog("Customer_history.cs :GetCust_name Operation ", ex.ToString());

        }
        finally
        {
            if (sqlConn.State == System.Data.ConnectionState.Open)
                sqlConn.Close();

        }

        return items.ToArray();
    }

    /// <summary>
    /// Contains-search over the user's customers. The pattern is tested against party followed by
    /// the ERP code (a space when null), so typing part of an ERP code also finds the customer.
    /// Each row displays "Party,Area,LicenceType,LicenceNo", with " (CLOSED)" after the party when
    /// isActive is 0. Under SQL Server's default null handling, a null piece makes the whole Name
    /// null, and Convert.ToString turns DBNull into "".
    /// </summary>
    [WebMethod(EnableSession = true)]
    public string[] GetCustomername(string prefixText)
    {
        string strCon, strSql;
        string strLoginId;
        strCon = ConfigurationSettings.AppSettings["SqlConnectionString"];
        strLoginId = ((string)(Session["LoginId"]));
        List<string> items = new List<string>();

        SqlConnection sqlConn = new SqlConnection(strCon.Trim());

        try
        {
            sqlConn.Open();
            strSql = "SELECT CASE WHEN isActive = 1 then RTRIM(PARTY) when isActive = 0 then RTRIM(PARTY) + ' (CLOSED)' end +','+AREA+','+LICENCETYPE+','+LICENCENO as Name ,customerid as id FROM pcustomer,(select distinct Customerid as CustId from fnGetCustomersOfUser (@LoginId)) as Customers where pcustomer.customerId = Customers.CustId and party+isnull(erpcode,' ') like @prefixText ORDER BY party";
            SqlCommand sqlCmd = new SqlCommand(strSql.Trim(), sqlConn);
            // Leading and trailing '%' make this a contains match: "ab" becomes "%ab%".
            sqlCmd.Parameters.Add("@prefixText", SqlDbType.VarChar, 50).Value = "%" + prefixText.Trim() + "%";
            sqlCmd.Parameters.Add("@LoginId", SqlDbType.VarChar).Value = strLoginId ?? string.Empty;
            SqlDataReader dataReader = sqlCmd.ExecuteReader();
            if (dataReader != null)
            {
                while (dataReader.Read())
                {
                    items.Add(AutoCompleteItem(Convert.ToString(dataReader["Name"]), Convert.ToString(dataReader["ID"])));
                }
            }
            if (items.Count == 0)
            {
                items.Add(AutoCompleteItem("---no data found---", "0"));
            }

        }

        catch (Exception ex)
        {
            exp.WriteToLog("Customer_history.cs :GetCustomername Operation ", ex.ToString());

        }
        finally
        {
            if (sqlConn.State == System.Data.ConnectionState.Open)
                sqlConn.Close();

        }

        return items.ToArray();
    }

    /// <summary>
    /// Like GetCustomername, but draws customers from fnGetCustomersOnly, adds BRANCH to the
    /// display text, and can narrow by location. An empty contextKey means no location filter;
    /// otherwise the key is "SearchBy:LocationId".
    /// </summary>
    [WebMethod(EnableSession = true)]
    public string[] GetCustomername_State(string prefixText,string contextKey)
    {
        string strCon, strSql;
        string strLoginId;
        string[] strSplitData;
        string strSearchBy;
        string strLocationId;
        strCon = ConfigurationSettings.AppSettings["SqlConnectionString"];
        strLoginId = ((string)(Session["LoginId"]));
        strSql = string.Empty;
        strSearchBy = string.Empty;
        strLocationId = string.Empty;
        List<string> items = new List<string>();

        SqlConnection sqlConn = new SqlConnection(strCon.Trim());

        try
        {
            sqlConn.Open();
            // Only the exact empty string takes this branch. A null key goes to the else branch,
            // where Split throws; the error is logged and an empty array is returned.
            if (contextKey == "")
            {
                strSql = "SELECT CASE WHEN pcustomer.isActive = 1 then RTRIM(pcustomer.PARTY) when pcustomer.isActive = 0 then RTRIM(pcustomer.PARTY) + ' (CLOSED)' end +','+pcustomer.AREA+','+pcustomer.BRANCH+','+pcustomer.LICENCETYPE+','+pcustomer.LICENCENO as Name ,pcustomer.customerid as id FROM pcustomer,(select customerid as CustId from fnGetCustomersOnly(@LoginId)) as Customers where pcustomer.customerId = Customers.CustId and party+isnull(erpcode,' ') like @prefixText ORDER BY party";
            }
            else
            {
                // The key needs at least one ':'. For example, "STATE" alone has no second part,
                // indexing [1] throws, and the error is logged.
                strSplitData = contextKey.Split(':');
                strSearchBy = strSplitData[0].ToString();
                strLocationId = strSplitData[1].ToString();
                // The comparison ignores case, so "state:12" and ":12" both take this branch. It
                // keeps customers whose area id is listed in AreaParentList with an AreaParentId
                // containing the location id.
                if ((strSearchBy.ToUpper() == "STATE") || (strSearchBy == ""))
                {
                    strSql = "SELECT CASE WHEN pcustomer.isActive = 1 then RTRIM(pcustomer.PARTY) when pcustomer.isActive = 0 then RTRIM(pcustomer.PARTY) + ' (CLOSED)' end +','+pcustomer.AREA+','+pcustomer.BRANCH+','+pcustomer.LICENCETYPE+','+pcustomer.LICENCENO as Name ,pcustomer.customerid as id FROM pcustomer,(select customerid as CustId from fnGetCustomersOnly(@LoginId)) as Customers,(select areaid from AreaParentList where AreaParentId like '%' + @LocationId + '%') as arealist where pcustomer.customerId = Customers.CustId and pcustomer.areaid = arealist.areaid and party+isnull(erpcode,' ') like @prefixText ORDER BY party";
                }
                else
                {
                    // Any other search-by word compares the customer's BranchId with the location
                    // id for equality.
                    strSql = "SELECT CASE WHEN pcustomer.isActive = 1 then RTRIM(pcustomer.PARTY) when pcustomer.isActive = 0 then RTRIM(pcustomer.PARTY) + ' (CLOSED)' end +','+pcustomer.AREA+','+pcustomer.BRANCH+','+pcustomer.LICENCETYPE+','+pcustomer.LICENCENO as Name ,pcustomer.customerid as id FROM pcustomer,(select customerid as CustId from fnGetCustomersOnly(@LoginId)) as Customers where pcustomer.customerId = Customers.CustId" 
                    +" and pcustomer.BranchId=@LocationId and party+isnull(erpcode,' ') like @prefixText ORDER BY party";
                }
               
            }
            SqlCommand sqlCmd = new SqlCommand(strSql.Trim(), sqlConn);
            sqlCmd.Parameters.Add("@prefixText", SqlDbType.VarChar, 50).Value = "%" + prefixText.Trim() + "%";
            sqlCmd.Parameters.Add("@LoginId", SqlDbType.VarChar).Value = strLoginId ?? string.Empty;
            // Bound on every path, and empty when the key is empty, so one parameter set serves
            // all three query texts.
            sqlCmd.Parameters.Add("@LocationId", SqlDbType.VarChar).Value = strLocationId;
            SqlDataReader dataReader = sqlCmd.ExecuteReader();
            if (dataReader != null)
            {
                while (dataReader.Read())
                {
                    items.Add(AutoCompleteItem(Convert.ToString(dataReader["Name"]), Convert.ToString(dataReader["ID"])));
                }
            }
            if (items.Count == 0)
            {
                items.Add(AutoCompleteItem("---no data found---", "0"));
            }

        }

        catch (Exception ex)
        {
            exp.WriteToLog("Customer_history.cs :GetCustomername Operation ", ex.ToString());

        }
        finally
        {
            if (sqlConn.State == System.Data.ConnectionState.Open)
                sqlConn.Close();

        }

        return items.ToArray();
    }

    /// <summary>
    /// Contains-search on party among the user's customers, displayed as "Party,Area". A non-empty
    /// contextKey keeps only customers whose area has an AreaParentList row with an AreaParentId
    /// containing the key.
    /// </summary>
    [WebMethod(EnableSession = true)]
    public string[] GetCustomer_name(string prefixText,string contextKey)
    {
        string strCon, strSql;
        string strLoginId;
        strCon = ConfigurationSettings.AppSettings["SqlConnectionString"];
        strLoginId = ((string)(Session["LoginId"]));
        List<string> items = new List<string>();

        SqlConnection sqlConn = new SqlConnection(strCon.Trim());

        try
        {
            sqlConn.Open();
            strSql = "";
            // A null key is not "", so it takes the area branch with @ContextKey bound to ''. The
            // pattern '%%' then matches any area row with a non-null parent id.
            if (contextKey == "")
            {
                strSql = "SELECT CASE WHEN isActive = 1 then RTRIM(PARTY) when isActive = 0 then RTRIM(PARTY) + ' (CLOSED)' end + ','+ AREA as Name ,customerid as id FROM pcustomer,(select distinct Customerid as CustId from fnGetCustomersOfUser (@LoginId)) as Customers where PCustomer.CustomerId = Customers.CustId and party like @prefixText ORDER BY party";
            }
            else
            {
                strSql = "SELECT CASE WHEN isActive = 1 then RTRIM(PARTY) when isActive = 0 then RTRIM(PARTY) + ' (CLOSED)' end +','+ pcustomer.AREA as Name ,customerid as id FROM pcustomer,AreaParentList,(select distinct Customerid as CustId from fnGetCustomersOfUser (@LoginId)) as Customers where pcustomer.areaid = AreaParentList.Areaid and PCustomer.CustomerId = Customers.CustId and AreaParentId like '%' + @ContextKey + '%' and party like @prefixText ORDER BY party";
            }
            SqlCommand sqlCmd = new SqlCommand(strSql.Trim(), sqlConn);
            sqlCmd.Parameters.Add("@prefixText", SqlDbType.VarChar, 50).Value = "%" + prefixText.Trim() + "%";
            sqlCmd.Parameters.Add("@LoginId", SqlDbType.VarChar).Value = strLoginId ?? string.Empty;
            sqlCmd.Parameters.Add("@ContextKey", SqlDbType.VarChar).Value = contextKey ?? string.Empty;
            SqlDataReader dataReader = sqlCmd.ExecuteReader();
            if (dataReader != null)
            {
                while (dataReader.Read())
                {
                    items.Add(AutoCompleteItem(Convert.ToString(dataReader["Name"]), Convert.ToString(dataReader["ID"])));
                }
            }
            if (items.Count == 0)
            {
                items.Add(AutoCompleteItem("---no data found---", "0"));
            }

        }

        catch (Exception ex)
        {
            exp.WriteToLog("Customer_history.cs :GetCustomer_name Operation ", ex.ToString());

        }
        finally
        {
            if (sqlConn.State == System.Data.ConnectionState.Open)
                sqlConn.Close();

        }

        return items.ToArray();
    }

    /// <summary>
    /// Lists link and log records, or already-linked customers, for one distributor or for all of
    /// them. contextKey is "DistributorId,TypeOfData,LinkWith". TypeOfData picks New, which returns
    /// link or log rows, or Linked, which returns real customers. LinkWith "True" keeps only rows
    /// with sales.
    /// </summary>
    [WebMethod(EnableSession = true)]
    public string[] GetCustomername_Link(string prefixText, string contextKey)
    {
        string strCon, strSql;
        string strLoginId;
        strCon = ConfigurationSettings.AppSettings["SqlConnectionString"];
        strLoginId = ((string)(Session["LoginId"]));
        List<string> items = new List<string>();

        SqlConnection sqlConn = new SqlConnection(strCon.Trim());

        try
        {
            sqlConn.Open();
            strSql = "";
            string strLinkType = "";
            string strDistributorId = "", strTypeOfData, strLinkWith, strHistoryId;
            if (contextKey != null)
            {
                // The key is parsed by comma positions. For "D0012,New,True": distributor "D0012",
                // link type "D001", strHistoryId "New,True", strLinkWith "True", strTypeOfData
                // "New". A key with fewer than two commas, or a distributor part shorter than four
                // characters, makes Substring or Remove throw, and the error is logged.
                strDistributorId = contextKey.Substring(0, contextKey.IndexOf(","));
                strLinkType = strDistributorId.Substring(0, 4);
                strHistoryId = contextKey.Remove(0, contextKey.IndexOf(",")+1);
                strLinkWith = strHistoryId.Remove(0, strHistoryId.IndexOf(",") + 1);
                strTypeOfData = strHistoryId.Remove(strHistoryId.IndexOf(","));
                
                // The link type is compared with "All " including its trailing space, so the first
                // part must begin with those four characters. For all distributors, this takes
                // CustomerLink and CustomerLog rows that target some distributor's unkcustomerid,
                // where the login appears in that customer's CUSTOMERDIVISIONSALESMAN.PARENTIDLIST
                // (charindex > 0). The _LINK_ or _LOG_ marker in the id tells which table a row
                // came from.
                if (strLinkType == "All " && strTypeOfData == "New")
                {
                    strSql = "SELECT distinct Name +','+LICENCETYPE+','+LICENCENO as Name ,"
                        + " distributorid + code + '_LINK_' + cast(CustomerLink.ID as varchar) as id FROM customerlink, "
                        + " (select unkcustomerid from distributormaster,customerdivisionsalesman "
                        + " where UNKCustomerId = customerid and charindex(@LoginId,CUSTOMERDIVISIONSALESMAN.PARENTIDLIST) > 0) as cust "
                        + " where TargetId = cust.UNKCustomerId and name like @prefixText "
                        + " UNION SELECT distinct Name +','+LICENCETYPE+','+LicenceNumber as Name ,"
                        + " distributorid + code + '_LOG_' + cast(CUSTOMERLOG.ID as varchar) as id FROM CUSTOMERLOG, "
                        + " (select unkcustomerid from distributormaster,customerdivisionsalesman "
                        + " where UNKCustomerId = customerid and charindex(@LoginId,CUSTOMERDIVISIONSALESMAN.PARENTIDLIST) > 0) as cust "
                        + " where TargetId = cust.UNKCustomerId and name like @prefixText ";
                }
                // Returns the user's real customers that are targets of some CustomerLink row,
                // leaving out every distributor's unkcustomerid. The id is the plain CustomerId.
                if (strLinkType == "All " && strTypeOfData == "Linked")
                {
                    strSql = "SELECT distinct CASE WHEN isActive = 1 then RTRIM(PARTY) when isActive = 0 then RTRIM(PARTY) + ' (CLOSED)' end +','+AREA+','+PCustomer.LICENCETYPE+','+PCustomer.LICENCENO as Name,PCustomer.CustomerId as id "
                        + "FROM pcustomer, customerlink, (Select customerid from fnGetCustomersOfUser(@LoginId)) as ValidCustID "
                        + "where PCustomer.CustomerId = ValidCustID.Customerid and pcustomer.customerid= customerlink.targetid and customerlink.TargetId = ValidCustID.Customerid "
                        + "and PCustomer.CustomerId not in (select unkcustomerid from distributormaster) and Party like @prefixText ";
                }
                // Same as the all-distributors New query, but both halves are limited to the
                // distributor in @DistributorId, through distributormaster.id and the link or log
                // row's DistributorId.
                if (strLinkType != "All " && strTypeOfData == "New") 
                {
                    strSql = "SELECT distinct Name +','+LICENCETYPE+','+LICENCENO as Name ,"
                        + "distributorid + code + '_LINK_' + cast(CustomerLink.ID as varchar) as id FROM customerlink, "
                        + "(select unkcustomerid from distributormaster,customerdivisionsalesman "
                        + "where distributormaster.id = @DistributorId and UNKCustomerId = customerid "
                        + "and charindex(@LoginId,CUSTOMERDIVISIONSALESMAN.PARENTIDLIST) > 0) as cust "
                        + "where TargetId= cust.UNKCustomerId and customerlink.DistributorId = @DistributorId and name like @prefixText "
                        + "UNION SELECT distinct Name +','+LICENCETYPE+','+LicenceNumber as Name ,"
                        + "distributorid + code + '_LOG_' + cast(CUSTOMERLOG.ID as varchar) as id FROM customerlog, "
                        + "(select unkcustomerid from distributormaster,customerdivisionsalesman "
                        + "where distributormaster.id = @DistributorId and UNKCustomerId = customerid "
                        + "and charindex(@LoginId,CUSTOMERDIVISIONSALESMAN.PARENTIDLIST) > 0) as cust "
                        + "where TargetId= cust.UNKCustomerId and customerlog.DistributorId = @DistributorId and name like @prefixText ";  
                }
                // Same as the all-distributors Linked query, but limited to links of
                // @DistributorId, and only that distributor's unkcustomerid is left out.
                if (strLinkType != "All " && strTypeOfData == "Linked")
                {
                    strSql = "SELECT distinct CASE WHEN isActive = 1 then RTRIM(PARTY) when isActive = 0 then RTRIM(PARTY) + ' (CLOSED)' end +','+AREA+','+PCustomer.LICENCETYPE+','+PCustomer.LICENCENO as Name,PCustomer.CustomerId as id "
                        + "FROM pcustomer, customerlink, (Select customerid from fnGetCustomersOfUser(@LoginId)) as ValidCustID "
                        + "where PCustomer.CustomerId = ValidCustID.Customerid and pcustomer.customerid= customerlink.targetid and customerlink.TargetId = ValidCustID.Customerid "
                        + "and customerlink.DistributorId = @DistributorId and PCustomer.CustomerId not in (select unkcustomerid from distributormaster where id = @DistributorId) and Party like @prefixText ";
                }
                // The Replace puts the filter before the UNION and the append puts it after the
                // last branch, so every branch gets it. "…A UNION …B" becomes "…A and HasSales = 1
                // UNION …B and HasSales = 1". Linked queries have no UNION and get only the
                // appended filter. Only the exact text "True" applies the filter.
                if (strLinkWith == "True")
                {
                    strSql = strSql.Replace(" UNION ", " and HasSales = 1 UNION ") + " and HasSales = 1 ";
                }
                // Appended after the HasSales filter so that the filter stays inside the WHERE
                // clause; the ORDER BY sorts the whole union.
                strSql = strSql + " ORDER BY name ";
            }
            // Only New or Linked produce a full query. For any other type, or a null key, the text
            // is just the ORDER BY or empty, the command fails, and the error is logged.
            SqlCommand sqlCmd = new SqlCommand(strSql.Trim(), sqlConn);
            sqlCmd.Parameters.Add("@prefixText", SqlDbType.VarChar, 50).Value = "%" + prefixText.Trim() + "%";
            sqlCmd.Parameters.Add("@LoginId", SqlDbType.VarChar).Value = strLoginId ?? string.Empty;
            sqlCmd.Parameters.Add("@DistributorId", SqlDbType.VarChar).Value = strDistributorId;
            SqlDataReader dataReader = sqlCmd.ExecuteReader();
            if (dataReader != null)
            {
                while (dataReader.Read())
                {
                    items.Add(AutoCompleteItem(Convert.ToString(dataReader["Name"]), Convert.ToString(dataReader["ID"])));
                }
            }
            if (items.Count == 0)
            {
                items.Add(AutoCompleteItem("---no data found---", "0"));
            }

        }

        catch (Exception ex)
        {
            exp.WriteToLog("Customer_history.cs :GetCustomername_Link Operation ", ex.ToString());

        }
        finally
        {
            if (sqlConn.State == System.Data.ConnectionState.Open)
                sqlConn.Close();

        }

        return items.ToArray();
    }

    /// <summary>
    /// Builds one link query from a five-part key, then derives a second copy that reads
    /// CustomerLog instead of CustomerLink, and unions the two. The key is
    /// "TypeOfData,HasSales,Code,Location,DistributorId". Empty parts switch their filters off. The
    /// location filter's column can depend on two settings read from the client database.
    /// </summary>
    [WebMethod(EnableSession = true)]
    public string[] GetCustomerDetails_Link(string prefixText, string contextKey)
    {
        string strCon, strSql, strSql1;
        string strLoginId;
        string[] strData;
        string strTypeData, strhasSales, strDistributorId, strLocation, strTypeOfData;
        string strClientConnectionString, strLocTab;
        strCon = ConfigurationSettings.AppSettings["SqlConnectionString"];
        strLoginId = ((string)(Session["LoginId"]));
        strDistributorId = string.Empty;
        strLocation = string.Empty;
        strTypeData = string.Empty;
        strTypeOfData = string.Empty;
        strhasSales = string.Empty;
        strClientConnectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        strSql = "";
        strLocTab = "";
        strSql1 = "";

        List<string> items = new List<string>();

        SqlConnection sqlConn = new SqlConnection(strCon.Trim());

        try
        {
            sqlConn.Open();
            string strLinkFilter;

            if (contextKey != null)
            {
                // For example, "New,True,C1,12,D0012" sets type New, hasSales "True", code "C1",
                // location "12" and distributor "D0012". A key with fewer than five parts makes
                // the indexing throw, and the error is logged.
                strData = contextKey.Split(',');
                strTypeOfData = strData[0].ToString();
                strhasSales = strData[1].ToString();
                strTypeData = strData[2].ToString();
                strLocation = strData[3].ToString();
                strDistributorId = strData[4].ToString();

                // Runs only when a location is given. If the LinkFilter setting is empty or
                // "STATE", the level name whose SeqNo is the pdistributorstate setting becomes
                // strLocTab. Any other filter leaves strLocTab empty, and the location is then
                // matched against branch ids.
                if (strLocation != "")
                {
                    strSql1 = "select Name from settings where id='LinkFilter'";
                    strLinkFilter = objGen.ReturnScaler(strClientConnectionString, strSql1);
                    if ((strLinkFilter == "") || (strLinkFilter == "STATE"))
                    {
                        strSql1 = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
                        strLocTab = objGen.ReturnScaler(strClientConnectionString, strSql1);
                    }
                };
                strSql = "";
                if (strTypeOfData == "New")
                {
                    strSql = "SELECT distinct CUSTOMERLINK.Name +', '+CUSTOMERLINK.LICENCETYPE+', '+CUSTOMERLINK.LICENCENO as Name , CUSTOMERLINK.distributorid + code + '_LINK_' + cast(CustomerLink.ID as varchar) as id ";
                }
                else if (strTypeOfData == "Linked") 
                {
                    strSql = "SELECT distinct CASE WHEN PCustomer.isActive = 1 then RTRIM(PCustomer.PARTY) when PCustomer.isActive = 0 then RTRIM(PCustomer.PARTY) + ' (CLOSED)' end +', '+PCustomer.AREA+', '+PCustomer.LICENCETYPE+', '+PCustomer.LICENCENO as Name, PCustomer.CustomerId as id ";
                }
                // Appended for every type. Only New and Linked put a SELECT in front, so any other
                // type leaves text that starts with FROM, and the command fails.
                strSql = strSql + "FROM pcustomer, CUSTOMERLINK, pdistributor, (select customerid from fnGetCustomersOnly(@LoginId)) as validcust";
                if ((strLocation != "") && (strTypeOfData == "Linked") && (strLocTab != ""))
                {
                    // strLocTab + "ID" names a column of AREALEVELMASTER. With a level name X,
                    // this keeps the areas whose XID equals @Location. Linked rows then join on
                    // PCustomer.AreaID.
                    strSql = strSql + ", (SELECT AREAID FROM AREALEVELMASTER WHERE " + strLocTab + "ID = @Location) ValidArea";
                }
                strSql = strSql + " WHERE pcustomer.customerid=CUSTOMERLINK.targetid and customerlink.distributorid=pdistributor.distributorid and pcustomer.Customerid = validcust.Customerid and validcust.Customerid = CUSTOMERLINK.TargetId ";
                if (strDistributorId != "")
                {
                    // An empty distributor part leaves rows of every distributor.
                    strSql = strSql + " and Pdistributor.DistributorId = @DistributorId";
                }
                // Linked and New split the links by target. Linked keeps targets that are not the
                // distributor's unkcustomerid, and New keeps only those that are, so the two types
                // never return the same link.
                if (strTypeOfData == "Linked")
                {
                    strSql = strSql +  " and CustomerLink.targetid <> pdistributor.unkcustomerid ";
                }
                if (strTypeOfData == "New")
                {
                    strSql = strSql + " and CustomerLink.targetid = pdistributor.unkcustomerid";
                }
                // Convert.ToBoolean accepts "True" or "False" in any case. An empty part skips the
                // filter, and other text throws, which is logged.
                if (strhasSales!="" && Convert.ToBoolean(strhasSales))
                {
                    strSql = strSql +" and customerlink.hassales = 1 ";
                }
                if (strTypeData != "")
                {
                    strSql = strSql + " and customerlink.code = @Code";
                }
                
                // For New, the location is tested on the distributor: its strLocTab + "ID" column
                // when a level was found, otherwise its BranchID.
                if ((strLocation != "") && strTypeOfData == "New")
                {
                        if (strLocTab != "")
                        {
                            strSql = strSql + " and pdistributor." + strLocTab + "ID = @Location";
                        }
                        else
                        {
                            strSql = strSql + " and pdistributor.BranchID = @Location";
                        }
                }
                // For Linked, the location is tested on the customer: through the ValidArea join
                // when a level was found, otherwise on PCustomer.BranchID.
                if ((strLocation != "") && (strTypeOfData == "Linked"))
                {
                        if (strLocTab != "")
                        {
                            strSql = strSql + " and PCustomer.AreaID = ValidArea.AreaID ";
                        }
                        else
                        {
                            strSql = strSql + " and PCustomer.BranchID = @Location";
                        }
                } 
                // The pattern is tested against the same concatenation that is displayed, so
                // typing part of a licence number finds the row. In the Linked case the party is
                // not trimmed here, unlike the displayed name.
                if (strTypeOfData == "New")
                {
                    strSql = strSql + " and CUSTOMERLINK.Name +', '+CUSTOMERLINK.LICENCETYPE+', '+CUSTOMERLINK.LICENCENO like @prefixText ";
                }
                else if (strTypeOfData == "Linked") 
                {
                    strSql = strSql + " and PCustomer.PARTY +', '+PCustomer.AREA+', '+PCustomer.LICENCETYPE+', '+PCustomer.LICENCENO like @prefixText ";
                }
               


                // The copy is upper-cased before the Replace calls, so a single Replace catches
                // CUSTOMERLINK, CustomerLink and customerlink alike. For example,
                // "CUSTOMERLINK.distributorid + code + '_LINK_'" becomes
                // "CUSTOMERLOG.DISTRIBUTORID + CODE + '_LOG_'".
                strSql1 = strSql;
                strSql1 = strSql1.ToUpper().Replace("CUSTOMERLINK", "CUSTOMERLOG");
                // Only New reads the licence column from the link or log table, whose log column
                // is LICENCENUMBER. In Linked it comes from PCustomer and keeps its name.
                if (strTypeOfData == "New")
                {
                    strSql1 = strSql1.Replace("LICENCENO", "LICENCENUMBER");
                }
                strSql1 = strSql1.Replace("_LINK_", "_LOG_");
                // New rows from the two halves always differ in id (_LINK_ against _LOG_), so
                // UNION ALL keeps them all without a duplicate check. Linked rows carry the
                // CustomerId, so UNION shows a customer found through both tables only once. The
                // ORDER BY at the end sorts the combined result.
                if (strTypeOfData=="New")
                {
                    strSql = strSql + " UNION ALL " + strSql1 + " order by name";
                }
                else if (strTypeOfData == "Linked")
                {
                    strSql = strSql + " UNION " + strSql1 + " order by name";
                }

            }
            // The whole text is upper-cased here to match the copy, which is why the reader asks
            // for "NAME".
            SqlCommand sqlCmd = new SqlCommand(strSql.ToUpper().Trim(), sqlConn);
            sqlCmd.Parameters.Add("@prefixText", SqlDbType.VarChar, 50).Value = "%" + prefixText.Trim() + "%";
            sqlCmd.Parameters.Add("@LoginId", SqlDbType.VarChar).Value = strLoginId ?? string.Empty;
            sqlCmd.Parameters.Add("@DistributorId", SqlDbType.VarChar).Value = strDistributorId;
            sqlCmd.Parameters.Add("@Code", SqlDbType.VarChar).Value = strTypeData;
            sqlCmd.Parameters.Add("@Location", SqlDbType.VarChar).Value = strLocation;
            SqlDataReader dataReader = sqlCmd.ExecuteReader();
            if (dataReader != null)
            {
                while (dataReader.Read())
                {
                    items.Add(AutoCompleteItem(Convert.ToString(dataReader["NAME"]), Convert.ToString(dataReader["ID"])));
                }
            }
            // Closes the reader before the connection, which the finally block closes.
            dataReader.Close();
            if (items.Count == 0)
            {
                items.Add(AutoCompleteItem("---no data found---", "0"));
            }

        }

        catch (Exception ex)
        {
            exp.WriteToLog("Customer_history.cs :GetCustomername_Link Operation ", ex.ToString());

        }
        finally
        {
            if (sqlConn.State == System.Data.ConnectionState.Open)
                sqlConn.Close();

        }

        return items.ToArray();
    }

    /// <summary>
    /// Only the key "CUSTGROUP" builds a query: the distinct customer groups of the user's
    /// customers whose name contains the text, with CUSTOMERGROUPID as the id. Any other key leaves
    /// the command text empty, so the command fails and the error is logged.
    /// </summary>
    [WebMethod(EnableSession = true)]
    public string[] GetCustomerDetails(string prefixText, string contextKey)
    {
        string strCon, strSql;
        string strLoginId;
        strCon = ConfigurationSettings.AppSettings["SqlConnectionString"];
        strLoginId = ((string)(Session["LoginId"]));
       
        List<string> items = new List<string>();

        SqlConnection sqlConn = new SqlConnection(strCon.Trim());

        try
        {
            sqlConn.Open();
            strSql = "";

            if (contextKey != "" && contextKey == "CUSTGROUP")
            {
                strSql = " SELECT DISTINCT CUSTOMERGROUP AS NAME,CUSTOMERGROUPID AS ID FROM PCUSTOMER,(select distinct customerid as CustId from fnGetCustomersOfUser(@LoginId)) as Customers WHERE CUSTOMERID = CustId AND CUSTOMERGROUP LIKE @prefixText ORDER BY CUSTOMERGROUP";
            }

            

            SqlCommand sqlCmd = new SqlCommand(strSql.Trim(), sqlConn);
            sqlCmd.Parameters.Add("@prefixText", SqlDbType.VarChar, 50).Value = "%" + prefixText.Trim() + "%";
            sqlCmd.Parameters.Add("@LoginId", SqlDbType.VarChar).Value = strLoginId ?? string.Empty;
            SqlDataReader dataReader = sqlCmd.ExecuteReader();
            if (dataReader != null)
            {
                while (dataReader.Read())
                {
                    items.Add(AutoCompleteItem(Convert.ToString(dataReader["Name"]), Convert.ToString(dataReader["ID"])));
                }
            }
            if (items.Count == 0)
            {
                items.Add(AutoCompleteItem("---no data found---", "0"));
            }

        }

        catch (Exception ex)
        {
            exp.WriteToLog("Customer_history.cs :GetCustomerDetails Operation ", ex.ToString());
        }
        finally
        {
            if (sqlConn.State == System.Data.ConnectionState.Open)
                sqlConn.Close();

        }

        return items.ToArray();
    }
    #endregion


    /// <summary>
    /// Builds the JSON pair that every method returns: First is the display text and Second the id.
    /// Double quotes in the value are escaped; the id is not escaped. The text goes through
    /// string.Format with no arguments, which turns the doubled outer braces into single ones. For
    /// example, value Ab"c with id 7 gives {"First":"Ab\"c","Second":"7"}.
    /// </summary>
    private string AutoCompleteItem(string value, string id)
    {
        return string.Format("{{\"First\":\"" + value.Replace("\"", "\\\"") + "\",\"Second\":\"" + id + "\"}}");
    } 

    // The suggestions the session's own searches (GetDistAndCustName, GetRouteName, GetUserName) answer: the command's
    // Name and Id rows as AutoCompleteItems on the SqlConnectionString, "---no data found---" when there is none.
    private string[] Suggestions(Func<SqlCommand> command, string method)
    {
        List<string> items = new List<string>();
        SqlConnection sqlConn = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"].Trim());
        try
        {
            sqlConn.Open();
            SqlCommand sqlCmd = command();  // made inside the try, so a bad search text is logged as before
            // The commands built by the callers' lambdas have no connection, so the command is
            // attached here after the connection is open.
            sqlCmd.Connection = sqlConn;
            SqlDataReader dataReader = sqlCmd.ExecuteReader();
            while (dataReader.Read())
            {
                // Reads the "Name" and "Id" columns, so each command passed in must return columns
                // under those names.
                items.Add(AutoCompleteItem(Convert.ToString(dataReader["Name"]), Convert.ToString(dataReader["Id"])));
            }
            if (items.Count == 0)
            {
                items.Add(AutoCompleteItem("---no data found---", "0"));
            }
        }
        catch (Exception ex)
        {
            // The method argument only labels the log entry, so each caller passes its own name.
            exp.WriteToLog("Customer_history.cs :" + method + " Operation ", ex.ToString());
        }
        finally
        {
            if (sqlConn.State == System.Data.ConnectionState.Open)
                sqlConn.Close();
        }
        return items.ToArray();
    }

    // MonthlyJourneyPlan's distributor/retailer search (090, 094, 113, 264): the active distributors and retailers of the
    // executive that contextKey names (the chosen one, or the user) whose name holds the text typed, written as the page
    // writes a plan's entries ("Dist:Name - Area(ERPCode) [Id]", "Ret:..."), whose type and bracketed id Save reads.
    [WebMethod(EnableSession = true)]
    public string[] GetDistAndCustName(string prefixText, string contextKey)
    {
        return Suggestions(() =>
        {
            // The replace–ltrim–replace removes leading zeros from an id while keeping the inner
            // and trailing ones. For example, "000120" becomes "   12 ", then "12 ", then "120".
            // ORDER BY Name sorts across both halves by display text, so every "Dist:" entry comes
            // before every "Ret:" entry. UNION drops exact duplicate rows.
            string strSql = "SELECT 'Dist:' + Distributor + ' - ' + ISNULL(Area, '') + '(' + ISNULL(ERPCode, '') + ') [' + replace(ltrim(replace(DistributorId, '0', ' ')), ' ', '0') + ']' as Name, DistributorId as Id FROM PDistributor "
                + "where IsActive = 1 and DistributorId in (select DistributorId from fnGetDistributorsOfUser(@ContextKey)) and Distributor like @prefixText union "
                + "SELECT 'Ret:' + Party + ' - ' + ISNULL(Area, '') + '(' + ISNULL(ERPCode, '') + ') [' + replace(ltrim(replace(CustomerId, '0', ' ')), ' ', '0') + ']', CustomerId FROM PCustomer "
                + "where IsActive = 1 and CustomerId in (select CustomerId from fnGetCustomersOfUser(@ContextKey)) and Party like @prefixText ORDER BY Name";
            SqlCommand sqlCmd = new SqlCommand(strSql);
            sqlCmd.Parameters.Add("@prefixText", SqlDbType.VarChar, 50).Value = "%" + prefixText.Trim() + "%";
            // The executive comes from contextKey and not from the session login. A null key sends
            // '', and the user functions are called with that.
            sqlCmd.Parameters.Add("@ContextKey", SqlDbType.VarChar).Value = contextKey ?? string.Empty;
            return sqlCmd;
        }, "GetDistAndCustName");
    }

    // MonthlyJourneyPlan's route search (113, 094, 264; its Route option): the routes of the active retailers of the
    // executive that contextKey names whose route name holds the text, the route's id as the value, which Add reads to
    // list that route's retailers.
    [WebMethod(EnableSession = true)]
    public string[] GetRouteName(string prefixText, string contextKey)
    {
        return Suggestions(() =>
        {
            // DISTINCT gives one row per route name and id, however many customers share the
            // route. The check RouteId <> '' leaves out customers that have no route.
            string strSql = "SELECT DISTINCT RouteName as Name, RouteId as Id FROM PCustomer where IsActive = 1 and RouteId <> '' "
                + "and CustomerId in (select CustomerId from fnGetCustomersOfUser(@ContextKey)) and RouteName like @prefixText ORDER BY RouteName";
            SqlCommand sqlCmd = new SqlCommand(strSql);
            sqlCmd.Parameters.Add("@prefixText", SqlDbType.VarChar, 50).Value = "%" + prefixText.Trim() + "%";
            sqlCmd.Parameters.Add("@ContextKey", SqlDbType.VarChar).Value = contextKey ?? string.Empty;
            return sqlCmd;
        }, "GetRouteName");
    }

    // JALTELIOPortalAuditLogDetails' user search (113): the users below the login (Session UserId) whose login or name
    // begins with the text (prJALTELIOGetUserFilters, the portal's user search), the user's id as the value.
    [WebMethod(EnableSession = true)]
    public string[] GetUserName(string prefixText, string contextKey)
    {
        return Suggestions(() =>
        {
            // The typed text is only trimmed, with no wildcards added, so the stored procedure
            // decides how it matches. The procedure must return Name and Id columns. contextKey is
            // not used, and the user comes from Session "UserId" rather than LoginId.
            SqlCommand sqlCmd = new SqlCommand("prJALTELIOGetUserFilters");
            sqlCmd.CommandType = CommandType.StoredProcedure;
            sqlCmd.Parameters.Add("@Prefix", SqlDbType.VarChar, 100).Value = prefixText.Trim();
            sqlCmd.Parameters.Add("@UserId", SqlDbType.VarChar).Value = (string)Session["UserId"] ?? string.Empty;
            return sqlCmd;
        }, "GetUserName");
    }

    /// <summary>
    /// Lists active distributors whose name contains the text, in areas that have an AreaParentList
    /// row with an AreaParentId containing the session's UserAreaId. The variable strLoginId holds
    /// that area id.
    /// </summary>
    [WebMethod(EnableSession = true)]
    public string[] GetDistributorName(string prefixText)
    {
        string strCon, strSql;
        string strLoginId;
        strCon = ConfigurationSettings.AppSettings["SqlConnectionString"];
        strLoginId = ((string)(Session["UserAreaId"]));
        List<string> items = new List<string>();

        SqlConnection sqlConn = new SqlConnection(strCon.Trim());

        try
        {
            sqlConn.Open();
            strSql = "select Distributorid as ID, Distributor as Name from pdistributor where areaid in ( select areaid from AreaParentList where areaparentid like '%' + @AreaId + '%') and IsActive=1 and Distributor like @prefixText ORDER BY Distributor";
            SqlCommand sqlCmd = new SqlCommand(strSql.Trim(), sqlConn);
            sqlCmd.Parameters.Add("@prefixText", SqlDbType.VarChar, 50).Value = "%" + prefixText.Trim() + "%";
            // Without a UserAreaId the pattern becomes '%%', which matches any area that has a
            // non-null parent list, so active distributors from all such areas are listed.
            sqlCmd.Parameters.Add("@AreaId", SqlDbType.VarChar).Value = strLoginId ?? string.Empty;
            SqlDataReader dataReader = sqlCmd.ExecuteReader();
            if (dataReader != null)
            {
                while (dataReader.Read())
                {
                    items.Add(AutoCompleteItem(Convert.ToString(dataReader["Name"]), Convert.ToString(dataReader["ID"])));
                }
            }
            if (items.Count == 0)
            {
                items.Add(AutoCompleteItem("---no data found---", "0"));
            }

        }

        catch (Exception ex)
        {
            exp.WriteToLog("Customer_history.cs :GetCustomername Operation ", ex.ToString());

        }
        finally
        {
            if (sqlConn.State == System.Data.ConnectionState.Open)
                sqlConn.Close();

        }

        return items.ToArray();
    }

    /// <summary>
    /// contextKey picks the field searched. "Party" returns customers as "Party,Area" with their
    /// CustomerId. "Firmname", "Group" and "CustomerClass" return the distinct trimmed firm, group
    /// or class names with their ids. Every case is limited to the user's customers. Keys are
    /// matched with exact case, and any other key leaves an empty command text that fails and is
    /// logged.
    /// </summary>
    [WebMethod(EnableSession = true)]
    public string[] GetCustomer_name_Option(string prefixText, string contextKey)
    {
        string strCon, strSql;
        string strLoginId;
        strCon = ConfigurationSettings.AppSettings["SqlConnectionString"];
        strLoginId = ((string)(Session["LoginId"]));
        List<string> items = new List<string>();

        SqlConnection sqlConn = new SqlConnection(strCon.Trim());

        try
        {
            sqlConn.Open();
            strSql = "";
            if (contextKey == "Party")
            {
                strSql = "SELECT CASE WHEN isActive = 1 then RTRIM(PARTY) when isActive = 0 then RTRIM(PARTY) + ' (CLOSED)' end + ','+ AREA as Name ,customerid as id FROM pcustomer,(select distinct customerid as CustId from fnGetCustomersOfUser(@LoginId)) as Customers WHERE CUSTOMERID = CustId and party like @prefixText ORDER BY party";
            }
            else if (contextKey == "Firmname")
            {
                strSql = "SELECT distinct RTRIM(FIRMNAME) as Name ,GroupFirmId as id FROM pcustomer,(select distinct customerid as CustId from fnGetCustomersOfUser(@LoginId)) as Customers WHERE CUSTOMERID = CustId and FIRMNAME like @prefixText ";
            }
            else if (contextKey == "Group")
            {
                strSql = "SELECT distinct RTRIM(CUSTOMERGROUP) as Name ,CUSTOMERGROUPid as id FROM pcustomer,(select distinct customerid as CustId from fnGetCustomersOfUser(@LoginId)) as Customers WHERE CUSTOMERID = CustId and CUSTOMERGROUP like @prefixText ";
            }
            else if (contextKey == "CustomerClass")
            {
                strSql = "SELECT distinct RTRIM(CUSTOMERCLASS) as Name ,CUSTOMERCLASSid as id FROM pcustomer,(select distinct customerid as CustId from fnGetCustomersOfUser(@LoginId)) as Customers WHERE CUSTOMERID = CustId and CUSTOMERCLASS like @prefixText ";
            }
            


            SqlCommand sqlCmd = new SqlCommand(strSql.Trim(), sqlConn);
            sqlCmd.Parameters.Add("@prefixText", SqlDbType.VarChar, 50).Value = "%" + prefixText.Trim() + "%";
            sqlCmd.Parameters.Add("@LoginId", SqlDbType.VarChar).Value = strLoginId ?? string.Empty;
            SqlDataReader dataReader = sqlCmd.ExecuteReader();
            if (dataReader != null)
            {
                while (dataReader.Read())
                {
                    items.Add(AutoCompleteItem(Convert.ToString(dataReader["Name"]), Convert.ToString(dataReader["ID"])));
                }
            }
            if (items.Count == 0)
            {
                items.Add(AutoCompleteItem("---no data found---", "0"));
            }

        }

        catch (Exception ex)
        {
            exp.WriteToLog("Customer_history.cs :GetCustomer_name_Option Operation ", ex.ToString());

        }
        finally
        {
            if (sqlConn.State == System.Data.ConnectionState.Open)
                sqlConn.Close();

        }

        return items.ToArray();
    }

    /// <summary>
    /// Item counterpart of GetCustomername_Link. contextKey is "DistributorId,TypeOfData,HasSales",
    /// and the first four characters of the distributor part choose "All " or a single distributor.
    /// Linked returns real items that appear as link targets; New returns link rows whose target is
    /// a distributor's unknown item.
    /// </summary>
    [WebMethod(EnableSession = true)]
    public string[] GetItemname_Link(string prefixText, string contextKey)
    {
        string strCon, strSql;
        string strLoginId;
        strCon = ConfigurationSettings.AppSettings["SqlConnectionString"];
        strLoginId = ((string)(Session["LoginId"]));
        List<string> items = new List<string>();
        SqlConnection sqlConn = new SqlConnection(strCon.Trim());

        try
        {
            sqlConn.Open();
            strSql ="";
            string strLinkType="";
            string strDistributorId = "";
            if (contextKey != null)
            {
                // For example, "D0012,Linked,True" gives distributor "D0012", link type "D001",
                // type "Linked" and hasSales "True". A key with fewer than three parts, or a
                // distributor part shorter than four characters, throws, and the error is logged.
                string[] strLinkType_ids = contextKey.Split(',');
                strDistributorId = strLinkType_ids[0];
                strLinkType = strDistributorId.Substring(0, 4);
                string strTypeOfData = strLinkType_ids[1];
                string strHasSales, searchType;
                strHasSales = strLinkType_ids[2];
                // The item link page puts the session's item classification criteria here; they are read from the session, not from the key.
                searchType = Convert.ToString(Session["ItemClassificationCriteria"]).Replace("\"", "'");
                // Only the exact text "True" adds the filter. SQL Server converts the string
                // 'True' to 1 when it compares it with a bit column.
                if (strHasSales == "True")
                {
                    strHasSales = " and itemlink.hasSales = '" + strHasSales + "'";
                }
                else
                {
                    strHasSales = "";
                }
                // The session criteria are appended as an extra SQL condition, with double quotes
                // turned into single quotes so they can be used as string literals. Only the two
                // Linked queries include them.
                if (searchType != "")
                {
                    searchType = " and " + searchType;
                }
                else
                {
                    searchType = "";
                }
                // Linked rows show "Item (Alias)", with " (CLOSED)" added for inactive items, and
                // use ItemId as the id. Every distributor's unkItemid is left out.
                if (strLinkType == "All " && strTypeOfData == "Linked")
                {
                    strSql = "SELECT DISTINCT CASE WHEN isActive = 1 then RTRIM(Item) + ' (' + RTRIM(ItemAlias) +')' when isActive = 0 then RTRIM(Item) + ' (' + RTRIM(ItemAlias) +')' + ' (CLOSED)' end  as Name,"
                + "ItemId as id FROM VW_PITEM as Pitem,itemlink where itemid=itemlink.targetid " + strHasSales + searchType + " and  itemid not in (select distinct unkItemid from distributormaster) and Item like @prefixText ORDER BY name ";
                }
                else if (strLinkType == "All " && strTypeOfData == "New")
                {
                    // New rows show the link's own Name, with distributorid + code as the id. The
                    // inner select limits targets to items that are some distributor's unkitemid.
                    strSql = "SELECT Name,distributorid + code as id FROM Itemlink,"
                    + "(select VW_PITEM.* from VW_PITEM,PDistributor where  VW_PITEM.itemid = PDistributor.unkitemid) as pitem "
                    + "where TargetId= pitem.ItemId "+ strHasSales +" and name like @prefixText ORDER BY name";
                }
                // A separate if rather than an else-if, but its conditions exclude those of the
                // pair above, so at most one query text is chosen.
                if (strLinkType != "All " && strTypeOfData == "Linked")
                {
                    strSql = "SELECT DISTINCT CASE WHEN isActive = 1 then RTRIM(Item) + ' (' + RTRIM(ItemAlias) +')' when isActive = 0 then RTRIM(Item) + ' (' + RTRIM(ItemAlias) +')' + ' (CLOSED)' end  as Name,"
                + "ItemId as id FROM VW_PITEM as Pitem,itemlink where itemid=itemlink.targetid " + strHasSales + searchType + " and  itemid not in (select distinct unkItemid from distributormaster) and  distributorid = @DistributorId and Item like @prefixText ORDER BY name ";
                }
                else if (strLinkType != "All " && strTypeOfData == "New")
                {
                    strSql = "SELECT Name,distributorid + code as id FROM Itemlink,"
                    + "(select VW_PITEM.* from VW_PITEM,PDistributor where  VW_PITEM.itemid = PDistributor.unkitemid) as pitem "
                    + "where TargetId= pitem.ItemId "+ strHasSales +" AND distributorid = @DistributorId and name like @prefixText ORDER BY name";
                }
               }
            SqlCommand sqlCmd = new SqlCommand(strSql.Trim(), sqlConn);
            sqlCmd.Parameters.Add("@prefixText", SqlDbType.VarChar, 50).Value = "%" + prefixText.Trim() + "%";
            // Bound even for "All ", where the query text does not use it. No login is bound,
            // because none of these queries filter by user.
            sqlCmd.Parameters.Add("@DistributorId", SqlDbType.VarChar).Value = strDistributorId;
            SqlDataReader dataReader = sqlCmd.ExecuteReader();
            if (dataReader != null)
            {
                while (dataReader.Read())
                {
                    items.Add(AutoCompleteItem(Convert.ToString(dataReader["Name"]), Convert.ToString(dataReader["ID"])));
                }
            }
            if (items.Count == 0)
            {
                items.Add(AutoCompleteItem("---no data found---", "0"));
            }

        }

        catch (Exception ex)
        {
            exp.WriteToLog("Customer_history.cs :GetItemname_Link Operation ", ex.ToString());

        }
        finally
        {
            if (sqlConn.State == System.Data.ConnectionState.Open)
                sqlConn.Close();

        }

        return items.ToArray();
    }

    /// <summary>
    /// Searches every item in VW_PITEM, with no user filter, by the text contained in Item followed
    /// directly by ItemAlias. For example, "abcX" matches item "abc" with alias "Xyz". Only the
    /// session's item classification criteria narrow the list.
    /// </summary>
    [WebMethod(EnableSession = true)]
    public string[] GetItemLinkDetailsName(string prefixText, string contextKey) 
    {
        string strCon, strSql;
        string strLoginId;
        strCon = ConfigurationSettings.AppSettings["SqlConnectionString"];
        strLoginId = ((string)(Session["LoginId"]));
        List<string> items = new List<string>();
        SqlConnection sqlConn = new SqlConnection(strCon.Trim());

        try
        {
            sqlConn.Open();
            strSql = "";
            string strContext;

            // The key only has to be non-null; its value is never read. A null key leaves the
            // command text empty, so the command fails and the error is logged.
            if (contextKey != null)
            {
                // The item classification criteria, as GetItemname's, are read from the session, not from the key.
                if (Convert.ToString(Session["ItemClassificationCriteria"]) != "")
                {
                    strContext = " and " + Convert.ToString(Session["ItemClassificationCriteria"]).Replace("\"","'");
                }
                else
                {
                    strContext = "";
                }
                 strSql = "SELECT DISTINCT CASE WHEN isActive = 1 then RTRIM(Item) + ' (' + RTRIM(ItemAlias) +')' when isActive = 0 then RTRIM(Item)+ '(' + RTRIM(ItemAlias) +')' + ' (CLOSED)' end  as Name,"+
                "ItemId as id FROM VW_PITEM as Pitem where Item+ItemAlias like @prefixText " + strContext + " ORDER BY name";
            }
            SqlCommand sqlCmd = new SqlCommand(strSql.Trim(), sqlConn);
            sqlCmd.Parameters.Add("@prefixText", SqlDbType.VarChar, 50).Value = "%" + prefixText.Trim() + "%";
            SqlDataReader dataReader = sqlCmd.ExecuteReader();
            if (dataReader != null)
            {
                while (dataReader.Read())
                {
                    items.Add(AutoCompleteItem(Convert.ToString(dataReader["Name"]), Convert.ToString(dataReader["ID"])));
                }
            }
            if (items.Count == 0)
            {
                items.Add(AutoCompleteItem("---no data found---", "0"));
            }

        }

        catch (Exception ex)
        {
            exp.WriteToLog("Customer_history.cs :GetItemLinkDetailsName Operation ", ex.ToString());

        }
        finally
        {
            if (sqlConn.State == System.Data.ConnectionState.Open)
                sqlConn.Close();

        }

        return items.ToArray();
    }


    /// <summary>
    /// Same search and criteria as GetItemLinkDetailsName, but on pitem, limited to items whose
    /// division appears among the divisions that fnGetCustomersOfUser returns for the login.
    /// </summary>
    [WebMethod(EnableSession = true)]
    public string[] GetItemname(string prefixText, string contextKey)
    {
        string strCon, strSql;
        string strLoginId; 
        strCon = ConfigurationSettings.AppSettings["SqlConnectionString"];
        strLoginId = ((string)(Session["LoginId"]));
        List<string> items = new List<string>();

        SqlConnection sqlConn = new SqlConnection(strCon.Trim());

        try
        {
            sqlConn.Open();
            strSql = "";
            string strContext;

            if (contextKey != null)
            {
                // The pages put the session's item classification criteria in the key; they are read from the session, not from the key.
                if (Convert.ToString(Session["ItemClassificationCriteria"]) != "")
                {
                    strContext = " and " + Convert.ToString(Session["ItemClassificationCriteria"]).Replace("\"","'");
                }
                else
                {
                    strContext = "";
                }
                 strSql = "SELECT DISTINCT CASE WHEN isActive = 1 then RTRIM(Item) + ' (' + RTRIM(ItemAlias) +')' when isActive = 0 then RTRIM(Item)+ '(' + RTRIM(ItemAlias) +')' + ' (CLOSED)' end  as Name," + 
                   "ItemId as id FROM pitem where DIVISIONID in (Select distinct divisionid from fnGetCustomersOfUser(@LoginId)) "+ strContext + " and Item+ItemAlias like @prefixText ORDER BY name";
                }
            SqlCommand sqlCmd = new SqlCommand(strSql.Trim(), sqlConn);
            sqlCmd.Parameters.Add("@prefixText", SqlDbType.VarChar, 50).Value = "%"+prefixText.Trim()+"%";
            sqlCmd.Parameters.Add("@LoginId", SqlDbType.VarChar).Value = strLoginId ?? string.Empty;
            SqlDataReader dataReader = sqlCmd.ExecuteReader();
            if (dataReader != null)
            {
                while (dataReader.Read())
                {
                    items.Add(AutoCompleteItem(Convert.ToString(dataReader["Name"]), Convert.ToString(dataReader["ID"])));
                }
            }
            if (items.Count == 0)
            {
                items.Add(AutoCompleteItem("---no data found---", "0"));
            }

        }

        catch (Exception ex)
        {
            exp.WriteToLog("Customer_history.cs :GetItemname Operation ", ex.ToString());

        }
        finally
        {
            if (sqlConn.State == System.Data.ConnectionState.Open)
                sqlConn.Close();

        }

        return items.ToArray();
    }

    [WebMethod(EnableSession = true)]
    public string[] GetCustomername_CustBrandLink(string prefixText, string contextKey)
    {
        string strCon, strSql;
        string strLoginId;
        strCon = ConfigurationSettings.AppSettings["SqlConnectionString"];
        strLoginId = ((string)(Session["LoginId"]));
        List<string> items = new List<string>();

        SqlConnection sqlConn = new SqlConnection(strCon.Trim());

        try
        {
            sqlConn.Open();
            strSql = "";
            SqlCommand sqlCmd = new SqlCommand(strSql.Trim(), sqlConn);
            sqlCmd.Parameters.Add("@prefixText", SqlDbType.VarChar, 50).Value = "%" + prefixText.Trim() + "%";
            SqlDataReader dataReader = sqlCmd.ExecuteReader();
            if (dataReader != null)
            {
                while (dataReader.Read())
                {
                    items.Add(AutoCompleteItem(Convert.ToString(dataReader["Name"]), Convert.ToString(dataReader["ID"])));
                }
            }
            if (items.Count == 0)
            {
                items.Add(AutoCompleteItem("---no data found---", "0"));
            }

        }

        catch (Exception ex)
        {
            exp.WriteToLog("Customer_history.cs :GetCustomername_CustBrandLink Operation ", ex.ToString());

        }
        finally
        {
            if (sqlConn.State == System.Data.ConnectionState.Open)
                sqlConn.Close();

        }

        return items.ToArray();
    }

    /// <summary>
    /// Lists product tree nodes from VW_PRODUCTTREE under any of the comma-separated parent ids in
    /// contextKey, filtered by name when text is typed. The value is "ChildId|LevelId", for example
    /// "42|3", so the caller gets both the node and its level. At least one parent id or some text
    /// is needed for a complete WHERE clause.
    /// </summary>
    [WebMethod(EnableSession = true)]
    public string[] GetHierarchyLevel(string prefixText, string contextKey)
    {
        string strCon, strSql;
        string strLoginId;
        strCon = ConfigurationSettings.AppSettings["SqlConnectionString"];
        strLoginId = ((string)(Session["LoginId"]));
        List<string> items = new List<string>();

        SqlConnection sqlConn = new SqlConnection(strCon.Trim());

        try
        {
            sqlConn.Open();
            strSql = "select * from VW_PRODUCTTREE where ";
            string[] strSplitData = null;
            bool blnStatus = false;
            List<SqlParameter> parentParameters = new List<SqlParameter>();
            if (!String.IsNullOrEmpty(contextKey))
            {
                strSplitData = contextKey.Split(',');
            }

            if (strSplitData != null && strSplitData.Length > 0)
            {
                foreach (string strItemId in strSplitData)
                {
                    // Empty entries are skipped. Parameter names are taken from the running count,
                    // so "5,,9" gives @ParentId0 = "5" and @ParentId1 = "9" with no gap.
                    if (!String.IsNullOrEmpty(strItemId))
                    {
                        if (blnStatus)
                            strSql = strSql + " Or ";
                        string strParamName = "@ParentId" + parentParameters.Count;
                        strSql = strSql + "ParentId= " + strParamName;
                        parentParameters.Add(new SqlParameter(strParamName, strItemId));
                        blnStatus = true;

                    }
                }
            }

            if (!String.IsNullOrEmpty(prefixText))
            {
                // The parent tests are wrapped in parentheses so the name test applies to all of
                // them. For "5,9" and "ab", the text reads "where (ParentId= @ParentId0 Or
                // ParentId= @ParentId1) And Name LIKE '%' + @prefixText + '%'". Without the
                // parentheses, AND would bind only to the last OR term.
                if (blnStatus)
                    strSql = strSql.Replace(" where ", " where (") + ") And";
                strSql = strSql + " Name LIKE '%' + @prefixText + '%'";
            }
            
            SqlCommand sqlCmd = new SqlCommand(strSql.Trim(), sqlConn);
            foreach (SqlParameter parentParameter in parentParameters)
            {
                sqlCmd.Parameters.Add(parentParameter);
            }
            // Added only when the text is used. The text is not trimmed here, and no size is set,
            // so the whole typed value is sent.
            if (!String.IsNullOrEmpty(prefixText))
            {
                sqlCmd.Parameters.Add("@prefixText", SqlDbType.VarChar).Value = prefixText;
            }
            
            SqlDataReader dataReader = sqlCmd.ExecuteReader();
            if (dataReader != null)
            {
                while (dataReader.Read())
                {
                    
                    items.Add(AutoCompleteItem(Convert.ToString(dataReader["Name"]) , Convert.ToString(dataReader["ChildId"]) + "|" + Convert.ToInt32(dataReader["LevelId"])));
                }
            }
            if (items.Count == 0)
            {
                items.Add(AutoCompleteItem("---no data found---", "0"));
            }

        }

        catch (Exception ex)
        {
            exp.WriteToLog("Customer_history.cs :GetCustomername_CustBrandLink Operation ", ex.ToString());

        }
        finally
        {
            if (sqlConn.State == System.Data.ConnectionState.Open)
                sqlConn.Close();

        }

        return items.ToArray();
    }

    #region Multi Area Search

    /// <summary>
    /// Like GetCustomer_name, but contextKey can hold several comma-separated area ids. A customer
    /// matches when its area falls under any of them.
    /// </summary>
    [WebMethod(EnableSession = true)]
    public string[] GetCustomer_name_multiArea(string prefixText, string contextKey)
    {
        string strCon, strSql;
        string strLoginId;
        strCon = ConfigurationSettings.AppSettings["SqlConnectionString"];
        strLoginId = ((string)(Session["LoginId"]));
        List<string> items = new List<string>();

        SqlConnection sqlConn = new SqlConnection(strCon.Trim());
        // The split runs before the try, so contextKey must not be null here. An empty key still
        // gives one empty element.
        var splitContxtKey = contextKey.Split(',');
        try
        {
            sqlConn.Open();
            strSql = "";
            if (contextKey == "")
            {
                strSql = "SELECT CASE WHEN isActive = 1 then RTRIM(PARTY) when isActive = 0 then RTRIM(PARTY) + ' (CLOSED)' end + ','+ AREA as Name ,customerid as id FROM pcustomer,(select distinct Customerid as CustId from fnGetCustomersOfUser (@LoginId)) as Customers where PCustomer.CustomerId = Customers.CustId and party like @prefixText ORDER BY party";
            }
            else
            {
                strSql = "SELECT CASE WHEN isActive = 1 then RTRIM(PARTY) when isActive = 0 then RTRIM(PARTY) + ' (CLOSED)' end +','+ pcustomer.AREA as Name ,customerid as id FROM pcustomer,(";
                // For "12,34", this builds two area selects joined by union, with parameters
                // @AreaId0 and @AreaId1. The union removes areas found under both ids, so each
                // customer is listed once.
                for (int k = 0; k < splitContxtKey.Length; k++)
                {
                    if (k == 0)
                    {
                        strSql = strSql + "select areaid from AreaParentList where AreaParentId like '%' + @AreaId" + k + " + '%'";
                    }
                    else
                    {
                        strSql = strSql + " union select areaid from AreaParentList where AreaParentId like '%' + @AreaId" + k + " + '%' ";
                    }
                }
                strSql = strSql + ") as Area,(select distinct Customerid as CustId from fnGetCustomersOfUser (@LoginId)) as Customers where pcustomer.areaid = Area.Areaid and PCustomer.CustomerId = Customers.CustId and party like @prefixText ORDER BY party";
            }
            SqlCommand sqlCmd = new SqlCommand(strSql.Trim(), sqlConn);
            sqlCmd.Parameters.Add("@prefixText", SqlDbType.VarChar, 50).Value = "%" + prefixText.Trim() + "%";
            sqlCmd.Parameters.Add("@LoginId", SqlDbType.VarChar).Value = strLoginId ?? string.Empty;
            // One parameter is added per element, matching the names built above. For an empty
            // key, @AreaId0 is '' and the query text does not use it.
            for (int k = 0; k < splitContxtKey.Length; k++)
            {
                sqlCmd.Parameters.Add("@AreaId" + k, SqlDbType.VarChar).Value = splitContxtKey[k];
            }
            SqlDataReader dataReader = sqlCmd.ExecuteReader();
            if (dataReader != null)
            {
                while (dataReader.Read())
                {
                    items.Add(AutoCompleteItem(Convert.ToString(dataReader["Name"]), Convert.ToString(dataReader["ID"])));
                }
            }
            if (items.Count == 0)
            {
                items.Add(AutoCompleteItem("---no data found---", "0"));
            }

        }

        catch (Exception ex)
        {
            exp.WriteToLog("Customer_history.cs :GetCustomer_name Operation ", ex.ToString());

        }
        finally
        {
            if (sqlConn.State == System.Data.ConnectionState.Open)
                sqlConn.Close();

        }

        return items.ToArray();
    }

    #endregion

    /// <summary>
    /// Same query, parameters and key rules as GetCustomer_name. An empty key searches all the
    /// user's customers; any other key narrows them to areas whose AreaParentId contains it.
    /// </summary>
    [WebMethod(EnableSession = true)]
    public string[] GetControlValues(string prefixText, string contextKey)
    {
        string strCon, strSql;
        string strLoginId;
        strCon = ConfigurationSettings.AppSettings["SqlConnectionString"];
        strLoginId = ((string)(Session["LoginId"]));
        List<string> items = new List<string>();

        SqlConnection sqlConn = new SqlConnection(strCon.Trim());

        try
        {
            sqlConn.Open();
            strSql = "";
            if (contextKey == "")
            {
                strSql = "SELECT CASE WHEN isActive = 1 then RTRIM(PARTY) when isActive = 0 then RTRIM(PARTY) + ' (CLOSED)' end + ','+ AREA as Name ,customerid as id FROM pcustomer,(select distinct Customerid as CustId from fnGetCustomersOfUser (@LoginId)) as Customers where PCustomer.CustomerId = Customers.CustId and party like @prefixText ORDER BY party";
            }
            else
            {
                strSql = "SELECT CASE WHEN isActive = 1 then RTRIM(PARTY) when isActive = 0 then RTRIM(PARTY) + ' (CLOSED)' end +','+ pcustomer.AREA as Name ,customerid as id FROM pcustomer,AreaParentList,(select distinct Customerid as CustId from fnGetCustomersOfUser (@LoginId)) as Customers where pcustomer.areaid = AreaParentList.Areaid and PCustomer.CustomerId = Customers.CustId and AreaParentId like '%' + @ContextKey + '%' and party like @prefixText ORDER BY party";
            }
            SqlCommand sqlCmd = new SqlCommand(strSql.Trim(), sqlConn);
            sqlCmd.Parameters.Add("@prefixText", SqlDbType.VarChar, 50).Value = "%" + prefixText.Trim() + "%";
            sqlCmd.Parameters.Add("@LoginId", SqlDbType.VarChar).Value = strLoginId ?? string.Empty;
            sqlCmd.Parameters.Add("@ContextKey", SqlDbType.VarChar).Value = contextKey ?? string.Empty;
            SqlDataReader dataReader = sqlCmd.ExecuteReader();
            if (dataReader != null)
            {
                while (dataReader.Read())
                {
                    items.Add(AutoCompleteItem(Convert.ToString(dataReader["Name"]), Convert.ToString(dataReader["ID"])));
                }
            }
            if (items.Count == 0)
            {
                items.Add(AutoCompleteItem("---no data found---", "0"));
            }

        }

        catch (Exception ex)
        {
            exp.WriteToLog("Customer_history.cs :GetCustomer_name Operation ", ex.ToString());

        }
        finally
        {
            if (sqlConn.State == System.Data.ConnectionState.Open)
                sqlConn.Close();

        }

        return items.ToArray();
    }

}

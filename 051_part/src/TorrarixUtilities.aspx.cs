/*
 * Synchronizes the local SQL Server database with a remote XML web API through five steps picked
 * from a check box list. Page_Load reads the upload and download folder paths from the SETTINGS
 * table and creates the folders, and btnSync_Click then runs each selected step in list order. The
 * steps import files through CLImport and link the results, post areas and outlets and store the
 * IDs the API returns, pull recent orders page by page into master and detail tables, and post
 * unsent sales with their payment rows before marking them uploaded. Each exchange goes through an
 * XML file in one of the two folders. The steps share the sqlConn connection and the
 * sqlTransaction field, and each step opens and closes the connection itself.
 */
using System;
using System.Data;
using System.Configuration;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using System.Globalization;
using System.Data.Odbc;
using Excel = Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;
using CLImport;


public partial class TorrarixUtilities : System.Web.UI.Page
{
    /// <summary>
    /// Value of the SqlConnectionString app setting, set in Page_Load. The ODBC import and the
    /// GenClass helpers use the separate ConnectionString setting instead.
    /// </summary>
    private string sqlConnectionString;
    /// <summary>
    /// Main connection for every step. Each step opens it and closes it in its finally block, so it
    /// is closed between steps.
    /// </summary>
    private SqlConnection sqlConn;
    /// <summary>
    /// Second connection, used only by UploadFulFilledOrder for queries and updates issued while a
    /// data reader still holds sqlConn.
    /// </summary>
    private SqlConnection sqlConn1;
    /// <summary>
    /// Transaction of the current outlet or order. It is set to null after each commit, so the
    /// catch blocks roll back only a transaction that is still open.
    /// </summary>
    private SqlTransaction sqlTransaction;
    private SqlDataAdapter sqlDataAdapter;
    /// <summary>
    /// Result of the last adapter fill, replaced by UploadArea and UploadOutlet on each run.
    /// </summary>
    private DataSet dSet;
    private SqlCommand sqlCMD;
    /// <summary>
    /// Folder for outgoing XML files, read from SETTINGS on every page load. File names are
    /// appended to it with a backslash.
    /// </summary>
    string uploadPath = string.Empty;
    /// <summary>
    /// Folder that receives the merged order list written by DownloadOrder.
    /// </summary>
    string dloadPath = string.Empty;
    /// <summary>
    /// Used here only for WriteToLog, which records the exceptions each step catches.
    /// </summary>
    Torrarix genClass = new Torrarix();
    /// <summary>
    /// Supplies the page heading. DownloadOrder and UploadFulFilledOrder create their own local
    /// GenClass instead of using this field.
    /// </summary>
    GenClass generalClass = new GenClass();
    /// <summary>
    /// Base address of the remote API. Endpoint paths are appended without a separator, so the
    /// setting needs its trailing slash.
    /// </summary>
    string apiUrl = ConfigurationManager.AppSettings["TorrarixApiUrl"];

    /// <summary>
    /// Runs on every request, including the postback of the sync button, so the paths and folders
    /// are refreshed before any step runs. Both connections are created here, but only sqlConn is
    /// opened, and only for the two SETTINGS lookups.
    /// </summary>
    protected void Page_Load(object sender, System.EventArgs e)
    {
        lblHeading.Text = generalClass.getPageHeading(Path.GetFileName(Request.Path), 1);
        sqlConnectionString = ConfigurationSettings.AppSettings["SqlConnectionString"].ToString();
        sqlConn = new SqlConnection(sqlConnectionString);
        sqlConn1 = new SqlConnection(sqlConnectionString);
        try
        {
            sqlConn.Open();
            sqlCMD = new SqlCommand("SELECT NAME FROM SETTINGS WHERE ID='UPLOADPATH'", sqlConn);
            // When no SETTINGS row has this ID, ExecuteScalar returns null and ToString throws
            // NullReferenceException. Only SqlException is caught below, so that error leaves the
            // page load.
            uploadPath = sqlCMD.ExecuteScalar().ToString();
            // CreateDirectory also creates any missing parent folders, so a nested path works on
            // first use.
            if (!Directory.Exists(uploadPath))
            {
                Directory.CreateDirectory(uploadPath);
            }
            sqlCMD = new SqlCommand("SELECT NAME FROM SETTINGS WHERE ID='DOWNLOADPATH'", sqlConn);
            dloadPath = sqlCMD.ExecuteScalar().ToString();
            if (!Directory.Exists(dloadPath))
            {
                Directory.CreateDirectory(dloadPath);
            }
            sqlConn.Close();
        }
        catch (SqlException ex)
        {
            // A database error is only logged. In that case uploadPath and dloadPath keep their
            // empty initial values.
            genClass.WriteToLog("SelsalixTorrarixSync_Load ## " + ex.ToString());
        }
        finally
        {
            // Closes the connection when the error came after Open, so each step later finds it
            // closed and can open it.
            if (sqlConn.State == ConnectionState.Open)
            {
                sqlConn.Close();
            }
        }
    }
    /// <summary>
    /// Runs the selected steps one after another on the request thread. An exception that a step
    /// does not catch ends the click, and the remaining steps are skipped.
    /// </summary>
    protected void btnSync_Click(object sender, EventArgs e)
    {

        // The array holds one slot per list item, and unselected items keep the default 0, which
        // matches no case below. For items valued 1 to 5 with only the second and fourth selected,
        // the array is {0,2,0,4,0}, so UploadArea runs and then DownloadOrder.
        int[] selectedValues = new int[cblistProcessFlow.Items.Count];
        for (int i = 0; i < cblistProcessFlow.Items.Count; i++)
        {
            if (cblistProcessFlow.Items[i].Selected)
            {
                // The item value must parse as an integer. Otherwise int.Parse throws
                // FormatException before any step starts.
                selectedValues[i] = int.Parse(cblistProcessFlow.Items[i].Value);
            }
        }
        string errorLog = string.Empty;
        // Steps run in the order the items appear in the list, not in numeric order. A value
        // listed twice would run its step twice.
        foreach (int value in selectedValues)
        {
            switch (value)
            {
                case 1:
                    ImportAndCreateOutlet();
                    break;
                case 2:
                    UploadArea();
                    break;
                case 3:
                    UploadOutlet();
                    break;
                case 4:
                    DownloadOrder();
                    break;
                case 5:
                    UploadFulFilledOrder();
                    break;
            }
        }
    }

    /// <summary>
    /// Imports local files through CLImport.FileImport, links the imported records, then updates
    /// sales. Any exception sets the IMPORTERROR setting to '0' and is written to the import log
    /// file.
    /// </summary>
    private void ImportAndCreateOutlet()
    {
        string strConn = "";
        // ODBC connection string. The same setting is passed to every import call, and conn is
        // used only around the sales step and for the error flag.
        strConn = ConfigurationManager.AppSettings["ConnectionString"];
        OdbcConnection conn = new OdbcConnection(strConn);
        FileAddToDB FileAddToDB = new FileAddToDB();
        try
        {

            CLImport.FileImport Import = new CLImport.FileImport();
            // Each WriteToLogFile call writes a label and the current time, which gives a timeline
            // of the import in the log file.
            FileAddToDB.WriteToLogFile("Import Process Started ", DateTime.Now.ToString());

            FileAddToDB.WriteToLogFile("Import Start Time (OLD)", DateTime.Now.ToString());

            ///Distributor
            FileAddToDB.WriteToLogFile("Import AD Start Time", DateTime.Now.ToString());
            // The second argument is a file name pattern with a trailing wildcard, and each
            // pattern gets its own call. All patterns except PR go through ImportINFile.
            Import.ImportINFile(ConfigurationManager.AppSettings["ConnectionString"], "AD*", "");
            FileAddToDB.WriteToLogFile("Import PR Start Time", DateTime.Now.ToString());
            ///Partner
            Import.ImportADFile(ConfigurationManager.AppSettings["ConnectionString"], "PR*", "");
            FileAddToDB.WriteToLogFile("Import DN Start Time", DateTime.Now.ToString());
            Import.ImportINFile(ConfigurationManager.AppSettings["ConnectionString"], "DN*", "");
            FileAddToDB.WriteToLogFile("Import IN Start Time", DateTime.Now.ToString());

            Import.ImportINFile(ConfigurationManager.AppSettings["ConnectionString"], "IN*", "");
            FileAddToDB.WriteToLogFile("Import OT Start Time", DateTime.Now.ToString());
            Import.ImportINFile(ConfigurationManager.AppSettings["ConnectionString"], "OT*", "");
            FileAddToDB.WriteToLogFile("Import End Time (OLD)", DateTime.Now.ToString());

            Import.ImportINFile(ConfigurationManager.AppSettings["ConnectionString"], "BL*", "");
            FileAddToDB.WriteToLogFile("Import OT Start Time", DateTime.Now.ToString());
            Import.ImportINFile(ConfigurationManager.AppSettings["ConnectionString"], "OS*", "");

            FileAddToDB.WriteToLogFile("Import End Time (OLD)", DateTime.Now.ToString());
            FileAddToDB.WriteToLogFile("                ", "                ");
            FileAddToDB.WriteToLogFile("Linking Customer", DateTime.Now.ToString());
            // The two linking calls run only after every import call has returned, and the sales
            // update runs after both.
            Import.getDistributorLink();
            FileAddToDB.WriteToLogFile("Linking Item", DateTime.Now.ToString());
            Import.getItemLink();
            FileAddToDB.WriteToLogFile("                ", "                ");
            // conn is opened before the sales update but is not passed to it. It stays open until
            // the finally block.
            conn.Open();
            FileAddToDB.WriteToLogFile("Start Linking All Transactions ", DateTime.Now.ToString());
            Import.TorrarixUpdateSales(ConfigurationManager.AppSettings["ConnectionString"], "", "");
            FileAddToDB.WriteToLogFile("Linking All Transactions Completed", DateTime.Now.ToString());



        }
        catch (Exception ex)
        {

            // The connection is still closed when the failure came before the sales step, so it is
            // opened here for the flag update.
            if (conn.State == ConnectionState.Closed)
            {
                conn.Open();
            }
            // Records the failed import in SETTINGS under IMPORTERROR. If this update itself
            // fails, its exception leaves the method from inside the catch block.
            OdbcCommand errCmd = new OdbcCommand("UPDATE SETTINGS SET NAME='0' where id='IMPORTERROR'", conn);
            errCmd.ExecuteNonQuery();
            FileAddToDB.WriteToLogFile("frmImport_Load ", ex.Message + ex.StackTrace);

        }
        finally
        {
            // Closes conn whether the import succeeded or the catch block opened it.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }


        }
    }
    /// <summary>
    /// Returns the whole text of a file. Each upload step writes its XML to disk first and reads it
    /// back here to get the request body.
    /// </summary>
    protected string GetData(string FileName)
    {
        StreamReader sr = new StreamReader(FileName);
        string xmlData = sr.ReadToEnd();
        sr.Close();
        return xmlData;
    }

    /// <summary>
    /// Runs prCreateOutletArea and posts each returned row to the API as a one-row XML document. It
    /// then writes the area_id from the reply into SUBGROUPMASTER and into TorrarixAreaID of the
    /// outlets whose customers belong to that area. Rows are handled one at a time without a
    /// transaction, so an error stops the loop and earlier rows stay stored.
    /// </summary>
    private void UploadArea()
    {



        try
        {
            // The connection stays open for the whole loop, across the HTTP calls, because each
            // row's update reuses it.
            sqlConn.Open();
            // The procedure's result set must carry an erpid column, which keys both updates
            // below.
            sqlDataAdapter = new SqlDataAdapter("EXEC prCreateOutletArea", sqlConn);
            dSet = new DataSet();
            sqlDataAdapter.Fill(dSet, "Area");

            if (dSet != null)
            {
                // Each row is sent on its own, so each reply can be tied back to that row's erpid.
                foreach (DataRow dRow in dSet.Tables[0].Rows)
                {
                    DataSet ds = new DataSet("Areas");
                    DataTable dTable = new DataTable("Area");
                    // Clone copies the schema of the filled table, named Area, without its rows,
                    // and replaces the table created on the line above. The written file therefore
                    // has the root Areas and one Area element.
                    dTable = dSet.Tables[0].Clone();
                    dTable.ImportRow(dRow);
                    ds.Tables.Add(dTable);
                    // Every row overwrites the same AddArea.xml file, so the file holds only the
                    // current row.
                    ds.WriteXml(uploadPath + "\\AddArea.xml");
                    string FilePath = uploadPath + "\\AddArea.xml";

                    HttpWebRequest request;
                    request = (HttpWebRequest)WebRequest.Create(apiUrl + "areas/addarea/xml?calltype=api&username=API_USERNAME&password=API_PASSWORD");
                    byte[] bytes;
                    // ASCII encoding replaces any non-ASCII character with a question mark, so
                    // such characters reach the API changed.
                    bytes = System.Text.Encoding.ASCII.GetBytes(GetData(FilePath));
                    request.Method = "POST";
                    request.ContentType = "application/xml";
                    // The length is set from the encoded bytes, which matches the count written
                    // below.
                    request.ContentLength = bytes.Length;
                    request.KeepAlive = true;

                    Stream requestStream = request.GetRequestStream();
                    requestStream.Write(bytes, 0, bytes.Length);
                    requestStream.Close();


                    // GetResponse throws WebException for an error status or a network failure.
                    // Only SqlException is caught, so that exception ends the step and the whole
                    // click.
                    HttpWebResponse rsp = (HttpWebResponse)request.GetResponse();
                    Stream dataStream = rsp.GetResponseStream();
                    StreamReader reader = new StreamReader(dataStream);
                    string responseFromServer = reader.ReadToEnd();



                    // Adding 9, the length of the opening tag, points at the first character of
                    // the value. For the reply "<r><area_id> 17 </area_id></r>", id is 3 + 9 = 12,
                    // the closing tag is at 16, last is 4, and the trimmed value is "17". A reply
                    // without the tags makes Substring throw.
                    int id = responseFromServer.IndexOf("<area_id>") + 9;
                    int last = responseFromServer.IndexOf("</area_id>") - id;

                    String AreaID = responseFromServer.Substring(id, last).Trim();



                    // The first statement stores the API ID on the local area. The second copies
                    // it to every outlet whose customer's AREAID is that area. Both run in one
                    // batch without a transaction.
                    SqlCommand sqlCMD = new SqlCommand(" " +
                        "UPDATE SUBGROUPMASTER SET ERPCODE = @AreaID WHERE ID = @ErpID; " +
                        "UPDATE OUTLETS SET TorrarixAreaID = @AreaID FROM PCUSTOMER, OUTLETS WHERE PCUSTOMER.CUSTOMERID = OUTLETS.CUSTOMERID " +
                        "AND PCUSTOMER.AREAID = @ErpID " +
                        "", sqlConn);
                    sqlCMD.Parameters.AddWithValue("@AreaID", AreaID);
                    sqlCMD.Parameters.AddWithValue("@ErpID", dRow["erpid"]);
                    sqlCMD.ExecuteNonQuery();

                }
            }
        }
        catch (SqlException ex)
        {
            // Database errors are logged and end the loop. Rows already updated keep their new
            // values.
            genClass.WriteToLog("UploadArea Function ## " + ex.ToString());
        }
        finally
        {
            if (sqlConn.State == ConnectionState.Open)
            {
                sqlConn.Close();
            }
        }
    }
    /// <summary>
    /// Sends each active outlet whose ERPCode is null or empty to the API, one outlet per request.
    /// It then stores the returned outlet ID on the matching user, customer and sales master rows.
    /// </summary>
    private void UploadOutlet()
    {
        // The column aliases become the XML element names sent to the API. cstno carries the local
        // user ID, and ownermobile and isdistributor are fixed at 0.
        string sqlQuery = " " +
                            "SELECT " +
                            "name, " +
                            "address, " +
                            "city, " +
                            "state, " +
                            "EmailId as email, " +
                            "'outlet' as outlet_type, " +
                            "'Atwork' as type, " +
                            "usermaster.id as cstno, " +
                            "ownername as ownername, " +
                            "0 as ownermobile, " +
                            "pin, " +
                            "outstandingamount as balance, " +
                            "0 as isdistributor, TorrarixAreaID as area_id, " +
                            "DistCustCode as code " +
                            " from usermaster,OUTLETS, PCustomer, AreaLevelMaster " +
                            " where USERMASTER.Id = PCustomer.UserId and outlets.customerid = PCustomer.customerId " +
                            " and USERMASTER.AreaId = AreaLevelMaster.AREAID   and TYPE = 4 and USERMASTER.IsActive = 1 " +
                            " and (ERPCode is null OR ERPCode = '') " +
                            " ";
        try
        {
            sqlConn.Open();
            sqlDataAdapter = new SqlDataAdapter(sqlQuery, sqlConn);
            dSet = new DataSet("Outlets");
            sqlDataAdapter.Fill(dSet, "Outlet");
            // The connection is closed once the rows are in memory. It is reopened for each
            // outlet's lookup and updates.
            sqlConn.Close();
            int m = 0;
            string id = string.Empty;


            // Each outlet becomes its own document, with the root Outlets and one Outlet element,
            // taken from the names of the DataSet and the cloned table.
            foreach (DataRow dRow in dSet.Tables[0].Rows)
            {
                m++;
                DataSet ds = new DataSet("Outlets");
                DataTable dTable = new DataTable();
                dTable = dSet.Tables[0].Clone();
                dTable.ImportRow(dRow);
                ds.Tables.Add(dTable);

                // GetXml omits columns whose value is DBNull. An outlet with no city, for example,
                // has no city element, and the CDATA loops find nothing to wrap for it.
                string outletXMLData = ds.GetXml();
                XmlDocument xmlDoc = new XmlDocument();






                xmlDoc.LoadXml(outletXMLData);
                // The local user ID is taken from cstno for the updates below. cstno is then set
                // to 0, so the API receives 0 in that element.
                XmlNode node = xmlDoc.SelectSingleNode("/Outlets/Outlet/cstno");
                id = node.InnerText;
                node.InnerText = "0";
                XmlNodeList nl = xmlDoc.SelectNodes("/Outlets/Outlet/name");
                // Each loop moves a text value into a CDATA section, so characters such as
                // ampersands go into the request unescaped. Setting InnerText to empty first
                // removes the old text node.
                foreach (XmlNode n in nl)
                {
                     XmlCDataSection buffer = xmlDoc.CreateCDataSection(n.InnerText);
                    n.InnerText = "";
                    n.AppendChild(buffer);
                }
                nl = xmlDoc.SelectNodes("/Outlets/Outlet/address");
                foreach (XmlNode n in nl)
                {
                    XmlCDataSection buffer = xmlDoc.CreateCDataSection(n.InnerText);
                    n.InnerText = "";
                    n.AppendChild(buffer);
                }
                nl = xmlDoc.SelectNodes("/Outlets/Outlet/city");
                foreach (XmlNode n in nl)
                {
                    XmlCDataSection buffer = xmlDoc.CreateCDataSection(n.InnerText);
                    n.InnerText = "";
                    n.AppendChild(buffer);
                }
                nl = xmlDoc.SelectNodes("/Outlets/Outlet/state");
                foreach (XmlNode n in nl)
                {
                    XmlCDataSection buffer = xmlDoc.CreateCDataSection(n.InnerText);
                    n.InnerText = "";
                    n.AppendChild(buffer);
                }
                nl = xmlDoc.SelectNodes("/Outlets/Outlet/EmailId");
                foreach (XmlNode n in nl)
                {
                    XmlCDataSection buffer = xmlDoc.CreateCDataSection(n.InnerText);
                    n.InnerText = "";
                    n.AppendChild(buffer);
                }
                nl = xmlDoc.SelectNodes("/Outlets/Outlet/cstno");
                foreach (XmlNode n in nl)
                {
                    XmlCDataSection buffer = xmlDoc.CreateCDataSection(n.InnerText);
                    n.InnerText = "";
                    n.AppendChild(buffer);
                }
                nl = xmlDoc.SelectNodes("/Outlets/Outlet/ownername");
                foreach (XmlNode n in nl)
                {
                    XmlCDataSection buffer = xmlDoc.CreateCDataSection(n.InnerText);
                    n.InnerText = "";
                    n.AppendChild(buffer);
                }
                nl = xmlDoc.SelectNodes("/Outlets/Outlet/ownermobile");
                foreach (XmlNode n in nl)
                {
                    XmlCDataSection buffer = xmlDoc.CreateCDataSection(n.InnerText);
                    n.InnerText = "";
                    n.AppendChild(buffer);
                }

                // The edited document is saved to AddOutlet.xml, which is overwritten for each
                // outlet, and read back as the request body.
                File.WriteAllText(uploadPath + "\\AddOutlet.xml", xmlDoc.InnerXml);
                string FilePath = uploadPath + "\\AddOutlet.xml";

                HttpWebRequest request;
                request = (HttpWebRequest)WebRequest.Create(apiUrl + "outlets/addNewOutlet/xml?calltype=api&username=API_USERNAME&password=API_PASSWORD");
                byte[] bytes;

                bytes = System.Text.Encoding.ASCII.GetBytes(GetData(FilePath));

                request.Method = "POST";
                request.ContentType = "application/xml";
                request.ContentLength = bytes.Length;
                request.KeepAlive = true;

                Stream requestStream = request.GetRequestStream();
                requestStream.Write(bytes, 0, bytes.Length);
                requestStream.Close();
                HttpWebResponse rs = (HttpWebResponse)request.GetResponse();
                Stream dataStream = rs.GetResponseStream();
                StreamReader reader = new StreamReader(dataStream);
                string responseFromServer = reader.ReadToEnd();

                // 10 is the length of "<outletid>". For "<outletid>55</outletid>", i is 10, the
                // closing tag is at 12, l is 2, and OutletID is "55".
                int i = responseFromServer.IndexOf("<outletid>") + 10;
                int l = responseFromServer.IndexOf("</outletid>") - i;

                String OutletID = responseFromServer.Substring(i, l).Trim();
                String Customer = string.Empty;
               string sqlString = "";
                // Finds the customer of the user whose outlet was just created. That value keys
                // the sales master update.
                sqlString = "select CustomerId from PCustomer where UserId = @UserID";
                sqlConn.Open();
                using (var command = new SqlCommand(sqlString, sqlConn))
                {
                    command.CommandType = CommandType.Text;
                    command.Parameters.AddWithValue("@UserID", id);
                    // Convert.ToString turns a missing row or a NULL CustomerId into an empty
                    // string.
                    Customer = Convert.ToString(command.ExecuteScalar());
                }
                sqlConn.Close();
                sqlConn.Open();
                // The three updates share one transaction, so the user, customer and sales master
                // rows get the new outlet ID together or not at all.
                sqlTransaction = sqlConn.BeginTransaction();
                SqlCommand sqlCMD = new SqlCommand();
                sqlCMD.Connection = sqlConn;
                sqlCMD.Transaction = sqlTransaction;
                sqlCMD.CommandText = " " +
                    "UPDATE USERMASTER SET ERPCODE = @OutletID WHERE ID = @UserID; " +
                    "UPDATE PCUSTOMER SET ERPCODE = @OutletID WHERE USERID = @UserID; " +
                    "Update TorrarixSalesMaster set OutletID = @OutletID where SelsalixOutletID = @CustomerID" +
                    "";
                sqlCMD.Parameters.AddWithValue("@OutletID", OutletID);
                sqlCMD.Parameters.AddWithValue("@UserID", id);
                sqlCMD.Parameters.AddWithValue("@CustomerID", Customer);
                sqlCMD.ExecuteNonQuery();
                // Clearing the field after commit keeps the catch block from rolling back a
                // finished transaction.
                sqlTransaction.Commit();
                sqlTransaction = null;
                sqlConn.Close();

            }

        }
        catch (SqlException ex)
        {
            // The rollback covers only the current outlet, and outlets committed earlier keep
            // their IDs. An HTTP or parsing error is not caught here and leaves the method without
            // a rollback.
            genClass.WriteToLog("UploadOutlet Function ## " + ex.ToString());
            if (sqlTransaction != null)
                sqlTransaction.Rollback();
        }
        finally
        {
            if (sqlConn.State == ConnectionState.Open)
            {
                sqlConn.Close();
            }
        }
    }
    /// <summary>
    /// Downloads the orders the API lists between yesterday's and today's dates, page by page, and
    /// saves them as OrderList.xml. It then inserts each order not yet in TorrarixOrderMaster, with
    /// its detail rows, using one transaction per order.
    /// </summary>
    private void DownloadOrder()
    {
        bool exists = false;
        // Only the date part of both ends, formatted yyyy-MM-dd, reaches the URL, so the window
        // spans two calendar dates.
        DateTime currentDate = DateTime.Now.AddDays(-1);
        DateTime nextDate = DateTime.Now;
        // Pages are numbered from 1, and the URL asks for 100 orders per page.
        int Page = 1;
        bool loop = true;
        DataSet ds = new DataSet();
        do
        {
            // Every page is read into the shared DataSet ds, so after the loop ds holds the orders
            // of all pages.
            XmlDocument xmlDoc = new XmlDocument();  //xmlDoc is the new xml document.
            xmlDoc.XmlResolver = null;
            // Each page is loaded straight from the API. This fetch and the merge sit outside the
            // try block, so a network or XML error ends the method without logging.
            xmlDoc.Load(apiUrl + "orders/listordersapi/" + currentDate.ToString("yyyy-MM-dd") + "/" + nextDate.ToString("yyyy-MM-dd") + "/100/" + Page + "?calltype=api&username=API_USERNAME&password=API_PASSWORD");        //Load the file into the XmlDocument.
            DataSet ds1 = new DataSet();
            // Create Reader

            XmlReader reader = new XmlNodeReader(xmlDoc);

            // Write XML to DataSet

            ds.ReadXml(reader);


            XmlNodeList orderList = xmlDoc.GetElementsByTagName("order");
            // A page with fewer than 100 orders is taken as the last. For 250 orders, pages 1 and
            // 2 return 100 each and page 3 returns 50, so the loop stops after three requests. For
            // exactly 200 orders, a third, empty page is fetched before the loop stops.
            if (orderList.Count < 100)
                loop = false;
            else
                Page = Page + 1;


        }
        while (loop);




        // The merged pages are saved and reloaded as a single document, so the loop below sees the
        // orders of all pages under one root.
        ds.WriteXml(dloadPath + "\\OrderList.xml");
        GenClass generalClass = new GenClass();
        // The connection is opened before the try block, and the finally block closes it on every
        // path after this point.
        sqlConn.Open();
        try
        {
            XmlDocument xmlDoc = new XmlDocument();  //xmlDoc is the new xml document.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(dloadPath + "\\OrderList.xml");
            XmlNode xnlist = xmlDoc.DocumentElement;
            StringBuilder receivedDatatable = new StringBuilder();
            // Only order elements directly under the root are read. The code expects each one to
            // hold its fields and the nested outlets, areas, warehouse, orderstate, user and
            // order_detail elements.
            XmlNodeList xnl = xnlist.SelectNodes("order");
            int p = xnl.Count;
            foreach (XmlNode node in xnl)
            {
                // The id is parsed as a long, so the existence query, which is built by
                // concatenation, receives only digits. A non-numeric id throws FormatException,
                // which the catch below logs.
                long orderId = long.Parse(node.SelectSingleNode("id").InnerText, NumberStyles.Integer, CultureInfo.InvariantCulture);
                // An order already in TorrarixOrderMaster is skipped, so rerunning the download over
                // an overlapping window adds no duplicate masters or details.
                exists = generalClass.isRecordExists(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT ORDERID FROM TorrarixOrderMaster WHERE ORDERID = " + orderId.ToString(CultureInfo.InvariantCulture));
                if (!exists)
                {
                    // Each new order gets its own transaction, committed after its detail rows. A
                    // failure therefore undoes only the current order and leaves earlier orders
                    // saved.
                    sqlTransaction = sqlConn.BeginTransaction();
                    SqlCommand sqlCMD = new SqlCommand();
                    sqlCMD.Connection = sqlConn;
                    sqlCMD.Transaction = sqlTransaction;
                    // The INSERT lists no column names, so the order of values here must match the
                    // column order of TorrarixOrderMaster exactly; each literal '' fills a column the
                    // feed does not supply.
                    string CommandText = " INSERT INTO TorrarixOrderMaster VALUES(";
                    CommandText = CommandText + "@id, ";
                    sqlCMD.Parameters.AddWithValue("@id", node.SelectSingleNode("id").InnerText);
                    // The '' after the outlet ID fills the column that follows it.
                    CommandText = CommandText + "@outlet_id, '', ";
                    sqlCMD.Parameters.AddWithValue("@outlet_id", node.SelectSingleNode("outlet_id").InnerText.Trim());
                    // Whether or not erp_id is empty, this branch adds two values, which keeps the
                    // column count the same.
                    if (node.SelectSingleNode("outlets")["erp_id"].InnerText.Trim() == "")
                        CommandText = CommandText + "'','', ";
                    else
                    {
                        CommandText = CommandText + "@erp_id, '', ";
                        sqlCMD.Parameters.AddWithValue("@erp_id", node.SelectSingleNode("outlets")["erp_id"].InnerText.Trim());
                    }
                    CommandText = CommandText + "@area_name, ";
                    sqlCMD.Parameters.AddWithValue("@area_name", node.SelectSingleNode("areas")["name"].InnerText.Trim());
                    CommandText = CommandText + "@warehouse_name, ";
                    sqlCMD.Parameters.AddWithValue("@warehouse_name", node.SelectSingleNode("warehouse")["name"].InnerText.Trim());
                    string pjp = node.SelectSingleNode("pjpoutlet").InnerText.Trim();
                    // An empty pjpoutlet is stored as the literal 0 instead of a parameter.
                    if (node.SelectSingleNode("pjpoutlet").InnerText.Trim().Length == 0)
                        CommandText = CommandText + "0,";
                    else
                    {
                        CommandText = CommandText + "@pjpoutlet, ";
                        sqlCMD.Parameters.AddWithValue("@pjpoutlet", node.SelectSingleNode("pjpoutlet").InnerText.Trim());
                    }
                    CommandText = CommandText + "@amount, ";
                    sqlCMD.Parameters.AddWithValue("@amount", node.SelectSingleNode("amount").InnerText.Trim());
                    CommandText = CommandText + "@fordate, ";
                    sqlCMD.Parameters.AddWithValue("@fordate", node.SelectSingleNode("fordate").InnerText.Trim());
                    CommandText = CommandText + "@created, ";
                    sqlCMD.Parameters.AddWithValue("@created", node.SelectSingleNode("created").InnerText.Trim());
                    CommandText = CommandText + "@orderstate_id, ";
                    sqlCMD.Parameters.AddWithValue("@orderstate_id", node.SelectSingleNode("orderstate_id").InnerText.Trim());
                    CommandText = CommandText + "@orderstate_name, ";
                    sqlCMD.Parameters.AddWithValue("@orderstate_name", node.SelectSingleNode("orderstate")["name"].InnerText.Trim());
                    CommandText = CommandText + "@user_id, ";
                    sqlCMD.Parameters.AddWithValue("@user_id", node.SelectSingleNode("user_id").InnerText.Trim());
                    CommandText = CommandText + "@user_name, ";
                    sqlCMD.Parameters.AddWithValue("@user_name", node.SelectSingleNode("user")["name"].InnerText.Trim());
                    CommandText = CommandText + "@location, ";
                    sqlCMD.Parameters.AddWithValue("@location", node.SelectSingleNode("location").InnerText.Trim());
                    CommandText = CommandText + "@comment); ";
                    sqlCMD.Parameters.AddWithValue("@comment", node.SelectSingleNode("comment").InnerText.Trim());
                    sqlCMD.CommandText = CommandText;
                    // The ID is fetched before the master row is inserted and becomes the first
                    // value of every detail row of this order. GetNextID uses the ConnectionString
                    // setting, so it runs outside this transaction.
                    int masterID = generalClass.GetNextID(ConfigurationSettings.AppSettings["ConnectionString"], "TorrarixOrderMaster", "ID");

                    // The master row is inserted before the details are built. The same command
                    // object is then reused for the details.
                    sqlCMD.ExecuteNonQuery();
                    XmlNodeList xnl1 = node.SelectNodes("order_detail");
                    int p1 = xnl1.Count;
                    CommandText = "";
                    int detailIndex = 0;
                    // All detail inserts are collected into one batch, and elements with no child
                    // nodes are skipped.
                    foreach (XmlNode node1 in xnl1)
                    {
                        bool jchild = node1.HasChildNodes;
                        if (jchild)
                        {
                            CommandText = CommandText + " INSERT INTO TorrarixOrderDetails VALUES(" + masterID + ", ";
                            // detailIndex gives each row distinct parameter names, so the second
                            // detail uses @d_order_id1, @d_quantity1 and so on. The master
                            // parameters stay on the command and are simply not referenced by the
                            // batch.
                            CommandText = CommandText + "@d_order_id" + detailIndex + ", ";
                            sqlCMD.Parameters.AddWithValue("@d_order_id" + detailIndex, node1.SelectSingleNode("order_id").InnerText.Trim());
                            // The two '' literals fill the columns between the SKU unit ID and the
                            // quantity.
                            CommandText = CommandText + "@d_skunit_id" + detailIndex + ", '', '', ";
                            sqlCMD.Parameters.AddWithValue("@d_skunit_id" + detailIndex, node1.SelectSingleNode("skunit_id").InnerText.Trim());
                            CommandText = CommandText + "@d_quantity" + detailIndex + ", ";
                            sqlCMD.Parameters.AddWithValue("@d_quantity" + detailIndex, node1.SelectSingleNode("quantity").InnerText.Trim());
                            CommandText = CommandText + "@d_unitprice" + detailIndex + ", ";
                            sqlCMD.Parameters.AddWithValue("@d_unitprice" + detailIndex, node1.SelectSingleNode("unitprice").InnerText.Trim());
                            CommandText = CommandText + "@d_amount" + detailIndex + "); ";
                            sqlCMD.Parameters.AddWithValue("@d_amount" + detailIndex, node1.SelectSingleNode("amount").InnerText.Trim());
                            detailIndex++;
                        }

                    }
                    // An order without detail rows leaves the text empty, and the second execute
                    // is skipped.
                    if (CommandText != "")
                    {
                        sqlCMD.CommandText = CommandText;
                        sqlCMD.ExecuteNonQuery();
                    }

                    // Clearing the field after commit keeps a later failure from rolling back a
                    // finished order.
                    sqlTransaction.Commit();
                    sqlTransaction = null;
                }
            }
        }

        catch (Exception ex)
        {
            // Unlike the other steps, this one catches any exception. The loop stops at the
            // failing order, and the orders after it wait for the next run, where the existence
            // check skips those already saved.
            genClass.WriteToLog("DownloadOrder Function ## " + ex.ToString());
            if (sqlTransaction != null)
                sqlTransaction.Rollback();
        }
        finally
        {
            if (sqlConn.State == ConnectionState.Open)
            {
                sqlConn.Close();
            }
        }

    }
    /// <summary>
    /// Posts each unsent sales master, with its detail lines and payment rows, to the API as one
    /// XML file per sale. When the reply holds a positive payment_id, the master is marked uploaded
    /// and that ID is stored as its invoice ID.
    /// </summary>
    private void UploadFulFilledOrder()
    {
        string salesId = string.Empty;


        try
        {
            GenClass generalClass = new GenClass();
            DataSet dSetOrderFulFilment = new DataSet();
            SqlDataReader masterReader;
            string query = "";

            sqlConn.Open();
            // Picks masters that are not yet uploaded, have an outlet ID and have no invoice ID.
            // Each picked master has at least one detail row and none whose skuid is null, empty
            // or 0. DistInvoiceID is prefixed with the distributor ERPCode and an underscore,
            // CONVERT style 126 into char(10) gives ForDate as yyyy-MM-dd, and PJPOutlet is fixed
            // at 1.
            query = " SELECT TorrarixSalesMaster.ID, TorrarixSalesMaster.DistributorId, [TorrarixOrderid], [DistOrderID], [InvoiceID], ERPCode + '_' + [DistInvoiceID] AS DistInvoiceID, CONVERT(char(10), ForDate,126) as ForDate, [OutletID],[DistOutletCode],[SelsalixOutletID], Amount, [Discount],[Mode] ,[Location] ,1 as PJPOutlet,[VariableDiscount] ,[ApplyScheme],[Status]  from TorrarixSalesMaster, PDistributor  where TorrarixSalesMaster.distributorid = PDistributor.distributorid and isuploaded = 0 and (OutletId is not null and OutletId != '' and OutletId!=0) and (invoiceId is null or invoiceid = '') and TorrarixSalesMaster.id in (select salesmasterid from TorrarixSalesDetails where (skuid is not null or skuid !='' or skuid != 0) and salesmasterid not in (  select salesmasterid from TorrarixSalesDetails where (skuid is null or skuid = '' or skuid = 0))) ";
            SqlCommand cmdMasterList = new SqlCommand(query, sqlConn);
            // While masterReader is open it keeps sqlConn busy, so the detail and payment queries
            // and the final update run on sqlConn1.
            masterReader = cmdMasterList.ExecuteReader();
            while (masterReader.Read())
            {

                // The same OrderFulfilment.xml file is rewritten for each master, so each request
                // carries a single sale.
                XmlTextWriter xmlInvoiceFulFilment = new XmlTextWriter(uploadPath + "\\OrderFulfilment.xml", Encoding.UTF8);
                xmlInvoiceFulFilment.WriteStartDocument();
                xmlInvoiceFulFilment.WriteWhitespace("\n");
                xmlInvoiceFulFilment.WriteStartElement("sales");
                xmlInvoiceFulFilment.WriteWhitespace("\n");
                xmlInvoiceFulFilment.WriteStartElement("sale");
                xmlInvoiceFulFilment.WriteWhitespace("\n");
                // The payment element takes the master fields. It is closed before the detail and
                // payment elements, which become its siblings under sale.
                xmlInvoiceFulFilment.WriteStartElement("payment");
                xmlInvoiceFulFilment.WriteWhitespace("\n");



                string value = masterReader["TorrarixOrderid"].ToString();
                xmlInvoiceFulFilment.WriteStartElement("orderid");
                xmlInvoiceFulFilment.WriteValue(value);
                xmlInvoiceFulFilment.WriteFullEndElement();
                xmlInvoiceFulFilment.WriteWhitespace("\n");

                // salesId keeps this master's ID for the update that follows the reply.
                value = masterReader["DistInvoiceID"].ToString();
                salesId = masterReader["ID"].ToString();
                xmlInvoiceFulFilment.WriteStartElement("invoiceid");
                xmlInvoiceFulFilment.WriteValue(value);
                xmlInvoiceFulFilment.WriteFullEndElement();
                xmlInvoiceFulFilment.WriteWhitespace("\n");

                value = masterReader["DistOutletCode"].ToString();
                xmlInvoiceFulFilment.WriteStartElement("outlet_erpid");
                xmlInvoiceFulFilment.WriteValue(value);
                xmlInvoiceFulFilment.WriteFullEndElement();
                xmlInvoiceFulFilment.WriteWhitespace("\n");

                // Discount, amount, date, location, pjpoutlet, variable discount and apply scheme
                // are written only when present, since a NULL column turns into an empty string
                // here.
                value = masterReader["Discount"].ToString();
                if (value != "")
                {
                    xmlInvoiceFulFilment.WriteStartElement("discount");
                    xmlInvoiceFulFilment.WriteValue(value);
                    xmlInvoiceFulFilment.WriteFullEndElement();
                    xmlInvoiceFulFilment.WriteWhitespace("\n");
                }

                value = masterReader["Mode"].ToString();
                xmlInvoiceFulFilment.WriteStartElement("mode");
                xmlInvoiceFulFilment.WriteValue(value);
                xmlInvoiceFulFilment.WriteFullEndElement();
                xmlInvoiceFulFilment.WriteWhitespace("\n");

                value = masterReader["Amount"].ToString();
                if (value != "")
                {
                    xmlInvoiceFulFilment.WriteStartElement("amount");
                    xmlInvoiceFulFilment.WriteValue(value);
                    xmlInvoiceFulFilment.WriteFullEndElement();
                    xmlInvoiceFulFilment.WriteWhitespace("\n");
                }

                value = masterReader["ForDate"].ToString();
                if (value != "")
                {
                    xmlInvoiceFulFilment.WriteStartElement("fordate");
                    // ForDate already arrives as ten characters from the CONVERT, so the cut keeps
                    // the whole yyyy-MM-dd value.
                    xmlInvoiceFulFilment.WriteValue(value.Substring(0, 10));
                    xmlInvoiceFulFilment.WriteFullEndElement();
                    xmlInvoiceFulFilment.WriteWhitespace("\n");
                }

                value = masterReader["Location"].ToString();
                if (value != "")
                {
                    xmlInvoiceFulFilment.WriteStartElement("location");
                    xmlInvoiceFulFilment.WriteValue(value);
                    xmlInvoiceFulFilment.WriteFullEndElement();
                    xmlInvoiceFulFilment.WriteWhitespace("\n");
                }

                value = masterReader["PJPOutlet"].ToString();
                if (value != "")
                {
                    xmlInvoiceFulFilment.WriteStartElement("pjpoutlet");
                    xmlInvoiceFulFilment.WriteValue(value);
                    xmlInvoiceFulFilment.WriteFullEndElement();
                    xmlInvoiceFulFilment.WriteWhitespace("\n");
                }

                value = masterReader["VariableDiscount"].ToString();
                if (value != "")
                {
                    xmlInvoiceFulFilment.WriteStartElement("variablediscount");
                    xmlInvoiceFulFilment.WriteValue(value);
                    xmlInvoiceFulFilment.WriteFullEndElement();
                    xmlInvoiceFulFilment.WriteWhitespace("\n");
                }

                value = masterReader["ApplyScheme"].ToString();
                if (value != "")
                {
                    xmlInvoiceFulFilment.WriteStartElement("applyscheme");
                    xmlInvoiceFulFilment.WriteValue(value);
                    xmlInvoiceFulFilment.WriteFullEndElement();
                    xmlInvoiceFulFilment.WriteWhitespace("\n");
                }
                // Closes payment, so the elements written next go under sale.
                xmlInvoiceFulFilment.WriteFullEndElement();
                xmlInvoiceFulFilment.WriteWhitespace("\n");

                // sqlConn1 is opened and closed around each query, so it is free again before the
                // next one.
                sqlConn1.Open();
                query = "SELECT [SalesMasterID],[SkuID],[SelsalixSKUID],[DistSKUCode],[Cases],[Units],[Rate] FROM [TorrarixSalesDetails] where SalesMasterID = @SalesMasterID";
                SqlCommand cmdMasterList1 = new SqlCommand(query, sqlConn1);
                cmdMasterList1.Parameters.AddWithValue("@SalesMasterID", masterReader["ID"]);
                SqlDataReader detailReader = cmdMasterList1.ExecuteReader();
                while (detailReader.Read())
                {
                    xmlInvoiceFulFilment.WriteStartElement("paymentdetail");
                    xmlInvoiceFulFilment.WriteWhitespace("\n");

                    value = detailReader["SkuID"].ToString();
                    xmlInvoiceFulFilment.WriteStartElement("skunit_id");
                    xmlInvoiceFulFilment.WriteValue(value);
                    xmlInvoiceFulFilment.WriteFullEndElement();
                    xmlInvoiceFulFilment.WriteWhitespace("\n");

                    // quantity carries Units, and amount further down carries Rate.
                    value = detailReader["Units"].ToString();
                    xmlInvoiceFulFilment.WriteStartElement("quantity");
                    xmlInvoiceFulFilment.WriteValue(value);
                    xmlInvoiceFulFilment.WriteFullEndElement();
                    xmlInvoiceFulFilment.WriteWhitespace("\n");

                    // Status comes from the master row and is repeated in every paymentdetail.
                    value = masterReader["Status"].ToString();
                    xmlInvoiceFulFilment.WriteStartElement("status");
                    xmlInvoiceFulFilment.WriteValue(value);
                    xmlInvoiceFulFilment.WriteFullEndElement();
                    xmlInvoiceFulFilment.WriteWhitespace("\n");

                    value = detailReader["Rate"].ToString();
                    xmlInvoiceFulFilment.WriteStartElement("amount");
                    xmlInvoiceFulFilment.WriteValue(value);
                    xmlInvoiceFulFilment.WriteFullEndElement();
                    xmlInvoiceFulFilment.WriteWhitespace("\n");

                    xmlInvoiceFulFilment.WriteFullEndElement();
                    xmlInvoiceFulFilment.WriteWhitespace("\n");
                }
                sqlConn1.Close();

                sqlConn1.Open();
                // Each payment row adds a check or an onlinetransaction element, depending on the
                // master's Mode. Style 126 returns the dates as yyyy-MM-dd.
                query = "SELECT [SalesMasterID],[DistInvoiceID],[ChequeNo],CONVERT(char(10), ChequeDate,126) as [ChequeDate],[ChequeBankName],[TransactionID],CONVERT(char(10), Date,126) as  [Date],[BankName] FROM [TorrarixSalesPayment] where SalesMasterID = @SalesMasterID";
                cmdMasterList1 = new SqlCommand(query, sqlConn1);
                cmdMasterList1.Parameters.AddWithValue("@SalesMasterID", masterReader["ID"]);
                detailReader = cmdMasterList1.ExecuteReader();
                while (detailReader.Read())
                {
                    masterReader["Mode"].ToString().ToLower();
                    // Mode is compared in lower case, so Check and CHECK also match. Any other
                    // mode adds nothing for the payment row.
                    if (masterReader["Mode"].ToString().ToLower() == "check")
                    {
                        xmlInvoiceFulFilment.WriteStartElement("check");
                        xmlInvoiceFulFilment.WriteWhitespace("\n");

                        value = detailReader["ChequeNo"].ToString();
                        xmlInvoiceFulFilment.WriteStartElement("checkno");
                        xmlInvoiceFulFilment.WriteValue(value);
                        xmlInvoiceFulFilment.WriteFullEndElement();
                        xmlInvoiceFulFilment.WriteWhitespace("\n");

                        value = detailReader["ChequeDate"].ToString();
                        xmlInvoiceFulFilment.WriteStartElement("checkdate");
                        // Cuts the cheque date to ten characters only when it is longer, so an
                        // empty date stays empty.
                        xmlInvoiceFulFilment.WriteValue(value.Length > 10 ? value.Substring(0, 10) : value);
                        xmlInvoiceFulFilment.WriteFullEndElement();
                        xmlInvoiceFulFilment.WriteWhitespace("\n");

                        value = detailReader["ChequeBankName"].ToString();
                        xmlInvoiceFulFilment.WriteStartElement("bankname");
                        xmlInvoiceFulFilment.WriteValue(value);
                        xmlInvoiceFulFilment.WriteFullEndElement();
                        xmlInvoiceFulFilment.WriteWhitespace("\n");

                        xmlInvoiceFulFilment.WriteFullEndElement();
                        xmlInvoiceFulFilment.WriteWhitespace("\n");
                    }
                    else if (masterReader["Mode"].ToString().ToLower() == "online")
                    {
                        xmlInvoiceFulFilment.WriteStartElement("onlinetransaction");
                        xmlInvoiceFulFilment.WriteWhitespace("\n");

                        value = detailReader["TransactionID"].ToString();
                        xmlInvoiceFulFilment.WriteStartElement("transactionid");
                        xmlInvoiceFulFilment.WriteValue(value);
                        xmlInvoiceFulFilment.WriteFullEndElement();
                        xmlInvoiceFulFilment.WriteWhitespace("\n");

                        value = detailReader["Date"].ToString();
                        xmlInvoiceFulFilment.WriteStartElement("date");
                        xmlInvoiceFulFilment.WriteValue(value.Substring(0, 10));
                        xmlInvoiceFulFilment.WriteFullEndElement();
                        xmlInvoiceFulFilment.WriteWhitespace("\n");

                        value = detailReader["BankName"].ToString();
                        xmlInvoiceFulFilment.WriteStartElement("bankname");
                        xmlInvoiceFulFilment.WriteValue(value);
                        xmlInvoiceFulFilment.WriteFullEndElement();
                        xmlInvoiceFulFilment.WriteWhitespace("\n");

                        xmlInvoiceFulFilment.WriteFullEndElement();
                        xmlInvoiceFulFilment.WriteWhitespace("\n");
                    }
                }
                sqlConn1.Close();
                // Closes sale, and WriteEndDocument then closes sales and finishes the document.
                xmlInvoiceFulFilment.WriteFullEndElement();
                xmlInvoiceFulFilment.WriteWhitespace("\n");
                xmlInvoiceFulFilment.WriteEndDocument();
                // The file must be closed before GetData reads it back as the request body.
                xmlInvoiceFulFilment.Close();


                string FilePath = uploadPath + "\\OrderFulfilment.xml";

                HttpWebRequest request;
                request = (HttpWebRequest)WebRequest.Create(apiUrl + "payments/addmultiplesales?calltype=api&username=API_USERNAME&password=API_PASSWORD");
                byte[] bytes;

                bytes = System.Text.Encoding.ASCII.GetBytes(GetData(FilePath));

                request.Method = "POST";
                request.ContentType = "application/xml";
                request.ContentLength = bytes.Length;
                request.KeepAlive = true;


                Stream requestStream = request.GetRequestStream();
                requestStream.Write(bytes, 0, bytes.Length);
                requestStream.Close();


                HttpWebResponse rst = (HttpWebResponse)request.GetResponse();
                Stream dataStream = rst.GetResponseStream();
                StreamReader reader = new StreamReader(dataStream);
                string responseFromServer = reader.ReadToEnd();

                // A reply without payment_id leaves the master unmarked, so the master is picked
                // up again on the next run.
                if (responseFromServer.Contains("<payment_id>"))
                {
                    // 12 is the length of "<payment_id>". For "<payment_id>8</payment_id>", i is
                    // 12, the closing tag is at 13, l is 1, and PaymentID is "8".
                    int i = responseFromServer.IndexOf("<payment_id>") + 12;
                    int l = responseFromServer.IndexOf("</payment_id>") - i;

                    String PaymentID = responseFromServer.Substring(i, l).Trim();

                    // Convert.ToInt32 throws FormatException for a non-numeric value, which is not
                    // caught here and ends the step. Only a positive ID marks the master.
                    int iPaymentId = Convert.ToInt32(PaymentID);
                    if (iPaymentId > 0)
                    {
                        sqlConn1.Open();


                        // Marks the sale uploaded and records the API payment ID as its invoice
                        // ID, which takes the sale out of the query above on later runs.
                        SqlCommand sqlCMDInvoiceUpdate = new SqlCommand(" " +
                            " UPDATE TorrarixSalesMaster SET ISUPLOADED = 1, INVOICEID = @InvoiceID WHERE ID = @SalesID" +
                            "", sqlConn1);
                        sqlCMDInvoiceUpdate.Parameters.AddWithValue("@InvoiceID", iPaymentId.ToString());
                        sqlCMDInvoiceUpdate.Parameters.AddWithValue("@SalesID", salesId);
                        sqlCMDInvoiceUpdate.ExecuteNonQuery();
                        sqlConn1.Close();
                    }
                }
            }




        }
        catch (SqlException ex)
        {
            // Only SqlException is caught here. Masters marked before the error stay marked.
            genClass.WriteToLog("UploadFulFilledOrder Function ## " + ex.ToString());
            ex.ToString();
        }
        finally
        {
            // Both connections are closed here. Closing sqlConn also ends masterReader if an error
            // left it open.
            if (sqlConn.State == ConnectionState.Open)
            {
                sqlConn.Close();
            }
            if (sqlConn1.State == ConnectionState.Open)
            {
                sqlConn1.Close();
            }
        }
    }
}

/*
 * Runs a chosen set of synchronisation steps between the local SQL Server database and a remote
 * order service that exchanges XML over HTTP. Page_Load reads the upload and download folder paths
 * from a settings table and creates the folders. btnSync_Click maps each ticked checkbox value
 * from 1 to 5 to one step and runs the steps in list order. Upload steps write one record at a
 * time as an XML file in the upload folder, post that file, cut an identifier out of the response
 * text and write it back to local tables; the download step pages through remote orders and
 * inserts the new ones with their lines. The steps share the sqlConn field and the two path
 * fields, so Page_Load must run first, and each step opens sqlConn and closes it in its own
 * finally block.
 */
using System;
using System.Text;
using System.IO;
using System.Configuration;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Xml;
using System.Net;
using System.Xml.XPath;
using System.Data;
using System.Globalization;
public partial class TorrarixUtilities : System.Web.UI.Page
{
    /// <summary>
    /// Read from the SqlConnectionString app setting in Page_Load; both SQL connections below are
    /// built from it.
    /// </summary>
    private string sqlConnectionString;
    /// <summary>
    /// Main connection shared by every step. SqlConnection.Open throws if the connection is already
    /// open, so each step must leave it closed; the finally blocks do this.
    /// </summary>
    private SqlConnection sqlConn;
    /// <summary>
    /// Second connection used by UploadFulFilledOrder for detail queries and updates while a data
    /// reader is still open on sqlConn, since one connection serves only one open reader at a time
    /// here.
    /// </summary>
    private SqlConnection sqlConn1;
    /// <summary>
    /// Holds the open transaction of UploadOutlet or DownloadOrder. It is set to null after Commit
    /// so the catch blocks roll back only a transaction that is still pending.
    /// </summary>
    private SqlTransaction sqlTransaction;
    /// <summary>
    /// Reassigned by UploadArea and UploadOutlet on every call; no value carries over between
    /// steps.
    /// </summary>
    private SqlDataAdapter sqlDataAdapter;
    private DataSet dSet;
    /// <summary>
    /// Used by Page_Load for the settings lookups. UploadArea and UploadOutlet declare local
    /// variables of the same name that hide this field.
    /// </summary>
    private SqlCommand sqlCMD;
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.WebControls.Label lblHeading;
    protected System.Web.UI.WebControls.CheckBoxList cblistProcessFlow;
    protected System.Web.UI.WebControls.Button btnSync;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;
    /// <summary>
    /// Folder where outgoing XML files are written before they are posted. It stays empty until
    /// Page_Load reads the UPLOADPATH setting.
    /// </summary>
    private string uploadPath = string.Empty;
    /// <summary>
    /// Folder that receives the merged order list in DownloadOrder, read from the DOWNLOADPATH
    /// setting.
    /// </summary>
    private string dloadPath = string.Empty;
    /// <summary>
    /// Used only to write error lines to the log.
    /// </summary>
    private Torrarix genClass = new Torrarix();
    /// <summary>
    /// Used only to look up the page heading.
    /// </summary>
    GenClass generalClass = new GenClass();

    /// <summary>
    /// Runs on every request, postbacks included, and before control events. The paths are
    /// therefore reloaded before btnSync_Click needs them.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // The heading is looked up by the page's file name taken from the request path.
        lblHeading.Text = generalClass.getPageHeading(Path.GetFileName(Request.Path), 1);
        sqlConnectionString = ConfigurationSettings.AppSettings["SqlConnectionString"].ToString();
        // Both connections are only constructed here; each step opens them when it needs them.
        sqlConn = new SqlConnection(sqlConnectionString);
        sqlConn1 = new SqlConnection(sqlConnectionString);
        try
        {
            sqlConn.Open();
            sqlCMD = new SqlCommand("SELECT NAME FROM SETTINGS WHERE ID='UPLOADPATH'", sqlConn);
            // If no UPLOADPATH row exists, ExecuteScalar returns null and ToString throws a
            // NullReferenceException. That is not a SqlException, so the catch below does not
            // handle it.
            uploadPath = sqlCMD.ExecuteScalar().ToString();
            // CreateDirectory also creates any missing parent folders of the configured path.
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
            // Closed on the success path; the finally block covers a failure between Open and
            // here.
            sqlConn.Close();
        }
        catch (SqlException ex)
        {
            // Only database errors are logged; the paths then keep whatever values they had
            // reached.
            genClass.WriteToLog("SelsalixTorrarixSync_Load ## " + ex.ToString());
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
    /// Runs the ticked steps one after another in a single request. An exception that escapes one
    /// step ends the remaining steps.
    /// </summary>
    protected void btnSync_Click(object sender, EventArgs e)
    {
        // The array has one slot per checkbox. Unticked slots stay 0, which matches no case and is
        // skipped. Example: with five items and the second and fourth ticked, the array is
        // {0,2,0,4,0}, so UploadArea runs and then DownloadOrder.
        int[] arrayProcessFlow = new int[cblistProcessFlow.Items.Count];
        for (int i = 0; i < cblistProcessFlow.Items.Count; i++)
        {
            if (cblistProcessFlow.Items[i].Selected == true)
            {
                // Item values must be integers; a non-numeric value makes int.Parse throw a
                // FormatException out of the handler.
                arrayProcessFlow[i] = int.Parse(cblistProcessFlow.Items[i].Value);
            }
        }
        // Steps run in the order of the checkbox list, not the order they were ticked. Values
        // outside 1 to 5 are ignored.
        foreach (int chkitem in arrayProcessFlow)
        {
            switch (chkitem)
            {
                // Step 1 imports files into the database through the ODBC path rather than
                // sqlConn.
                case 1: this.ImportAndCreateOutlet();
                    break;
                case 2: this.UploadArea(); //Upload Area to Torrarix
                    break;
                case 3: this.UploadOutlet();  //Upload Outlet to Torrarix
                    break;
                // Step 4 is the only step that pulls data from the remote service.
                case 4: this.DownloadOrder();
                    break;
                case 5: this.UploadFulFilledOrder();
                    break;
            }
        }
         
    }

    /// <summary>
    /// Imports several groups of files one after another, links customers and items, and then links
    /// the sales transactions. Any failure sets an error flag in the settings table.
    /// </summary>
    private void ImportAndCreateOutlet()
    {
        // Its WriteToLogFile calls record each stage as a label and a timestamp.
        var FileImportObj = new CLImport.FileAddToDB();

        string conString = "";
        // This step uses the ConnectionString setting with ODBC, unlike the SqlConnectionString
        // used by the other steps.
        conString = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
        OdbcConnection con = new OdbcConnection(conString);
        try
        {
            // The import calls run in a fixed order of file-name patterns: AD, PR, DN, IN, OT, BL
            // and then OS. Each pattern ends in a wildcard.
            CLImport.FileImport fimport = new CLImport.FileImport();
            FileImportObj.WriteToLogFile("Import Process Started ", DateTime.Now.ToString());
            FileImportObj.WriteToLogFile("Import Start Time (OLD)", DateTime.Now.ToString());
            FileImportObj.WriteToLogFile("Import AD Start Time", DateTime.Now.ToString());
            // The second argument is the file-name pattern to import; the third is passed as an
            // empty string.
            fimport.ImportINFile(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "AD*", "");
            FileImportObj.WriteToLogFile("Import PR Start Time", DateTime.Now.ToString());
            // The PR pattern goes through ImportADFile, while the other patterns go through
            // ImportINFile.
            fimport.ImportADFile(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "PR*", "");
            FileImportObj.WriteToLogFile("Import DN Start Time", DateTime.Now.ToString());
            fimport.ImportINFile(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "DN*", "");
            FileImportObj.WriteToLogFile("Import IN Start Time", DateTime.Now.ToString());
            fimport.ImportINFile(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "IN*", "");
            FileImportObj.WriteToLogFile("Import OT Start Time", DateTime.Now.ToString());
            fimport.ImportINFile(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "OT*", "");
            FileImportObj.WriteToLogFile("Import End Time (OLD)", DateTime.Now.ToString());
            fimport.ImportINFile(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "BL*", "");
            FileImportObj.WriteToLogFile("Import OT Start Time", DateTime.Now.ToString());
            fimport.ImportINFile(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "OS*", "");
            FileImportObj.WriteToLogFile("Import End Time (OLD)", DateTime.Now.ToString());
            FileImportObj.WriteToLogFile("                ", "                ");
            FileImportObj.WriteToLogFile("Linking Customer", DateTime.Now.ToString());
            // Linking runs only after every import call has returned, so it sees all rows imported
            // above.
            fimport.getDistributorLink();
            FileImportObj.WriteToLogFile("Linking Item", DateTime.Now.ToString());
            fimport.getItemLink();
            FileImportObj.WriteToLogFile("                ", "                ");
            // The ODBC connection is opened here. If an exception occurs before this point, the
            // catch block opens it itself.
            con.Open();
            FileImportObj.WriteToLogFile("Start Linking All Transactions ", DateTime.Now.ToString());
            // Final stage; it receives the connection string and two empty strings.
            fimport.TorrarixUpdateSales(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "", "");
            FileImportObj.WriteToLogFile("Linking All Transactions Completed", DateTime.Now.ToString());
        }
        catch (Exception ex)
        {
            // Catches every exception type, unlike the other steps. An exception thrown by this
            // Open or by the update inside the catch leaves the method after the finally block
            // runs.
            if (con.State == ConnectionState.Closed)
            {
                con.Open();
            }
            // Sets the IMPORTERROR setting to '0' before the error is logged.
            OdbcCommand cmd = new OdbcCommand("UPDATE SETTINGS SET NAME='0' where id='IMPORTERROR'", con);
            cmd.ExecuteNonQuery();
            // Logs both the message and the stack trace.
            FileImportObj.WriteToLogFile("frmImport_Load ", ex.Message + ex.StackTrace);
        }
        finally
        {
            // Runs on both paths so the ODBC connection never stays open after the step.
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }

    /// <summary>
    /// Reads a whole file into one string; the upload steps use it to read back the XML file they
    /// have just written. StreamReader honours a byte order mark at the start of the file and drops
    /// it.
    /// </summary>
    protected string GetData(string FileName)
    {
        StreamReader objStream = new StreamReader(FileName);
        string result = objStream.ReadToEnd();
        // If ReadToEnd throws, this Close is skipped.
        objStream.Close();
        return result;
    }

    /// <summary>
    /// Posts each row returned by the prCreateOutletArea procedure as one area. It stores the
    /// returned area id on the matching subgroup row and on the outlets of that area's customers.
    /// </summary>
    private void UploadArea()
    {
        try
        {

            // The connection stays open for the whole loop because the updates inside it run on
            // sqlConn.
            sqlConn.Open();
            // The fill names the result table Area. That name later becomes the element name in
            // the posted XML.
            sqlDataAdapter = new SqlDataAdapter("EXEC prCreateOutletArea", sqlConn);
            dSet = new DataSet();
            sqlDataAdapter.Fill(dSet, "Area");

            if (dSet != null)
            {
                // Makes one HTTP request and one update per row; rows processed before a failure
                // keep their updates.
                foreach (DataRow drow in dSet.Tables[0].Rows)
                {
                    DataSet objDSTemp = new DataSet("Areas");
                    DataTable objDTemp = new DataTable("Area");

                    // Clone copies only the schema, including the Area table name, and ImportRow
                    // adds the single current row. The written file therefore holds an Areas root
                    // with one Area element.
                    objDTemp = dSet.Tables[0].Clone();
                    objDTemp.ImportRow(drow);
                    objDSTemp.Tables.Add(objDTemp);

                    // Each row overwrites the same AddArea.xml file, which is read straight back
                    // to build the request body.
                    objDSTemp.WriteXml(uploadPath + "\\AddArea.xml");

                    string strXmlRequest = uploadPath + "\\AddArea.xml";
                    HttpWebRequest objRequest = (HttpWebRequest)WebRequest.Create("http://tenant.torrarix.example/areas/addarea/xml?calltype=api&username=YOUR_API_USERNAME&password=YOUR_API_PASSWORD");
                    // Encoding.ASCII replaces every character above 127 with '?'. ContentLength is
                    // then set from this byte count.
                    byte[] requestBytes = System.Text.Encoding.ASCII.GetBytes(GetData(strXmlRequest));

                    objRequest.Method = "POST";
                    objRequest.ContentType = "application/xml";
                    objRequest.ContentLength = requestBytes.Length;
                    // Asks for the connection to be kept open between requests.
                    objRequest.KeepAlive = true;

                    Stream oRequestStream = objRequest.GetRequestStream();
                    oRequestStream.Write(requestBytes, 0, requestBytes.Length);
                    oRequestStream.Close();

                    // GetResponse throws a WebException for an error status. That is not a
                    // SqlException, so it leaves this method after the finally block closes the
                    // connection.
                    HttpWebResponse objWebResponse = (HttpWebResponse)objRequest.GetResponse();
                    Stream objStream = objWebResponse.GetResponseStream();
                    StreamReader objStrmReader = new StreamReader(objStream);

                    string respxml = objStrmReader.ReadToEnd();
                    // The id is cut out by text search; 9 is the length of the opening tag.
                    // Example: for "<r><area_id> 42 </area_id></r>", start is 12, the closing tag
                    // is at 16, the length is 4 and the result is "42". If the tag is missing,
                    // IndexOf returns -1 and Substring throws.
                    int start = respxml.IndexOf("<area_id>") + 9;
                    int difference = (respxml.IndexOf("</area_id>") - start);
                    string strAreaId = respxml.Substring(start, difference).Trim();

                    //Updating area id w.r.to ERPID in SUbGroupMaster and outlets
                    SqlCommand sqlCMD = new SqlCommand
                        (" UPDATE SUBGROUPMASTER SET ERPCODE = @AreaId WHERE ID = @ErpId; "
                        + " UPDATE OUTLETS SET BIZOMAREAID = @AreaId"
                        + " FROM PCUSTOMER, OUTLETS WHERE PCUSTOMER.CUSTOMERID = OUTLETS.CUSTOMERID AND PCUSTOMER.AREAID = @ErpId ", sqlConn);
                    // Both statements run as one batch with no transaction: the first sets the
                    // subgroup's ERPCODE, and the second copies the id to the outlets of customers
                    // whose AREAID equals the row's erpid.
                    sqlCMD.Parameters.AddWithValue("@AreaId", strAreaId);
                    // Convert.ToString turns a DBNull erpid into an empty string.
                    sqlCMD.Parameters.AddWithValue("@ErpId", Convert.ToString(drow["erpid"]));
                    sqlCMD.ExecuteNonQuery();


                }
            }

        }
        catch (SqlException ex)
        {
            // Only database errors are caught and logged here.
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
    /// Posts each active outlet user that has no ERPCode yet. It then writes the returned outlet id
    /// onto the user, customer and sales master rows in one transaction.
    /// </summary>
    private void UploadOutlet()
    {
        // Column aliases set the element names of the posted XML. Constant columns always send
        // outlet_type 'outlet', type 'Atwork', ownermobile 0 and isdistributor 0. The filter keeps
        // users of type 4 that are active and whose ERPCode is null or empty.
        string sqlQueryString = " SELECT name, address, city, state, EmailId as email, 'outlet' as outlet_type, 'Atwork' as type, usermaster.id as cstno, ownername as ownername, 0 as ownermobile, pin, outstandingamount as balance, 0 as isdistributor, TorrarixAreaID as area_id, DistCustCode as code  from usermaster,OUTLETS, PCustomer, AreaLevelMaster  where USERMASTER.Id = PCustomer.UserId and outlets.customerid = PCustomer.customerId and USERMASTER.AreaId = AreaLevelMaster.AREAID   and TYPE = 4 and USERMASTER.IsActive = 1 and (ERPCode is null OR ERPCode = '') ";
        try
        {
            sqlConn.Open();
            sqlDataAdapter = new SqlDataAdapter(sqlQueryString, sqlConn);
            dSet = new DataSet("Outlets");
            sqlDataAdapter.Fill(dSet, "Outlet");
            // Closed straight after the fill; inside the loop the connection is opened and closed
            // again for each lookup and update.
            sqlConn.Close();

            int i = 0;
            string userid = string.Empty;
            foreach (DataRow drow in dSet.Tables[0].Rows)
            {
                i = i + 1;

                // The one-row copy keeps the table name Outlet from the fill, so the XPath
                // expressions below match /Outlets/Outlet.
                DataSet objDSTemp = new DataSet("Outlets");
                DataTable objDTemp = new DataTable();

                objDTemp = dSet.Tables[0].Clone();
                objDTemp.ImportRow(drow);
                objDSTemp.Tables.Add(objDTemp);

                // GetXml leaves out columns whose value is null. A null column produces no node,
                // and its CDATA loop below does nothing.
                string myDS = objDSTemp.GetXml();
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.LoadXml(myDS);


                XmlNode xmlNode;
                // cstno carries usermaster.id. It is kept in userid for the database updates and
                // then replaced with 0 in the XML that is sent.
                xmlNode = xmldoc.SelectSingleNode("/Outlets/Outlet/cstno");
                userid = xmlNode.InnerText; //to capture UserID
                xmlNode.InnerText = "0";
                // Each listed field has its text moved into a CDATA section, so characters such as
                // & or < go out as literal text. Clearing InnerText first stops the value from
                // appearing twice.
                XmlNodeList xmlNodeList = xmldoc.SelectNodes("/Outlets/Outlet/name");
                XmlCDataSection xmlCDataSection;
                foreach (XmlNode node in xmlNodeList)
                {
                    xmlCDataSection = xmldoc.CreateCDataSection(node.InnerText);
                    node.InnerText = "";
                    node.AppendChild(xmlCDataSection);
                }

                //// Address
                xmlNodeList = xmldoc.SelectNodes("/Outlets/Outlet/address");
                foreach (XmlNode node in xmlNodeList)
                {
                    xmlCDataSection = xmldoc.CreateCDataSection(node.InnerText);
                    node.InnerText = "";
                    node.AppendChild(xmlCDataSection);
                }
                ////City
                xmlNodeList = xmldoc.SelectNodes("/Outlets/Outlet/city");
                foreach (XmlNode node in xmlNodeList)
                {
                    xmlCDataSection = xmldoc.CreateCDataSection(node.InnerText);
                    node.InnerText = "";
                    node.AppendChild(xmlCDataSection);
                }
                ////State
                xmlNodeList = xmldoc.SelectNodes("/Outlets/Outlet/state");
                foreach (XmlNode node in xmlNodeList)
                {
                    xmlCDataSection = xmldoc.CreateCDataSection(node.InnerText);
                    node.InnerText = "";
                    node.AppendChild(xmlCDataSection);
                }
                ////EmailId
                xmlNodeList = xmldoc.SelectNodes("/Outlets/Outlet/EmailId");
                foreach (XmlNode node in xmlNodeList)
                {
                    xmlCDataSection = xmldoc.CreateCDataSection(node.InnerText);
                    node.InnerText = "";
                    node.AppendChild(xmlCDataSection);
                }
                ////cst no
                xmlNodeList = xmldoc.SelectNodes("/Outlets/Outlet/cstno");
                foreach (XmlNode node in xmlNodeList)
                {
                    xmlCDataSection = xmldoc.CreateCDataSection(node.InnerText);
                    node.InnerText = "";
                    node.AppendChild(xmlCDataSection);
                }
                ////ownername
                xmlNodeList = xmldoc.SelectNodes("/Outlets/Outlet/ownername");
                foreach (XmlNode node in xmlNodeList)
                {
                    xmlCDataSection = xmldoc.CreateCDataSection(node.InnerText);
                    node.InnerText = "";
                    node.AppendChild(xmlCDataSection);
                }
                ////ownermobile
                xmlNodeList = xmldoc.SelectNodes("/Outlets/Outlet/ownermobile");
                foreach (XmlNode node in xmlNodeList)
                {
                    xmlCDataSection = xmldoc.CreateCDataSection(node.InnerText);
                    node.InnerText = "";
                    node.AppendChild(xmlCDataSection);
                }

                // Written as UTF-8 without a byte order mark, then read back by GetData and
                // converted to ASCII bytes.
                File.WriteAllText(uploadPath + "\\AddOutlet.xml", xmldoc.InnerXml);
                string strXmlRequest = uploadPath + "\\AddOutlet.xml";

                // Same request pattern as UploadArea: a POST with an XML body, where an error
                // status raises a WebException that is not caught here.
                HttpWebRequest objRequest = (HttpWebRequest)WebRequest.Create("http://tenant.torrarix.example/outlets/addNewOutlet/xml?calltype=api&username=YOUR_API_USERNAME&password=YOUR_API_PASSWORD");
                byte[] requestBytes = System.Text.Encoding.ASCII.GetBytes(GetData(strXmlRequest));

                objRequest.Method = "POST";
                objRequest.ContentType = "application/xml";
                objRequest.ContentLength = requestBytes.Length;
                objRequest.KeepAlive = true;

                Stream oRequestStream = objRequest.GetRequestStream();
                oRequestStream.Write(requestBytes, 0, requestBytes.Length);
                oRequestStream.Close();

                HttpWebResponse objWebResponse = (HttpWebResponse)objRequest.GetResponse();
                Stream objStream = objWebResponse.GetResponseStream();
                StreamReader objStrmReader = new StreamReader(objStream);

                string respxml = objStrmReader.ReadToEnd();
                // 10 is the length of the outletid opening tag. Example: "<outletid>77</outletid>"
                // gives start 10, the closing tag at 12, length 2 and the value "77".
                int start = respxml.IndexOf("<outletid>") + 10;
                int difference = (respxml.IndexOf("</outletid>") - start);
                string outletid = respxml.Substring(start, difference).Trim();

                // creating SQLCOmmandString to search CustomerID - then update that in TorrarixSalesMaster
                string customerid = string.Empty;

                string commandString;
                // Finds the local customer id for the captured user. Convert.ToString turns a
                // missing row, where ExecuteScalar returns null, into an empty string.
                commandString = "select CustomerId from PCustomer where UserId = @UserId";
                
                sqlConn.Open();
                using (SqlCommand cmd = new SqlCommand(commandString, sqlConn))
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.AddWithValue("@UserId", userid);
                    customerid = Convert.ToString(cmd.ExecuteScalar());
                }
                sqlConn.Close();

                sqlConn.Open();

                // All three updates commit together. They store the outlet id on the user and on
                // its customer, and on the sales master rows whose local outlet id equals that
                // customer id.
                sqlTransaction = sqlConn.BeginTransaction();
                SqlCommand sqlCMD = new SqlCommand();
                sqlCMD.Connection = sqlConn;
                sqlCMD.Transaction = sqlTransaction;
                sqlCMD.CommandText = " UPDATE USERMASTER SET ERPCODE = @OutletId WHERE ID = @UserId; "
                + " UPDATE PCUSTOMER SET ERPCODE = @OutletId WHERE USERID = @UserId; "
                + " Update TorrarixSalesMaster set OutletID = @OutletId where SelsalixOutletID = @CustomerId";
                sqlCMD.Parameters.AddWithValue("@OutletId", outletid);
                sqlCMD.Parameters.AddWithValue("@UserId", userid);
                sqlCMD.Parameters.AddWithValue("@CustomerId", customerid);
                sqlCMD.ExecuteNonQuery();
                sqlTransaction.Commit();
                // Cleared so that a later failure in the loop does not try to roll back this
                // committed transaction.
                sqlTransaction = null;
                sqlConn.Close();
            }
        }
        catch (SqlException ex)
        {
            // Only database errors are caught. Any pending transaction for the current row is
            // rolled back, and rows handled earlier stay committed.
            genClass.WriteToLog("UploadOutlet Function ## " + ex.ToString());
            if (sqlTransaction != null)
            {
                sqlTransaction.Rollback();
            }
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
    /// Downloads orders dated between yesterday and today page by page. It merges them into one
    /// file, then inserts each order that does not exist locally, together with its detail lines,
    /// in one transaction per order.
    /// </summary>
    private void DownloadOrder()
    {
        bool isRecordExists = false;
        // The URL uses only the date part of each value, so the window covers the previous
        // calendar day and the current one.
        DateTime fromDate = DateTime.Now.AddDays(-1);
        DateTime toDate = DateTime.Now;
        // The page size is fixed at 100 in the URL. Another page is requested only when a page
        // returns at least 100 order elements. Example: 230 orders give pages of 100, 100 and 30,
        // so three pages are read; exactly 200 orders lead to a third, empty page.
        int pageNo = 1;
        bool isNextPage = true;
        // This local variable hides the field. ReadXml merges every page into the same DataSet, so
        // the written file holds the orders of all pages.
        DataSet dSet = new DataSet();

        do
        {
            XmlDocument xrdoc = new XmlDocument();
            // XmlDocument.Load fetches the page over HTTP. Any failure in this loop occurs outside
            // the try block and leaves the method unlogged.
            xrdoc.Load("http://tenant.torrarix.example/orders/listordersapi/" + fromDate.ToString("yyyy-MM-dd") + "/" + toDate.ToString("yyyy-MM-dd") + "/" + "100/" + pageNo + "?calltype=api&username=YOUR_API_USERNAME&password=YOUR_API_PASSWORD");
            dSet.ReadXml(new XmlNodeReader(xrdoc)); //Converting document to dataset
            XmlNodeList oNodeList;
            oNodeList = xrdoc.GetElementsByTagName("order");
            if (oNodeList.Count < 100)
            {
                isNextPage = false;
            }
            else
            {
                pageNo = pageNo + 1;
            }
        } while (isNextPage);
        // The merged result is saved and then read back below, so the inserts work from the file
        // rather than from the pages in memory.
        dSet.WriteXml(dloadPath + "\\OrderList.xml");

        GenClass objGenClass = new GenClass();
        // Opened outside the try block, so a failure here is neither logged nor handled by the
        // finally block.
        sqlConn.Open();
        try
        {

            XmlDocument document = new XmlDocument();
            document.Load(dloadPath + "\\OrderList.xml");
            XmlElement root = document.DocumentElement;
            // Selects only the order elements that are direct children of the root.
            XmlNodeList xnList = root.SelectNodes("order");

            foreach (XmlNode xn in xnList)
            {
                // The id is parsed as an invariant-culture integer before it is placed into the
                // lookup SQL, so that text contains only digits. A non-numeric id throws a
                // FormatException, which the catch below logs.
                long orderId = long.Parse(xn.SelectSingleNode("id").InnerText.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
                // Orders already in the order master table are skipped, which allows the same
                // window to be downloaded again without duplicates.
                isRecordExists = objGenClass.isRecordExists(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT ORDERID FROM TorrarixOrderMaster WHERE ORDERID = " + orderId.ToString(CultureInfo.InvariantCulture));

                if (!isRecordExists)
                {
                    // One transaction per order keeps the header and its detail lines together; a
                    // failure rolls back only the current order.
                    sqlTransaction = sqlConn.BeginTransaction();
                    SqlCommand sqlCMD = new SqlCommand();
                    sqlCMD.Connection = sqlConn;
                    sqlCMD.Transaction = sqlTransaction;

                    // The INSERT gives no column list, so its 17 values must follow the table's
                    // column order.
                    string ssql = " INSERT INTO BIZOMORDERMASTER VALUES(";
                    ssql = ssql + "@OrderId, ";
                    ssql = ssql + "@OutletId, '', ";
                    // An empty erp_id becomes two empty strings, and @ErpId is still added below
                    // but not used. Otherwise the value goes in followed by one empty string, so
                    // the value count stays the same.
                    ssql = ssql + ((xn.SelectSingleNode("outlets")["erp_id"].InnerText.Trim() == "") ? "'','', " : "@ErpId, '', ");
                    ssql = ssql + "@AreaName, ";
                    ssql = ssql + "@WarehouseName, ";
                    // An empty pjpoutlet is stored as the literal 0.
                    ssql = ssql + ((xn.SelectSingleNode("pjpoutlet").InnerText.Trim().Length == 0) ? "0," : "@PjpOutlet, ");
                    ssql = ssql + "@Amount, ";
                    ssql = ssql + "@ForDate, ";
                    ssql = ssql + "@Created, ";
                    ssql = ssql + "@OrderStateId, ";
                    ssql = ssql + "@OrderStateName, ";
                    ssql = ssql + "@UserId, ";
                    ssql = ssql + "@UserName, ";
                    ssql = ssql + "@Location, ";
                    ssql = ssql + "@Comment); ";
                    sqlCMD.CommandText = ssql;
                    // Every value is passed as a string, and SQL Server converts each one to its
                    // column type. A missing element makes SelectSingleNode return null and
                    // throws, which rolls back this order.
                    sqlCMD.Parameters.AddWithValue("@OrderId", xn.SelectSingleNode("id").InnerText);
                    sqlCMD.Parameters.AddWithValue("@OutletId", xn.SelectSingleNode("outlet_id").InnerText.Trim());
                    sqlCMD.Parameters.AddWithValue("@ErpId", xn.SelectSingleNode("outlets")["erp_id"].InnerText.Trim());
                    sqlCMD.Parameters.AddWithValue("@AreaName", xn.SelectSingleNode("areas")["name"].InnerText.Trim());
                    sqlCMD.Parameters.AddWithValue("@WarehouseName", xn.SelectSingleNode("warehouse")["name"].InnerText.Trim());
                    sqlCMD.Parameters.AddWithValue("@PjpOutlet", xn.SelectSingleNode("pjpoutlet").InnerText.Trim());
                    sqlCMD.Parameters.AddWithValue("@Amount", xn.SelectSingleNode("amount").InnerText.Trim());
                    sqlCMD.Parameters.AddWithValue("@ForDate", xn.SelectSingleNode("fordate").InnerText.Trim());
                    sqlCMD.Parameters.AddWithValue("@Created", xn.SelectSingleNode("created").InnerText.Trim());
                    sqlCMD.Parameters.AddWithValue("@OrderStateId", xn.SelectSingleNode("orderstate_id").InnerText.Trim());
                    sqlCMD.Parameters.AddWithValue("@OrderStateName", xn.SelectSingleNode("orderstate")["name"].InnerText.Trim());
                    sqlCMD.Parameters.AddWithValue("@UserId", xn.SelectSingleNode("user_id").InnerText.Trim());
                    sqlCMD.Parameters.AddWithValue("@UserName", xn.SelectSingleNode("user")["name"].InnerText.Trim());
                    sqlCMD.Parameters.AddWithValue("@Location", xn.SelectSingleNode("location").InnerText.Trim());
                    sqlCMD.Parameters.AddWithValue("@Comment", xn.SelectSingleNode("comment").InnerText.Trim());

                    // Taken before the header insert runs and written as the first value of each
                    // detail row; this ties the details to this header. It is read through
                    // GenClass with the ConnectionString setting, outside this transaction.
                    int NextID = objGenClass.GetNextID(ConfigurationSettings.AppSettings["ConnectionString"], "BIZOMORDERMASTER", "ID");
                    sqlCMD.ExecuteNonQuery();
                    // Cleared so the detail batch reuses the command, and its transaction, with
                    // only the detail parameters.
                    sqlCMD.Parameters.Clear();
                    //orderdetails
                    XmlNodeList xnList1;
                    xnList1 = xn.SelectNodes("order_detail");

                    ssql = "";
                    // The index suffix keeps parameter names unique within the single detail
                    // batch. Example: two lines use @Quantity0 and @Quantity1.
                    int detailIndex = 0;
                    foreach (XmlNode xn1 in xnList1)
                    {
                        // Empty order_detail elements add no row.
                        bool hasChild = xn1.HasChildNodes;
                        if (hasChild)
                        {
                            ssql = ssql + " INSERT INTO BIZOMORDERDETAILS VALUES(" + NextID + ", ";
                            ssql = ssql + "@DetailOrderId" + detailIndex + ", ";
                            ssql = ssql + "@SkunitId" + detailIndex + ", '', '', ";
                            ssql = ssql + "@Quantity" + detailIndex + ", ";
                            ssql = ssql + "@UnitPrice" + detailIndex + ", ";
                            ssql = ssql + "@DetailAmount" + detailIndex + "); ";
                            sqlCMD.Parameters.AddWithValue("@DetailOrderId" + detailIndex, xn1.SelectSingleNode("order_id").InnerText.Trim());
                            sqlCMD.Parameters.AddWithValue("@SkunitId" + detailIndex, xn1.SelectSingleNode("skunit_id").InnerText.Trim());
                            sqlCMD.Parameters.AddWithValue("@Quantity" + detailIndex, xn1.SelectSingleNode("quantity").InnerText.Trim());
                            sqlCMD.Parameters.AddWithValue("@UnitPrice" + detailIndex, xn1.SelectSingleNode("unitprice").InnerText.Trim());
                            sqlCMD.Parameters.AddWithValue("@DetailAmount" + detailIndex, xn1.SelectSingleNode("amount").InnerText.Trim());
                            detailIndex = detailIndex + 1;
                        }
                    }
                    // An order with no detail lines commits only its header.
                    if (ssql != "")
                    {
                        sqlCMD.CommandText = ssql;
                        sqlCMD.ExecuteNonQuery();
                    }

                    sqlTransaction.Commit();
                    sqlTransaction = null;



                }
            }


        }
        catch (Exception ex)
        {
            // Logs any exception and rolls back the current order. Orders committed before it
            // remain, and the rest of the list is not processed.
            genClass.WriteToLog("DownloadOrder Function ## " + ex.ToString());
            if (sqlTransaction != null)
            {
                sqlTransaction.Rollback();
            }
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
    /// For each finished sale not yet uploaded, builds one XML document holding the sale, its lines
    /// and its cheque or online payments. It posts the document and, when a positive payment id
    /// comes back, stores that id and marks the row as uploaded.
    /// </summary>
    private void UploadFulFilledOrder()
    {
        // Holds the id of the current sales master row for the update after the post.
        string ID = string.Empty;
        try
        {
            GenClass tmpClass = new GenClass();
            SqlDataReader rdr;
            string SQLSTR = "";
            sqlConn.Open();

            // Picks rows with isuploaded 0, a non-empty and non-zero OutletId, and no invoice id,
            // whose detail lines all have a sku. The invoice id sent is the distributor's ERPCode,
            // an underscore and DistInvoiceID; style 126 with char(10) gives dates as yyyy-mm-dd.
            SQLSTR = " SELECT TorrarixSalesMaster.ID, TorrarixSalesMaster.DistributorId, [TorrarixOrderid], [DistOrderID], [InvoiceID], ERPCode + '_' + [DistInvoiceID] AS DistInvoiceID, CONVERT(char(10), ForDate,126) as ForDate, [OutletID],[DistOutletCode],[SelsalixOutletID], Amount, [Discount],[Mode] ,[Location] ,1 as PJPOutlet,[VariableDiscount] ,[ApplyScheme],[Status]  from TorrarixSalesMaster, PDistributor  where TorrarixSalesMaster.distributorid = PDistributor.distributorid and isuploaded = 0 and (OutletId is not null and OutletId != '' and OutletId!=0) and (invoiceId is null or invoiceid = '') and TorrarixSalesMaster.id in (select salesmasterid from TorrarixSalesDetails where (skuid is not null or skuid !='' or skuid != 0) and salesmasterid not in (  select salesmasterid from TorrarixSalesDetails where (skuid is null or skuid = '' or skuid = 0))) ";

            SqlCommand cmd2 = new SqlCommand(SQLSTR, sqlConn);
            // This reader keeps sqlConn busy until the loop ends, which is why every inner query
            // uses sqlConn1.
            rdr = cmd2.ExecuteReader();

            while (rdr.Read()) //Voucher
            {
                // Each sale overwrites OrderFulfilment.xml. UTF-8 here writes a byte order mark,
                // which GetData drops when it reads the file back.
                XmlTextWriter xmlWriter = new XmlTextWriter(uploadPath + "\\OrderFulfilment.xml", System.Text.Encoding.UTF8);
                xmlWriter.WriteStartDocument();
                xmlWriter.WriteWhitespace("\n");
                // Nesting is sales, then sale, which holds one payment element followed by the
                // paymentdetail, check and onlinetransaction elements.
                xmlWriter.WriteStartElement("sales");
                xmlWriter.WriteWhitespace("\n");
                xmlWriter.WriteStartElement("sale");
                xmlWriter.WriteWhitespace("\n");
                //-----------PAYMENT----------------

                xmlWriter.WriteStartElement("payment");
                xmlWriter.WriteWhitespace("\n");
                string Colvalue = rdr["TorrarixOrderid"].ToString();

                //----------ORDERID---------------
                xmlWriter.WriteStartElement("orderid");
                xmlWriter.WriteValue(Colvalue);
                xmlWriter.WriteFullEndElement();
                xmlWriter.WriteWhitespace("\n");

                //----------INVOICEID---------------
                Colvalue = rdr["DistInvoiceID"].ToString();
                // Captured here because the reader row is also used for the update key after the
                // response.
                ID = rdr["ID"].ToString();
                xmlWriter.WriteStartElement("invoiceid");
                xmlWriter.WriteValue(Colvalue);
                xmlWriter.WriteFullEndElement();
                xmlWriter.WriteWhitespace("\n");

                //----------Outlet_erpId---------------
                Colvalue = rdr["DistOutletCode"].ToString();
                xmlWriter.WriteStartElement("outlet_erpid");
                xmlWriter.WriteValue(Colvalue);
                xmlWriter.WriteFullEndElement();
                xmlWriter.WriteWhitespace("\n");

                //----------DISCOUNT---------------
                Colvalue = rdr["Discount"].ToString();
                // A DBNull value becomes an empty string and the element is left out; the same
                // rule applies to the optional fields below.
                if (Colvalue != "")
                {
                    xmlWriter.WriteStartElement("discount");
                    xmlWriter.WriteValue(Colvalue);
                    xmlWriter.WriteFullEndElement();
                    xmlWriter.WriteWhitespace("\n");
                }

                //----------Mode---------------
                Colvalue = rdr["Mode"].ToString();
                xmlWriter.WriteStartElement("mode");
                xmlWriter.WriteValue(Colvalue);
                xmlWriter.WriteFullEndElement();
                xmlWriter.WriteWhitespace("\n");

                //----------AMOUNT---------------
                Colvalue = rdr["Amount"].ToString();
                if (Colvalue != "")
                {
                    xmlWriter.WriteStartElement("amount");
                    xmlWriter.WriteValue(Colvalue);
                    xmlWriter.WriteFullEndElement();
                    xmlWriter.WriteWhitespace("\n");
                }

                //----------ForDate---------------
                Colvalue = rdr["ForDate"].ToString();
                if (Colvalue != "")
                {
                    xmlWriter.WriteStartElement("fordate");
                    // Needs at least 10 characters; the query already returns exactly 10.
                    xmlWriter.WriteValue(Colvalue.Substring(0, 10));
                    xmlWriter.WriteFullEndElement();
                    xmlWriter.WriteWhitespace("\n");
                }

                //----------Location---------------
                Colvalue = rdr["Location"].ToString();
                if (Colvalue != "")
                {
                    xmlWriter.WriteStartElement("location");
                    xmlWriter.WriteValue(Colvalue);
                    xmlWriter.WriteFullEndElement();
                    xmlWriter.WriteWhitespace("\n");
                }

                //--//--------PJP Outlet--//--------
                Colvalue = rdr["PJPOutlet"].ToString();
                // The query always returns 1 for this column, so the element is always written.
                if (Colvalue != "")
                {
                    xmlWriter.WriteStartElement("pjpoutlet");
                    xmlWriter.WriteValue(Colvalue);
                    xmlWriter.WriteFullEndElement();
                    xmlWriter.WriteWhitespace("\n");
                }

                //--//--------Variable Discount--//--------
                Colvalue = rdr["VariableDiscount"].ToString();
                if (Colvalue != "")
                {
                    xmlWriter.WriteStartElement("variablediscount");
                    xmlWriter.WriteValue(Colvalue);
                    xmlWriter.WriteFullEndElement();
                    xmlWriter.WriteWhitespace("\n");
                }

                //--//--------Apply Scheme--//--------
                Colvalue = rdr["ApplyScheme"].ToString();
                if (Colvalue != "")
                {
                    xmlWriter.WriteStartElement("applyscheme");
                    xmlWriter.WriteValue(Colvalue);
                    xmlWriter.WriteFullEndElement();
                    xmlWriter.WriteWhitespace("\n");
                }
                // Closes payment; the detail and payment elements that follow are written inside
                // sale.
                xmlWriter.WriteFullEndElement();
                xmlWriter.WriteWhitespace("\n");


                //Payment Details
                sqlConn1.Open();
                SQLSTR = "SELECT [SalesMasterID],[SkuID],[SelsalixSKUID],[DistSKUCode],[Cases],[Units],[Rate] FROM [TorrarixSalesDetails] where SalesMasterID = @SalesMasterID";
                SqlCommand cmd3 = new SqlCommand(SQLSTR, sqlConn1);
                cmd3.Parameters.AddWithValue("@SalesMasterID", rdr["ID"]);
                SqlDataReader rdr2;
                rdr2 = cmd3.ExecuteReader();
                while (rdr2.Read()) //Voucher
                {
                    xmlWriter.WriteStartElement("paymentdetail");
                    xmlWriter.WriteWhitespace("\n");
                    Colvalue = rdr2["SkuID"].ToString();
                    xmlWriter.WriteStartElement("skunit_id");
                    xmlWriter.WriteValue(Colvalue);
                    xmlWriter.WriteFullEndElement();
                    xmlWriter.WriteWhitespace("\n");

                    Colvalue = rdr2["Units"].ToString();
                    xmlWriter.WriteStartElement("quantity");
                    xmlWriter.WriteValue(Colvalue);
                    xmlWriter.WriteFullEndElement();
                    xmlWriter.WriteWhitespace("\n");

                    //----------Status---------------
                    Colvalue = rdr["Status"].ToString();
                    xmlWriter.WriteStartElement("status");
                    xmlWriter.WriteValue(Colvalue);
                    xmlWriter.WriteFullEndElement();
                    xmlWriter.WriteWhitespace("\n");

                    // The line's Rate is sent as amount.
                    Colvalue = rdr2["Rate"].ToString();
                    xmlWriter.WriteStartElement("amount");
                    xmlWriter.WriteValue(Colvalue);
                    xmlWriter.WriteFullEndElement();
                    xmlWriter.WriteWhitespace("\n");

                    xmlWriter.WriteFullEndElement();
                    xmlWriter.WriteWhitespace("\n");

                }
                sqlConn1.Close();

                sqlConn1.Open();
                //Check and DD Details
                SQLSTR = "SELECT [SalesMasterID],[DistInvoiceID],[ChequeNo],CONVERT(char(10), ChequeDate,126) as [ChequeDate],[ChequeBankName],[TransactionID],CONVERT(char(10), Date,126) as  [Date],[BankName] FROM [TorrarixSalesPayment] where SalesMasterID = @SalesMasterID";
                SqlCommand cmd4 = new SqlCommand(SQLSTR, sqlConn1);
                cmd4.Parameters.AddWithValue("@SalesMasterID", rdr["ID"]);
                SqlDataReader rdr3;
                rdr3 = cmd4.ExecuteReader();
                while (rdr3.Read()) //Voucher
                {
                    //Cheque Details
                    if (rdr["Mode"].ToString().ToLower() == "check")
                    {
                        xmlWriter.WriteStartElement("check");
                        xmlWriter.WriteWhitespace("\n");
                        Colvalue = rdr3["ChequeNo"].ToString();
                        xmlWriter.WriteStartElement("checkno");
                        xmlWriter.WriteValue(Colvalue);
                        xmlWriter.WriteFullEndElement();
                        xmlWriter.WriteWhitespace("\n");

                        Colvalue = rdr3["ChequeDate"].ToString();
                        xmlWriter.WriteStartElement("checkdate");
                        // Cut to the date part only when the value is longer than 10 characters.
                        xmlWriter.WriteValue(Colvalue.Length > 10 ? Colvalue.Substring(0, 10) : Colvalue);
                        xmlWriter.WriteFullEndElement();
                        xmlWriter.WriteWhitespace("\n");

                        Colvalue = rdr3["ChequeBankName"].ToString();
                        xmlWriter.WriteStartElement("bankname");
                        xmlWriter.WriteValue(Colvalue);
                        xmlWriter.WriteFullEndElement();
                        xmlWriter.WriteWhitespace("\n");

                        xmlWriter.WriteFullEndElement();
                        xmlWriter.WriteWhitespace("\n");
                    }

                    //DD Details
                    if (rdr["Mode"].ToString().ToLower() == "online")
                    {
                        xmlWriter.WriteStartElement("onlinetransaction");
                        xmlWriter.WriteWhitespace("\n");
                        Colvalue = rdr3["TransactionID"].ToString();
                        xmlWriter.WriteStartElement("transactionid");
                        xmlWriter.WriteValue(Colvalue);
                        xmlWriter.WriteFullEndElement();
                        xmlWriter.WriteWhitespace("\n");

                        Colvalue = rdr3["Date"].ToString();
                        xmlWriter.WriteStartElement("date");
                        xmlWriter.WriteValue(Colvalue.Substring(0, 10));
                        xmlWriter.WriteFullEndElement();
                        xmlWriter.WriteWhitespace("\n");

                        Colvalue = rdr3["BankName"].ToString();
                        xmlWriter.WriteStartElement("bankname");
                        xmlWriter.WriteValue(Colvalue);
                        xmlWriter.WriteFullEndElement();
                        xmlWriter.WriteWhitespace("\n");

                        xmlWriter.WriteFullEndElement();
                        xmlWriter.WriteWhitespace("\n");
                    }

                }
                sqlConn1.Close();
                //---------------------------------

                xmlWriter.WriteFullEndElement();
                xmlWriter.WriteWhitespace("\n");

                // WriteEndDocument closes the still-open sales element before the file is closed.
                xmlWriter.WriteEndDocument();
                xmlWriter.Close();

                string strXmlRequest = uploadPath + "\\OrderFulfilment.xml";
                HttpWebRequest objRequest = (HttpWebRequest)WebRequest.Create("http://tenant.torrarix.example/payments/addmultiplesales?calltype=api&username=YOUR_API_USERNAME&password=YOUR_API_PASSWORD");
                // Same request pattern as the other uploads; an error status raises a WebException
                // that the SqlException catch does not handle.
                byte[] requestBytes = System.Text.Encoding.ASCII.GetBytes(GetData(strXmlRequest));

                objRequest.Method = "POST";
                objRequest.ContentType = "application/xml";
                objRequest.ContentLength = requestBytes.Length;
                objRequest.KeepAlive = true;

                Stream oRequestStream = objRequest.GetRequestStream();
                oRequestStream.Write(requestBytes, 0, requestBytes.Length);
                oRequestStream.Close();

                HttpWebResponse objWebResponse = (HttpWebResponse)objRequest.GetResponse();
                Stream objStream = objWebResponse.GetResponseStream();
                StreamReader objStrmReader = new StreamReader(objStream);
                string paymentid = objStrmReader.ReadToEnd();
                // A response without the payment_id tag leaves the row unchanged, so it stays
                // eligible on later runs.
                if (paymentid.Contains("<payment_id>"))
                {
                    // 12 is the length of the opening tag. Example: "<payment_id>315</payment_id>"
                    // yields "315", which becomes 315 and triggers the update. A non-numeric value
                    // makes Convert.ToInt32 throw.
                    int start = paymentid.IndexOf("<payment_id>") + 12;
                    int difference = (paymentid.IndexOf("</payment_id>") - start);
                    string strPaymentId = paymentid.Substring(start, difference).Trim();
                    int intPaymentId = Convert.ToInt32(strPaymentId);
                    if (intPaymentId > 0)
                    {
                        sqlConn1.Open();
                        // Sets ISUPLOADED to 1 and stores the payment id as INVOICEID for the row
                        // whose id was captured from the current record.
                        SqlCommand cmd = new SqlCommand(" UPDATE BIZOMSALESMASTER SET ISUPLOADED = 1, INVOICEID = @InvoiceId WHERE ID = @Id", sqlConn1);
                        cmd.Parameters.AddWithValue("@InvoiceId", intPaymentId.ToString());
                        cmd.Parameters.AddWithValue("@Id", ID);
                        cmd.ExecuteNonQuery();
                        sqlConn1.Close();
                    }

                }
            }
        }
        catch (SqlException ex)
        {
            // Only database errors are logged. The finally block then closes whichever connection
            // is still open.
            genClass.WriteToLog("UploadFulFilledOrder Function ## " + ex.ToString());
        }
        finally
        {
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

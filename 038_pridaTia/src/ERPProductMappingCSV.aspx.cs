/*
 * Runs a page that imports a CSV of product-to-ERP mappings into dbo.erpproductmapping. Page_Load
 * first checks whether the signed-in user may open this page and sets isAccessDenied, and
 * btnImportExcel_click reads that flag before doing anything. The click handler saves the upload,
 * parses it with DataSetGet, and then takes each row one at a time. A row updates an existing
 * mapping, or inserts a new one when its state code and product both exist; if neither applies, it
 * is listed in gvERPProdMapCSV with what was missing. The per-row values live in instance fields,
 * so each loop pass resets them first.
 */
using System;
using System.Data;
using System.IO;
using System.Data.Odbc;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace pridaTia
{
    public class ERPProductMappingCSV : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        protected HtmlHead Head1;
        protected UserControl_RedirectToLogin ucId;
        protected ScriptManager Scriptmanager1;
        protected FileUpload FileUpload1;
        protected Button btnImportExcel;
        protected Label errLbl;
        protected Label lblMessage;
        protected HtmlGenericControl dvGrid;
        protected DataGrid gvERPProdMapCSV;
        protected HtmlForm Form1;

        /// <summary>
        /// Helpers shared by both handlers: exp writes the error and trace log, and areaObj records
        /// successful updates and inserts in the audit log.
        /// </summary>
        Export exp = new Export();
        AreaTree areaObj = new AreaTree();
        /// <summary>
        /// Per-row working values. The import loop overwrites these for every CSV row, so they only
        /// hold meaning within a single pass.
        /// </summary>
        string erpProductCode = string.Empty;
        string productId = string.Empty;
        string erpStateCode = string.Empty;
        string Query = string.Empty;
        string oldErpProductCode = string.Empty;
        string oldErpStateCode = string.Empty;
        string strItem = string.Empty;
        /// <summary>
        /// Reused for the access query in Page_Load and for each lookup in the import loop; every
        /// use replaces it with a new command.
        /// </summary>
        OdbcCommand cm = new OdbcCommand();
        /// <summary>
        /// A missing IsOktaLogin setting converts to false. That choice decides which login page
        /// Page_Load's error path redirects to.
        /// </summary>
        bool _IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);

        protected System.Web.Profile.DefaultProfile Profile
        {
            get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; }
        }
        protected ASP.global_asax ApplicationInstance
        {
            get { return (ASP.global_asax)this.Context.ApplicationInstance; }
        }
        /// <summary>
        /// Runs during the user control's Init, so its Redirect call happens before Page_Load.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }
        private bool successFlag;

        OdbcConnection conUrl;
        OdbcCommand cmdUrl;
        private bool isAccessDenied;
        /// <summary>
        /// Decides page access and sets up grid paging. Redirects to the menu page or a login page
        /// end the request without throwing, so the rest of the lifecycle may still run; the click
        /// handler therefore checks isAccessDenied.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                //Code for Url Fetching to find to whether current user has access to the window.
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                // Page paths are compared after every "/" is removed. For example,
                // "/ERPProductMappingCSV.aspx" is matched as "ERPProductMappingCSV.aspx", and
                // "/app/Page.aspx" would become "appPage.aspx".
                string path = HttpContext.Current.Request.FilePath;

                if (conUrl.State == ConnectionState.Closed)   //If Connection state is closed
                    conUrl.Open();           //then open the connection

                // Returns a row only when the user has a CONTROLACCESSRIGHTS entry for the
                // CONTROLMASTER page whose Url matches this path.
                string queryUrl = @"select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(queryUrl, conUrl);

                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];   //Ensure that Session has the LoginId of the current user
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = path.Replace("/", "");            //Comparing paths  

                // Shows whether this page is registered in CONTROLMASTER at all, so unregistered
                // pages are not blocked.
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = path.Replace("/", "");   //Comparing paths

                // Denies access only when the page is registered and the user has no rights row. A
                // page missing from CONTROLMASTER stays open to everyone.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    //If execute scalar gives NotNull value for Url but current user has no access to that page, then redirect it to Menu.aspx page
                    Response.Redirect("Menu.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                //Code for Url Fetching to find to whether current user has access to the window - ends here.
                conUrl.Close();
                exp.WriteToLog("ERPProductMappingCSV.aspx.cs :Page Load ", "");
            }
            catch (Exception e2)
            {
                // Any failure in the access check, such as a missing session or a database error,
                // sends the user to a login page that depends on the configuration flag.
                if (_IsOktaLogin == true)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("ERPProductMappingCSV.aspx.cs :Page Load ", e2.ToString());
            }
            if (!Page.IsPostBack)
            {
                lblMessage.Text = "";
                // A missing RowCount in session converts to 0, which turns grid paging off. Any
                // positive value becomes the page size.
                int RowCount = Convert.ToInt32(Session["RowCount"]);

                if (RowCount > 0)
                {
                    gvERPProdMapCSV.AllowPaging = true;
                    gvERPProdMapCSV.PageSize = RowCount;
                }
                else
                {
                    gvERPProdMapCSV.AllowPaging = false;
                }

            }
        }
        /// <summary>
        /// Loads a delimited text file into a DataTable of string columns. The first line supplies
        /// the column names, and each later line is split on separatorChar. A line is kept only if
        /// its field count matches the header exactly; for example, with three header fields the
        /// line "P1,KA" is silently dropped. Quotes are not treated specially, so a comma inside a
        /// value adds an extra field and drops that line.
        /// </summary>
        private DataTable DataSetGet(string filename, char separatorChar)
        {
            StreamReader sr = new StreamReader(filename);
            // An empty file makes ReadLine return null, so this throws before the try and the
            // exception reaches the caller's catch.
            string[] headers = sr.ReadLine().Split(separatorChar);
            DataTable dt = new DataTable();
            try
            {
                foreach (string header in headers)
                {
                    dt.Columns.Add(new DataColumn(@header));
                }

                while (!sr.EndOfStream)
                {
                    string[] rows = sr.ReadLine().Split(separatorChar);
                    if (rows.Length == dt.Columns.Count)
                    {
                        DataRow dr = dt.NewRow();
                        dr.ItemArray = rows;
                        dt.Rows.Add(dr);
                    }
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("ERPProductMappingCSV DataSetGet()", ex.Message);
            }
            finally
            {
                sr.Dispose();
            }
            return dt;
        }
        /// <summary>
        /// Imports the uploaded CSV. Columns are read by position, not by header text: ProductId,
        /// then ERPStateCode, then ERPProductCode. Rows that can be neither updated nor inserted
        /// are collected in objDataTable and shown in the grid.
        /// </summary>
        protected void btnImportExcel_click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            lblMessage.Text = "";
            OdbcCommand cmdUpdate,cmdInsert;
            string constr = ConfigurationManager.AppSettings["ConnectionString"];
            OdbcConnection con = new OdbcConnection(constr.Trim());
            con.Open();
            try
            {
                // Holds the rejected rows for display, along with the reason each one was not
                // saved.
                DataTable objDataTable = new DataTable();
                DataColumn column = new DataColumn("ProductId", typeof(string));
                objDataTable.Columns.Add(column);
                column = new DataColumn("ERPStateCode", typeof(string));
                objDataTable.Columns.Add(column);
                column = new DataColumn("ERPProductCode", typeof(string));
                objDataTable.Columns.Add(column);
                column = new DataColumn("MissingData", typeof(string));
                objDataTable.Columns.Add(column);

                // The file is stored under ManualExcelSheet with its original base name and a .csv
                // extension, whatever extension it was uploaded with.
                string Fname = Path.GetFileNameWithoutExtension(Path.GetFileName(FileUpload1.PostedFile.FileName)) + ".csv";
                string FUrl = Server.MapPath("ManualExcelSheet") + "\\" + Fname;
                FileUpload1.PostedFile.SaveAs(FUrl);
                DataTable objDataSet = new DataTable();
                objDataSet = DataSetGet(FUrl, ',');

                DataRow objRow;
                for (int i = 0; i <= objDataSet.Rows.Count - 1; i++)
                {
                    productId = objDataSet.Rows[i][0].ToString();
                    erpStateCode = objDataSet.Rows[i][1].ToString();
                    erpProductCode = objDataSet.Rows[i][2].ToString();
                    // Each row clears these fields, because they are instance fields and would
                    // otherwise carry the previous row's lookups forward.
                    oldErpProductCode = "";
                    oldErpStateCode = "";
                    strItem = "";

                    Query = "";
                    Query = "SELECT ERPProductCode FROM dbo.erpproductmapping WHERE ProductId = ? AND ERPStateCode = ?";
                    cm = new OdbcCommand(Query, con);

                    cm.Parameters.Add(new OdbcParameter("ProductId", OdbcType.VarChar)).Value = String.Concat(productId.ToString());
                    cm.Parameters.Add(new OdbcParameter("ERPStateCode", OdbcType.VarChar)).Value = String.Concat(erpStateCode.ToString());
                    // A CommandTimeout of 0 lets the ODBC command wait with no time limit.
                    cm.CommandTimeout = 0;

                    object obj = cm.ExecuteScalar();

                    if (obj != null && obj != DBNull.Value)
                    {
                        oldErpProductCode = obj.ToString();
                    }

                    // An existing mapping whose ERPProductCode is NULL or empty counts as absent,
                    // so such rows go to the insert branch instead of being updated.
                    if (oldErpProductCode.ToString() != "")
                    {
                        Query = "";
                        Query = "UPDATE dbo.erpproductmapping SET ERPProductCode = ? WHERE ProductId = ? AND ERPStateCode = ?";
                        cmdUpdate = new OdbcCommand(Query, con);
                        cmdUpdate.Parameters.Add(new OdbcParameter("ERPProductCode", OdbcType.VarChar)).Value = erpProductCode;
                        cmdUpdate.Parameters.Add(new OdbcParameter("ProductId", OdbcType.VarChar)).Value = productId;
                        cmdUpdate.Parameters.Add(new OdbcParameter("ERPStateCode", OdbcType.VarChar)).Value = erpStateCode;

                        int j = cmdUpdate.ExecuteNonQuery();
                        // Only rows that were actually changed are written to the audit log. Zero
                        // affected rows is logged as an error.
                        successFlag = j > 0;

                        if (successFlag)
                        {
                            areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"].ToString(), Session.SessionID, (string)Session["UserId"], "ERPProdMapCSV : productId : " + productId.ToString() + ",erpStateCode : " + erpStateCode.ToString() + ",oldErpProductCode : " + oldErpProductCode + ",erpProductCode : " + erpProductCode + " ", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                        }
                        else
                        {
                            exp.WriteToLog("ERPProdMapCSV ExcelSheet page, SaveData function", "Error while Inserting dbo.erpproductmapping");
                        }
                    }
                    else
                    {
                        Query = "";
                        // The state code must exist as an ERPCode in the 'AREA' group of
                        // subgroupmaster before a new mapping may be inserted.
                        Query = "SELECT ERPCode FROM dbo.subgroupmaster WHERE Groupid = 'AREA' AND ERPCode = ?";
                        cm = new OdbcCommand(Query, con);

                        cm.Parameters.Add(new OdbcParameter("ERPCode", OdbcType.VarChar)).Value = String.Concat(erpStateCode.ToString());
                        cm.CommandTimeout = 0;

                        object objErpCode = cm.ExecuteScalar();

                        if (objErpCode != null && objErpCode != DBNull.Value)
                        {
                            oldErpStateCode = objErpCode.ToString();
                        }
                        Query = "";
                        // The product must exist as an ItemId in PItem before a new mapping may be
                        // inserted.
                        Query = "SELECT Item FROM dbo.PItem WHERE ItemId = ?";
                        cm = new OdbcCommand(Query, con);

                        cm.Parameters.Add(new OdbcParameter("ERPCode", OdbcType.VarChar)).Value = String.Concat(productId.ToString());
                        cm.CommandTimeout = 0;

                        object objItem = cm.ExecuteScalar();

                        if (objItem != null && objItem != DBNull.Value)
                        {
                            strItem = objItem.ToString();
                        }

                        // A row is inserted only when both the state lookup and the product lookup
                        // returned a value.
                        if (oldErpStateCode.ToString() != "" && strItem.ToString() != "")
                        {
                            
                            Query = "";
                            Query = "INSERT INTO dbo.erpproductmapping (ProductId, ERPStateCode, ERPProductCode) VALUES (?, ?, ?)";
                            cmdInsert = new OdbcCommand(Query, con);
                            cmdInsert.Parameters.Add(new OdbcParameter("ProductId", OdbcType.VarChar)).Value = productId.ToString();
                            cmdInsert.Parameters.Add(new OdbcParameter("ERPStateCode", OdbcType.VarChar)).Value = erpStateCode.ToString();
                            cmdInsert.Parameters.Add(new OdbcParameter("ERPProductCode", OdbcType.VarChar)).Value = erpProductCode.ToString();
                            int k = cmdInsert.ExecuteNonQuery();
                            successFlag = k > 0;
                            if (successFlag)
                            {
                                // On this path oldErpProductCode is always empty, so the audit
                                // text records a blank old code.
                                areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"].ToString(), Session.SessionID, (string)Session["UserId"], "ERPProdMapCSV : productId : " + productId.ToString() + ",erpStateCode : " + erpStateCode.ToString() + ",oldErpProductCode : " + oldErpProductCode + ",erpProductCode : " + erpProductCode + " ", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                            }
                            else
                            {
                                exp.WriteToLog("ERPProdMapCSV ExcelSheet page, SaveData function", "Error while Inserting dbo.erpproductmapping");
                            }
                        }
                        else
                        {
                            // Rejected rows are listed with their raw CSV values.
                            objRow = objDataTable.NewRow();
                            objRow["ProductId"] = objDataSet.Rows[i][0].ToString();
                            objRow["ERPStateCode"] = objDataSet.Rows[i][1].ToString();
                            objRow["ERPProductCode"] = objDataSet.Rows[i][2].ToString();
                            if (oldErpStateCode.ToString() == "")
                            {
                                objRow["MissingData"] = "State ERP Code";
                            }
                            if (strItem.ToString() == "")
                            {
                                // When both the state and the product are missing, this assignment
                                // comes last and overwrites the first, so the grid shows "Product
                                // Id".
                                objRow["MissingData"] = "Product Id";
                            }
                            objDataTable.Rows.Add(objRow);
                        }
                    }
                }
                // The grid is bound with every rejected row. An empty table means every parsed row
                // was either updated or inserted.
                objDataTable.AcceptChanges();
                gvERPProdMapCSV.DataSource = objDataTable;
                gvERPProdMapCSV.DataBind();
                lblMessage.Text = "File Upload Successfully. Below entries done not exists.";

            }
            catch (Exception ex)
            {
                // An error partway through leaves earlier rows committed, because each row's
                // statement runs on its own with no surrounding transaction.
                exp.WriteToLog("ErpProductMapping page, btnImportExcel_click method", ex.Message);
                errLbl.Text = "Error While Imporing Excel Sheet.";
            }
            finally
            {
                con.Close();
            }
        }
    }
}

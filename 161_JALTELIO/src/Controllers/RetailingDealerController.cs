/*
 * Runs a dealer-wise retailing report and exports it to Excel, passing state between requests
 * through the session. The GET Index action fills session lookups (the unit list and a customer
 * segment list that starts with "ALL"). The POST Index action stores the posted filters and clears
 * the cached rows, then redirects to RetailingDealerWise. RetailingDealerWise runs the stored
 * procedure through GetTransactionBankRetailing on a cache miss and pages the rows kept in
 * Session["Data"]. With cmd "excel", it instead builds an .xlsx from the cached DataSet through
 * Excel interop and returns the file name, which Download then serves. A report must therefore run
 * before an export, since both export paths read those session entries.
 */
using System;
using System.Web.Mvc;
using System.Collections.Generic;
using JALTELIO.Models;
using JALTELIO.Repository;
using System.Data;
using System.Globalization;
using System.Web.UI.WebControls;
using JALTELIO.Helper;
using System.Data.SqlClient;
using PagedList;
using System.IO;
using System.Text;
using System.Data.OleDb;
using System.Drawing;
using Excel = Microsoft.Office.Interop.Excel;
using System.Linq;

namespace JALTELIO.Controllers
{
    public class RetailingDealerController : Controller
    {
        private Color colFromHex;
        LoginRepository loginRepository = new LoginRepository();
        UserRepository userRepository = new UserRepository();
        CommonController commonController = new CommonController();
        SSPAuditLogRepository sspRepo = new SSPAuditLogRepository();
        /// <summary>
        /// Text for the audit log entry. It is reset to "View Report" before a query and to "Export
        /// to Excel" before an export, and the filter labels are appended to it.
        /// </summary>
        string changeDescription = string.Empty;

        #region "Connection"
        //Sql Connection  
        SqlConnection con;
        /// <summary>
        /// Creates a new, unopened SqlConnection from the "ConString" entry and stores it in con.
        /// GetTransactionBankRetailing calls this before each query, so every query gets its own
        /// connection object.
        /// </summary>
        private void connection()
        {
            try
            {
                string constr = System.Configuration.ConfigurationManager.ConnectionStrings["ConString"].ToString();
                con = new SqlConnection(constr);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        // GET: RetailingDealer
        [HttpGet]
        public ActionResult Index(string type, string cmd, string t, string dealerInfoCheck)
        {
            // Every action here begins with this check and sends an expired session to the login
            // page before it touches any session data.
            if (GenClass.isSessionExpire())
            {
                return RedirectToAction("Login", "Account");
            }
            // The dealer id and name stored in session override the query values in
            // RetailingDealerWise. They are cleared here unless the request carries
            // dealerInfoCheck, so a plain visit to the page starts with no dealer forced.
            if (string.IsNullOrEmpty(dealerInfoCheck))
            {
                Session["DealerInfoDealerId"] = null;
                Session["DealerInfoDealerName"] = null;
            }
            try
            {
                // Choosing a menu type discards the previous checkbox selections and the cached
                // result rows, so the next report run queries the database again.
                if (!string.IsNullOrEmpty(type))
                {
                    Session["SelectedAllValues"] = null;
                    Session["Data"] = null;
                    Session["MenuType"] = type;
                }
                var list = new List<TransactionBankModel>();
                CheckboxRepository CheckboxRepo = new CheckboxRepository();
                list = CheckboxRepo.GetUOM();

                // Joins the units into "Id:Name" pairs separated by commas. For example, the items
                // (1, Kg) and (2, Box) give "1:Kg,2:Box," and then "1:Kg,2:Box" once the trailing
                // comma is cut.
                string str = "";
                foreach (TransactionBankModel t1 in list)
                {
                    str = str + t1.Id + ":" + t1.Name + ",";
                }
                // The guard matters for an empty list: Substring(0, -1) on an empty string would
                // throw.
                if (!string.IsNullOrEmpty(str))
                {
                    str = str.Substring(0, str.Length - 1);
                }
                Session["UOMList"] = str;
                Session["UOMLists"] = new SelectList(list);
                ViewBag.UOMListss = new SelectList(list);
                ViewBag.UOMList = str;

                DataTable dt = new DataTable();
                DataTable dtt = sspRepo.GetCustomerSegment();

                List<SelectListItem> CustomerSegment = new List<SelectListItem>();
                // The leading "ALL" choice has value "0". GetTransactionBankRetailing turns "0"
                // into an empty segment id before it calls the procedure.
                CustomerSegment.Add(new SelectListItem { Text = "ALL", Value = "0" });
                foreach (DataRow row in dtt.Rows)
                { CustomerSegment.Add(new SelectListItem { Text = Convert.ToString(row["Name"]).ToUpper() ?? "", Value = Convert.ToString(row["Id"]) ?? "" }); }
                Session["CustomerSegment"] = CustomerSegment;
            }
            catch (Exception ex)
            {
                // Failures are shown in the view and logged, but the page still renders, so
                // session lookups set before the failure stay in place.
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                GenClass.WriteToLog("TransactionBankController(): Index - " + ex.Message);
            }
            return View();
        }

        #region "Post"
        /// <summary>
        /// Saves the whole form through setAllFormValue into Session["SelectedAllValues"] for
        /// RetailingDealerWise to read back. It clears Session["Data"] so the next report request
        /// queries again, and keeps the segment label for the export header.
        /// </summary>
        [HttpPost]
        public ActionResult Index(FormCollection form, string hdnDealerInfoCheck, string txtSearchNew, string fromDate, string toDate, string cmd, string didNew, string txtAccountCode, string customerCode, string customerCodeValue, string includeTransfer, string customerSegmentValue, string customerSegmentId,string CustomerSegment)
        {
            try
            {
                if (GenClass.isSessionExpire())
                {
                    return RedirectToAction("Login", "Account");
                }
                // With the account code text box empty, the hidden customer code fields are
                // blanked so they are not passed on to the report.
                if (string.IsNullOrEmpty(txtAccountCode))
                {
                    customerCode = "";
                    customerCodeValue = "";
                }
                CheckboxRepository CheckboxRepo = new CheckboxRepository();
                Session["SelectedAllValues"] = CheckboxRepo.setAllFormValue(form);
                Session["Data"] = null;
                Session["Segment"] = customerSegmentValue;

                // Any non-empty cmd leads to the report action, always with cmd "tr". That action
                // therefore takes its query path and not the Excel branch. Without cmd, the form
                // page is simply shown again.
                if (!string.IsNullOrEmpty(cmd))
                {
                    return RedirectToAction("RetailingDealerWise", new
                    {
                        cmd = "tr",
                        hdnDealerInfoCheck,
                        txtSearchNew,
                        fromDate,
                        toDate,
                        didNew,
                        customerCode,
                        customerCodeValue,
                        includeTransfer,
                        customerSegmentValue,
                        customerSegmentId,CustomerSegment
                    });
                }
            }
            catch (Exception ex)
            {
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                GenClass.WriteToLog("RetailingDealerController(): Index - Post " + ex.Message);
            }
            return View();
        }
        #endregion

        /// <summary>
        /// Has two modes. With cmd "excel" and cached rows, it writes an .xlsx and returns only its
        /// file name as text. Otherwise, when at least one date is given, it pages the rows in
        /// Session["Data"], or runs the query and caches the rows first when that entry is empty.
        /// </summary>
        [HttpGet]
        public ActionResult RetailingDealerWise(String cmd, int? page, string type, string hdnDealerInfoCheck, string txtSearchNew, string fromDate, string toDate, string didNew, string customerCode, string customerCodeValue, string includeTransfer, string customerSegmentValue, string customerSegmentId, string CustomerSegment)
        {
            if (GenClass.isSessionExpire())
            {
                return RedirectToAction("Login", "Account");
            }
            // A dealer picked elsewhere and held in session replaces the dealer id and search text
            // from the query string.
            string DealerInfoDealerId = (string)Session["DealerInfoDealerId"];
            string DealerInfoDealerName = (string)Session["DealerInfoDealerName"];
            if (!string.IsNullOrEmpty(DealerInfoDealerId))
            {
                didNew = DealerInfoDealerId;
            }
            if (!string.IsNullOrEmpty(DealerInfoDealerName))
            {
                txtSearchNew = DealerInfoDealerName;
            }
            IPagedList<Dictionary<string, object>> list;
            // The file name has the form "<login>__Dealer Wise Report_<ddMMMyyyyhhmmss>.xlsx",
            // with a 12-hour clock. Its "<login>_" prefix is what Download requires before it
            // serves the file.
            if (!string.IsNullOrEmpty(cmd) && cmd.Equals("excel") && Session["Data"] != null)
            {
                string filePath = string.Empty;
                string reportTitle = string.Empty;
                string criteria = string.Empty;
                string period = string.Empty;
                filePath = string.Format("{0}__Dealer Wise Report_{1}.xlsx", loginRepository.getUserLoginName(), Convert.ToString((DateTime.Now.ToString("ddMMMyyyyhhmmss"))));
                reportTitle = "Dealer Wise Report";
                if (!string.IsNullOrEmpty(fromDate) && !string.IsNullOrEmpty(toDate))
                {
                    period = string.Format("Period : {0} to {1}", fromDate, toDate);
                }
                if (Session["SelectedFiltersStr"] != null)
                {
                    criteria = (string)Session["SelectedFiltersStr"];
                }
                // " Segment: " is appended even when no segment label was stored, which leaves the
                // label blank after it.
                criteria = criteria + " Segment: "+ (string)Session["Segment"];
                // This call sits outside any try block, so an exception rethrown by RExportToExcel
                // leaves this action.
                RExportToExcel(filePath, reportTitle, criteria, period);
                return Content(filePath);
            }
            list = null;
            // A query needs at least one of the two dates. Otherwise the view gets a null model
            // and a prompt to pick the dates.
            if (!string.IsNullOrEmpty(fromDate) || !string.IsNullOrEmpty(toDate))
            {
                try
                {
                    int pageSize = GenClass.getPageSize();
                    int currentPage = 1;
                    // Pages are 1-based. A missing page number means the first page.
                    currentPage = page.HasValue ? Convert.ToInt32(page) : 1;
                    string fids, rids, dids, majorids, minorids;
                    fids = string.Empty; rids = string.Empty; dids = string.Empty; majorids = string.Empty; minorids = string.Empty;
                    bool isFSelected, isRSelected, isDSelected, isMajorSelected, isMinorSelected, istransfer;
                    istransfer = false;
                    isFSelected = false; isRSelected = false; isDSelected = false; isMajorSelected = false; isMinorSelected = false;
                    TransactionBankRepository TBankRepo = new TransactionBankRepository();
                    // A non-empty type drops the stored selections, so every id list below stays
                    // empty and is passed to the procedure as empty strings.
                    if (!string.IsNullOrEmpty(type))
                    {
                        Session["SelectedAllValues"] = null;
                    }
                    // Reads the comma lists of selected ids from the stored form. Each list is
                    // then emptied when its matching flag from checkForSelectionNew comes back
                    // true.
                    if (Session["SelectedAllValues"] != null)
                    {
                        CheckboxRepository CheckboxRepo = new CheckboxRepository();
                        AllCheckModelDisplay model = CheckboxRepo.getCheckAllSessionModel();
                        CheckboxRepo.getAllSelectedIds(model, out fids, out rids, out dids, out majorids, out minorids);
                        CheckboxRepo.checkForSelectionNew(out isFSelected, out isRSelected, out isDSelected, out isMajorSelected, out isMinorSelected);
                        // When a specific dealer was chosen (an id plus its search text), the
                        // dealer list becomes that single id. The literal "9999999999999999" is
                        // first turned into an empty string, so no dealer id is passed in that
                        // case.
                        if (!string.IsNullOrEmpty(didNew) && !string.IsNullOrEmpty(txtSearchNew))
                        {
                            if (didNew == "9999999999999999") { didNew = ""; }
                            if (isFSelected) { fids = string.Empty; } if (isRSelected) { rids = string.Empty; }
                            if (isDSelected) { dids = string.Empty; }
                            dids = didNew;
                            if (isMajorSelected) { majorids = string.Empty; }
                            if (isMinorSelected) { minorids = string.Empty; }
                        }
                        else
                        {
                            if (isFSelected) { fids = string.Empty; }
                            if (isRSelected) { rids = string.Empty; }
                            if (isDSelected) { dids = string.Empty; }
                            if (isMajorSelected) { majorids = string.Empty; }
                            if (isMinorSelected) { minorids = string.Empty; }
                        }
                    }

                    // Rows are cached after the first query, so moving between pages does not call
                    // the database. New filter values take effect only after Session["Data"] is
                    // cleared, by the POST action or a menu type.
                    if (Session["Data"] == null)
                    {
                        string selectedType, franchise, region, dealer, major, minor;
                        selectedType = string.Empty;
                        franchise = string.Empty; region = string.Empty; dealer = string.Empty; major = string.Empty; minor = string.Empty;
                        this.changeDescription = "View Report";

                        string customerCode1 = "";
                        if (!string.IsNullOrEmpty(customerCodeValue))
                        {
                            // The account code is the text between the first '(' and the first
                            // ')'. For example, "Shop One (AC123)" gives "AC123". A value without
                            // '(' makes Substring throw at a negative index, which lands in the
                            // catch below as an error message.
                            int length1 = customerCodeValue.LastIndexOf('(');
                            string data2 = customerCodeValue.Substring(length1, customerCodeValue.Length - length1);
                            customerCode1 = customerCodeValue.Remove(customerCodeValue.IndexOf(')')).Substring(customerCodeValue.IndexOf('(') + 1);
                            Session["TBankRetailSelectedCustomerCode"] = customerCodeValue.Remove(customerCodeValue.IndexOf(')')).Substring(customerCodeValue.IndexOf('(') + 1);
                        }
                        else
                        {
                            Session["TBankRetailSelectedCustomerCode"] = "ALL";
                        }
                        if (!string.IsNullOrEmpty(fromDate) && !string.IsNullOrEmpty(toDate))
                        {
                            this.changeDescription += string.Format(" Period : {0} to {1}", fromDate, toDate);
                        }
                        // Turns the selected ids back into display names for the filter summary,
                        // which is shown in the audit log and in the Excel criteria row.
                        if (Session["SelectedAllValues"] != null)
                        {
                            CheckboxRepository CheckboxRepo = new CheckboxRepository();
                            AllCheckModelDisplay model = CheckboxRepo.getCheckAllSessionModel();
                            CheckboxRepo.getSelectedFilterForAll(model, fids, rids, dids, majorids, minorids, out franchise, out region, out dealer, out major, out minor);
                            // For a single chosen dealer, the dealer label is the search text, and
                            // the dealer name is stored with a trailing comma.
                            if (!string.IsNullOrEmpty(didNew) && !string.IsNullOrEmpty(txtSearchNew))
                            {
                                if (!string.IsNullOrEmpty(franchise)) { selectedType += " Franchise : " + franchise; }
                                if (!string.IsNullOrEmpty(region)) { selectedType += " Region : " + region; }
                                if (!string.IsNullOrEmpty(txtSearchNew)) { selectedType += " Dealers : " + txtSearchNew; }
                                dealer = txtSearchNew + ",";
                                if (!string.IsNullOrEmpty(major)) { selectedType += ", Product Category : " + major; }
                                if (!string.IsNullOrEmpty(minor)) { selectedType += " Product Sub Category : " + minor; }
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(franchise)) { selectedType += " Franchise : " + franchise; }
                                if (!string.IsNullOrEmpty(region)) { selectedType += " Region : " + region; }
                                if (!string.IsNullOrEmpty(dealer)) { selectedType += " Dealers : " + dealer; }
                                if (!string.IsNullOrEmpty(major)) { selectedType += " Product Category : " + major; }
                                if (!string.IsNullOrEmpty(minor)) { selectedType += " Product Sub Category : " + minor; }
                            }
                        }

                        // The condition tests customerCode, but the label shows the code parsed
                        // from customerCodeValue above.
                        if (!string.IsNullOrEmpty(customerCode))
                        {
                            selectedType += string.Format("JALTELIO Account Code : {0} , ", customerCode1);
                        }
                        // A ticked HTML checkbox posts "on", and only that value enables
                        // transfers. Both branches append the Include Transfer text, so
                        // selectedType is never empty past this point and the null branch at the
                        // end is not reached.
                        if (!string.IsNullOrEmpty(includeTransfer) && includeTransfer.ToLower() == "on")
                        {
                            istransfer = true;
                            selectedType += string.Format("Include Transfer : {0} , ", istransfer);
                        }
                        else
                        {
                            istransfer = false;
                            selectedType += string.Format("Include Transfer : {0} , ", istransfer);
                        }
                        if (!string.IsNullOrEmpty(selectedType))
                        {
                            this.changeDescription += selectedType;
                        }
                        if (!string.IsNullOrEmpty(selectedType))
                        {
                            Session["SelectedFiltersStr"] = selectedType;
                        }
                        else
                        {
                            Session["SelectedFiltersStr"] = null;
                        }
                        // The audit entry is written before the query, so it is recorded even if
                        // the query then fails.
                        userRepository.setAuditLog("Retailing", this.changeDescription, null, null, null, null);
                        // The procedure runs here. Its first result table becomes the rows of the
                        // page, and the whole DataSet is kept in session for the Excel export.
                        List<Dictionary<string, object>> data1 = this.GetTransactionBankRetailing(fromDate, toDate, fids, rids, dids, majorids, minorids, customerCode, istransfer, customerSegmentId);
                        Session["TBankRetailSelectedFranchise"] = franchise;
                        Session["TBankRetailSelectedRegion"] = region;
                        Session["TBankRetailSelectedDealer"] = dealer;
                        Session["TBankRetailSelectedMajor"] = major;
                        Session["TBankRetailSelectedMinor"] = minor;
                        Session["TBankRetailSelectedIstransfer"] = istransfer;

                        if (!string.IsNullOrEmpty(customerCodeValue))
                        {
                            customerCodeValue = customerCodeValue + ",";
                        }
                        Session["TBankRetailfromDate"] = fromDate;
                        Session["TBankRetailtoDate"] = toDate;

                        // The freshly read rows are paged and cached together. The forced dealer
                        // is cleared so it does not override the next request.
                        list = data1.ToPagedList(currentPage, pageSize);
                        Session["Data"] = data1;
                        Session["DealerInfoDealerId"] = null;
                        Session["DealerInfoDealerName"] = null;
                        // Finds the grand-total row, which is any row holding a value equal to
                        // "ZZZZZ:GRANDTOTAL", and keeps its "Invoice Value". If several rows
                        // match, the last one wins. With no match, an empty string is stored, and
                        // the export then prints the label with nothing after "=".
                        if (data1 != null && data1.Count > 0)
                        {
                            string invalue = string.Empty;
                            foreach (Dictionary<string, object> k in data1)
                            {
                                foreach (KeyValuePair<string, object> k3 in k.Where(m => m.Value.Equals("ZZZZZ:GRANDTOTAL")))
                                {
                                    foreach (KeyValuePair<string, object> k4 in k.Where(m => m.Key.Equals("Invoice Value")))
                                    { invalue = k4.Value.ToString(); }
                                }
                            }
                            Session["tBankRetailInvoiceValue"] = invalue;
                        }
                        // An empty result still caches an empty list, so later page requests show
                        // no rows without querying again.
                        if (data1 != null && data1.Count == 0)
                        {
                            ViewBag.ErrorMsg = "No records found!";
                            Session["DealerInfoDealerId"] = null;
                            Session["DealerInfoDealerName"] = null;
                        }
                    }
                    else
                    {
                        // Cache hit: the same list is re-paged with the new page number.
                        list = ((List<Dictionary<string, object>>)Session["Data"]).ToPagedList(currentPage, pageSize);
                    }
                }
                catch (Exception ex)
                {
                    // If the failure comes before the paging step, the list stays null and the
                    // view gets no model.
                    ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                    GenClass.WriteToLog("TransactionBankController(): Retailing - Get " + ex.Message);
                }
            }
            else
            {
                ViewBag.ErrorMsg = "Please select FromDate and ToDate";
            }
            return View(list);
        }
        #region "Gets"
        #region "GetTransactionBankRetailing"
        /// <summary>
        /// Calls the stored procedure with the user id, the date range, the comma lists of ids and
        /// the flags. It stores the resulting DataSet in Session["dsTSRetailing"] and returns table
        /// 0 as one dictionary per row. An empty customer code and the "ALL" segment ("0") are both
        /// sent as empty strings.
        /// </summary>
        public List<Dictionary<string, object>> GetTransactionBankRetailing(String fromDate, String toDate, String fids, String rids, String dids, String majorids, String minorids, String customerCode, bool isIncludeTransfer, String customerSegmentId)
        {
            try
            {
                DataSet ds = new DataSet();

                if (string.IsNullOrEmpty(customerCode))
                {
                    customerCode = "";
                }
                if(customerSegmentId == "0")
                {
                    customerSegmentId = "";
                }
                var loginRepository = new LoginRepository();
                // Replaces con with a new connection. The finally block closes it whatever the
                // outcome.
                connection();
                SqlCommand cmd = new SqlCommand("prJALTELIOTransactionBankRetailing", con);
                cmd.Parameters.AddWithValue("@UserId", loginRepository.getUserId());
                cmd.Parameters.AddWithValue("@FromDate", fromDate);
                cmd.Parameters.AddWithValue("@ToDate", toDate);
                cmd.Parameters.AddWithValue("@DivisionId", fids);
                cmd.Parameters.AddWithValue("@RegionId", rids);
                cmd.Parameters.AddWithValue("@DistributorId", dids);
                // The sales/distribution/division type comes from the session helper and not from
                // the request.
                cmd.Parameters.AddWithValue("@SaleDistDiv", SessionManager.TypeSalesDistDivision);
                cmd.Parameters.AddWithValue("@MajorId", majorids);
                cmd.Parameters.AddWithValue("@MinorId", minorids);
                cmd.Parameters.AddWithValue("@CustomerCode", customerCode);
                cmd.Parameters.AddWithValue("@IncludeTransfer", isIncludeTransfer);
                cmd.Parameters.AddWithValue("@customersegmentid", customerSegmentId);
                cmd.CommandType = CommandType.StoredProcedure;
                SqlDataAdapter sqlDa = new SqlDataAdapter(cmd);
                // A timeout of 0 lets the procedure run without a time limit. Fill opens and
                // closes the connection itself when it is closed, so the DataSet is complete
                // before con.Open below.
                sqlDa.SelectCommand.CommandTimeout = 0; sqlDa.Fill(ds);
                // RExportToExcel reads table 1 of this stored DataSet, so the export needs the
                // procedure to return at least two result sets.
                Session["dsTSRetailing"] = ds;
                cmd.CommandTimeout = 0;
                con.Open();
                cmd.ExecuteReader();
                // ReadDT converts table 0 into dictionaries keyed by column name, and
                // RetailingDealerWise pages and caches these.
                return DataClass.ReadDT(ds.Tables[0]);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                con.Close();
            }
        }
        #endregion
        #region "GetFileFromDisk"
        /// <summary>
        /// Serves a generated workbook from ~/ExcelFiles. Path.GetFileName keeps only the last path
        /// segment, so the lookup stays inside that folder. A name that does not start with the
        /// user's login name and "_" gets a 404, and the names built in RetailingDealerWise meet
        /// this rule.
        /// </summary>
        [HttpGet]
        public virtual ActionResult Download(string file)
        {
            if (GenClass.isSessionExpire())
            {
                return RedirectToAction("Login", "Account");
            }
            if (!Path.GetFileName(file).StartsWith(loginRepository.getUserLoginName() + "_"))
            {
                return HttpNotFound();
            }
            string fullPath = Path.Combine(Server.MapPath("~/ExcelFiles"), Path.GetFileName(file));
            return File(fullPath, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", file);
        }
        /// <summary>
        /// Returns the workbook named by the last segment of path inside ~/ExcelFiles, offered to
        /// the browser under fileName.
        /// </summary>
        public FilePathResult GetFileFromDisk(string fileName, string path)
        {
            try
            {
                return File(Path.Combine(Server.MapPath("~/ExcelFiles"), Path.GetFileName(path)), "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", fileName);
            }
            catch (Exception ex)
            { throw ex; }
        }
        #endregion
        #endregion
        #region "Export To EXcel Even if DataIs Null"
        #region "RExportToExcel"
        /// <summary>
        /// Builds the .xlsx through Excel automation. It writes merged title, criteria, period,
        /// invoice-total and legend rows, then a one- or two-row column header, then the data
        /// block, and saves under ~/ExcelFiles. Session["Data"] only gates the work; the cells come
        /// from table 1 of Session["dsTSRetailing"].
        /// </summary>
        public void RExportToExcel(string fileName, string reportTitle, string criteria, string period)
        {
            Excel.Application excelApp = null;
            Excel.Workbook excelWorkbook = null;
            Excel.Worksheet excelWorkSheet = null;
            Excel.Range excelCellrange, excelCellrange1;
            try
            {
                if (Session["Data"] != null)
                {                   

                    this.changeDescription = "Export to Excel";
                    userRepository.setAuditLog("Retailing:Dealer Wise Reporting", this.changeDescription, null, null, null, null);
                    string filePath = Path.Combine(Server.MapPath("~/ExcelFiles"), Path.GetFileName(fileName));
                    DataSet ds = new DataSet();
                    // An empty table 1 makes FirstOrDefault return null, and reading Keys then
                    // throws. The catch below quits Excel and rethrows.
                    List<Dictionary<string, object>> data1 = DataClass.ReadDT(((DataSet)Session["dsTSRetailing"]).Tables[1]);
                    List<string> columns = new List<string>(data1.FirstOrDefault().Keys);
                    // Strips the first "{...}" part from each column name. For example,
                    // "Jan{1}_Qty" becomes "Jan_Qty". Only the header text changes; the rows keep
                    // their original keys.
                    for (int i = 0; i < columns.Count; i++)
                    {
                        if (columns[i].Contains("{") && columns[i].Contains("}"))
                        {
                            columns[i] = columns[i].Remove(columns[i].IndexOf('{'), columns[i].IndexOf('}') - columns[i].IndexOf('{') + 1);
                        }
                    }

                    excelApp = new Excel.Application();
                    // With alerts off, SaveAs replaces an existing file of the same name without a
                    // prompt.
                    excelApp.DisplayAlerts = false;
                    excelWorkbook = excelApp.Workbooks.Add(Type.Missing);
                    excelWorkSheet = excelWorkbook.ActiveSheet;
                    // Counts the rows used so far. Each optional line takes the next row and is
                    // merged across all data columns. With a title, criteria, period and invoice
                    // label, these land on rows 1 to 4 and the legend on row 5.
                    int headerRow = 0;
                    string invoiceLabel = string.Empty;
                    if (Session["tBankRetailInvoiceValue"] != null)
                    {
                        invoiceLabel = "Total Invoice Value(Of all the selected dealer)= " + (string)Session["tBankRetailInvoiceValue"];
                    }
                    if (!string.IsNullOrEmpty(reportTitle))
                    {
                        headerRow++;
                        excelWorkSheet.Name = reportTitle;
                        excelCellrange = excelWorkSheet.Range[excelWorkSheet.Cells[headerRow, 1], excelWorkSheet.Cells[headerRow, columns.Count]];
                        excelCellrange.Merge(Type.Missing);
                        excelWorkSheet.Cells[headerRow, 1] = reportTitle;
                    }
                    if (!string.IsNullOrEmpty(criteria))
                    {
                        headerRow++;
                        excelCellrange = excelWorkSheet.Range[excelWorkSheet.Cells[headerRow, 1], excelWorkSheet.Cells[headerRow, columns.Count]];
                        excelCellrange.Merge(Type.Missing);
                        excelWorkSheet.Cells[headerRow, 1] = criteria;
                    }
                    if (!string.IsNullOrEmpty(period))
                    {
                        headerRow++;
                        excelCellrange = excelWorkSheet.Range[excelWorkSheet.Cells[headerRow, 1], excelWorkSheet.Cells[headerRow, columns.Count]];
                        excelCellrange.Merge(Type.Missing);
                        excelWorkSheet.Cells[headerRow, 1] = period;
                    }
                    if (!string.IsNullOrEmpty(invoiceLabel))
                    {
                        headerRow++;
                        excelCellrange = excelWorkSheet.Range[excelWorkSheet.Cells[headerRow, 1], excelWorkSheet.Cells[headerRow, columns.Count]];
                        excelCellrange.Merge(Type.Missing);
                        excelWorkSheet.Cells[headerRow, 1] = invoiceLabel;
                    }
                    headerRow++;
                    excelCellrange1 = excelWorkSheet.Range[excelWorkSheet.Cells[headerRow, 1], excelWorkSheet.Cells[headerRow, columns.Count]];
                    excelCellrange1.Merge(Type.Missing);
                    excelWorkSheet.Cells[headerRow, 1] = "Legends: 'AAAA' - Unmapped Account";
                    // Sets hasMatchedParam when two adjacent columns share the part before '_'.
                    // For example, "Jan_Qty" followed by "Jan_Value" matches on "Jan", while a
                    // column without '_' resets the comparison. Only then is the two-row grouped
                    // header drawn.
                    var hasDuplicate = string.Empty; bool hasMatchedParam = false;
                    foreach (string str in columns)
                    {
                        if (str.Contains("_"))
                        {
                            List<string> strS = new List<string>(str.Split('_'));
                            if (!string.IsNullOrEmpty(hasDuplicate))
                            {
                                if (hasDuplicate.Equals(strS[0]))
                                {
                                    hasMatchedParam = true;
                                }
                                else
                                {
                                    hasDuplicate = string.Empty;
                                }
                            }
                            hasDuplicate = strS[0];
                        }
                        else
                        {
                            hasDuplicate = string.Empty;
                        }
                    }
                    // keyValuePairs maps each group prefix to the number of its columns, and each
                    // plain column to 0. Its order gives the header layout. A plain name that
                    // repeats, or that equals a prefix already added, makes Add throw.
                    var keyValuePairs = new Dictionary<string, int>();
                    var cols = new List<string>();
                    var intCols = new List<int>();
                    int p = 0;
                    headerRow++;
                    if (hasMatchedParam)
                    {
                        int f, s;
                        foreach (string str in columns)
                        {
                            p++;
                            if (str.Contains("_"))
                            {
                                List<string> strS = new List<string>(str.Split('_'));
                                String key = String.Empty;
                                String value = String.Empty;
                                key = strS[0];
                                value = strS[1];
                                if (!keyValuePairs.Keys.Contains(key))
                                {
                                    keyValuePairs.Add(key, 1);
                                }
                                else
                                {
                                    keyValuePairs[key] = keyValuePairs[key] + 1;
                                }
                                cols.Add(value);
                                intCols.Add(p);
                            }
                            else
                            {
                                keyValuePairs.Add(str, 0);
                            }
                        }
                        // The grouped header skips ahead, so after a legend on row 5 the group
                        // titles go on row 8 and row 7 is the upper half of the two-row header.
                        headerRow = headerRow + 2;                        
                        f = 0;
                        s = 1;
                        // f is the last column of the current header and s its first. For the keys
                        // Dealer(0), Jan(2), Feb(2), this gives spans 1–1, 2–3 and 4–5, and each
                        // span is merged and centred.
                        foreach (KeyValuePair<string, int> k in keyValuePairs)
                        {
                            s = f + 1;
                            if (k.Value.ToString().Equals("0"))
                            {
                                f = f + 1;
                            }
                            else
                            {
                                f = f + Convert.ToInt16(k.Value);
                            }
                            excelWorkSheet.Cells[headerRow, f] = k.Key.ToString();
                            excelWorkSheet.Cells[headerRow, f].Font.Bold = true;
                            excelCellrange1 = excelWorkSheet.Range[excelWorkSheet.Cells[headerRow, s], excelWorkSheet.Cells[headerRow, f]];
                            excelCellrange1.Merge(Type.Missing);
                            excelCellrange1.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;                            
                        }
                        // These ranges use the s and f left by the last header only, so only that
                        // span gets the vertical centring.
                        excelCellrange1 = excelWorkSheet.Range[excelWorkSheet.Cells[(headerRow - 1), s], excelWorkSheet.Cells[headerRow, f]];
                        excelCellrange = excelWorkSheet.Range[excelWorkSheet.Cells[headerRow - 1, s], excelWorkSheet.Cells[headerRow, f]];
                        excelCellrange1.VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                        // Second pass: each plain column is merged over both header rows and
                        // outlined. Group spans just move f on by their column count.
                        f = 0; s = 0;
                        foreach (KeyValuePair<string, int> k in keyValuePairs)
                        {
                            if (k.Value.ToString().Equals("0"))
                            {
                                f = f + 1;
                                excelCellrange = excelWorkSheet.Range[excelWorkSheet.Cells[(headerRow - 1), f], excelWorkSheet.Cells[headerRow, f]];
                                excelCellrange.Merge();
                                var border = excelCellrange.Borders;
                                border.LineStyle = Excel.XlLineStyle.xlContinuous;
                                border.Weight = 2d;
                                excelCellrange.VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                            }
                            else
                            {
                                f = f + Convert.ToInt16(k.Value);
                            }
                        }
                    }
                    else
                    {
                        // Without groups, the column names fill a single row just below the legend
                        // area.
                        for (int i = 0; i < columns.Count; i++)
                        {
                            if (i == 0)
                            {
                                headerRow = headerRow + 1;
                            }
                            excelWorkSheet.Cells[headerRow, i + 1] = columns[i];
                            excelCellrange1 = excelWorkSheet.Range[excelWorkSheet.Cells[headerRow, (i + 1)], excelWorkSheet.Cells[headerRow, (i + 1)]];
                            excelCellrange1.VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                        }
                    }
                    // The panes are frozen below row 7 whatever the number of header rows actually
                    // written.
                    excelWorkSheet.Application.ActiveWindow.SplitRow = 7;
                    excelWorkSheet.Application.ActiveWindow.FreezePanes = true;

                    headerRow = headerRow + 1;                    
                    // The values are gathered in a 2-D array and written with a single Value2
                    // assignment, not one automation call per cell. The order of keys in each row
                    // must match the first row's columns.
                    object[,] data = new object[data1.Count, columns.Count];
                    {
                        int rowIndex = 0, colInde = 0; string value;
                        foreach (var row in data1)
                        {
                            colInde = 0;
                            foreach (KeyValuePair<string, object> col in row)
                            {
                                if (!string.IsNullOrEmpty(Convert.ToString(col)))
                                {
                                    value = col.Value.ToString();
                                    // Supervisor names are shown in title case. For example, "JOHN
                                    // SMITH" becomes "John Smith".
                                    if (col.Key.ToLower() == "supervisor")
                                    {
                                        value = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(value.ToLower());
                                    }
                                    // Any value containing "ZZZZZ" is shown as "GRAND TOTAL".
                                    if (value.Contains("ZZZZZ")) { value = "GRAND TOTAL"; }
                                    // Counts the dots: one numeric value with exactly one dot
                                    // becomes a decimal ("12.50" gives 12.50), one with no dot
                                    // becomes an Int64 ("1200" gives 1200), and anything else
                                    // stays text, so Excel can sum the numeric cells.
                                    int length = value.Split('.').Length - 1;
                                    if (commonController.IsNumber(value))
                                    {
                                        if (value.Contains("."))
                                        {
                                            if (length == 1)
                                            {
                                                data[rowIndex, colInde] = Convert.ToDecimal(value);
                                            }
                                            else
                                            {
                                                data[rowIndex, colInde] = value;
                                            }
                                        }
                                        else
                                        {
                                            data[rowIndex, colInde] = Convert.ToInt64((value));
                                        }
                                    }
                                    else
                                    {
                                        data[rowIndex, colInde] = value;
                                    }
                                }
                                colInde++;
                            }
                            rowIndex++;
                        }
                        // The block starts on the row after the header and spans one row per
                        // record. For example, a header row of 9 and 10 records fill rows 9 to 18
                        // across all columns.
                        excelCellrange = excelWorkSheet.Cells[headerRow, 1];
                        excelCellrange1 = excelWorkSheet.Cells[headerRow + data1.Count - 1, columns.Count];
                        Excel.Range range = excelWorkSheet.Range[excelCellrange, excelCellrange1];
                        range.Value2 = data;
                        range.EntireColumn.AutoFit();
                    }
                    // Saves to the ~/ExcelFiles path built from the file name only, then closes
                    // the workbook and quits Excel so no instance stays open after a successful
                    // export.
                    excelWorkbook.SaveAs(String.Format("{0}", filePath), Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                    excelApp.ErrorCheckingOptions.BackgroundChecking = false;
                    excelApp.ErrorCheckingOptions.InconsistentFormula = false;
                    excelApp.ErrorCheckingOptions.NumberAsText = false;
                    excelWorkbook.Close(Type.Missing, Type.Missing, Type.Missing);
                    excelApp.Quit();
                }                
            }
            catch (Exception ex)
            {
                // On failure the message is logged and Excel is quit if it was started. The
                // exception is then rethrown to the caller.
                GenClass.WriteToLog("TransactionBankController(): RExportToExcel() :  " + ex.Message);
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;   
                if (excelApp != null)
                {
                    excelApp.Quit();
                }
                throw ex;
            }
            finally
            {
                // Only the references are dropped here. The Excel process is closed by Quit above,
                // in the try on success or in the catch on failure.
                excelApp = null;
                excelWorkSheet = null;
                excelWorkbook = null;
                excelCellrange = null;
                excelCellrange1 = null;
            }
        }
        #endregion        

        #endregion

        #region "Export To EXcel"

        #region "Retailing"

        /// <summary>
        /// Writes the cached rows straight into the response as an HTML table sent with an Excel
        /// content type, then ends the response. With no cached rows, nothing is written and the
        /// action produces no output.
        /// </summary>
        public void RExportToExcell()
        {
            try
            {
                DataTable dt = new DataTable();
                dt = DataClass.CreateDictionaryToTable((List<Dictionary<string, object>>)Session["Data"]);
                if (dt != null && dt.Rows.Count > 0)
                {
                    string filename = "Retailing_";
                    // The time part of the name uses a 12-hour clock with AM/PM, in the form
                    // hh:mm:ss.
                    string attachment = filename + DateTime.Now.ToString("ddMMMyyyy_hh:mm:sstt") + ".xls";
                    HttpContext.Response.Clear();
                    HttpContext.Response.ClearContent();
                    HttpContext.Response.ClearHeaders();
                    HttpContext.Response.Buffer = true;
                    HttpContext.Response.ContentType = "application/ms-excel";                    
                    HttpContext.Response.Write("<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.0 Transitional//EN\">");
                    HttpContext.Response.AddHeader("Content-Disposition", "attachment;filename=" + attachment);
                    HttpContext.Response.Charset = "utf-8";
                    HttpContext.Response.ContentEncoding = Encoding.GetEncoding("windows-1250");

                    HttpContext.Response.Write("<font style='font-size:10.0pt; font-family:Calibri;'>");
                    HttpContext.Response.Write("<BR><BR><BR>");
                    HttpContext.Response.Write("<Table border='1' bgColor='#ffffff' " +
                      "borderColor='#000000' cellSpacing='0' cellPadding='0' " +
                      "style='font-size:10.0pt; font-family:Calibri; background:white;'>");
                    // Builds a two-row header from the underscore groups. For the columns
                    // "Dealer", "Jan_Qty", "Jan_Value", this gives Dealer with rowspan 2 and Jan
                    // with colspan 2, then Qty and Value on the second row. A group with a single
                    // column gets a plain cell.
                    int columnscount = dt.Columns.Count; var keyValuePairs = new Dictionary<string, int>();
                    var lastrow = new List<string>(); string colBack = string.Empty;
                    colBack += "<thead>";
                    colBack += "<tr>";                    
                    String columns = string.Empty;
                    foreach (var column in dt.Columns)
                    {
                        columns = column.ToString();
                        if (columns.Contains("_"))
                        {
                            List<string> strS = new List<string>(columns.Split('_'));
                            String key = String.Empty;
                            String value = String.Empty;
                            key = strS[0];
                            value = strS[1];
                            if (!keyValuePairs.Keys.Contains(key))
                            {
                                keyValuePairs.Add(key, 1);
                            }
                            else
                            {
                                keyValuePairs[key] = keyValuePairs[key] + 1;
                            }
                            lastrow.Add(value);
                        }
                        else
                        {
                            // A plain column name seen twice makes Add throw; the catch below logs
                            // it and the export stops.
                            keyValuePairs.Add(columns, 0);
                        }
                    }
                    foreach (var key in keyValuePairs)
                    {
                        if (key.Value == 0)
                        {
                            colBack += String.Format("<th rowspan='2'>{0}</th>", key.Key);
                        }
                        else if (key.Value > 1)
                        {
                            colBack += String.Format("<th colspan='{0}'>{1}</th>", key.Value, key.Key);
                        }
                        else if (key.Value == 1)
                        {
                            colBack += String.Format("<th>{0}</th>", key.Key);
                        }
                    }
                    colBack += "</tr>";
                    colBack += "<tr>";
                    foreach (string s in lastrow)
                    {
                        colBack += String.Format("<th>{0}</th>", s);
                    }
                    colBack += "</tr>";
                    colBack += "</thead>";
                    HttpContext.Response.Write(colBack);
                    HttpContext.Response.Write("</TR>");
                    // Cells are written in the column order of the table, one table row per cached
                    // record.
                    foreach (DataRow row in dt.Rows)
                    {
                        HttpContext.Response.Write("<TR>");
                        for (int i = 0; i < dt.Columns.Count; i++)
                        {
                            HttpContext.Response.Write("<Td>");
                            HttpContext.Response.Write(row[i].ToString());
                            HttpContext.Response.Write("</Td>");
                        }
                        HttpContext.Response.Write("</TR>");
                    }
                    HttpContext.Response.Write("</Table>");
                    HttpContext.Response.Write("</font>");
                    HttpContext.Response.Flush();
                    HttpContext.Response.End();
                }
            }
            catch (Exception ex)
            {
                GenClass.WriteToLog("DealerController(): ExportToExcel() :  " + ex.Message);
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
            }
        }
        #endregion
        #region "Scheme And Slab"

        /// <summary>
        /// Same HTML export as RExportToExcell, with the same two-row grouped header, but the
        /// download name starts with "Sns_".
        /// </summary>
        public void SExportToExcell()
        {
            try
            {
                DataTable dt = new DataTable();
                // Reads the same Session["Data"] cache, so it exports whatever report was run last
                // in this session.
                dt = DataClass.CreateDictionaryToTable((List<Dictionary<string, object>>)Session["Data"]);
                if (dt != null && dt.Rows.Count > 0)
                {
                    string filename = "Sns_";
                    string attachment = filename + DateTime.Now.ToString("ddMMMyyyy_hh:mm:sstt") + ".xls";
                    HttpContext.Response.Clear();
                    HttpContext.Response.ClearContent();
                    HttpContext.Response.ClearHeaders();
                    HttpContext.Response.Buffer = true;
                    HttpContext.Response.ContentType = "application/ms-excel";
                    HttpContext.Response.Write("<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.0 Transitional//EN\">");
                    HttpContext.Response.AddHeader("Content-Disposition", "attachment;filename=" + attachment);
                    HttpContext.Response.Charset = "utf-8";
                    HttpContext.Response.ContentEncoding = Encoding.GetEncoding("windows-1250");

                    HttpContext.Response.Write("<font style='font-size:10.0pt; font-family:Calibri;'>");
                    HttpContext.Response.Write("<BR><BR><BR>");
                    HttpContext.Response.Write("<Table border='1' bgColor='#ffffff' " +
                      "borderColor='#000000' cellSpacing='0' cellPadding='0' " +
                      "style='font-size:10.0pt; font-family:Calibri; background:white;'>");
                    int columnscount = dt.Columns.Count; var keyValuePairs = new Dictionary<string, int>();
                    var lastrow = new List<string>(); string colBack = string.Empty;
                                      
                    colBack += "<thead>";
                    colBack += "<tr>";
                    String columns = string.Empty;
                    foreach (var column in dt.Columns)
                    {
                        columns = column.ToString();
                        if (columns.Contains("_"))
                        {
                            List<string> strS = new List<string>(columns.Split('_'));
                            String key = String.Empty;
                            String value = String.Empty;
                            key = strS[0];
                            value = strS[1];
                            if (!keyValuePairs.Keys.Contains(key))
                            {
                                keyValuePairs.Add(key, 1);
                            }
                            else
                            {
                                keyValuePairs[key] = keyValuePairs[key] + 1;
                            }
                            lastrow.Add(value);
                        }
                        else
                        {
                            keyValuePairs.Add(columns, 0);
                        }
                    }
                    // Plain columns span both header rows, groups of two or more span their member
                    // count, and single-member groups take one cell.
                    foreach (var key in keyValuePairs)
                    {
                        if (key.Value == 0)
                        {
                            colBack += String.Format("<th rowspan='2'>{0}</th>", key.Key);
                        }
                        else if (key.Value > 1)
                        {
                            colBack += String.Format("<th colspan='{0}'>{1}</th>", key.Value, key.Key);
                        }
                        else if (key.Value == 1)
                        {
                            colBack += String.Format("<th>{0}</th>", key.Key);
                        }
                    }
                    colBack += "</tr>";
                    colBack += "<tr>";
                    foreach (string s in lastrow)
                    {
                        colBack += String.Format("<th>{0}</th>", s);
                    }
                    colBack += "</tr>";
                    colBack += "</thead>";
                    HttpContext.Response.Write(colBack);
                    HttpContext.Response.Write("</TR>");
                    foreach (DataRow row in dt.Rows)
                    {
                        HttpContext.Response.Write("<TR>");
                        for (int i = 0; i < dt.Columns.Count; i++)
                        {
                            HttpContext.Response.Write("<Td>");
                            HttpContext.Response.Write(row[i].ToString());
                            HttpContext.Response.Write("</Td>");
                        }
                        HttpContext.Response.Write("</TR>");
                    }
                    HttpContext.Response.Write("</Table>");
                    HttpContext.Response.Write("</font>");
                    HttpContext.Response.Flush();
                    HttpContext.Response.End();
                }
            }
            catch (Exception ex)
            {
                GenClass.WriteToLog("DealerController(): ExportToExcel() :  " + ex.Message);
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
            }
        }
        #endregion
        #endregion
    }
}

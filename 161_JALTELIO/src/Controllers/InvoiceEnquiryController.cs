/*
 * Runs the invoice enquiry screen. The GET Index action builds SQL filter text from the
 * query-string criteria and fills the dropdown lists. When a search is requested it runs the
 * enquiry, caches the full result list in Session["Data"] and pages it for the view. Later page
 * requests and the "excel" request reuse that cached list without querying again. The "excel"
 * request writes the cached rows to a workbook through Excel COM automation and returns the file
 * name, which Download then serves from the ExcelFiles folder. The JSON actions support
 * autocomplete and the invoice detail popup, and two of them pass the chosen invoice between calls
 * through Session keys.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using JALTELIO.Repository;
using JALTELIO.Models;
using JALTELIO.Helper;
using System.IO;
using PagedList;
using Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;

namespace JALTELIO.Controllers
{
    /// <summary>
    /// Every action here needs an authenticated user, and Index also redirects to login when
    /// GenClass reports the session has expired.
    /// </summary>
    [Authorize]
    public class InvoiceEnquiryController : Controller
    {
        #region Page Load Filter
      
        /// <summary>
        /// These repositories are created along with the controller and used only by this class's
        /// actions.
        /// </summary>
        SSPAuditLogRepository sspRepo = new SSPAuditLogRepository();
        TransactionBankRepository tBankRepo = new TransactionBankRepository();
        DMLRepository dmlRepo = new DMLRepository();
        LoginRepository loginRepository = new LoginRepository();
        UserRepository userRepository = new UserRepository();
        CheckboxRepository repository = new CheckboxRepository();
        CommonController commonController = new CommonController();
        DealerRepository dealerRepository = new DealerRepository();
        /// <summary>
        /// Scratch state for the current request. changeDescription holds audit text, command holds
        /// the enquiry mode, and strSelectedCriteria builds the human-readable criteria label that
        /// Index stores in Session["SelectedCriteria"] for the Excel header.
        /// </summary>
        string changeDescription = "";
        string command = "";
        string strSelectedCriteria = "";
        #endregion
        #region Search button

        /// <summary>
        /// A request with go set runs a new search, a request with only page set pages through the
        /// cached results, and go="excel" exports the cached results. The POST overload sends every
        /// search here through a redirect.
        /// </summary>
        [HttpGet]
        public ActionResult Index(string go, string dealerInfoCheck, string type, string t, int? page, string dealerId, string dealerValue, string FranchiseValue,string Franchise, string fromDate, string toDate, string invoiceNo, string productCode, string customerValue, string partyCode, string customerSegmentValue, string customerSegmentId,string CustomerSegment)
        {
            if (GenClass.isSessionExpire())
            {
                return RedirectToAction("Login", "Account");
            }
            // A request with no page number that is not an export starts a fresh view, so the
            // cached result list is dropped. Paging and export keep it.
            if ((!page.HasValue) && go != "excel")
            {
                Session["Data"] = null;
            }
            Session["MenuType"] = type;

            // For user type "3" the dealer name comes from the logged-in user, and the dealer id
            // is looked up in pdistributor by user id.
            if ((string)Session["UserType"] == "3")
            {
                Session["DealerName"] = SessionManager.FullName;
                string userid = SessionManager.ID;
                Session["DealerId"] = dmlRepo.executeScalar("select distributorid from pdistributor where userid='" + SqlText(userid) + "'");
            }

            // An export needs a prior search, because it reads Session["Data"]. Without cached
            // data the request falls through and renders the normal view.
            if (!string.IsNullOrEmpty(go) && go.Equals("excel") && Session["Data"] != null)
            {
                string fileName = string.Empty;
                string reportTitle = string.Empty;
                string criteria = string.Empty;
                string period = string.Empty;
                string fileFormat = "{0}_InvoiceEnquiry_{1}.xlsx";
                string loginName = loginRepository.getUserLoginName();
                DateTime now = DateTime.Now;
                // Builds the file name from the login name, the fixed text "_InvoiceEnquiry_" and
                // the current time in ddMMMyyyyhhmmss format, with an .xlsx extension.
                fileName = string.Format(fileFormat, loginName, Convert.ToString(now.ToString("ddMMMyyyyhhmmss")));
                reportTitle = "Invoice Enquiry Report";
                // The period line is written only when both dates are present. A single date still
                // filters the query but gets no period line.
                if (!string.IsNullOrEmpty(fromDate) && !string.IsNullOrEmpty(toDate))
                {
                    period = string.Format("Period : {0} to {1}", fromDate, toDate);
                }
                if (Session["SelectedCriteria"] != null)
                {
                    criteria = (string)Session["SelectedCriteria"];
                }
                // ExportToExcel saves the workbook under ~/ExcelFiles with this name. The bare
                // name is returned as text so the client can pass it to Download as the file
                // argument.
                ExportToExcel(fileName, reportTitle, criteria, period);
                return Content(fileName);
            }

            IPagedList<Dictionary<string, object>> orderloc = null;
            // Pages hold 14 rows. A missing page number means page 1.
            int pageSize = 14;
            int pageNumber = 1;
            if (page != null)
                pageNumber = Convert.ToInt32(page);


            System.Data.DataTable dtFranchise = new System.Data.DataTable();
            dtFranchise = sspRepo.GetFranchise();
            List<SelectListItem> franchiseList = new List<SelectListItem>();
            // The placeholder entry uses value "0", which the Franchise check below treats the
            // same as no selection.
            franchiseList.Add(new SelectListItem
            {
                Text = "Select Franchise",
                Value = "0"
            });
            foreach (DataRow dr in dtFranchise.Rows)
            {
                franchiseList.Add(new SelectListItem
                {
                    Text = Convert.ToString(dr["Name"]) ?? "",
                    Value = Convert.ToString(dr["Id"]) ?? "",
                });
            }
            // The list is kept in Session as well as ViewData, under the key SSPFranchiseList.
            Session["SSPFranchiseList"] = franchiseList;
            ViewData["franchiseList"] = franchiseList;

            System.Data.DataTable dtCustomerSegment = new System.Data.DataTable();
            dtCustomerSegment = sspRepo.GetCustomerSegment();
            List<SelectListItem> customerSegList = new List<SelectListItem>();
            // "ALL" has value "0", and a customerSegmentId of "0" adds no segment condition to the
            // filter.
            customerSegList.Add(new SelectListItem
            {
                Text = "ALL",
                Value = "0"
            });
            foreach (DataRow dr in dtCustomerSegment.Rows)
            {
                customerSegList.Add(new SelectListItem
                {
                    Text = Convert.ToString(dr["Name"]).ToUpper() ?? "",
                    Value = Convert.ToString(dr["Id"]) ?? "",
                });
            }
            Session["CustomerSegmentList"] = customerSegList;
            ViewData["CustomerSegment"] = customerSegList;

            // Each condition below is added as "<condition> and". The trailing "and" is trimmed
            // once all criteria are in.
            string filter = "";

            #region Searching Based on Criteria

            // The dealer is the first criterion, so its label has no leading comma. The later
            // criteria add ", Label:value" when the label already has text, and " Label:value"
            // otherwise. For example, dealer X plus invoice 12 gives "Dealer:X, Invoice:12", while
            // invoice 12 alone gives " Invoice:12".
            if (!string.IsNullOrEmpty(dealerId))
            {
                strSelectedCriteria = "Dealer:" + dealerValue;
                // Quote delimiters are written as two single quotes, and the value goes through
                // SqlText twice, so an input quote is quadrupled. For example, D'1 becomes D''''1
                // between the doubled delimiters. The resulting text is passed to
                // getInvoiceEnquiry as-is.
                filter = filter + "  SALES.DISTRIBUTORID =''" + SqlText(SqlText(dealerId)) + "'' and";
            }

            if (!string.IsNullOrEmpty(Franchise) && Franchise != "0")
            {
                if (!string.IsNullOrEmpty(strSelectedCriteria))
                {
                    strSelectedCriteria = strSelectedCriteria + ", Franchise:" + FranchiseValue;
                }
                else
                {
                    strSelectedCriteria = strSelectedCriteria + " Franchise:" + FranchiseValue;
                }
                filter = filter + "  PITEM.DIVISIONID =''" + SqlText(SqlText(Franchise)) + "'' and";
            }

            if (!string.IsNullOrEmpty(customerValue))
            {
                if (!string.IsNullOrEmpty(strSelectedCriteria))
                {
                    strSelectedCriteria = strSelectedCriteria + ", Party:" + customerValue;
                }
                else
                {
                    strSelectedCriteria = strSelectedCriteria + " Party:" + customerValue;
                }
                // Party name, invoice number, product code and account code match anywhere in the
                // column through %value% wildcards, while dealer, franchise, dates and segment
                // must match exactly or by range.
                filter = filter + " CUSTOMERLINK.Name like ''%" + SqlText(SqlText(customerValue)) +  "%'' and"; 
            }
            if (!string.IsNullOrEmpty(invoiceNo))
            {
                if (!string.IsNullOrEmpty(strSelectedCriteria))
                {
                    strSelectedCriteria = strSelectedCriteria + ", Invoice:" + invoiceNo;
                }
                else
                {
                    strSelectedCriteria = strSelectedCriteria + " Invoice:" + invoiceNo;
                }
                filter = filter + " VOUCHERNUMBER LIKE ''%" + SqlText(SqlText(invoiceNo)) + "%'' and"; 
            }
            if (!string.IsNullOrEmpty(productCode))
            {
                if (!string.IsNullOrEmpty(strSelectedCriteria))
                {
                    strSelectedCriteria = strSelectedCriteria + ", Product Code:" + productCode;
                }
                else
                {
                    strSelectedCriteria = strSelectedCriteria + " Product Code:" + productCode;
                }
                filter = filter + " ITEMALIAS LIKE ''%" + SqlText(SqlText(productCode)) + "%'' and"; 
            }
            if (!string.IsNullOrEmpty(partyCode))
            {
                if (!string.IsNullOrEmpty(strSelectedCriteria))
                {
                    strSelectedCriteria = strSelectedCriteria + ", JALTELIO Account Code:" + partyCode;
                }
                else
                {
                    strSelectedCriteria = strSelectedCriteria + " JALTELIO Account Code:" + partyCode;
                }
                filter = filter + " pc.erpcode LIKE ''%" + SqlText(SqlText(partyCode)) + "%'' and"; 
            }
            // The date bounds are inclusive and are compared as the text given. They do not appear
            // in the criteria label, because the Excel period line carries them.
            if (!string.IsNullOrEmpty(fromDate))
                filter = filter + " VOUCHERDATE>=''" + SqlText(SqlText(fromDate)) + "'' and";
            if (!string.IsNullOrEmpty(toDate))
                filter = filter + "  VOUCHERDATE<=''" + SqlText(SqlText(toDate)) + "'' and";
            if (!string.IsNullOrEmpty(customerSegmentId) && customerSegmentId != "0")
            {
                filter = filter + " pc.customersegmentid = ''" + SqlText(SqlText(customerSegmentId)) + "'' and"; 
            }


            // Removes the last three characters ("and") and prefixes " and ". For example, "
            // VOUCHERDATE>=''x'' and" becomes " and   VOUCHERDATE>=''x'' ", ready to be appended
            // to an existing WHERE clause.
            if (!string.IsNullOrEmpty(filter))
            {
                filter = filter.Substring(0, filter.Length - 3);
                filter = " and " + filter;
            }
            #endregion

            
            // Any non-empty go other than the export case runs a new query. Without go, the view
            // shows the cached results, if there are any.
            if (!string.IsNullOrEmpty(go))
            {
                changeDescription = "View Report";
                // The audit entry records the search together with the full filter text that was
                // used.
                changeDescription += filter;
                userRepository.setAuditLog("Invoice Enquiry", changeDescription, null, null, null, null);
                Session["SelectedCriteria"] = strSelectedCriteria;
                // The query runs with command "0" and the fields-built filter.
                command = "0";

                List<Dictionary<string, object>> seList = tBankRepo.getInvoiceEnquiry(filter,command);
                orderloc = seList.ToPagedList(pageNumber, pageSize);
                // The full unpaged list is cached so that later page numbers and the Excel export
                // work without another query. Session["Criteria"] keeps the filter for
                // ExportToExcel.
                Session["Data"] = seList;
                Session["Criteria"] = filter;
                if (seList!=null && seList.Count == 0)
                {
                    ViewBag.ErrorMsg = "No records found!";
                }
            }
            else
                if (Session["Data"] != null)
                {
                    orderloc = ((List<Dictionary<string, object>>)Session["Data"]).ToPagedList(pageNumber, pageSize);
                }

            return View(orderloc);
        }
        [HttpPost]
        public ActionResult Index(FormCollection form, string go,string hdnDealerInfoCheck, string type, int? page, string dealerId, string dealerValue,string FranchiseValue,string Franchise, string fromDate, string toDate, string invoiceNo, string productCode, string customerValue, string partyCode, string customerSegmentValue,string customerSegmentId,string CustomerSegment)
        {
            // The form post turns into a GET with the same criteria. The type is fixed to "ie",
            // and hdnDealerInfoCheck is renamed to dealerInfoCheck. No page number is sent, so a
            // search always opens on page 1 with the cache cleared first.
            return RedirectToAction("Index", new { type = "ie", dealerInfoCheck = hdnDealerInfoCheck, dealerId, FranchiseValue, Franchise, go, dealerValue, fromDate, toDate, invoiceNo, productCode, customerValue, partyCode, customerSegmentValue, customerSegmentId, CustomerSegment });
        }
        #endregion

        #region Auto Suggestion Filter

        /// <summary>
        /// The invoice, product and customer autocomplete actions pass the typed prefix, the chosen
        /// dealer and the session user type and id to CheckboxRepository, and return its rows as
        /// JSON for GET requests.
        /// </summary>
        public JsonResult getInvoiceNumber(string Prefix, string dealerId)
        {
            string userType = (string)Session["UserType"];
            string strId = SessionManager.ID;

            List<Dictionary<string, object>> distLstBoth = repository.getInvoiceNumber(Prefix, dealerId, userType, strId);
            return Json(distLstBoth, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Same pattern as getInvoiceNumber, for product codes.
        /// </summary>
        public JsonResult getProductCode(string Prefix, string dealerId)
        {
            string userType = (string)Session["UserType"];
            string strId = SessionManager.ID;

            List<Dictionary<string, object>> distLstBoth = repository.getProductCode(Prefix, dealerId, userType, strId);
            return Json(distLstBoth, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Same pattern as getInvoiceNumber, for customer names.
        /// </summary>
        public JsonResult getCustomerName(string Prefix, string dealerId)
        {
            string userType = (string)Session["UserType"];
            string strId = SessionManager.ID;

            List<Dictionary<string, object>> distLstBoth = repository.getCustomerName(Prefix, dealerId, userType, strId);
            return Json(distLstBoth, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Dealer suggestions pass empty strings for the id, the user type and the h argument. Only
        /// the prefix reaches getDealerFilters with a value.
        /// </summary>
        public JsonResult getDealerName(string Prefix)
        {
            string strId = "";
            string userType = "";
            string h = "";
            List<Dictionary<string, object>> distLstBoth = dealerRepository.getDealerFilters(Prefix, strId, userType,h);
            return Json(distLstBoth, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Collects the popup header for one invoice: the repository details, the dealer name and
        /// the summed invoice value. Each input is trimmed first, so surrounding spaces do not
        /// break the exact matches below.
        /// </summary>
        public JsonResult getDetailsOfDealer(string dealerId, string invoiceNumber, string invoiceDate)
        {
            dealerId = dealerId.Trim();
            invoiceNumber = invoiceNumber.Trim();
            invoiceDate = invoiceDate.Trim();

            Dictionary<string, object> detailsLst = tBankRepo.getDealerRelatedDetails(dealerId, invoiceNumber, invoiceDate);

            // When the repository finds nothing, this checks whether the invoice exists with a
            // customer-link row inserted on or after the invoice date. If so, it adds an errormsg
            // entry explaining the mismatch.
            if (detailsLst.Count == 0)
            {
                System.Data.DataTable sales = tBankRepo.getData("select distinct Name,ADDRESS,VoucherNumber,CustomerCode from sales,CUSTOMERlink as cust where  cust.distributorid=SALES.distributorid and sales.customercode=cust.code and sales.customerid=cust.TargetId and  VoucherNumber='" + SqlText(invoiceNumber) + "' and sales.distributorid='" + SqlText(dealerId) + "' and cust.insertdate>=format(cast('" + SqlText(invoiceDate) + "' as date),'yyyy-MM-dd') and voucherdate =format(cast('" + SqlText(invoiceDate) + "' as date),'yyyy-MM-dd')");
                if (sales.Rows.Count > 0)
                {
                    detailsLst.Add("errormsg", "CustomerLink insertdate is greater than invoicedate");
                }
            }
            // The dealer name is added whether or not details were found.
            string dealerName = dmlRepo.executeScalar("select Distributor from pdistributor where distributorid='" + SqlText(dealerId) + "'");
            detailsLst.Add("dealer", dealerName);

            string fnCondition = " and VoucherNumber='" + SqlText(invoiceNumber) + "' and sales.distributorid='" + SqlText(dealerId) + "' and voucherdate='" + SqlText(invoiceDate) + "'";
            // With quoted_identifier off, SQL Server reads double-quoted text as a string literal.
            // The condition can therefore keep its own single quotes, and only embedded double
            // quotes are doubled. The procedure is called with the user id, the condition and mode
            // '1'.
            string command = "set quoted_identifier off exec prInvoiceInquery '" + loginRepository.getUserId() + "',\"" + fnCondition.Replace("\"", "\"\"") + "\",'1'";
            // Sums the decimal Value column over all returned rows. With no rows, the sum is 0 and
            // the price entry is "0".
            string sum = tBankRepo.getData(command).AsEnumerable().Sum(row => row.Field<decimal>("Value")).ToString();
            if (!string.IsNullOrEmpty(sum))
                detailsLst.Add("price", sum);
            return Json(detailsLst, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns every row that procedure mode '1' gives for one invoice. The chosen dealer,
        /// invoice number and date are stored in Session so that getChangeHistory can be called
        /// next without parameters.
        /// </summary>
        public JsonResult getEnquiryReportDetails(string dealerId, string invoiceNumber, string invoiceDate)
        {
             Session["InvoiceEnquirypopupDealerId"] = dealerId;
             Session["InvoiceEnquirypopupInvoiceNumber"] = invoiceNumber;
             Session["InvoiceEnquirypopupInvoiceDate"] = invoiceDate;

             List<Dictionary<string, object>> detailsLst = new List<Dictionary<string, object>>();
            
             string fnCondition = " and VoucherNumber='" + SqlText(invoiceNumber) + "' and sales.distributorid='" + SqlText(dealerId) + "' and voucherdate='" + SqlText(invoiceDate) + "'";
             string command = "set quoted_identifier off exec prInvoiceInquery '" + loginRepository.getUserId() + "',\"" + fnCondition.Replace("\"", "\"\"") + "\",'1'";

            System.Data.DataTable dt = tBankRepo.getData(command);
            Dictionary<string, object> addStockLst = new Dictionary<string, object>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                addStockLst = new Dictionary<string, object>();
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    // The cell is read under the original column name. Spaces are then removed for
                    // the JSON key, so "Invoice Date" becomes "InvoiceDate".
                    string colName = dt.Columns[j].ColumnName.ToString();
                    string data = dt.Rows[i][colName].ToString();
                    colName = colName.Replace(" ", "");
                    addStockLst.Add(colName, data);
                }
                detailsLst.Add(addStockLst);
            }


            return Json(detailsLst, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Account-code suggestions pass only the prefix and the session user type and id. No
        /// dealer is involved.
        /// </summary>
        public JsonResult getJALTELIOAccountCode(string Prefix)
        {
            string userType = (string)Session["UserType"];
            string strId = SessionManager.ID;

            List<Dictionary<string, object>> distLstBoth = repository.getJALTELIOAccountCode(Prefix, userType, strId);
            return Json(distLstBoth, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Reads the invoice stored by the last getEnquiryReportDetails call in this session. If
        /// that call has not run, the three values are null, and SqlText leaves them null in the
        /// condition.
        /// </summary>
        public JsonResult getChangeHistory()
        {
            string dealerId = (string)Session["InvoiceEnquirypopupDealerId"];
            string invoiceNumber = (string)Session["InvoiceEnquirypopupInvoiceNumber"];
            string invoiceDate = (string)Session["InvoiceEnquirypopupInvoiceDate"];

            List<Dictionary<string, object>> detailsLst = new List<Dictionary<string, object>>();

            
            // The distributor condition here names UNLINKEDSALES_DEL_LOG instead of sales, and the
            // procedure runs in mode '4'. Rows become dictionaries the same way as in
            // getEnquiryReportDetails.
            string fnCondition = " and VoucherNumber='" + SqlText(invoiceNumber) + "' and UNLINKEDSALES_DEL_LOG.distributorid='" + SqlText(dealerId) + "' and voucherdate='" + SqlText(invoiceDate) + "'";
            string command = " set quoted_identifier off exec prInvoiceInquery '" + loginRepository.getUserId() + "',\"" + fnCondition.Replace("\"", "\"\"") + "\",'4' ";

            System.Data.DataTable dt = tBankRepo.getData(command);
            Dictionary<string, object> addStockLst = new Dictionary<string, object>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                addStockLst = new Dictionary<string, object>();
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    string colName = dt.Columns[j].ColumnName.ToString();
                    string data = dt.Rows[i][colName].ToString();
                    colName = colName.Replace(" ", "");
                    addStockLst.Add(colName, data);
                }
                detailsLst.Add(addStockLst);
            }


            return Json(detailsLst, JsonRequestBehavior.AllowGet);
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Doubles every single quote so a value can sit inside a single-quoted SQL literal. For
        /// example, O'Brien becomes O''Brien. Null passes through as null.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Builds and saves the workbook from Session["Data"]. It writes up to three information
        /// rows, a legend row, one or two header rows and then the data block. COM objects are
        /// released in finally whether the save succeeds or fails.
        /// </summary>
        [NonAction]
        public void ExportToExcel(string fileName, string reportTitle, string criteria, string period)
        {
            string filterApplied = "";
            filterApplied = (string)Session["Criteria"];
            Microsoft.Office.Interop.Excel.Application objExcel = null;
            Microsoft.Office.Interop.Excel.Workbook objWb = null;
            Microsoft.Office.Interop.Excel.Worksheet objSheet = null;
            Microsoft.Office.Interop.Excel.Range chartRange;
            Microsoft.Office.Interop.Excel.Range rng = null;

            try
            {
                if (Session["Data"] != null)
                {
                    changeDescription = "Export to Excel";
                    userRepository.setAuditLog("Invoice Enquiry", changeDescription, null, null, null, null);
                    string fullPath = Path.Combine(Server.MapPath("~/ExcelFiles"), fileName);
                    List<Dictionary<string, object>> seList = (List<Dictionary<string, object>>)Session["Data"];
                    if (!string.IsNullOrEmpty(filterApplied))
                    {
                        command = "0";
                    }
                    // Column headers come from the keys of the first cached row. Any "{...}" part
                    // is cut out, so "Amount{x}" becomes "Amount".
                    List<string> cols = new List<string>(seList.FirstOrDefault().Keys);
                    for (int i = 0; i < cols.Count; i++)
                    {
                        if (cols[i].Contains("{") && cols[i].Contains("}"))
                        {
                            cols[i] = cols[i].Remove(cols[i].IndexOf('{'), cols[i].IndexOf('}') - cols[i].IndexOf('{') + 1);
                        }
                    }
                    // Creates the COM object from its class id and casts it to the Excel
                    // Application interface. Alerts are turned off so SaveAs and Close do not wait
                    // on dialogs.
                    objExcel = (Microsoft.Office.Interop.Excel.Application)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));
                    objExcel.DisplayAlerts = false;
                    objWb = objExcel.Workbooks.Add(Type.Missing);
                    objSheet = (Microsoft.Office.Interop.Excel.Worksheet)objWb.ActiveSheet;
                    int row = 0;
                    #region INFORMATION
                    // Each information row is merged across all columns. Row advances only for the
                    // rows that are written, so missing criteria or a missing period shift the
                    // later rows up.
                    if (!string.IsNullOrEmpty(reportTitle))
                    {
                        row++;
                        objSheet.Name = reportTitle;
                        objSheet.Range[objSheet.Cells[row, 1], objSheet.Cells[row, cols.Count]].Merge(Type.Missing);
                        objSheet.Cells[row, 1] = reportTitle;
                    }
                    if (!string.IsNullOrEmpty(criteria))
                    {
                        row++;
                        objSheet.Range[objSheet.Cells[row, 1], objSheet.Cells[row, cols.Count]].Merge(Type.Missing);
                        objSheet.Cells[row, 1] = criteria;
                    }
                    if (!string.IsNullOrEmpty(period))
                    {
                        row++;
                        objSheet.Range[objSheet.Cells[row, 1], objSheet.Cells[row, cols.Count]].Merge(Type.Missing);
                        objSheet.Cells[row, 1] = period;
                    }

                    row++;
                    objSheet.Range[objSheet.Cells[row, 1], objSheet.Cells[row, cols.Count]].Merge(Type.Missing);
                    objSheet.Cells[row, 1] = "Legends: 'AAAA' - Unmapped Account";
                    // Leaves one blank row between the legend and the headers.
                    row=row + 2;
                    string previousDist = string.Empty;
                    bool bothDis = false;
                    // Scans the headers for two adjacent columns named prefix_suffix with the same
                    // prefix. Finding such a pair switches to the two-row grouped header layout
                    // below.
                    foreach (string col in cols)
                    {           
                        if (col.Contains("_"))
                        {
                            List<string> duplicateHeader = new List<string>(col.Split('_'));

                            if (!string.IsNullOrEmpty(previousDist))
                            {
                                if (previousDist.Equals(duplicateHeader[0]))
                                    bothDis = true; // keep only one header if the distributor by account is the same
                                else
                                {
                                    previousDist = string.Empty;
                                }
                                
                            }
                            previousDist = duplicateHeader[0];
                        }
                        else
                        {
                            previousDist = string.Empty;
                        }
                    }

                    Dictionary<string, int> headers = new Dictionary<string, int>();
                    List<string> lstAccountHeaders = new List<string>();
                    List<int> duplicatePlaces = new List<int>();
                    int distIndex = 0; //to keep track of distributorid
                    // Grouped layout. Underscore columns are counted per prefix, and plain columns
                    // get a count of 0. For example, Name, D1_A, D1_B, Total gives Name:0, D1:2,
                    // Total:0 in the top row, with A and B under D1 in columns 2 and 3.
                    // distributorid is left out of the headers.
                    if (bothDis)
                    {
                        foreach (string col in cols)
                        {
                            if (col.ToLower() != "distributorid")
                            {
                            distIndex++;
                            if (col.Contains("_"))
                            {

                                List<string> duplicateHeader = new List<string>(col.Split('_'));
                                string distName = string.Empty;
                                string account = string.Empty;

                                distName = duplicateHeader[0];
                                account = duplicateHeader[1];
                                if (!headers.Keys.Contains(distName))
                                {
                                    headers.Add(distName,1);
                                }
                                else
                                {
                                    headers[distName] = headers[distName]+1;
                                }
                                lstAccountHeaders.Add(account);
                                // Records the sheet column of this sub-header. distIndex skips
                                // distributorid, so the positions match the visible columns.
                                duplicatePlaces.Add(distIndex);
                            }
                            else
                            {
                                headers.Add(col, 0);
                            }
                        }
                        }
                        row++;
                        int j = 0;
                        int incre = 1;
                        foreach (var header in headers)
                        {
                            // incre is the group's first column and j its last. A count of 0 spans
                            // one column, and a count of n spans n columns. In the example above,
                            // D1 covers columns 2 to 3.
                            incre = j+1;
                            if (header.Value.ToString().Equals("0"))
                            {
                                j = j+1;
                            }
                            else
                            {
                                j = j+Convert.ToInt16(header.Value);
                            }

                            objSheet.Cells[row, incre] = header.Key.ToString();
                            objSheet.Cells[row, incre].Font.Bold = true;
                            objSheet.Range[objSheet.Cells[row, incre], objSheet.Cells[row, j]].Merge(Type.Missing);
                            objSheet.Range[objSheet.Cells[row, incre], objSheet.Cells[row, j]].HorizontalAlignment=XlHAlign.xlHAlignCenter;

                            Borders border = objSheet.Range[objSheet.Cells[row, incre], objSheet.Cells[row, j]].Borders;
                            border.LineStyle = XlLineStyle.xlContinuous;
                            border.Weight = 2d;
                        }
                        row++;
                        j = 0;
                        // The second header row puts each account suffix under its group, at the
                        // column recorded in duplicatePlaces.
                        foreach (int ind in duplicatePlaces)
                        {
                            objSheet.Cells[row, ind] = lstAccountHeaders[j];
                            objSheet.Cells[row, ind].HorizontalAlignment = XlHAlign.xlHAlignCenter;
                            objSheet.Cells[row, ind].Font.Bold = true;
                            Microsoft.Office.Interop.Excel.Borders border = objSheet.Range[objSheet.Cells[row, ind], objSheet.Cells[row, ind]].Borders;
                            border.LineStyle = XlLineStyle.xlContinuous;
                            border.Weight = 2d;
                            j++;
                        }
                        int trio = 0;
                        j = 0;
                        // trio walks the same column positions again. Each plain column has no
                        // sub-header, so its cells in both header rows are merged vertically.
                        foreach (var header in headers)
                        {
                            if (header.Value.ToString().Equals("0"))
                            {
                                trio = trio + 1;
                                rng = objSheet.Range[objSheet.Cells[row - 1, trio], objSheet.Cells[row, trio]];
                                rng.Merge(Type.Missing);
                                Borders border = rng.Borders;
                                border.LineStyle = XlLineStyle.xlContinuous;
                                border.Weight = 2d;
                                rng.VerticalAlignment = XlVAlign.xlVAlignCenter;
                                
                            }
                            else
                            {
                                trio = trio + Convert.ToInt16(header.Value);
                            }
                            
                        }
                    }
                    else
                    {
                        // Single-row header. hCol counts only the written columns, so skipping
                        // distributorid leaves no gap.
                        int hCol = 0;
                        for (int i = 0; i < cols.Count; i++)
                        {
                            if (i == 0)
                                row++;
                            if (cols[i].ToLower() == "distributorid")
                                continue;
                            hCol++;
                            objSheet.Cells[row, hCol] = cols[i];
                            objSheet.Cells[row, hCol].VerticalAlignment = XlVAlign.xlVAlignCenter;
                            Borders border = objSheet.Cells[row, hCol].Borders;
                            border.LineStyle = XlLineStyle.xlContinuous;
                            border.Weight = 2d;
                        }
                    }
                    // The panes are frozen at row 8 whatever the actual header height is.
                    objSheet.Application.ActiveWindow.SplitRow = 8;
                    objSheet.Application.ActiveWindow.FreezePanes = true;
                    #endregion
                    row++;
                    // All values are gathered into one 2D array and written with a single
                    // set_Value call, rather than one COM call per cell.
                    object[,] arr1 = new object[seList.Count, cols.Count];
                    int k = 0; int l = 0;
                    string objVal = string.Empty;
                    int counterCount = 0;

                    foreach (Dictionary<string, object> dic in seList)
                    {
                        counterCount++;
                        l = 0;
                        foreach (KeyValuePair<string, object> pair in dic)
                        {
                            // Values are taken in each row's dictionary order with distributorid
                            // skipped, so l tracks the visible column index.
                            if (pair.Key.ToLower() == "distributorid")
                             continue;
                            if (!string.IsNullOrEmpty(Convert.ToString(pair)))
                            {
                                objVal = pair.Value.ToString();
                                    // Supervisor names are title-cased. For example, "JOHN SMITH"
                                    // becomes "John Smith".
                                    if (pair.Key.ToLower() == "supervisor" && !string.IsNullOrEmpty(objVal))
                                    {
                                        objVal = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(objVal.ToLower());
                                    }
                                    // Any value containing "ZZZZZ" is shown as "GRAND TOTAL".
                                    if (objVal.Contains("ZZZZZ"))
                                    {
                                        objVal = "GRAND TOTAL";
                                    }
                                // When CommonController.IsNumber accepts the text, a value with
                                // exactly one dot is stored as a decimal ("12.50" becomes 12.50m)
                                // and a value with no dot as an Int64 ("42" becomes 42). A value
                                // with more than one dot, such as "1.2.3", stays a string.
                                int cntDot = objVal.Split('.').Length - 1;
                                if (commonController.IsNumber(objVal))
                                {
                                    if (objVal.Contains("."))
                                    {
                                        if (cntDot <= 1)
                                        {
                                            arr1[k, l] = Convert.ToDecimal(objVal);
                                        }//more that one dot coming as value hence same of string instead of decimal
                                        else
                                        {
                                            arr1[k, l] = objVal;//more that one dot coming as value hence same of string instead of decimal
                                        }
                                    }
                                    else
                                    {
                                        arr1[k, l] = Convert.ToInt64(objVal);
                                    }
                                }
                                else
                                {
                                    arr1[k, l] = objVal;
                                }
                            }
                            l++;
                        }
                        k++;
                    }
                    Range c1 = (Microsoft.Office.Interop.Excel.Range)objSheet.Cells[row, 1];
                    // The target range starts at the first data row. It is seList.Count rows tall
                    // and cols.Count columns wide, the same size as arr1.
                    Range c2 = (Microsoft.Office.Interop.Excel.Range)objSheet.Cells[row + seList.Count - 1, cols.Count];
                    rng= objSheet.get_Range(c1, c2);
                    rng.set_Value(Type.Missing, arr1);
                    rng.EntireColumn.AutoFit();
                    // SaveAs writes to ~/ExcelFiles under the name chosen in Index, which is the
                    // name Download later resolves.
                    objWb.SaveAs(string.Format("{0}", fullPath), Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                    objWb.Close(Type.Missing, Type.Missing, Type.Missing);
                    objExcel.Quit();
                }
            }
            catch (Exception e)
            {
                // On failure the error is logged, the workbook is closed without saving and Excel
                // is told to quit. Each cleanup call ignores its own errors. The message is put in
                // ViewBag and the exception is rethrown to Index.
                GenClass.WriteToLog("TransactionBankController(): SExportToExcel() :  " + e.Message);
                try { if (objWb != null) objWb.Close(false, Type.Missing, Type.Missing); } catch { }
                try { if (objExcel != null) objExcel.Quit(); } catch { }
                ViewBag.ErrorMsg = "Error Occured : " + e.Message;
                throw e;
            }
            finally
            {
                // Releases the COM references held here, whether or not the export succeeded.
                if (rng != null) Marshal.ReleaseComObject(rng);
                if (objSheet != null) Marshal.ReleaseComObject(objSheet);
                if (objWb != null) Marshal.ReleaseComObject(objWb);
                if (objExcel != null) Marshal.ReleaseComObject(objExcel);
                objExcel = null;
                objSheet = null;
                objWb = null;
                chartRange = null;
                rng = null;
            }

        }
        #endregion
        [Authorize]
        public virtual ActionResult Download(string file)
        {
            // Resolves the requested name against the ExcelFiles folder. GetFullPath collapses
            // "..", so the result can be checked against the folder's own full path.
            string baseDir = Path.GetFullPath(Server.MapPath("~/ExcelFiles"));
            string fullPath = Path.GetFullPath(Path.Combine(baseDir, file));
            // The prefix ends with a separator, so a sibling folder whose name merely starts with
            // the same text does not pass the StartsWith check.
            string basePrefix = baseDir.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (!fullPath.StartsWith(basePrefix, StringComparison.OrdinalIgnoreCase))
            {
                // A name that resolves outside ExcelFiles gets 404.
                return HttpNotFound();
            }
            // Sends the workbook with the xlsx content type and the requested name as the download
            // name.
            return File(fullPath, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", file);
        }

    }
}

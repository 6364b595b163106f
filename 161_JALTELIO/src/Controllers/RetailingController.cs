/*
 * Serves a retail sales report in two shapes, one grouped by account and one by product, and can
 * export the last report to an Excel workbook with a pivot summary. The Index actions prepare
 * dropdown data in session. On post, they save the form selections and redirect by the cmd value
 * to one of the two report actions. Each report action reads those selections, runs the stored
 * procedure through GetRetailingReportProductWise, and caches the rows in Session["Data"] and the
 * full DataSet in Session["dsRetailing"]. Later page requests reuse the cached rows. A report call
 * with cmd "excel" builds a workbook from the cached DataSet through ExportToExcel and returns
 * only its file name, which Download then serves if the file lies in ExcelFiles and carries the
 * current user's login prefix. Session["Data"] is cleared by the Index actions, so a fresh query
 * runs only after a request passes through Index.
 */
using JALTELIO.Helper;
using JALTELIO.Models;
using JALTELIO.Repository;
using Microsoft.Office.Interop.Excel;
using PagedList;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Web;
using System.Web.Mvc;
using static JALTELIO.Helper.GenClass;
using DataTable = System.Data.DataTable;
using Excel = Microsoft.Office.Interop.Excel;

namespace JALTELIO.Controllers
{
    public class RetailingController : Controller
    {
        #region GLOBAL VARS
        /// <summary>
        /// Used for the login name that prefixes export file names and for the check in Download
        /// that a file belongs to the current user.
        /// </summary>
        LoginRepository loginRepository = new LoginRepository();
        /// <summary>
        /// Writes the "Retailing" audit entries for report views and exports.
        /// </summary>
        UserRepository userRepository = new UserRepository();
        CommonController commonController = new CommonController();
        SSPAuditLogRepository sspRepo = new SSPAuditLogRepository();
        /// <summary>
        /// The digits used by ConvertToColumnName to turn a zero-based column index into Excel
        /// column letters.
        /// </summary>
        private const string _letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        Color colFromHex;
        /// <summary>
        /// Set by connection() and closed in the finally block of GetRetailingReportProductWise,
        /// which calls connection() first so this field is never null there.
        /// </summary>
        SqlConnection con;
        /// <summary>
        /// Audit text shared by the actions within one request; every use resets it to a fixed
        /// prefix before appending period and filter details.
        /// </summary>
        string changeDescription = String.Empty;
        #endregion
        #region CUSTOM FUNCTION

        /// <summary>
        /// GENERATECONNECTION
        /// </summary>
        private void connection()
        {
            // Reads the "ConString" entry from the connection strings section; a missing entry
            // makes ToString throw, and the exception goes back to the caller.
            try
            {
                //get connection string from web config  
                string constring = ConfigurationManager.ConnectionStrings["ConString"].ToString();
                //assigning connection string to Sql Connection class global variable  
                con = new SqlConnection(constring);

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion

        #region INDEX

        /// <summary>
        /// INDEX - GET
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult Index(string type, string cmd, string t, string dealerInfoCheck)
        {
            // The session check runs before any session value is read, so an expired user goes
            // straight to the login page.
            if (GenClass.isSessionExpire())
            {
                return RedirectToAction("Login", "Account");
            }

            // Without the dealerInfoCheck flag, the stored dealer id and name are cleared;
            // otherwise the report actions would use them in place of the did and txtSearch query
            // values.
            if (string.IsNullOrEmpty(dealerInfoCheck))
            {
                Session["DealerInfoDealerId"] = null;
                Session["DealerInfoDealerName"] = null;

            }
            try
            {
                // A non-empty type marks a fresh entry from the menu, so earlier checkbox
                // selections and cached report rows are dropped and the next report call queries
                // again.
                if (!String.IsNullOrEmpty(type))
                {
                    Session["SelectedAllValues"] = null;
                    Session["Data"] = null;
                    Session["MenuType"] = type;
                }

                CheckboxRepository cb = new CheckboxRepository();
                List<TransactionBankModel> transactionBanks = new List<TransactionBankModel>();
                transactionBanks = cb.GetUOM();
                string uom = "";
                foreach (TransactionBankModel tbm in transactionBanks)
                {
                    // Builds "id:name," pairs, for example rows (1, KG) and (2, L) give
                    // "1:KG,2:L," before the trailing comma is trimmed.
                    uom += tbm.Id + ":" + tbm.Name + ",";
                }

                // The guard is needed because Substring with length -1 on an empty string would
                // throw when no UOM rows come back.
                if (!string.IsNullOrEmpty(uom))
                {
                    uom = uom.Substring(0, uom.Length - 1);
                }
                
                // The same UOM data is kept both as the "id:name" string and as SelectLists, in
                // session and in ViewBag, for the view to pick from.
                Session["UOMList"] = uom;
                Session["UOMLists"] = new SelectList(transactionBanks);
                ViewBag.UOMListss = new SelectList(transactionBanks);
                ViewBag.UOMList = uom;

                DataTable dt = new DataTable();
                DataTable dtSegment = sspRepo.GetCustomerSegment();
                List<SelectListItem> custSegList = new List<SelectListItem>();

                // "ALL" with value "0" is added first so it heads the segment dropdown ahead of
                // the database rows.
                custSegList.Add(new SelectListItem
                {
                    Text = "ALL",
                    Value = "0"
                });
                foreach (DataRow dr in dtSegment.Rows)
                {
                    // Segment names are upper-cased for display, and ids are kept as strings for
                    // the dropdown values.
                    custSegList.Add(new SelectListItem
                    {
                        Text = Convert.ToString(dr["Name"]).ToUpper() ?? "",
                        Value = Convert.ToString(dr["Id"]) ?? ""

                    });

                }

                Session["CustomerSegment"] = custSegList;
            }
            catch (Exception ex)
            {
                // Any failure still returns the Index view with the message shown and the error
                // written to the log.
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                GenClass.WriteToLog("RetailingController(): Index - " + ex.Message);
            }
            return View();
        }

        /// <summary>
        /// INDEX - POST
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Index(FormCollection form, string txtSearch, string fromDate, string toDate, string cmd, string did, string txtAccountCode, string customerCodeValue, string customerCode, string customerSegmentValue, string customerSegmentId, string CustomerSegment)
        {

            try
            {
                // When the account code text box is empty, the code and value fields are blanked
                // so a value left over from an earlier pick is not sent on to the report.
                if (string.IsNullOrEmpty(txtAccountCode))
                {
                    customerCode = "";
                    customerCodeValue = "";

                }

                CheckboxRepository cb = new CheckboxRepository();
                // The posted checkbox selections are saved for the report actions, which read them
                // back through CheckboxRepository.
                Session["SelectedAllValues"] = cb.setAllFormValue(form);
                // Clearing the cached rows forces the report action reached by the redirect to run
                // the query rather than page old results.
                Session["Data"] = null;
                Session["Segment"] = customerSegmentValue;
                if (GenClass.isSessionExpire())
                {
                    return RedirectToAction("Login", "Account");
                }

                if (!string.IsNullOrEmpty(cmd))
                {
                    // "raw" leads to the account-wise report with typeOfReport "1", passing both
                    // the account code text and the customer code fields.
                    if (cmd.Equals("raw"))
                    {
                        return RedirectToAction("AccountWiseReporting", new { cmd = "raw", txtSearch = txtSearch, fromDate = fromDate, toDate = toDate, did = did, txtAccountCode = txtAccountCode, customerCode = customerCode, customerCodeValue = customerCodeValue, customerSegmentValue = customerSegmentValue, customerSegmentId = customerSegmentId, typeOfReport = "1", CustomerSegment = CustomerSegment });
                    }

                    if (cmd.Equals("rpw"))
                    {
                        // "rpw" leads to the product-wise report with typeOfReport "0", and the
                        // customer code travels as accountCode.
                        return RedirectToAction("ProductWiseReporting", new { cmd = "rpw", txtSearch = txtSearch, fromDate = fromDate, toDate = toDate, did = did, accountCode = customerCode, customerSegmentValue = customerSegmentValue, customerSegmentId = customerSegmentId, typeOfReport = "0", CustomerSegment = CustomerSegment });

                    }

                }

            }
            catch (Exception ex)
            {
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                GenClass.WriteToLog("RetailingController(): Account - Post " + ex.Message);
            }

            // Any other or missing cmd re-renders the Index form.
            return View();

        }

        #endregion

        #region ACCOUNT WISE REPORTING

        /// <summary>
        /// Account wise report -- GET
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="page"></param>
        /// <param name="fromDate"></param>
        /// <param name="toDate"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult AccountWiseReporting(string cmd, string t, int? page, string type, string txtSearch, string fromDate, string toDate, string did, string txtAccountCode, string customerCode, string customerCodeValue, string customerSegmentValue, string customerSegmentId, string typeOfReport, string CustomerSegment)
        {
            if (GenClass.isSessionExpire())
            {
                return RedirectToAction("Login", "Account");
            }


            // A dealer id and name stored in session take precedence over the did and txtSearch
            // values in the query string.
            string tmpid = (string)Session["DealerInfoDealerId"];
            string tmpName = (string)Session["DealerInfoDealerName"];
            if (!string.IsNullOrEmpty(tmpid))
            {
                did = tmpid;
            }
            if (!string.IsNullOrEmpty(tmpName))
            {
                txtSearch = tmpName;
            }
            // Excel report

            if (!string.IsNullOrEmpty(cmd) && cmd.Equals("excel") && Session["Data"] != null)
            {

                string file = string.Empty;
                string tittle = string.Empty;
                string criteria = string.Empty;
                string period = string.Empty;

                // The login name plus "_" prefix is what Download checks before serving the file;
                // the timestamp uses day, month abbreviation, year and 12-hour time.
                file = loginRepository.getUserLoginName() + "_Account Wise Report_" + Convert.ToString(DateTime.Now.ToString("ddMMMyyyyhhmmss")) + ".xlsx";
                tittle = "Account Wise Report";
                if (!string.IsNullOrEmpty(fromDate) && !string.IsNullOrEmpty(toDate))
                {
                    period = "Period : " + fromDate + " to " + toDate;
                }
                if (Session["SelectedFiltersStr"] != null)
                {
                    // The export criteria line joins the stored filter description with the
                    // account code display name and the segment saved by Index POST.
                    criteria = Session["SelectedFiltersStr"] + " JALTELIO Account Code:" + (string)Session["AccountCodeName"] + " Segment: " + (string)Session["Segment"];
                }
                DataSet ds = (DataSet)Session["dsRetailing"];
                ExportToExcel(file, tittle, criteria, period, t, ds);
                return Content(file);
            }

            // web report
            IPagedList<Dictionary<string, object>> result = null;
            // The report runs if either date is given; only when both are present is a period
            // added to the audit and export text.
            if (!String.IsNullOrEmpty(fromDate) || !String.IsNullOrEmpty(toDate))
            {
                try
                {
                    int pagerows = GenClass.getPageSize();
                    // A missing page number means page 1.
                    int pageNumber = (page ?? 1);
                    pageNumber = (page != null) ? Convert.ToInt32(page) : 1;

                    string majorids = String.Empty;
                    string minorids = String.Empty;
                    string did_ = String.Empty;
                    string distids = String.Empty;
                    string mmids = String.Empty;

                    bool isSelAllfran = false;
                    bool isSelAllreg = false;
                    bool isSelAlldist = false;
                    bool isSelAllmaj = false;
                    bool isSelAllmin = false;

                    TransactionBankRepository tb = new TransactionBankRepository();
                    // A non-empty type drops saved selections, so the query then runs without the
                    // checkbox filters.
                    if (!string.IsNullOrEmpty(type))
                    {
                        Session["SelectedAllValues"] = null;
                    }

                    // With saved selections, the id list for each level is loaded along with a
                    // flag per level saying "select all" was chosen, and each flagged list is
                    // replaced by an empty string.
                    if (Session["SelectedAllValues"] != null)
                    {
                        CheckboxRepository cb = new CheckboxRepository();
                        AllCheckModelDisplay acm = cb.getCheckAllSessionModel();
                        // Only majorids and minorids are passed to the query later; the franchise,
                        // region and dealer lists feed only the filter description below.
                        cb.getAllSelectedIds(acm, out distids, out mmids, out did_, out majorids, out minorids);
                        cb.checkForAllSelection(out isSelAllfran, out isSelAllreg, out isSelAlldist, out isSelAllmaj, out isSelAllmin);
                        // When a dealer id and name are both present, the dealer list is replaced
                        // by that single dealer id after the "all" checks.
                        if (!string.IsNullOrEmpty(did) && !string.IsNullOrEmpty(txtSearch))
                        {
                            if (isSelAllfran)
                            {
                                distids = string.Empty;
                            }

                            if (isSelAllreg)
                            {
                                mmids = string.Empty;
                            }

                            if (isSelAlldist)
                            {
                                did_ = string.Empty;
                            }

                            did_ = did;

                            if (isSelAllmaj)
                            {
                                majorids = string.Empty;
                            }

                            if (isSelAllmin)
                            {
                                minorids = string.Empty;
                            }
                        }
                        else
                        {

                            if (isSelAllfran)
                            {
                                distids = string.Empty;
                            }

                            if (isSelAllreg)
                            {
                                mmids = string.Empty;
                            }

                            if (isSelAlldist)
                            {
                                did_ = string.Empty;
                            }

                            if (isSelAllmaj)
                            {
                                majorids = string.Empty;
                            }

                            if (isSelAllmin)
                            {
                                minorids = string.Empty;
                            }
                        }

                    }

                    // if action triggers by direct-pasting controller URL in browser or by clicking PAGINATION, then fetch results from Session
                    if (Session["Data"] == null)
                    {
                        string tmpMsg = string.Empty;
                        string tmpFranIds = string.Empty;
                        string tmpRegIds = string.Empty;
                        string tmpDistIds = string.Empty;
                        string tmpMajorIds = string.Empty;
                        string tmpMinorIds = string.Empty;

                        changeDescription = "View Report";
                        if (!String.IsNullOrEmpty(txtAccountCode))
                        {
                            // The display code is the text between the first "(" and the first
                            // ")"; for example "Shop (A123)" gives "A123". Text without "(" makes
                            // Substring throw, and the catch below reports it.
                            int pos = txtAccountCode.LastIndexOf('(');
                            string result1 = txtAccountCode.Substring(pos, txtAccountCode.Length - pos);
                            string displayAccountCode = txtAccountCode.Remove(txtAccountCode.IndexOf(')')).Substring(txtAccountCode.IndexOf('(') + 1);
                            Session["AccountCodeName"] = displayAccountCode;
                        }
                        else
                        {
                            Session["AccountCodeName"] = "ALL";
                        }
                        if (!String.IsNullOrEmpty(fromDate) && !String.IsNullOrEmpty(toDate))
                        {
                            changeDescription += " Period : " + fromDate + " to " + toDate + "";
                        }
                        if (Session["SelectedAllValues"] != null)
                        {
                            CheckboxRepository cb = new CheckboxRepository();
                            AllCheckModelDisplay acm = cb.getCheckAllSessionModel();

                            // Fills the tmp strings with the selection text for each level, which
                            // are then joined into the filter description.
                            cb.getSelectedFilterForAll(acm, distids, mmids, did_, majorids, minorids, out tmpFranIds, out tmpRegIds, out tmpDistIds, out tmpMajorIds, out tmpMinorIds);

                            // For a single dealer, the dealer part of the description shows
                            // txtSearch, and the stored dealer selection becomes that name with a
                            // trailing comma.
                            if (!string.IsNullOrEmpty(did) && !string.IsNullOrEmpty(txtSearch))
                            {
                                if (!String.IsNullOrEmpty(tmpFranIds))
                                {
                                    tmpMsg += " Franchise : " + tmpFranIds;
                                }
                                if (!String.IsNullOrEmpty(tmpRegIds))
                                {
                                    tmpMsg += " Region : " + tmpRegIds;
                                }

                                if (!string.IsNullOrEmpty(txtSearch))
                                {
                                    tmpMsg += " Dealers : " + txtSearch;
                                }
                                tmpDistIds = txtSearch + ",";

                                if (!String.IsNullOrEmpty(tmpMajorIds))
                                {
                                    tmpMsg += ", Product Category : " + tmpMajorIds;
                                }
                                if (!String.IsNullOrEmpty(tmpMinorIds))
                                {
                                    tmpMsg += " Product Sub Category : " + tmpMinorIds;
                                }
                            }
                            else
                            {
                                if (!String.IsNullOrEmpty(tmpFranIds))
                                {
                                    tmpMsg += " Franchise : " + tmpFranIds;
                                }
                                if (!String.IsNullOrEmpty(tmpRegIds))
                                {
                                    tmpMsg += " Region : " + tmpRegIds;
                                }
                                if (!String.IsNullOrEmpty(tmpDistIds))
                                {
                                    tmpMsg += " Dealers : " + tmpDistIds;
                                }
                                if (!String.IsNullOrEmpty(tmpMajorIds))
                                {
                                    tmpMsg += " Product Category : " + tmpMajorIds;
                                }
                                if (!String.IsNullOrEmpty(tmpMinorIds))
                                {
                                    tmpMsg += " Product Sub Category : " + tmpMinorIds;
                                }

                            }
                        }

                        // The same filter text goes into the audit entry and into
                        // SelectedFiltersStr, which the excel path uses as the criteria line; an
                        // empty filter stores null so no stale text survives.
                        if (!String.IsNullOrEmpty(tmpMsg))
                        {
                            changeDescription += tmpMsg;
                        }
                        if (!String.IsNullOrEmpty(tmpMsg))
                        {
                            Session["SelectedFiltersStr"] = tmpMsg;
                        }
                        else
                        {
                            Session["SelectedFiltersStr"] = null;
                        }
                        // The audit entry is written before the query, so a view attempt is logged
                        // even if the query then fails.
                        userRepository.setAuditLog("Retailing", changeDescription, null, null, null, null);
                        // Both report actions call the same query method; typeOfReport "1" here
                        // selects the account-wise shape, and customerCode is sent as the account
                        // code.
                        List<Dictionary<string, object>> dataList = GetRetailingReportProductWise(fromDate, toDate, majorids, minorids, customerCode, customerSegmentId, typeOfReport);
                        Session["AccountWiseSelectedFranchise"] = tmpFranIds;
                        Session["AccountWiseSelectedRegion"] = tmpRegIds;
                        Session["AccountWiseSelectedDealer"] = tmpDistIds;
                        Session["AccountWiseSelectedMajor"] = tmpMajorIds;
                        Session["AccountWiseSelectedMinor"] = tmpMinorIds;
                        Session["AccountWisefromDate"] = fromDate;
                        Session["AccountWisetoDate"] = toDate;

                        // Only one page goes to the view, while the full list is cached so later
                        // pages and the excel check can use it.
                        result = dataList.ToPagedList(pageNumber, pagerows);
                        Session["Data"] = dataList;

                        // The dealer override is cleared once used so the next request does not
                        // inherit it.
                        Session["DealerInfoDealerId"] = null;
                        Session["DealerInfoDealerName"] = null;
                        // Adds up every Total_Value entry for the Grand Total line of the export;
                        // for example rows with 10.5 and 4.5 store 15.0. A value that
                        // Convert.ToDecimal cannot handle throws into the catch below.
                        if (dataList != null && dataList.Count > 0)
                        {
                            decimal sum_ = 0;

                            var sm_ = String.Empty;
                            foreach (var dictionary in dataList)
                            {
                                foreach (KeyValuePair<string, object> pair in dictionary.Where(m => m.Key.Equals("Total_Value")))
                                {
                                    sum_ = sum_ + Convert.ToDecimal(pair.Value);
                                    sm_ = pair.Value.ToString();
                                }
                            }

                            Session["accountWiseValue"] = sum_;
                        }
                        // An empty result shows a message and also clears the dealer override.
                        if (dataList != null && dataList.Count == 0)
                        {
                            ViewBag.ErrorMsg = "No records found!";
                            Session["DealerInfoDealerId"] = null;
                            Session["DealerInfoDealerName"] = null;
                        }


                    }
                    else
                    {
                        // Paging through cached rows does not touch the database or the audit log.
                        result = ((List<Dictionary<string, object>>)Session["Data"]).ToPagedList(pageNumber, pagerows);
                    }

                }
                catch (Exception ex)
                {
                    // Errors leave result null, so the view gets a null model together with the
                    // message.
                    ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                    GenClass.WriteToLog("RetailingController(): Retailing - Get " + ex.Message);
                }
            }
            else
            {
                ViewBag.ErrorMsg = "Please select FromDate and ToDate";
            }

            return View(result);
        }

        #endregion

        #region PRODUCT WISE REPORTING
        /// <summary>
        /// Product wise repot -- GET
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="page"></param>
        /// <param name="fromDate"></param>
        /// <param name="toDate"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult ProductWiseReporting(string cmd, string t, int? page, string type, string txtSearch, string fromDate, string toDate, string did, string accountCode, string customerSegmentValue, string customerSegmentId, string typeOfReport, string CustomerSegment)
        {
            if (GenClass.isSessionExpire())
            {
                return RedirectToAction("Login", "Account");
            }


            // Same dealer override as the account-wise report: stored dealer id and name replace
            // the query values.
            string tmpid = (string)Session["DealerInfoDealerId"];
            string tmpName = (string)Session["DealerInfoDealerName"];
            if (!string.IsNullOrEmpty(tmpid))
            {
                did = tmpid;
            }
            if (!string.IsNullOrEmpty(tmpName))
            {
                txtSearch = tmpName;
            }
            // Excel report

            if (!string.IsNullOrEmpty(cmd) && cmd.Equals("excel") && Session["Data"] != null)
            {

                string file = string.Empty;
                string tittle = string.Empty;
                string criteria = string.Empty;
                string period = string.Empty;

                file = loginRepository.getUserLoginName() + "_Product Wise Report_" + Convert.ToString(DateTime.Now.ToString("ddMMMyyyyhhmmss")) + ".xlsx";
                tittle = "Product Wise Report";
                if (!string.IsNullOrEmpty(fromDate) && !string.IsNullOrEmpty(toDate))
                {
                    period = "Period : " + fromDate + " to " + toDate;
                }
                if (Session["SelectedFiltersStr"] != null)
                {
                    criteria = (string)Session["SelectedFiltersStr"];
                }
                // The segment is appended even when no filter text is stored, so the criteria line
                // is never empty.
                criteria = criteria + " Segment: " + (string)Session["Segment"];
                DataSet ds = (DataSet)Session["dsRetailing"];
                ExportToExcel(file, tittle, criteria, period, t, ds);
                return Content(file);
            }

            // web report
            IPagedList<Dictionary<string, object>> result = null;
            // Same rule as the account-wise report: either date lets the query run, and the
            // message appears only when both are missing.
            if (!String.IsNullOrEmpty(fromDate) || !String.IsNullOrEmpty(toDate))
            {
                try
                {
                    int pagerows = GenClass.getPageSize();
                    int pageNumber = (page ?? 1);
                    pageNumber = (page != null) ? Convert.ToInt32(page) : 1;

                    string majorids = String.Empty;
                    string minorids = String.Empty;
                    string did_ = String.Empty;
                    string distids = String.Empty;
                    string mmids = String.Empty;

                    bool isSelAllfran = false;
                    bool isSelAllreg = false;
                    bool isSelAlldist = false;
                    bool isSelAllmaj = false;
                    bool isSelAllmin = false;



                    TransactionBankRepository tb = new TransactionBankRepository();
                    if (!string.IsNullOrEmpty(type))
                    {
                        Session["SelectedAllValues"] = null;
                    }

                    // Same selection handling as the account-wise report: "all" flags blank a
                    // level's ids, and a given dealer replaces the dealer list.
                    if (Session["SelectedAllValues"] != null)
                    {
                        CheckboxRepository cb = new CheckboxRepository();
                        AllCheckModelDisplay acm = cb.getCheckAllSessionModel();
                        cb.getAllSelectedIds(acm, out distids, out mmids, out did_, out majorids, out minorids);
                        cb.checkForAllSelection(out isSelAllfran, out isSelAllreg, out isSelAlldist, out isSelAllmaj, out isSelAllmin);
                        if (!string.IsNullOrEmpty(did) && !string.IsNullOrEmpty(txtSearch))
                        {
                            if (isSelAllfran)
                            {
                                distids = string.Empty;
                            }

                            if (isSelAllreg)
                            {
                                mmids = string.Empty;
                            }

                            if (isSelAlldist)
                            {
                                did_ = string.Empty;
                            }

                            did_ = did;

                            if (isSelAllmaj)
                            {
                                majorids = string.Empty;
                            }

                            if (isSelAllmin)
                            {
                                minorids = string.Empty;
                            }
                        }
                        else
                        {

                            if (isSelAllfran)
                            {
                                distids = string.Empty;
                            }

                            if (isSelAllreg)
                            {
                                mmids = string.Empty;
                            }

                            if (isSelAlldist)
                            {
                                did_ = string.Empty;
                            }

                            if (isSelAllmaj)
                            {
                                majorids = string.Empty;
                            }

                            if (isSelAllmin)
                            {
                                minorids = string.Empty;
                            }
                        }

                    }

                    // if action triggers by direct-pasting controller URL in browser or by clicking PAGINATION, then fetch results from Session
                    if (Session["Data"] == null)
                    {
                        string tmpMsg = string.Empty;
                        string tmpFranIds = string.Empty;
                        string tmpRegIds = string.Empty;
                        string tmpDistIds = string.Empty;
                        string tmpMajorIds = string.Empty;
                        string tmpMinorIds = string.Empty;
                        changeDescription = "View Report";
                        if (!String.IsNullOrEmpty(fromDate) && !String.IsNullOrEmpty(toDate))
                        {
                            changeDescription += " Period : " + fromDate + " to " + toDate + "";
                        }
                        if (Session["SelectedAllValues"] != null)
                        {
                            CheckboxRepository cb = new CheckboxRepository();
                            AllCheckModelDisplay acm = cb.getCheckAllSessionModel();

                            cb.getSelectedFilterForAll(acm, distids, mmids, did_, majorids, minorids, out tmpFranIds, out tmpRegIds, out tmpDistIds, out tmpMajorIds, out tmpMinorIds);

                            // For a single dealer, the description names txtSearch and the stored
                            // dealer selection becomes that name with a trailing comma.
                            if (!string.IsNullOrEmpty(did) && !string.IsNullOrEmpty(txtSearch))
                            {
                                if (!String.IsNullOrEmpty(tmpFranIds))
                                {
                                    tmpMsg += " Franchise" + " : " + tmpFranIds;
                                }
                                if (!String.IsNullOrEmpty(tmpRegIds))
                                {
                                    tmpMsg += " Region" + " : " + tmpRegIds;
                                }
                                if (!string.IsNullOrEmpty(txtSearch))
                                {
                                    tmpMsg += " Dealers : " + txtSearch;
                                }
                                tmpDistIds = txtSearch + ",";

                                if (!String.IsNullOrEmpty(tmpMajorIds))
                                {
                                    tmpMsg += ", Product Category : " + tmpMajorIds;
                                }
                                if (!String.IsNullOrEmpty(tmpMinorIds))
                                {
                                    tmpMsg += " Product Sub Category" + " : " + tmpMinorIds;
                                }
                            }
                            else
                            {
                                if (!String.IsNullOrEmpty(tmpFranIds))
                                {
                                    tmpMsg += " Franchise" + " : " + tmpFranIds;
                                }
                                if (!String.IsNullOrEmpty(tmpRegIds))
                                {
                                    tmpMsg += " Region" + " : " + tmpRegIds;
                                }
                                if (!String.IsNullOrEmpty(tmpDistIds))
                                {
                                    tmpMsg += " Dealers" + " : " + tmpDistIds;
                                }
                                if (!String.IsNullOrEmpty(tmpMajorIds))
                                {
                                    tmpMsg += " Product Category" + " : " + tmpMajorIds;
                                }
                                if (!String.IsNullOrEmpty(tmpMinorIds))
                                {
                                    tmpMsg += " Product Sub Category" + " : " + tmpMinorIds;
                                }
                            }
                        }

                        if (!String.IsNullOrEmpty(tmpMsg))
                        {
                            changeDescription += tmpMsg;
                        }
                        if (!String.IsNullOrEmpty(tmpMsg))
                        {
                            Session["SelectedFiltersStr"] = tmpMsg;
                        }
                        else
                        {
                            Session["SelectedFiltersStr"] = null;
                        }
                        // The audit entry is written before the query runs.
                        userRepository.setAuditLog("Retailing", changeDescription, null, null, null, null);
                        // typeOfReport "0" comes from Index POST for this path, and accountCode
                        // carries the customer code chosen there.
                        List<Dictionary<string, object>> dataList = GetRetailingReportProductWise(fromDate, toDate, majorids, minorids, accountCode, customerSegmentId, typeOfReport);
                        Session["ProductWiseSelectedFranchise"] = tmpFranIds;
                        Session["ProductWiseSelectedRegion"] = tmpRegIds;
                        Session["ProductWiseSelectedDealer"] = tmpDistIds;
                        Session["ProductWiseSelectedMajor"] = tmpMajorIds;
                        Session["ProductWiseSelectedMinor"] = tmpMinorIds;
                        Session["ProductWisefromDate"] = fromDate;
                        Session["ProductWisetoDate"] = toDate;

                        result = dataList.ToPagedList(pageNumber, pagerows);
                        // The full list is cached for paging and for the excel branch, which
                        // requires Session["Data"] to be set.
                        Session["Data"] = dataList;

                        Session["DealerInfoDealerId"] = null;
                        Session["DealerInfoDealerName"] = null;
                        // The Total_Value sum is kept separately from the account-wise sum so each
                        // export prints its own Grand Total.
                        if (dataList != null && dataList.Count > 0)
                        {
                            decimal sum_ = 0;

                            var sm_ = String.Empty;
                            foreach (var dictionary in dataList)
                            {
                                foreach (KeyValuePair<string, object> pair in dictionary.Where(m => m.Key.Equals("Total_Value")))
                                {
                                    sum_ = sum_ + Convert.ToDecimal(pair.Value);
                                    sm_ = pair.Value.ToString();
                                }
                            }

                            Session["productWiseValue"] = sum_;
                        }
                        if (dataList != null && dataList.Count == 0)
                        {
                            ViewBag.ErrorMsg = "No records found!";
                            Session["DealerInfoDealerId"] = null;
                            Session["DealerInfoDealerName"] = null;
                        }


                    }
                    else
                    {
                        // Re-paging the cached list runs no query and writes no audit entry.
                        result = ((List<Dictionary<string, object>>)Session["Data"]).ToPagedList(pageNumber, pagerows);
                    }

                }
                catch (Exception ex)
                {
                    ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                    GenClass.WriteToLog("RetailingController(): Retailing - Get " + ex.Message);
                }
            }
            else
            {
                ViewBag.ErrorMsg = "Please select FromDate and ToDate";
            }

            // result stays null when dates are missing or the query failed.
            return View(result);
        }
        #endregion

        #region DOWNLOAD EXCEL RAW DATA

        [HttpGet]
        public virtual ActionResult Download(string file)
        {
            if (GenClass.isSessionExpire())
            {
                return RedirectToAction("Login", "Account");
            }
            // The base path ends with a separator so the prefix test below cannot match a sibling
            // folder whose name merely starts with "ExcelFiles".
            string baseDir = Path.GetFullPath(Server.MapPath("~/ExcelFiles")).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // GetFullPath resolves "." and ".." segments before the check, and a null file becomes
            // the base directory itself.
            string filename = Path.GetFullPath(Path.Combine(baseDir, file ?? string.Empty));
            // Paths outside ExcelFiles, or the folder itself, get a 404 instead of a file.
            if (!filename.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase) || filename.Length == baseDir.Length)
            {
                return HttpNotFound();
            }
            // Only files whose names start with the current login name and "_" (the prefix the
            // report actions give export files) are served.
            if (!Path.GetFileName(filename).StartsWith(loginRepository.getUserLoginName() + "_", StringComparison.OrdinalIgnoreCase))
            {
                return HttpNotFound();
            }
            // The download name sent to the browser is the file argument as given.
            return File(filename, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", file);
        }

        #endregion


        #region EXPORT TO EXCEL
        /// <summary>
        /// EXPORT TO EXCEL
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="ReportTitle"></param>
        /// <param name="Criteria"></param>
        public void ExportToExcel(string fileName, string ReportTitle, string Criteria, string period, string t, DataSet dsData )
        {
            string rcol = string.Empty;
            int col1 = 1;
            string scol = string.Empty;
            string ecol = string.Empty;
            int NumberOfColumnToFreez = 0;
            string fieldName = string.Empty;
            int Start = 0, End = 0;
            // "10" becomes 9 below, so the data-field loop skips the first nine columns, the same
            // count as the row field names listed for "raw" and "rpw".
            string NumberLine = "10";
            string showByLists = string.Empty;
            // t selects the pivot row fields, and each name must match a column header of the
            // first table after spaces become underscores; any other t leaves the list empty and
            // no sheet name is set.
            if (t == "raw")
            {
                showByLists = "JALTELIO_Account_Code,JALTELIO_Account_Name,Dealer_Account_Code,Dealer_Account_Name,JALTELIO_Product_Code,JALTELIO_Product_Name,Franchise,Segment,UOM";

            }
            else if (t == "rpw")
            {
                showByLists = "JALTELIO_Product_Code,JALTELIO_Product_Name,Dealer_Product_Code,Dealer_Product_Name,JALTELIO_Account_Code,JALTELIO_Account_Name,Franchise,Segment,UOM";

            }

            string tempTitle = string.Empty;
            Excel.Application excel = null;
            Excel.Workbook oWB = null;

            try
            {
                // The export is logged before the workbook is built.
                changeDescription = "Export to Excel";
                userRepository.setAuditLog("Retailing", changeDescription, null, null, null, null);
                // Files go into the ExcelFiles folder that Download serves from; GetFileName keeps
                // only the name part of the incoming file name.
                string Path = Server.MapPath("~/ExcelFiles") + "\\";

                if (tempTitle == "")
                {
                    tempTitle = ReportTitle;
                }

                fileName = Path + System.IO.Path.GetFileName(fileName);

                if (NumberLine != "")
                {
                    NumberOfColumnToFreez = Convert.ToInt32(NumberLine);
                    NumberOfColumnToFreez--;
                }

                // An existing file of the same name is removed first.
                if (System.IO.File.Exists(fileName))
                    System.IO.File.Delete(fileName);

                GenClass.WriteToLog("Start Export to excel");

                // Starts Excel through COM interop, which requires Excel on the server; the
                // finally block closes the workbook and quits it on failure.
                excel = new Excel.Application();
                GenClass.WriteToLog("Excel object created");

                Excel.Worksheet oSheet;
                oWB = excel.Workbooks.Add(Type.Missing);
                GenClass.WriteToLog("Workbook object created");

                // The first worksheet receives the raw table: headers in row 1 and data from row
                // 2, and it later serves as the pivot source.
                oSheet = (Excel.Worksheet)oWB.Worksheets[1];
                GenClass.WriteToLog("Excel sheet created");
                //act as row index
                int StartAtRow = 1, i;
                col1 = 0;
                // Headers use the column names with spaces replaced by underscores. Names
                // containing "{" lose each braced part and then every ":", for example
                // "{2}Sales:Qty" becomes "-Sales:Qty", then "Sales:Qty", then "SalesQty".
                for (int _Col = 0; _Col < dsData.Tables[0].Columns.Count; _Col++)
                {
                    fieldName = dsData.Tables[0].Columns[_Col].ColumnName.ToString().Replace(" ", "_");
                    Start = 0; End = 0;

                    if (fieldName.IndexOf("{") >= 0)
                    {

                        tempTitle = "";
                        while (fieldName.IndexOf("{") >= 0)
                        {
                            End = fieldName.IndexOf("}");
                            Start = fieldName.IndexOf("{");
                            tempTitle = fieldName.Substring(Start, End + 1 - Start);
                            fieldName = fieldName.Replace(tempTitle, "-");
                            if (fieldName.IndexOf("-") == 0)
                            {
                                End = fieldName.IndexOf("-");
                                tempTitle = fieldName.Substring(End + 1);
                                fieldName = tempTitle;
                            }
                        }
                        while (fieldName.IndexOf(":") >= 0)
                        {
                            tempTitle = fieldName.Substring(fieldName.IndexOf(":"), 1);
                            tempTitle = fieldName.Replace(tempTitle, "");
                            fieldName = tempTitle;
                        }
                    }

                    //get the cell object(row,column)
                    rcol = ConvertToColumnName(col1);
                    ecol = rcol + StartAtRow.ToString();

                    Range r1 = oSheet.Range[ecol, ecol];
                    r1.Value2 = fieldName;
                    r1.Interior.Color = ColorTranslator.ToOle(Color.Gray);
                    col1++;
                }

                //move on to the next row
                StartAtRow++;

                

                //create an array to hold the values to be inserted into the excel sheet row
                //rows(x,y) x:# of rows y:# of columns
                object[,] values = new object[dsData.Tables[0].Rows.Count, dsData.Tables[0].Columns.Count];

                for (int _Row = 0; _Row < dsData.Tables[0].Rows.Count; _Row++)
                {

                    //define the row
                    DataRow dr_ = (DataRow)dsData.Tables[0].Rows[_Row];
                    for (int _Col = 0; _Col < dsData.Tables[0].Columns.Count; _Col++)
                    {
                        values[_Row, _Col] = dr_[_Col];
                    }
                    // StartAtRow ends at the data row count plus 2; for example, 3 rows move it
                    // from 2 to 5.
                    StartAtRow++;
                }

                scol = "A2";

                // The last column letter comes from the zero-based index of the final column; 12
                // columns give index 11, which is "L".
                rcol = ConvertToColumnName(dsData.Tables[0].Columns.Count - 1);
                ecol = rcol + StartAtRow.ToString();


                string rangeToPlaceValues = ecol;

                oSheet.Range[scol, rangeToPlaceValues].Value2 = values;
                i = StartAtRow;
                rcol = ConvertToColumnName(dsData.Tables[0].Columns.Count - 1);

                // The pivot source spans the header row and the data rows; with 3 rows and 12
                // columns it is A1:L4.
                Range workSheet_range = oSheet.Range["A1", ConvertToColumnName(dsData.Tables[0].Columns.Count - 1) + (i - 1)];
                
                // Worksheets.Add with no Before or After argument places the new sheet before the
                // active data sheet, so the data sheet becomes the second sheet that is later
                // hidden.
                int iSheetCount = excel.Application.Sheets.Count;
                if (iSheetCount < 2)
                    oSheet = (Excel.Worksheet)oWB.Worksheets.Add(Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                else
                    oSheet = (Excel.Worksheet)excel.Worksheets[2];

                if (t == "raw")
                {
                    oSheet.Name = "Account Wise Report";
                }
                else if (t == "rpw")
                {
                    oSheet.Name = "Product Wise Report";
                }
               
                // Heading lines go down column A from row 1: title, criteria, period, grand total
                // and legend, each present line moving i down one row; with all five present, the
                // pivot starts at A6.
                i = 1;
                col1 = 0;
                rcol = ConvertToColumnName(col1);

                if (!String.IsNullOrEmpty(ReportTitle))
                {
                    scol = rcol + i.ToString();
                    Range r1 = oSheet.Range[scol, scol];
                    r1.Value2 = ReportTitle;
                    i++;

                }
                if (!String.IsNullOrEmpty(Criteria))
                {
                    scol = rcol + i.ToString();
                    Range r2 = oSheet.Range[scol, scol];
                    r2.Value2 = Criteria;
                    i++;
                }

                if (!String.IsNullOrEmpty(period))
                {
                    scol = rcol + i.ToString();
                    Range r3 = oSheet.Range[scol, scol];
                    r3.Value2 = period;
                    i++;
                }

                if (t == "raw")
                {
                    scol = rcol + i.ToString();
                    Range r4 = oSheet.Range[scol, scol];
                    // The Grand Total uses the Total_Value sum stored by the report action for
                    // this report type.
                    r4.Value2 = "Grand Total = " + Session["accountWiseValue"];
                    i++;
                }
                else if (t == "rpw")
                {
                    scol = rcol + i.ToString();
                    Range r4 = oSheet.Range[scol, scol];
                    r4.Value2 = "Grand Total = " + Session["productWiseValue"];
                    i++;
                }

                scol = rcol + i.ToString();
                Range r5 = oSheet.Range[scol, scol];
                r5.Value2 = "Legends: 'AAAA' - Unmapped Account";
                i++;

                
                GenClass.WriteToLog("Pivoting started");
                
                // The pivot table is anchored in column A on the first row after the heading
                // lines.
                Range oDataSheet = (Excel.Range)oSheet.Cells[i, 1];

                GenClass.WriteToLog("Pivoting started 1");
                Excel.PivotTables oPivotTables = ((Excel.PivotTables)oSheet.PivotTables(Type.Missing));
                
                GenClass.WriteToLog("Pivoting started 2");
                // The pivot cache is built from the header-plus-data range on the first sheet, and
                // the table is named "Summary".
                Excel.PivotCache oPivotCache = oWB.PivotCaches().Add(Excel.XlPivotTableSourceType.xlDatabase, workSheet_range);

                GenClass.WriteToLog("Pivoting started CREATED CACHE");
                Excel.PivotTable oPivotTable = oPivotTables.Add(oPivotCache, oDataSheet, "Summary", Type.Missing, Type.Missing);

                GenClass.WriteToLog("Pivoting started CREATED oPivotTable");

                GenClass.WriteToLog("Pivoting started 3");
                string[] showBy = showByLists.Split(',');
                // Each listed field becomes a row field in tabular, non-compact layout, in list
                // order.
                for (int iCol = 0; iCol < showBy.Length; iCol++)
                {
                    Excel.PivotField pivotField = (Excel.PivotField)oPivotTable.PivotFields(showBy[iCol].ToString());

                    pivotField.Orientation = Excel.XlPivotFieldOrientation.xlRowField;
                    pivotField.LayoutCompactRow = false;
                    pivotField.LayoutForm = Excel.XlLayoutFormType.xlTabular;
                    pivotField[1] = false;
                    // Items of the first row field are collapsed so the summary opens at its top
                    // level.
                    if (iCol == 0)
                    {
                        foreach (Excel.PivotItem item in pivotField.PivotItems(Type.Missing))
                        {
                            item.ShowDetail = false;
                        }
                    }
                }

                GenClass.WriteToLog("Pivoting started 4");
                // Freezes the first seven rows of the active window so the headings stay in view
                // while scrolling.
                oSheet.Application.ActiveWindow.SplitRow = 7;
                oSheet.Application.ActiveWindow.FreezePanes = true;


                // Columns from index 9 onward become summed data fields; their names are cleaned
                // exactly as the headers were, so PivotFields finds the same names written in row
                // 1.
                for (int _Col = NumberOfColumnToFreez; _Col < dsData.Tables[0].Columns.Count; _Col++)
                {
                    fieldName = dsData.Tables[0].Columns[_Col].ColumnName.ToString().Replace(" ", "_");
                    Start = 0; End = 0;

                    if (fieldName.IndexOf("{") >= 0)
                    {

                        tempTitle = "";
                        while (fieldName.IndexOf("{") >= 0)
                        {
                            End = fieldName.IndexOf("}");
                            Start = fieldName.IndexOf("{");
                            tempTitle = fieldName.Substring(Start, End + 1 - Start);
                            fieldName = fieldName.Replace(tempTitle, "-");
                            if (fieldName.IndexOf("-") == 0)
                            {
                                End = fieldName.IndexOf("-");
                                tempTitle = fieldName.Substring(End + 1);
                                fieldName = tempTitle;
                            }
                        }
                        while (fieldName.IndexOf(":") >= 0)
                        {
                            tempTitle = fieldName.Substring(fieldName.IndexOf(":"), 1);
                            tempTitle = fieldName.Replace(tempTitle, "");
                            fieldName = tempTitle;
                        }
                    }

                    Excel.PivotField pivotField = (Excel.PivotField)oPivotTable.PivotFields(fieldName);

                    pivotField.Orientation = Excel.XlPivotFieldOrientation.xlDataField;
                    pivotField.Function = Excel.XlConsolidationFunction.xlSum;

                    // A leading space is added because Excel rejects a data field caption equal to
                    // an existing field name.
                    pivotField.Name = " " + fieldName;
                }

                GenClass.WriteToLog("Pivoting started 5");
                // Moving the data field to columns gives each summed measure its own column.
                oPivotTable.DataPivotField.Orientation = Excel.XlPivotFieldOrientation.xlColumnField;
                oPivotTable.DataBodyRange.ShowDetail = false;

                GenClass.WriteToLog("Pivoting ended");

                //Start of Protect data work sheet
                Excel.Worksheet oSheetData = (Excel.Worksheet)excel.Worksheets[2];
                oSheetData.Protect("<sheet-password>", false, true, true, true, false, false, false, false, false, false, false, false, false, false, false);

                oSheetData.Visible = Excel.XlSheetVisibility.xlSheetHidden;

                (oSheet.Cells[6, 10] as Excel.Range).set_Value(System.Reflection.Missing.Value, " ");

                oWB.SaveAs(string.Format("{0}", fileName), Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Excel.XlSaveAsAccessMode.xlNoChange, Missing.Value, Missing.Value,
                    Missing.Value, Missing.Value, Missing.Value);
                oWB.Close(Missing.Value, Missing.Value, Missing.Value);
                // Setting the workbook to null after closing keeps the finally block from closing
                // it again.
                oWB = null;
                // Quit runs here on success. If any step above throws, the finally block closes
                // the workbook and quits the Excel process.
                excel.Quit();
                // Setting excel to null after Quit keeps the finally block from quitting it a
                // second time.
                excel = null;
            }
            catch(OdbcException ex)
            {
                // Errors are only logged, so the calling report action still returns the file name
                // even when no file was written.
                GenClass.WriteToLog("RetailingController(): Index - " + (ex.InnerException ?? ex).Message);
            }
            catch (Exception ex)
            {
                GenClass.WriteToLog("RetailingController(): Index - " + (ex.InnerException ?? ex).Message);
            }
            finally
            {
                // Cleanup after a failure: the workbook closes without saving and the Excel
                // process is told to quit.
                if (oWB != null)
                    oWB.Close(false, Missing.Value, Missing.Value);
                if (excel != null)
                    excel.Quit();
            }

        }

        #endregion





        #region COMMON FUNCTIONS

        /// <summary>
        /// CONVERT TO COLUMN NAME
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public string ConvertToColumnName(int value)
        {
            // Builds the name right to left. Every digit after the first is decremented because
            // column letters have no zero digit: 0 gives "A", 25 gives "Z", 26 gives "AA" and 27
            // gives "AB".
            var builder = new StringBuilder();
            do
            {
                if (builder.Length > 0) value--;
                builder.Insert(0, _letters[value % _letters.Length]);
                value /= _letters.Length;
            } while (value > 0);
            return builder.ToString();
        }

        /// <summary>
        /// GET Retailing REPORT
        /// </summary>
        /// <param name="fromDate"></param>
        /// <param name="toDate"></param>
        /// <param name="majorids"></param>
        /// <param name="minorids"></param>
        /// <param name="accountCode"></param>
        /// <param name="customerSegmentId"></param>
        /// <param name="typeOfReport"></param>
        /// <returns></returns>
        public List<Dictionary<string, object>> GetRetailingReportProductWise(string fromDate, string toDate, string majorids, string minorids, string accountCode, string customerSegmentId, string typeOfReport)
        {
            // connection() must run first because the finally block closes the SqlConnection field
            // it creates.
            this.connection();
            DataSet dataSet = new DataSet();
            OdbcConnection conn = null;
            try
            {
                // Each parameter is given an empty string instead of null.
                if (string.IsNullOrEmpty(accountCode))
                {
                    accountCode = "";
                }

                // The query runs over ODBC with the "ConnectionString" app setting, not the
                // "ConString" connection string used by connection().
                conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                LoginRepository lgRepo = new LoginRepository();
                // ODBC binds "?" markers by position, so the parameter names are ignored and the
                // order of the AddWithValue calls must follow the procedure's parameter order.
                OdbcDataAdapter sqlDa = new OdbcDataAdapter("EXEC pr_JALTELIOProductWiseReportingOrAccountWiseReporting ?,?,?,?,?,?,?,?", conn);
                sqlDa.SelectCommand.Parameters.AddWithValue("@pi_UserCode", Convert.ToString(lgRepo.getUserId()) ?? "");
                sqlDa.SelectCommand.Parameters.AddWithValue("@pi_Majors", majorids ?? "");
                sqlDa.SelectCommand.Parameters.AddWithValue("@pi_Minors", minorids ?? "");
                sqlDa.SelectCommand.Parameters.AddWithValue("@pi_from_date", fromDate ?? "");
                sqlDa.SelectCommand.Parameters.AddWithValue("@pi_to_date", toDate ?? "");
                sqlDa.SelectCommand.Parameters.AddWithValue("@pi_AccountCode", accountCode);
                sqlDa.SelectCommand.Parameters.AddWithValue("@pi_CustomerSegmentId", customerSegmentId ?? "");
                sqlDa.SelectCommand.Parameters.AddWithValue("@pi_TypeOfReport", typeOfReport ?? "");
                // A timeout of 0 lets the procedure run without a time limit.
                sqlDa.SelectCommand.CommandTimeout = 0;
                // Fill opens and closes the connection itself when it is not already open.
                sqlDa.Fill(dataSet);
                conn.Open();

                // The web rows come from the second result set, while the export pivots the first,
                // so the procedure must return at least two tables.
                List<Dictionary<string, object>> results = DataClass.ReadDT(dataSet.Tables[1]);
                // The whole DataSet is cached for the excel branch of either report action.
                Session["dsRetailing"] = dataSet;

                return results;
            }
            catch (Exception ex)
            {
                // Failures go back to the calling report action, which shows and logs the message.
                throw ex;
            }
            finally
            {
                // This closes the SqlConnection built by connection() and the OdbcConnection used
                // for the query.
                con.Close();
                if (conn != null)
                    conn.Close();
            }
        }

        #endregion
    }
}

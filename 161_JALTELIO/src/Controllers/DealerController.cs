/*
 * Lists dealer information filtered by checkbox selections kept in session, pages the result, and
 * exports the cached rows to an Excel workbook through Office interop. The POST Index stores the
 * posted selections in Session["SelectedValues"], clears the cached rows and filter text, and
 * redirects to the GET Index. The GET Index turns those selections into code strings, queries
 * DealerRepository once, and caches the rows in Session["Data"], so later page requests are served
 * from that cache. With cmd "excel" the GET Index calls ExportToExcel, which writes the cached
 * rows under ~/ExcelFiles and returns only the file name, which the client then passes to
 * Download.
 */
using JALTELIO.Helper;
using JALTELIO.Models;
using JALTELIO.Repository;
using PagedList;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Microsoft.Office.Interop.Excel;
using System.IO;

namespace JALTELIO.Controllers
{
    [Authorize]
    public class DealerController : Controller
    {
        private LoginRepository loginRepository = new LoginRepository();
        private UserRepository userRepository = new UserRepository();
        private CheckboxRepository checkboxRepo = new CheckboxRepository();
        private DealerRepository dealerRepository = new DealerRepository();
        private CommonController commonController = new CommonController();
        /// <summary>
        /// Audit description shared by Index and ExportToExcel; each sets it just before calling
        /// setAuditLog.
        /// </summary>
        string changeDescription = string.Empty;

        #region >>>>>>>>>> Dealer Information <<<<<<<<<

        /// <summary>
        /// Renders the paged dealer list. The cmd query value gates all work: when it is empty, no
        /// query runs and the view gets a null model. When it is "excel", the action exports and
        /// returns early.
        /// </summary>
        [HttpGet]
        [Authorize]
        public ActionResult Index(int? page, string t, string type, string txtSearch, string fromDate, string toDate, string cmd, string did, string hdnDealerId)
        {
            IPagedList<Dictionary<string, object>> piData = null;
            try
            {
                // Expired sessions are sent to the login page before any session value is read.
                if (GenClass.isSessionExpire())
                {
                    return RedirectToAction("Login", "Account");
                }
                // A non-empty type marks a fresh entry from the menu. Clearing the selections,
                // cached rows and filter text makes the next request query with no checkbox
                // filters.
                if (!string.IsNullOrEmpty(type))
                {
                    Session["SelectedValues"] = null;
                    Session["Data"] = null;
                    Session["SelectedFiltersStr"] = null;
                    Session["MenuType"] = type;
                }

                // Everything below runs only when cmd is set. The POST Index forwards cmd in its
                // redirect, so the posted form decides whether data is loaded.
                if (!string.IsNullOrEmpty(cmd))
                {
                    if (!string.IsNullOrEmpty(cmd) && cmd.Equals("excel"))
                    {
                        #region <<<<<<<<<<< Export >>>>>>>>>>>

                        string excelName = string.Empty;
                        string reportTitle = string.Empty;
                        string filters = string.Empty;
                        string period = string.Empty;

                        // The name combines the login name with a timestamp. It is returned as
                        // plain content so the client can request it from Download.
                        excelName = string.Format("{0}_Dealer_Info_{1}.xlsx", loginRepository.getUserLoginName(), Convert.ToString(DateTime.Now.ToString("ddMMMyyyyhhmmss")));
                        reportTitle = "Dealer Info";

                        // The filter text was built by an earlier listing request. It becomes the
                        // criteria row of the sheet.
                        if (Session["SelectedFiltersStr"] != null)
                        {
                            filters = (string)Session["SelectedFiltersStr"];
                        }

                        // ExportToExcel writes nothing when Session["Data"] is null, yet the name
                        // below is still returned.
                        ExportToExcel(excelName, reportTitle, filters, period);

                        return Content(excelName);

                        #endregion
                    }

                    int pageSize = GenClass.getPageSize();
                    int pageIndex = 1;

                    // A missing page number means page 1.
                    pageIndex = page.HasValue ? Convert.ToInt32(page) : 1;
                    string strFranchiseCode = string.Empty;
                    string strDealerCode = string.Empty;
                    string strAllMethod = string.Empty;

                    bool isAllCheck = false;
                    bool isFranchiseAllCheck = false;
                    bool isDealerAllCheck = false;

                    // Without stored selections, all three code strings stay empty and the
                    // repository is queried with no checkbox codes.
                    if (Session["SelectedValues"] != null)
                    {

                        AllCheckModel model = checkboxRepo.getCheckSessionModel();
                        // A dealer id together with a search text narrows the query to that
                        // dealer. The id is applied after the "all" flags, so it wins even when
                        // isAllCheck emptied the dealer code.
                        if (!string.IsNullOrEmpty(did) && !string.IsNullOrEmpty(txtSearch))
                        {
                            checkboxRepo.getSelectedId(model, out strAllMethod, out strFranchiseCode, out strDealerCode);
                            checkboxRepo.checkForAllSelection(out isFranchiseAllCheck, out isDealerAllCheck, out isAllCheck);

                            // Each "all" flag empties one code string: isFranchiseAllCheck clears
                            // strAllMethod, isDealerAllCheck clears strFranchiseCode, and
                            // isAllCheck clears strDealerCode.
                            if (isFranchiseAllCheck)
                            {
                                strAllMethod = string.Empty;
                            }
                            if (isDealerAllCheck)
                            {
                                strFranchiseCode = string.Empty;
                            }
                            if (isAllCheck)
                            {
                                strDealerCode = string.Empty;
                            }
                            strDealerCode = did;
                        }
                        else
                        {
                            checkboxRepo.getSelectedId(model, out strAllMethod, out strFranchiseCode, out strDealerCode);
                            checkboxRepo.checkForAllSelection(out isFranchiseAllCheck, out isDealerAllCheck, out isAllCheck);

                            if (isFranchiseAllCheck)
                            {
                                strAllMethod = string.Empty;
                            }
                            if (isDealerAllCheck)
                            {
                                strFranchiseCode = string.Empty;
                            }
                            if (isAllCheck)
                            {
                                strDealerCode = string.Empty;
                            }
                        }

                    }

                    // The repository is hit only when there is no cache. The POST Index, a menu
                    // type, or an empty previous result leaves Session["Data"] null.
                    if (Session["Data"] == null)
                    {
                        string selectedAllMethodsCode = string.Empty;
                        string selectedFilters = string.Empty;

                        string selectfranchise = string.Empty;
                        string selectedZnStr = string.Empty;
                        string dealerStr = string.Empty;


                        changeDescription = "View Report";

                        if (Session["SelectedValues"] != null)
                        {
                            CheckboxRepository checkboxRepository = new CheckboxRepository();
                            AllCheckModel currentSessionData = checkboxRepo.getCheckSessionModel();
                            // Both branches pass the code strings computed above, including the
                            // dealer id override. The display names are therefore built from the
                            // same codes that drive the query.
                            if (!string.IsNullOrEmpty(did) && !string.IsNullOrEmpty(txtSearch))
                            {
                                checkboxRepository.getSelectedFiltersString(currentSessionData, strAllMethod, strFranchiseCode, strDealerCode, out selectedAllMethodsCode, out selectedFilters);
                                checkboxRepository.getSelectedFilter(currentSessionData, strAllMethod, strFranchiseCode, strDealerCode, out selectedAllMethodsCode, out selectfranchise, out selectedZnStr, out dealerStr);
                            }
                            else
                            {
                                checkboxRepository.getSelectedFiltersString(currentSessionData, strAllMethod, strFranchiseCode, strDealerCode, out selectedAllMethodsCode, out selectedFilters);
                                checkboxRepository.getSelectedFilter(currentSessionData, strAllMethod, strFranchiseCode, strDealerCode, out selectedAllMethodsCode, out selectfranchise, out selectedZnStr, out dealerStr);
                            }

                            // A non-empty filter string is replaced by a labelled one. For
                            // example, franchise "A", region "North" and dealer "D1" give
                            // "Franchise: A Region: North Dealer: D1".
                            if (!string.IsNullOrEmpty(selectedFilters))
                            {
                                selectedFilters = "Franchise: " + selectfranchise + " Region: " + selectedZnStr + " Dealer: " + dealerStr;
                                Session["SelectedFiltersStr"] = selectedFilters;
                            }
                            else
                            {
                                Session["SelectedFiltersStr"] = null;
                            }
                        }

                        // The audit entry is written once per repository query, not for pages
                        // served from the cache.
                        userRepository.setAuditLog("Dealer-Info", changeDescription, null, null, null, null);

                        List<Dictionary<string, object>> dtFinal = dealerRepository.GetDealerInfo(fromDate, toDate, strAllMethod, strFranchiseCode, strDealerCode);

                        // These are overwritten on every query. They hold empty strings when no
                        // selections were stored.
                        Session["DealerSelectedFranchise"] = selectfranchise;
                        Session["DealerSelectedRegion"] = selectedZnStr;
                        Session["DealerSelectedDealer"] = dealerStr;
                        // An empty result is not cached. The next request therefore repeats the
                        // query and the audit entry.
                        if (dtFinal != null && dtFinal.Count == 0)
                        {
                            ViewBag.ErrorMsg = "No records found!";
                        }
                        else
                        {
                            piData = dtFinal.ToPagedList(pageIndex, pageSize);
                            Session["Data"] = dtFinal;
                        }
                    }
                    else
                    {
                        // Paging over the cached list is 1-based. For example, page 3 with a page
                        // size of 10 shows rows 21 to 30 of the cached result.
                        piData = ((List<Dictionary<string, object>>)Session["Data"]).ToPagedList(pageIndex, pageSize);
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged and shown in the view. The view still renders with whatever
                // piData held when the exception was raised.
                GenClass.WriteToLog("DealerController(): Index - Get() :  " + ex.Message);
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
            }

            return View(piData);
        }

        /// <summary>
        /// Saves the checkbox form into session and redirects to the GET Index. The redirect
        /// carries t = "d" but no type, so the freshly stored selections are not wiped there.
        /// </summary>
        [HttpPost]
        public ActionResult Index(FormCollection form, AllCheckModel model, string txtSearch, string fromDate, string toDate, string cmd, string did, string code)
        {
            try
            {
                if (GenClass.isSessionExpire())
                {
                    return RedirectToAction("Login", "Account");
                }
                CheckboxRepository checkboxRepository = new CheckboxRepository();
                // The new selections invalidate the cached rows and filter text, which forces the
                // GET Index to re-query.
                Session["SelectedValues"] = checkboxRepository.setFormValues(form);
                Session["Data"] = null;
                Session["SelectedFiltersStr"] = null;
            }
            catch (Exception ex)
            {
                GenClass.WriteToLog("DealerController(): Index - Post() :  " + ex.Message);
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
            }
            return RedirectToAction("Index", new { t = "d", txtSearch = txtSearch, fromDate, toDate, cmd, did, code });
        }

        /// <summary>
        /// Builds an .xlsx from the rows cached in Session["Data"]. The layout is: optional title,
        /// criteria and period rows, then one or two header rows, then the data. Marked NonAction
        /// so it is callable only from Index, which sets the file name.
        /// </summary>
        [NonAction]
        public void ExportToExcel(string fileName, string reportTitle, string criteria, string period)
        {
            Application excel = null;
            _Workbook excelBook = null;
            _Worksheet excelSheet = null;
            Range excelRange = null;

            try
            {
                if (Session["Data"] != null)
                {
                    #region Session values

                    changeDescription = "Export to Excel";
                    userRepository.setAuditLog("Dealer-Info", changeDescription, null, null, null, null);

                    string filepath = Path.Combine(Server.MapPath("~/ExcelFiles"), fileName);
                    List<Dictionary<string, object>> list = (List<Dictionary<string, object>>)Session["Data"];
                    // Column headers come from the keys of the first row. Index caches only
                    // non-empty lists, so a first row exists. The array filling below assumes
                    // every row has the same keys in the same order.
                    List<string> headers = new List<string>(((Dictionary<string, object>)list.FirstOrDefault()).Keys);

                    for (int c = 0; c < headers.Count; c++)
                    {
                        // Removes the first {...} segment from a header. For example, "Sales{1}"
                        // becomes "Sales". Only the first brace pair is removed, and only when the
                        // closing brace follows the opening one.
                        if (headers[c].Contains(@"{") && headers[c].Contains(@"}") && headers[c].IndexOf('}') > headers[c].IndexOf('{'))
                        {
                            headers[c] = headers[c].Remove(headers[c].IndexOf('{'), headers[c].IndexOf('}') - headers[c].IndexOf('{') + 1);
                        }
                    }
                    #endregion

                    #region
                    // Office interop starts a real Excel process, which the finally block asks to
                    // quit on failure.
                    excel = new Application();

                    excelBook = excel.Workbooks.Add(Type.Missing);
                    excelSheet = (_Worksheet)excelBook.ActiveSheet;
                    int rowCnt = 0;

                    // Each banner row takes one row and is merged across the header width. Index
                    // always passes an empty period, so that row is skipped for its calls.
                    if (!string.IsNullOrEmpty(reportTitle))
                    {
                        rowCnt++;
                        excelSheet.Name = reportTitle;
                        excelSheet.Range[excelSheet.Cells[rowCnt, 1], excelSheet.Cells[rowCnt, headers.Count]].Merge();
                        excelSheet.Cells[rowCnt, 1] = reportTitle;
                    }
                    if (!string.IsNullOrEmpty(criteria))
                    {
                        rowCnt++;
                        excelSheet.Range[excelSheet.Cells[rowCnt, 1], excelSheet.Cells[rowCnt, headers.Count]].Merge();
                        excelSheet.Cells[rowCnt, 1] = criteria;
                    }
                    if (!string.IsNullOrEmpty(period))
                    {
                        rowCnt++;
                        excelSheet.Range[excelSheet.Cells[rowCnt, 1], excelSheet.Cells[rowCnt, headers.Count]].Merge();
                        excelSheet.Cells[rowCnt, 1] = period;
                    }



                    string lastHeaderIStr = string.Empty;
                    bool isRow2Data = false;

                    // Grouped headers are detected when two consecutive headers containing "_"
                    // share the prefix before the first underscore. "Sales_Q1, Sales_Q2" sets
                    // isRow2Data. "Sales_Q1, Cost_Q1" does not.
                    foreach (string item in headers)
                    {
                        if (item.Contains("_"))
                        {
                            List<string> compare = new List<string>(item.Split('_'));
                            if (!string.IsNullOrEmpty(lastHeaderIStr))
                            {
                                if (lastHeaderIStr.Equals(compare[0]))
                                {
                                    isRow2Data = true;
                                }
                                else
                                {
                                    lastHeaderIStr = string.Empty;
                                }
                            }
                            lastHeaderIStr = compare[0];
                        }
                        else
                        {
                            lastHeaderIStr = string.Empty;
                        }
                    }

                    //Header Bulding
                    Dictionary<string, int> distinctHeaders = new Dictionary<string, int>();
                    List<string> orginalHeaders = new List<string>();
                    List<int> indexNoHeader = new List<int>();

                    int hIndex = 0;

                    #region Complex Headers
                    // Two header rows. Underscore headers are split into a group name and a
                    // sub-name: "A_B_C" yields group "A" and sub-header "B". The sub-header is
                    // stored with its 1-based column number. Plain header names must not repeat,
                    // because Dictionary.Add throws on a repeated key.
                    if (isRow2Data)
                    {
                        foreach (string item in headers)
                        {
                            hIndex++;
                            if (item.Contains("_"))
                            {
                                List<string> compare = new List<string>(item.Split('_'));
                                string strHeader1 = string.Empty;
                                string strHeader2 = string.Empty;
                                strHeader1 = compare[0];
                                strHeader2 = compare[1];
                                if (!distinctHeaders.Keys.Contains(strHeader1))
                                {
                                    distinctHeaders.Add(strHeader1, 1);
                                }
                                else
                                {
                                    distinctHeaders[strHeader1] = distinctHeaders[strHeader1] + 1;
                                }
                                orginalHeaders.Add(strHeader2);
                                indexNoHeader.Add(hIndex);

                            }
                            else
                            {
                                distinctHeaders.Add(item, 0);
                            }
                        }

                        // Leaves one blank row under the banners before the group row. With title
                        // and criteria present, the group row is 4 and the sub-header row is 5.
                        rowCnt = rowCnt + 2;

                        int cIndex = 0;
                        int sIndex = 1;
                        // sIndex and cIndex track the first and last column of each group. For
                        // example, Dealer:0, Sales:2, Region:0 give columns 1–1, 2–3 and 4–4. A
                        // plain column is a one-cell merge.
                        foreach (KeyValuePair<string, int> item in distinctHeaders)
                        {

                            sIndex = cIndex + 1;
                            if (item.Value.ToString().Equals("0"))
                            {
                                cIndex = cIndex + 1;
                            }
                            else
                            {
                                cIndex = cIndex + Convert.ToInt16(item.Value);
                            }

                            #region Header 1
                            excelSheet.Cells[rowCnt, sIndex] = item.Key.ToString();
                            excelSheet.Cells[rowCnt, sIndex].Font.Bold = true;
                            excelSheet.Range[excelSheet.Cells[rowCnt, sIndex], excelSheet.Cells[rowCnt, cIndex]].Merge();
                            excelSheet.Range[excelSheet.Cells[rowCnt, sIndex], excelSheet.Cells[rowCnt, cIndex]].HorizontalAlignment = XlHAlign.xlHAlignCenter;
                            Borders border = excelSheet.Range[excelSheet.Cells[rowCnt, sIndex], excelSheet.Cells[rowCnt, cIndex]].Borders;
                            border.LineStyle = XlLineStyle.xlContinuous;
                            border.Weight = 2d;
                            #endregion
                        }

                        #region Header 2
                        // Once the loop ends, sIndex and cIndex hold only the last group's span,
                        // so only those columns are autofitted here.
                        excelSheet.Range[excelSheet.Cells[rowCnt, sIndex], excelSheet.Cells[rowCnt, cIndex]].EntireColumn.AutoFit();

                        rowCnt++;
                        cIndex = 0;
                        // Sub-headers go into the row under the groups, at the column numbers
                        // recorded while splitting.
                        foreach (int itm1 in indexNoHeader)
                        {
                            excelSheet.Cells[rowCnt, itm1] = orginalHeaders[cIndex];
                            excelSheet.Cells[rowCnt, itm1].HorizontalAlignment = XlHAlign.xlHAlignCenter;
                            excelSheet.Cells[rowCnt, itm1].Font.Bold = true;

                            Range headerRange = excelSheet.Range[excelSheet.Cells[rowCnt, itm1], excelSheet.Cells[rowCnt, itm1]];
                            Borders borders = headerRange.Borders;
                            borders.LineStyle = XlLineStyle.xlContinuous;
                            borders.Weight = 2d;

                            cIndex++;

                        }


                        // Second pass: each plain column is merged vertically across both header
                        // rows. For a group, sIndex advances by the group's width. With Dealer:0,
                        // Sales:2, Region:0, Dealer merges in column 1, Sales moves sIndex to 3,
                        // and Region merges in column 4.
                        sIndex = 0;
                        cIndex = 0;
                        foreach (KeyValuePair<string, int> item1 in distinctHeaders)
                        {
                            if (item1.Value.ToString().Equals("0"))
                            {
                                sIndex++;
                                Range hRange = excelSheet.Range[excelSheet.Cells[rowCnt - 1, sIndex], excelSheet.Cells[rowCnt, sIndex]];
                                hRange.Merge(Type.Missing);
                                Borders borders = hRange.Borders;
                                borders.LineStyle = XlLineStyle.xlContinuous;
                                borders.Weight = 2d;
                                hRange.VerticalAlignment = XlVAlign.xlVAlignCenter;
                            }
                            else
                            {
                                sIndex = sIndex + Convert.ToInt16(item1.Value);
                            }

                        }
                        #endregion

                    }
                    #endregion

                    #region

                    else
                    {
                        // Single header row, written on the row after the banners.
                        for (int th = 0; th < headers.Count; th++)
                        {
                            if (th == 0)
                            {
                                rowCnt++;
                            }
                            excelSheet.Cells[rowCnt, th + 1] = headers[th];
                            excelSheet.Cells[rowCnt, th + 1].Font.Bold = true;
                            excelSheet.Cells[rowCnt, th + 1].VerticalAlignment = XlVAlign.xlVAlignCenter;

                            Borders borders = excelSheet.Cells[rowCnt, th + 1].Borders;
                            borders.LineStyle = XlLineStyle.xlContinuous;
                            borders.Weight = 2d;
                        }
                    }
                    #endregion

                    // The split is fixed at row 5. That matches the two-row header only when both
                    // title and criteria rows are present.
                    excelSheet.Application.ActiveWindow.SplitRow = 5;
                    excelSheet.Application.ActiveWindow.FreezePanes = true;

                    rowCnt++;
                    // Values are gathered into one array and written in a single set_Value call
                    // rather than cell by cell.
                    object[,] valueArray = new object[list.Count, headers.Count];
                    int rizx = 0;
                    int colIndex = 0;
                    string strValue = string.Empty;

                    foreach (Dictionary<string, object> row in list)
                    {
                        colIndex = 0;
                        foreach (KeyValuePair<string, object> cell in row)
                        {
                            if (!string.IsNullOrEmpty(Convert.ToString(cell)))
                            {
                                strValue = cell.Value.ToString();
                                // Any value containing "ZZZZZ" is shown as "GRAND TOTAL".
                                if (strValue.Contains("ZZZZZ"))
                                {
                                    strValue = "GRAND TOTAL";
                                }

                                // What counts as numeric is decided by CommonController.IsNumber.
                                // With one dot the value becomes a decimal ("12.50" → 12.50). With
                                // no dot it becomes an Int64 ("42" → 42). With more dots it stays
                                // text. Non-numeric values are written as text.
                                int dotcount = strValue.Split('.').Length - 1;
                                if (commonController.IsNumber(strValue))
                                {
                                    if (strValue.Contains("."))
                                    {
                                        if (dotcount == 1)
                                        {
                                            valueArray[rizx, colIndex] = Convert.ToDecimal(strValue);
                                        }
                                        else
                                        {
                                            valueArray[rizx, colIndex] = strValue;
                                        }
                                    }
                                    else
                                    {
                                        valueArray[rizx, colIndex] = Convert.ToInt64(strValue);
                                    }
                                }
                                else
                                {
                                    valueArray[rizx, colIndex] = strValue;
                                }
                            }
                            colIndex++;
                        }
                        rizx++;
                    }
                    // The target block starts at the row after the headers and spans one row per
                    // cached record. For example, data starting at row 6 with 3 records fills rows
                    // 6–8 across all header columns.
                    excelRange = excelSheet.Range[excelSheet.Cells[rowCnt, 1], excelSheet.Cells[rowCnt + list.Count - 1, headers.Count]];
                    excelRange.set_Value(Type.Missing, valueArray);
                    excelRange.EntireColumn.AutoFit();

                    // After a successful save the references are nulled, so the finally block does
                    // not close or quit a second time.
                    excelBook.SaveAs(string.Format("{0}", filepath), Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                    excelBook.Close(Type.Missing, Type.Missing, Type.Missing);
                    excelBook = null;
                    excel.Quit();
                    excel = null;


                    #endregion

                }
            }
            catch (Exception ex)
            {
                GenClass.WriteToLog("DealerController(): ExportToExcel() :  " + ex.Message);
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                // Rethrown after logging. Index's catch then shows the message and renders with a
                // null model.
                throw ex;
            }
            finally
            {
                // On failure, the workbook is closed unsaved and Excel is told to quit before the
                // references are dropped.
                if (excelBook != null)
                {
                    try { excelBook.Close(false, Type.Missing, Type.Missing); } catch (Exception) { }
                }
                if (excel != null)
                {
                    try { excel.Quit(); } catch (Exception) { }
                }
                excel = null;
                excelSheet = null;
                excelBook = null;
                excelRange = null;
            }

        }

        /// <summary>
        /// Serves an exported workbook. Path.GetFileName keeps only the file name, so the request
        /// can only reach files directly inside ExcelFiles. The raw file argument is used as the
        /// download name. An error while building the result is logged, and empty content is
        /// returned.
        /// </summary>
        [HttpGet]
        public virtual ActionResult Download(string file)
        {
            string fullPath = Path.Combine(Server.MapPath("~/ExcelFiles"), Path.GetFileName(file));
            try
            {
                return File(fullPath, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", file);
            }
            catch (Exception ex)
            {
                GenClass.WriteToLog("DealerController(): Download() :  " + ex.Message);
            }
            return Content("");
        }

        /// <summary>
        /// Like Download, but the stored file name and the download name come from separate
        /// arguments. Errors are logged and rethrown to the caller.
        /// </summary>
        public FilePathResult GetFileFromDisk(string fileName, string path)
        {
            try
            {
                string fullPath = Path.Combine(Server.MapPath("~/ExcelFiles"), Path.GetFileName(path));
                return File(fullPath, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", fileName);
            }
            catch (Exception ex)
            {
                GenClass.WriteToLog("DealerController(): GetFileFromDisk() :  " + ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Sets a cell range's fill from an HTML colour code such as "#FFFF00" and sets its font
        /// colour. Bold is only ever switched on: passing false leaves the existing bold state
        /// unchanged.
        /// </summary>
        public void FormattingExcelCells(Range range, string HTMLcolorCode, System.Drawing.Color fontColor, bool IsFontbool)
        {
            range.Interior.Color = System.Drawing.ColorTranslator.FromHtml(HTMLcolorCode);
            range.Font.Color = System.Drawing.ColorTranslator.ToOle(fontColor);
            if (IsFontbool)
            {
                range.Font.Bold = IsFontbool;
            }
        }
        #endregion
    }
}

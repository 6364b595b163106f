/*
 * Serves a paged usage-log report with an Excel export. GET Index builds a readable criteria label
 * from the filter values, loads the franchise dropdown, and, when `go` is set, queries the
 * repository and caches the whole result list in Session["Data"]; later page requests page that
 * cached list at 14 rows without querying again. POST Index only redirects back to GET with the
 * filters as route values. With `go` set to "excel", ExportToExcel drives Excel through COM
 * interop to write the cached rows into a file under ~/ExcelFiles, and Download later serves that
 * file to its owner.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Web.Mvc;
using JALTELIO.Helper;
using JALTELIO.Repository;
using Microsoft.Office.Interop.Excel;
using PagedList;

namespace JALTELIO.Controllers
{
    /// <summary>
    /// Controller for SSP Usage Log functionality
    /// </summary>
    public class SSPUsageLogController : Controller
    {

        /// <summary>
        /// Repositories are created with each controller instance; sspRepo supplies franchises, log
        /// rows and user matches, and userRepository records audit entries.
        /// </summary>
        SSPAuditLogRepository sspRepo = new SSPAuditLogRepository();
        LoginRepository loginRepository = new LoginRepository();
        UserRepository userRepository = new UserRepository();
        UploadStatusController uploadStatusController = new UploadStatusController();
        /// <summary>
        /// Used only by ExportToExcel, for its IsNumber check when typing cell values.
        /// </summary>
        CommonController commonController = new CommonController();
        /// <summary>
        /// Per-instance text: Index builds strSelectedCriteria and changeDescription, and
        /// ExportToExcel overwrites changeDescription before writing its audit entry.
        /// </summary>
        string changeDescription = "";
        string command = "";
        string strSelectedCriteria = "";

        /// <summary>
        /// Index method
        /// </summary>
        /// <param name="page">page</param>
        /// <param name="go">go</param>
        /// <param name="type">type</param>
        /// <param name="t">t</param>
        /// <param name="userValue">userValue</param>
        /// <param name="UserId">UserId</param>
        /// <param name="ActionValue">ActionValue</param>
        /// <param name="fromDate">fromDate</param>
        /// <param name="toDate">toDate</param>
        /// <param name="franchiseValue">franchiseValue</param>
        /// <param name="Franchise">Franchise</param>
        /// <param name="txtUser">txtUser</param>
        /// <returns>IPagedList containing AuditLog model</returns>
        [HttpGet]
        public ActionResult Index(int? page, string go, string type, string t, string userValue, string UserId, string ActionValue, string fromDate, string toDate, string franchiseValue, string Franchise, string txtUser)
        {
            // Stays null unless a search runs or cached data exists, so the view must handle a
            // null model.
            IPagedList<Dictionary<string, object>> SSPData = null;
            try
            {
                if (GenClass.isSessionExpire())
                {
                    return RedirectToAction("Login", "Account");
                }
                // A request with no page and no export starts with no cached results; paging links
                // and exports keep the list from the last search.
                if ((!page.HasValue) && (go != "excel")) { Session["Data"] = null; }
                // If `go` is "excel" but nothing is cached, execution continues below, and because
                // `go` is non-empty a fresh search is run and the view is returned.
                if ((!string.IsNullOrEmpty(go)) && (go.Equals("excel") && Session["Data"] != null))
                {
                    string fileName = string.Empty;
                    string title = string.Empty;
                    string criteria = string.Empty;
                    string period = string.Empty;
                    // The name is the login name, "_SSPAuditLog_", then day, abbreviated month,
                    // year and a 12-hour clock time; Download relies on the login-name prefix.
                    fileName = string.Format("{0}_SSPAuditLog_{1}.xlsx", loginRepository.getUserLoginName(), Convert.ToString(DateTime.Now.ToString("ddMMMyyyyhhmmss")));
                    title = "SSP Audit Log";
                    if ((!string.IsNullOrEmpty(fromDate)) && (!string.IsNullOrEmpty(toDate)))
                    { period = string.Format("Period : {0} to {1}", fromDate, toDate); }
                    // Reuses the label stored by the earlier search, not one built from this
                    // request's values.
                    if ((string)Session["SelectedCriteria"] != null)
                    { criteria = (string)Session["SelectedCriteria"]; }
                    ExportToExcel(fileName, title, criteria, period);
                    // Only the generated file name is returned; the workbook itself is fetched
                    // through Download.
                    return Content(fileName);
                }

                // This branch always sets a value, so the label always starts with a User part.
                // Example: userValue "A", ActionValue empty and franchiseValue "North" give
                // "User:A, Action:ALL,  Franchise:North".
                if (!string.IsNullOrEmpty(userValue))
                {
                    this.strSelectedCriteria = "User:" + userValue + ", ";
                }
                else
                {
                    this.strSelectedCriteria = "User:ALL, ";
                }

                if (!string.IsNullOrEmpty(ActionValue))
                {
                    if (!string.IsNullOrEmpty(this.strSelectedCriteria))
                    {
                        this.strSelectedCriteria = this.strSelectedCriteria + "Action:" + ActionValue + ", ";
                    }
                    else
                    {
                        this.strSelectedCriteria = this.strSelectedCriteria + " Action:" + ActionValue + ", ";
                    }
                }
                else
                {
                    this.strSelectedCriteria += "Action:ALL, ";
                }
                // When no franchise text is given no Franchise part is added and the label ends
                // with ", ".
                if (!string.IsNullOrEmpty(franchiseValue))
                {
                    if (!string.IsNullOrEmpty(this.strSelectedCriteria))
                    {
                        this.strSelectedCriteria = this.strSelectedCriteria + " Franchise:" + franchiseValue;
                    }
                    else
                    {
                        this.strSelectedCriteria = this.strSelectedCriteria + " Franchise:" + franchiseValue;
                    }
                }

                #region Pagination
                // Because the label is never empty here, every GET stores it in session and
                // prefixes it with "View Report" with no separator, e.g. "View ReportUser:ALL,
                // Action:ALL, ".
                if (!string.IsNullOrEmpty(this.strSelectedCriteria))
                {
                    Session["SelectedCriteria"] = this.strSelectedCriteria;
                    this.changeDescription = "View Report" + this.strSelectedCriteria;
                }

                // Fourteen rows per page; a missing page number means page 1.
                int pageSize = 14;
                int pageIndex = 1;


                pageIndex = page.HasValue ? Convert.ToInt32(page) : 1;

                System.Data.DataTable dtFranchiseList = new System.Data.DataTable();

                System.Data.DataTable franchiseData = this.sspRepo.GetFranchise();
                List<SelectListItem> franchiseList = new List<SelectListItem>();
                // "All Franchise" with value "0" always comes first, ahead of the rows from
                // GetFranchise.
                franchiseList.Add(new SelectListItem { Text = "All Franchise", Value = "0" });
                foreach (DataRow item in franchiseData.Rows)
                {
                    franchiseList.Add(new SelectListItem { Text = Convert.ToString(item["Name"]) ?? "", Value = Convert.ToString(item["Id"]) ?? "" });
                }
                // Kept in session so the POST action can read the same list back without another
                // query.
                Session["SSPFranchiseList"] = franchiseList;
                ViewData["franchiseList"] = franchiseList;

                if (!string.IsNullOrEmpty(go))
                {
                    // An audit entry is written only when a search is actually run, not on plain
                    // page changes.
                    this.userRepository.setAuditLog("Usage Log", this.changeDescription, null, null, null, null);

                    // The query uses the id values (UserId, Franchise), while the criteria label
                    // uses the display values (userValue, franchiseValue).
                    List<Dictionary<string, object>> dicSSPList = this.sspRepo.getSSPAuditLog(UserId, ActionValue, fromDate, toDate, Franchise);
                    SSPData = dicSSPList.ToPagedList(pageIndex, pageSize);
                    // The full unpaged list is cached; both paging and the Excel export read this
                    // entry.
                    Session["Data"] = dicSSPList;
                    if ((dicSSPList != null) && (dicSSPList.Count == 0))
                    {
                        ViewBag.ErrorMsg = "No records found!";
                    }
                }
                else if (Session["Data"] != null)
                {
                    // Page changes without `go` reuse the cached list, so no database call is
                    // made.
                    SSPData = ((List<Dictionary<string, object>>)Session["Data"]).ToPagedList<Dictionary<string, object>>(pageIndex, pageSize);
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Errors are logged and shown through ViewBag.ErrorMsg, and the view is still
                // rendered with whatever model was reached.
                GenClass.WriteToLog("SSPUsageLogController(): Index() :  " + ex.Message);
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
            }
            return View(SSPData);
        }


        /// <summary>
        /// Index method
        /// </summary>
        /// <param name="form">form</param>
        /// <param name="go">go</param>
        /// <param name="type">type</param>
        /// <param name="page">pageIndex</param>
        /// <param name="userValue">userValue</param>
        /// <param name="UserId">UserId</param>
        /// <param name="ActionValue">ActionValue</param>
        /// <param name="fromDate">fromDate</param>
        /// <param name="toDate">toDate</param>
        /// <param name="franchiseValue">franchiseValue</param>
        /// <param name="Franchise">Franchise</param>
        /// <param name="txtUser">txtUser</param>
        /// <returns>Redirect to the Index page with the selected filters</returns>
        [HttpPost]
        public ActionResult Index(FormCollection form, string go, string type, int? page, string userValue, string UserId, string ActionValue, string fromDate, string toDate, string franchiseValue, string Franchise, string txtUser)
        {
            // The session check comes first, so an expired session never reaches the session reads
            // below.
            if (GenClass.isSessionExpire())
            {
                return RedirectToAction("Login", "Account");
            }

            List<SelectListItem> franchiseList = new List<SelectListItem>();
            List<SelectListItem> list = new List<SelectListItem>();
            franchiseList = (List<SelectListItem>)Session["SSPFranchiseList"];
            ViewData["franchiseList"] = franchiseList;
            list = (List<SelectListItem>)Session["SSPUserList"];
            ViewData["UserList"] = list;
            // Post/Redirect/Get: the GET action does all filtering. No page is passed, so with
            // `go` set the GET clears the cache and runs a fresh search from page 1.
            return RedirectToAction("Index", new { s = "s", go = go, UserId = UserId, userValue = userValue, fromDate = fromDate, toDate = toDate, ActionValue, franchiseValue, Franchise = Franchise, txtUser = txtUser });
        }

        /// <summary>
        /// Get Auto Complete Users data by prefix
        /// </summary>
        /// <param name="Prefix">prefix</param>
        /// <returns>Json object</returns>
        [Authorize]
        public JsonResult getAutoCompleteUsers(string Prefix)
        {
            // The caller's user type, id and area come from session and go to the repository with
            // the prefix; the repository decides which users match.
            string userType = (string)Session["UserType"];
            string userId = SessionManager.ID;
            string userAreaId = (string)Session["UserAreaId"];

            List<Dictionary<string, object>> Data = sspRepo.getUserFilters(Prefix, userType, userId, userAreaId);
            return Json(Data, JsonRequestBehavior.AllowGet);
        }



        /// <summary>
        /// Export data list to Excel
        /// </summary>
        // Export data list to Excel
        public void ExportToExcel(string fileName, string reportTitle, string criteria, string period)
        {
            string gridData = (string)Session["Criteria"];
            Application xlApp = null;
            Workbook tWorkBook = null;
            Worksheet tSheet;
            Range tRange, tRange1 = null;
            try
            {
                // With nothing cached the method does nothing and no file is written.
                if (Session["Data"] != null)
                {
                    this.changeDescription = "Export to Excel";
                    userRepository.setAuditLog("Usage Log", this.changeDescription, null, null, null, null);
                    // GetFileName drops any directory part, so the file is always placed directly
                    // in ~/ExcelFiles.
                    string fullFileName = System.IO.Path.Combine(Server.MapPath("~/ExcelFiles"), System.IO.Path.GetFileName(fileName));
                    List<Dictionary<string, Object>> dtSource = (List<Dictionary<string, Object>>)Session["Data"];
                    //get the Column names from the first row
                    List<string> ColumnHeader = new List<string>(dtSource.FirstOrDefault().Keys);

                    for (int i = 0; i < ColumnHeader.Count; i++)
                    {
                        if (ColumnHeader[i].Contains("{") && ColumnHeader[i].Contains("}"))
                        {
                            // Removes the first brace segment including both braces, e.g.
                            // "Total{1}Count" has '{' at 5 and '}' at 7, so 3 characters go and
                            // "TotalCount" remains.
                            ColumnHeader[i] = ColumnHeader[i].Remove(ColumnHeader[i].IndexOf('{'), ColumnHeader[i].IndexOf('}') - ColumnHeader[i].IndexOf('{') + 1);
                        }
                    }

                    // Starts an Excel process through COM interop; alerts are turned off so SaveAs
                    // and merges do not wait on dialogs.
                    xlApp = new Application();
                    xlApp.DisplayAlerts = false;


                    tWorkBook = xlApp.Workbooks.Add(Type.Missing);
                    tSheet = (Worksheet)tWorkBook.ActiveSheet;
                    int rowIdx = 0;
                    // The title, criteria and period lines are each written only when non-empty,
                    // one per row and merged across all header columns; rowIdx counts the rows
                    // used.
                    if (!string.IsNullOrEmpty(reportTitle))
                    {
                        rowIdx++;
                        tSheet.Name = reportTitle;
                        tSheet.Range[tSheet.Cells[rowIdx, 1], tSheet.Cells[rowIdx, ColumnHeader.Count]].Merge();
                        ((dynamic)tSheet.Cells[rowIdx, 1]).Value = reportTitle;
                    }

                    if (!string.IsNullOrEmpty(criteria))
                    {
                        rowIdx++;
                        tSheet.Range[tSheet.Cells[rowIdx, 1], tSheet.Cells[rowIdx, ColumnHeader.Count]].Merge();
                        ((dynamic)tSheet.Cells[rowIdx, 1]).Value = criteria;
                    }

                    if (!string.IsNullOrEmpty(period))
                    {
                        rowIdx++;
                        tSheet.Range[tSheet.Cells[rowIdx, 1], tSheet.Cells[rowIdx, ColumnHeader.Count]].Merge();
                        ((dynamic)tSheet.Cells[rowIdx, 1]).Value = period;
                    }

                    // Leaves two blank rows; with all three top lines, rows 4 and 5 are empty and
                    // the headers start at row 6.
                    rowIdx += 2;

                    string comp = string.Empty;
                    bool isHeader = false;
                    // Grouped headers are used when two consecutive column names share the text
                    // before '_', e.g. "Login_Count" followed by "Login_Time"; once found,
                    // isHeader stays true.
                    foreach (var item in ColumnHeader)
                    {
                        if (item.Contains("_"))
                        {
                            List<string> tmpCol = new List<string>(item.Split('_'));
                            if (!string.IsNullOrEmpty(comp))
                            {
                                if (comp.Equals(tmpCol[0]))
                                {
                                    isHeader = true;
                                }
                                else
                                {
                                    comp = string.Empty;
                                }
                            }
                            comp = tmpCol[0];
                        }
                        else
                        {
                            comp = string.Empty;
                        }

                    }

                    // columnList maps each group prefix to its column count and each plain column
                    // to 0, in the order first seen; ColumnList holds the second '_' segment and
                    // colHeaderList its 1-based column position.
                    Dictionary<string, int> columnList = new Dictionary<string, int>();
                    List<string> ColumnList = new List<string>();
                    List<int> colHeaderList = new List<int>();
                    int colCount = 0;
                    if (isHeader)
                    {
                        foreach (var item1 in ColumnHeader)
                        {
                            colCount++;
                            if (item1.Contains("_"))
                            {
                                List<string> tmpCol = new List<string>(item1.Split('_'));
                                string tempKey = string.Empty;
                                string tempKeyVal = string.Empty;
                                tempKey = tmpCol[0];
                                tempKeyVal = tmpCol[1];
                                if (!columnList.Keys.Contains(tempKey))
                                {
                                    columnList.Add(tempKey, 1);
                                }
                                else
                                {
                                    columnList[tempKey] = columnList[tempKey] + 1;
                                }
                                ColumnList.Add(tempKeyVal);
                                colHeaderList.Add(colCount);
                            }
                            else
                            {
                                // A plain column name seen twice would make Add throw, so plain
                                // names must be unique.
                                columnList.Add(item1, 0);
                            }
                        }
                        rowIdx++;

                        // Writes the group row. Example: "User", "Login_Count", "Login_Time",
                        // "Action" give {User:0, Login:2, Action:0}, so the spans are columns
                        // 1..1, 2..3 and 4..4, each merged, centred and bordered.
                        int i1 = 0;
                        int tempCol = 1;
                        foreach (KeyValuePair<string, int> item in columnList)
                        {
                            tempCol = i1 + 1;
                            if (item.Value.ToString().Equals("0"))
                            {
                                i1++;
                            }
                            else
                            {
                                i1 += Convert.ToInt16(item.Value);
                            }
                            tSheet.Cells[rowIdx, i1] = item.Key.ToString();
                            tSheet.Range[tSheet.Cells[rowIdx, tempCol], tSheet.Cells[rowIdx, i1]].Merge();
                            tSheet.Range[tSheet.Cells[rowIdx, tempCol], tSheet.Cells[rowIdx, i1]].Cells.HorizontalAlignment = XlHAlign.xlHAlignCenter;

                            Borders border = tSheet.Range[tSheet.Cells[rowIdx, tempCol], tSheet.Cells[rowIdx, i1]].Borders;
                            border.LineStyle = XlLineStyle.xlContinuous;
                            border.Weight = 2d;
                        }

                        // Only the last span's columns are autofitted here; the data range is
                        // autofitted later.
                        tRange1 = tSheet.Range[tSheet.Cells[rowIdx, tempCol], tSheet.Cells[rowIdx, i1]];
                        tRange1.EntireColumn.AutoFit();

                        // The next row carries each grouped column's suffix at its own position,
                        // e.g. "Count" in column 2 and "Time" in column 3.
                        rowIdx++;
                        i1 = 0;
                        foreach (var item in colHeaderList)
                        {
                            tSheet.Cells[rowIdx, item] = ColumnList[i1];
                            tSheet.Range[tSheet.Cells[rowIdx, item], tSheet.Cells[rowIdx, item]].Cells.HorizontalAlignment = XlHAlign.xlHAlignCenter;

                            Borders border = ((Borders)tSheet.Range[tSheet.Cells[rowIdx, item], tSheet.Cells[rowIdx, item]].Borders);
                            border.LineStyle = XlLineStyle.xlContinuous;
                            border.Weight = 2d;
                            i1++;
                        }

                        // Plain columns are merged down across both header rows; in the example
                        // column 1 and column 4 span rows 6-7, and the Login group just moves
                        // tempCol ahead by 2.
                        tempCol = 0;
                        i1 = 0;
                        foreach (KeyValuePair<string, int> item in columnList)
                        {
                            if (item.Value.ToString().Equals("0"))
                            {
                                tempCol++;

                                ((dynamic)tSheet.Range[tSheet.Cells[rowIdx - 1, tempCol], tSheet.Cells[rowIdx, tempCol]]).Merge();
                                Borders border = ((Borders)tSheet.Range[tSheet.Cells[rowIdx - 1, tempCol], tSheet.Cells[rowIdx, tempCol]].Borders);
                                border.LineStyle = XlLineStyle.xlContinuous;
                                border.Weight = 2d;
                                ((dynamic)tSheet.Range[tSheet.Cells[rowIdx - 1, tempCol], tSheet.Cells[rowIdx, tempCol]]).VerticalAlignment = XlVAlign.xlVAlignCenter;
                            }
                            else
                            {
                                tempCol += Convert.ToInt16(item.Value);
                            }
                        }
                    }
                    else
                    {
                        // Without groups there is one bold, bordered header row with the cleaned
                        // names.
                        for (int i = 0; i < ColumnHeader.Count; i++)
                        {
                            if (i == 0)
                            {
                                rowIdx++;
                            }

                            tSheet.Cells[rowIdx, i + 1] = ColumnHeader[i];
                            ((dynamic)tSheet.Cells[rowIdx, i + 1]).Font.Bold = true;
                            ((dynamic)tSheet.Cells[rowIdx, i + 1]).VerticalAlignment = XlVAlign.xlVAlignCenter;
                            Borders border = tSheet.Cells[rowIdx, i + 1].Borders;
                            border.LineStyle = XlLineStyle.xlContinuous;
                            border.Weight = 2d;
                        }
                    }





                    // The split is fixed at row 6, which matches the header row only when all
                    // three top lines were written.
                    tSheet.Application.ActiveWindow.SplitRow = 6; //It will freeze the header row 
                    tSheet.Application.ActiveWindow.FreezePanes = true;
                    rowIdx++;
                    // Cells are first gathered in a 2D array and then written in one set_Value
                    // call, not cell by cell.
                    object[,] objData = new object[dtSource.Count, ColumnHeader.Count];

                    //Loop through the Source data.
                    int rNo = 0;
                    int cNo = 0;
                    string data = string.Empty;
                    foreach (Dictionary<string, Object> dr in dtSource)
                    {
                        cNo = 0;
                        foreach (var dc in dr)
                        {
                            if (!string.IsNullOrEmpty(Convert.ToString(dc)))
                            {
                                data = dc.Value.ToString();

                                // Values in a column keyed "user" are title-cased, e.g. "ADMIN
                                // USER" becomes "Admin User".
                                if (dc.Key.ToLower() == "user" && !string.IsNullOrEmpty(data))
                                {
                                    data = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(data.ToLower());
                                }

                                // Any value containing "ZZZZZ" is written as "GRAND TOTAL"
                                // instead.
                                if (data.Contains("ZZZZZ"))
                                {
                                    data = "GRAND TOTAL";
                                }
                                // Values accepted by IsNumber are typed: one dot gives a decimal
                                // ("12.50" becomes 12.50), no dot gives an Int64, and more than
                                // one dot ("1.2.3") stays text.
                                int dotCount = data.Split('.').Length - 1;
                                if (this.commonController.IsNumber(data))
                                {
                                    if (data.Contains("."))
                                    {
                                        if (dotCount <= 1)
                                        {
                                            objData[rNo, cNo] = Convert.ToDecimal(data);
                                        }
                                        else
                                        {
                                            objData[rNo, cNo] = (data);
                                        }
                                    }
                                    else
                                    {
                                        objData[rNo, cNo] = Convert.ToInt64(data);
                                    }
                                }
                                else
                                {
                                    objData[rNo, cNo] = (data);
                                }
                            }
                            cNo++;
                        }
                        rNo++;
                    }
                    // The target runs from the first data row to rowIdx + count - 1; e.g. 3 rows
                    // of 4 columns starting at row 7 fill A7:D9.
                    tRange = (Range)tSheet.Cells[rowIdx, 1];

                    tRange1 = (Range)tSheet.Cells[rowIdx + dtSource.Count - 1, ColumnHeader.Count];

                    Range dataRange = tSheet.Range[tRange, tRange1];
                    dataRange.set_Value(Type.Missing, objData);
                    dataRange.EntireColumn.AutoFit();


                    tWorkBook.SaveAs(string.Format("{0}", fullFileName)
                        , Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing
                        , XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                    // On success the workbook and Excel are closed and released here and set to
                    // null, so the finally block skips them.
                    tWorkBook.Close(Type.Missing, Type.Missing, Type.Missing);
                    if (Marshal.IsComObject(tWorkBook)) Marshal.ReleaseComObject(tWorkBook);
                    tWorkBook = null;

                    xlApp.Quit();
                    if (Marshal.IsComObject(xlApp)) Marshal.ReleaseComObject(xlApp);
                    xlApp = null;

                }
            }
            catch (Exception ex)
            {
                // Logs the error and rethrows, so Index's catch reports it and no file name is
                // returned.
                GenClass.WriteToLog("TransactionBankController(): SExportToExcel() :  " + ex.Message);
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                throw ex;
            }
            finally
            {
                // After a failure partway through, the workbook is closed without saving and Excel
                // is quit, so no Excel process is left running.
                if (tWorkBook != null)
                {
                    tWorkBook.Close(false, Type.Missing, Type.Missing);
                    if (Marshal.IsComObject(tWorkBook)) Marshal.ReleaseComObject(tWorkBook);
                }
                if (xlApp != null)
                {
                    xlApp.Quit();
                    if (Marshal.IsComObject(xlApp)) Marshal.ReleaseComObject(xlApp);
                }
                xlApp = null;
                tSheet = null;
                tWorkBook = null;
                tRange = null;
                tRange1 = null;
            }
        }

        /// <summary>
        /// Download Excel file
        /// </summary>
        /// <param name="file">File name</param>
        public virtual ActionResult Download(string file)
        {
            if (GenClass.isSessionExpire())
            {
                return RedirectToAction("Login", "Account");
            }
            // Only files whose name starts with the current login name and "_", as ExportToExcel
            // names them, are served; any other name gets 404.
            if (!System.IO.Path.GetFileName(file).StartsWith(loginRepository.getUserLoginName() + "_"))
            {
                return HttpNotFound();
            }
            // GetFileName keeps only the name part, so the path always stays inside ~/ExcelFiles.
            string filepath = System.IO.Path.Combine(Server.MapPath("~/ExcelFiles"), System.IO.Path.GetFileName(file));
            return File(filepath,
            "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", file);
        }
    }
}

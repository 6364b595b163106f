/*
 * Serves an upload-status report. The POST action stores the posted checkbox selection in session,
 * reloads the day-range and colour settings, and redirects to the GET action. The GET action then
 * acts on cmd: "go" queries the repository, "pg" pages the cached rows, "NoOfDays" filters them by
 * days since last upload, and "excel" writes a workbook and returns its file name. The actions
 * share state only through session keys: SelectedValues, Data, AllData, SelectedFiltersStr and the
 * UploadDashboardRange pair. A "go" request must run before "pg", "NoOfDays" or "excel" can find
 * rows, and Download serves the saved workbook by the returned name.
 */
using JALTELIO.Helper;
using JALTELIO.Models;
using JALTELIO.Repository;
using Microsoft.Office.Interop.Excel;
using PagedList;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.Mvc;

namespace JALTELIO.Controllers
{
    /// <summary>
    /// Every action requires an authenticated user and also checks the application session on its
    /// own, redirecting to Login when it has expired.
    /// </summary>
    [Authorize]
    public class UploadStatusController : Controller
    {
        /// <summary>
        /// The repositories and the helper controller are created once per controller instance, and
        /// MVC creates a new instance for each request.
        /// </summary>
        LoginRepository loginRepository = new LoginRepository();
        UserRepository userRepository = new UserRepository();
        CommonController commonController = new CommonController();
        /// <summary>
        /// Builds the audit-log text for the current request. Each branch that logs resets it to
        /// "View Report" or "Export to Excel" before appending to it.
        /// </summary>
        string changeDescription = string.Empty;

        /// <summary>
        /// Assigned only by the POST action, or in GET when Session["SelectedValues"] is present.
        /// The GET branches that use it check that same key first, so it is never used while null.
        /// </summary>
        CheckboxRepository checkboxRepository;

        #region Dealer list View
        /// <summary>
        /// Runs the report commands, using session to carry results between requests. With no cmd
        /// it only renders the view with a null model. On any exception it renders the same view
        /// with ViewBag.ErrorMsg set, so the Excel export's rethrown errors also end up here.
        /// </summary>
        [HttpGet]
        public ActionResult Index(int? page, string type, string t, string txtSearchNew, string fromDate, string toDate, string cmd, string didNew, int? noOfDays)
        {
            if (GenClass.isSessionExpire())
                return RedirectToAction("Login", "Account");
            // True only for a "NoOfDays" request with a non-negative day count. Convert.ToString
            // of a null int? gives an empty string, so a missing noOfDays leaves this false.
            bool isNoOfDays = false;
            if (!string.IsNullOrEmpty(cmd) && cmd.Equals("NoOfDays"))
            {
                if (!string.IsNullOrEmpty(Convert.ToString(noOfDays)) && Convert.ToInt64(noOfDays) >= 0)
                {
                    isNoOfDays = true;
                }
            }



            if (!string.IsNullOrEmpty(cmd) && cmd.Equals("NoOfDays"))
            {
                if (!string.IsNullOrEmpty(Convert.ToString(noOfDays)) && Convert.ToInt64(noOfDays) >= 0)
                {
                    isNoOfDays = true;
                }
            }
            IPagedList<Dictionary<string, object>> lstUploadStatusDataModels = null;
            try
            {
                // A non-empty type (the POST redirect sends "u") starts a fresh report. It drops
                // the selection, both cached result lists and the filter caption, then records the
                // menu type.
                if (!string.IsNullOrEmpty(type))
                {
                    Session["SelectedValues"] = null;
                    Session["Data"] = null;
                    Session["SelectedFiltersStr"] = null;
                    Session["AllData"] = null;

                    Session["MenuType"] = type;
                }

                if (!string.IsNullOrEmpty(cmd) && cmd.Equals("excel"))
                {
                    string fileName = string.Empty;
                    string reportTitle = string.Empty;
                    string criteria = string.Empty;
                    string period = string.Empty;

                    // The name starts with the login name and an underscore, which Download
                    // requires. The timestamp uses a 12-hour clock with no AM/PM marker.
                    fileName = string.Format("{0}_Upload_Status_{1}.xlsx", loginRepository.getUserLoginName(), Convert.ToString(DateTime.Now.ToString("ddMMMyyyyhhmmss")));
                    reportTitle = "Upload Status";
                    if (Session["SelectedFiltersStr"] != null)
                    {
                        criteria = (string)Session["SelectedFiltersStr"];
                    }
                    // A null noOfDays makes this lifted comparison false, so the caption gets no
                    // day clause. For example, 5 adds " ,No. of days: >=5" after the filter
                    // caption.
                    if (noOfDays >= 0)
                    {
                        criteria += " ,No. of days: >=" + noOfDays;
                    }
                    ExportToExcel(fileName, reportTitle, criteria, period);
                    // Returns only the name as plain content. The workbook itself is fetched
                    // through Download. When Session["Data"] is null, ExportToExcel writes nothing
                    // but this name is still returned.
                    return Content(fileName);
                }
                else
                {
                    if (!string.IsNullOrEmpty(cmd))
                    {
                        // Fixed page size of 14 rows. A missing page number means page 1.
                        int pagesize = 14;
                        int pageindex = 1;
                        pageindex = page.HasValue ? Convert.ToInt32(page) : 1;
                        string filterdealerids2 = string.Empty;
                        string filterfranchiseids2 = string.Empty;
                        string filterregionids2 = string.Empty;
                        bool getAllFranchise2 = false;
                        bool getAllRegion2 = false;
                        bool getAllDealer2 = false;
                        UploadStatusRepository uploadstatusrepository = new UploadStatusRepository();
                        // Works out the dealer, region and franchise id lists from the session
                        // selection. Each all-selected flag empties one list: the franchise flag
                        // empties the dealer ids, the region flag the region ids, and the dealer
                        // flag the franchise ids.
                        if (Session["SelectedValues"] != null)
                        {
                            checkboxRepository = new CheckboxRepository();
                            AllCheckModel checkSession = checkboxRepository.getNewCheckSessionModel();
                            if (!string.IsNullOrEmpty(didNew) && !string.IsNullOrEmpty(txtSearchNew))
                            {
                                checkboxRepository.getSelectedId(checkSession, out filterdealerids2, out filterregionids2, out filterfranchiseids2);
                                checkboxRepository.checkForAllSelectionNew(out getAllFranchise2, out getAllRegion2, out getAllDealer2);
                                // This exact value becomes an empty string before it is used as
                                // the franchise id filter.
                                if (didNew == "9999999999999999")
                                    didNew = "";
                                if (getAllFranchise2)
                                    filterdealerids2 = string.Empty;
                                if (getAllRegion2)
                                    filterregionids2 = string.Empty;
                                if (getAllDealer2)
                                    filterfranchiseids2 = string.Empty;
                                // When both didNew and txtSearchNew are given, the franchise id
                                // filter is always replaced by didNew, whatever the all-selected
                                // flags did just above.
                                filterfranchiseids2 = didNew;
                            }
                            else
                            {
                                checkboxRepository.getSelectedId(checkSession, out filterdealerids2, out filterregionids2, out filterfranchiseids2);
                                checkboxRepository.checkForAllSelectionNew(out getAllFranchise2, out getAllRegion2, out getAllDealer2);
                                if (getAllFranchise2)
                                    filterdealerids2 = string.Empty;
                                if (getAllRegion2)
                                    filterregionids2 = string.Empty;
                                if (getAllDealer2)
                                    filterfranchiseids2 = string.Empty;
                            }

                        }

                        // A "go" request logs the view, runs the query and caches the result
                        // twice. Data is what paging and export read, and AllData is the
                        // unfiltered base that the day filter starts from.
                        if (cmd.Equals("go"))
                        {
                            string chkfilterfranchise = string.Empty;
                            string chkfilterfranchisename = string.Empty;
                            string chkfilterregioname = string.Empty;
                            string chkfilterdealername = string.Empty;
                            string enablefilter = string.Empty;
                            changeDescription = "View Report";
                            if (!string.IsNullOrEmpty(fromDate) && !string.IsNullOrEmpty(toDate))
                            {
                                this.changeDescription = this.changeDescription + string.Format("Period : {0} to {1}", fromDate, toDate);
                            }

                            if (Session["SelectedValues"] != null)
                            {
                                // checkboxRepository was created in the earlier block under the
                                // same SelectedValues check, so it is set here.
                                AllCheckModel checkSession = checkboxRepository.getNewCheckSessionModel();
                                if (!string.IsNullOrEmpty(didNew) && !string.IsNullOrEmpty(txtSearchNew))
                                {
                                    checkboxRepository.getSelectedFiltersString(checkSession, filterdealerids2, filterregionids2, filterfranchiseids2, out enablefilter, out chkfilterfranchise);
                                    checkboxRepository.getSelectedFilter(checkSession, filterdealerids2, filterregionids2, filterfranchiseids2, out enablefilter, out chkfilterfranchisename, out chkfilterregioname, out chkfilterdealername);
                                    // With a search, the dealer caption becomes the search text
                                    // plus a trailing comma, in place of the names found from the
                                    // selection.
                                    chkfilterdealername = txtSearchNew + ",";
                                }
                                else
                                {
                                    checkboxRepository.getSelectedFiltersString(checkSession, filterdealerids2, filterregionids2, filterfranchiseids2, out enablefilter, out chkfilterfranchise);
                                    checkboxRepository.getSelectedFilter(checkSession, filterdealerids2, filterregionids2, filterfranchiseids2, out enablefilter, out chkfilterfranchisename, out chkfilterregioname, out chkfilterdealername);
                                }
                                // A non-empty selection string is swapped for a "Franchise: …
                                // Region: … Dealer: …" caption. That caption is stored as
                                // SelectedFiltersStr and becomes the criteria row of the Excel
                                // export.
                                if (!string.IsNullOrEmpty(chkfilterfranchise))
                                {
                                    chkfilterfranchise = "Franchise: " + chkfilterfranchisename + " Region: " + chkfilterregioname + " Dealer: " + chkfilterdealername;
                                    Session["SelectedFiltersStr"] = chkfilterfranchise;
                                }
                                else
                                {
                                    Session["SelectedFiltersStr"] = null;
                                }
                            }
                            else
                            {
                                Session["SelectedFiltersStr"] = null;
                            }

                            userRepository.setAuditLog("Upload-Status", changeDescription, null, null, null, null);




                            var lstsearchResult = uploadstatusrepository.GetUploadStatus(fromDate, toDate, filterdealerids2, filterregionids2, filterfranchiseids2);

                            // The three captions are kept in session, empty when no selection
                            // exists, for use outside this action.
                            Session["uploadStatusSelectedFranchise"] = chkfilterfranchisename;
                            Session["uploadStatusSelectedRegion"] = chkfilterregioname;
                            Session["uploadStatusSelectedDealer"] = chkfilterdealername;

                            if (lstsearchResult != null)
                            {
                                if (lstsearchResult.Count == 0)
                                {
                                    ViewBag.ErrorMsg = "No records found!";
                                }

                            }
                            // The "pg" branch casts the cached Data back to
                            // List<Dictionary<string, object>>, so the repository result must be
                            // stored as that type.
                            lstUploadStatusDataModels = lstsearchResult.ToPagedList(pageindex, pagesize);
                            Session["Data"] = lstsearchResult;
                            Session["AllData"] = lstsearchResult;
                        }
                        else if (cmd.Equals("pg"))
                        {
                            // Pages through whatever was cached last, either the full "go" result
                            // or the "NoOfDays" subset. No query or audit entry is made.
                            lstUploadStatusDataModels = (((List<Dictionary<string, object>>)Session["Data"]).ToPagedList(pageindex, pagesize));
                        }
                        else if (cmd.Equals("NoOfDays"))
                        {
                            // No day count means a threshold of 0, which keeps every row whose day
                            // value is numeric and non-negative.
                            if (string.IsNullOrEmpty(Convert.ToString(noOfDays)))
                            {
                                noOfDays = 0;
                            }
                            string enablefilter = string.Empty;
                            string chkfilterfranchisename = string.Empty;
                            changeDescription = "View Report";
                            if (!string.IsNullOrEmpty(fromDate) && !string.IsNullOrEmpty(toDate))
                            {
                                this.changeDescription = this.changeDescription + string.Format("Period : {0} to {1}", fromDate, toDate);
                            }
                            // Unlike "go", the plain selection string is used as the caption and
                            // is also appended to the audit text.
                            if (Session["SelectedValues"] != null)
                            {
                                AllCheckModel checkSession = checkboxRepository.getNewCheckSessionModel();
                                checkboxRepository.getSelectedFiltersString(checkSession, filterdealerids2, filterregionids2, filterfranchiseids2, out enablefilter, out chkfilterfranchisename);
                                if (!string.IsNullOrEmpty(chkfilterfranchisename))
                                {
                                    this.changeDescription = this.changeDescription + chkfilterfranchisename;
                                    Session["SelectedFiltersStr"] = chkfilterfranchisename;
                                }
                                else
                                {
                                    Session["SelectedFiltersStr"] = null;
                                }
                            }
                            else
                            {
                                Session["SelectedFiltersStr"] = null;
                            }
                            if (isNoOfDays)
                            {
                                this.changeDescription = this.changeDescription + ",No. of days: >=" + noOfDays;
                            }

                            userRepository.setAuditLog("Upload-Status", changeDescription, null, null, null, null);

                            // Filters AllData rather than Data, so successive day filters each
                            // start from the full "go" result and do not narrow one another.
                            var allData = (List<Dictionary<string, object>>)Session["AllData"];
                            List<Dictionary<string, object>> lstsearchResult = new List<Dictionary<string, object>>();
                            foreach (var item in allData ?? new List<Dictionary<string, object>>())
                            {
                                // Short-circuiting means Convert.ToInt64 runs only on non-null,
                                // non-"NA" values. Any other non-numeric text throws and is
                                // reported by the catch below. For example, with noOfDays 5, rows
                                // with 3, 10 and "NA" keep only the row with 10. A row is added
                                // once for each matching column that qualifies.
                                foreach (KeyValuePair<string, object> prop in item.Where(m => (m.Key.Contains("Days Since Last Upload")) && (m.Value != null) && (!m.Value.Equals("NA")) && ((Convert.ToInt64(m.Value) >= noOfDays))))
                                {
                                    if (prop.Key.Contains("Days Since Last Upload"))
                                    {
                                        lstsearchResult.Add(item);
                                    }
                                }
                            }

                            // "No records found!" is set only when the cached base list is empty,
                            // not when the day filter leaves no rows.
                            if (allData != null)
                            {
                                if (allData.Count == 0)
                                {
                                    ViewBag.ErrorMsg = "No records found!";
                                }
                            }
                            lstUploadStatusDataModels = lstsearchResult.ToPagedList(pageindex, pagesize);
                            // Data now holds the filtered subset, so later "pg" and "excel"
                            // requests work on it. AllData keeps the full list.
                            Session["Data"] = lstsearchResult;
                        }
                    }
                    return View(lstUploadStatusDataModels);
                }
            }
            catch (Exception ex)
            {
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                GenClass.WriteToLog("UploadStatusController(): Index - Get " + ex.Message);
            }
            return View(lstUploadStatusDataModels);
        }
        /// <summary>
        /// Stores the posted checkbox form in session and reloads the colour settings, then
        /// redirects to the GET action with the same search, date, command and day values.
        /// </summary>
        [HttpPost]
        public ActionResult Index(FormCollection form, string txtSearchNew, string fromDate, string toDate, string cmd, string didNew, string noOfDays)
        {
            try
            {
                if (GenClass.isSessionExpire())
                    return RedirectToAction("Login", "Account");
                checkboxRepository = new CheckboxRepository();
                Session["SelectedValues"] = checkboxRepository.setFormValue(form);
                UploadStatusRepository uploadstatusRepository = new UploadStatusRepository();

                // Both keys are cleared first, so the check below always passes and the range and
                // colour settings are fetched again on every POST.
                Session["UploadDashboardRangeColor"] = null;
                Session["UploadDashboardRange"] = null;
                if (Session["UploadDashboardRange"] == null && Session["UploadDashboardRangeColor"] == null)
                {
                    var lstColorCodes = uploadstatusRepository.GetUploadStatusColourcodes();
                    if (lstColorCodes != null && lstColorCodes.Count > 0)
                    {
                        // Both values are comma-separated lists, such as "7,15" and three colour
                        // codes. The exports split them and match them by position.
                        Session["UploadDashboardRange"] = Convert.ToString(lstColorCodes["UploadDashboardRange"]);
                        Session["UploadDashboardRangeColor"] = Convert.ToString(lstColorCodes["UploadDashboardRangeColor"]);
                    }
                }
            }
            catch (Exception ex)
            {
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                GenClass.WriteToLog("UploadStatusController(): Index - Post " + ex.Message);
            }

            // The type value "u" makes the GET action reset the report session keys before it
            // handles cmd. The string noOfDays is bound to int? on the redirected request.
            return RedirectToAction("Index", new
            {
                type = "u",
                txtSearchNew = txtSearchNew,
                fromDate = fromDate,
                toDate = toDate,
                cmd = cmd,
                didNew = didNew,
                noOfDays = noOfDays,
            });
        }
        #endregion

        #region Excel Export
        /// <summary>
        /// Serves a workbook written by ExportToExcel. The requested name must start with the
        /// current login name and an underscore, and must resolve inside ~/ExcelFiles. Anything
        /// else gets 404.
        /// </summary>
        [HttpGet]
        public virtual ActionResult Download(string file)
        {
            if (GenClass.isSessionExpire())
            {
                return RedirectToAction("Login", "Account");
            }
            // Only the file-name part is checked for the prefix. The full string, including any
            // folder parts, is checked against the base folder next.
            if (!Path.GetFileName(file).StartsWith(loginRepository.getUserLoginName() + "_"))
            {
                return HttpNotFound();
            }
            string baseFolder = Path.GetFullPath(Server.MapPath("~/ExcelFiles"));
            string fullPath = Path.GetFullPath(Path.Combine(baseFolder, file));
            // Adding the separator stops a sibling folder that shares the name's start, such as
            // "ExcelFilesOld", from passing the prefix test.
            string basePrefix = baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseFolder : baseFolder + Path.DirectorySeparatorChar;
            if (!fullPath.StartsWith(basePrefix, StringComparison.OrdinalIgnoreCase))
            {
                return HttpNotFound();
            }
            return File(fullPath, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", file);
        }
        /// <summary>
        /// Builds an .xlsx through Excel automation from Session["Data"] and saves it under
        /// ~/ExcelFiles. The sheet holds title, criteria and period rows, a legend, one or two
        /// header rows, the data block, and day-column colouring. Nothing is written when Data is
        /// null. Any error is logged, Excel is asked to quit, and the exception is rethrown to the
        /// caller.
        /// </summary>
        public void ExportToExcel(string fileName, string reportTitle, string criteria, string period)
        {
            Microsoft.Office.Interop.Excel.Application excel = null;
            Microsoft.Office.Interop.Excel.Worksheet worksheet;
            Workbook workbook;
            Range _excelCellout, _excelCellin;
            try
            {
                if (Session["Data"] != null)
                {
                    changeDescription = "Export to Excel";
                    userRepository.setAuditLog("Upload-Status", changeDescription, null, null, null, null);
                    Color newRowColor;
                    // GetFileName keeps only the last path part, so the workbook is always saved
                    // directly in ~/ExcelFiles.
                    string path = System.IO.Path.Combine(Server.MapPath("~/ExcelFiles"), System.IO.Path.GetFileName(fileName));
                    List<Dictionary<string, object>> lstGetUploadStatusDatas = (List<Dictionary<string, object>>)Session["Data"];
                    // Column order comes from the first row's keys. An empty Data list makes
                    // FirstOrDefault return null, and the Keys access then throws before Excel is
                    // started.
                    List<string> strColumns = new List<string>(lstGetUploadStatusDatas.FirstOrDefault().Keys);

                    // Removes the first {…} span from each display name, so "Days Since Last
                    // Upload{1}" becomes "Days Since Last Upload". Only this copied list changes;
                    // the row dictionaries keep their original keys.
                    for (int i = 0; i < strColumns.Count; i++)
                    {
                        if (strColumns[i].Contains("{") && strColumns[i].Contains("}"))
                        {
                            int braceStart = strColumns[i].IndexOf('{');
                            strColumns[i] = strColumns[i].Remove(braceStart, strColumns[i].IndexOf('}') - braceStart + 1);
                        }
                    }
                    excel = new Microsoft.Office.Interop.Excel.Application();
                    // Stops Excel from raising prompts, such as the overwrite confirmation, which
                    // would otherwise block SaveAs on the server.
                    excel.DisplayAlerts = false;
                    workbook = excel.Workbooks.Add(Type.Missing);
                    worksheet = (Worksheet)workbook.ActiveSheet;
                    // Holds the last used sheet row, counted from 1 as Excel does. Each optional
                    // caption adds one row, merged across as many columns as the data has.
                    int firstRowIndex = 0;
                    if (!string.IsNullOrEmpty(reportTitle))
                    {
                        firstRowIndex++;
                        worksheet.Name = reportTitle;
                        worksheet.Range[worksheet.Cells[firstRowIndex, 1], worksheet.Cells[firstRowIndex, strColumns.Count]].Merge();
                        worksheet.Cells[firstRowIndex, 1] = reportTitle;
                    }
                    if (!string.IsNullOrEmpty(criteria))
                    {
                        firstRowIndex++;
                        worksheet.Range[worksheet.Cells[firstRowIndex, 1], worksheet.Cells[firstRowIndex, strColumns.Count]].Merge();
                        worksheet.Cells[firstRowIndex, 1] = criteria;
                    }
                    if (!string.IsNullOrEmpty(period))
                    {
                        firstRowIndex++;
                        worksheet.Range[worksheet.Cells[firstRowIndex, 1], worksheet.Cells[firstRowIndex, strColumns.Count]].Merge();
                        worksheet.Cells[firstRowIndex, 1] = period;
                    }

                    List<string> lstDayRanages = new List<string>();
                    List<string> lstColors = new List<string>();
                    string color = string.Empty;

                    if (Session["UploadDashboardRange"] != null && Session["UploadDashboardRangeColor"] != null)
                    {
                        // Entries are matched by position: range k is the upper bound for colour
                        // k, and the last colour covers everything above the last range.
                        lstDayRanages = (Convert.ToString(Session["UploadDashboardRange"])).Split(',').ToList();
                        lstColors = (Convert.ToString(Session["UploadDashboardRangeColor"])).Split(',').ToList();
                    }


                    // Leaves one blank row after the captions, then writes the "Calculations:" and
                    // "Legends" headings in columns 1 and 3.
                    firstRowIndex = firstRowIndex + 2;
                    worksheet.Cells[firstRowIndex, 1] = "Calculations:";
                    worksheet.Cells[firstRowIndex, 1].Font.Bold = true;
                    worksheet.Cells[firstRowIndex, 3] = "Legends";
                    worksheet.Cells[firstRowIndex, 3].Font.Bold = true;
                    firstRowIndex++;

                    // Writes one legend row per colour, and only when there are at least two
                    // colours. With ranges "7,15" and three colours, the rows read "<= 7", ">=8 to
                    // <= 15" and "> 15". A middle row i reads range i, so the range list needs at
                    // least one fewer entry than the colour list.
                    if (lstColors != null && lstColors.Count > 1)
                    {
                        for (int i = 0; i < lstColors.Count; i++)
                        {
                            if (i == 0)
                            {
                                newRowColor = ColorTranslator.FromHtml(lstColors[0]);
                                worksheet.Cells[firstRowIndex, 1] = "TimeLines:";
                                worksheet.Cells[firstRowIndex, 1].Font.Bold = true;
                                worksheet.Cells[firstRowIndex, 2] = "Current date - Last upload date";
                                worksheet.Cells[firstRowIndex, 3].Interior.Color = newRowColor;
                                worksheet.Cells[firstRowIndex, 4] = "<= " + lstDayRanages[0];
                                Range currentFind = worksheet.Cells[firstRowIndex, 3];
                                currentFind.Borders.LineStyle = XlLineStyle.xlContinuous;
                                currentFind.Borders.Weight = 2d;
                                firstRowIndex++;
                            }
                            else if (i == lstColors.Count - 1)
                            {
                                newRowColor = ColorTranslator.FromHtml(lstColors[lstColors.Count - 1]);
                                worksheet.Cells[firstRowIndex, 3].Interior.Color = newRowColor;
                                worksheet.Cells[firstRowIndex, 4] = "> " + Convert.ToInt32(lstDayRanages[lstDayRanages.Count - 1]);
                                Range currentFind = worksheet.Cells[firstRowIndex, 3];
                                currentFind.Borders.LineStyle = XlLineStyle.xlContinuous;
                                currentFind.Borders.Weight = 2d;
                                firstRowIndex++;
                            }
                            else if (i > 0 && i < lstColors.Count - 1)
                            {
                                newRowColor = ColorTranslator.FromHtml(lstColors[i]);
                                worksheet.Cells[firstRowIndex, 1] = "Compliteness:";
                                worksheet.Cells[firstRowIndex, 1].Font.Bold = true;
                                worksheet.Cells[firstRowIndex, 2] = "Current date - Last invoice date";
                                worksheet.Cells[firstRowIndex, 3].Interior.Color = newRowColor;
                                worksheet.Cells[firstRowIndex, 4] = ">=" + (Convert.ToInt32(lstDayRanages[i - 1]) + 1) + " to <= " + lstDayRanages[i];
                                Range currentFind = worksheet.Cells[firstRowIndex, 3];
                                currentFind.Borders.LineStyle = XlLineStyle.xlContinuous;
                                currentFind.Borders.Weight = 2d;
                                firstRowIndex++;
                            }
                        }
                    }
                    // Sets isFranchise when two adjacent column names share the part before the
                    // first underscore, for example "Jan_Sales" followed by "Jan_Count". Once set,
                    // it stays true for the rest of the loop.
                    string prevIndex = string.Empty;
                    bool isFranchise = false;
                    foreach (var item in strColumns)
                    {
                        if (item.Contains("_"))
                        {
                            List<string> s = new List<string>(item.Split('_'));
                            if (!string.IsNullOrEmpty(prevIndex))
                            {
                                if (prevIndex.Equals(s[0]))
                                {
                                    isFranchise = true;
                                }
                                else
                                {
                                    prevIndex = string.Empty;
                                }
                            }
                            prevIndex = s[0];
                        }
                        else
                        {
                            prevIndex = string.Empty;
                        }
                    }

                    // Maps each group prefix to its number of sub-columns, and each plain column
                    // to 0. The layout depends on the entries being read back in the order they
                    // were added. subHeading and newRows hold each sub-column's suffix and its
                    // 1-based column.
                    Dictionary<string, int> dicTest = new Dictionary<string, int>();
                    List<string> subHeading = new List<string>();
                    List<int> newRows = new List<int>();
                    int colIndex = 0;
                    if (isFranchise)
                    {
                        foreach (var item in strColumns)
                        {
                            colIndex++;
                            if (item.Contains("_"))
                            {
                                List<string> s = new List<string>(item.Split('_'));
                                string firstValue = string.Empty;
                                string secondValue = string.Empty;
                                firstValue = s[0];
                                secondValue = s[1];
                                if (!dicTest.Keys.Contains(firstValue))
                                {
                                    dicTest.Add(firstValue, 1);
                                }
                                else
                                {
                                    dicTest[firstValue] += 1;
                                }
                                subHeading.Add(secondValue);
                                newRows.Add(colIndex);
                            }
                            else
                            {
                                // A plain column name that repeats, or that matches a prefix
                                // already added, makes Add throw.
                                dicTest.Add(item, 0);
                            }
                        }
                        // Writes the group header row, where s2 is a span's first column and s1
                        // its last. For Dealer, Jan_A, Jan_B, Region the spans are 1–1, 2–3
                        // (merged "Jan") and 4–4. This assumes all columns of one prefix are
                        // adjacent.
                        firstRowIndex++;
                        int s1 = 0;
                        int s2 = 1;
                        foreach (KeyValuePair<string, int> entry in dicTest)
                        {
                            s2 = s1 + 1;
                            var incrValue = entry.Value;
                            if (incrValue.ToString().Equals("0"))
                            {
                                s1 = s1 + 1;
                            }
                            else
                            {
                                s1 = s1 + (Convert.ToInt16(entry.Value));
                            }
                            worksheet.Cells[firstRowIndex, s1] = entry.Key.ToString();
                            worksheet.Cells[firstRowIndex, s1].Font.Bold = true;
                            worksheet.Range[worksheet.Cells[firstRowIndex, s2], worksheet.Cells[firstRowIndex, s1]].Merge();
                            worksheet.Range[worksheet.Cells[firstRowIndex, s2], worksheet.Cells[firstRowIndex, s1]].HorizontalAlignment = XlHAlign.xlHAlignCenter;
                            Borders border = worksheet.Range[worksheet.Cells[firstRowIndex, s2], worksheet.Cells[firstRowIndex, s1]].Borders;
                            border.LineStyle = XlLineStyle.xlContinuous;
                            border.Weight = 2d;
                        }
                        firstRowIndex++;
                        s1 = 0;

                        // Writes the suffixes on the second header row, each in the column
                        // recorded for it in newRows.
                        foreach (int i in newRows)
                        {
                            worksheet.Cells[firstRowIndex, i] = subHeading[s1];
                            worksheet.Cells[firstRowIndex, i].HorizontalAlignment = XlHAlign.xlHAlignCenter;
                            worksheet.Cells[firstRowIndex, i].Font.Bold = true;
                            Borders border = worksheet.Range[worksheet.Cells[firstRowIndex, i], worksheet.Cells[firstRowIndex, i]].Borders;
                            border.LineStyle = XlLineStyle.xlContinuous;
                            border.Weight = 2d;
                            s1++;
                        }
                        s1 = 0;

                        // Merges each plain column's cell across both header rows, so it lines up
                        // with the two-row group headings.
                        foreach (KeyValuePair<string, int> entry in dicTest)
                        {
                            var incrValue = entry.Value;
                            if (incrValue.ToString().Equals("0"))
                            {
                                s1 = s1 + 1;
                                _excelCellout = worksheet.Range[worksheet.Cells[firstRowIndex - 1, s1], worksheet.Cells[firstRowIndex, s1]];
                                _excelCellout.Merge(Type.Missing);
                                Borders out1 = _excelCellout.Borders;
                                out1.LineStyle = XlLineStyle.xlContinuous;
                                out1.Weight = 2d;
                                _excelCellout.VerticalAlignment = XlVAlign.xlVAlignCenter;
                            }
                            else
                            {
                                s1 = s1 + (Convert.ToInt16(entry.Value));

                            }
                        }
                    }
                    else
                    {
                        // Without grouped columns, a single header row holds the cleaned names.
                        for (int i = 0; i < strColumns.Count; i++)
                        {
                            if (i == 0)
                            {
                                firstRowIndex++;
                            }
                            worksheet.Cells[firstRowIndex, i + 1] = strColumns[i];
                            worksheet.Cells[firstRowIndex, i + 1].VerticalAlignment = XlVAlign.xlVAlignCenter;
                            Borders border = worksheet.Range[worksheet.Cells[firstRowIndex, i + 1], worksheet.Cells[firstRowIndex, i + 1]].Borders;
                            border.LineStyle = XlLineStyle.xlContinuous;
                            border.Weight = 2d;
                        }
                    }
                    // Freezes the top ten rows whatever the actual number of caption, legend and
                    // header rows.
                    worksheet.Application.ActiveWindow.SplitRow = 10;
                    worksheet.Application.ActiveWindow.FreezePanes = true;

                    firstRowIndex++;
                    // Builds the data block in memory so it can be written with one set_Value
                    // call. Column positions follow each row's key order, which is assumed to
                    // match the first row's. Null or empty values leave the cell empty.
                    object[,] objData = new object[lstGetUploadStatusDatas.Count, strColumns.Count];
                    int i1 = 0;
                    int i2 = 0;
                    string stringColumnToExport;
                    foreach (var item in lstGetUploadStatusDatas)
                    {
                        i2 = 0;
                        foreach (KeyValuePair<string, object> prop in item)
                        {
                            if (!string.IsNullOrEmpty(Convert.ToString(prop.Value)))
                            {
                                stringColumnToExport = prop.Value.ToString();
                                // Supervisor values are title-cased, for example "NORTH ZONE"
                                // becomes "North Zone".
                                if (prop.Key.ToLower() == "supervisor" && !string.IsNullOrEmpty(stringColumnToExport))
                                {
                                    stringColumnToExport = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(stringColumnToExport.ToLower());
                                }
                                // Text that IsNumber accepts is stored as a number so Excel treats
                                // it as one. One dot gives a decimal, no dot gives Int64, and more
                                // dots, as in "1.2.3", keep it as text.
                                var dotCount = stringColumnToExport.Split('.').Length - 1;
                                if (commonController.IsNumber(stringColumnToExport))
                                {
                                    if (stringColumnToExport.Contains("."))
                                    {
                                        if (dotCount == 1)
                                        {
                                            objData[i1, i2] = Convert.ToDecimal(stringColumnToExport);
                                        }
                                        else
                                        {
                                            objData[i1, i2] = stringColumnToExport;
                                        }
                                    }
                                    else
                                    {
                                        objData[i1, i2] = Convert.ToInt64(stringColumnToExport);
                                    }
                                }
                                else
                                {
                                    objData[i1, i2] = stringColumnToExport;
                                }
                            }
                            i2++;
                        }
                        i1++;
                    }
                    _excelCellout = ((Microsoft.Office.Interop.Excel.Range)worksheet.Cells[firstRowIndex, 1]);
                    // The target range runs from the first data row to row firstRowIndex +
                    // rowCount − 1 and across all columns, matching the array size exactly.
                    _excelCellin = ((Microsoft.Office.Interop.Excel.Range)worksheet.Cells[(firstRowIndex + lstGetUploadStatusDatas.Count - 1), strColumns.Count]);
                    worksheet.Range[_excelCellout, _excelCellin].set_Value(Type.Missing, objData);
                    worksheet.Range[_excelCellout, _excelCellin].EntireColumn.AutoFit();
                    // Colours day cells only when there is at least one more colour than range.
                    // firstRowIndex and iColumnIndex step with each row and key, so they point at
                    // the cell that value was written to.
                    if (lstDayRanages != null && lstDayRanages.Count > 0 && lstColors != null && lstColors.Count > 0
                        && lstColors.Count >= lstDayRanages.Count + 1)
                    {
                        foreach (var item in lstGetUploadStatusDatas)
                        {
                            int iColumnIndex = 1;
                            foreach (KeyValuePair<string, object> prop in item)
                            {
                                if (prop.Key.Contains("Days Since Last Upload") || prop.Key.Contains("Days Since Last Invoice"))
                                {
                                    color = string.Empty;
                                    // "NA" always gets the last colour, the same as the highest
                                    // band.
                                    if (prop.Value.Equals("NA"))
                                    {
                                        color = lstColors[lstColors.Count - 1];
                                    }
                                    else
                                    {
                                        long value = Convert.ToInt64(prop.Value);
                                        // With one range, a value above it gets colour 1 and any
                                        // other value colour 0. Otherwise the bands must be
                                        // ascending. With ranges 7,15,30, a value of 20 misses
                                        // every test at i=0 and then matches 15<20<=30 at i=1,
                                        // giving colour 2. 3 gives colour 0 and 40 the last
                                        // colour.
                                        for (int i = 0; i < lstDayRanages.Count; i++)
                                        {
                                            if (lstDayRanages.Count == 1)
                                            {
                                                if (value > Convert.ToInt32(lstDayRanages[0]))
                                                {
                                                    color = lstColors[1];
                                                    break;
                                                }
                                                else
                                                {
                                                    color = lstColors[0];
                                                    break;
                                                }
                                            }

                                            if (Convert.ToInt32(lstDayRanages.ElementAt(i)) < value && Convert.ToInt32(lstDayRanages.ElementAt(i + 1)) >= value)
                                            {
                                                color = lstColors[i + 1];
                                                break;
                                            }
                                            else if (value <= Convert.ToInt32(lstDayRanages[0]))
                                            {
                                                color = lstColors[0];
                                                break;
                                            }
                                            else if (value > Convert.ToInt32(lstDayRanages[lstDayRanages.Count - 1]))
                                            {
                                                color = lstColors[lstColors.Count - 1];
                                                break;
                                            }
                                        }
                                    }
                                    if (!string.IsNullOrEmpty(color))
                                    {
                                        Color newRowColors = ColorTranslator.FromHtml(color);
                                        worksheet.Cells[firstRowIndex, iColumnIndex].Interior.Color = newRowColors;
                                        worksheet.Cells[firstRowIndex, iColumnIndex].BorderAround(XlLineStyle.xlContinuous, 2d, Type.Missing, Type.Missing);
                                    }
                                }
                                iColumnIndex++;
                            }
                            firstRowIndex++;
                        }
                    }
                    // Saves to the sanitised path built above, which Download later resolves from
                    // the same folder.
                    workbook.SaveAs(string.Format("{0}", path), Type.Missing, Type.Missing,
                      Type.Missing, Type.Missing, Type.Missing,
                      XlSaveAsAccessMode.xlNoChange, Type.Missing,
                      Type.Missing, Type.Missing, Type.Missing, Type.Missing);

                    workbook.Close(Type.Missing, Type.Missing, Type.Missing);
                    excel.Quit();
                }
            }
            catch (Exception ex)
            {
                GenClass.WriteToLog("UploadStatusController(): ExportToExcel() :  " + ex.Message);
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                // Asks the started Excel instance to exit so a failed export does not leave it
                // running, then rethrows so Index shows the message.
                if (excel != null)
                {
                    excel.Quit();
                }
                throw ex;
            }
            finally
            {
                excel = null;
                worksheet = null;
                workbook = null;
                _excelCellout = null;
                _excelCellin = null;
            }
        }
        /// <summary>
        /// Returns a file from ~/ExcelFiles chosen by the last part of path, offered to the browser
        /// under fileName.
        /// </summary>
        public FilePathResult GetFileFromDisk(string fileName, string path)
        {
            try
            {
                return File(Path.Combine(Server.MapPath("~/ExcelFiles"), Path.GetFileName(path)), "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", fileName);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Another export path. It streams Session["Data"] as an HTML table with an Excel content
        /// type straight into the response, then ends the response. The DataTable conversion
        /// supplies the column names and the non-empty check. The row cells are written from the
        /// session dictionaries.
        /// </summary>
        public void ExportToExcell()
        {
            try
            {
                System.Data.DataTable dtmptbl = new System.Data.DataTable();
                dtmptbl = DataClass.CreateDictionaryToTable((List<Dictionary<string, object>>)Session["Data"]);
                if (dtmptbl != null && dtmptbl.Rows.Count > 0)
                {
                    List<string> lstDayRanages = new List<string>();
                    List<string> lstColors = new List<string>();
                    if (Session["UploadDashboardRange"] != null && Session["UploadDashboardRangeColor"] != null)
                    {
                        lstDayRanages = (Convert.ToString(Session["UploadDashboardRange"])).Split(',').ToList();
                        lstColors = (Convert.ToString(Session["UploadDashboardRangeColor"])).Split(',').ToList();
                    }
                    string fileName = "UploadStatus_";
                    DateTime d = DateTime.Now;
                    fileName = fileName + d.ToString("ddMMMyyyy_hh:mm:sstt") + ".xls";
                    HttpContext.Response.Clear();
                    HttpContext.Response.ClearContent();
                    HttpContext.Response.ClearHeaders();
                    HttpContext.Response.Buffer = true;
                    HttpContext.Response.ContentType = "application/ms-excel";
                    HttpContext.Response.Write("<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.0 Transitional//EN\">");
                    HttpContext.Response.AddHeader("Content-Disposition", "attachment;filename=" + fileName);
                    HttpContext.Response.Charset = "utf-8";
                    HttpContext.Response.ContentEncoding = Encoding.GetEncoding("windows-1250");
                    HttpContext.Response.Write("<font style='font-size:10.0pt; font-family:Calibri;'>");
                    HttpContext.Response.Write("<BR><BR><BR>");
                    HttpContext.Response.Write("<Table border='1' bgColor='#ffffff' " +
                      "borderColor='#000000' cellSpacing='0' cellPadding='0' " +
                      "style='font-size:10.0pt; font-family:Calibri; background:white;'>");
                    //Generating Headers
                    Dictionary<string, int> dicTest = new Dictionary<string, int>();
                    List<string> subHeading = new List<string>();
                    foreach (var item in dtmptbl.Columns)
                    {
                        var strColumn = item.ToString();
                        if (strColumn.Contains("_"))
                        {
                            List<string> s = new List<string>(strColumn.Split('_'));
                            string firstValue = string.Empty;
                            string secondValue = string.Empty;
                            firstValue = s[0];
                            secondValue = s[1];
                            if (!dicTest.Keys.Contains(firstValue))
                            {
                                dicTest.Add(firstValue, 1);
                            }
                            else
                            {
                                dicTest[firstValue] += 1;
                            }
                            subHeading.Add(secondValue);
                        }
                        else
                        {
                            dicTest.Add(strColumn, 0);
                        }
                    }
                    string strTableHeading = string.Empty;
                    strTableHeading += "<thead>";
                    strTableHeading += "<tr>";
                    foreach (KeyValuePair<string, int> header in dicTest)
                    {
                        if (header.Value == 0)
                        {
                            strTableHeading += string.Format("<th rowspan='2'>{0}</th>", (header.Key));
                        }
                        else if (header.Value > 1)
                        {
                            strTableHeading += string.Format("<th colspan='{0}'>{1}</th>", (header.Value), (header.Key));
                        }
                        else if (header.Value == 1)
                        {
                            strTableHeading += string.Format("<th>{0}</th>", (header.Key));
                        }
                    }
                    strTableHeading += "</tr>";
                    strTableHeading += "<tr>";
                    foreach (string value in subHeading)
                    {
                        strTableHeading += string.Format("<th>{0}</th>", (value));
                    }
                    strTableHeading += "</tr>";
                    strTableHeading += "</thead>";
                    HttpContext.Response.Write(strTableHeading);
                    string strTableRowData = string.Empty;
                    // rowmerge and rowmerge1 count the rows for each dealer code and each dealer
                    // name. The matching …cur dictionaries mark whether that code's or name's cell
                    // has been written yet.
                    Dictionary<string, int> rowmerge = new Dictionary<string, int>();
                    Dictionary<string, int> rowmerge1 = new Dictionary<string, int>();
                    Dictionary<string, int> rowmergecur = new Dictionary<string, int>();
                    Dictionary<string, int> rowmergecur1 = new Dictionary<string, int>();
                    //Generating Rows
                    int i = 0;
                    string dealercode = string.Empty;
                    string dealername = string.Empty;
                    // This first pass only counts. For example, three rows for one code give that
                    // code rowspan 3.
                    foreach (Dictionary<string, object> dic in (List<Dictionary<string, object>>)Session["Data"])
                    {
                        dealercode = string.Empty;
                        dealername = string.Empty;
                        foreach (KeyValuePair<string, object> prop in dic)
                        {
                            if (prop.Key.Contains("Dealer_Code"))
                            {
                                dealercode = Convert.ToString(prop.Value);
                            }
                            if (prop.Key.Contains("Dealer_Name"))
                            {
                                dealername = Convert.ToString(prop.Value);
                            }
                        }
                        if (!string.IsNullOrEmpty(dealercode))
                        {
                            if (!rowmerge.Keys.Contains(dealercode))
                            {
                                rowmerge.Add(dealercode, 1);
                                rowmergecur.Add(dealercode, 0);
                            }
                            else
                            {
                                rowmerge[dealercode] += 1;
                            }
                        }
                        if (!string.IsNullOrEmpty(dealername))
                        {
                            if (!rowmerge1.Keys.Contains(dealername))
                            {
                                rowmerge1.Add(dealername, 1);
                                rowmergecur1.Add(dealername, 0);
                            }
                            else
                            {
                                rowmerge1[dealername] += 1;
                            }
                        }
                        i++;
                    }
                    // Only the first row for each code or name writes its cell, with a rowspan
                    // equal to its count, and later rows leave it out. This assumes rows for the
                    // same dealer are consecutive.
                    foreach (Dictionary<string, object> dic in (List<Dictionary<string, object>>)Session["Data"])
                    {
                        strTableRowData = "<TR>";
                        foreach (KeyValuePair<string, object> prop in dic)
                        {
                            if (prop.Key.Contains("Dealer_Code"))
                            {
                                if (rowmergecur[Convert.ToString(prop.Value)].Equals((Int16)Convert.ToInt16(0)))
                                {
                                    strTableRowData += string.Format("<td rowspan='{0}'>{1}</td>", rowmerge[Convert.ToString(prop.Value)], prop.Value);
                                    rowmergecur[Convert.ToString(prop.Value)] = 1;
                                }
                            }
                            else if (prop.Key.Contains("Dealer_Name"))
                            {
                                if (rowmergecur1[Convert.ToString(prop.Value)].Equals((Int16)Convert.ToInt16(0)))
                                {
                                    strTableRowData += string.Format("<td rowspan='{0}'>{1}</td>", rowmerge1[Convert.ToString(prop.Value)], prop.Value);
                                    rowmergecur1[Convert.ToString(prop.Value)] = 1;
                                }
                            }
                            else
                            {
                                string color = string.Empty;
                                if (prop.Key.Contains("Days Since Last Upload") || prop.Key.Contains("Days Since Last Invoice"))
                                {
                                    // Day cells are coloured only with exactly two ranges and
                                    // three colours. With ranges 7,15, a value of 5 gets colour 0,
                                    // 10 gets colour 1 and 20 gets colour 2. A value of 0 or less
                                    // gets an empty bgcolor, and text such as "NA" makes
                                    // Convert.ToInt16 throw.
                                    if (lstDayRanages != null && lstDayRanages.Count == 2 && lstColors != null && lstColors.Count == 3)
                                    {
                                        if (Convert.ToInt16(prop.Value) > 0 && Convert.ToInt16(prop.Value) <= Convert.ToInt16(lstDayRanages[0]))
                                        {
                                            color = lstColors[0];
                                        }
                                        else if (Convert.ToInt16(prop.Value) > Convert.ToInt16(lstDayRanages[0]) && Convert.ToInt16(prop.Value) <= Convert.ToInt16(lstDayRanages[1]))
                                        {
                                            color = lstColors[1];
                                        }
                                        else if (Convert.ToInt16(prop.Value) > Convert.ToInt16(lstDayRanages[1]) && Convert.ToInt16(prop.Value) > Convert.ToInt16(lstDayRanages[1]))
                                        {
                                            color = lstColors[2];
                                        }
                                    }
                                    strTableRowData += string.Format("<td bgcolor='{0}'>{1}</td>", color, prop.Value);
                                }
                                else
                                {
                                    strTableRowData += string.Format("<td>{0}</td>", prop.Value);
                                }
                            }
                        }
                        strTableRowData += "</Tr>";
                        HttpContext.Response.Write(strTableRowData);
                    }
                    HttpContext.Response.Write("</Table>");
                    HttpContext.Response.Write("</font>");
                    HttpContext.Response.Flush();
                    // Ends the response after flushing, so nothing else is written to the
                    // downloaded file.
                    HttpContext.Response.End();
                }
            }
            catch (Exception ex)
            {
                GenClass.WriteToLog("DealerController(): ExportToExcel() :  " + ex.Message);
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                throw;
            }
        }
        /// <summary>
        /// Converts a 1-based column number to Excel letters in bijective base 26. For 28:
        /// mod=27%26=1 gives "B" and div becomes 1, then mod=0 gives "A", so the result is "AB".
        /// Zero or a negative number gives an empty string.
        /// </summary>
        protected static string ColumnIndexToColumnLetter(int colIndex)
        {
            int div = colIndex;
            string colLetter = String.Empty;
            int mod = 0;

            while (div > 0)
            {
                mod = (div - 1) % 26;
                colLetter = (char)(65 + mod) + colLetter;
                div = (int)((div - mod) / 26);
            }
            return colLetter;
        }
        #endregion
    }
}

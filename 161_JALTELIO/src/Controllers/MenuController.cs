/*
 * Builds a per-user menu from access-rights tables, shows a paged dealer-info report, and exports
 * report data to Excel workbooks on the server. Menus runs one query for the user's selected
 * controls and a second for the dealer-info right, caches both in session, and maps the rows to
 * menu models. DealerAutoComplete parses the posted dealer ids and names and resolves the selected
 * names. It loads rows through GetDealerInfo, which also caches a second result set for unmapped
 * dealers. It keeps those rows in session, so later page requests, back navigation and Excel
 * export reuse them without querying again. Both export methods drive Excel through COM interop,
 * save into the ExcelFiles folder, and hand back the file name, which the Download action then
 * serves from that folder.
 */
using JALTELIO.Helper;
using JALTELIO.Models;
using JALTELIO.Repository;
using PagedList;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Web;
using System.Web.Mvc;
using Excel = Microsoft.Office.Interop.Excel;

namespace JALTELIO.Controllers
{
    /// <summary>
    /// Every action needs an authenticated user except DealerAutoComplete, which is marked
    /// AllowAnonymous and checks session expiry itself instead.
    /// </summary>
    [Authorize]
    public class MenuController : Controller
    {
        UserRepository userRepository = new UserRepository();
        LoginRepository loginRepository = new LoginRepository();
        /// <summary>
        /// Shared by connection(), Menus and GetDealerInfo; each call to connection() replaces it
        /// with a new connection that is not yet open.
        /// </summary>
        SqlConnection con;
        CommonController commonController = new CommonController();
        /// <summary>
        /// Used by DealerAutoComplete for its audit text; ExportToExcel declares a local of the
        /// same name that hides this field.
        /// </summary>
        string changeDescription = "";

        #region ConnectionStatement

        /// <summary>
        /// Reads the "ConString" entry and stores a new SqlConnection in con; callers must open and
        /// close it. A missing entry makes the indexer return null, so ToString throws and the
        /// exception is rethrown.
        /// </summary>
        private void connection()
        {
            try
            {
                string constr = ConfigurationManager.ConnectionStrings["ConString"].ToString();
                con = new SqlConnection(constr);
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        #endregion

        //
        // GET: /Menu/
        public ActionResult Index()
        {
            string Title = TempData["Title"].ToString();

            return View();
        }

        /// <summary>
        /// Returns the menu view for the current user, or redirects to login when the session has
        /// expired. The query results and a dealer-info flag are stored in session for other
        /// requests.
        /// </summary>
        public ActionResult Menus()
        {
            string userType = (string)Session["UserType"];
            string UserName = SessionManager.ID;
            bool isDealerinfo = false;

            MenuList objMenuList = new MenuList();
            DataSet ds = new DataSet();

            if (GenClass.isSessionExpire())
            {
                return RedirectToAction("Login", "Account");
            }

            connection();

            // Joins controls to the user's access rows, keeps only Selected rows, and leaves out
            // 'Dealer Info', which is reported below as a flag instead. The aliases MainMenuId and
            // SubMenu match the column names GetAllEmployees reads.
            SqlCommand cmd = new SqlCommand("select Name,Url,MenuId,Alias as MainMenuId,Main_Menu_Id as SubMenu from CONTROLMASTER,controlaccessrights where " +
            "controlaccessrights.ControlId=CONTROLMASTER.id and Selected=1 and userid= @UserId and name <> 'Dealer Info' ORDER BY Id", con);
            // A null user id is sent as an empty string so the parameter always carries a value.
            cmd.Parameters.AddWithValue("@UserId", UserName ?? string.Empty);
            cmd.CommandType = CommandType.Text;
            // A timeout of 0 lets the query run with no time limit.
            cmd.CommandTimeout = 0;
            // The connection is opened before the try, so the finally only runs once Open has
            // succeeded. From then on it closes the connection even after the view result is
            // returned.
            con.Open();
            try
            {
            SqlDataAdapter da = new SqlDataAdapter(cmd);
            da.Fill(ds);

            Session["MenuAccess"] = ds;//set session for menu items

            DataTable dt = new DataTable();

            SqlCommand cmd2 = new SqlCommand("select count(*) from   CONTROLMASTER,controlaccessrights where " +
            "controlaccessrights.ControlId=CONTROLMASTER.id and Selected=1 and name= 'Dealer Info' and UserId= @UserId", con);
            cmd2.Parameters.AddWithValue("@UserId", UserName ?? string.Empty);
            cmd2.CommandType = CommandType.Text;
            cmd2.CommandTimeout = 0;
            // The count becomes a flag: 0 gives false, and any positive count, including duplicate
            // rows such as 2, gives true.
            isDealerinfo = Convert.ToBoolean(cmd2.ExecuteScalar());

            Session["isDealerInfo"] = isDealerinfo;
            dt = ds.Tables[0];
            List<Models.Menu> listUsers = GetAllEmployees(dt);

            if (isDealerinfo)
            {
                DealerCheckModel chkListModel = new DealerCheckModel();
                CheckboxRepository checkBoxRepository = new CheckboxRepository();

                // The dealer list is loaded and cached only for users who have the dealer-info
                // right.
                chkListModel.DealerList = checkBoxRepository.getDealersForDealerInfo(userType, UserName);

                Session["dealerList"] = chkListModel.DealerList;
                var list = (List<CheckBoxModel>)Session["dealerList"];
            }

            return View(listUsers);
            }
            finally
            {
                con.Close();
            }
        }

        /// <summary>
        /// Turns each row into a Menu; an empty table gives an empty list. Convert.ToString turns
        /// DBNull into an empty string, but SubMenu must hold a number because Convert.ToInt32
        /// throws on DBNull.
        /// </summary>
        public List<Models.Menu> GetAllEmployees(DataTable dt)
        {
            List<Models.Menu> employees = new List<Models.Menu>();

            foreach (DataRow dr in dt.Rows)
            {
                employees.Add(new Models.Menu
                {
                    Name = Convert.ToString(dr["Name"]),
                    Url = Convert.ToString(dr["Url"]),
                    MenuId = Convert.ToString(dr["MenuId"]),
                    MainMenuId = Convert.ToString(dr["MainMenuId"]),
                    SubMenu = Convert.ToInt32(dr["SubMenu"])
                });
            }
            return employees;
        }

        #region Dealer Auto Complete - Dealer Info

        /// <summary>
        /// Clears the session entry "Data" and renders the default view; any error is shown through
        /// ViewBag rather than failing the request.
        /// </summary>
        [HttpPost]
        public ActionResult DealerAutoCompleteTextbox(FormCollection form, string hdf_dealer)
        {
            string selectedDealerIds = form["hdf_dealer"];

            try
            {
                Session["Data"] = null;
            }
            catch (Exception ex)
            {
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
            }
            return View();
        }

        /// <summary>
        /// Serves the dealer-info report. A null page starts a new search, a page number pages
        /// cached rows, cmd "excel" exports, and dealerInfo "dealerInfo" restores the last report
        /// after back navigation. Errors are shown through ViewBag.ErrorMsg and the view still
        /// renders, possibly with a null model.
        /// </summary>
        [AllowAnonymous]
        public ActionResult DealerAutoComplete(FormCollection form, string cmd, int? page, string t, string type, string dealerInfo)
        {
            if (GenClass.isSessionExpire())
            {
                return RedirectToAction("Login", "Account");
            }

            IPagedList<Dictionary<string, object>> result = null;

            try
            {
                bool bl = true;
                string selectedNames = "";

                // A request with no page number, other than an export, counts as a new search, so
                // the cached rows are dropped and reloaded further down.
                if (!page.HasValue && cmd != "excel") { Session["DealerData"] = null; }

                DealerRepository Rep = new DealerRepository();
                CheckboxRepository chkRep = new CheckboxRepository();


                AllCheckModelDisplay objmodel = new AllCheckModelDisplay();

                // hdf_dealer and hdf_dName are parallel comma lists of every offered dealer id and
                // name; "dealer" is the comma list of selected ids.
                string dealerIds = form["hdf_dealer"];
                string dealerNames = form["hdf_dName"];

                string dealer = form["dealer"];

                // Only a single selected dealer (no comma) is checked; an install count of 0
                // clears bl, so no report is loaded and the not-installed message is shown.
                if (dealer != null && !dealer.ToString().Contains(',') && Rep.GetCountOfInstallDealer(dealer) == 0)
                {
                    bl = false;
                }

                List<CheckBoxModel> checkboxlist = new List<CheckBoxModel>();

                List<string> ids = new List<string>();
                List<string> names = new List<string>();
                List<string> selectedIds = new List<string>();

                if (!string.IsNullOrEmpty(dealer))
                {
                    Session["dealerInfoIds"] = dealer;
                }

                // On back navigation with no posted selection, the previous selection ids and
                // names are restored from session.
                if (dealerInfo == "dealerInfo" && string.IsNullOrEmpty(dealer) && Session["dealerInfoIds"] != null)
                {
                    // code for redirection to dealerinfo page (back button)
                    dealer = (string)Session["dealerInfoIds"];

                    selectedNames = (string)Session["DealerInfosselectedDealersName"];
                }

                if (!string.IsNullOrEmpty(dealerIds))
                {
                    // Ids and names pair by position, so names must have at least as many entries
                    // as ids or names[i] throws; for example ids "3,7" with names "A,B" gives
                    // (3,A) and (7,B).
                    ids = dealerIds.Split(',').ToList();
                    if (!string.IsNullOrEmpty(dealerNames))
                        names = dealerNames.Split(',').ToList();
                }

                if (ids != null && ids.Count > 0)
                {
                    for (int i = 0; i < ids.Count; i++)
                    {
                        checkboxlist.Add(new CheckBoxModel { Id = ids[i], Name = names[i] });
                    }
                }
                if (!string.IsNullOrEmpty(dealer))
                {
                    // Selected ids are matched against checkbox ids by exact string comparison.
                    selectedIds = dealer.Split(',').ToList(); // '1,2,3,9'
                }

                foreach (CheckBoxModel chk in checkboxlist)
                {
                    if (selectedIds.Contains(chk.Id))
                    {
                        chk.Checked = true;
                    }
                }

                objmodel.DealerList = checkboxlist;

                if (dealer != null)
                {
                    if (objmodel.DealerList != null && objmodel.DealerList.Count > 0)
                    {
                        string[] id = dealer.Split(',');
                        foreach (string item in id)
                        {
                            // An id of "0" means all dealers: the filter becomes empty, the names
                            // become ALL, and the rest of the ids are skipped.
                            if (item == "0")
                            {
                                dealer = "";
                                selectedNames = "ALL";
                                break;
                            }
                            else
                            {
                                // code for getting clear id,name based on hdf_dName
                                var a = objmodel.DealerList.Where(m => m.Id.Equals(item.ToString())).FirstOrDefault().Name;

                                // Names are appended with a trailing comma, so ids "3,7" with
                                // names "A,B" give "A,B,"; session is updated after each name.
                                selectedNames += string.Format("{0},", a);
                                Session["DealerInfosselectedDealersName"] = selectedNames;
                            }
                        }
                    }
                }
                else
                {
                    // No selection at all is treated as every dealer.
                    selectedNames = "ALL";
                    dealer = "";
                }

                int pageSize = GenClass.getPageSize();
                int pageIndex = 1;
                // A missing page number falls back to the first page.
                pageIndex = page.HasValue ? Convert.ToInt32(page) : 1;

                if (!string.IsNullOrEmpty(cmd) && cmd == "excel")
                {
                    // The name is the login name, "_Dealer_Info_", and a timestamp in
                    // ddMMMyyyyhhmmss form, where hh is the 12-hour clock. Only the name is
                    // returned, so the client can fetch the file through Download.
                    String path = string.Format($"{loginRepository.getUserLoginName()}_Dealer_Info_{Convert.ToString(DateTime.Now.ToString("ddMMMyyyyhhmmss"))}.xlsx");
                    ExportToExcel(path);
                    return Content(path);
                }

                if (dealerInfo == "dealerInfo")  // code for back button redirection to same page
                {
                    // If nothing was cached for back navigation, result stays null.
                    if (Session["DealersDataRedirection"] != null)
                    {
                        result = ((List<Dictionary<string, object>>)Session["DealersDataRedirection"]).ToPagedList(pageIndex, pageSize);
                    }
                }
                else if (Session["DealerData"] == null)
                {
                    //************Audit Log***************
                    changeDescription = "View Report";
                    // The names are appended right after the prefix, giving for example "View
                    // ReportA,B,".
                    changeDescription += selectedNames;
                    userRepository.setAuditLog("Dealer Info", changeDescription);
                    //******End***************

                    if (bl == true)
                    {
                        // Only dealer ids are passed as a filter; the date, division and region
                        // arguments are empty strings.
                        var resultDealerData = GetDealerInfo("", "", "", "", dealer);

                        DataSet unmappedActiveDealer = (DataSet)Session["dsUnMapDealer"];

                        // The same rows go under several keys: DealerData drives paging,
                        // DealersDataRedirection serves back navigation, and DealerSelectedDealer
                        // feeds the export's filter line.
                        Session["DealerSelectedDealer"] = selectedNames;
                        Session["DealerData"] = resultDealerData;
                        Session["DealersDataRedirection"] = resultDealerData;  //for back button


                        // An empty list leaves result null and shows the no-records message.
                        if (resultDealerData != null && resultDealerData.Count == 0)
                        {
                            ViewBag.ErrorMsg = "No records found..!";
                        }
                        else
                        {
                            // Set pagination
                            result = resultDealerData.ToPagedList(pageIndex, pageSize);

                            Session["DealerData"] = resultDealerData;
                        }
                    }
                    else
                    {
                        ViewBag.ErrorMsg = "Selsalix Not Installed..!";
                    }
                }
                else // To navigate previous page
                {
                    // Later pages reuse the cached rows, so no query runs while paging.
                    result = ((List<Dictionary<string, object>>)Session["DealerData"]).ToPagedList(pageIndex, pageSize);
                }
            }
            catch (Exception ex)
            {
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
            }

            return View(result);
        }

      
        /// <summary>
        /// NonAction keeps this from being routed as an action. It writes the cached report to a
        /// workbook with a title row, a filter row, one or two header rows and the data block. It
        /// saves the workbook under ExcelFiles with the given name.
        /// </summary>
        [NonAction]
        public void ExportToExcel(string fileName)
        {
            string title = string.Empty;
            string header = string.Empty;
            string filters = string.Empty;
            string changeDescription = "";

            Excel.Application objApp = null;
            Excel.Workbook objBook = null;
            Excel.Worksheet objSheet = null;
            Excel.Range firstCell = null;
            Excel.Range lastCell = null;

            try
            {
                // The back-navigation cache is copied into DealerData first, so the export matches
                // the most recently loaded report.
                if (Session["DealersDataRedirection"] != null)
                {
                    Session["DealerData"] = Session["DealersDataRedirection"];
                }

                // Without cached rows nothing is written and no file is saved, but
                // DealerAutoComplete still returns the name.
                if (Session["DealerData"] != null)
                {
                    changeDescription = "Export to Excel";
                    userRepository.setAuditLog("Dealer-Info", changeDescription);

                    title = "Dealer Info";
                    // Define file name
                    var fileNameWithPath = Path.Combine(Server.MapPath("~/ExcelFiles"), fileName);

                    filters = "Franchise:ALL, Region:ALL, Dealer: " + (string)Session["DealerSelectedDealer"];
                    var dataList = (List<Dictionary<string, object>>)Session["DealerData"];
                    // Headers come from the first row's keys, so an empty list makes
                    // FirstOrDefault return null and the export throws. Every row is assumed to
                    // list its keys in the same order.
                    List<string> headers = new List<string>(dataList.FirstOrDefault().Keys);

                    for (int j = 0; j < headers.Count; j++)
                    {
                        // Strips a braced tag from a header. Remove takes a start and a count, and
                        // the count here is the tag's length. For "{x}Name" that is start 0 and
                        // count 3, which leaves "Name".
                        if (headers[j].Contains("{") && headers[j].Contains("}"))
                        {
                            headers[j] = headers[j].Remove(headers[j].IndexOf('{'), headers[j].IndexOf('}') - headers[j].IndexOf('{') + 1);
                        }
                    }

                    // Starts an Excel instance on the server through COM; every object taken from
                    // it is released in the finally.
                    objApp = new Excel.Application();
                    objBook = objApp.Workbooks.Add();
                    objSheet = (Excel.Worksheet)objBook.ActiveSheet;
                    int row = 0;
                    // Title is always set here, so the title takes row 1 and the filters take row
                    // 2, each merged across all header columns.
                    if (!string.IsNullOrEmpty(title))
                    {
                        row++;
                        objSheet.Name = title;

                        objSheet.Range[objSheet.Cells[row, 1], objSheet.Cells[row, headers.Count]].Merge();
                        objSheet.Cells[row, 1] = title;
                    }

                    if (!string.IsNullOrEmpty(filters))
                    {
                        row++;
                        objSheet.Range[objSheet.Cells[row, 1], objSheet.Cells[row, headers.Count]].Merge();
                        objSheet.Cells[row, 1] = filters;
                    }

                    string prvsCol = string.Empty;

                    bool bheader = false;

                    // A header with "_" is read as parent_child. bheader turns true only when two
                    // adjacent headers share a parent, such as "Sales_Jan" then "Sales_Feb". A
                    // lone "Sales_Jan" next to "Name" leaves it false, and the underscore is then
                    // printed as part of the header.
                    foreach (string hdr in headers)
                    {
                        if (hdr.Contains("_"))
                        {
                            List<string> parentHeadText = new List<string>(hdr.Split('_'));
                            if (!string.IsNullOrEmpty(prvsCol))
                            {
                                if (prvsCol.Equals(parentHeadText[0]))
                                {
                                    bheader = true;
                                }
                                else
                                {
                                    prvsCol = string.Empty;
                                }
                            }
                            prvsCol = parentHeadText[0];
                        }
                        else
                        {
                            prvsCol = string.Empty;
                        }
                    }

                    // dicParentHead maps each top-level label to its child count, with 0 for a
                    // plain column; titleHead and titleHeadCol hold child labels and their 1-based
                    // columns by position.
                    Dictionary<string, int> dicParentHead = new Dictionary<string, int>();
                    List<string> titleHead = new List<string>();
                    List<int> titleHeadCol = new List<int>();

                    int k = 0;

                    if (bheader)
                    {
                        // Get records 
                        foreach (string hdr in headers)
                        {
                            k++;
                            if (hdr.Contains("_"))
                            {
                                List<string> parentHeadText = new List<string>(hdr.Split('_'));

                                string parTxt = string.Empty;
                                string thText = string.Empty;

                                parTxt = parentHeadText[0];
                                thText = parentHeadText[1];

                                // Headers of one parent are counted together; the layout below
                                // assumes the dictionary enumerates entries in the order they were
                                // added.
                                if (!dicParentHead.Keys.Contains(parTxt))
                                {
                                    dicParentHead.Add(parTxt, 1);
                                }
                                else
                                {
                                    dicParentHead[parTxt] = dicParentHead[parTxt] + 1;
                                }

                                titleHead.Add(thText);
                                titleHeadCol.Add(k);
                            }
                            else
                            {
                                // Adding a plain header that is already a key throws, so plain
                                // headers must not repeat each other or a parent prefix.
                                dicParentHead.Add(hdr, 0);
                            }
                        }

                        // Skipping two rows leaves a blank line, so after the title and filter
                        // rows the parent row is row 4.
                        row = row + 2;
                        int j = 0;
                        int m = 1;
                        // m is the first column and j the last column of the current parent cell.
                        // A plain column advances one column and a group advances by its child
                        // count. The label is written at m, and the range m..j is then merged and
                        // centred.
                        foreach (var item in dicParentHead)
                        {
                            // For headers "Name", "Sales_Jan" and "Sales_Feb", Name gets m=1, j=1
                            // and Sales gets m=2, j=3, so columns 2 to 3 merge under "Sales".
                            m = j + 1;
                            if (item.Value.ToString().Equals("0"))
                            {
                                j++;
                            }
                            else
                            {
                                j = j + Convert.ToInt16(item.Value);
                            }

                            objSheet.Cells[row, m] = item.Key.ToString();
                            objSheet.Cells[row, m].Font.Bold = true;
                            objSheet.Range[objSheet.Cells[row, m], objSheet.Cells[row, j]].Merge();
                            objSheet.Range[objSheet.Cells[row, m], objSheet.Cells[row, j]].HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                            var border = objSheet.Range[objSheet.Cells[row, m], objSheet.Cells[row, j]].Borders;
                            border.LineStyle = Excel.XlLineStyle.xlContinuous;
                            border.Weight = 2d;
                        }

                        // After the loop m..j is the last parent range, so only those columns are
                        // auto-fitted here.
                        objSheet.Range[objSheet.Cells[row, m], objSheet.Cells[row, j]].EntireColumn.AutoFit();
                        row++;

                        j = 0;

                        // Child labels go on the row below the parents, in the columns recorded
                        // for them.
                        foreach (int item2 in titleHeadCol)
                        {
                            objSheet.Cells[row, item2] = titleHead[j];
                            objSheet.Cells[row, item2].HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                            objSheet.Cells[row, item2].Font.Bold = true;

                            var border1 = objSheet.Range[objSheet.Cells[row, item2], objSheet.Cells[row, item2]].Borders;
                            border1.LineStyle = Excel.XlLineStyle.xlContinuous;
                            border1.Weight = 2d;

                            j++;
                        }

                        m = 0;
                        j = 0;

                        // Plain columns are merged down across the parent and child rows so their
                        // label spans both; group columns are skipped by adding their child count
                        // to m.
                        foreach (var item3 in dicParentHead)
                        {
                            if (item3.Value.ToString().Equals("0"))
                            {
                                m++;
                                objSheet.Range[objSheet.Cells[(row - 1), m], objSheet.Cells[row, m]].Merge();
                                var border2 = objSheet.Range[objSheet.Cells[(row - 1), m], objSheet.Cells[row, m]].Borders;
                                border2.LineStyle = Excel.XlLineStyle.xlContinuous;
                                border2.Weight = 2d;

                                objSheet.Range[objSheet.Cells[(row - 1), m], objSheet.Cells[row, m]].VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                            }
                            else
                            {
                                m = m + Convert.ToInt16(item3.Value);
                            }
                        }
                    }
                    else
                    {
                        // Without groups, all headers go on a single row, row 3 after the title
                        // and filter rows.
                        for (int j = 0; j < headers.Count; j++)
                        {
                            if (j == 0)
                            {
                                row++;
                            }
                            objSheet.Cells[row, j + 1] = headers[j];
                            objSheet.Cells[row, (j + 1)].Font.Bold = true;

                            objSheet.Cells[row, j + 1].VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;

                            var border = objSheet.Range[objSheet.Cells[row, j + 1], objSheet.Cells[row, j + 1]].Borders;
                            border.LineStyle = Excel.XlLineStyle.xlContinuous;
                            border.Weight = 2d;
                        }
                    }

                    // Freeze the Header and Filters Row
                    objApp.ActiveWindow.SplitRow = 5;
                    // Freezing after row 5 keeps the first five rows in view; in the grouped
                    // layout these are the title, filter, blank, parent and child rows.
                    objApp.ActiveWindow.FreezePanes = true;

                    row++;

                    string sheetData;
                    // Values are gathered into one array sized rows by headers and written in a
                    // single Value2 assignment instead of one COM call per cell.
                    object[,] objData = new object[dataList.Count, headers.Count];
                    int r = 0, c = 0;

               
                    foreach (var dic in dataList)
                    {
                        c = 0;
                        foreach (var valu in dic)
                        {
                            if (!string.IsNullOrEmpty(Convert.ToString(valu)))
                            {
                                sheetData = valu.Value.ToString();
                                // Supervisor values are lowered and then title-cased, so "NORTH
                                // ZONE" becomes "North Zone".
                                if (valu.Key.ToLower() == "supervisor" && !string.IsNullOrEmpty(sheetData))
                                {
                                    sheetData = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(sheetData.ToLower());
                                }
                                if (sheetData.Contains("ZZZZZ"))
                                {
                                    sheetData = "GRAND TOTAL"; // for selsalix not installed dealers data
                                }

                                // Counts the dots: "12.5" gives 1 and "1.2.3" gives 2.
                                var valCount = (sheetData.Split(new string[] { "." }, StringSplitOptions.None)).Length - 1;

                                // Numeric text with one dot becomes a decimal and with no dot an
                                // Int64; text with more than one dot stays a string, so values
                                // like "1.2.3" are not converted.
                                if (commonController.IsNumber(sheetData))
                                {
                                    if (sheetData.Contains("."))
                                    {
                                        if (valCount <= 1)
                                        {
                                            objData[r, c] = Convert.ToDecimal(sheetData);
                                        }
                                        else
                                        {
                                            objData[r, c] = sheetData;
                                        }
                                    }
                                    else
                                    {
                                        objData[r, c] = Convert.ToInt64(sheetData);
                                    }
                                }
                                else
                                {
                                    objData[r, c] = sheetData;
                                }
                            }
                            c++;
                        }
                        r++;
                    }

                    firstCell = (Excel.Range)objSheet.Cells[row, 1];
                    // The range matches the array: data starting at row 6 with 10 rows and 4
                    // headers covers A6:D15.
                    lastCell = (Excel.Range)objSheet.Cells[row + dataList.Count - 1, headers.Count];
                    Excel.Range excelRange = objSheet.get_Range(firstCell, lastCell);
                    excelRange.Value2 = objData;
                    excelRange.EntireColumn.AutoFit();

                    // Saves in the Open XML .xlsx format, then closes the workbook and quits
                    // Excel.
                    objBook.SaveAs(string.Format("{0}", fileNameWithPath), Excel.XlFileFormat.xlOpenXMLWorkbook, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Excel.XlSaveAsAccessMode.xlNoChange, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
                    objBook.Close(Missing.Value, Missing.Value, Missing.Value);
                    objApp.Quit();
                }
            }
            catch (Exception ex)
            {
                // On failure the error is logged, the workbook is closed without saving, and Excel
                // is quit before the exception is rethrown to the caller.
                GenClass.WriteToLog("DealerController(): ExportToExcel() :  " + ex.Message);
                ViewBag.ErrorMsg = "Error Occured : " + ex.Message;
                if (objBook != null) { objBook.Close(false, Missing.Value, Missing.Value); }
                if (objApp != null) { objApp.Quit(); }
                throw ex;
            }
            finally
            {
                // COM references are released in reverse order of creation so the server's Excel
                // process is not left holding them.
                if (lastCell != null && Marshal.IsComObject(lastCell)) { Marshal.ReleaseComObject(lastCell); }
                if (firstCell != null && Marshal.IsComObject(firstCell)) { Marshal.ReleaseComObject(firstCell); }
                if (objSheet != null && Marshal.IsComObject(objSheet)) { Marshal.ReleaseComObject(objSheet); }
                if (objBook != null && Marshal.IsComObject(objBook)) { Marshal.ReleaseComObject(objBook); }
                if (objApp != null && Marshal.IsComObject(objApp)) { Marshal.ReleaseComObject(objApp); }
                objApp = null;
                objSheet = null;
                objBook = null;
                firstCell = null;
                lastCell = null;
             }
        }
        [HttpGet]
        public virtual ActionResult Download(string file)
        {
            // Path.GetFileName keeps only the name part, so only files directly inside ExcelFiles
            // are served; "..\\x.xlsx" becomes "x.xlsx".
            var fileNameWithPath = Path.Combine(Server.MapPath("~/ExcelFiles"), Path.GetFileName(file));
            return File(fileNameWithPath,
                  "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
                            file);
        }
        #endregion

        #region SelsalixNotInstalled - Unmapped Dealers

        /// <summary>
        /// Runs the dealer-info stored procedure for the session user and the given division,
        /// region and distributor ids. It turns the first result table into a list of row
        /// dictionaries. The whole DataSet is cached as dsUnMapDealer, and ExportToExcelUnMapDealer
        /// reads its second table.
        /// </summary>
        public List<Dictionary<string, object>> GetDealerInfo(string fromDate, string toDate, string fids, string rids, string dids)
        {
            DataSet ds = new DataSet();

            try
            {
                LoginRepository loginRep = new LoginRepository();

                connection();

                SqlCommand cmd = new SqlCommand("prJALTELIOPortalDealerInfo", con);
                cmd.Parameters.AddWithValue("@UserId", SessionManager.ID); // using login id - problem for hierarchy
                cmd.Parameters.AddWithValue("@DivisionId", fids);
                cmd.Parameters.AddWithValue("@RegionId", rids);
                cmd.Parameters.AddWithValue("@DistributorId", dids);
                cmd.Parameters.AddWithValue("@SaleDistDiv", SessionManager.TypeSalesDistDivision);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandTimeout = 0;
                // Opened inside the try, so the finally closes the connection after success and
                // after any failure.
                con.Open();

                SqlDataAdapter da = new SqlDataAdapter(cmd);
                da.Fill(ds);

                var result = DataClass.ReadDT(ds.Tables[0]);
                Session["dsUnMapDealer"] = ds;//unmapped dealer
                return result;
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

        /// <summary>
        /// Builds the file name from the login name, "_SelsalixNotInstalledDealers_" and a
        /// timestamp, writes the workbook, and returns only the name so the client can call
        /// Download.
        /// </summary>
        public ActionResult downloadExcel()
        {
            String path = string.Empty;

            path = string.Format($"{loginRepository.getUserLoginName()}_SelsalixNotInstalledDealers_{Convert.ToString(DateTime.Now.ToString("ddMMMyyyyhhmmss"))}.xlsx");

            ExportToExcelUnMapDealer(path);

            return Content(path);
        }

        /// <summary>
        /// Writes table 1 of the cached dsUnMapDealer set with a title row, headers on row 3 and
        /// data from row 4. It needs an earlier GetDealerInfo call in this session; a missing set
        /// throws, Excel is closed, and the exception is rethrown.
        /// </summary>
        [NonAction]
        public void ExportToExcelUnMapDealer(string fileName)
        {
            string title = string.Empty;

            // Excel is started before the try, so a failure here leaves nothing to close or
            // release.
            Excel.Application objApp = new Excel.Application();
            Excel.Workbook objBook = null;
            Excel.Worksheet objSheet = null;
            try
            {
            objBook = objApp.Workbooks.Add();
            objSheet = (Excel.Worksheet)objBook.ActiveSheet;

            title = "Selsalix Not Installed Dealers";

            // Define file name
            var fileNameWithPath = Path.Combine(Server.MapPath("~/ExcelFiles"), fileName);

            DataSet ds = (DataSet)Session["dsUnMapDealer"];


            int row = 1;

            // The title is merged across as many columns as the table has.
            objSheet.Range[objSheet.Cells[row, 1], objSheet.Cells[row, ds.Tables[1].Columns.Count]].Merge();
            objSheet.Cells[row, 1] = title;

            row = row + 2;

            for (int j = 1; j < ds.Tables[1].Columns.Count + 1; j++)
            {
                objSheet.Cells[row, j] = ds.Tables[1].Columns[j - 1].ColumnName;
                objSheet.Cells[row, j].Font.Bold = true;
                objSheet.Cells[row, j].Columns.AutoFit();

                objSheet.Cells[row, j].Borders.LineStyle = Excel.XlLineStyle.xlContinuous;
                objSheet.Cells[row, j].Borders.Weight = 2d;
            }

            row++;

            // Get records 
            for (int i = 0; i < ds.Tables[1].Rows.Count; i++)
            {
                for (int j = 0; j < ds.Tables[1].Columns.Count; j++)
                {
                    // Each cell is written as text through ToString, so numbers are stored as
                    // strings and DBNull becomes an empty string.
                    objSheet.Cells[i + row, j + 1] = ds.Tables[1].Rows[i].ItemArray[j].ToString();
                    objSheet.Cells[i + row, j + 1].Borders.LineStyle = Excel.XlLineStyle.xlContinuous;
                    objSheet.Cells[i + row, j + 1].Borders.Weight = 2d;
                }
            }
            objBook.SaveAs(string.Format("{0}", fileNameWithPath), Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Excel.XlSaveAsAccessMode.xlNoChange, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
            objBook.Close(Missing.Value, Missing.Value, Missing.Value);
            objApp.Quit();
            }
            catch (Exception)
            {
                if (objBook != null) { objBook.Close(false, Missing.Value, Missing.Value); }
                objApp.Quit();
                throw;
            }
            finally
            {
                // Releases the COM references on both the success and failure paths.
                if (objSheet != null && Marshal.IsComObject(objSheet)) { Marshal.ReleaseComObject(objSheet); }
                if (objBook != null && Marshal.IsComObject(objBook)) { Marshal.ReleaseComObject(objBook); }
                if (Marshal.IsComObject(objApp)) { Marshal.ReleaseComObject(objApp); }
            }
        }

        #endregion
    }
}

/*
 * Builds a protected Excel import template for one distributor, using Excel interop over an ODBC
 * connection. On first load, Page_Load fills the distributor dropdown from the areas mapped to the
 * session user. btnGenerate_Click reopens the page's connection and writes fixed headers in A to
 * W, then one header per division from X onward, then one row per linked customer. It then fills
 * whole column ranges with the default class, group and octroi zone, the branch, and the division
 * ids. The workbook is saved under ManualExcelSheet only when every step finished, and btnReset
 * returns the dropdown to its placeholder.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.IO;
using System.Web.SessionState;

using Excel=Microsoft.Office.Interop.Excel;

public partial class ESpiritImportExcel : System.Web.UI.Page, IRequiresSessionState
{

    #region VariableDeclarations
    

    DataSet oDS = new DataSet();
    DataSet ds = new DataSet();
    string abc = "";
    Report Move = new Report();
    DataSet ds1 = new DataSet();
    Report rpt = new Report();
    GenClass genObj = new GenClass();
    Export exp = new Export();
    GenClass cmGen = new GenClass();
    CLImport.TestMailImport clImport = new CLImport.TestMailImport();
    #endregion


    #region ConnectionString

    /// <summary>
    /// Created anew in each Page_Load and closed there; btnGenerate_Click reopens this same closed
    /// instance, relying on Page_Load running before the click handler.
    /// </summary>
    OdbcConnection conn;
    string connectionString, UserId; 
    DateTime t, t1;
    int FirstMonth;

    #endregion

    #region Local Variable
    string strConn, strLoginId;
    OdbcCommand cmd;
    OdbcDataReader rdr;
    OdbcDataReader rdr1;

    #endregion

    #region Page_Load
    protected void Page_Load(object sender, EventArgs e)
    {
        #region Assign
        t = DateTime.Today;
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        #endregion
        #region Try
        try
        {
            UserId = (string)Session["UserId"];

            conn.Open();

            cmd = new OdbcCommand("select name from settings where id='FIRSTMONTH'", conn);
            // ExecuteScalar returns null when the settings row is absent, so ToString throws; a
            // missing or non-numeric value ends in the catch below and the dropdown is not filled
            // on that request.
            FirstMonth = Int32.Parse(cmd.ExecuteScalar().ToString());

            #region Is Not Post back
            if (!Page.IsPostBack)
            {
                lblDistributor.Text = genObj.getLabelName("DISTRIBUTOR");
                // Keeps distributors whose AREAID appears in AreaParentList under a parent list
                // containing any of the user's mapped area ids, matched as a substring through
                // LIKE; a null UserId becomes an empty string before quotes are doubled.
                ddlDistributor.DataSource = cmGen.FillCombo(connectionString, "UserMaster", "select DistributorId as Id,Distributor as Name from PDistributor,(select areaid from AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + (UserId ?? "").Replace("'", "''") + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') as a where PDistributor.AREAID = a.Areaid ORDER BY NAME");
                ddlDistributor.DataTextField = "Name";
                ddlDistributor.DataValueField = "id";
                ddlDistributor.DataBind();
                // Drops the last two characters of the label text, so a label 'Distributor :'
                // would give 'Select Distributor'; the empty value marks no selection, and a label
                // shorter than two characters throws here.
                ListItem item = new ListItem("Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2), "");
                ddlDistributor.Items.Insert(0, item);
            }
            #endregion
        }
        #endregion
        #region Catch
        catch (Exception ex)
        {
            // Errors are logged and swallowed, so the page still renders, possibly with an empty
            // dropdown.
            exp.WriteToLog("ESpiritImportExcel.aspx.cs :Page_Load ", ex.ToString());
        }
        #endregion
        #region Finally
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        #endregion
    }
    #endregion



    #region GenerateReport

    protected void btnGenerate_Click(object sender, EventArgs e)
    {

        // Each click starts its own Excel instance; SheetsInNewWorkbook = 1 makes the new workbook
        // hold a single sheet, which is later taken as the active sheet.
        Excel.Application xlApp = new Excel.ApplicationClass();
        xlApp.SheetsInNewWorkbook = 1;
        Excel.Workbook wb = xlApp.Workbooks.Add(System.Reflection.Missing.Value);

        Excel.Worksheet oSheet = null;
        Excel.Range xlRange = null;

        ddlDistributor.SelectedItem.Text.ToString();

        // The file name comes from the visible distributor text, e.g. 'North Zone' becomes
        // 'North_Zone_ESpiritImport.xls', so distributors with the same display text share one
        // file.
        string path = ddlDistributor.SelectedItem.Text.ToString() + "_ESpiritImport.xls";
        path = path.Replace(' ', '_');

        // 23 fixed headers that land in columns A through W in order; the row-writing code below
        // addresses these columns by letter, so adding or reordering headers changes what each
        // letter holds.
        string headertext = "DISTRIBUTORID,CODE,RETAILID,USERID,NAME,ADDRESS,TELEPHONE,FAX,EMAILID,CONTACTPERSON,BRANCHID,BRANCH,AREAID,AREA,CUSTOMERCLASSID,CUSTOMERCLASS,CUSTOMERGROUPID,CUSTOMERGROUP,OCTROIZONEID,OCTROIZONE,LICENCETYPEID,LICENCETYPE,LICENCENO";

        string s = "";
        // Column letters for division headers and division ids, continuing right after W.
        string r = "X,Y,Z,AA,AB,AC,AD,AE,AF,AG";
        string closinghead = "";
        string str = "select Name from subgroupmaster where groupid='division'";
        cmd = new OdbcCommand(str, conn);
        conn.Open();
        rdr1 = cmd.ExecuteReader();
        // Builds two lists from the division names: closinghead for header text, and s as a
        // quoted, quote-escaped SQL IN list; both end with a trailing comma, e.g. names A and B
        // give "A,B," and "'A','B',".
        while (rdr1.Read())
        {
            closinghead = closinghead + rdr1["Name"].ToString() + ",";
            s = s + "'" + rdr1["Name"].ToString().Replace("'", "''") + "',";
        }
        rdr1.Close();


        string[] headerNames = headertext.Split(',');

        // Splitting on the trailing comma leaves an empty last entry, so closingHeaders has one
        // more element than there are divisions; with ten letters in columnLetters, the header
        // loop stays in range only for at most nine divisions.
        string[] closingHeaders = closinghead.Split(',');
        string[] columnLetters = r.Split(',');
        bool completed = false;

        try
        {
            string filePath = "";
            System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(Server.MapPath("ManualExcelSheet\\"));
            // Runs once per file in the folder but always deletes the same target path;
            // File.Delete does not throw when that file is absent, and an empty folder means
            // nothing is deleted.
            foreach (System.IO.FileInfo file in di.GetFiles("*.*"))
            {
                filePath = Server.MapPath("ManualExcelSheet\\" + path);
                System.IO.File.Delete(filePath);
            }

            // oSheet is still null here, so the workbook's active sheet is used.
            if (oSheet != null)
                oSheet = (Excel.Worksheet)wb.Worksheets.Add(System.Reflection.Missing.Value, oSheet, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
            else
                oSheet = (Excel.Worksheet)wb.ActiveSheet;

            oSheet.Name = "Espirit Import Distributor";


            string column = "";
            // 65 is 'A' in ASCII, so header i goes to letter 65+i: i=0 gives A1, i=22 gives W1.
            int colId = 65;
            int RowID = 1;

            int columncunt = 0;
            for (int i = 0; i < headerNames.Length; i++)
            {
                column = ((char)colId) + RowID.ToString();
                xlRange = (Excel.Range)oSheet.get_Range(column, column);
                xlRange.Font.Bold = true;
                xlRange.EntireColumn.AutoFit();
                xlRange.Font.Name = "Calibri";
                xlRange.Font.Size = "9";             
                xlRange.Value2 = headerNames[i].ToString();
                colId = colId + 1;
            }

            // Division headers go into row 1 from X onward using the separate counter columncunt;
            // the trailing empty entry writes an empty header in the column after the last
            // division.
            for (int i = 0; i < closingHeaders.Length; i++)
            {
                column = columnLetters[columncunt] + RowID.ToString();
                xlRange = (Excel.Range)oSheet.get_Range(column, column);
                xlRange.Font.Bold = true;
                xlRange.EntireColumn.AutoFit();
                xlRange.Font.Name = "Calibri";
                xlRange.Font.Size = "9";
                xlRange.Value2 = closingHeaders[i].ToString();
                columncunt = columncunt + 1;
            }


            str = "select count(*) from customerlink where DistributorId= ?";
            cmd = new OdbcCommand(str, conn);
            cmd.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
            // Last data row number: the customer count plus one, because data starts at row 2. For
            // example, 5 linked customers give "6" and rows 2 to 6; later blocks fill whole
            // columns down to this row.
            String RowCunt = Convert.ToString(Convert.ToInt32(cmd.ExecuteScalar().ToString()) + 1);


            RowID = 2;
            // The left join keeps customers whose LicenceType matches no subgroup name, giving an
            // empty Licencetypeid; a name matching several subgroup rows yields one sheet row per
            // match.
            str = "select CUSTOMERLINK.*,SUBGROUPMASTER.id as Licencetypeid from CUSTOMERLINK left  join  subgroupmaster on CUSTOMERLINK.LicenceType=SUBGROUPMASTER.name  where  CUSTOMERLINK.DistributorId= ?";
            cmd = new OdbcCommand(str, conn);
            cmd.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
            
            rdr = cmd.ExecuteReader();
            // Writes one row per result starting at row 2; only columns A, B, E, F, N, U, V and W
            // are filled here, the others come from the default blocks below or stay blank.
            while (rdr.Read())
            {
               
                column = "A" + RowID.ToString();
                xlRange = (Excel.Range)oSheet.get_Range(column, column);
                xlRange.Font.Name = "Calibri";
                xlRange.Font.Size = "8";
                xlRange.EntireColumn.AutoFit();
                xlRange.Value2 = rdr["DistributorId"].ToString(); ;


                column = "B" + RowID.ToString();
                xlRange = (Excel.Range)oSheet.get_Range(column, column);
                xlRange.Font.Name = "Calibri";
                xlRange.Font.Size = "8";
                xlRange.EntireColumn.AutoFit();
                xlRange.Value2 = rdr["Code"].ToString();

                column = "E" + RowID.ToString();
                xlRange = (Excel.Range)oSheet.get_Range(column, column);
                xlRange.Font.Name = "Calibri";
                xlRange.Font.Size = "8";
                xlRange.EntireColumn.AutoFit();
                // Names longer than 100 characters are split: E gets the first 100 and N gets the
                // rest, trimmed. E.g. a 130-character name puts 100 in E and the last 30 in N;
                // shorter names leave N empty.
                xlRange.Value2 = rdr["Name"].ToString().Length > 100 ? rdr["Name"].ToString().Substring(0, 100) : rdr["Name"].ToString();

                column = "N" + RowID.ToString();
                xlRange = (Excel.Range)oSheet.get_Range(column, column);
                xlRange.Font.Name = "Calibri";
                xlRange.Font.Size = "8";
                xlRange.EntireColumn.AutoFit();
                xlRange.Value2 = rdr["Name"].ToString().Length > 100 ? rdr["Name"].ToString().Substring(100).Trim() : "";

                column = "F" + RowID.ToString();
                xlRange = (Excel.Range)oSheet.get_Range(column, column);
                xlRange.Font.Name = "Calibri";
                xlRange.Font.Size = "8";
                xlRange.EntireColumn.AutoFit();
                xlRange.Value2 = rdr["Address"].ToString();

                column = "U" + RowID.ToString();
                xlRange = (Excel.Range)oSheet.get_Range(column, column);
                xlRange.Font.Name = "Calibri";
                xlRange.Font.Size = "8";
                xlRange.EntireColumn.AutoFit();
                xlRange.Value2 = rdr["Licencetypeid"].ToString();

                column = "V" + RowID.ToString();
                xlRange = (Excel.Range)oSheet.get_Range(column, column);
                xlRange.Font.Name = "Calibri";
                xlRange.Font.Size = "8";
                xlRange.EntireColumn.AutoFit();
                xlRange.Value2 = rdr["LicenceType"].ToString();

                column = "W" + RowID.ToString();
                xlRange = (Excel.Range)oSheet.get_Range(column, column);
                xlRange.Font.Name = "Calibri";
                xlRange.Font.Size = "8";
                xlRange.EntireColumn.AutoFit();
                xlRange.Value2 = rdr["LicenceNo"].ToString();
                RowID = RowID + 1;
            }
            rdr.Close();

            //Default CustomerClass
            RowID = 2;
            // RowID was reset to 2, so each default block below covers rows 2 to RowCunt, the same
            // rows the customer loop wrote.
            str = "select Id,Name from SUBGROUPMASTER where IsDefault=1 and groupid='CUSTOMERCLASS'";
            cmd = new OdbcCommand(str, conn);
            
            rdr = cmd.ExecuteReader();
            // RowID is not advanced inside these loops, so if several defaults exist each
            // overwrites the whole range and the last row read wins.
            while (rdr.Read())
            {
                column = "O" + RowID.ToString();
                // A two-corner range writes the value into every cell from row 2 to RowCunt in one
                // assignment.
                xlRange = (Excel.Range)oSheet.get_Range(column, "O" + RowCunt);
                xlRange.Font.Name = "Calibri";
                xlRange.Font.Size = "8";
                xlRange.EntireColumn.AutoFit();
                // Ids are left-padded with zeros to 15 characters, e.g. 7 becomes 000000000000007.
                xlRange.Value2 = rdr["Id"].ToString().PadLeft(15, '0');

                column = "P" + RowID.ToString();
                xlRange = (Excel.Range)oSheet.get_Range(column,"P"+RowCunt );
                xlRange.Font.Name = "Calibri";
                xlRange.Font.Size = "8";
                xlRange.EntireColumn.AutoFit();
                xlRange.Value2 = rdr["Name"].ToString();
            }
            rdr.Close();

            //Default CustomerGroup
            str = "select Id,Name from SUBGROUPMASTER where IsDefault=1 and groupid='CUSTOMERGROUP'";
            cmd = new OdbcCommand(str, conn);
            
            rdr = cmd.ExecuteReader();
            while (rdr.Read())
            {
                column = "Q" + RowID.ToString();
                xlRange = (Excel.Range)oSheet.get_Range(column,"Q"+RowCunt);
                xlRange.Font.Name = "Calibri";
                xlRange.Font.Size = "8";
                xlRange.EntireColumn.AutoFit();
                xlRange.Value2 = rdr["Id"].ToString().PadLeft(15, '0');

                column = "R" + RowID.ToString();
                xlRange = (Excel.Range)oSheet.get_Range(column,"R"+RowCunt);
                xlRange.Font.Name = "Calibri";
                xlRange.Font.Size = "8";
                xlRange.EntireColumn.AutoFit();
                xlRange.Value2 = rdr["Name"].ToString();
            }
            rdr.Close();

            //Default Octroi Zone
            str = "select Id,Name from SUBGROUPMASTER where IsDefault=1 and groupid='OCTROIZONE'";
            cmd = new OdbcCommand(str, conn);
            
            rdr = cmd.ExecuteReader();
            while (rdr.Read())
            {
                column = "S" + RowID.ToString();
                xlRange = (Excel.Range)oSheet.get_Range(column,"S"+RowCunt );
                xlRange.Font.Name = "Calibri";
                xlRange.Font.Size = "8";
                xlRange.EntireColumn.AutoFit();
                xlRange.Value2 = rdr["Id"].ToString().PadLeft(15, '0');

                column = "T" + RowID.ToString();
                xlRange = (Excel.Range)oSheet.get_Range(column,"T"+RowCunt );
                xlRange.Font.Name = "Calibri";
                xlRange.Font.Size = "8";
                xlRange.EntireColumn.AutoFit();
                xlRange.Value2 = rdr["Name"].ToString();
            }
            rdr.Close();

            //BranchID
            str = "select subgroupmaster.ID,subgroupmaster.name from subgroupmaster,USERMASTER where TYPE='3' and USERMASTER.ID in (select Userid from DISTRIBUTORMASTER where Id= ?) and subgroupmaster.id=usermaster.BranchId";
            // The branch comes from the user record that DISTRIBUTORMASTER links to the selected
            // distributor, limited to TYPE '3', and fills columns K and L for every row.
            cmd = new OdbcCommand(str, conn);
            cmd.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
            
            rdr = cmd.ExecuteReader();
            while (rdr.Read())
            {
                column = "K" + RowID.ToString();
                xlRange = (Excel.Range)oSheet.get_Range(column, "K" + RowCunt);
                xlRange.Font.Name = "Calibri";
                xlRange.Font.Size = "8";
                xlRange.EntireColumn.AutoFit();
                xlRange.Value2 = rdr["Id"].ToString().PadLeft(15, '0');

                column = "L" + RowID.ToString();
                xlRange = (Excel.Range)oSheet.get_Range(column, "L" + RowCunt);
                xlRange.Font.Name = "Calibri";
                xlRange.Font.Size = "8";
                xlRange.EntireColumn.AutoFit();
                xlRange.Value2 = rdr["Name"].ToString();
            }
            rdr.Close();
            
            //division
            RowID = 2;
            // Drops the trailing comma of the IN list; with no division names s is empty and
            // Substring(0, -1) throws, which ends in the catch below.
            str = "select subgroupmaster.ID from subgroupmaster where name in ("+s.Substring(0,s.Length-1)+") and groupid='division' ";
            cmd = new OdbcCommand(str, conn);
            
            rdr = cmd.ExecuteReader();
            int i1 = 0;
            // Each returned division id fills one column from X onward, down to RowCunt; i1 moves
            // one column right per id.
            while (rdr.Read())
            {              
                column = columnLetters[i1].ToString() + RowID.ToString();
                xlRange = (Excel.Range)oSheet.get_Range(column, columnLetters[i1].ToString() + RowCunt);
                xlRange.Font.Name = "Calibri";
                xlRange.Font.Size = "8";
                xlRange.EntireColumn.AutoFit();
                xlRange.Value2 = rdr["Id"].ToString().PadLeft(15, '0');
                i1 = i1 + 1;
            }    
            
            // Protects the sheet with the password from the XlsPassword setting; completed is set
            // only after this call succeeds.
            oSheet.Protect(ConfigurationSettings.AppSettings["XlsPassword"], false, false, false, System.Type.Missing, false, false, false, false, false, false, false, false, false, false, false);
            completed = true;
            
        } 
        catch (Exception ex)
        {
            exp.WriteToLog("ESpiritImportExcel.aspx.cs :btnGenerate_Click ", ex.ToString());
            // Logs and rethrows, so the failure still reaches the caller after the finally block
            // runs.
            throw;
        }
        finally
        {
            // Close's first argument decides saving: the file is written to ManualExcelSheet only
            // when completed is true; after an error the workbook is discarded.
            wb.Close(completed, Server.MapPath("ManualExcelSheet\\" + path), System.Type.Missing);
            xlApp.Workbooks.Close();
            xlApp.Quit();
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            } 
        } 
        
    }

    #endregion

    #region Export to Excel

    protected void btnExportExcel_Click(object sender, EventArgs e)
    {



   }
    #endregion


    
    protected void btnAddFavourite_Click(object sender, EventArgs e)
    {
    }
    protected void btnReset_Click(object sender, EventArgs e)
    {
       
        // Index 0 is the placeholder item inserted on first load.
        ddlDistributor.SelectedIndex = 0;
    }
}

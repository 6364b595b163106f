using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using Excel = Microsoft.Office.Interop.Excel;


/// <summary>
/// Starts its own Excel instance and keeps its process id, so Dispose can kill that exact process
/// if Quit leaves it running.
/// </summary>
public class ExcelWrapperNew1: IDisposable
{
    private Excel.Application excel;
    private IntPtr windowHandle;
    private IntPtr processId;
    private const string ExcelWindowCaption ="MyUniqueExcelCaption";

    public ExcelWrapperNew1()
    {
        // Create a new instance of Excel
        excel = CreateExcelApplication();

        // Locate the window and from that derive the process Id
        windowHandle = Window.FindExcel(ExcelWindowCaption);
        // FindWindow returns zero if the window is not found yet; the process id is then zero as
        // well.
        processId = Window.GetWindowThreadProcessId(windowHandle);
    }
    // Create a new instance of Excel with a unique caption so its window can be located
    private Excel.Application CreateExcelApplication()
    {
        Excel.Application exc = new Excel.ApplicationClass();
        // The unique caption is what lets FindWindow find this instance among other Excel windows.
        exc.Caption = ExcelWindowCaption;
        exc.DisplayAlerts = false;
        exc.AlertBeforeOverwriting = false;
        exc.AskToUpdateLinks = false;
        return exc;
    }

    #region Properties
    public Excel.Application Excel
    {
        get 
        {
            return excel;
        }
    }
    public int ProcessId
    {
        get 
        {
            return processId.ToInt32();
        }
    }
    public int WindowHandle
    {
        get 
        {
            return windowHandle.ToInt32(); 
        }
    }
    #endregion

    #region IDisposable Members
    /// <summary>
    /// This function kills the correct process
    /// </summary>
    public void Dispose()
    {
        if (excel != null)
        {
            // Set all the destroy flags and call the Quit method
            excel.Workbooks.Close(); // May fail in the case of failed macros (showing a error prompt)
            excel.Quit();
            Marshal.ReleaseComObject(excel);

            excel = null;
            // another two rounds of GC 
            GC.Collect(); GC.WaitForPendingFinalizers();
            GC.Collect(); GC.WaitForPendingFinalizers();

            // Ensure that the process has been destroyed
            try
            {
                // ToInt32 truncates the handle-sized value; it fits because process ids are
                // 32-bit.
                Process process = Process.GetProcessById(this.ProcessId);
                if (process != null)
                    process.Kill();
            }
            catch { /* The process has most likely already exited */ }
        }
    }
    #endregion

    #region Win32 API Method Wrappers
    private class Window
    {
        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        public static IntPtr FindExcel(string caption)
        {
            return FindWindow("XLMAIN", caption); // window class name = XLMAIN for Excel
        }

        [DllImport("user32.dll")]
        private static extern IntPtr GetWindowThreadProcessId(IntPtr hWnd, out IntPtr ProcessId);
        public static IntPtr GetWindowThreadProcessId(IntPtr hWnd)
        {
            IntPtr processId;
            GetWindowThreadProcessId(hWnd, out processId);
            return processId;
        }
    }
    #endregion
}

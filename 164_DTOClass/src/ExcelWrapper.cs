/*
 * Starts an Excel instance through COM interop with a fixed caption, then finds its main window by
 * class XLMAIN and that caption to learn the owning process id. The constructor must set the
 * caption before searching for the window. Dispose closes the workbooks, quits Excel, releases the
 * COM object and forces garbage collection, then kills the recorded process and ignores any error.
 */
#region Using directives

using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

using Excel = Microsoft.Office.Interop.Excel;

#endregion

public class ExcelWrapper : IDisposable
{
    #region Excel private variables

    /// <summary>
    /// Set on the application and then searched for, so that this instance's window can be found by
    /// its caption.
    /// </summary>
    private const string ExcelWindowCaption = "MyUniqueExcelCaption";

    private Excel.Application excel;
    private IntPtr windowHandle;
    private IntPtr processId;

    #endregion

    #region Initialization

    public ExcelWrapper()
    {
        excel = CreateExcelApplication();
        // Must follow CreateExcelApplication, because the caption is assigned there.
        windowHandle = Window.FindExcel(ExcelWindowCaption);
        processId = Window.GetWindowThreadProcessId(windowHandle);
    }

    private Excel.Application CreateExcelApplication()
    {
        Excel.Application app = new Excel.ApplicationClass();
        app.Caption = ExcelWindowCaption;
        // These settings suppress dialogs that would otherwise block automation waiting for a
        // user.
        app.DisplayAlerts = false;
        app.AlertBeforeOverwriting = false;
        //HACK: Disable Excel prompting for update when opening or saving
        app.AskToUpdateLinks = false;
        return app;
    }

    #endregion

    #region Properties

    public Excel.Application Excel
    {
        get { return excel; }
    }

    public int ProcessId
    {
        get { return processId.ToInt32(); }
    }

    /// <summary>
    /// Gets the window handle.
    /// </summary>
    /// <value>The window handle.</value>
    public int WindowHandle
    {
        get { return windowHandle.ToInt32(); }
    }

    #endregion

    #region IDisposable Members

    public void Dispose()
    {
        if (excel != null)
        {
            excel.Workbooks.Close();
            excel.Quit();
            Marshal.ReleaseComObject(excel);
            excel = null;

            // Two collect-and-finalize passes release leftover runtime callable wrappers, which
            // lets the Excel process exit.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            GC.WaitForPendingFinalizers();

           
            try
            {
                // GetProcessById throws if the process has already exited; the empty catch covers
                // that case, and Kill is the fallback when Quit did not end the process.
                Process p = System.Diagnostics.Process.GetProcessById(this.ProcessId);

                if (p != null)
                {
                    p.Kill();
                }
            }
            catch (Exception)
            {
            }
        }
    }

    #endregion

    #region Nested type: Window

    private class Window
    {
        #region External functions

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr FindWindow(String lpClassName, String lpWindowName);

        [DllImport("user32.dll")]
        private static extern IntPtr GetWindowThreadProcessId(IntPtr hWnd, out IntPtr ProcessId);

        #endregion

        #region Typed functions

        public static IntPtr GetWindowThreadProcessId(IntPtr hWnd)
        {
            IntPtr processId;
            // The native return value is discarded; only the process id written to the out
            // parameter is returned.
            GetWindowThreadProcessId(hWnd, out processId);
            return processId;
        }

        public static IntPtr FindExcel(string caption)
        {
            IntPtr hWnd = FindWindow("XLMAIN", caption);
            return hWnd;
        }

        #endregion
    }

    #endregion
}

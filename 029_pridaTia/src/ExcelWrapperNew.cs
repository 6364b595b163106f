using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;

using System.Diagnostics;
using Excel = Microsoft.Office.Interop.Excel;


namespace pridaTia
{
    public class ExcelWrapperNew : IDisposable
    {
        private const string ExcelWindowCaption = "MyUniqueExcelCaption";
        private Excel.Application excel;
        private IntPtr windowHandle;
        private IntPtr processId;
        /// <summary>
        /// Constructor creates a new Excel application instance,
        /// and assigns a unique caption name to this Excel instance
        /// because multiple Excel instances can be running on the
        /// same machine at the same time and each instance is 
        /// identical to each other. The caption name allows us to
        /// distinguish one instance of Excel from another instance.
        /// </summary>
        public ExcelWrapperNew(string userId)
        {
            string instanceId = userId + Guid.NewGuid().ToString("N");
            this.excel = this.CreateExcelApplication(instanceId);
            // The lookup uses the caption set in CreateExcelApplication, so the same id must
            // be passed here; a zero handle results if no window has that exact caption.
            this.windowHandle = Window.FindExcel(ExcelWindowCaption + instanceId);
            // The process id is read now, while the window exists, because after Quit the window
            // is gone and cannot be looked up.
            this.processId = Window.GetWindowThreadProcessId(this.windowHandle);
        }
        private Excel.Application CreateExcelApplication(string userId)
        {
            Excel.Application app = new Excel.ApplicationClass();
            app.Caption = ExcelWindowCaption + userId;
            // These settings stop Excel from raising dialogs, which would otherwise block a server
            // process that has no user to answer them.
            app.DisplayAlerts = false;
            app.AlertBeforeOverwriting = false;
            app.AskToUpdateLinks = false;
            return app;
        }

        public Excel.Application Excel
        {
            get { return this.excel; }
        }

        public int ProcessId
        {
            get { return this.processId.ToInt32(); }
        }

        public int WindowHandle
        {
            get { return this.windowHandle.ToInt32(); }
        }

        public void Dispose()
        {
            Export exp2 = new Export();
            // A second call finds excel null and does nothing, so Dispose can run more than once.
            if (this.excel != null)
            {
                this.excel.Workbooks.Close();
                this.excel.Quit();
                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.excel);
                this.excel = null;

                // We use the Window class to call a Windows API because there 
                // is no equivalent way to get the process ID context of a window
                // handle.
                // We need to kill the process to completely clean up the Excel application
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                GC.WaitForPendingFinalizers();

                try
                {
                    // GetProcessById throws when no process has this id, for instance when Quit
                    // already ended Excel, so that case ends up in the log below rather than
                    // escaping Dispose.
                    Process ExpProcess = Process.GetProcessById(this.ProcessId);

                    if (ExpProcess != null)
                    {
                        ExpProcess.Kill();
                    }
                }
                catch (Exception ex) { exp2.WriteToLog(" Test.aspx.cs :Dispose()", ex.ToString()); }
            }
        }

        /// <summary>
        /// This is a wrapper class used to create a C# managed object that
        /// calls Win32 APIs.
        /// </summary>
        private class Window
        {
            /// <summary>
            /// This only works if we know for sure the Caption of the Excel
            /// application so this will only work is specific situation such
            /// as inside a class like this one where the Caption can
            /// be both known and set to a unique name.
            /// </summary>
            [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
            static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

            [System.Runtime.InteropServices.DllImport("user32.dll")]
            static extern IntPtr GetWindowThreadProcessId(IntPtr hWnd, out IntPtr ProcessId);

            /// <summary>
            /// Only the process id is kept; the thread id that the API returns is discarded.
            /// </summary>
            public static IntPtr GetWindowThreadProcessId(IntPtr hWnd)
            {
                IntPtr processId;
                GetWindowThreadProcessId(hWnd, out processId);
                return processId;
            }

            public static IntPtr FindExcel(string caption)
            {
                IntPtr xlMainWindow = FindWindow("XLMAIN", caption);
                return xlMainWindow;
            }
        }
    }
}

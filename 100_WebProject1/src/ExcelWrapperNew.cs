/*
 * Starts a private Excel automation instance and tracks its process so that the process can be
 * ended afterwards. The constructor gives the instance a unique window caption, finds the window
 * with that caption, and reads its process id. Dispose closes the workbooks, quits Excel, releases
 * the COM object, forces two garbage collections, and then kills the recorded process. Callers use
 * the Excel property and must call Dispose.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using Excel = Microsoft.Office.Interop.Excel;

	public class ExcelWrapperNew : IDisposable
	{
		private const string ExcelWindowCaption = "MyUniqueExcelCaption";

		private Excel.Application excel;
		private IntPtr windowHandle;
		private IntPtr processId;

		public ExcelWrapperNew(string userId)
		{
			// Appending a 32-hex-digit GUID to the user id makes the caption unique, so the window
			// lookup finds this instance and not another running one.
			string instanceId = userId + Guid.NewGuid().ToString("N");
			excel = CreateExcelApplication(instanceId);
			windowHandle = Window.FindExcel(ExcelWindowCaption + instanceId);
			processId = Window.GetWindowThreadProcessId(windowHandle);

		}

		private Excel.Application CreateExcelApplication(string userId)
		{
			Excel.Application excelApp = new Excel.ApplicationClass();
			excelApp.Caption = ExcelWindowCaption + userId;
			excelApp.DisplayAlerts = false;
			excelApp.AlertBeforeOverwriting= false;
			excelApp.AskToUpdateLinks = false;
			
			
			return excelApp;
		}
		public Excel.Application Excel
		{
			get { return excel; }
		}

		public int ProcessId
		{
			get { return processId.ToInt32(); }
		}

		public int WindowHandle
		{
			get { return windowHandle.ToInt32(); }
		}

		public void Dispose()
		{
			if (excel != null)
			{
				excel.Workbooks.Close();
				excel.Quit();
				Marshal.ReleaseComObject(excel);
				excel = null;
			
				// Two collect-and-wait rounds give finalizers a chance to release any remaining
				// COM wrappers before the process is killed.
				GC.Collect();
				GC.WaitForPendingFinalizers();
				GC.Collect();
				GC.WaitForPendingFinalizers();

				try
				{
					// GetProcessById throws when the process has already exited. The empty catch
					// swallows that and any other failure.
					Process process = Process.GetProcessById(this.ProcessId);
					if (process != null)
					{
						process.Kill();
					}
				}
				catch {}
				
			}
		}

		private class Window
		{
			[DllImport("user32.dll", SetLastError = true)]
			private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

			[DllImport("user32.dll")]
			private static extern IntPtr GetWindowThreadProcessId(IntPtr hWnd, out IntPtr ProcessId);

			/// <summary>
			/// Returns only the process id written to the out parameter. The native call's return
			/// value is discarded.
			/// </summary>
			public static IntPtr GetWindowThreadProcessId(IntPtr hWnd)
			{
				IntPtr processId;
				GetWindowThreadProcessId(hWnd, out processId);
				return processId;
			}

			public static IntPtr FindExcel(string caption)
			{
				IntPtr windowHandle = FindWindow("XLMAIN", caption);
				return windowHandle;
			}
		}
	}

// Stand-in for the inspection tool, FileInspection.exe in IFIToolEXEPath: an outside program that no part holds, whose
// rules (which received files it approves, what it records of them) are nowhere in the code. 302's Import One
// Distributor IFI And Differential (Run IFI) and 266's Company Purchases Importing start it and read its day's log beside
// it, Log\InspectionLog_yyyyMMdd.txt, lines "<time> ### <text>", each run starting with StartProcess. This one inspects
// nothing: it logs its run and says so. ./run.sh build compiles it into site/IFITool.
using System;
using System.IO;

class FileInspection
{
    static void Main()
    {
        string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log"), now = DateTime.Now.ToString();
        Directory.CreateDirectory(log);
        File.AppendAllText(Path.Combine(log, "InspectionLog_" + DateTime.Now.ToString("yyyyMMdd") + ".txt"),
            now + " ### StartProcess called" + Environment.NewLine +
            now + " ### File inspection stand-in: no inspection rules here, no file inspected" + Environment.NewLine);
    }
}

/*
 * Loads report control ids and names once into a static dictionary and hands out one shared
 * ReportControlMaster instance; LblName is an unrelated static string that callers read and write.
 */
using System.Web;
using System.Data;
using System.Configuration;
using System.Collections.Generic;

public class ReportControlMaster
{
    /// <summary>
    /// Null until the first insertValue call finishes; the check on it keeps the load from running
    /// again.
    /// </summary>
    private static ReportControlMaster instance;
    public static Dictionary<string, string> DicReportControlMaster;
    private static string _lblName;

    private ReportControlMaster()
    {
    }

    /// <summary>
    /// On the first call it queries the control id and name pairs through GenClass.FillDictionary
    /// and stores them keyed by id; later calls return the cached instance without querying.
    /// </summary>
    public static ReportControlMaster insertValue()
    {
    
        if (instance == null)
        {
            DicReportControlMaster = new Dictionary<string, string>();
            GenClass g = new GenClass();
            string strsql;
            DataSet ds = new DataSet();

            strsql = "select distinct controlid,controlname from reportcontrolmaster order by controlid desc";
            ds = g.FillDictionary(ConfigurationSettings.AppSettings["ConnectionString"], strsql);

            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                // DISTINCT applies to id and name pairs, so an id can come back with several
                // names; only the first name in the query's descending-id order is kept.
                if (!DicReportControlMaster.ContainsKey(ds.Tables[0].Rows[i][0].ToString()))
                {
                    DicReportControlMaster.Add(ds.Tables[0].Rows[i][0].ToString(), ds.Tables[0].Rows[i][1].ToString());
                }
            }
            // Assigned only after the dictionary is filled, so if anything above throws, instance
            // stays null and the next call loads again.
            instance = new ReportControlMaster();
        }
        return instance;
    }


    public static string LblName
    {
        get
        {
            return _lblName;
        }
        set
        {
            _lblName = value;
        }
    }
}

/*
 * Runs SQL text over an ODBC connection built from the ConnectionString application setting,
 * either reading rows into a DataSet or executing a statement whose results are discarded. Before
 * each database step it records the method and a position marker in the current HTTP session, so
 * calls need a live HttpContext with session state. Each call creates a new connection, stores it
 * in the shared conn field and closes it in finally. ODBC errors go to an Export logger; the two
 * readers then return whatever DataSet they hold, while ExecuteNonQuery rethrows.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Data.Odbc;

public class CDistributorItemLink
{
    /// <summary>
    /// Holds the connection of the latest call; each method replaces it, and each finally block
    /// checks whichever connection was last assigned here.
    /// </summary>
    OdbcConnection conn;
    /// <summary>
    /// Logger for ODBC errors, called with a location label and the exception text.
    /// </summary>
    Export exp=new Export();
	public CDistributorItemLink()
	{
	}
    /// <summary>
    /// Runs the caller's SELECT text and returns its result sets as tables of a new DataSet; on an
    /// ODBC error it logs and returns the DataSet as filled so far, which may hold no tables.
    /// </summary>
    public DataSet Fill(string query) 
    {
        DataSet dataset=new DataSet();
         try
        {
            // ErrorLocation names the method and ErrorPosition advances after each step, so after
            // a failure the session shows how far the call got.
            HttpContext.Current.Session["ErrorLocation"] = "CDistributorItemLink Class, Fill Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection Object";
            conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
           
            // The adapter opens the connection itself for Fill and closes it again afterwards, so
            // no Open call is needed here.
            OdbcDataAdapter adapter = new OdbcDataAdapter(query, conn);
            // A timeout of zero lets the command wait without limit.
            adapter.SelectCommand.CommandTimeout = 0;
            adapter.Fill(dataset);            
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";            
            
         }     
        catch (OdbcException ex)
        {
            exp.WriteToLog("CDistributorItemLink Class, Fill Function", ex.ToString());

        }
        finally
        {
            // After Fill the connection is normally closed already, so this mainly covers an error
            // path that left it open.
            if ((conn.State == System.Data.ConnectionState.Open))
            {
                conn.Close();

            }
        }
        return dataset;

    }

    /// <summary>
    /// Executes a statement with no result set; unlike Fill, ODBC errors are logged and then
    /// rethrown to the caller.
    /// </summary>
    public void ExecuteNonQuery(string query) 
    {
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "CDistributorItemLink Class, ExecuteNonQuery Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection Object";
            conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            // Opened explicitly because a command, unlike a data adapter, needs an open
            // connection.
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Open";
            OdbcCommand com = new OdbcCommand(query, conn);
            com.ExecuteNonQuery();
            conn.Close();
            HttpContext.Current.Session["ErrorPosition"] = "After Connection Close";

        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("CDistributorItemLink Class, ExecuteNonQuery Function", ex.ToString());
            // Rethrows with the original stack after logging.
            throw;
        }
        finally
        {
            if ((conn.State == System.Data.ConnectionState.Open))
            {
                conn.Close();

            }
        }
    }
    /// <summary>
    /// Returns distributor-item links joined with item, distillery and the user rows that name the
    /// distributor and the distillery, as one table with ids and display names.
    /// </summary>
    public DataSet FillGrid(string where)
    {
        // usermaster is joined twice under the aliases distributor and distillery. The text ends
        // inside the WHERE clause, so the where argument must begin with a connector such as "and
        // ..." or with a clause such as "order by".
        string spName = "select PDistributor.DistributorId,distillerymaster.id as distilleryid,Pitem.ItemId,distributor.name as distributor,Pitem.Item,distillery.name as distillery from PDistributor,PItem,distillerymaster,distributorItemLink,usermaster distributor,  usermaster distillery where distributoritemlink.distributorid=PDistributor.DistributorId and  PDistributor.UserId=distributor.id and distributoritemlink.distilleryid=distillerymaster.id  and distillerymaster.userid=distillery.id and distributoritemlink.itemid=Pitem.ItemId";
        // An empty where leaves the join unfiltered.
        spName = spName + " " + where;
        DataSet dataset = new DataSet();

        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "CDistributorItemLink Class, FillGrid Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection Object";
            conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            OdbcDataAdapter adapter = new OdbcDataAdapter(spName, conn);
            adapter.SelectCommand.CommandTimeout = 0;
            adapter.Fill(dataset);

            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("CDistributorItemLink Class, FillGrid Function", ex.ToString());

        }
        finally
        {
            if ((conn.State == System.Data.ConnectionState.Open))
            {
                conn.Close();

            }
        }
        return dataset;
    }

}

/*
 * Reads and maintains rows of the subgroupmaster table over ODBC for an ASP.NET page. Its search
 * methods return a DataSet, GetBrandName returns an open reader, and Add, Edit and Delete change
 * the table and some dependent tables. Before each risky step, every method writes progress
 * markers to Session["ErrorLocation"] and Session["ErrorPosition"]. OdbcException is logged
 * through the Export instance and swallowed, except in GetBrandName, which rethrows. Most methods
 * reuse the connection, command, reader and adapter fields, so one Brands instance should run one
 * call at a time. Parameters are positional "?" markers and are bound in the order AddParameter is
 * called.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;

public class Brands
{
    /// <summary>
    /// Shared by most methods and reassigned on every open. The finally blocks close whatever
    /// connection was assigned last.
    /// </summary>
    OdbcConnection conn;
    OdbcCommand cmd;
    OdbcDataReader rdr;
    OdbcDataAdapter da;
    /// <summary>
    /// Receives the OdbcException text from each catch block through WriteToLog.
    /// </summary>
    Export exp = new Export();
	/// <summary>
	/// Supplies ReturnScaler in Edit, GetNextID in Add and getLabelName in Delete.
	/// </summary>
	GenClass genclassobj=new GenClass();

	public Brands()
	{
		
	}

    /// <summary>
    /// ODBC ignores parameter names and binds by position, so callers must add values in the same
    /// order as the "?" markers in the SQL. A null value becomes an empty string, so every marker
    /// always gets a value.
    /// </summary>
    private static void AddParameter(OdbcCommand command, string value)
    {
        command.Parameters.AddWithValue("?", value ?? "");
    }

    /// <summary>
    /// Returns the Id, Name and Alias of the group's rows, ordered by Name, in a table named
    /// "subgroupmaster". A value that contains % is used as the LIKE pattern unchanged, and any
    /// other non-empty value is wrapped as %value%. For example, Name "cola" with Alias "" gives
    /// "GroupId=? and ( Name like ?)" bound to [Group, "%cola%"]. If both are empty, only the group
    /// filter applies. On an OdbcException the returned DataSet is empty.
    /// </summary>
    public DataSet Search(string connectionString, string Name, string Alias,string Group)
    {
        DataSet ds = new DataSet();
        List<string> Values = new List<string>();
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "Brands Class, Search Function";
            string s = "select Id,Name,Alias from subgroupmaster where GroupId=?";
            Values.Add(Group);
            HttpContext.Current.Session["ErrorPosition"] = "Before If Condition";

            // Name and Alias must not be null, because Contains is called on them. The four
            // single-field branches exclude each other, so at most one of them adds a clause.
            if ((Name.Contains("%")) & (Alias == ""))
            {
                s =s+ " and ( Name like ?)";
                Values.Add(Name);
            }

            if (!(Name.Contains("%")) && (Alias == "") && (Name != ""))
            {
                s = s + " and ( Name like ?)";
                Values.Add("%" + Name + "%");
            }

            if ((Name == "") && (Alias.Contains("%")))
            {
                s = s + " and ( Alias like ?)";
                Values.Add(Alias);
            }

            if (!( Alias.Contains("%")) && Name == "" && Alias != "")
            {
                s = s + " and ( Alias like ?)";
                Values.Add("%" + Alias + "%");
            }

            // When both fields are set, they are used unchanged only if both contain %. Otherwise
            // both are wrapped. For example, Name "a%" with Alias "x" takes the else branch and
            // binds "%a%%" and "%x%" inside one parenthesised clause.
            if (Name != "" && Alias != "")
            {
                if (Name.Contains("%") && Alias.Contains("%"))
                {
                    s = s + " and ( Name like ?)";
                    Values.Add(Name);
                    s = s + " and ( Alias like ?)";
                    Values.Add(Alias);
                }

                else
                {
                    s = s + " and ( Name like ?";
                    Values.Add("%" + Name + "%");
                    s = s + " and Alias like ?)";
                    Values.Add("%" + Alias + "%");
                }
            }

            HttpContext.Current.Session["ErrorPosition"] = "After If Function";

            s = s +" ORDER BY Name";
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";
            da = new OdbcDataAdapter(s, conn);
            // A timeout of 0 lets the command wait with no limit.
            da.SelectCommand.CommandTimeout = 0;
            foreach (string Value in Values)
                AddParameter(da.SelectCommand, Value);
            // The connection is already open, so Fill leaves it open, and the finally block closes
            // it.
            da.Fill(ds, "subgroupmaster");
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For SubGroupMaster";
        }
        catch (OdbcException Error)
        {
            exp.WriteToLog("Brands Class, Search Function", Error.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
                conn.Close();
        }
        return ds;    
    }

    /// <summary>
    /// Works like Search, but a non-empty Division narrows the result to subgroup Ids listed as
    /// DivisionId in branchdivisionitem for items that match that condition in pitem.
    /// </summary>
    public DataSet SearchDivisionWise(string connectionString, string Name, string Alias, string Group,string Division)
    {
        string DivisonSeperator = "";
        DataSet ds = new DataSet();
        List<string> Values = new List<string>();
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "Brands Class, Search Function";
            if (Division != "")
            {
                // Division is spliced into the SQL as text, not bound as a parameter. It must
                // therefore be a complete predicate over pitem and adds no "?" marker.
                DivisonSeperator = " and id in (select distinct DivisionId from branchdivisionitem where itemid in (select itemid from pitem where " + Division + "))";
            }

            // The division clause comes directly after GroupId=?. Since it adds no marker, the
            // bound values stay in the order [Group, then any name or alias values], the same as
            // in Search.
            string s = "select Id,Name,Alias from subgroupmaster where GroupId=?" + DivisonSeperator;
            Values.Add(Group);
            HttpContext.Current.Session["ErrorPosition"] = "Before If Condition";

            if ((Name.Contains("%")) & (Alias == ""))
            {
                s = s + " and ( Name like ?)";
                Values.Add(Name);
            }

            if (!(Name.Contains("%")) && (Alias == "") && (Name != ""))
            {
                s = s + " and ( Name like ?)";
                Values.Add("%" + Name + "%");
            }

            if ((Name == "") && (Alias.Contains("%")))
            {
                s = s + " and ( Alias like ?)";
                Values.Add(Alias);
            }

            if (!(Alias.Contains("%")) && Name == "" && Alias != "")
            {
                s = s + " and ( Alias like ?)";
                Values.Add("%" + Alias + "%");
            }

            if (Name != "" && Alias != "")
            {
                if (Name.Contains("%") && Alias.Contains("%"))
                {
                    s = s + " and ( Name like ?)";
                    Values.Add(Name);
                    s = s + " and ( Alias like ?)";
                    Values.Add(Alias);
                }

                else
                {
                    s = s + " and ( Name like ?";
                    Values.Add("%" + Name + "%");
                    s = s + " and Alias like ?)";
                    Values.Add("%" + Alias + "%");
                }
            }

            HttpContext.Current.Session["ErrorPosition"] = "After If Function";

            s = s + " ORDER BY Name";
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";
            da = new OdbcDataAdapter(s, conn);
            da.SelectCommand.CommandTimeout = 0;
            foreach (string Value in Values)
                AddParameter(da.SelectCommand, Value);
            da.Fill(ds, "subgroupmaster");
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For SubGroupMaster";
        }
        catch (OdbcException Error)
        {
            exp.WriteToLog("Brands Class, Search Function", Error.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
                conn.Close();
        }
        return ds;
    }

    /// <summary>
    /// Returns the group's subgroups that are linked through ITEMDETAILS to items in the divisions
    /// given by fnGetCustomersOfUser for the login id. Unlike the other searches, a value without %
    /// is matched exactly with "=", not wrapped in wildcards.
    /// </summary>
    public DataSet SearchBrand(string connectionString, string Name, string Alias, string Group,string strLoginId)
    {
        DataSet ds = new DataSet();
        List<string> Values = new List<string>();
        // The connection is created before the try block so the finally block always has a
        // connection to test.
        conn = new OdbcConnection(connectionString);
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "Brands Class, Search Function";
            // The login id and group are bound first, in that order, and any name or alias values
            // follow. The string ends with a space, so the "and" clauses appended below stay
            // separated from it.
            string s = "select Id,Name,Alias from subgroupmaster where Id in (SELECT SubGroupId FROM ITEMDETAILS where ItemId in (select ItemId from branchdivisionitem where divisionid in (select distinct DivisionId from fnGetCustomersOfUser(?))) and GroupId =?) ";
            Values.Add(strLoginId);
            Values.Add(Group);


            HttpContext.Current.Session["ErrorPosition"] = "Before If Condition";

            if ((Name.Contains("%")) & (Alias == ""))
            {
                s = s + "and ( Name like ?)";
                Values.Add(Name);
            }

            if (!(Name.Contains("%")) && (Alias == "") && (Name != ""))
            {
                s = s + "and ( Name = ?)";
                Values.Add(Name);
            }

            if ((Name == "") && (Alias.Contains("%")))
            {
                s = s + " and ( Alias like ?)";
                Values.Add(Alias);
            }

            if (!(Alias.Contains("%")) && Name == "" && Alias != "")
            {
                s = s + " and ( Alias = ?)";
                Values.Add(Alias);
            }

            if (Name != "" && Alias != "")
            {
                if (Name.Contains("%") && Alias.Contains("%"))
                {
                    s = s + "and ( Name like ?)";
                    Values.Add(Name);
                    s = s + " and ( Alias like ?)";
                    Values.Add(Alias);
                }

                else
                {
                    // When either field lacks %, both fields are compared with "=". For example,
                    // Name "Cola%" with Alias "CL" binds the literal text "Cola%" as an exact
                    // match.
                    s = s + "and ( Name = ?";
                    Values.Add(Name);
                    s = s + " and Alias = ?)";
                    Values.Add(Alias);
                }
            }

            HttpContext.Current.Session["ErrorPosition"] = "After If Function";

            s = s + " ORDER BY Name";
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";
            da = new OdbcDataAdapter(s, conn);
            da.SelectCommand.CommandTimeout = 0;
            foreach (string Value in Values)
                AddParameter(da.SelectCommand, Value);
            da.Fill(ds, "subgroupmaster");
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For SubGroupMaster";
        }
        catch (OdbcException Error)
        {
            exp.WriteToLog("Brands Class, Search Function", Error.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
                conn.Close();
        }
        return ds;
    }

    /// <summary>
    /// Returns a reader over Name, Alias, IsDefault and ErpCode for one group and Id. With
    /// CommandBehavior.CloseConnection, closing the reader closes the connection, so the caller
    /// must close it. There is no finally block because the connection has to stay open while the
    /// reader is in use.
    /// </summary>
    public OdbcDataReader GetBrandName(string connectionString, string Group,string ID)
    {
		HttpContext.Current.Session["ErrorLocation"] = "Brands Class, GetBrandName Function";
        conn = new OdbcConnection(connectionString);
        try
        {
            HttpContext.Current.Session["ErrorPosition"] = "Before Creating OdbcConnection Object";
            string sql = "select Name,Alias,IsDefault,ErpCode from subgroupmaster where GroupId=? and Id =?";
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";
            cmd = new OdbcCommand(sql, conn);
            AddParameter(cmd, Group);
            AddParameter(cmd, ID);
            rdr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader";
        }
        catch (OdbcException Error)
        {
            // On failure the error is logged, the connection is closed and the exception is
            // rethrown, so callers see the error instead of a null reader.
            exp.WriteToLog("Brands Class, GetBrandName Function", Error.ToString());
            conn.Close();
            throw;
        }
        return rdr;
    }

    /// <summary>
    /// Updates one row, then copies the new Name and Alias into denormalised columns of other
    /// tables. Those column names are built from Group. For example, Group "BRAND" gives "update
    /// PITEM set BRAND=?, BRANDAlias=? where BRANDId=?". A Check of '1' makes this row the group's
    /// default.
    /// </summary>
    public void Edit(string connectionString, string Group, string Id, string Name, string Alias, char Check,bool IsDiffImport,string ERPCode)
    {
        conn = new OdbcConnection(connectionString);
        String Today = DateTime.Today.ToString("dd-MM-yyyy");
        
        try
        {
            // Every row in the group is cleared to IsDefault 0 first. The update below then sets
            // this row's IsDefault from Check, so after a '1' edit only this row in the group
            // holds 1.
            if (Check == '1')
            {
                string IsDefault = "UPDATE SUBGROUPMASTER SET IsDefault = 0 where GROUPID = ?";                
                conn.Open();
                cmd = new OdbcCommand(IsDefault, conn);
                AddParameter(cmd, Group);
                cmd.ExecuteNonQuery();
                cmd.Dispose();
                conn.Close();
            }
            
            HttpContext.Current.Session["ErrorLocation"] = "Brands Class, Edit Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection Object";
            string s = "update subgroupmaster set Name=?, Alias=?, IsDefault=?,ErpCode=?,LASTEDITDATE=getdate() where GroupId=? and Id=?";
            // The earlier connection was closed after the reset, so a new one is opened for the
            // main update.
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Open";
            cmd = new OdbcCommand(s, conn);
            AddParameter(cmd, Name);
            AddParameter(cmd, Alias);
            AddParameter(cmd, Check.ToString());
            AddParameter(cmd, ERPCode);
            AddParameter(cmd, Group);
            AddParameter(cmd, Id);
            cmd.ExecuteNonQuery();

                // This reader runs on the connection still open from the main update. Closing it
                // with CloseConnection releases that connection even after the conn field is
                // reassigned inside the loop.
                OdbcCommand cmd1 = new OdbcCommand("select distinct GroupId, Applicable from GROUPAPPLICABILITY where Applicable in ('ITEM','CUSTOMER','DISTRIBUTOR')", conn);
                OdbcDataReader rdr1=cmd1.ExecuteReader(CommandBehavior.CloseConnection);
                while (rdr1.Read())
                {
                // Only rows whose GroupId equals Group act. ITEM applicability updates both PITEM
                // and PITEMCOMPETITION, while CUSTOMER and DISTRIBUTOR each update one table.
                if (rdr1["GroupId"].ToString()==Group && rdr1["Applicable"].ToString()=="ITEM")
                {
                    s = "update PITEM set " + Group + "=?, " + Group + "Alias=? where " + Group+ "Id=?";
                    conn = new OdbcConnection(connectionString);
                    conn.Open();
                    HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Open";
                    cmd = new OdbcCommand(s, conn);
                    AddParameter(cmd, Name);
                    AddParameter(cmd, Alias);
                    AddParameter(cmd, Id);
                    cmd.ExecuteNonQuery();
                    conn.Close();

                    s = "update PITEMCOMPETITION set " + Group + "=?, " + Group + "Alias=? where " + Group + "Id=?";
                    conn = new OdbcConnection(connectionString);
                    conn.Open();
                    HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Open";
                    cmd = new OdbcCommand(s, conn);
                    AddParameter(cmd, Name);
                    AddParameter(cmd, Alias);
                    AddParameter(cmd, Id);
                    cmd.ExecuteNonQuery();
                    conn.Close();
                }

                if (rdr1["GroupId"].ToString() == Group && rdr1["Applicable"].ToString() == "CUSTOMER")
                {
                    s = "update PCUSTOMER set " + Group + "=?, " + Group + "Alias=? where " + Group + "Id=?";
                    conn = new OdbcConnection(connectionString);
                    conn.Open();
                    HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Open";
                    cmd = new OdbcCommand(s, conn);
                    AddParameter(cmd, Name);
                    AddParameter(cmd, Alias);
                    AddParameter(cmd, Id);
                    cmd.ExecuteNonQuery();
                    conn.Close();
                }

                if (rdr1["GroupId"].ToString() == Group && rdr1["Applicable"].ToString() == "DISTRIBUTOR")
                {
                    s = "update PDISTRIBUTOR set " + Group + "=?, " + Group + "Alias=? where " + Group + "Id=?";
                    conn = new OdbcConnection(connectionString);
                    conn.Open();
                    HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Open";
                    cmd = new OdbcCommand(s, conn);
                    AddParameter(cmd, Name);
                    AddParameter(cmd, Alias);
                    AddParameter(cmd, Id);
                    cmd.ExecuteNonQuery();
                    conn.Close();
                }
            }
            rdr1.Close();


                // For these two groups, the sequence columns keep a prefix and the new name or
                // alias is appended. In SQL Server, substring(x,0,5) returns the first four
                // characters, so "ABCDold" becomes "ABCD" plus Name. This connection is left open
                // and closed at the end of the try block.
                if (Group == "OCTROIZONE" || Group == "CUSTOMERCLASS")
            {
                s = "update PCUSTOMER set " + Group + "SEQUENCE=substring(" + Group + "SEQUENCE,0,5) + ?, " + Group + "AliasSEQUENCE=substring(" + Group + "AliasSEQUENCE,0,5) + ? where " + Group + "Id=?";
                conn = new OdbcConnection(connectionString);
                conn.Open();
                HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Open";
                cmd = new OdbcCommand(s, conn);
                AddParameter(cmd, Name);
                AddParameter(cmd, Alias);
                AddParameter(cmd, Id);
                cmd.ExecuteNonQuery();
            }

            // The prefix kept is the digit count of the largest numeric itemmaster id plus two.
            // For example, a maximum id of 12345 gives length 7. If ReturnScaler returns an empty
            // string, length stays 0, substring(col,1,0) is empty, and the column holds only the
            // new value.
            if (Group == "ITEM" || Group == "ITEMSIZE" || Group == "BRAND")
            {
                int length = 0;
                string Result="";
                Result = genclassobj.ReturnScaler(connectionString, "select len(max(cast(id as int))) from itemmaster");
                if(Result!=string.Empty)
                     {
                        length =Convert.ToInt32(Result);
                        length=length+2;
                     }

                    s = "update PITEM set " + Group + "SEQUENCE=substring(" + Group + "SEQUENCE,1," + length + ") + ?, " + Group + "AliasSEQUENCE=substring(" + Group + "AliasSEQUENCE,1," + length +") + ? where " + Group + "Id=?";
                    conn = new OdbcConnection(connectionString);
                    conn.Open();
                    HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Open";
                    cmd = new OdbcCommand(s, conn);
                    AddParameter(cmd, Name);
                    AddParameter(cmd, Alias);
                    AddParameter(cmd, Id);
                    cmd.ExecuteNonQuery();
                    conn.Close();


                    s = "update PITEMCOMPETITION set " + Group + "SEQUENCE=substring(" + Group + "SEQUENCE,1," + length + ") + ?, " + Group + "AliasSEQUENCE=substring(" + Group + "AliasSEQUENCE,1," + length + ") + ? where " + Group + "Id=?";
                    conn = new OdbcConnection(connectionString);
                    conn.Open();
                    HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Open";
                    cmd = new OdbcCommand(s, conn);
                    AddParameter(cmd, Name);
                    AddParameter(cmd, Alias);
                    AddParameter(cmd, Id);
                    cmd.ExecuteNonQuery();
                
            }
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
            // Disposes whichever command ran last and closes the connection left open by the
            // sequence updates.
            cmd.Dispose();
            conn.Close();
            HttpContext.Current.Session["ErrorPosition"] = "After Connection Close";
        }
        catch (OdbcException Error)
        {
            exp.WriteToLog("Brands Class, Edit Function", Error.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
                conn.Close();
        }
    }

    /// <summary>
    /// Deletes one row only when no dependent row refers to it. Otherwise it writes an "In Use"
    /// alert script to the response. After a successful delete it also removes the sequence row for
    /// CUSTOMERCLASS and OCTROIZONE, then writes scripts that click the opener window's
    /// btnSelectedRecord and show a success alert.
    /// </summary>
    public void Delete(string connectionString,string Group,string Id)
    {
        string s = "";
        string sql = "";
        List<string> CheckValues = new List<string>();
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "Brands Class, Delete Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection Object";
            sql = "Delete subgroupmaster where groupid=? and id=?";
            // Each group name appears in only one of these lists, so s is assigned once. The
            // distributor check binds two values, Group and Id, in that order.
            if (Group.Equals("BRAND") || Group.Equals("FLAVOUR") || Group.Equals("ITEMSIZE") || Group.Equals("ITEMTYPE") || Group.Equals("ITEMGROUP") || Group.Equals("ITEMCLASS") || Group.Equals("ITEMSUBGROUP")) { s = "select * from ItemDetails where SubGroupId=?"; CheckValues.Add(Id); }
            if (Group.Equals("LICENCETYPE") || Group.Equals("OCTROIZONE") || Group.Equals("CUSTOMERGROUP") || Group.Equals("CUSTOMERCLASS") || Group.Equals("BRANCH") || Group.Equals("CUSTOMERCLASS2") || Group.Equals("CUSTOMERSEGMENT") || Group.Equals("CUSTOMERSUBSEGMENT")) { s = "select * from CustomerDetails where SubGroupId=?"; CheckValues.Add(Id); }
            if (Group.Equals("DIVISION")) { s = "select * from branchdivisionitem where divisionid=?"; CheckValues.Add(Id); }
            if (Group.Equals("DISTRIBUTORGROUP") || Group.Equals("DISTRIBUTORTYPE")) { s = "select * from distributordetails where groupid=? and subgroupid=?"; CheckValues.Add(Group); CheckValues.Add(Id); }
		
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Open";
            cmd = new OdbcCommand(s, conn);
            foreach (string Value in CheckValues)
                AddParameter(cmd, Value);
            // This local reader hides the rdr field. Any returned row at all counts as the row
            // being in use.
            OdbcDataReader rdr = cmd.ExecuteReader();
            // The label has its last two characters cut off in both alerts, so getLabelName must
            // return at least two characters.
            string GroupName = genclassobj.getLabelName(Group);
            if (rdr.Read())
            {
                HttpContext.Current.Response.Write("<script language='javascript'> {alert('" + GroupName.Substring(0, GroupName.Length - 2) + " In Use,Cant Delete.');} </script>");
            }
            else
            {
                // The reader has to be closed before the same connection can run the delete
                // command.
                rdr.Close();
                cmd = new OdbcCommand(sql, conn);
                AddParameter(cmd, Group);
                AddParameter(cmd, Id);
                cmd.ExecuteNonQuery();
                cmd.Dispose();
                conn.Close();

                if (Group == "CUSTOMERCLASS" || Group == "OCTROIZONE")
                {
                    sql = "Delete subgroupmastersequence where subgroupid=?";
                    conn = new OdbcConnection(connectionString);
                    conn.Open();
                    cmd = new OdbcCommand(sql, conn);
                    AddParameter(cmd, Id);
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();
                    conn.Close();
                }

                // The opener's button is clicked only if it exists, which lets the parent page
                // react to the deletion.
                string JS = "<SCRIPT language=javascript>var Button=window.opener.document.getElementById('btnSelectedRecord'); if(Button!=null) {Button.click(); }</SCRIPT>";
                HttpContext.Current.Response.Write(JS);
                HttpContext.Current.Response.Write("<script language='javascript'> {alert('" + GroupName.Substring(0, GroupName.Length - 2) + "Succesfuly Delete Record.');} </script>");
                
            }
            
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
        }
        catch (OdbcException Error)
        {
            exp.WriteToLog("Brands Class, Edit Function", Error.ToString());
        }
        finally
        {
            // Disposes the cmd field, which holds the last command assigned, whether or not the
            // delete ran.
            cmd.Dispose();
            if (conn.State == ConnectionState.Open)
                conn.Close();
        }

    }


    /// <summary>
    /// Inserts a new row, optionally making it the group's default as Edit does, then adds a
    /// display-order row for groups that keep one.
    /// </summary>
    public void Add(string connectionString,string BrandId,string Group, string BrandName,string BrandAlias, char Check,string ERPCode)
    {
        String Today = DateTime.Today.ToString("dd-MM-yyyy");
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "Brands Class, Add Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection Object";
            if (Check == '1')
            {
                string IsDefault = "UPDATE SUBGROUPMASTER SET IsDefault = 0 where GROUPID = ?";
                conn = new OdbcConnection(connectionString);
                conn.Open();
                cmd = new OdbcCommand(IsDefault, conn);
                AddParameter(cmd, Group);
                cmd.ExecuteNonQuery();
                cmd.Dispose();
                conn.Close();
            }
            
            // No column list is given, so the six bound values and the two getdate() calls must
            // match the table's column order: Id, group, name, alias, default flag, ERP code.
            string s = "insert into subgroupmaster values(?,?,?,?,?,?,getdate(),getdate())";
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Open";
            cmd = new OdbcCommand(s, conn);
            AddParameter(cmd, BrandId);
            AddParameter(cmd, Group);
            AddParameter(cmd, BrandName);
            AddParameter(cmd, BrandAlias);
            AddParameter(cmd, Check.ToString());
            AddParameter(cmd, ERPCode);
            cmd.ExecuteNonQuery();
            cmd.Dispose();
            conn.Close();

            if (Group == "CUSTOMERCLASS" || Group == "OCTROIZONE")
            {
                string SequenceTable;
                int DO;
                // This FROM and WHERE fragment, with Group quoted into it, is passed to GetNextID
                // as its table argument. The next Displayorder is therefore taken over only the
                // sequence rows of this group.
                SequenceTable = "subgroupmastersequence,SUBGROUPMASTER where SUBGROUPMASTER.Id = SubGroupMasterSequence.SubGroupId and SUBGROUPMASTER.GroupId ='" + Group + "'";                
                DO = genclassobj.GetNextID(connectionString, SequenceTable, "Displayorder");
                s = "insert into subgroupmastersequence values(?,?)";
                conn = new OdbcConnection(connectionString);
                conn.Open();
                cmd = new OdbcCommand(s, conn);
                AddParameter(cmd, BrandId);
                AddParameter(cmd, DO.ToString());
                cmd.ExecuteNonQuery();
                cmd.Dispose();
                conn.Close();
            }

            if (Group == "ITEMSIZE")
            {
                int DO;                                    
                // Item sizes get their next SEQUENCE value from SIZESEQUENCE and are stored
                // against the new Id.
                DO = genclassobj.GetNextID(connectionString, "SIZESEQUENCE", "SEQUENCE");
                s = "insert into SIZESEQUENCE values(?,?)";
                conn = new OdbcConnection(connectionString);
                conn.Open();
                cmd = new OdbcCommand(s, conn);
                AddParameter(cmd, BrandId);
                AddParameter(cmd, DO.ToString());
                cmd.ExecuteNonQuery();
                cmd.Dispose();
                conn.Close();
            }

            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
        }
        catch (OdbcException Error)
        {
            exp.WriteToLog("Brands Class, Add Function", Error.ToString());
        }
        finally
        {
            cmd.Dispose();
            if (conn.State == ConnectionState.Open)
                conn.Close();
        }
    }

    /// <summary>
    /// Returns the next Id as the largest Id across all groups plus one, left-padded with zeros to
    /// 15 characters. For example, a maximum of "000000000000041" gives "000000000000042", and an
    /// empty table gives "000000000000001". On an OdbcException the method returns "".
    /// </summary>
    public string GetBrandId(string connectionString)
    {
        int BrandID;
        string BID="";
        // Local variables hide the conn, cmd and rdr fields, so this method leaves the shared
        // state unchanged.
        OdbcConnection conn = new OdbcConnection(connectionString);
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "Brands Class, GetBrandId Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection Object";
            string s = "select max(Id) from subgroupmaster";
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Open";
            OdbcCommand cmd = new OdbcCommand(s, conn);
            OdbcDataReader rdr = cmd.ExecuteReader();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader";
            // An aggregate with no GROUP BY always returns exactly one row, so Read always lands
            // on the max value, which is null when the table is empty.
            rdr.Read();
            if (rdr[0].ToString() == "")
            {
                BrandID = 0;
            }
            else
            {
            // The value is parsed as base 10, so leading zeros from padding are accepted.
            BrandID = Convert.ToInt32(rdr[0].ToString(), 10);
            }
            BrandID++;
            BID = BrandID.ToString();
            BID = BID.PadLeft(15, '0');
            HttpContext.Current.Session["ErrorPosition"] = "After Getting Id";
        }
        catch (OdbcException Error)
        {
             exp.WriteToLog("Brands Class, GetBrandId Function", Error.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
                conn.Close();
        }
        return BID;
    }
}

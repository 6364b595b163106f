/*
 * Converts ADO.NET results and nested dictionaries between row-shaped forms. Readers and
 * DataTables become lists of column-name-to-value dictionaries, or a single dictionary holding the
 * first row. Lists of dictionaries whose values may hold child dictionary collections become a
 * DataTable with one row per child collection, and the parent's values are repeated on each row.
 * Repeat supports that flattening, and GetDict turns a two-column table into a key-to-value map.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Dynamic;
using System.Web;
using System.ComponentModel;
using System.Data.Common;

namespace JALTELIO.Helper
{
    public static class DataClass
    {
        public static List<Dictionary<string, Object>> Read(DbDataReader reader)
        {
            var data = new List<Dictionary<string, Object>>();
            // Enumerating the reader yields one record per row, and TypeDescriptor exposes that
            // record's columns as properties named after the columns. A repeated column name makes
            // the Add below throw.
            foreach (var row in reader)
            {
                IDictionary<string, object> expandoDict = new ExpandoObject() as IDictionary<string, object>;
                foreach (PropertyDescriptor propertyDescriptor in TypeDescriptor.GetProperties(row))
                {
                    var obj = propertyDescriptor.GetValue(row);
                    expandoDict.Add(propertyDescriptor.Name, obj);
                }
                data.Add(new Dictionary<string, object>(expandoDict));
            }
            return data;
        }
        public static List<Dictionary<string, Object>> ReadDT(DataTable dt)
        {
            var data = new List<Dictionary<string, Object>>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                Dictionary<string, object> row
                     = new Dictionary<string, Object>();
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    // Every value is stored as its ToString text, so numbers become strings and
                    // DBNull becomes an empty string.
                    row.Add(dt.Columns[j].ColumnName.ToString(), dt.Rows[i][j].ToString());
                }
                data.Add(new Dictionary<string, object>(row));
            }
            return data;
        }
        public static Dictionary<string, Object> ReadDictionary(DbDataReader reader)
        {
            var data = new Dictionary<string, Object>();
            // Only the first row is read. With no rows, the empty dictionary is returned, and
            // duplicate column names make ToDictionary throw.
            while (reader.Read())
            {
                data = Enumerable.Range(0, reader.FieldCount).ToDictionary(reader.GetName, reader.GetValue);
                break;
            }
            return data;
        }
        /// <summary>
        /// Columns come from the first parent holding a child collection, or else from the first
        /// parent: its string-valued keys, then every key of the first child collection's
        /// dictionaries. Each parent adds one row per child collection, taking values from that
        /// collection's first dictionary. For example, {Name:"A", C1:[{X:"1"}], C2:[{X:"2"}]} gives
        /// two rows, with Name "A" on both and X "1" then "2". An empty child collection makes
        /// First throw.
        /// </summary>
        private static DataTable CreateTable(IEnumerable<IDictionary<string, object>> parents)
        {
            var table = new DataTable();
            var firstParentWithChildren = parents.FirstOrDefault(x => x.Values.OfType<IEnumerable<IDictionary<string, object>>>().Any());

            var parent = firstParentWithChildren ?? parents.FirstOrDefault();

            if (parent == null) return table;

            var columns = parent.Where(x => x.Value is string).Select(x => x.Key)
                .Concat(firstParentWithChildren == null ? Enumerable.Empty<string>() : firstParentWithChildren.Values.OfType<IEnumerable<IDictionary<string, object>>>().First().SelectMany(x => x.Keys))
                .Select(x => new DataColumn(x))
                .ToArray();

            table.Columns.AddRange(columns);

            foreach (var parentDictionary in parents)
            {
                var children = parentDictionary.Values.OfType<IEnumerable<IDictionary<string, object>>>().ToArray();

                var noOfRows = children.Any() ? children.Length : 1;

                var parentFields = parentDictionary.Where(x => x.Value is string)
                    .Repeat(noOfRows).ToLookup(x => x.Key, x => x.Value);

                var childFields = children
                    .SelectMany(x => x.First()).ToLookup(x => x.Key, x => x.Value);

                var valuesByColumn = parentFields.Concat(childFields).ToDictionary(x => x.Key, x => x.ToArray());

                var rowIndices = Enumerable.Range(0, noOfRows)
                    .Select(x => new { relativeIndex = x, actualIndex = table.Rows.IndexOf(table.Rows.Add()) }).ToArray();

                foreach (DataColumn column in table.Columns)
                {
                    if (valuesByColumn.TryGetValue(column.ColumnName, out var columnValues))
                    {
                        foreach (var item in rowIndices)
                        {
                            table.Rows[item.actualIndex][column] = columnValues[item.relativeIndex];
                        }
                    }
                }
            }

            return table;
        }
        public static DataTable CreateDictionaryToTable(IEnumerable<IDictionary<string, Object>> parents)
        {
            var table = new DataTable();            
            foreach (var parentDictionary in parents)
            {
                var children = parentDictionary.Values.OfType<IEnumerable<IDictionary<string, object>>>().ToArray();

                var noOfRows = children.Any() ? children.Length : 1;

                // Unlike CreateTable, every parent value is repeated, including the child
                // collections themselves, so their keys become columns too.
                var parentFields = parentDictionary.Repeat(noOfRows)
                    .ToLookup(x => x.Key, x => x.Value);

                var childFields = children
                    .SelectMany(x => x.First()).ToLookup(x => x.Key, x => x.Value);

                var valuesByColumn = parentFields.Concat(childFields).ToDictionary(x => x.Key, x => x.ToArray());

                // Columns are added as new keys appear, so rows added earlier hold DBNull in
                // columns first seen in a later dictionary.
                var parentcolumns = valuesByColumn.Select(p => p.Key).Except(table.Columns.Cast<DataColumn>().Select(x => x.ColumnName))
                    .Select(x => new DataColumn(x))
                    .ToArray();
                table.Columns.AddRange(parentcolumns);

                var targetRows = new int[noOfRows];
                for (int i = 0; i < noOfRows; i++)
                    targetRows[i] = table.Rows.IndexOf(table.Rows.Add());

                foreach (DataColumn column in table.Columns)
                {
                    if (valuesByColumn.TryGetValue(column.ColumnName, out var columnValues))
                    {
                        for (int i = 0; i < targetRows.Length; i++)
                            table.Rows[targetRows[i]][column] = columnValues[i];
                    }
                }
            }

            return table;
        }
        public static IEnumerable<T> Repeat<T>(this IEnumerable<T> source, int times)
        {
            // Materialising first means source is enumerated only once. A times of zero yields
            // nothing, and a negative one makes Range throw.
            source = source.ToArray();
            return Enumerable.Range(0, times).SelectMany(_ => source);
        }
        public static Dictionary<Object, Object> GetDict(DataTable dt)
        {
            // Column 0 becomes the key and column 1 the value. A repeated or null key makes
            // ToDictionary throw.
            return dt.AsEnumerable().ToDictionary<DataRow, object, object>(row => row.Field<object>(0),
                                    row => row.Field<object>(1));
        }
    }
}

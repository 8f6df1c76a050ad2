/*
 * Helpers that read the first table of a DataSet: an existence check, its first row, a single
 * value from its first cell, and a builder that passes each row's typed column values into one
 * drareFen named after that table. HaveData, GetData and GetCount use the same guard: a non-null
 * set, at least one table, and at least one row in that table. GetInsert relies on HaveData for
 * that guard, so an empty or missing set gives false, null, 0 or null rather than an exception.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data.Common;

namespace quadaDex
{
    public class DataProvider
    {
        /// <summary>
        /// Each member is given an explicit number, so an int stored or passed elsewhere maps back
        /// to the same member even if the members are reordered.
        /// </summary>
        public enum DataProviderType
        {
            OdbcDataProvider = 0,
            // 摘要:
            //     OLE DB 数据库。
            OleDbDataProvider = 1,
            OracleDataProvider = 2,
            // 摘要:
            //     SQL Server 数据库（7.0 版或更高版本）。
            SqlDataProvider = 3,
            // 摘要:
            //     SQLITE数据库。
            SQLiteDataProvider = 4,
        }
        /// <summary>
        /// The table count is checked before indexing Tables[0], so a DataSet with no tables gives
        /// false instead of throwing.
        /// </summary>
        public bool HaveData(DataSet ds)
        {
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Returns the row itself, not a copy, so changes made through it land in the DataSet.
        /// </summary>
        public DataRow GetData(DataSet ds)
        {
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                return ds.Tables[0].Rows[0];
            else
                return null;
        }
        /// <summary>
        /// Reads only the cell at row 0, column 0, so it suits a one-cell result. For example, a
        /// first table whose single cell holds 5 gives 5. With no rows it gives 0 and never calls
        /// ToInt.
        /// </summary>
        public int GetCount(DataSet ds)
        {
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                return ds.Tables[0].Rows[0][0].ToInt(0);
            else
                return 0;
        }
        /// <summary>
        /// Builds one drareFen for the first table's name, adding fields for every row into that
        /// same object. Returns null when the first table has no rows.
        /// </summary>
        public drareFen GetInsert(DataSet ds)
        {
            if (HaveData(ds))
            {
                drareFen sql = new drareFen(ds.Tables[0].TableName);
                // Every row adds into the same sql object, so a two-row table with three usable
                // columns makes six AddField calls on it.
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    for (int j = 0; j < ds.Tables[0].Columns.Count; j++)
                    {
                        DataColumn colData = ds.Tables[0].Columns[j];
                        // Auto-increment columns and any column named id in any letter case, such
                        // as Id or ID, fall into these empty branches and add no field.
                        if (colData.AutoIncrement == true)
                        {
                        }
                        else if (colData.ColumnName.ToLower() == "id")
                        {
                        }
                        else if (colData.DataType == typeof(string))
                        {
                            sql.AddField(colData.ColumnName, ds.Tables[0].Rows[i][colData].ToString());
                        }
                        else if (colData.DataType == typeof(int))
                        {
                            sql.AddField(colData.ColumnName, ds.Tables[0].Rows[i][colData].ToInt(0));
                        }
                        else if (colData.DataType == typeof(long))
                        {
                            sql.AddField(colData.ColumnName, ds.Tables[0].Rows[i][colData].ToInt64(0));
                        }
                        else if (colData.DataType == typeof(decimal))
                        {
                            sql.AddField(colData.ColumnName, ds.Tables[0].Rows[i][colData].ToDecimal(0));
                        }
                        else if (colData.DataType == typeof(DateTime))
                        {
                            // A DateTime column passes 1900-01-01 to ToDateTime as its fallback
                            // value.
                            sql.AddField(colData.ColumnName, ds.Tables[0].Rows[i][colData].ToDateTime(Convert.ToDateTime("1900-01-01")));
                        }
                        else if (colData.DataType == typeof(double))
                        {
                            sql.AddField(colData.ColumnName, ds.Tables[0].Rows[i][colData].ToDouble(0));
                        }
                        else if (colData.DataType == typeof(bool))
                        {
                            sql.AddField(colData.ColumnName, ds.Tables[0].Rows[i][colData].ToBool());
                        }
                    }
                }
                return sql;
            }
            else
                return null;
        }
    }
}

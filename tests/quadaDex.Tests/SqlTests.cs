/*
 * Checks drareFen and DataProvider. drareFen collects field name and value pairs, plus extra
 * parameters, for one table and builds parameterised INSERT and UPDATE text. DataProvider reads
 * the first table of a DataSet and turns its rows into a drareFen. The expected SQL strings keep
 * the builder's exact spacing, so any change to its whitespace breaks these checks.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Xunit;

namespace quadaDex.Tests
{
    public class SqlTests
    {
        [Fact]
        public void BuildsInsertAndUpdateWithParameters()
        {
            drareFen sql = new drareFen("users");
            sql.AddField("name", "ann");
            sql.AddField("age", 30);
            sql.AddField("born", new DateTime(1990, 1, 2));
            // AddParameter adds a parameter with no column. It appears in GetSqlParameter, after
            // the fields, but in neither statement.
            sql.AddParameter("id", 7);

            Assert.Equal("Insert   Into  users(name,age,born)  values (@name,@age,@born)", sql.GetInsertSQL());
            // The UPDATE text puts each column in brackets and has no WHERE clause.
            Assert.Equal("Update   users  Set [name]=@name,[age]=@age,[born]=@born", sql.GetUpdateSQL());

            SqlParameter[] ps = sql.GetSqlParameter();
            Assert.Equal(new[] { "@name", "@age", "@born", "@id" }, ps.Select(p => p.ParameterName));
            Assert.Equal(new object[] { "ann", 30, new DateTime(1990, 1, 2), 7 }, ps.Select(p => p.Value));

            sql.Clear();
            Assert.Empty(sql.GetSqlParameter());
            // Once cleared, the builder has no fields and building an INSERT throws
            // ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => sql.GetInsertSQL());
        }

        private static DataSet Table()
        {
            // The table holds an ID column, an auto-increment column, a byte array column and null
            // cells of most types, which are the cases GetInsert skips or defaults.
            DataTable table = new DataTable("items");
            table.Columns.Add("ID", typeof(int));
            DataColumn auto = table.Columns.Add("seq", typeof(int));
            auto.AutoIncrement = true;
            table.Columns.Add("name", typeof(string));
            table.Columns.Add("qty", typeof(int));
            table.Columns.Add("big", typeof(long));
            table.Columns.Add("price", typeof(decimal));
            table.Columns.Add("when", typeof(DateTime));
            table.Columns.Add("rate", typeof(double));
            table.Columns.Add("ok", typeof(bool));
            table.Columns.Add("blob", typeof(byte[]));
            table.Rows.Add(1, null, "pen", 3, 9L, 1.5m, DBNull.Value, 0.5, true, new byte[1]);
            table.Rows.Add(2, null, "ink", DBNull.Value, DBNull.Value, DBNull.Value, new DateTime(2021, 5, 6), DBNull.Value, DBNull.Value, null);
            DataSet ds = new DataSet();
            ds.Tables.Add(table);
            return ds;
        }

        [Fact]
        public void DataSetHelpersReadTheFirstTable()
        {
            DataProvider dp = new DataProvider();
            DataSet ds = Table();
            Assert.True(dp.HaveData(ds));
            Assert.Equal("pen", dp.GetData(ds)["name"]);
            // GetCount reads a number from the first row's first cell, here ID 1.
            Assert.Equal(1, dp.GetCount(ds));

            DataSet empty = new DataSet();
            Assert.False(dp.HaveData(empty));
            // Null, a DataSet with no tables, and a table with no rows all count as no data.
            Assert.False(dp.HaveData(null));
            Assert.Null(dp.GetData(empty));
            Assert.Equal(0, dp.GetCount(empty));
            Assert.Null(dp.GetInsert(empty));
            empty.Tables.Add(new DataTable());
            Assert.False(dp.HaveData(empty));

            DataTable text = new DataTable();
            text.Columns.Add("c", typeof(string));
            text.Rows.Add("many");
            DataSet count = new DataSet();
            count.Tables.Add(text);
            // Text that is not a number in that cell gives 0.
            Assert.Equal(0, dp.GetCount(count));
        }

        [Fact]
        public void GetInsertSkipsIdAndAutoIncrementAndDefaultsNulls()
        {
            drareFen sql = new DataProvider().GetInsert(Table());
            Assert.Equal("items", sql.TableName);
            // Each row gives seven fields, because ID, the auto-increment seq and the byte array
            // column are left out. The two rows make fourteen entries, split here with Take and
            // Skip.
            Assert.Equal(new[] { "name", "qty", "big", "price", "when", "rate", "ok" }, sql.List.Take(7).Select(f => f.Field));
            // A DBNull date becomes 1900-01-01.
            Assert.Equal(new object[] { "pen", 3, 9L, 1.5m, new DateTime(1900, 1, 1), 0.5, true }, sql.List.Take(7).Select(f => f.value));
            // DBNull numbers become zero of the column's type, and a DBNull bool becomes false.
            Assert.Equal(new object[] { "ink", 0, 0L, 0m, new DateTime(2021, 5, 6), 0.0, false }, sql.List.Skip(7).Select(f => f.value));
        }
    }
}

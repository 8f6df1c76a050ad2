/*
 * Builds parameterized INSERT and UPDATE text for one table from field/value pairs, plus matching
 * OleDb or SqlClient parameter arrays. A caller sets the table, adds fields with AddField and
 * extra values with AddParameter, then takes the SQL from GetInsertSQL or GetUpdateSQL and the
 * values from a parameter getter; Clear lets the instance be refilled.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Data.SqlClient;

namespace quadaDex
{
    /// <summary>
    /// Pairs a column or parameter name, stored without the @ prefix, with its value; len stays 0
    /// unless the three-argument constructor sets it.
    /// </summary>
    public class SQLIitem
    {
        public string Field;
        public Object value;
        public int len;

        public SQLIitem(string _field, Object _value)
        {
            Field = _field;
            value = _value;
            len = 0;

        }

        public SQLIitem(string _field, Object _value,int _len)
        {
            Field = _field;
            value = _value;
            len = _len;

        }

    }




    public class drareFen
    {
        // 原理： 将每个要保存的字段，都添加到 mySQL 这个List中来，建立等会要保存的字段
        // 然后用  GetInsertSQL() 来获得很方便的insert sql

        string tableName;

        public string TableName
        {
            get { return tableName; }
            set { tableName = value; }
        }
        

        /// <summary>
        /// Fields named in the generated SQL text, kept in the order added.
        /// </summary>
        List<SQLIitem> list;
        public List<SQLIitem> List
        {
           get { return list;}
        }

        /// <summary>
        /// Extra values that only become parameters; the generated SQL never names them.
        /// </summary>
        List<SQLIitem> list_param;
        public List<SQLIitem> List_param
        {
            get { return list_param; }
        }

        public drareFen(string _tableName)
        {
            list = new List<SQLIitem>();
            list_param = new List<SQLIitem>();
             TableName = _tableName;
        }

        public void AddField(string field, string value) {
            list.Add(new SQLIitem(field, value));
        }
        public void AddField(string field, DateTime value)
        {
            list.Add(new SQLIitem(field, value));
        }
        public void AddField(string field, int value)
        {
            list.Add(new SQLIitem(field, value));
        }
        public void AddField(string field, double value)
        {
            list.Add(new SQLIitem(field, value));
        }
        public void AddField(string field, decimal value)
        {
            list.Add(new SQLIitem(field, value));
        }
        public void AddField(string field, bool value)
        {
            list.Add(new SQLIitem(field, value));
        }
        public void AddField(string field, long value)
        {
            list.Add(new SQLIitem(field, value));
        }

        public void Clear()
        {
            // Both lists are emptied, but TableName is kept.
            list.Clear();
            list_param.Clear();
        }


        public string GetInsertSQL()
        {

            string q = "Insert   Into  " + TableName + "(";
            string f1 = ""; string f2 = "";

            for (int i = 0; i < list.Count; i++)
            {
                SQLIitem s = list[i];

                f1 += s.Field + ",";
                f2 += "@" + s.Field + ",";
            }

            // Substring drops the trailing comma, so fields Name and Age on table T give "Insert
            // Into  T(Name,Age)  values (@Name,@Age)". With no fields Substring gets length -1 and
            // throws ArgumentOutOfRangeException.
            return q + f1.Substring(0, f1.Length - 1) + ")  values (" + f2.Substring(0, f2.Length - 1) + ")";

        }

        public string GetUpdateSQL()
        {

            string q = "Update   " + TableName + "  Set ";
            for (int i = 0; i < list.Count; i++)
            {
                SQLIitem s = list[i];
                q += "[" + s.Field + "]=@" + s.Field + ",";
            }

            // Drops the trailing comma, giving for example "Update   T  Set
            // [Name]=@Name,[Age]=@Age"; no WHERE clause is added here. With no fields the trailing
            // space is trimmed instead.
            return q.Substring(0, q.Length - 1);

        }


        public void AddParameter(string name, Object value)
        {
            list_param.Add(new SQLIitem(name, value));
        }


        public OleDbParameter[] GetOleParameters()
        {
            // Fields fill indexes 0 to list.Count-1 in the same order as the SQL placeholders, and
            // extra parameters follow; OleDb binds by position, so this order matters. With 2
            // fields and 1 extra, index 2 takes list_param[0].
            OleDbParameter[] param = new OleDbParameter[this.list.Count + list_param.Count];
            for (int i = 0; i < list.Count; i++)
            {
                SQLIitem s = list[i];
                param[i] = new OleDbParameter("@" + s.Field, s.value);

            }

            for (int i = list.Count; i < list.Count + list_param.Count; i++)
            {
                SQLIitem s = list_param[i - list.Count];
                param[i] = new OleDbParameter("@" + s.Field, s.value);

            }

            return param;
        }


        public SqlParameter[] GetSqlParameter()
        {
            // Same layout as GetOleParameters; SqlClient matches these by their @ names.
            SqlParameter[] param = new SqlParameter[this.list.Count + list_param.Count];
            for (int i = 0; i < list.Count; i++)
            {
                SQLIitem s = list[i];
                param[i] = new SqlParameter("@" + s.Field, s.value);
            }

            for (int i = list.Count; i < list.Count + list_param.Count; i++)
            {
                SQLIitem s = list_param[i - list.Count];
                param[i] = new SqlParameter("@" + s.Field, s.value);

            }

            return param;
        }




    }
}

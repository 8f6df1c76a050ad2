/*
 * Declares the database access contract: opening and closing a connection, counting rows, building
 * paging SQL, collecting parameters, reading results into a DataSet, running non-queries, deleting
 * by id, creating from a drareFen and changing the password.
 */
using System;
using System.Data;

namespace quadaDex
{
    public interface IDbInterface

    {

        int  ConnDb(string sql);
        int  CloseDb();
        int  GetCount(string tableName, string wheresql);
        string  GetPageSQL(string tableName, string wheresql, string  orderSQL);
        string GetPageSQL2(string tableName, string wheresql, string orderSQL);

        string GetPageSQL(string field, string tableName, string wheresql, string orderSQL);
        string GetPageSQL2(string field, string tableName, string wheresql, string orderSQL);
        void  AddParameter(string name, Object value);
        void  ClearParameter(Object name, Object value);
        Object[] GetParameter();
        /// <summary>
        /// This overload takes a drareFen, which holds field values and extra parameters in two
        /// separate lists.
        /// </summary>
        Object[] GetParameter(drareFen mySQL);
        bool ContainsData(string sql, Object[] Parameter);
        int  ChangePwd(string newPwd);
        DataSet ReadData(string sql);
        DataSet ReadData(string sql, Object[] Parameter);
        DataSet ReadData(string tableName, string id);
        int  ExecuteNonQuery(string sql, Object[] Parameter);
        int  DelById(string tableName, string id);
        int  CreateDb(drareFen mySQL);
        void Free();
    }
}

/*
 * Declares the database access contract: connecting and closing, paged query text, parameter
 * collection, transactions, reads into a DataSet and writes that return an int, several of them
 * driven by a drareFen argument.
 */
using System;

using System.Data.SqlClient;
using System.Data;
using System.Data.OleDb;
using quadaDex;

namespace talveVik
{
    public interface IDbInterface
    {
        int ConnDb(string sql);
        int CloseDb();
        int GetCount(string tableName, string wheresql);
        string GetPageSQL(string tableName, string wheresql, string orderSQL);
        string GetPageSQL2(string tableName, string wheresql, string orderSQL);
        string GetPageSQL(string field, string tableName, string wheresql, string orderSQL);
        string GetPageSQL2(string field, string tableName, string wheresql, string orderSQL);
        void AddParameter(string name, Object value);
        void ClearParameter(Object name, Object value);
        Object[] GetParameter();
        Object[] GetParameter(drareFen mySQL);
        void BeginTransaction();
        void Commit();
        bool ContainsData(string sql, Object[] Parameter);
        int ChangePwd(String newPwd);
        DataSet ReadData(string sql);
        /// <summary>
        /// A literal null as the second argument does not compile, because the string, Object[] and
        /// drareFen overloads all accept it; cast the null to pick one.
        /// </summary>
        DataSet ReadData(string sql, Object[] Parameter);
        DataSet ReadData(string sql, drareFen mySQL);
        DataSet ReadData(string tableName, string id);
        /// <summary>
        /// A literal null second argument is likewise ambiguous between the Object[] and drareFen
        /// overloads, so it must be cast.
        /// </summary>
        int ExecuteNonQuery(string sql, Object[] Parameter);
        int ExecuteNonQuery(string sql, drareFen mySQL);
        int ExecuteNonQuery(drareFen mySQL, string wheresql, bool IsAdd);
        int Insert(drareFen mySQL);
        int Update(drareFen mySQL, string wheresql);
        int ExecuteNonQuery(string sql);
        int DelById(string tableName, string id);
        int CreateDb(drareFen mySQL);
        void Free();
        String GetLastError();
    }
}

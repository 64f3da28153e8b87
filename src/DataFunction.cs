using System;
using System.Configuration;
using System.Data;
using System.Data.OleDb;
using MySqlConnector;

namespace TimecheckDataProcess
{
    /// <summary>
    /// Data access of the service. Every call opens its own connection with the ConnectionString
    /// setting. OLE DB binds parameters by position, so each procedure is called as
    /// CALL proc(?, ?, …) with the values in array order. Errors go to the caller, which logs them.
    /// </summary>
    public class DataFunction
    {
        private MySqlConnection Open()
        {
            MySqlConnection connection = new MySqlConnection(ConfigurationManager.AppSettings["ConnectionString"]);
            connection.Open();
            return connection;
        }

        private MySqlCommand CreateCommand(MySqlConnection connection, OleDbParameter[] parameters, string procedureName)
        {
            MySqlCommand command = new MySqlCommand("CALL " + procedureName + "(" + string.Join(", ", Array.ConvertAll(parameters, p => "?")) + ")", connection);
            foreach (OleDbParameter parameter in parameters)
            {
                command.Parameters.Add(new MySqlParameter { Value = parameter.Value ?? DBNull.Value });
            }
            return command;
        }

        private DataTable Fill(MySqlCommand command, string tableName)
        {
            DataTable dtbl = new DataTable(tableName);
            new MySqlDataAdapter(command).Fill(dtbl);
            return dtbl;
        }

        public DataTable SelectDatas(OleDbParameter[] parameters, string procedureName)
        {
            using (MySqlConnection connection = Open())
            {
                return Fill(CreateCommand(connection, parameters, procedureName), procedureName);
            }
        }

        public void SP_Execute(OleDbParameter[] parameters, string procedureName)
        {
            using (MySqlConnection connection = Open())
            {
                CreateCommand(connection, parameters, procedureName).ExecuteNonQuery();
            }
        }

        // SQL Server's RETURN value has no MariaDB form: the procedure ends by selecting it.
        public int SP_ExecuteWithReturn(OleDbParameter[] parameters, string procedureName)
        {
            DataTable dtbl = SelectDatas(parameters, procedureName);
            if (dtbl.Rows.Count == 0 || dtbl.Rows[0][0] == DBNull.Value)
                return 0;
            return Convert.ToInt32(dtbl.Rows[0][0]);
        }

        public int SP_ExecuteScalar(OleDbParameter[] parameters, string procedureName)
        {
            return SP_ExecuteWithReturn(parameters, procedureName);
        }

        public void SP_Execute_NoParam(string procedureName)
        {
            SP_Execute(new OleDbParameter[0], procedureName);
        }

        public DataTable ExeQuery(string sql, string tableName)
        {
            using (MySqlConnection connection = Open())
            {
                return Fill(new MySqlCommand(sql, connection), tableName);
            }
        }
    }
}

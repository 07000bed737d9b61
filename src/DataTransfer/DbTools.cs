using System;
using System.Data;
using MySql.Data.MySqlClient;

namespace DataTransfer
{
    /// <summary>
    /// One MySQL connection. Connect never throws: a failed attempt leaves IsConnected false and
    /// the server's or driver's message in ConnectionLastError. RunQuery and ExecuteSQL throw on
    /// an SQL error.
    /// </summary>
    public class DbTools
    {
        public string ConnectionStr;
        public bool IsConnected;
        public string ConnectionLastError = "";
        public DataSet m_objResultSet = new DataSet();
        private MySqlConnection m_objConnection;

        public void Connect()
        {
            try
            {
                m_objConnection = new MySqlConnection(ConnectionStr);
                m_objConnection.Open();
                IsConnected = true;
                ConnectionLastError = "";
            }
            catch (Exception ex)
            {
                IsConnected = false;
                ConnectionLastError = ex.Message;
            }
        }

        /// <summary>
        /// Runs a batch of statements and keeps every result set it returns in m_objResultSet.
        /// </summary>
        public void RunQuery(string sql, int timeout)
        {
            using (MySqlCommand command = new MySqlCommand(sql, m_objConnection) { CommandTimeout = timeout })
            using (MySqlDataAdapter adapter = new MySqlDataAdapter(command))
            {
                DataSet resultSet = new DataSet();
                adapter.Fill(resultSet);
                m_objResultSet = resultSet;
            }
        }

        public void ExecuteSQL(string sql, int timeout, MySqlParameter[] parameters)
        {
            using (MySqlCommand command = new MySqlCommand(sql, m_objConnection) { CommandTimeout = timeout })
            {
                if (parameters != null)
                {
                    command.Parameters.AddRange(parameters);
                }
                command.ExecuteNonQuery();
            }
        }

        public void CloseConnection()
        {
            if (m_objConnection != null)
            {
                m_objConnection.Close();
            }
            IsConnected = false;
        }
    }
}

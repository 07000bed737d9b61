using System;
using DataTransfer;
using Xunit;

namespace DataTransfer.Tests
{
    /// <summary>
    /// Runs against the MariaDB server that scripts/mariadb.sh starts. FTM_DB_SERVER,
    /// FTM_DB_USER and FTM_DB_PASSWORD name the server and the login (default localhost,
    /// filetomysql, filetomysql).
    /// </summary>
    public class DbToolsTests : IDisposable
    {
        private static readonly string Server = Setting("FTM_DB_SERVER", "localhost");
        private static readonly string User = Setting("FTM_DB_USER", "filetomysql");
        private static readonly string Password = Setting("FTM_DB_PASSWORD", "filetomysql");
        private readonly string database = "ftm_" + Guid.NewGuid().ToString("N");
        private readonly DbTools db;

        public DbToolsTests()
        {
            db = Connected(Password);
            Assert.True(db.IsConnected, db.ConnectionLastError);
            db.ExecuteSQL("CREATE DATABASE `" + database + "`; USE `" + database + "`; CREATE TABLE `DataFromFile`(`id` varchar(250), `name` varchar(250))", 4000, null);
        }

        public void Dispose()
        {
            db.ExecuteSQL("DROP DATABASE `" + database + "`", 4000, null);
            db.CloseConnection();
        }

        private static string Setting(string name, string fallback)
        {
            return Environment.GetEnvironmentVariable(name) ?? fallback;
        }

        // The connection string the program's Connect button builds.
        private static DbTools Connected(string password)
        {
            DbTools tools = new DbTools();
            tools.ConnectionStr = "SERVER=" + Server + ";UID=" + User + ";PWD=" + password + ";Max Pool Size=600;Connect Timeout=5";
            tools.Connect();
            return tools;
        }

        [Fact]
        public void Connect_GoodLoginConnects_WrongPasswordLeavesTheServersMessage()
        {
            Assert.True(Connected(Password).IsConnected);

            DbTools tools = Connected(Password + "-wrong");
            Assert.False(tools.IsConnected);
            Assert.Contains("Access denied", tools.ConnectionLastError);
        }

        [Fact]
        public void RunQuery_UseAndSelectBatch_GivesItsRowsInTheFirstTable()
        {
            db.ExecuteSQL(" Use " + database + ";\r\n insert into `DataFromFile`(`id`,`name`) VALUES ('1','a')", 4000, null);

            db.RunQuery(" Use " + database + ";\r\n SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE `TABLE_SCHEMA` = '" + database + "' AND `TABLE_NAME` = 'DataFromFile'", 4000);
            Assert.Single(db.m_objResultSet.Tables[0].Rows);

            db.RunQuery("Use " + database + ";\nselect `id`, `name` from `DataFromFile`", 4000);
            Assert.Equal("a", db.m_objResultSet.Tables[0].Rows[0]["name"]);
        }

        [Fact]
        public void RunQuery_WithAnSqlError_Throws()
        {
            Assert.ThrowsAny<Exception>(() => db.RunQuery(" Use " + database + ";\r\n Create Table `DataFromFile`(`id` varchar(250))", 4000));
        }

        [Fact]
        public void ExecuteSQL_InsertsRows_WithParametersAndWithoutThem()
        {
            db.ExecuteSQL(" Use " + database + ";\r\n insert into `DataFromFile`(`id`,`name`) VALUES ('1','O\\'Brien')", 4000, null);
            db.ExecuteSQL("insert into `DataFromFile`(`id`,`name`) VALUES (@id, @name)", 4000,
                new[] { new MySql.Data.MySqlClient.MySqlParameter("@id", "2"), new MySql.Data.MySqlClient.MySqlParameter("@name", "b") });

            db.RunQuery("select `name` from `DataFromFile` order by `id`", 4000);
            Assert.Equal(new object[] { "O'Brien", "b" }, new[] { db.m_objResultSet.Tables[0].Rows[0][0], db.m_objResultSet.Tables[0].Rows[1][0] });
        }
    }
}

using System;
using System.Configuration;
using System.IO;
using System.Runtime.CompilerServices;
using MySql.Data.MySqlClient;
using VaultDbModel;
using Xunit;

namespace SyteFen.Tests
{
    /// <summary>
    /// The test database (vault_test), made from schema.sql once; each test adds its own task rows.
    /// </summary>
    public class VaultDatabase
    {
        private readonly string connectionString = ConfigurationManager.ConnectionStrings["VaultDbContext"].ConnectionString;

        public VaultDatabase()
        {
            RuntimeHelpers.RunClassConstructor(typeof(VaultDbContext).TypeHandle);
            var server = new MySqlConnectionStringBuilder(connectionString);
            string database = server.Database;
            server.Database = "";
            using (var connection = new MySqlConnection(server.ConnectionString))
            {
                connection.Open();
                new MySqlCommand("CREATE DATABASE IF NOT EXISTS " + database, connection).ExecuteNonQuery();
                connection.ChangeDatabase(database);
                new MySqlScript(connection, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schema.sql"))).Execute();
            }
        }

        public object Scalar(string sql, params MySqlParameter[] parameters)
        {
            using (var connection = new MySqlConnection(connectionString))
            {
                connection.Open();
                var command = new MySqlCommand(sql, connection);
                command.Parameters.AddRange(parameters);
                return command.ExecuteScalar();
            }
        }

        public int AddTask(string name, bool active)
        {
            return Convert.ToInt32(Scalar("INSERT INTO Task (Name, Description, Processor, ServerLocation, Frequency, Minutes, Active) VALUES (@name, @name, 'MarketplaceProcessor', 'Local', 'Interval', 60, @active); SELECT LAST_INSERT_ID()",
                new MySqlParameter("@name", name), new MySqlParameter("@active", active)));
        }
    }

    [CollectionDefinition("Vault")]
    public class VaultCollection : ICollectionFixture<VaultDatabase>
    {
    }
}

/*
 * Rebuilds the test MySQL database and offers helpers that run SQL and create task rows together
 * with their workers. The constructor runs once for the "Vault" collection through the xUnit
 * collection fixture declared at the end. It drops and recreates the database named in the
 * VaultDbContext connection string, then runs schema.sql on it. Scalar opens a new connection for
 * each call. AddTask and CreateWorker are built on Scalar, and CreateWorker writes each task
 * setting and parameter both to the database and to the worker, so the two agree before Initialize
 * runs.
 */
using System;
using System.Configuration;
using System.IO;
using System.Runtime.CompilerServices;
using MySql.Data.MySqlClient;
using SyteFen.BLL;
using VaultDbModel;
using Xunit;

namespace SyteFen.Tests
{
    /// <summary>
    /// The test database (vault_test), made anew from schema.sql at each run; each test adds its own task rows.
    /// </summary>
    public class VaultDatabase
    {
        /// <summary>
        /// The constructor reads this string, with the database name removed, to connect before the
        /// database exists; every Scalar call uses it whole.
        /// </summary>
        private readonly string connectionString = ConfigurationManager.ConnectionStrings["VaultDbContext"].ConnectionString;

        public VaultDatabase()
        {
            // Runs VaultDbContext's static constructor now, before the schema is built, so its
            // type initialization cannot happen later in the middle of a test.
            RuntimeHelpers.RunClassConstructor(typeof(VaultDbContext).TypeHandle);
            var server = new MySqlConnectionStringBuilder(connectionString);
            string database = server.Database;
            // With no database named, the connection can open on the server even when the test
            // database does not exist yet, as on a first run.
            server.Database = "";
            using (var connection = new MySqlConnection(server.ConnectionString))
            {
                connection.Open();
                // The name comes from configuration and is joined into the SQL text, since a
                // database name cannot be a parameter; dropping first makes every run start from
                // schema.sql alone.
                new MySqlCommand("DROP DATABASE IF EXISTS " + database + "; CREATE DATABASE " + database, connection).ExecuteNonQuery();
                connection.ChangeDatabase(database);
                // MySqlScript runs the schema file's statements on the database just selected by
                // ChangeDatabase.
                new MySqlScript(connection, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schema.sql"))).Execute();
            }
        }

        /// <summary>
        /// Each call opens and closes its own connection, so calls share no session. The result is
        /// the first column of the first row, or null when the statement returns no rows, as for
        /// UPDATE or DELETE.
        /// </summary>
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
            // The INSERT and the SELECT LAST_INSERT_ID() run in one command on one connection, so
            // the id returned is the new row's. Name also fills Description, and the task is a
            // 60-minute interval task.
            return Convert.ToInt32(Scalar("INSERT INTO Task (Name, Description, Processor, ServerLocation, Frequency, Minutes, Active) VALUES (@name, @name, 'MarketplaceProcessor', 'Local', 'Interval', 60, @active); SELECT LAST_INSERT_ID()",
                new MySqlParameter("@name", name), new MySqlParameter("@active", active)));
        }

        /// <summary>
        /// The worker of a new task row of the name and its parameters, made and filled as LoadTasks does it (and Main_Load's
        /// settings).
        /// </summary>
        public BaseWorker CreateWorker(string taskName, int vendorId, bool isFtp, params string[] parameterNamesAndValues)
        {
            int taskId = AddTask(taskName, true);
            Scalar("UPDATE Task SET VendorId = @vendorId, IsFtp = @isFtp WHERE TaskId = @taskId",
                new MySqlParameter("@vendorId", vendorId), new MySqlParameter("@isFtp", isFtp), new MySqlParameter("@taskId", taskId));
            // These static settings are shared by all workers and are set before the worker is
            // made and initialized.
            General.UseNewProcess = true;
            General.ProcessorEmailAddress = "MarketplaceProcessor@company.example";
            General.SmtpHost = "127.0.0.1";
            var worker = WorkerFactory.GetWorker(taskName);
            worker.TaskId = taskId;
            worker.TaskName = taskName;
            worker.TaskActive = true;
            worker.TaskFrequency = FrequencyTypeEnum.Interval;
            worker.TaskMinutes = 60;
            worker.TaskIsFtp = isFtp;
            worker.TaskVendorId = vendorId;
            for (int i = 0; i < parameterNamesAndValues.Length; i += 2)
            {
                // INSERT IGNORE adds the parameter name row. The task's value is then linked
                // through the ParameterId found by that name, so a name already used by earlier
                // tasks is linked in the same way.
                Scalar("INSERT IGNORE INTO Parameter (ParamName) VALUES (@name); INSERT INTO TaskParameter (TaskId, ParameterId, ParamValue) SELECT @taskId, ParameterId, @value FROM Parameter WHERE ParamName = @name",
                    new MySqlParameter("@name", parameterNamesAndValues[i]), new MySqlParameter("@value", parameterNamesAndValues[i + 1]), new MySqlParameter("@taskId", taskId));
                // The same pair goes into TaskParams, so the worker's settings match the rows just
                // written.
                worker.TaskParams.Add(parameterNamesAndValues[i], parameterNamesAndValues[i + 1]);
            }
            // Initialize comes last, after every task field and parameter is in place.
            worker.Initialize();
            return worker;
        }
    }

    /// <summary>
    /// Every test class marked [Collection("Vault")] shares one VaultDatabase, so the schema is
    /// rebuilt once per run, and these classes do not run in parallel with one another.
    /// </summary>
    [CollectionDefinition("Vault")]
    public class VaultCollection : ICollectionFixture<VaultDatabase>
    {
    }
}

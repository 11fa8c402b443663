using System.Collections;
using System.Data.Entity;
using System.Reflection;
using System.Runtime.CompilerServices;
using MySql.Data.MySqlClient;

namespace VaultDbModel
{
    [DbConfigurationType(typeof(MySql.Data.Entity.MySqlEFConfiguration))]
    public class VaultDbContext : DbContext
    {
        static VaultDbContext()
        {
            // MariaDB names its utf8 charset "utf8mb3", which MySql.Data 6.9 does not know: map it to utf8.
            var charSetMap = typeof(MySqlConnection).Assembly.GetType("MySql.Data.MySqlClient.CharSetMap", true);
            RuntimeHelpers.RunClassConstructor(charSetMap.TypeHandle);
            var mapping = (IDictionary)charSetMap.GetField("mapping", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            lock (mapping)
            {
                if (!mapping.Contains("utf8mb3")) mapping["utf8mb3"] = mapping["utf8"];
            }

            // schema.sql creates the tables
            Database.SetInitializer<VaultDbContext>(null);
        }

        public VaultDbContext()
            : base("name=VaultDbContext")
        {
        }

        public DbSet<Task> Tasks { get; set; }
        public DbSet<TaskRun> TaskRuns { get; set; }
        public DbSet<User> Users { get; set; }
        public DbSet<Email> Emails { get; set; }
        public DbSet<vIntegrationTask> vIntegrationTasks { get; set; }
        public DbSet<vIntegrationParameter> vIntegrationParameters { get; set; }
    }
}

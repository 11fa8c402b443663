/*
 * Keeps the queue of scheduled exports. The find method returns a deferred query of exports for
 * one processor in one status, with each export's Task loaded alongside. UpdateStatus writes a new
 * status with raw SQL, apart from any entities the context is tracking.
 */
using System.Data.Entity;
using System.Linq;
using MySql.Data.MySqlClient;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    public class ScheduledExportsRepository : RepositoryBase
    {
        public IQueryable<ScheduledExport> FindByProcessorNameAndStatus(string processorName, string status)
        {
            // Nothing runs until the caller enumerates. Ordering by id gives a repeatable
            // processing order.
            return Context.ScheduledExports.Include(e => e.Task).Where(e => e.ProcessorName == processorName && e.Status == status).OrderBy(e => e.ScheduledExportId);
        }

        public void UpdateStatus(int scheduledExportId, string status, int userId)
        {
            // An already loaded ScheduledExport keeps its old Status. ModifyDate comes from the
            // database server's clock. An unknown id updates no rows and raises no error.
            Context.Database.ExecuteSqlCommand("UPDATE ScheduledExport SET Status = @status, ModifyDate = NOW(), ModifyUser = @userId WHERE ScheduledExportId = @id",
                new MySqlParameter("@status", status), new MySqlParameter("@userId", userId), new MySqlParameter("@id", scheduledExportId));
        }
    }
}

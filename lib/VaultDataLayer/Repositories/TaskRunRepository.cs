/*
 * Saves a TaskRun through the base Save, using its own ObjectState.
 */
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    public class TaskRunRepository : RepositoryBase
    {
        public void InsertOrUpdate(TaskRun taskRun)
        {
            Save(taskRun, taskRun.ObjectState);
        }
    }
}

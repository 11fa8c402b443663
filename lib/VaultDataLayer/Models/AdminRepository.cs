using System.Collections.Generic;
using System.Collections.Generic;
using System.Linq;
using VaultDataLayer.Repositories;
using VaultDbModel;

namespace VaultDataLayer.Models
{
    public class AdminRepository : RepositoryBase
    {
        public IQueryable<vIntegrationTask> GetIntegrationTasksFromView()
        {
            return Context.vIntegrationTasks;
        }

        public IQueryable<vIntegrationParameter> GetIntegrationParameters()
        {
            return Context.vIntegrationParameters;
        }

        /// <summary>
        /// The task, or null when it is missing or inactive.
        /// </summary>
        public Task GetIntegrationTask(int taskId)
        {
            return Context.Tasks.FirstOrDefault(t => t.TaskId == taskId && t.Active);
        }

        public void InsertOrUpdateIntegrationTask(Task task)
        {
            Save(task, task.ObjectState);
        }

        public User GetUserByUserName(string userName)
        {
            return Context.Users.FirstOrDefault(u => u.UserName == userName);
        }

        public IQueryable<SalesChannel> GetSalesChannels()
        {
            return Context.SalesChannels;
        }

        public IEnumerable<FlxpointFeedSetting> GetFlxpointFeedSettings()
        {
            return Context.FlxpointFeedSettings.ToList();
        }

        public IEnumerable<Vendor> GetVendors()
        {
            return Context.Vendors.ToList();
        }
    }
}

/*
 * Reads users: the whole Users set as a composable query, the sales reps for lead assignment
 * through raw SQL ordered by UserId, and one user by id, which is null when no user has it.
 */
using System.Collections.Generic;
using System.Linq;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    public class UserRepository : RepositoryBase
    {
        public IQueryable<User> All
        {
            get { return Context.Users; }
        }

        public List<spGetSalesRepsForLeadAssignment_Result> GetSalesRepsForLeadAssignment()
        {
            return Context.Database.SqlQuery<spGetSalesRepsForLeadAssignment_Result>("SELECT UserId, UserName FROM `User` WHERE SalesRep = 1 ORDER BY UserId").ToList();
        }

        public User FindById(int userId)
        {
            return Context.Users.FirstOrDefault(u => u.UserId == userId);
        }
    }
}

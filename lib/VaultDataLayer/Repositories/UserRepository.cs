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

        public User FindById(int userId)
        {
            return Context.Users.FirstOrDefault(u => u.UserId == userId);
        }
    }
}

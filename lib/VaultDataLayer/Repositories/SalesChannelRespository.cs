using System.Linq;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    public class SalesChannelRespository : RepositoryBase
    {
        public SalesChannel FindByName(string name)
        {
            return Context.SalesChannels.FirstOrDefault(c => c.Name == name);
        }
    }
}

using System;
using System.Data.Entity;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    public abstract class RepositoryBase : IDisposable
    {
        protected readonly VaultDbContext Context = new VaultDbContext();

        /// <summary>
        /// Adds or updates the entity as its ObjectState says and saves it.
        /// </summary>
        protected void Save<T>(T entity, ObjectState state) where T : class
        {
            Context.Entry(entity).State = state == ObjectState.Added ? EntityState.Added : EntityState.Modified;
            Context.SaveChanges();
        }

        public void Dispose()
        {
            Context.Dispose();
        }
    }
}

using System;
using System.IO;
using System.Linq;
using MySql.Data.MySqlClient;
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
            Context.Entry(entity).State = state == ObjectState.Added || state == ObjectState.InsertNew ? EntityState.Added : EntityState.Modified;
            Context.SaveChanges();
        }

        /// <summary>
        /// Replaces the staging table's rows with the file's: '|'-delimited (or by the delimiter given), a header row
        /// first, the table's columns in order; an empty value loads as NULL; no more than maxRows rows. Returns the number
        /// of rows loaded.
        /// </summary>
        protected int BulkInsert(string table, string path, char delimiter = '|', int maxRows = int.MaxValue)
        {
            var columns = Context.Database.SqlQuery<string>(
                "SELECT COLUMN_NAME FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @table ORDER BY ORDINAL_POSITION",
                new MySqlParameter("@table", table)).ToList();
            string insert = "INSERT INTO " + table + " (" + string.Join(", ", columns) + ") VALUES (" +
                            string.Join(", ", columns.Select((c, i) => "@p" + i)) + ")";
            int count = 0;
            using (var transaction = Context.Database.BeginTransaction())
            {
                Context.Database.ExecuteSqlCommand("DELETE FROM " + table);
                foreach (string line in File.ReadLines(path).Skip(1).Take(maxRows).Where(l => l.Trim().Length > 0))
                {
                    string[] values = line.TrimEnd('\r').Split(delimiter);
                    Context.Database.ExecuteSqlCommand(insert, columns.Select((c, i) =>
                        new MySqlParameter("@p" + i, i < values.Length && values[i].Trim().Length > 0 ? (object)values[i].Trim() : DBNull.Value)).ToArray<object>());
                    count++;
                }
                transaction.Commit();
            }
            return count;
        }

        public void Dispose()
        {
            Context.Dispose();
        }
    }
}

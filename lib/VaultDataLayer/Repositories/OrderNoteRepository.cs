/*
 * Adds one note row for an order through a parameterized SQL insert. CreateDate comes from the
 * database server's NOW() rather than the application clock, and CreateUser comes from the
 * caller's user id.
 */
using System;
using MySql.Data.MySqlClient;

namespace VaultDataLayer.Repositories
{
    public class OrderNoteRepository : RepositoryBase
    {
        public void InsertOrderNote(int orderId, string noteType, string noteText, int userId)
        {
            Context.Database.ExecuteSqlCommand(
                "INSERT INTO OrderNote (OrderId, NoteType, NoteText, CreateDate, CreateUser) VALUES (@orderId, @noteType, @noteText, NOW(), @userId)",
                new MySqlParameter("@orderId", orderId), new MySqlParameter("@noteType", noteType), new MySqlParameter("@noteText", noteText),
                new MySqlParameter("@userId", userId));
        }
    }
}

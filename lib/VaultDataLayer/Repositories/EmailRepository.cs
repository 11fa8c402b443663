/*
 * Queues outgoing mail as Email rows and exposes them for reading and saving; no mail is sent by
 * this code.
 */
using System;
using System.Linq;

namespace VaultDataLayer.Repositories
{
    public class EmailRepository : RepositoryBase
    {
        /// <summary>
        /// Queues a mail: it is sent when its delivery date has come.
        /// </summary>
        public void SendEmail(string emailType, string from, string to, string cc, string subject, string htmlBody, int userId)
        {
            // The delivery date is set to the moment of queuing, so the row is due at once.
            var email = new VaultDbModel.Email
            {
                EmailType = emailType,
                EmailFrom = from,
                EmailTo = to,
                EmailCc = cc,
                Subject = subject,
                Body = htmlBody,
                Status = "SCHEDULED",
                DeliveryDate = DateTime.Now,
                CreateDate = DateTime.Now,
                CreateUser = userId
            };
            // The Added state makes Save insert a new row.
            Save(email, VaultDbModel.ObjectState.Added);
        }

        public IQueryable<VaultDbModel.Email> All
        {
            get { return Context.Emails; }
        }

        public void InsertOrUpdate(VaultDbModel.Email email)
        {
            // The caller's ObjectState on the entity decides whether Save inserts or updates it.
            Save(email, email.ObjectState);
        }
    }
}

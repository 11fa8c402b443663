using System;
using System.IO;
using System.Linq;
using MySql.Data.MySqlClient;
using SyteFen.BLL;
using Xunit;

namespace SyteFen.Tests
{
    /// <summary>
    /// The mail, workflow, lead and product category jobs of the processor SyteFen.
    /// </summary>
    [Collection("Vault")]
    public class ProcessorTests
    {
        private readonly VaultDatabase db;

        public ProcessorTests(VaultDatabase db)
        {
            this.db = db;
            // as Main_Load sets them for the processor SyteFen
            General.ProcessorName = "SyteFen";
            General.ProcessorUserId = 3;
        }

        private BaseWorker Run(string taskName)
        {
            var worker = db.CreateWorker(taskName, 0, false);
            worker.Process();
            return worker;
        }

        private static string[] Mails()
        {
            string mailbox = Path.Combine(Environment.GetEnvironmentVariable("SVC") ?? "/tmp/sytefen-svc", "mail", "new");
            return Directory.GetFiles(mailbox).Select(File.ReadAllText).ToArray();
        }

        #region CALVINOEmailProcessor

        [Fact]
        public void EmailProcessorSendsTheScheduledMailsThatAreDueAndMarksThemSent()
        {
            db.Scalar("DELETE FROM Email; INSERT INTO Email (EmailId, EmailFrom, EmailTo, Subject, Body, Status, DeliveryDate, CreateDate, CreateUser) VALUES " +
                      "(16001, 'reports@company.example', 'buyer.16001@company.example', 'Daily sales 16001', '<b>sales</b>', 'SCHEDULED', NOW() - INTERVAL 1 MINUTE, NOW(), 3), " +
                      "(16002, 'reports@company.example', 'buyer.16002@company.example', 'Weekly sales', '<b>sales</b>', 'SCHEDULED', NOW() + INTERVAL 1 DAY, NOW(), 3)");

            var worker = Run("CALVINOEmailProcessor");

            Assert.Equal(TaskStatusEnum.Completed, worker.TaskStatus);
            Assert.Equal("16001 Sent 1,16002 SCHEDULED 0", db.Scalar("SELECT GROUP_CONCAT(CONCAT_WS(' ', EmailId, Status, SentDate IS NOT NULL) ORDER BY EmailId) FROM Email"));
            Assert.Contains(Mails(), m => m.Contains("To: buyer.16001@company.example") && m.Contains("Subject: Daily sales 16001") && m.Contains("X-Email-Id: 16001"));
        }

        [Fact]
        public void EmailProcessorMarksAMailItCannotSendFailedAndFindsNothingElseToSend()
        {
            db.Scalar("DELETE FROM Email; INSERT INTO Email (EmailId, EmailFrom, EmailTo, Subject, Body, Status, DeliveryDate, CreateDate, CreateUser) VALUES " +
                      "(16003, 'reports@company.example', 'not an address', 'Daily sales', 'x', 'scheduled', NOW(), NOW(), 3)");

            Assert.Equal(TaskStatusEnum.Failed, Run("CALVINOEmailProcessor").TaskStatus);
            Assert.Equal("Failed", db.Scalar("SELECT Status FROM Email WHERE EmailId = 16003"));
            Assert.Equal(TaskStatusEnum.FailedNoNewFile, Run("CALVINOEmailProcessor").TaskStatus);
        }

        #endregion

        #region WorkflowTasks

        /// <summary>
        /// A workflow whose initial state 16001 leads to the review state 16002 (an IT and a merchandising activity), and a
        /// request in the initial state naming the product parent 16001.
        /// </summary>
        private void AddWorkflowRequest()
        {
            db.Scalar("DELETE FROM RequestActivity; DELETE FROM RequestAction; DELETE FROM RequestDataItem; DELETE FROM Request; DELETE FROM ProductParentMarketplaceOverride; " +
                      "REPLACE INTO WorkflowState (StateId, Name, StateTypeId, NextStateId) VALUES (16001, 'Submitted', 1, 16002), (16002, 'Review', 2, 16003), (16003, 'Done', 3, NULL); " +
                      "REPLACE INTO WorkflowStateActivity (StateId, ActivityTypeId) VALUES (16002, 1), (16002, 2); " +
                      "INSERT INTO Request (RequestId, CurrentStateId, CreateDate, CreateUser) VALUES (16001, 16001, NOW(), 3); " +
                      "INSERT INTO RequestDataItem (RequestId, DataItemTypeName, Value) VALUES (16001, 'ProductParentId', '16001')");
        }

        [Fact]
        public void WorkflowTasksStartsTheRequestAndDoesItsITActivity()
        {
            AddWorkflowRequest();

            var worker = Run("WorkflowTasks");

            Assert.Equal(TaskStatusEnum.Completed, worker.TaskStatus);
            Assert.Equal(16002, Convert.ToInt32(db.Scalar("SELECT CurrentStateId FROM Request WHERE RequestId = 16001")));
            Assert.Equal("1 3,2 1", db.Scalar("SELECT GROUP_CONCAT(CONCAT(ActivityTypeId, ' ', StatusId) ORDER BY ActivityTypeId) FROM RequestActivity WHERE RequestId = 16001"));
            Assert.Equal(db.Scalar("SELECT COUNT(*) FROM Marketplace"), db.Scalar("SELECT COUNT(*) FROM ProductParentMarketplaceOverride WHERE ProductParentId = 16001 AND Comments = 'IT Product Review (16001)'"));
            Assert.Equal(1, Convert.ToInt32(db.Scalar("SELECT StatusId FROM RequestAction WHERE RequestId = 16001")));

            // the other activity done, the next run completes the action
            db.Scalar("UPDATE RequestActivity SET StatusId = 3");
            Run("WorkflowTasks");
            Assert.Equal(3, Convert.ToInt32(db.Scalar("SELECT StatusId FROM RequestAction WHERE RequestId = 16001")));
        }

        [Fact]
        public void WorkflowTasksLeavesAnITActivityWithoutProductParentOpen()
        {
            AddWorkflowRequest();
            db.Scalar("DELETE FROM RequestDataItem");

            Run("WorkflowTasks");

            Assert.Equal(1, Convert.ToInt32(db.Scalar("SELECT StatusId FROM RequestActivity WHERE RequestId = 16001 AND ActivityTypeId = 1")));
            Assert.Equal(0L, db.Scalar("SELECT COUNT(*) FROM ProductParentMarketplaceOverride"));
        }

        #endregion
    }
}

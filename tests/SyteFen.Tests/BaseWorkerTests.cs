using System;
using System.IO;
using System.Linq;
using MySql.Data.MySqlClient;
using SyteFen.BLL;
using VaultDataLayer.Models;
using Xunit;

namespace SyteFen.Tests
{
    public class TestWorker : BaseWorker
    {
        public Action<TestWorker> Work = w => { };

        public override void DoWork()
        {
            Work(this);
        }

        public static TestWorker Create(FrequencyTypeEnum frequency, int minutes, DateTime? lastRunDate)
        {
            var worker = new TestWorker { TaskName = "TestTask", TaskFrequency = frequency, TaskMinutes = minutes, TaskLastRunDate = lastRunDate };
            worker.Initialize();
            return worker;
        }
    }

    public class SchedulingTests
    {
        [Fact]
        public void InactiveOrForceDisabledTaskNeverRuns()
        {
            var inactive = TestWorker.Create(FrequencyTypeEnum.Interval, 60, DateTime.Now.AddDays(-1));
            inactive.TaskActive = false;
            inactive.ForceRun = true;
            Assert.False(inactive.TimeToRunAgain());

            var disabled = TestWorker.Create(FrequencyTypeEnum.Interval, 60, DateTime.Now.AddDays(-1));
            disabled.ForceDisable = true;
            disabled.ForceRun = true;
            Assert.False(disabled.TimeToRunAgain());
        }

        [Fact]
        public void ForceRunRunsATaskThatIsNotDue()
        {
            var worker = TestWorker.Create(FrequencyTypeEnum.Interval, 60, DateTime.Now);
            Assert.False(worker.TimeToRunAgain());
            worker.ForceRun = true;
            Assert.True(worker.TimeToRunAgain());
        }

        [Fact]
        public void IntervalTaskRunsAtStartOnceItsIntervalHasPassedSinceTheLastRun()
        {
            Assert.True(TestWorker.Create(FrequencyTypeEnum.Interval, 60, DateTime.Now.AddMinutes(-61)).TimeToRunAgain());
            Assert.False(TestWorker.Create(FrequencyTypeEnum.Interval, 60, DateTime.Now.AddMinutes(-30)).TimeToRunAgain());
        }

        [Fact]
        public void DailyTaskRunsPastItsMinuteOfTheDayUnlessStartedAfterIt()
        {
            var due = TestWorker.Create(FrequencyTypeEnum.Daily, 24 * 60, DateTime.Now.AddDays(-1));
            due.TaskMinutes = 0;
            Assert.True(due.TimeToRunAgain());

            var startedAfter = TestWorker.Create(FrequencyTypeEnum.Daily, 0, DateTime.Now.AddDays(-1));
            Assert.False(startedAfter.TimeToRunAgain());

            var neverRan = TestWorker.Create(FrequencyTypeEnum.Daily, 24 * 60, null);
            neverRan.TaskMinutes = 1;
            Assert.True(neverRan.TimeToRunAgain());
        }

        [Fact]
        public void FailedTaskIsRetriedUntilSixAttempts()
        {
            var worker = TestWorker.Create(FrequencyTypeEnum.Interval, 60, DateTime.Now);
            worker.RetryTask = true;
            worker.RetryAttempts = 5;
            Assert.True(worker.TimeToRunAgain());
            worker.RetryAttempts = 6;
            Assert.False(worker.TimeToRunAgain());
        }

        [Fact]
        public void UnmappedTaskNameIsRefused()
        {
            var error = Assert.Throws<ApplicationException>(() => WorkerFactory.GetWorker("NoSuchTask"));
            Assert.Contains("No mapping is defined for: NoSuchTask", error.Message);
        }
    }

    [Collection("Vault")]
    public class ProcessTests
    {
        private readonly VaultDatabase db;

        public ProcessTests(VaultDatabase db)
        {
            this.db = db;
        }

        private object Column(int taskId, string column)
        {
            return db.Scalar("SELECT " + column + " FROM Task WHERE TaskId = @id", new MySqlParameter("@id", taskId));
        }

        [Fact]
        public void ProcessWritesTheRunBackToTheTaskRow()
        {
            int taskId = db.AddTask("ProcessWritesBack", true);
            DateTime runDate = DateTime.Now.AddMinutes(-1);
            General.ProcessorUserId = 7;
            var worker = TestWorker.Create(FrequencyTypeEnum.Interval, 60, null);
            worker.TaskId = taskId;
            worker.LogTaskRunDetails = true;
            worker.Work = w =>
            {
                w.TaskStatus = TaskStatusEnum.Completed;
                w.TaskLastRunDate = runDate;
                w.LastFileName = "feed.csv";
            };

            worker.Process();

            Assert.Equal("Completed", Column(taskId, "LastRunResult"));
            Assert.Contains("Starting to process TestTask", (string)Column(taskId, "LastRunDetails"));
            Assert.True(Math.Abs(((DateTime)Column(taskId, "LastRunDate") - runDate).TotalSeconds) < 1);
            Assert.Equal("feed.csv", Column(taskId, "LastFileName"));
            Assert.Equal(7, Convert.ToInt32(Column(taskId, "ModifyUser")));
            Assert.Equal("Completed", db.Scalar("SELECT Result FROM TaskRun WHERE TaskId = @id", new MySqlParameter("@id", taskId)));
            using (var repository = new AdminRepository())
            {
                // what LoadTasks gives the worker as its last run date at the next start
                Assert.Equal(Column(taskId, "LastRunDate"), repository.GetIntegrationTasksFromView().Single(t => t.TaskId == taskId).LastRunFileDate);
            }
            Assert.False(worker.TimeToRunAgain());
        }

        [Fact]
        public void ProcessSkipsATaskDeactivatedInTheDatabase()
        {
            int taskId = db.AddTask("ProcessSkipsInactive", false);
            bool worked = false;
            var worker = TestWorker.Create(FrequencyTypeEnum.Interval, 60, null);
            worker.TaskId = taskId;
            worker.Work = w => worked = true;

            worker.Process();

            Assert.False(worked);
            Assert.Contains("Task is inactive", worker.runDetails.ToString());
            Assert.Equal(DBNull.Value, Column(taskId, "LastRunResult"));
        }

        [Fact]
        public void ProcessSurvivesAFailingJobAndRecordsItsRun()
        {
            int taskId = db.AddTask("ProcessSurvivesFailure", true);
            var worker = TestWorker.Create(FrequencyTypeEnum.Interval, 60, null);
            worker.TaskId = taskId;
            worker.Work = w => { throw new InvalidOperationException("feed unreadable"); };

            worker.Process();

            Assert.Equal("Unkown", Column(taskId, "LastRunResult"));
            Assert.Contains("Finished processing TestTask", (string)Column(taskId, "LastRunDetails"));
            Assert.Equal(0L, db.Scalar("SELECT COUNT(*) FROM TaskRun WHERE TaskId = @id", new MySqlParameter("@id", taskId)));
            string mailbox = Path.Combine(Environment.GetEnvironmentVariable("SVC") ?? "/tmp/sytefen-svc", "mail", "new");
            Assert.Contains(Directory.GetFiles(mailbox), f => File.ReadAllText(f).Contains("feed unreadable"));
        }
    }
}

/*
 * Imports a customer file into the database through a bulk insert and handles the follow-up
 * bookkeeping for the task. DoWork ensures a last-file date exists, stamps the run time and, only
 * when FileIsReadyToBeProcessed agrees, calls ProcessFeedFile. ProcessFeedFile creates the order
 * service and web service client and runs BulkInsertRecords. It then archives the file unless the
 * run failed, mails collected errors and advances the last-run dates. ProcessAssignedUsers and
 * ProcessCustomerUpdates read the two service fields, so they must run within ProcessFeedFile
 * while those fields are set.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using SyteFen.BLL;
using Calvino.EnterpriseLibrary;
using Email = Calvino.EnterpriseLibrary.Email;
using Calvino.OrderLibrary;
using Calvino.IntegrationLibrary.Cart3D;
using VaultDataLayer.Repositories;
using VaultDbModel;

namespace SyteFen
{
    public class Cart3DCustomerUpdates : BaseFeed
    {
        #region Class Variables

        /// <summary>
        /// Created at the start of ProcessFeedFile and set to null in its finally block; any method
        /// using these fields must run between those points.
        /// </summary>
        Cart3DOrderService _cart3DOrderService;
        Cart3dWebServiceClient _cart3DWebService;

        #endregion

        #region Public Methods
        
        public override void DoWork()
        {
            ReportStatus(BLL.General.ALWAYS_REPORT_STATUS, "Processing " + TaskName);

            // A first run has no stored date, so a fixed starting date is supplied.
            // ProcessCustomerUpdates reads TaskLastRunFileDate.Value and would throw without one.
            if (!TaskLastRunFileDate.HasValue)
            {
                TaskLastRunFileDate = new DateTime(2017, 12, 6);
            }

            CurrentTaskRunDate = DateTime.Now;
            if (FileIsReadyToBeProcessed())
            {
                ProcessFeedFile();                
            }
        }

        #endregion

        #region Helpers

        public override void ProcessFeedFile()
        {
            _cart3DOrderService = new Cart3DOrderService(General.ProcessorUserId);
            _cart3DWebService = new Cart3dWebServiceClient();

            try
            {
                // Only a Failed result is carried into TaskStatus; a CompletedWithErrors result
                // from a zero-row insert leaves TaskStatus as it is.
                if (BulkInsertRecords() == TaskStatusEnum.Failed)
                    TaskStatus = TaskStatusEnum.Failed;
            }
            catch (Exception ex)
            {
                AddError("An error occured while ProcessFile. Error: " + ex.Message);
                TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }
            finally
            {
                // A failed run leaves its file unarchived and, further down, leaves
                // TaskLastRunFileDate unchanged.
                if (TaskStatus != TaskStatusEnum.Failed)
                    ArchiveFile();

                if (TaskErrors.Any())
                {
                    var str = new StringBuilder();
                    str.Append("Errors while performing " + TaskName + "<br />");
                    str.Append("<ul>");
                    foreach (var error in TaskErrors)
                    {
                        str.Append("<li>" + error + "</li>");
                    }
                    str.Append("</ul>");
                    // Errors are sent twice: once through SendErrorEmail and once as a direct
                    // message with a fixed subject.
                    Email.SendErrorEmail(General.ProcessorName, TaskName, str.ToString());
                    Email.SendEmail("processor.alerts@company.example", null, BLL.General.ProcessorEmailAddress, "3DCart Customer Updates Errors", str.ToString());
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
                else if (TaskStatus == TaskStatusEnum.Unkown)
                    TaskStatus = TaskStatusEnum.Completed;

                TaskLastRunDate = CurrentTaskRunDate;
                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    TaskLastRunFileDate = CurrentTaskRunDate;
                }

                _cart3DOrderService = null;
                _cart3DWebService = null;
            }

        }

        /// <summary>
        /// For each customer returned by the repository, asks the web service to assign the rep
        /// named "FirstName LastName" from customer.User. A message returned through errorMessage
        /// is recorded and the loop moves on, while an exception ends the loop and returns Failed.
        /// Finding no customers counts as Completed.
        /// </summary>
        private TaskStatusEnum ProcessAssignedUsers()
        {
            var taskStatus = TaskStatusEnum.Unkown;
            string errorMessage = null;

            ReportStatus(BLL.General.ALWAYS_REPORT_STATUS, "Beginning Process Customer Updates");
            try
            {
                List<Cart3DCustomer> customers = null;

                using (var rep = new MarketplaceRepository())
                {
                    customers = rep.Get3dCartCustomersNeedingAssignedUsers();
                }

                if (customers != null && customers.Any())
                {
                    ReportStatus(BLL.General.ALWAYS_REPORT_STATUS, "Assigning users to " + customers.Count.ToString() + " Customers in 3dCart");
                    foreach (var customer in customers)
                    {
                        _cart3DWebService.AssignRepToCustomer(customer.CustomerId.Value, customer.User.FirstName + " " + customer.User.LastName, out errorMessage);

                        if (!String.IsNullOrEmpty(errorMessage))
                        {
                            AddError("Error Assigning Rep to Customer Id " + customer.CustomerId.Value.ToString() + ": " + errorMessage);
                        }

                    }

                }
                else
                {
                    ReportStatus(BLL.General.ALWAYS_REPORT_STATUS, "No assignments needed");
                }
            }
            catch (Exception ex)
            {
                AddError("An error occured while attempting to ProcessAssignedUsers: " + ex.Message + " - " + ex.GetBaseException().ToString());
                taskStatus = TaskStatusEnum.Failed;
            }
            finally
            {
                if (taskStatus == TaskStatusEnum.Unkown)
                    taskStatus = TaskStatusEnum.Completed;
            }

            return taskStatus;
        }

        /// <summary>
        /// Loads customers changed since TaskLastRunFileDate, which is the start of the last run
        /// that did not fail. Each customer is passed to the order service along with
        /// CurrentTaskRunDate.
        /// </summary>
        private TaskStatusEnum ProcessCustomerUpdates()
        {
            var taskStatus = TaskStatusEnum.Unkown;
            string errorMessage = null;

            ReportStatus(BLL.General.ALWAYS_REPORT_STATUS, "Beginning Process Customer Updates");
            try
            {
                List<spGet3dCartCustomersForUpdates_Result> customers = new List<spGet3dCartCustomersForUpdates_Result>();

                using (var rep = new IntegrationRepository())
                {
                    customers = rep.Get3dCartCustomersForUpdates(TaskLastRunFileDate.Value);
                }

                var i = 0;
                if (customers != null && customers.Any())
                {
                    ReportStatus(BLL.General.ALWAYS_REPORT_STATUS, "Processing " + customers.Count().ToString() + " Customer Updates");
                    foreach (var customer in customers)
                    {
                        i++;
                        // Every 25 customers (25, 50, ...) progress is reported and SleepThread(1)
                        // is called, spacing out the calls to the order service.
                        if (i % 25 == 0)
                        {
                            ReportStatus(BLL.General.ALWAYS_REPORT_STATUS, i.ToString() + " records processed");
                            SleepThread(1);
                        }

                        _cart3DOrderService.ProcessCustomerChanges(customer.ContactId.Value, CurrentTaskRunDate, customer.InternalAccountId, customer.BuyCalvinoRegistrationCodeId, customer.AssignedUserId, out errorMessage);
                        // Any non-null message, even an empty one, is recorded as an error for
                        // that contact, and processing continues with the next customer.
                        if (errorMessage != null)
                        {
                            AddError("Error Updating Customer Id " + customer.ContactId.Value.ToString() + ": " + errorMessage);
                        }
                    }
                }
                else
                {
                    ReportStatus(BLL.General.ALWAYS_REPORT_STATUS, "No Customer Updates");
                }
            }
            catch (Exception ex)
            {
                AddError("An error occured while attempting to ProcessCustomerUpdates: " + ex.Message + " - " + ex.GetBaseException().ToString());
                taskStatus = TaskStatusEnum.Failed;
            }
            finally
            {
                if (taskStatus == TaskStatusEnum.Unkown)
                    taskStatus = TaskStatusEnum.Completed;
            }

            return taskStatus;
        }

        /// <summary>
        /// Hands the full file path to the repository's bulk insert and maps the returned row count
        /// to a status. One or more rows gives Completed, zero or no count gives
        /// CompletedWithErrors, and an exception gives Failed.
        /// </summary>
        private TaskStatusEnum BulkInsertRecords()
        {
            var taskStatus = TaskStatusEnum.Unkown;

            int? count = null;

            ReportStatus(BLL.General.ALWAYS_REPORT_STATUS, "Beginning 3dCart Customer record import");

            // Built by plain concatenation, so LocalFileImportPath must end with a separator.
            string fullFileName = LocalFileImportPath + LocalFileName;
            try
            {
                using (var rep = new IntegrationRepository())
                {
                    count = rep.BulkInsert3dCartCustomers(fullFileName);
                }

                ReportStatus(BLL.General.ALWAYS_REPORT_STATUS, count.ToString() + " total records inserted");
            }
            catch (Exception ex)
            {
                AddError("Error performing 3dCart Customer record import: " + ex.Message + ". BaseException: " + ex.GetBaseException().ToString());
                taskStatus = TaskStatusEnum.Failed;
            }
            finally
            {
                if (taskStatus == TaskStatusEnum.Unkown)
                    taskStatus = (count.HasValue && count.Value > 0) ? TaskStatusEnum.Completed : TaskStatusEnum.CompletedWithErrors;
            }

            return taskStatus;

        }

        #endregion
    }
}

/*
 * Imports order-status files the vendor drops for pickup, hands each one to the shared FTP order
 * update processor along with a name-based classifier, and then archives it. DoWork stamps the run
 * date and calls ProcessFeedFile only when the base feed reports that a file is ready.
 * ProcessFeedFile adds each processed name to filesToRemove and deletes them all together through
 * CleanUpProcessedFiles after the loop. Status and last-run dates are settled in a finally block,
 * so they are recorded even when a file throws.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Reflection;
using SyteFen.BLL;
using VaultDataLayer.Models;
using VaultDataLayer.Repositories;
using VaultDbModel;
using VaultDbModel.Models;
using Calvino.ProductLibrary;
using Calvino.EnterpriseLibrary;
using Calvino.OrderLibrary;
using Email = Calvino.EnterpriseLibrary.Email;

namespace SyteFen
{
    class SportsmansSupplyIncOrderStatus : BaseFeed
    {
        const string VENDOR_NAME = "SportsmansSupplyInc";

        public override void DoWork()
        {
            ReportStatus(0, "Processing " + this.TaskName);
            CurrentTaskRunDate = DateTime.Now;

            if (FileIsReadyToBeProcessed())
            {
                // The feed file date is the moment processing starts, not a date read from the
                // file; ProcessFeedFile later copies it into TaskLastRunFileDate.
                this.FeedFileDate = DateTime.Now;
                ProcessFeedFile();
            }
        }

        public override void ProcessFeedFile()
        {
            try
            {
                foreach (string fileName in filesToProcess)
                {
                    // IdentifyFile is passed as a delegate so the shared processor asks this class
                    // how to treat each file.
                    FtpOrderUpdates OrderUpdates = new FtpOrderUpdates(this,
                                                                       VENDOR_NAME,
                                                                       LocalFileImportPath + fileName,
                                                                       IdentifyFile);
                    OrderUpdates.Process();
                    filesToRemove.Add(fileName);

                    //Archive files
                    ArchiveFile(fileName);
                }

                // Reached only if every file succeeded; an exception skips the remaining files and
                // this cleanup, though files already archived stay archived.
                CleanUpProcessedFiles();
            }
            catch (Exception ex)
            {
                this.AddError(MethodBase.GetCurrentMethod().DeclaringType + "." +
                                  MethodBase.GetCurrentMethod().Name + " Error:\n" + ex.Message);
                TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }
            finally
            {
                if (TaskErrors.Any())
                {
                    Email.SendErrorEmail(General.ProcessorName, TaskName, ErrorsAsHtml());

                    // Only an undecided status is overwritten, so a status set earlier, such as
                    // CompletedWithErrors from the catch, is kept.
                    if (TaskStatus == TaskStatusEnum.Unkown)
                    {
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                    }
                }
                else
                {
                    if (TaskStatus == TaskStatusEnum.Unkown)
                    {
                        TaskStatus = TaskStatusEnum.Completed;
                    }
                }

                // A Failed run leaves both last-run dates untouched.
                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    TaskLastRunFileDate = FeedFileDate;
                    TaskLastRunDate = CurrentTaskRunDate;
                }
            }
        }

        private FtpOrderUpdates.FileType IdentifyFile(string fileName)
        {
            // Matching is case-sensitive and "Tracking" is tested first: "Invoice_Tracking.csv"
            // becomes ASN, while "invoice.csv" stays Unknown.
            FtpOrderUpdates.FileType returnValue = FtpOrderUpdates.FileType.Unknown;

            if (fileName.Contains("Tracking"))
            {
                returnValue = FtpOrderUpdates.FileType.ASN;
            }
            else if (fileName.Contains("Invoice"))
            {
                returnValue = FtpOrderUpdates.FileType.Invoice;
            }

            return returnValue;
        }
    }
}

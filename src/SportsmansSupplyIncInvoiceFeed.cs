/*
 * Passes every file in filesToProcess to FtpOrderUpdates, along with the vendor name and
 * IdentifyFile, which classifies each file by its name. Each file is then marked for removal and
 * archived, and CleanUpProcessedFiles runs at the end. FeedFileDate is set to the current time
 * once files are ready, so the saved file date is the time of this run.
 */
using System;
using System.Linq;
using SyteFen.BLL;

namespace SyteFen
{
    class SportsmansSupplyIncInvoiceFeed : BaseFeed
    {
        /// <summary>
        /// Vendor name handed to FtpOrderUpdates for every file.
        /// </summary>
        private const string VENDOR_NAME = "SportsmansSupplyInc";

        public override void DoWork()
        {
            ReportStatus(0, "Processing " + TaskName);

            CurrentTaskRunDate = DateTime.Now;

            if (FileIsReadyToBeProcessed())
            {
                FeedFileDate = DateTime.Now;
                ProcessFeedFile();
            }
        }

        public override void ProcessFeedFile()
        {
            try
            {
                // An exception on any file skips the remaining files and the cleanup, and the task
                // is recorded as CompletedWithErrors.
                foreach (var fileName in filesToProcess)
                {
                    FtpOrderUpdates feedHelper = new FtpOrderUpdates(this, VENDOR_NAME,
                        LocalFileImportPath + fileName, IdentifyFile);
                    feedHelper.Process();
                    filesToRemove.Add(fileName);
                    ArchiveFile(fileName);
                }
                CleanUpProcessedFiles();
            }
            catch (Exception ex)
            {
                // The message is prefixed with the declaring type and method name, obtained by
                // reflection.
                AddError(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType
                    + "." + System.Reflection.MethodBase.GetCurrentMethod().Name
                    + " Error:\n" + ex.Message);

                TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }

            finally
            {
                if (TaskErrors.Any())
                {
                    Calvino.EnterpriseLibrary.Email.SendErrorEmail(General.ProcessorName, TaskName, ErrorsAsHtml());
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
                else
                {
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.Completed;
                }

                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    TaskLastRunFileDate = FeedFileDate;
                    TaskLastRunDate = CurrentTaskRunDate;
                }
            }
        }

        /// <summary>
        /// Classifies a file by case-sensitive substring, checking Tracking first.
        /// Daily_Tracking_Invoice.csv gives ASN, Invoice_01.csv gives Invoice, and anything else
        /// gives Unknown.
        /// </summary>
        private FtpOrderUpdates.FileType IdentifyFile(string fileName)
        {
            FtpOrderUpdates.FileType fileType = FtpOrderUpdates.FileType.Unknown;
            if (fileName.Contains("Tracking"))
            {
                fileType = FtpOrderUpdates.FileType.ASN;
            }
            else if (fileName.Contains("Invoice"))
            {
                fileType = FtpOrderUpdates.FileType.Invoice;
            }
            return fileType;
        }

    }
}

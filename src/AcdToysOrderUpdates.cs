/*
 * Imports order-update files for one vendor from the files the base feed lists, handing each to
 * FtpOrderUpdates together with a name-based classifier. DoWork stamps the run date and, when the
 * base class reports a file ready, records the feed file date and calls ProcessFeedFile. Each file
 * is processed, queued for removal and archived independently, then expired files are cleaned up,
 * and collected errors are mailed once at the end.
 */
using System;
using System.Linq;
using System.Reflection;
using Calvino.EnterpriseLibrary;
using VaultDataLayer.Repositories;
using SyteFen.BLL;
using Ionic.Zip;
using Calvino.OrderLibrary;

namespace SyteFen
{
    class AcdToysOrderUpdates : BaseFeed
    {
        private const string VENDOR_NAME = "AcdDistribution";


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
                foreach (string file in filesToProcess)
                {
                    // The per-file try keeps one bad file from stopping the rest; a failed file is
                    // neither queued for removal nor archived.
                    try
                    {
                        FtpOrderUpdates ftpUpdate = new FtpOrderUpdates(this, VENDOR_NAME, LocalFileImportPath + file, IdentifyFile);
                        ftpUpdate.Process(); // perform general actions, and identifies file to automatically process 
                        filesToRemove.Add(file);
                        ArchiveFile(file);
                    }
                    catch (Exception ex)
                    {
                        // A per-file error does not set TaskStatus here; the finally block turns
                        // an Unknown status into CompletedWithErrors when any error exists.
                        AddError("Error processing file " + file + ": " + MethodBase.GetCurrentMethod().DeclaringType + "." + MethodBase.GetCurrentMethod().Name + " Error:\n" + ex.Message);
                    }
                }// Next
                // Add a cleanup process to remove old files that have expired. Let's make sure we only do this after the files have been processed
                CleanUpProcessedFiles();
            }
            catch (Exception ex)
            {
                AddError(MethodBase.GetCurrentMethod().DeclaringType + "." + MethodBase.GetCurrentMethod().Name + " Error:\n" + ex.Message);
                TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }
             finally
            {
                if (TaskErrors.Any())
                {
                    Email.SendErrorEmail(General.ProcessorName, TaskName, ErrorsAsHtml());
                    // Besides the standard error email, the same error HTML is sent to a fixed
                    // alert address.
                    Email.SendEmail("order-alerts@mail.example", null, General.ProcessorEmailAddress, "ACD Errors", ErrorsAsHtml(), false);
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
                else
                {
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.Completed;
                }

                // Both last-run dates advance unless the status is Failed, which this method never
                // sets itself.
                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    TaskLastRunFileDate = FeedFileDate;
                    TaskLastRunDate = CurrentTaskRunDate;
                }
            }
        }

        private FtpOrderUpdates.FileType IdentifyFile(string fileName)
        {
            FtpOrderUpdates.FileType fileType = FtpOrderUpdates.FileType.Unknown;

            // Case-sensitive substring checks in order: a name containing both words is treated as
            // ASN, and one containing neither stays Unknown.
            if (fileName.Contains("Tracking"))
            {
                fileType = FtpOrderUpdates.FileType.ASN;
            }
            else if (fileName.Contains("Confirmations"))
            {
                fileType = FtpOrderUpdates.FileType.POAck;
            }

            return fileType;
        }

    }

}

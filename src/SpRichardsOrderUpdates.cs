/*
 * Handles vendor order-update files, both acknowledgements and shipment notices. ProcessFile
 * passes the current file to FtpOrderUpdates together with IdentifyFile, which classifies a file
 * by its name first and then by its XML content. Files processed without an exception are added to
 * filesToRemove, and CleanUpProcessedFiles runs after ProcessFiles. Errors are mailed as an HTML
 * list, and TaskLastRunFileDate advances unless the task ended Failed.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using Calvino.EnterpriseLibrary;
using System.Reflection;
using SyteFen.BLL;

namespace SyteFen
{
    class SpRichardsOrderUpdates : BaseFileTransferWorker
    {
        #region Constants
        //
        //  ASN
        //      File Name format: Export_asn_<'dd.mm.yyyy.hh.mm.ss'>
        //      e.g. Export_asn_20.05.2018.10.41.e65aea741aa740e198c5


        //  PO Ack
        //      File Name format: Export_custpo_<'dd.mm.yyyy.hh.mm.ss'>.xml
        //      e.g. Export_custpo_20.05.2018.11.10.42.xml
        private const string VENDOR_NAME = "SpRichards";

        #endregion 

        #region Overrides 

        public override void DoWork()
        {

            ReportStatus(0, "Processing " + TaskName);
            CurrentTaskRunDate = DateTime.Now;

            try
            {
                if (ImportFilesReadyToProcess())
                {
                    ProcessFiles();
                    CleanUpProcessedFiles();
                }
            }
            catch (System.Exception ex)
            {
                // The exception is recorded but sets no status; the finally block then turns it
                // into CompletedWithErrors.
                AddError("An error occured while DoWork. Error: " + ex.Message);
            }
            finally
            {
                if (TaskErrors.Any())
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("Errors while performing " + TaskName + "<br />");
                    sb.Append("<ul>");

                    foreach (string err in TaskErrors)
                    {
                        sb.Append("<li>" + err + "</li>");
                    }

                    sb.Append("</ul>");

                    Email.SendErrorEmail(General.ProcessorName, TaskName, sb.ToString());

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

                // The last file date advances even when errors were recorded, as long as the
                // status is not Failed.
                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    TaskLastRunFileDate = LastFileDate;
                }

                TaskLastRunDate = CurrentTaskRunDate;
            }
        }


        /// <summary>
        /// A file is added to filesToRemove only if Process returns without throwing; a file that
        /// throws is recorded as an error and not added.
        /// </summary>
        public override FileTranferResultEnum ProcessFile()
        {
            ReportStatus(0, "Processing " + CurrentFileToProcess);

            FileTranferResultEnum result = FileTranferResultEnum.None;

            try
            {
                // IdentifyFile is passed as a delegate, so FtpOrderUpdates decides when to
                // classify the file.
                FtpOrderUpdates ftpOrderUpdates = new FtpOrderUpdates(this, VENDOR_NAME, this.CurrentFileToProcess, IdentifyFile);
                ftpOrderUpdates.Process();

                filesToRemove.Add(this.CurrentFileNameToProcess);
            }
            catch (Exception ex)
            {
                // The message is prefixed with the declaring type and the method name, both
                // obtained through reflection.
                AddError(MethodInfo.GetCurrentMethod().DeclaringType + "." + MethodInfo.GetCurrentMethod().Name + " Error:\n" + ex.Message);
                TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }

            return result;
        }

        /// <summary>
        /// Name checks come first, ignoring case, and asn wins over custpo when both appear. Only
        /// when the name matches neither is the whole file read: sales_order marks a shipment
        /// notice and OrderLines an acknowledgement. Any exception, such as an unreadable path,
        /// leaves the result Unknown.
        /// </summary>
        private FtpOrderUpdates.FileType IdentifyFile(string fileName)
        {
            FtpOrderUpdates.FileType fileType = FtpOrderUpdates.FileType.Unknown;

            try
            {
                if (fileName.IndexOf("asn", StringComparison.OrdinalIgnoreCase) >= 0)
                    fileType = FtpOrderUpdates.FileType.ASN;
                else if (fileName.IndexOf("custpo", StringComparison.OrdinalIgnoreCase) >= 0)
                    fileType = FtpOrderUpdates.FileType.POAck;

                if (fileType == FtpOrderUpdates.FileType.Unknown)
                {
                    string fileContent = File.ReadAllText(fileName);
                    if (!string.IsNullOrWhiteSpace(fileContent))
                    {
                        if (fileContent.IndexOf("<sales_order>", StringComparison.OrdinalIgnoreCase) >= 0)
                            fileType = FtpOrderUpdates.FileType.ASN;
                        else if (fileContent.IndexOf("<OrderLines>", StringComparison.OrdinalIgnoreCase) >= 0)
                            fileType = FtpOrderUpdates.FileType.POAck;
                    }
                }
            }
            catch (Exception)
            {
            }

            return fileType;
        }

        #endregion



    }
}

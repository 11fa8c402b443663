/*
 * Downloads vendor order-update files over WinSCP and runs each one through FtpOrderUpdates.
 * FtpOrderUpdates is handed IdentifyFile to decide whether a file is a shipment notice, a
 * purchase-order acknowledgement or an invoice. DoWork forces the transfer settings, then lets the
 * base class import the files and walk them through ProcessFile. Its finally block emails any
 * errors and records the run date and the last file date. Files processed without an exception are
 * added to filesToRemove.
 */
using System;
using System.Text;
using System.Reflection;
using System.IO;
using Calvino.EnterpriseLibrary;
using SyteFen.BLL;

namespace SyteFen
{
    class EssendantOrderUpdates : BaseFileTransferWorker
    {
        #region Constants

        private const string VENDOR_NAME = "Essendant";

        #endregion Constants

        public override void DoWork()
        {
            ReportStatus(0, "Processing " + TaskName);
            CurrentTaskRunDate = DateTime.Now;

            try
            {
                // These values are forced on every run before ImportFilesReadyToProcess is called,
                // overriding whatever the task configuration supplied.
                IsWinSCPFTP = true;
                UseLocalFiles = false;
                TaskIsFtp = true;

                if (ImportFilesReadyToProcess())
                {
                    ProcessFiles();
                }

            }
            catch (Exception ex)
            {
                AddError("An error occured while DoWork. Error: " + ex.Message);
            }
            finally
            {

                // Errors are joined into an HTML list for the email. A status set earlier, such as
                // CompletedWithErrors from ProcessFile, is kept.
                if (TaskErrors.Count > 0)
                {
                    StringBuilder errors = new StringBuilder();
                    errors.Append("Errors while performing " + TaskName + "<br />");
                    errors.Append("<ul>");
                    foreach (string err in TaskErrors)
                    {
                        errors.Append("<li>" + err + "</li>");
                    }
                    errors.Append("</ul>");
                    Email.SendErrorEmail(General.ProcessorName, TaskName, errors.ToString());
                    if (TaskStatus == TaskStatusEnum.Unkown)
                    {
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                    }
                }
                else if (TaskStatus == TaskStatusEnum.Unkown)
                {
                    TaskStatus = TaskStatusEnum.Completed;
                }

                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    // LastFileDate is stored only for runs not marked Failed, while
                    // TaskLastRunDate below is written for every outcome.
                    TaskLastRunFileDate = LastFileDate;
                }

                TaskLastRunDate = CurrentTaskRunDate;
            }
        }

        public override FileTranferResultEnum ProcessFile()
        {
            ReportStatus(0, "Processing " + CurrentFileToProcess);
            var result = FileTranferResultEnum.None;
            try
            {
                // The processor receives this worker, the vendor name, the downloaded file path
                // and IdentifyFile as its classifier.
                var essendantOreder = new FtpOrderUpdates(this, VENDOR_NAME, CurrentFileToProcess, IdentifyFile);
                essendantOreder.Process();
                // This line is reached only when Process returns without throwing, so a file that
                // failed stays off the removal list.
                filesToRemove.Add(CurrentFileNameToProcess);
            }
            catch (Exception ex)
            {
                AddError(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType + "." + MethodBase.GetCurrentMethod().Name + " Error:\n" + ex.Message);
                TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }

            return result;
        }

        #region Identify File

        /// <summary>
        /// Classifies a file first by keywords in its name, checked in the order ShowShipment,
        /// AcknowledgementPO, ShowInvoice. A name containing both ShowShipment and ShowInvoice is
        /// therefore an ASN. Only when no name keyword matches is the file read and searched for an
        /// opening element. Any exception, such as an unreadable file, yields Unknown.
        /// </summary>
        private FtpOrderUpdates.FileType IdentifyFile(string fileName)
        {
            var fileType = FtpOrderUpdates.FileType.Unknown;
            try
            {
                if (fileName.IndexOf("ShowShipment", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    fileType = FtpOrderUpdates.FileType.ASN;
                }
                else if (fileName.IndexOf("AcknowledgementPO", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    fileType = FtpOrderUpdates.FileType.POAck;
                }
                else if (fileName.IndexOf("ShowInvoice", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    fileType = FtpOrderUpdates.FileType.Invoice;
                }
                // Look at value in an order file
                if (fileType == FtpOrderUpdates.FileType.Unknown)
                {
                    var targetDirectory = StringUtil.GetDictionaryValueByKey(TaskParams, "LocalFilePath");
                    // The search runs on the namespace-stripped text, checking for invoice, then
                    // acknowledgement, then shipment. Each pattern needs a space after the element
                    // name, so a bare <ShowInvoice> with no attributes does not match and the file
                    // stays Unknown.
                    string fileContent = StringUtil.StripXMLNamespaces(File.ReadAllText(fileName));
                    if (!string.IsNullOrWhiteSpace(fileContent))
                    {
                        if (fileContent.IndexOf("<ShowInvoice ", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            fileType = FtpOrderUpdates.FileType.Invoice;
                        }
                        else if (fileContent.IndexOf("<AcknowledgePurchaseOrder ", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            fileType = FtpOrderUpdates.FileType.POAck;
                        }
                        else if (fileContent.IndexOf("<ShowShipment ", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            fileType = FtpOrderUpdates.FileType.ASN;
                        }
                        else
                        {
                            fileType = FtpOrderUpdates.FileType.Unknown;
                        }
                    }
                }
            }
            catch (Exception)
            {
                fileType = FtpOrderUpdates.FileType.Unknown;
            }
            return fileType;
        }

        #endregion Identify File
    }
}

/*
 * Picks up locally stored BlueStar order-update files from two configured directories, one for
 * advance shipment notices and one for order responses, and passes each file to FtpOrderUpdates.
 * After processing, each file is moved into an Archive subfolder. DoWork loads the task parameters
 * first, because the directory scans in SpecialImportFilesReadyToProcess use the paths and name
 * fragments they set, and then calls the inherited ProcessFiles. ProcessFile works on the one file
 * named by CurrentFileNameToProcess and hands IdentifyFile to the processor as a callback for
 * classifying it. Errors gathered in TaskErrors by any stage are mailed as a single HTML list, and
 * they decide the final task status.
 */
namespace SyteFen
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Calvino.EnterpriseLibrary;
    using SyteFen.BLL;
    using System.Reflection;
    using VaultDbModel;
    using VaultDataLayer.Repositories;
    using System.Text;
    using Email = Calvino.EnterpriseLibrary.Email;

    public class BlueStarOrderUpdates : BaseFileTransferWorker
    {
        /// <summary>
        /// Passed to FtpOrderUpdates as the vendor label for every file this worker processes.
        /// </summary>
        private const string VENDOR_NAME = "BlueStar";

        /// <summary>
        /// Directory and file-name fragment for shipment notice files, read from the task
        /// parameters "LocalFileName" and "FtpPartialFileName".
        /// </summary>
        private string LocalFilePathASN;
        private string FtpPartialFileNameASN;

        /// <summary>
        /// Directory and file-name fragment for order response files, read from "LocalFileNameSOR"
        /// and "FtpPartialFileNameSOR".
        /// </summary>
        private string LocalFilePathSOR;
        private string FtpPartialFileNameSOR;

        /// <summary>
        /// The run date is captured before any work so that the finally block can record it as
        /// TaskLastRunDate even when a later step throws. The &amp;&amp; short-circuits, so no
        /// directory is scanned when PopulateSettings returns false.
        /// </summary>
        public override void DoWork()
        {
            ReportStatus(0, "Processing " + TaskName);
            CurrentTaskRunDate = DateTime.Now;

            try
            {
                if (PopulateSettings() && SpecialImportFilesReadyToProcess())
                {
                    ProcessFiles();
                }
            }
            catch (Exception Ex)
            {
                AddError("An error occured while DoWork. Error: " + Ex.Message);
            }
            finally
            {
                // A status is only filled in here while it is still Unkown, so a Failed or
                // CompletedWithErrors set earlier by a stage is kept.
                if (TaskErrors.Any())
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("Errors while performing " + TaskName + "<br />");

                    sb.Append("<ul>");
                    foreach (string error in TaskErrors)
                    {
                        sb.Append("<li>" + error + "</li>");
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

                // A Failed run leaves the previously stored file date untouched; TaskLastRunDate
                // is written in every case.
                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    TaskLastRunFileDate = LastFileDate;
                }
                TaskLastRunDate = CurrentTaskRunDate;
            }
        }

        /// <summary>
        /// Both lists are recreated on each call, so nothing queued in an earlier run is carried
        /// over. In each directory the files are taken oldest-created first, and all shipment
        /// notice files are queued ahead of all order response files.
        /// </summary>
        public bool SpecialImportFilesReadyToProcess()
        {
            filesToProcess = new List<string>();
            filesToRemove = new List<string>();

            Boolean returnValue = true;
            try
            {
                ReportStatus(0, "Checking local directory for Order Update files...");

                try
                {
                    DirectoryInfo dirInfo = new DirectoryInfo(LocalFilePathASN);
                    if (dirInfo != null)
                    {
                        var files = dirInfo.EnumerateFiles().OrderBy(file => file.CreationTime);
                        foreach (FileInfo file in files)
                        {
                            // The match is a case-sensitive substring test on the full path, not
                            // only on the file name.
                            if (file.FullName.Contains(FtpPartialFileNameASN))
                            {
                                filesToProcess.Add(file.FullName);
                            }
                        }
                    }
                    else
                    {
                        AddError("Order Update Directory not found");
                        returnValue = false;
                    }

                    ReportStatus(0, "Checking local directory for Order Aknowledgement files...");
                    dirInfo = new DirectoryInfo(LocalFilePathSOR);

                    if (dirInfo != null)
                    {
                        var files = dirInfo.EnumerateFiles().OrderBy(file => file.CreationTime);
                        foreach (FileInfo file in files)
                        {
                            // Order response files are accepted by either the configured fragment
                            // or a ".SOC" substring anywhere in the path.
                            if (file.FullName.Contains(FtpPartialFileNameSOR) || file.FullName.Contains(".SOC"))
                            {
                                filesToProcess.Add(file.FullName);
                            }
                        }
                    }
                    else
                    {
                        AddError("Order Response Directory not found");
                        returnValue = returnValue;
                    }

                    return true;
                }
                catch (Exception Ex)
                {
                    // An exception from either scan lands here, for example the
                    // DirectoryNotFoundException that EnumerateFiles throws for a missing
                    // directory. Files queued before the exception stay in filesToProcess.
                    AddError("An error occured while looking for local file. Error: " + Ex.Message);
                }
                return returnValue;
            }
            catch (Exception Ex)
            {
                AddError("An error occured while DoWork.  Error: " + Ex.Message);
                TaskStatus = TaskStatusEnum.Failed;
                returnValue = false;
            }

            return returnValue;
        }

        /// <summary>
        /// The file is archived and queued in filesToRemove only after vendorFTP.Process returns
        /// without throwing. If it throws, the file stays where it is and the task is marked
        /// CompletedWithErrors.
        /// </summary>
        public override FileTranferResultEnum ProcessFile()
        {
            ReportStatus(0, "Processing " + CurrentFileToProcess);

            FileTranferResultEnum processStatus = FileTranferResultEnum.None;

            try
            {
                FtpOrderUpdates vendorFTP = new FtpOrderUpdates(this, VENDOR_NAME, CurrentFileNameToProcess, IdentifyFile);

                vendorFTP.Process();

                // The archive location is chosen by a case-sensitive ".ASN" test on the name;
                // every other file goes under the order response directory. The relative name is
                // obtained by stripping that directory prefix from the full path.
                if (CurrentFileNameToProcess.Contains(".ASN"))
                {
                    ArchiveFile(LocalFilePathASN, LocalFilePathASN + "Archive/", CurrentFileNameToProcess.Replace(LocalFilePathASN, ""));
                }
                else
                {
                    ArchiveFile(LocalFilePathSOR, LocalFilePathSOR + "Archive/", CurrentFileNameToProcess.Replace(LocalFilePathSOR, ""));
                }

                filesToRemove.Add(CurrentFileNameToProcess);
            }
            catch (Exception e)
            {
                AddError(MethodBase.GetCurrentMethod().DeclaringType + "." + MethodBase.GetCurrentMethod().Name + " Error:\n" + e.Message);
                TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }

            return processStatus;
        }

        /// <summary>
        /// The file name is checked first, case-insensitively, and "asn" wins over "sor" when both
        /// appear. For example, "x_ASN_sor.xml" gives ASN.
        /// </summary>
        private FtpOrderUpdates.FileType IdentifyFile(string fileName)
        {
            FtpOrderUpdates.FileType retVal = FtpOrderUpdates.FileType.Unknown;
            try
            {
                if (fileName.IndexOf("asn", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    retVal = FtpOrderUpdates.FileType.ASN;
                }
                else if (fileName.IndexOf("sor", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    retVal = FtpOrderUpdates.FileType.POAck;
                }

                // The file is read only when its name gives no type; the text is then searched for
                // the root element of either document kind.
                if (retVal == FtpOrderUpdates.FileType.Unknown)
                {
                    string text = System.IO.File.ReadAllText(fileName);
                    if (!string.IsNullOrWhiteSpace(text))
                    {
                        if (text.IndexOf("<AdvanceShipNotice>", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            retVal = FtpOrderUpdates.FileType.ASN;
                        }
                        else if (text.IndexOf("<SalesOrderResponse>", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            retVal = FtpOrderUpdates.FileType.POAck;
                        }
                    }
                }
            }
            catch (Exception) { }
            return retVal;
        }

        /// <summary>
        /// Returns false only when a parameter lookup throws; the fields read before the failing
        /// lookup keep their new values.
        /// </summary>
        public bool PopulateSettings()
        {
            Boolean returnValue = true;
            try
            {
                LocalFilePathASN = StringUtil.GetDictionaryValueByKey(TaskParams, "LocalFileName");
                FtpPartialFileNameASN = StringUtil.GetDictionaryValueByKey(TaskParams, "FtpPartialFileName");
                
                FtpPartialFileNameSOR = StringUtil.GetDictionaryValueByKey(TaskParams, "FtpPartialFileNameSOR");
                LocalFilePathSOR = StringUtil.GetDictionaryValueByKey(TaskParams, "LocalFileNameSOR");
            }
            catch (Exception Ex)
            {
                AddError("An error occured while reading task settings. Error: " + Ex.Message);
                returnValue = false;
            }
            return returnValue;
        }

        /// <summary>
        /// Builds the archive target by inserting "Archive\" after whichever configured directory
        /// the path contains, testing the shipment notice directory first. The file is copied with
        /// overwrite before the source is deleted, so an existing archive copy is replaced. The
        /// method returns false on any IO failure; if the copy fails, the source is left in place.
        /// </summary>
        public bool ArchiveFile(string archiveFileNameAndExtension)
        {
            String archiveFilePath = archiveFileNameAndExtension;
            if (archiveFileNameAndExtension.Contains(LocalFilePathASN))
            {
                archiveFilePath = archiveFilePath.Replace(LocalFilePathASN, LocalFilePathASN + "Archive\\");
            }
            else if (archiveFileNameAndExtension.Contains(LocalFilePathSOR))
            {
                archiveFilePath = archiveFilePath.Replace(LocalFilePathSOR, LocalFilePathSOR + "Archive\\");
            }

            try
            {
                System.IO.File.Copy(archiveFileNameAndExtension, archiveFilePath, true);
                System.IO.File.Delete(archiveFileNameAndExtension);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
    }
}

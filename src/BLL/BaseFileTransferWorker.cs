/*
 * Provides a shared base for tasks that fetch files from an FTP or SFTP server or a local folder,
 * unpack them, pass each one to a subclass's ProcessFile and archive it, and for tasks that build
 * a text export file and upload it over FTP. A typical run calls ImportFilesReadyToProcess, then
 * ProcessFiles, then CleanUpProcessedFiles. ImportFilesReadyToProcess lists candidate names into
 * filesToDownload, downloads them into LocalFilePath, fills filesToProcess and extracts any
 * archives. ProcessFiles walks filesToProcess, and CleanUpProcessedFiles deletes the names in
 * filesToRemove from the server. The transport is chosen by IsSftp first, then IsWinSCPFTP, and
 * otherwise FtpWebRequest. Every connection and path setting exposed as a property is read from
 * TaskParams on each access, and most failures are collected and passed to AddError instead of
 * being thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Ionic.Zip;
using Renci.SshNet;
using Ionic.Zlib;
using Calvino.Workflow.DataModel.ExecutionTypes;
using Calvino.EnterpriseLibrary;
using WinSCP;
using Session = WinSCP.Session;

namespace SyteFen.BLL
{
    /// <summary>
    /// Subclasses supply ProcessFile, and callers set the transport flags; the public list fields
    /// and CurrentFileNameToProcess are the state that the listing, download, processing and
    /// archiving steps hand to one another and to the subclass.
    /// </summary>
    public abstract class BaseFileTransferWorker : BaseWorker
    {
        // Constants
        private const string PARAM_EXPORT_FILE_PATH = "ExportFilePath";        
        private const string PARAM_EXPORT_FILE_NAME_PREFIX = "ExportFileName";        
        private const string PARAM_EMAIL_NOTIFICATION = "ExportNotification";

        private const string PARAM_FTP_PARTIAL_FILE_NAME = "FtpPartialFileName";
        private const string PARAM_FTP_FILE_NAME = "FtpFileName";
        private const string PARAM_LOCAL_FILE_NAME = "LocalFilePath";
        private const string PARAM_LOCAL_FILE_EXTENSION = "LocalFileExtension";
        private const string PARAM_FTP_URL = "FtpUrl";
        private const string PARAM_FTP_USER_ID = "FtpUserId";
        private const string PARAM_FTP_PASSWORD = "FtpPassword";
        private const string PARAM_FTP_FILE_PATH = "FtpFilePath";
        private const string PARAM_FTP_PORT = "FtpPort";
        /// <summary>
        /// When true, listing and downloading use SSH.NET. It is checked before IsWinSCPFTP, so it
        /// wins when both are true, and with it set CleanFilesFromServer returns Error without
        /// deleting anything.
        /// </summary>
        public bool IsSftp;
        /// <summary>
        /// When true and IsSftp is false, listing and downloading use a WinSCP SFTP session; server
        /// deletion likewise returns Error for this transport.
        /// </summary>
        public bool IsWinSCPFTP;

        // Private Vars
        public bool CheckSinceLastRunDate;
        /// <summary>
        /// Remote names chosen for download. ImportFilesReadyToProcess creates it at the start and
        /// sets it to null in its finally block, so the listing and download methods, which
        /// dereference it, only work while that call is running.
        /// </summary>
        private List<string> filesToDownload; 

        // Public Properties
        public List<string> filesToProcess;
        /// <summary>
        /// Names relative to FtpFilePath that CleanFilesFromServer deletes over plain FTP. It is
        /// null until the first ImportFilesReadyToProcess call, which resets it to empty, so
        /// callers fill it after that call and before CleanUpProcessedFiles.
        /// </summary>
        public List<string> filesToRemove;
        /// <summary>
        /// Bare file name, without a folder, of the file ProcessFile should read; ProcessFiles sets
        /// it before each ProcessFile call, and CurrentFileToProcess prefixes it with
        /// LocalFilePath.
        /// </summary>
        public string CurrentFileNameToProcess;
        /// <summary>
        /// Newest remote timestamp among the files selected in this run. It is set by
        /// NewFileExists, by the SSH.NET listing and by the dated branch of the FTP listing, and it
        /// stays null when none of these chose a file.
        /// </summary>
        public DateTime? LastFileDate;
        /// <summary>
        /// Stamped into export file names to the minute and passed to the inventory clear. It must
        /// keep the same value from CreateFile through WriteFileToFtpServer, because each of those
        /// calls rebuilds the file name from it.
        /// </summary>
        public DateTime CurrentTaskRunDate;


        /// <summary>
        /// Set only when WriteFileToFtpServer finds a required setting empty; upload exceptions go
        /// to AddError instead and leave this field untouched.
        /// </summary>
        public string WriteFileToFtpServerError;

        /// <summary>
        /// Called once for each entry of filesToProcess with CurrentFileNameToProcess already set.
        /// ProcessFiles ignores its return value, and when it throws, the exception is logged and
        /// the file is still archived.
        /// </summary>
        public abstract FileTranferResultEnum ProcessFile();

        // Property Getters
        public string FtpUrl
        {
            get { return StringUtil.GetDictionaryValueByKey(TaskParams, PARAM_FTP_URL); }
        }

        public string FtpUserId
        {
            get { return StringUtil.GetDictionaryValueByKey(TaskParams, PARAM_FTP_USER_ID); }
        }

        public string FtpPassword
        {
            get { return StringUtil.GetDictionaryValueByKey(TaskParams, PARAM_FTP_PASSWORD); }
        }

        public string FtpPort
        {
            // Kept as text. Only the two WinSCP methods parse it, using int.Parse, which throws on
            // an empty or non-numeric value; the SSH.NET and FtpWebRequest paths ignore it and use
            // their default ports.
            get { return StringUtil.GetDictionaryValueByKey(TaskParams, PARAM_FTP_PORT); }
        } 

        private string FtpPartialFileName
        {
            // Substring that selects files. The server listings match it ignoring case, while the
            // local-folder scan in ImportFilesReadyToProcess matches it case-sensitively against
            // the full path, so a substring that also appears in LocalFilePath matches every file
            // there.
            get { return StringUtil.GetDictionaryValueByKey(TaskParams, PARAM_FTP_PARTIAL_FILE_NAME); }
        }
        public string FtpFileName
        {
            get
            {
                string ftpFileName = StringUtil.GetDictionaryValueByKey(TaskParams, PARAM_FTP_FILE_NAME);
                // With no FtpFileName parameter this falls back to CurrentFileToProcess, that is
                // LocalFilePath plus the current name, so the value is non-empty whenever either
                // of those is set.
                if (string.IsNullOrEmpty(ftpFileName)) return CurrentFileToProcess;
                return ftpFileName;
            }
        }
        public string FtpFilePath
        {
            get { return StringUtil.GetDictionaryValueByKey(TaskParams, PARAM_FTP_FILE_PATH); }
        }

        private string LocalFilePath
        {
            // Folder for downloaded and extracted files. Names are appended directly, so it needs
            // a trailing separator; for example, data/in/ plus a.csv gives data/in/a.csv.
            get { return StringUtil.GetDictionaryValueByKey(TaskParams, PARAM_LOCAL_FILE_NAME); }
        }

        private string LocalFileExtension
        {
            // Appended directly to export names and used by ProcessFiles to name the file expected
            // inside a zip, so a value such as .csv, with its dot, yields name.csv.
            get { return StringUtil.GetDictionaryValueByKey(TaskParams, PARAM_LOCAL_FILE_EXTENSION); }
        }

        private string ExportFilePath
        {
            get { return StringUtil.GetDictionaryValueByKey(TaskParams, PARAM_EXPORT_FILE_PATH); }
        }

        private string ExportFileName
        {
            get { return StringUtil.GetDictionaryValueByKey(TaskParams, PARAM_EXPORT_FILE_NAME_PREFIX); }
        }

        public string ExportNotification
        {
            get { return StringUtil.GetDictionaryValueByKey(TaskParams, PARAM_EMAIL_NOTIFICATION); }
        }

        public string CurrentFileToProcess
        {
            get { return LocalFilePath + CurrentFileNameToProcess; }
        }

        private string ExportFilePathAndName
        {
            // ExportFilePath is joined directly to the generated name, so it needs its own
            // trailing separator.
            get { return ExportFilePath + ExportFileNameAndExtension; }
        }

        public string ExportFileNameAndExtension
        {
            get
            {
                // Built fresh on each call from ExportFileName, CurrentTaskRunDate as yyyyMMdd and
                // HHmm, an optional _Zero marker and LocalFileExtension. For example, prefix Feed
                // with ZeroQtyExport true and .csv gives Feed_<yyyyMMdd>_<HHmm>_Zero.csv. Because
                // of the underscores, the result is never empty, even with an empty prefix.
                string fileName = ExportFileName + "_" + CurrentTaskRunDate.ToString("yyyyMMdd") + "_" +
                                  CurrentTaskRunDate.ToString("HHmm");
                if (ZeroQtyExport)
                {
                    fileName = fileName + "_" + "Zero";
                }
                fileName = fileName + LocalFileExtension;
                return fileName;
            }
        }

        /// <summary>
        /// Returns true when local or downloaded files are ready for ProcessFiles. The three lists
        /// are recreated first, so a second call discards earlier selections. On the server path,
        /// when neither FtpPartialFileName nor FtpFileName is set, nothing is fetched and false is
        /// returned.
        /// </summary>
        public bool ImportFilesReadyToProcess()
        {
            filesToDownload = new List<string>();
            filesToProcess = new List<string>();
            filesToRemove = new List<string>();
            bool returnValue = false;

            try
            {
                
                // Local mode skips the server entirely, and UseLocalFiles forces it even for an
                // FTP task. It returns true even when no file matched, which leaves filesToProcess
                // empty.
                if (UseLocalFiles || !TaskIsFtp)
                {
                    //Check the export folder to see what files are ready for export
                    ReportStatus(0, "Checking local directory for files...");
                    try
                    {
                        DirectoryInfo directory = new DirectoryInfo(LocalFilePath);
                        if (directory != null)
                        {
                            // Files are sorted oldest-created first, so ProcessFiles later sees
                            // them in that order, and only bare names are stored, as in the
                            // download paths. A missing folder makes EnumerateFiles throw, and the
                            // catch below turns that into an error and false.
                            foreach (
                                FileInfo file in
                                    directory.EnumerateFiles()
                                        .OrderBy(file => file.CreationTime))
                            {
                                // Should FtpPartialFileName be null, Contains throws, and the
                                // inner catch reports the exception and returns false.
                                if (file.FullName.Contains(FtpPartialFileName))
                                    filesToProcess.Add(file.Name);
                            }
                        }
                        else
                        {
                            AddError("Local Directory not found");
                            return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        AddError("An error occured while looking for local file. Error: " + ex.Message);
                        return false;
                    }
                    return true;
                }
                else
                {
                    //Check the Ftp Server to see the latest file.
                    ReportStatus(0, "Checking FTP Server for files...");
                    // A partial name takes priority: it lists the server and may pick many files,
                    // whereas FtpFileName alone checks one known file by its modification time.
                    if (!string.IsNullOrEmpty(FtpPartialFileName))
                    {
                        FileTranferResultEnum checkResult = GetFileNamesToDownload();
                        switch (checkResult)
                        {
                            // None, Error and NoNewFile all end as false, and the listing method
                            // has already reported any error it met.
                            case FileTranferResultEnum.None:
                            case FileTranferResultEnum.Error:
                            case FileTranferResultEnum.NoNewFile:
                                returnValue = false;
                                break;
                            case FileTranferResultEnum.Success:
                                // DownloadFilesFromServer returns None when the listing selected
                                // nothing, which also leads to false here.
                                if (DownloadFilesFromServer() == FileTranferResultEnum.Success)
                                {
                                    FileTranferResultEnum zipResult = FileTranferResultEnum.None;
                                    // Each downloaded name is checked for an archive. An archive
                                    // that extracts sets Success unless an earlier archive failed,
                                    // a failed archive sets Error, and a plain file sets Success.
                                    // Only the final value decides the return, and an empty
                                    // filesToProcess leaves None, which returns true.
                                    foreach (string file in filesToProcess)
                                    {

                                        // The name counts as an archive when it contains ZIP in
                                        // any letter case, or contains .gz matched
                                        // case-sensitively.
                                        if (file.ToUpper().Contains("ZIP") || file.Contains(".gz"))
                                        {
                                            if (ExtractAllFilesFromZip(file))
                                            {
                                                if (zipResult != FileTranferResultEnum.Error)
                                                {
                                                    zipResult = FileTranferResultEnum.Success;

                                                    // For this one task name, the archive name itself
                                                    // becomes CurrentFileNameToProcess, although
                                                    // ProcessFiles overwrites it before each ProcessFile
                                                    // call.
                                                    if (this.TaskName == "RakutenGetPayments")
                                                        this.CurrentFileNameToProcess = file;
                                                }
                                            }
                                            else
                                            {
                                                zipResult = FileTranferResultEnum.Error;
                                            }
                                        }
                                        else
                                        {
                                            zipResult = FileTranferResultEnum.Success;
                                        }
                                    }
                                    if (zipResult == FileTranferResultEnum.Error)
                                        return false;
                                    else
                                        return true;
                                }
                                else
                                {
                                    returnValue = false;
                                }
                                break;
                        }
                    }
                    else if (!string.IsNullOrEmpty(FtpFileName))
                    {
                        // NewFileExists has already updated LastFileDate or, when the file is not
                        // newer, flagged a retry; only a newer file goes on to download.
                        if (NewFileExists(FtpFileName))
                        {
                            // filesToDownload is still empty at this point, so exactly this one
                            // name is downloaded.
                            filesToDownload.Add(FtpFileName);
                            if (DownloadFilesFromServer() == FileTranferResultEnum.Success)
                            {
                                FileTranferResultEnum zipResult = FileTranferResultEnum.None;
                                // The archive handling matches the partial-name branch above,
                                // except that no task-specific name is assigned.
                                foreach (string file in filesToProcess)
                                {

                                    if (file.ToUpper().Contains("ZIP") || file.Contains(".gz"))
                                    {
                                        if (ExtractAllFilesFromZip(file))
                                        {
                                            if (zipResult != FileTranferResultEnum.Error)
                                                zipResult = FileTranferResultEnum.Success;
                                        }
                                        else
                                        {
                                            zipResult = FileTranferResultEnum.Error;
                                        }
                                    }
                                    else
                                    {
                                        zipResult = FileTranferResultEnum.Success;
                                    }
                                }

                                if (zipResult == FileTranferResultEnum.Error)
                                    return false;
                                else
                                    return true;
                            }
                            else
                            {
                                returnValue = false;
                            }
                        }
                    }
                }
                
            }
            catch (Exception ex)
            {
                AddError("An error occured while DoWork.  Error: " + ex.Message);
                // Only exceptions that escape the branches above mark the task Failed here; the
                // per-step methods set the status themselves for their own errors.
                TaskStatus = TaskStatusEnum.Failed;
                returnValue = false;               
            }
            finally
            {
                // This runs on every exit from the try, including the early returns, so
                // filesToDownload never outlives this call.
                filesToDownload = null;
            }
            return returnValue;
        }

        public bool CleanUpProcessedFiles()
        {

            // Only Success counts. An empty filesToRemove gives None, and an SFTP or WinSCP task
            // gives Error, so both cases return false.
            if (CleanFilesFromServer() == FileTranferResultEnum.Success)
                return true;
            
            return false;
        }

        /// <summary>
        /// Asks the server for the file's modification time with the FTP MDTM command and treats
        /// the file as new when no previous file date is recorded, or when the server time is later
        /// than TaskLastRunFileDate.
        /// </summary>
        private bool NewFileExists(string fileName)
        {
            bool returnValue = true;
            try
            {
                ReportStatus(0, "Checking for new files... ");
                // Create FtpWebRequest (Now System.Net.WebRequest) Object from the WebRequest Class.
                FtpWebRequest webRequest =
                    (FtpWebRequest)WebRequest.Create("ftp://" + FtpUrl + FtpFilePath +
                                                     fileName);
                // Set Property Method to Get the File Last Modified Date and Time of the FTP URI.
                webRequest.Method = "MDTM";

                // Create a Network Credential with your FTP username and password.
                webRequest.Credentials = new NetworkCredential(FtpUserId, FtpPassword);

                // Create a Response Object from the FtpWebReqeust Object.
                FtpWebResponse webResponse = (FtpWebResponse)webRequest.GetResponse();

                // Create an object to store the Last Modified Date and Time by the FtpWebResponse Object.
                DateTime lastModified = webResponse.LastModified;
                webResponse.Close();

                // The comparison is strict: with 10:00 recorded, a remote time of 10:05 is new and
                // a remote time of 10:00 is not.
                if (!TaskLastRunFileDate.HasValue || TaskLastRunFileDate < lastModified)
                {
                    returnValue = true;
                    LastFileDate = lastModified;
                }
                else
                {
                    ReportStatus(0, "No new file exists.  Last File Date: " + (TaskLastRunFileDate.HasValue ? TaskLastRunFileDate.Value.ToString() : ""));
                    returnValue = false;
                    // A file that is not newer is treated as a retryable condition: RetryTask is
                    // set and RetryAttempts is counted, while the method still returns false.
                    RetryTask = true;
                    RetryAttempts++;
                    ReportStatus(0, "Failed.  Flag to Retry Task.  Retry Attempt = " + RetryAttempts.ToString());
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing file or rejected credentials, returns false
                // without flagging a retry or marking the task Failed.
                AddError("An error occured while checking for new file " + fileName + ".  Error: " + ex.Message);
                returnValue = false;
            }
            return returnValue;
        }

        /// <summary>
        /// Downloads each name over SFTP through one WinSCP session. With OnlyDownloadNew, the
        /// value DownloadFilesFromServer uses, a file is fetched only when its remote write time is
        /// later than the local copy's by more than 100 ticks (10 microseconds).
        /// File.GetLastWriteTime returns a very early default time for a missing local file, so an
        /// absent file is always fetched.
        /// </summary>
        private FileTranferResultEnum DownloadFilesFromWinSCPFTP(bool OnlyDownloadNew = true)
        {
            FileTranferResultEnum returnResult = FileTranferResultEnum.None;
            List<string> errors = new List<string>();

            if (filesToDownload.Any())
            {
                // int.Parse(FtpPort) runs outside the try, so a bad port throws out of this method
                // and is caught by ImportFilesReadyToProcess.
                SessionOptions sessionOptions = new SessionOptions
                {
                    Protocol = Protocol.Sftp,
                    HostName = FtpUrl,
                    UserName = FtpUserId,
                    Password = FtpPassword,
                    PortNumber = int.Parse(FtpPort),
                    SshHostKeyPolicy = SshHostKeyPolicy.AcceptNew
                };
                using (Session session = new Session())
                {
                    try
                    {
                        session.Open(sessionOptions);
                        //Start to transfer all the files to the stores
                        ReportStatus(0, "Downloading " + (filesToDownload.Count()).ToString() + " files from server");

                        // Each file has its own try, so one failure is recorded and the loop
                        // carries on. Files that do download are still added to filesToProcess,
                        // yet the method returns Error if any file failed.
                        foreach (string file in filesToDownload)
                        {
                            try
                            {
                                bool hasNewerDate = false;
                                if (OnlyDownloadNew)
                                {
                                    RemoteFileInfo fileInfo = session.GetFileInfo(FtpFilePath + file);
                                    DateTime downloadedFileDate = File.GetLastWriteTime(LocalFilePath + file);
                                    DateTime remoteFileDate = fileInfo.LastWriteTime;
                                    if (downloadedFileDate.AddTicks(100) < remoteFileDate)
                                        hasNewerDate = true;
                                }
                                else
                                    hasNewerDate = true;

                                // The local folder is passed to WinSCP with forward slashes.
                                // GetFiles is called with remove set to false, so the remote file
                                // stays on the server, and Check throws when the transfer reported
                                // a failure, which the catch records.
                                string local = LocalFilePath.Replace("\\", "/");
                                
                                if (hasNewerDate)
                                {

                                    session.GetFiles(FtpFilePath + file, local, false, null).Check();

                                    // Files skipped as not newer are not added, so they are
                                    // neither extracted nor processed.
                                    filesToProcess.Add(file);
                                }

                            }
                            catch (Exception ex)
                            {
                                errors.Add("An error occured while attempting to download file " + file + ".  Error: " + ex.Message);
                                TaskStatus = TaskStatusEnum.Failed;
                            }


                        }


                    }
                    catch (Exception ex)
                    {
                        // A failure to open the session, or anything outside the per-file try,
                        // ends up here; files already fetched remain in filesToProcess.
                        errors.Add("Error in the Using Session to connect: " + ex.Message.ToString() + ". BaseException: " + ex.GetBaseException().ToString());
                        TaskStatus = TaskStatusEnum.Failed;

                    }
                }

                // Errors are reported only after the session has been disposed, and any error
                // makes the whole download Error, which ImportFilesReadyToProcess turns into
                // false.
                if (errors.Any())
                {
                    foreach (string error in errors)
                    {

                        AddError(error);
                    }
                    returnResult = FileTranferResultEnum.Error;
                }
                else
                {

                    returnResult = FileTranferResultEnum.Success;
                }

            }
            else
            {
                ReportStatus(0, "No new files to process");
                returnResult = FileTranferResultEnum.None;
            }
            return returnResult;
        }

        /// <summary>
        /// Downloads each name with SSH.NET, opening a new connection for each file on the
        /// library's default port. The local file is created, overwriting any existing one, before
        /// the transfer starts.
        /// </summary>
        private FileTranferResultEnum DownloadFilesFromServerSftp()
        {
            FileTranferResultEnum returnResult = FileTranferResultEnum.None;

            if (filesToDownload.Any())
            {
                //Start to transfer all the files to the stores
                int action = 0;
                string msg = "Downloading ";
                int count = filesToDownload.Count();
                ReportStatus(action, msg + count.ToString() + " files from server");
                List<string> errors = new List<string>();
                foreach (string file in filesToDownload)
                {
                    try
                    {
                        // The user id and password are Unicode-normalized to form C before use, as
                        // in the FtpWebRequest paths.
                        using (var sftp = new SftpClient(FtpUrl, FtpUserId.Normalize(), FtpPassword.Normalize()))
                        {
                            sftp.Connect();
                            using (var fileStream = System.IO.File.Create(LocalFilePath + file))
                            {
                                sftp.DownloadFile(FtpFilePath + file, fileStream);
                            }
                            // A name is added to filesToProcess only after its stream has been
                            // fully written and closed.
                            filesToProcess.Add(file);
                            sftp.Disconnect();
                            sftp.Dispose();
                        }
                    }
                    catch (Exception ex)
                    {
                        errors.Add("An error occured while attempting to download file " + file + ".  Error: " + ex.Message);
                        TaskStatus = TaskStatusEnum.Failed;
                    }
                }
                if (errors.Any())
                {
                    foreach (string error in errors)
                    {

                        AddError(error);
                    }
                    returnResult = FileTranferResultEnum.Error;
                }
                else
                {

                    returnResult = FileTranferResultEnum.Success;
                }

            }
            else
            {
                ReportStatus(0, "No new files to process");
                returnResult = FileTranferResultEnum.None;
            }
            return returnResult;
        }

        /// <summary>
        /// Dispatches by transport flag and otherwise downloads with FtpWebRequest RETR. All three
        /// variants return None for an empty list, Error when any file failed and Success
        /// otherwise.
        /// </summary>
        private FileTranferResultEnum DownloadFilesFromServer()
        {
            FileTranferResultEnum returnResult = FileTranferResultEnum.None;

            if (IsSftp)
            {
                return DownloadFilesFromServerSftp();
            }
            else if (IsWinSCPFTP)
            {
                return DownloadFilesFromWinSCPFTP();
            }
            else if (filesToDownload.Any())
            {
                //Start to transfer all the files to the stores
                int action = 0;
                string msg = "Downloading ";
                int count = filesToDownload.Count();
                ReportStatus(action, msg + count.ToString() + " files from server");
                List<string> errors = new List<string>();
                foreach (string file in filesToDownload)
                {
                    try
                    {
                        ReportStatus(0, "Downloading " + file + " from FTP Server");
                        FtpWebRequest webRequest =
                            (FtpWebRequest)WebRequest.Create("ftp://" + FtpUrl + FtpFilePath + file);
                        webRequest.Method = "RETR";
                        webRequest.Credentials = new NetworkCredential(FtpUserId.Normalize(), FtpPassword.Normalize());

                        // For these two task names, the connection uses active mode and is closed
                        // after each request; all other tasks keep FtpWebRequest's defaults of
                        // passive mode with keep-alive.
                        if (TaskName == "RakutenGetOrders" || TaskName == "RakutenGetPayments")
                        {
                            webRequest.UsePassive = false;
                            webRequest.KeepAlive = false; 
                        }

                        using (Stream resStream = webRequest.GetResponse().GetResponseStream())
                        using (FileStream writeStream = new FileStream(LocalFilePath + file, FileMode.Create))
                        {
                            // Buffer for the downloaded data
                            const int bufferLength = 2048;
                            Byte[] buffer = new Byte[bufferLength];

                            // Total bytes to be read for the file
                            int bytesToCount = resStream.Read(buffer, 0, bufferLength);

                            // Copies in 2048-byte chunks until Read returns 0, which marks the end
                            // of the stream. A read may return fewer bytes than asked, so only
                            // bytesToCount bytes are written each time.
                            while (bytesToCount > 0)
                            {
                                writeStream.Write(buffer, 0, bytesToCount);
                                bytesToCount = resStream.Read(buffer, 0, bufferLength);
                            }

                            resStream.Close();
                            writeStream.Close();
                        }
                        webRequest = null;

                        filesToProcess.Add(file);
                    }
                    catch (Exception ex)
                    {
                        errors.Add("An error occured while attempting to download file " + file + ".  Error: " + ex.Message);
                        TaskStatus = TaskStatusEnum.Failed;
                    }
                }
                if (errors.Any())
                {
                    foreach (string error in errors)
                    {

                        AddError(error);
                    }
                    returnResult = FileTranferResultEnum.Error;
                }
                else
                {

                    returnResult = FileTranferResultEnum.Success;
                }

            }
            else
            {
                ReportStatus(0, "No new files to process");
                returnResult = FileTranferResultEnum.None;
            }
            return returnResult;
        }

        /// <summary>
        /// Lists FtpFilePath over SSH.NET and keeps plain names that contain FtpPartialFileName,
        /// ignoring case, whose write time is after TaskLastRunFileDate, or all such names when no
        /// date is recorded. It adds them oldest first and raises LastFileDate to the newest kept
        /// time.
        /// </summary>
        private FileTranferResultEnum GetFileNamesToDownloadSftp()
        {
            List<string> errors = new List<string>();
            try
            {
                using (var sftp = new SftpClient(FtpUrl, FtpUserId.Normalize(), FtpPassword.Normalize()))
                {
                    sftp.Connect();
                    var files = sftp.ListDirectory(FtpFilePath).ToList();
                    sftp.Disconnect();
                    sftp.Dispose();
                    // NoNewFile is returned only for an empty listing. A non-empty listing where
                    // nothing passes the filter still returns Success with no names, and the
                    // download step then reports None.
                    if (files.Any())
                    {
                        foreach (var file in files.Where(f => IsPlainFileName(f.Name) && f.Name.ToUpper().Contains(FtpPartialFileName.ToUpper()) && (!TaskLastRunFileDate.HasValue || f.LastWriteTime > TaskLastRunFileDate)).OrderBy(f => f.LastWriteTime))
                        {
                            filesToDownload.Add(file.Name);
                            if (!LastFileDate.HasValue || (LastFileDate.HasValue && LastFileDate.Value < file.LastWriteTime))
                            {
                                LastFileDate = file.LastWriteTime;
                            }
                        }
                    }
                    else
                    {
                        ReportStatus(0, "No new files to download");
                        return FileTranferResultEnum.NoNewFile;
                    }
                }
            }
            catch (Exception ex)
            {

                AddError("An error occured while trying to get files from FTP Server.  Error: " + ex.Message);
                TaskStatus = TaskStatusEnum.Failed;
                return FileTranferResultEnum.Error;
            }


            if (errors.Any() && !filesToDownload.Any())
            {
                foreach (string error in errors)
                {
                    AddError(error);
                }
                return FileTranferResultEnum.Error;
            }
            else
            {
                return FileTranferResultEnum.Success;
            }

        }

        /// <summary>
        /// Lists FtpFilePath through WinSCP and keeps files, not directories, written after
        /// LastRunDate whose names contain FtpPartialFileName, ignoring case. Unlike the SSH.NET
        /// listing, it compares with LastRunDate rather than TaskLastRunFileDate, does not set
        /// LastFileDate, and returns NoNewFile whenever nothing passes the filter.
        /// </summary>
        private FileTranferResultEnum GetFileNamesForDownloadWinSCP()
        {
            ReportStatus(0, "Trying to retreive new files.");
            FileTranferResultEnum result = FileTranferResultEnum.None;
            SessionOptions sessionOptions = new SessionOptions
            {
                Protocol = Protocol.Sftp,
                HostName = FtpUrl,
                UserName = FtpUserId,
                Password = FtpPassword,
                PortNumber = int.Parse(FtpPort),
                SshHostKeyPolicy = SshHostKeyPolicy.AcceptNew
            };


            using (Session session = new Session())
            {
                try
                {
                    session.Open(sessionOptions);

                    string tempPath = FtpFilePath;

  
                    foreach (RemoteFileInfo remoteFile in session.ListDirectory(tempPath).Files.Where(x => !x.IsDirectory && x.LastWriteTime > LastRunDate && x.Name.ToUpper().Contains(FtpPartialFileName.ToUpper())).ToList())
                    {
                        if (IsPlainFileName(remoteFile.Name)) //getting ".." all the time for some reason
                            filesToDownload.Add(remoteFile.Name);
                    }

                    if (filesToDownload.Any())
                    {
                        result = FileTranferResultEnum.Success;
                    }
                    else
                    {
                        result = FileTranferResultEnum.NoNewFile;
                    }


                }
                catch (Exception error)
                {
                    // Connection or listing errors are reported here but, unlike the other
                    // listings, do not mark the task Failed.
                    result = FileTranferResultEnum.Error;
                    AddError("Error in the Using Session to connect: " + error.Message.ToString() + ". BaseException: " + error.GetBaseException().ToString());
                }
            }

            return result;
        }

        /// <summary>
        /// Fills filesToDownload for the current transport. The FtpWebRequest path sends LIST and
        /// parses each line in Unix ls -l style. A line that does not match the pattern leaves
        /// every group empty, and IsPlainFileName then rejects the empty name.
        /// </summary>
        private FileTranferResultEnum GetFileNamesToDownload()
        {
            List<string> errors = new List<string>();
            string ftpPath = null;
            FtpWebRequest webRequest = null;

            if (IsSftp)
            {
                return GetFileNamesToDownloadSftp();
            }
            else if (IsWinSCPFTP)
            {
                return GetFileNamesForDownloadWinSCP();
            }
            else if (!string.IsNullOrEmpty(FtpPartialFileName) || !string.IsNullOrEmpty(FtpFileName))
            {
                // Create FtpWebRequest (Now System.Net.WebRequest) Object from the WebRequest Class.
                ftpPath = "ftp://" + FtpUrl + FtpFilePath;
                try
                {

                    webRequest =
                        (FtpWebRequest) WebRequest.Create(ftpPath);
                    webRequest.Method = "LIST";
                    webRequest.Credentials = new NetworkCredential(FtpUserId.Normalize(), FtpPassword.Normalize());
                    if (TaskName == "RakutenGetOrders" || TaskName == "RakutenGetPayments")
                    {
                        webRequest.UsePassive = false;
                        webRequest.KeepAlive = false;
                    }
                    StringBuilder result = new StringBuilder();
                    //Create a Response Object from the FtpWebReqeust Object.
                    using (WebResponse response = webRequest.GetResponse())
                    {
                        using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                        {
                            // Lines are joined with \n and the final \n is removed, so Split
                            // yields exactly one entry per listing line, and a listing with no
                            // lines ends as NoNewFile.
                            string line = reader.ReadLine();
                            while (line != null)
                            {
                                result.Append(line);
                                result.Append("\n");
                                line = reader.ReadLine();
                            }
                           
                            // to remove the trailing '\n'
                            if (string.IsNullOrEmpty(result.ToString()))
                            {
                                ReportStatus(0, "No new files to download");
                                return FileTranferResultEnum.NoNewFile;
                            }

                            result.Remove(result.ToString().LastIndexOf('\n'), 1);
                            string[] fileLines = result.ToString().Split('\n');

                            // The pattern expects a type letter, nine permission characters, link
                            // count, owner, group, size, a three-letter month, the day, then
                            // either HH:mm or a year, and finally the name, which may contain
                            // spaces because it takes the rest of the line.
                            string pattern = @"^(?<dir>[\-ld])(?<permission>[\-rwx]{9})\s+(?<filecode>\d+)\s+(?<owner>\w+)\s+(?<group>\w+)\s+(?<size>\d+)\s+(?<month>\w{3})\s+(?<day>\d{1,2})\s+(?<timeyear>[\d:]{4,5})\s+(?<filename>(.*))$";

                            if (!fileLines.Any())
                            {
                                ReportStatus(0, "No new files to process.");
                                return FileTranferResultEnum.NoNewFile;
                            }

                            foreach (string line1 in fileLines)
                            {
                                Regex regex = new Regex(pattern);
                                Match match = regex.Match(line1);
                                string dir = match.Groups["dir"].ToString();
                                string permission = match.Groups["permission"].ToString();
                                string fileCode = match.Groups["filecode"].ToString();
                                string owner = match.Groups["owner"].ToString();
                                string group = match.Groups["group"].ToString();
                                string size = match.Groups["size"].ToString();
                                string month = match.Groups["month"].ToString();
                                string timeyear = match.Groups["timeyear"].ToString();
                                string day = match.Groups["day"].ToString();
                                string fileName = match.Groups["filename"].ToString();

                                // A line qualifies when its name is plain and either contains
                                // FtpPartialFileName or equals FtpFileName, both ignoring case.
                                // Since FtpFileName falls back to the current local path, the
                                // equality test compares against that path when no FtpFileName
                                // parameter is set.
                                if (IsPlainFileName(fileName) && ((!string.IsNullOrEmpty(FtpPartialFileName) && fileName.ToUpper().Contains(FtpPartialFileName.ToUpper())) || (!string.IsNullOrEmpty(FtpFileName) && fileName.ToUpper() == FtpFileName.ToUpper())))
                                {
                                    try
                                    {
                                        DateTime? fileCreationDate = null;
                                        TimeSpan? fileCreationTime = null;

                                        // fileDets holds the name split on underscores. The
                                        // date-parsing cases index into it, and a name with too
                                        // few segments throws IndexOutOfRangeException, which is
                                        // caught just below as a date error.
                                        string[] fileDets = fileName.Split('_');

                                        try
                                        {
                                            string date ="";
                                            switch (TaskName)
                                            {
                                                // Takes segment 3 and rearranges characters 0-1, 2-3
                                                // and 4-7 into AA/BB/CCCC, which Convert.ToDateTime
                                                // parses under the current culture. It then adds the
                                                // listing's time as a TimeSpan; for example, 10:30
                                                // adds ten and a half hours.
                                                case "WalmartTransactionUpdates":
                                                    date = fileDets[3];
                                                    fileCreationDate = Convert.ToDateTime(date.Substring(0, 2) + "/" + date.Substring(2, 2) + "/" + date.Substring(4, 4));
                                                    fileCreationTime = TimeSpan.Parse(timeyear);
                                                    DateTime adjustedFileDate = fileCreationDate.Value;
                                                    adjustedFileDate = adjustedFileDate.Add(fileCreationTime.Value);
                                                    fileCreationDate = Convert.ToDateTime(adjustedFileDate.ToString());
                                                    break;
                                                // Works like the case above but uses segment 5,
                                                // arranged as characters 4-5, 6-7 and then 0-3, so a
                                                // segment starting CCCCAABB becomes AA/BB/CCCC.
                                                case "WalmartProductTypeUpdates":
                                                    date = fileDets[5];
                                                    fileCreationDate = Convert.ToDateTime(date.Substring(4, 2) + "/" + date.Substring(6, 2) + "/" +  date.Substring(0, 4));
                                                    fileCreationTime = TimeSpan.Parse(timeyear);
                                                    DateTime PadjustedFileDate = fileCreationDate.Value;
                                                    PadjustedFileDate = PadjustedFileDate.Add(fileCreationTime.Value);
                                                    fileCreationDate = Convert.ToDateTime(PadjustedFileDate.ToString());
                                                    break;

                                                // These task names take every matching file without
                                                // a date check: fileCreationDate stays null, so the
                                                // newer-than test below is skipped and LastFileDate
                                                // is unchanged. A task name that is neither listed
                                                // here nor parsed above selects nothing.
                                                case "SpRichardsProductPriceFeed":
                                                case "SpRichardsOrderUpdates":
                                                case "WynitOrderUpdates":
                                                case "AcdDistributionOrderUpdates":
                                                case "SportsmansSupplyIncOrderStatus":
                                                case "SportsmansSupplyIncInvoiceFeed":
                                                case "RakutenGetOrders":
                                                case "RakutenGetPayments":
                                                case "RakutenProcessNewSkuResponse":
                                                case "NotionsMarketingOrderStatus":
                                                case "NotionsMarketingInvoiceFeed":
                                                    filesToDownload.Add(fileName);
                                                    break;
                                            }
                                            
                                        }
                                        catch (Exception)
                                        {
                                            // A date that cannot be parsed only records an error
                                            // message, and the file is skipped.
                                            errors.Add("An error occured trying to parse Datetime for file " + fileName);
                                        }

                                        if (fileCreationDate != null)
                                        {
                                            // A dated file is kept only when it is strictly later
                                            // than TaskLastRunFileDate, or when no date is
                                            // recorded; an older one adds an error message
                                            // instead.
                                            if (!TaskLastRunFileDate.HasValue || (TaskLastRunFileDate.HasValue && fileCreationDate.Value > TaskLastRunFileDate.Value))
                                            {
                                                filesToDownload.Add(fileName);
                                                if (!LastFileDate.HasValue || (LastFileDate.HasValue && LastFileDate.Value < fileCreationDate.Value))
                                                {
                                                    LastFileDate = fileCreationDate;
                                                }
                                            }
                                            else
                                            {
                                                errors.Add("The file " + fileName + " was created before last file run date of " + TaskLastRunFileDate.ToString());
                                            }

                                        }
                                    }
                                    catch (Exception)
                                    {
                                        // catch the error because it isn't really an issue
                                    }
                                }
                            }
                        }
                    }

                }
                catch (Exception ex)
                {

                    AddError("An error occured while trying to get files from FTP Server.  Error: " + ex.Message);
                    TaskStatus = TaskStatusEnum.Failed;
                    return FileTranferResultEnum.Error;
                }
            }
            else if (!string.IsNullOrEmpty(FtpFileName))
            {
                try
                {
                    ftpPath = "ftp://" + FtpUrl + FtpFilePath + FtpFileName;
                    webRequest =
                        (FtpWebRequest) WebRequest.Create(ftpPath);
                    // In this single-file check, a file counts as new only when a previous date is
                    // recorded and is earlier than the server's modification time; with no
                    // recorded date it returns NoNewFile.
                    webRequest.Method = "MDTM";
                    webRequest.Credentials = new NetworkCredential(FtpUserId, FtpPassword);
                    DateTime fileModifiedDate = ((FtpWebResponse)webRequest.GetResponse()).LastModified;
                    if (TaskLastRunFileDate.HasValue && TaskLastRunFileDate < fileModifiedDate)
                    {
                        filesToDownload.Add(FtpFileName);
                    }
                    else
                    {
                        ReportStatus(0, "No new file to download.");
                        return FileTranferResultEnum.NoNewFile;
                    }
                }
                catch (Exception ex)
                {
                    AddError("An error occured while trying to get files from FTP Server.  Error: " + ex.Message);
                    TaskStatus = TaskStatusEnum.Failed;
                    return FileTranferResultEnum.Error;
                }
            }

            // Collected errors are reported, and Error is returned, only when no file was
            // selected. If at least one file made it through, the messages about skipped files are
            // dropped and the result is Success.
            if (errors.Any() && !filesToDownload.Any())
            {
                foreach (string error in errors)
                {
                    AddError(error);
                }
                return FileTranferResultEnum.Error;
            }
            else
            {
                return FileTranferResultEnum.Success;
            }
            
            
      }

        /// <summary>
        /// Deletes each name in filesToRemove with FTP DELE, recording failures and carrying on
        /// with the rest. The SFTP and WinSCP transports return Error at once without touching the
        /// server.
        /// </summary>
        private FileTranferResultEnum CleanFilesFromServer()
        {
            FileTranferResultEnum returnResult = FileTranferResultEnum.None;

            if (IsSftp)
            {
                return FileTranferResultEnum.Error;
            }
            else if (IsWinSCPFTP)
            {
                return FileTranferResultEnum.Error;
            }
            else if (filesToRemove.Any())
            {
                int action = 0;
                string msg = "Removing ";
                int count = filesToRemove.Count();
                ReportStatus(action, msg + count.ToString() + " files from server");
                List<string> errors = new List<string>();
                foreach (string file in filesToRemove)
                {
                    try
                    {
                        ReportStatus(0, "Removing " + file + " from FTP Server");
                        FtpWebRequest webRequest =
                            (FtpWebRequest)WebRequest.Create("ftp://" + FtpUrl + FtpFilePath + file);
                        webRequest.Method = "DELE";
                        webRequest.Credentials = new NetworkCredential(FtpUserId.Normalize(), FtpPassword.Normalize());
                        if (TaskName == "RakutenGetOrders" || TaskName == "RakutenGetPayments")
                        {
                            webRequest.UsePassive = false;
                            webRequest.KeepAlive = false;
                        }
                        FtpWebResponse deleteResponse = (FtpWebResponse) webRequest.GetResponse();
                        ReportStatus(0, file.ToString() + "Delete status: " + deleteResponse.StatusDescription);
                        // Closing each response releases the connection before the next delete
                        // request is sent.
                        deleteResponse.Close();
                    }
                    catch (Exception ex)
                    {
                        errors.Add("An error occured while attempting to delete file " + file + ".  Error: " + ex.Message);
                        TaskStatus = TaskStatusEnum.Failed;
                    }
                }
                if (errors.Any())
                {
                    foreach (string error in errors)
                    {

                        AddError(error);
                    }
                    returnResult = FileTranferResultEnum.Error;
                }
                else
                {

                    returnResult = FileTranferResultEnum.Success;
                }

            }
            else
            {
                ReportStatus(0, "No new files to process");
                returnResult = FileTranferResultEnum.None;
            }
            return returnResult;
        }

        /// <summary>
        /// Runs ProcessFile for every name in filesToProcess, which is null until
        /// ImportFilesReadyToProcess has run. CurrentFileNameToProcess is derived from the
        /// downloaded name: every .gz is removed, so data.csv.gz gives data.csv, and a zip name is
        /// replaced by its base name plus LocalFileExtension, so orders.zip with .csv gives
        /// orders.csv.
        /// </summary>
        public void ProcessFiles()
        {
            foreach (string file in filesToProcess)
            {
                try
                {
                    CurrentFileNameToProcess = file;
                    if (file.Contains(".gz"))
                        CurrentFileNameToProcess = file.Replace(".gz", "");

                    if (file.ToUpper().Contains("ZIP"))
                    {
                        
                        CurrentFileNameToProcess = Path.GetFileNameWithoutExtension(file) + LocalFileExtension;
                    }                  

                    ProcessFile();
                }
                catch (Exception ex)
                {
                    AddError("An error occured trying to process file " + file + ".  Error: " + ex.Message);
                }

                // Archiving runs after the try/catch, so a file whose processing threw is archived
                // too. It moves the derived name, so for a zip the extracted file is moved and the
                // archive itself stays in LocalFilePath; the result of ArchiveFile is ignored.
                ArchiveFile(CurrentFileNameToProcess);
            }
        }

        /// <summary>
        /// Creates or truncates the export file and writes the header row, so it must run before
        /// WriteRowToFile, which only appends. Exceptions are rethrown, so the method either
        /// returns true or throws.
        /// </summary>
        public bool CreateFile(string headerRow)
        {
            try
            {
                using (StreamWriter writer = new StreamWriter(ExportFilePathAndName))
                {
                    writer.WriteLine(headerRow);
                }
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Reopens the file in append mode for every row, so each row reaches disk before the next
        /// call. If CurrentTaskRunDate or the export parameters change after CreateFile, rows go to
        /// a different file name.
        /// </summary>
        public bool WriteRowToFile(string row)
        {
            try
            {
                using (StreamWriter writer = new StreamWriter(ExportFilePathAndName, true))
                {
                    writer.WriteLine(row);
                }
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Uploads the current export file to FtpFilePath on FtpUrl under the same generated name.
        /// It returns false with WriteFileToFtpServerError set when a required setting is empty,
        /// and false with an AddError message when the upload throws.
        /// </summary>
        public bool WriteFileToFtpServer()
        {
            bool sucess = true;

            if (string.IsNullOrEmpty(FtpUserId) || string.IsNullOrEmpty(FtpPassword) || string.IsNullOrEmpty(FtpFilePath) || string.IsNullOrEmpty(FtpUrl) || string.IsNullOrEmpty(ExportFileNameAndExtension))
            {
                sucess = false;
                WriteFileToFtpServerError = "Task not properly configured to write to file to FTP server ";
            }
            else
            {
                try
                {
                    // Get the object used to communicate with the server.
                    FtpWebRequest request =
                        (FtpWebRequest)WebRequest.Create("ftp://" + FtpUrl + FtpFilePath +
                                                         ExportFileNameAndExtension);
                    // The upload uses active mode, no keep-alive, and a timeout of 2*60*1000 =
                    // 120000 milliseconds, which is two minutes.
                    request.UsePassive = false;
                    request.KeepAlive = false;
                    request.Credentials = new NetworkCredential(FtpUserId.Normalize(), FtpPassword.Normalize());
                    request.Method = WebRequestMethods.Ftp.UploadFile;
                    request.Timeout = 2*60*1000;

                    // Copy the contents of the file to the request stream.
                    using (StreamReader sourceStream = new StreamReader(ExportFilePathAndName))
                    {
                        // The whole file is read as text and re-encoded as UTF-8 without a byte
                        // order mark, so ContentLength equals the bytes actually sent, and a file
                        // written in another encoding is converted on the way.
                        byte[] fileContents = Encoding.UTF8.GetBytes(sourceStream.ReadToEnd());
                        request.ContentLength = fileContents.Length;
                        using (Stream requestStream = request.GetRequestStream())
                        {
                            requestStream.Write(fileContents, 0, fileContents.Length);
                            requestStream.Close();
                        }

                        using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                        {
                            FtpStatusCode status = response.StatusCode;
                            sourceStream.Close();
                            response.Close();
                        }
                    }
                    
                }
                catch (Exception ex)
                {
                    sucess = false;
                    AddError("An error occured while writing file to Ftp Server. Error: " + ex.Message);
                }
            }
            return sucess;
        }

        /// <summary>
        /// Expands one downloaded archive inside LocalFilePath. It returns false after AddError,
        /// marking the task Failed, on any failure. A name containing .gz is treated as gzip, and
        /// every other name as zip.
        /// </summary>
        private bool ExtractAllFilesFromZip(string fileName)
        {
            ReportStatus(0, "Unzipping file " + fileName + "...");
            string file = LocalFilePath + fileName;
            if (fileName.Contains(".gz"))
            {
                try
                {
                    using (var inFile = new FileStream(file, FileMode.Open, FileAccess.Read))
                    {
                        using (var inGzFile = new GZipStream(inFile, CompressionMode.Decompress))
                        {
                            // The output name removes every .gz from the input name, so
                            // data.csv.gz becomes data.csv in the same folder, overwriting any
                            // existing file; this is the same name ProcessFiles derives.
                            using (var outFile = new FileStream(LocalFilePath + fileName.Replace(".gz", ""), FileMode.Create, FileAccess.Write))
                            {
                                byte[] buffer = new byte[4096];
                                int numRead;
                                // Reads until Read returns 0 and writes only the number of bytes
                                // actually read.
                                while ((numRead = inGzFile.Read(buffer, 0, buffer.Length)) != 0)
                                {
                                    outFile.Write(buffer, 0, numRead);
                                }
                            }
                        }
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    AddError("An error occured while attempting to Unzip file " + FtpFileName + ". Error: " + ex.Message);
                    TaskStatus = TaskStatusEnum.Failed;
                    return false;
                }
            }
            else
            {
                try
                {
                    using (ZipFile zip = ZipFile.Read(file))
                    {
                        // baseFolder is the absolute form of LocalFilePath with a trailing
                        // separator, so the prefix test cannot accept a sibling folder whose name
                        // merely starts with the same text, such as in and in2.
                        string baseFolder = Path.GetFullPath(string.IsNullOrEmpty(LocalFilePath) ? "." : LocalFilePath);
                        if (!baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
                            baseFolder += Path.DirectorySeparatorChar;
                        // All entries are checked before anything is written, so a single entry
                        // that resolves outside baseFolder, for example through ../, stops the
                        // whole extraction.
                        foreach (ZipEntry entry in zip)
                        {
                            string target = Path.GetFullPath(Path.Combine(baseFolder, entry.FileName));
                            if (!target.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase))
                            {
                                AddError("An error occured while attempting to Unzip file " + FtpFileName + ". Error: entry " + entry.FileName + " lies outside the local folder.");
                                TaskStatus = TaskStatusEnum.Failed;
                                return false;
                            }
                        }
                        // Existing files with the same names are overwritten without prompting.
                        zip.ExtractAll(LocalFilePath, ExtractExistingFileAction.OverwriteSilently);
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    AddError("An error occured while attempting to Unzip file " + FtpFileName + ". Error: " + ex.Message);
                    TaskStatus = TaskStatusEnum.Failed;
                    return false;
                }
            }
        }

        /// <summary>
        /// Rejects null or empty names, . and .., and any name holding a character the platform
        /// forbids in file names. On Windows that set includes both slash characters, so remote
        /// names carrying a path are never used in the local paths built by concatenation.
        /// </summary>
        private static bool IsPlainFileName(string name)
        {
            return !string.IsNullOrEmpty(name) && name != "." && name != ".." &&
                   name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }

        /// <summary>
        /// Moves filePathFrom+fileName to filePathTo+fileName, creating filePathTo when needed.
        /// Both folders are concatenated directly, so they need trailing separators. Any failure,
        /// including an existing file at the destination, returns false instead of throwing.
        /// </summary>
        public bool ArchiveFile(string filePathFrom, string filePathTo, string fileName)
        {
            ReportStatus(0, "Archiving file " + fileName + "...");
            try
            {
                //Directory Information 
                if (!Directory.Exists(filePathTo))
                    //If not directory then create
                    Directory.CreateDirectory(filePathTo);

                //Move the file 
                try
                {
                    System.IO.File.Move(filePathFrom + fileName, filePathTo + fileName);
                    
                }
                catch (Exception)
                {
                    return false;
                }

            }
            catch (Exception )
            {

                return false;
            }
            return true;
        }

        /// <summary>
        /// Moves fileName from LocalFilePath into its Archive/ subfolder, or from ExportFilePath
        /// into ExportFilePath + Archive/ when LocalFilePath is empty; for example, LocalFilePath
        /// data/in/ gives data/in/Archive/. It returns false on any failure, such as the name
        /// already existing in the archive folder.
        /// </summary>
        public bool ArchiveFile(string fileName)
        {
            ReportStatus(0, "Archiving file " + fileName + "...");

            try
            {
                string archivePath;
                if (string.IsNullOrEmpty(LocalFilePath))
                    archivePath = ExportFilePath + "Archive/";
                else
                    archivePath = LocalFilePath + "Archive/";

                //Directory Information 
                if (!Directory.Exists(archivePath))
                    //If not directory then create
                    Directory.CreateDirectory(archivePath);

                //Move the file 
                try
                {
                    if (string.IsNullOrEmpty(LocalFilePath))
                        File.Move(ExportFilePath + fileName, archivePath + fileName);
                    else
                        File.Move(LocalFilePath + fileName, archivePath + fileName);
                }
                catch (Exception)
                {
                    return false;
                }

            }
            catch (Exception)
            {

                return false;
            }
            return true;
        }

        public bool DeleteFile(string fileName)
        {
            ReportStatus(0, "Deleting file " + fileName + "...");

            try
            {
                
                // File.Delete does not throw when the file is absent, so a missing file still
                // returns true, while failures such as a locked file return false.
                System.IO.File.Delete(LocalFilePath + fileName);
                return true;
            }
            catch (Exception)
            {

                return false;
            }
            
            
        }

        /// <summary>
        /// Clears inventory for TaskVendorId through the repository only when the given status is
        /// Completed or CompletedWithErrors; any other status does nothing. Errors are reported
        /// rather than thrown, including the inner exception's text.
        /// </summary>
        public void ClearPreviousVendorInventory(TaskStatusEnum statusOfAvailabilityFile)
        {
            int? recordsCleared = 0;
            if (statusOfAvailabilityFile == TaskStatusEnum.Completed ||statusOfAvailabilityFile == TaskStatusEnum.CompletedWithErrors)
            {
                try
                {
                    using (VaultDataLayer.Repositories.VendorFeedRepository vendorFeedRepository = new VaultDataLayer.Repositories.VendorFeedRepository())
                    {
                        recordsCleared = vendorFeedRepository.ClearPreviosVendorInventory(TaskVendorId, CurrentTaskRunDate);
                    }
                    // A null count from the repository makes .Value throw, and the catch reports
                    // that as an error even though the clear call has already run.
                    ReportStatus(0, recordsCleared.Value.ToString() + " product records had their inventories cleared.");
                }
                catch (Exception exception)
                {
                    AddError("An error occurred while attempting to clear previous vendor invendory: " + exception.Message + ". InnerException: " + (exception.InnerException != null ? exception.InnerException.ToString() : ""));
                }
            }
        }
    }
}

/*
 * Builds dated export file names from a task's settings, writes text exports line by line through
 * a temporary file, and moves finished files to an FTP or SFTP server, a rename, an archive folder
 * or deletion. The settings come from a task parameter dictionary, either in a constructor or
 * later through LoadEmptyValuesFromParameters. The name properties all derive from the same shared
 * fields: ExportFilePath, ExportFileName, ExportDate, ZeroQtyExport and ExportFileExtension. A
 * typical sequence is CreateTempFile, then WriteRowToTempFile for each row, then RenameTempFile,
 * then an upload and ArchiveFile. Failures come back as a false result, and the upload methods
 * also store the message in WriteFileToFtpServerError.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
using Renci.SshNet;
using Calvino.EnterpriseLibrary;
using WinSCP;
using Session = WinSCP.Session;
using Ionic.Zip;

namespace SyteFen.BLL
{
    public class FileExport
    {
        /// <summary>
        /// Keys looked up in the task parameter dictionary; the public FTP keys can also be used
        /// outside this class to read the same dictionary.
        /// </summary>
        private const string PARAM_EXPORT_FILE_PATH = "ExportFilePath";
        private const string PARAM_EXPORT_FILE_NAME_PREFIX = "ExportFileName";
        private const string PARAM_EMAIL_NOTIFICATION = "ExportNotification";
        private const string PARAM_EXPORT_EXTENSION = "ExportFileExtension";

        private const string PARAM_FTP_PARTIAL_FILE_NAME = "FtpPartialFileName";
        private const string PARAM_FTP_FILE_NAME = "FtpFileName";
        private const string PARAM_LOCAL_FILE_NAME = "LocalFilePath";

        public const string PARAM_FTP_URL = "FtpUrl";
        public const string PARAM_FTP_USER_ID = "FtpUserId";
        public const string PARAM_FTP_PASSWORD = "FtpPassword";
        public const string PARAM_FTP_FILE_PATH = "FtpFilePath";
        public const string PARAM_FTP_PORT = "FtpPort";

        /// <summary>
        /// Must be set before any dated name property is read, because those properties call
        /// ExportDate.Value, which throws on a null date; the constructor meant for downloads
        /// leaves it null.
        /// </summary>
        public DateTime? ExportDate;
        DateTime? LastFileDate;

        private string ExportFileName { get; set; }
        public string ExportFilePath { get; set; }
        private string ExportEmailNotification { get; set; }
        public string ExportFileExtension;
        private string TaskName;
        private bool ZeroQtyExport { get; set; }
        /// <summary>
        /// When non-empty, this replaces the generated file name as the remote name in the FTP
        /// upload and rename URLs; the local file name stays the same.
        /// </summary>
        public string FtpFileNameOverride { get; set; }
        public string FtpUrl { get; set; }
        public string FtpUserId { get; set; }
        public string FtpPassword { get; set; }
        public string FtpFilePath { get; set; }
        public string FtpPort { get; set; }
        public bool TaskIsFtp { get; set; }
        private BackgroundWorker BackgroundWorker { get; set; }

        /// <summary>
        /// Raised by FireEvent with a status object; with no subscriber, the message is dropped.
        /// </summary>
        public event ReportStatusFromClassHandler ReportFileImportStatus;

        // FTP downlaod import
        private string LocalFilePath { get; set; }
        private string FtpPartialFileName { get; set; }
        private string FtpFileName { get; set; }
        private bool UseLocalFile { get; set; }

        /// <summary>
        /// Assigned only on failure paths, so after a later success it still holds the earlier
        /// message; callers should read it only after a false result.
        /// </summary>
        public string WriteFileToFtpServerError { get; private set; }

        /// <summary>
        /// Full dated path, for example ExportFilePath "C:\Out\", name "Inv", a time of 14:07,
        /// zero-quantity flag set and extension ".csv" give "C:\Out\Inv_yyyyMMdd_1407_Zero.csv".
        /// Path and name are concatenated directly, so ExportFilePath must end with a separator.
        /// </summary>
        public string ExportFilePathAndName
        {
            get
            {
                string ret = ExportFilePath + ExportFileName + "_" + ExportDate.Value.ToString("yyyyMMdd") + "_" + ExportDate.Value.ToString("HHmm");
                if (ZeroQtyExport)
                {
                    ret += "_Zero";
                }
                ret += ExportFileExtension;
                return ret;
            }
        }

        /// <summary>
        /// The temporary name carries no date or time, e.g. "C:\Out\TEMPInv_Zero.csv". Repeated
        /// exports under the same settings therefore reuse one temp file until RenameTempFile moves
        /// it to the dated name.
        /// </summary>
        public string ExportTempFilePathAndName
        {
            get
            {
                string ret = ExportFilePath + "TEMP" + ExportFileName;
                if (ZeroQtyExport)
                {
                    ret += "_Zero";
                }
                ret += ExportFileExtension;
                return ret;
            }
        }

        /// <summary>
        /// Subfolder under ExportFilePath; it relies on ExportFilePath ending with a separator,
        /// just as the other names do.
        /// </summary>
        public string ArchiveFilePath
        {
            get
            {
                return ExportFilePath + "Archive/";
            }
        }

        /// <summary>
        /// Same dated name as ExportFilePathAndName without the folder; it is used as the remote
        /// file name for uploads and as the archived name.
        /// </summary>
        public string ExportFileNameAndExtension
        {
            get
            {
                string ret = null;
                ret = ExportFileName + "_" + ExportDate.Value.ToString("yyyyMMdd") + "_" + ExportDate.Value.ToString("HHmm");
                if (ZeroQtyExport)
                {
                    ret += "_Zero";
                }
                ret += ExportFileExtension;
                return ret;
            }
        }

        // for FTP download
        public FileExport(bool useLocalFile, bool taskIsFtp)
        {
            // Only the two flags are set here; every path, name and FTP setting stays null until
            // LoadEmptyValuesFromParameters fills it.
            UseLocalFile = useLocalFile;
            TaskIsFtp = taskIsFtp;
        }

        /// <summary>
        /// Sets only the date, folder, name prefix and extension; the FTP settings and notification
        /// stay null unless they are assigned or loaded later.
        /// </summary>
        public FileExport(string taskName, DateTime exportDate, string exportFilePath, string exportFileName, string exportFileExtension = null)
        {
            ExportDate = exportDate;
            ExportFileName = exportFileName;
            ExportFilePath = exportFilePath;
            ExportFileExtension = exportFileExtension;
        }

        /// <summary>
        /// Reads the export folder, name prefix, notification and FTP connection values from the
        /// task parameters; the port and the download settings are not read here.
        /// </summary>
        public FileExport(string taskName, DateTime exportDate, bool zeroQtyExport, Dictionary<string, string> taskParameters, string exportFileExtension)
        {
            ExportDate = exportDate;
            ZeroQtyExport = zeroQtyExport;

            ExportFileName = StringUtil.GetDictionaryValueByKey(taskParameters, PARAM_EXPORT_FILE_NAME_PREFIX);
            ExportFilePath = StringUtil.GetDictionaryValueByKey(taskParameters, PARAM_EXPORT_FILE_PATH);
            ExportEmailNotification = StringUtil.GetDictionaryValueByKey(taskParameters, PARAM_EMAIL_NOTIFICATION);
            FtpUrl = StringUtil.GetDictionaryValueByKey(taskParameters, PARAM_FTP_URL);
            FtpUserId = StringUtil.GetDictionaryValueByKey(taskParameters, PARAM_FTP_USER_ID);
            FtpPassword = StringUtil.GetDictionaryValueByKey(taskParameters, PARAM_FTP_PASSWORD);
            FtpFilePath = StringUtil.GetDictionaryValueByKey(taskParameters, PARAM_FTP_FILE_PATH);
            ExportFileExtension = exportFileExtension;
            TaskName = taskName;
        }

        /// <summary>
        /// Download setup: it reads the FTP credentials and the local download folder and file
        /// names from the parameters, but no export date, so the dated name properties cannot be
        /// used on this instance.
        /// </summary>
        public FileExport(string taskName, DateTime? lastFileDate, bool useLocalFile, bool taskIsFtp, Dictionary<string, string> taskParameters)
        {
            FtpUrl = StringUtil.GetDictionaryValueByKey(taskParameters, PARAM_FTP_URL);
            FtpUserId = StringUtil.GetDictionaryValueByKey(taskParameters, PARAM_FTP_USER_ID);
            FtpPassword = StringUtil.GetDictionaryValueByKey(taskParameters, PARAM_FTP_PASSWORD);
            FtpFilePath = StringUtil.GetDictionaryValueByKey(taskParameters, PARAM_FTP_FILE_PATH);
            LastFileDate = lastFileDate;

            UseLocalFile = useLocalFile;
            TaskIsFtp = taskIsFtp;

            LocalFilePath = StringUtil.GetDictionaryValueByKey(taskParameters, PARAM_LOCAL_FILE_NAME);
            FtpPartialFileName = StringUtil.GetDictionaryValueByKey(taskParameters, PARAM_FTP_PARTIAL_FILE_NAME);
            FtpFileName = StringUtil.GetDictionaryValueByKey(taskParameters, PARAM_FTP_FILE_NAME); 		
        }

        /// <summary>
        /// Fills each setting only when it is null, empty or whitespace, so values already set by a
        /// constructor or a caller take precedence. Among the shown code, the file extension and
        /// port are read from parameters only here.
        /// </summary>
        public void LoadEmptyValuesFromParameters(Dictionary<string, string> taskParameters)
        {
            if (String.IsNullOrWhiteSpace(ExportFilePath))
            {
                ExportFilePath = StringUtil.GetDictionaryValueByKey(taskParameters, PARAM_EXPORT_FILE_PATH);
            }

            if (String.IsNullOrWhiteSpace(ExportFileName))
            {
                ExportFileName = StringUtil.GetDictionaryValueByKey(taskParameters, PARAM_EXPORT_FILE_NAME_PREFIX);
            }

            if (String.IsNullOrWhiteSpace(ExportEmailNotification))
            {
                ExportEmailNotification = StringUtil.GetDictionaryValueByKey(taskParameters, PARAM_EMAIL_NOTIFICATION);
            }
            if (String.IsNullOrWhiteSpace(ExportFileExtension))
            {
                ExportFileExtension = StringUtil.GetDictionaryValueByKey(taskParameters, PARAM_EXPORT_EXTENSION);
            }

            if (String.IsNullOrWhiteSpace(FtpUrl))
            {
                FtpUrl = StringUtil.GetDictionaryValueByKey(taskParameters, PARAM_FTP_URL);
            }
            if (String.IsNullOrWhiteSpace(FtpUserId))
            {
                FtpUserId = StringUtil.GetDictionaryValueByKey(taskParameters, PARAM_FTP_USER_ID);
            }
            if (String.IsNullOrWhiteSpace(FtpPassword))
            {
                FtpPassword = StringUtil.GetDictionaryValueByKey(taskParameters, PARAM_FTP_PASSWORD);
            }
            if (String.IsNullOrWhiteSpace(FtpFilePath))
            {
                FtpFilePath = StringUtil.GetDictionaryValueByKey(taskParameters, PARAM_FTP_FILE_PATH);
            }
            if (String.IsNullOrWhiteSpace(FtpPort))
            {
                FtpPort = StringUtil.GetDictionaryValueByKey(taskParameters, PARAM_FTP_PORT);
            }

            if (String.IsNullOrWhiteSpace(LocalFilePath))
            {
                LocalFilePath = StringUtil.GetDictionaryValueByKey(taskParameters, PARAM_LOCAL_FILE_NAME);
            }
            if (String.IsNullOrWhiteSpace(FtpPartialFileName))
            {
                FtpPartialFileName = StringUtil.GetDictionaryValueByKey(taskParameters, PARAM_FTP_PARTIAL_FILE_NAME);
            }
            if (String.IsNullOrWhiteSpace(FtpFileName))
            {
                FtpFileName = StringUtil.GetDictionaryValueByKey(taskParameters, PARAM_FTP_FILE_NAME);
            } 
        }

        /// <summary>
        /// Creates the export and local folders if they are missing, skipping any that are blank;
        /// Directory.CreateDirectory also creates missing parent folders. Any exception, e.g. lack
        /// of permission, yields false.
        /// </summary>
        public bool CreateTargetDirectories()
        {
            try
            {
                if (!String.IsNullOrWhiteSpace(ExportFilePath) &&
                    !Directory.Exists(ExportFilePath))
                {
                    Directory.CreateDirectory(ExportFilePath);
                }

                if (!String.IsNullOrWhiteSpace(LocalFilePath) &&
                   !Directory.Exists(LocalFilePath))
                {
                    Directory.CreateDirectory(LocalFilePath);
                }

                return true;
            }
            catch (Exception ex)
            {

                return false;
            }
        }

        /// <summary>
        /// Wraps the error flag and text into a ReportStatusFromClass and passes it to the status
        /// event subscribers.
        /// </summary>
        private void FireEvent(bool addAsError, string message)
        {
            ReportStatusFromClass ret = new ReportStatusFromClass();
            ret.addAsError = addAsError;
            ret.message = message;

            if (ReportFileImportStatus != null)
            {
                ReportFileImportStatus(ret);
            }
        }

        /// <summary>
        /// Final step of the temp-file flow: the two-argument File.Move fails if the dated target
        /// already exists, and this returns false in that case.
        /// </summary>
        public bool RenameTempFile()
        {
            try
            {
                File.Move(ExportTempFilePathAndName, ExportFilePathAndName);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        //same as rename, just without date and time
        public bool RenameFile(string newNameAndExt)
        {
            try
            {
                // Moves the dated file to ExportFilePath plus the given name, so the result
                // carries no date or time stamp; it fails if that target exists.
                File.Move(ExportFilePathAndName, ExportFilePath + newNameAndExt);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Creates or overwrites the temp file and writes the header as its first line; later rows
        /// are appended by WriteRowToTempFile.
        /// </summary>
        public bool CreateTempFile(string headerRow)
        {
            try
            {
                using (StreamWriter outputFile = new StreamWriter(ExportTempFilePathAndName))
                {
                    outputFile.WriteLine(headerRow);
                }

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Creates or overwrites the dated file with only the header line; any earlier content
        /// under the same minute-level name is lost.
        /// </summary>
        public bool CreateFile(string headerRow)
        {
            try
            {
                using (StreamWriter outputFile = new StreamWriter(ExportFilePathAndName))
                {
                    outputFile.WriteLine(headerRow);
                }

                return true;
            }
            catch (Exception ex)
            {

                return false;
            }
        }

        //method overload for file write without date/time appending
        public bool CreateFile(string headerRow, string fileNameAndExtension)
        {
            try
            {
                // Writes to ExportFilePath plus the caller's name, with no date or zero-quantity
                // suffix added.
                using (StreamWriter outputFile = new StreamWriter(ExportFilePath + fileNameAndExtension))
                {
                    outputFile.WriteLine(headerRow);
                }

                return true;
            }
            catch (Exception ex)
            {

                return false;
            }
        }

        /// <summary>
        /// Opens the temp file in append mode for each row and closes it again, so each row is
        /// flushed to disk before this returns; the file is created if it does not yet exist.
        /// </summary>
        public bool WriteRowToTempFile(string row, string rowIdentifier)
        {
            try
            {
                using (StreamWriter outputFile = new StreamWriter(ExportTempFilePathAndName, true))
                {
                    outputFile.WriteLine(row);
                }

                return true;
            }
            catch (Exception ex)
            {

                return false;
            }
        }

        /// <summary>
        /// Same as the temp variant, but it appends to the dated file.
        /// </summary>
        public bool WriteRowToFile(string row, string rowIdentifier)
        {
            try
            {
                using (StreamWriter outputFile = new StreamWriter(ExportFilePathAndName, true))
                {
                    outputFile.WriteLine(row);
                }

                return true;
            }
            catch (Exception ex)
            {

                return false;
            }
        }

		//This function is used to write file to give feed server (Newegg sFTP server)
		public bool WriteFileToSftpServer(string ftpUrl, string ftpFilePath, string ftpUserId, string ftpPassword)
		{
			try
			{ 
                // SSH.NET client on the fixed port 22; the host and credentials come from the
                // arguments, not from the instance's FTP settings.
                using (var sftp = new SftpClient(ftpUrl, 22, ftpUserId, ftpPassword))
                {
                    sftp.Connect();
                    // set the directory path to save the file.
                    sftp.ChangeDirectory(ftpFilePath);

                    // Uploads the local dated file into the remote folder chosen above under its
                    // dated name; a missing folder or a failed login throws, and the catch below
                    // stores the message.
                    using (var file = new FileStream(ExportFilePathAndName, FileMode.Open))
                    {
                        // Sets the transfer chunk size to 4 KB.
                        sftp.BufferSize = 4 * 1024; // set buffer size
                        sftp.UploadFile(file, ExportFileNameAndExtension); // save the file
                        sftp.Disconnect(); // disconnection the sFTP connections
                    }
                }
			}
			catch (Exception ex)
			{
				string err = ex.Message;
				WriteFileToFtpServerError = err;
				return false;
			}

			return true;
			
		}

        /// <summary>
        /// Stores the given connection values on the instance, overwriting any loaded ones, and
        /// then uploads through the parameterless overload.
        /// </summary>
        public bool WriteFileToFtpServer(string ftpUrl, string ftpFilePath, string ftpUserId, string ftpPassword)
        {
            FtpUrl = ftpUrl;
            FtpFilePath = ftpFilePath;
            FtpUserId = ftpUserId;
            FtpPassword = ftpPassword;

            return WriteFileToFtpServer();
        }

        /// <summary>
        /// Uploads the dated export file over plain FTP. The local file is read as text and sent as
        /// UTF-8 bytes.
        /// </summary>
        public bool WriteFileToFtpServer()
        {
            bool ret = true;

            // Any blank setting skips the upload with a configuration message. Evaluating the name
            // here needs ExportDate, and this check sits outside the try.
            if (String.IsNullOrEmpty(FtpUserId) ||
                String.IsNullOrEmpty(FtpPassword) ||
                String.IsNullOrEmpty(FtpFilePath) ||
                String.IsNullOrEmpty(FtpUrl) ||
                String.IsNullOrEmpty(ExportFileNameAndExtension))
            {
                ret = false;

                WriteFileToFtpServerError = "Task not properly configured to write to file to FTP server ";
            }
            else
            {
                try
                {
                    FtpWebRequest request = (FtpWebRequest)WebRequest.Create("ftp://" + FtpUrl + FtpFilePath + (!String.IsNullOrEmpty(FtpFileNameOverride) ? FtpFileNameOverride : ExportFileNameAndExtension));
                    // Active mode: the server opens the data connection back to this machine, and
                    // the control connection is closed after the request.
                    request.UsePassive = false;
                    request.KeepAlive = false;
                    // Normalize applies Unicode normalization form C to both the user id and the
                    // password before they are sent.
                    request.Credentials = new NetworkCredential(FtpUserId.Normalize(), FtpPassword.Normalize());

                    request.Method = WebRequestMethods.Ftp.UploadFile;

                    StreamReader sourceStream = null;
                    byte[] byteArray;
                    using (sourceStream = new StreamReader(ExportFilePathAndName))
                    {
                        // The whole file is read into memory and re-encoded as UTF-8, so the
                        // upload is text content and not a byte-for-byte copy of the file.
                        byteArray = Encoding.UTF8.GetBytes(sourceStream.ReadToEnd());
                    }

                    // The content length is the UTF-8 byte count, so it matches exactly what is
                    // written to the request stream.
                    request.ContentLength = byteArray.Length;
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(byteArray, 0, byteArray.Length);
                        stream.Close();
                    }

                    // GetResponse completes the upload; a failure status from the server surfaces
                    // as a WebException that the catch turns into the error text.
                    using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                    {
                        FtpStatusCode status = response.StatusCode;

                        sourceStream.Close();
                        response.Close();
                    }
                }
                catch (Exception ex)
                {
                    ret = false;

                    WriteFileToFtpServerError = ex.Message;
                }
            }
            return ret;
        }

        public bool WriteFileToFtpServer(string localFileNameAndExtension)
        {
            bool ret = true;

            if (String.IsNullOrEmpty(FtpUserId) ||
                String.IsNullOrEmpty(FtpPassword) ||
                String.IsNullOrEmpty(FtpFilePath) ||
                String.IsNullOrEmpty(FtpUrl) ||
                String.IsNullOrEmpty(localFileNameAndExtension))
            {
                ret = false;

                WriteFileToFtpServerError = "Task not properly configured to write to file to FTP server ";
            }
            else
            {
                try
                {
                    // Same upload as the parameterless overload, but the local file is
                    // ExportFilePath plus the given name; that name is also the remote name unless
                    // FtpFileNameOverride is set.
                    FtpWebRequest request = (FtpWebRequest)WebRequest.Create("ftp://" + FtpUrl + FtpFilePath + (!String.IsNullOrEmpty(FtpFileNameOverride) ? FtpFileNameOverride : localFileNameAndExtension));
                    request.UsePassive = false;
                    request.KeepAlive = false;
                    request.Credentials = new NetworkCredential(FtpUserId.Normalize(), FtpPassword.Normalize());

                    request.Method = WebRequestMethods.Ftp.UploadFile;

                    using (StreamReader sourceStream = new StreamReader(ExportFilePath + localFileNameAndExtension))
                    {
                        byte[] byteArray = Encoding.UTF8.GetBytes(sourceStream.ReadToEnd());
                        request.ContentLength = byteArray.Length;
                        using (Stream stream = request.GetRequestStream())
                        {
                            stream.Write(byteArray, 0, byteArray.Length);
                            stream.Close();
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
                    ret = false;

                    WriteFileToFtpServerError = ex.Message;
                }
            }
            return ret;
        }

        //version using winSCP .net library for feed
        public bool WriteFileToWinSCP(string finalFileName)
        {
            string ftpStatus = string.Empty;
            bool ret = true;

            try
            {
                #region winSCP transfer
                // SFTP through the WinSCP library. FtpPort goes through int.Parse, so a blank or
                // non-numeric port throws before a session exists and is reported by the outer
                // catch.
                SessionOptions sessionOptions = new SessionOptions
                {
                    Protocol = Protocol.Sftp,
                    HostName = FtpUrl,
                    UserName = FtpUserId,
                    Password = FtpPassword,
                    PortNumber = int.Parse(FtpPort),
                    SshHostKeyPolicy = SshHostKeyPolicy.AcceptNew,
                };
                String localFilePath = ExportFilePath;
                String vendorServerRemoteFilePath = FtpFilePath;
                // The inner catch covers connection and transfer errors; the outer catch covers
                // errors from building the options and the session.
                using (Session session = new Session())
                {
                    try
                    {
                        // Create local directory if it does not exist
                        if (!Directory.Exists(localFilePath))
                        {
                            Directory.CreateDirectory(localFilePath);
                        }

                        // Connect
                        session.Open(sessionOptions);
                        TransferOptions transferOptions = new TransferOptions();
                        transferOptions.PreserveTimestamp = false;

                        // Resume support is turned off only when the final file name contains this
                        // fixed marker, compared in lowercase.
                        if (finalFileName.ToLower().Contains("newegg"))
                        {
                            transferOptions.ResumeSupport.State = TransferResumeSupportState.Off;
                        }
                        // Backslashes in the local folder become forward slashes, and
                        // finalFileName is appended directly, so the folder must end with a
                        // separator.
                        localFilePath = localFilePath.Replace(@"\", @"/");
                        // Listing the remote folder first makes a missing remote path throw into
                        // the catch before any upload is attempted.
                        RemoteDirectoryInfo remoteDirectory = session.ListDirectory(vendorServerRemoteFilePath);
                        TransferOperationResult transferResult = null;
                        if (remoteDirectory != null)
                        {
                            // The remove flag is false, so the local file stays in place after it
                            // has been uploaded.
                            transferResult = session.PutFiles(localFilePath + finalFileName, vendorServerRemoteFilePath, false, transferOptions);
                        }

                        // Throw on any error
                        if (transferResult != null && !transferResult.IsSuccess)
                        {
                            // Check raises the failed transfer as an exception, which the inner
                            // catch records in WriteFileToFtpServerError.
                            transferResult.Check();
                            foreach (TransferEventArgs transfer in transferResult.Transfers)
                            {
                                ftpStatus += "Transfer result error: " + transfer.Error;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ftpStatus = "Error in the Using Session to connect: " + ex.Message.ToString() + ". BaseException: " + ex.GetBaseException().ToString();
                        WriteFileToFtpServerError = ftpStatus;
                        ret = false;
                    }
                    // Closes the session on both the success and the error path before the using
                    // block disposes it.
                    session.Close();
                }
                #endregion winScp transfer
            }
            catch (Exception e)
            {
                ftpStatus = "Error in the base try/catch statement: " + e.Message.ToString() + ". BaseException: " + e.GetBaseException().ToString();
                WriteFileToFtpServerError = ftpStatus;
                ret = false;
            }

            return ret;
        }


        /// <summary>
        /// Copies the dated file to a new name in the same folder, overwriting any existing file.
        /// There is no try, so IO errors reach the caller instead of a false result.
        /// </summary>
        public bool CreateCopyOfFileWithNewName(string newName)
        {
            File.Copy(ExportFilePathAndName, ExportFilePath + newName, true);
            return true;
        }

        /// <summary>
        /// Renames the remote dated file (or the override name) to newName on the FTP server, using
        /// the same URL construction, active mode and credential handling as the upload.
        /// </summary>
        public bool RenameFileOnFtpServer(string newName)
        {
            bool ret = true;

            if (String.IsNullOrEmpty(FtpUserId) ||
                String.IsNullOrEmpty(FtpPassword) ||
                String.IsNullOrEmpty(FtpFilePath) ||
                String.IsNullOrEmpty(FtpUrl) ||
                String.IsNullOrEmpty(ExportFileNameAndExtension))
            {
                ret = false;

                WriteFileToFtpServerError = "Task not properly configured to write to file to FTP server ";
            }
            else
            {
                try
                {
                    FtpWebRequest request = (FtpWebRequest)WebRequest.Create("ftp://" + FtpUrl + FtpFilePath + (!String.IsNullOrEmpty(FtpFileNameOverride) ? FtpFileNameOverride : ExportFileNameAndExtension));
                    request.UsePassive = false;
                    request.KeepAlive = false;
                    request.Credentials = new NetworkCredential(FtpUserId.Normalize(), FtpPassword.Normalize());

                    request.Method = WebRequestMethods.Ftp.Rename;
                    request.RenameTo = newName;

                    FtpWebResponse response = (FtpWebResponse)request.GetResponse();

                    FtpStatusCode status = response.StatusCode;

                    response.Close();
                }
                catch (Exception ex)
                {
                    ret = false;

                    WriteFileToFtpServerError = ex.Message;
                }
            }
            return ret;
        }

        public bool ArchiveFile()
        {
            try
            {
                if (!Directory.Exists(ArchiveFilePath))
                {
                    Directory.CreateDirectory(ArchiveFilePath);
                }
                try
                {
                    // Copies the file into the archive folder before deleting the source, so a
                    // failed copy leaves the original in place; a failed delete leaves both files
                    // and returns false.
                    File.Copy(ExportFilePathAndName, ArchiveFilePath + "/" + ExportFileNameAndExtension, true);
                    File.Delete(ExportFilePathAndName);
                }
                catch (Exception ex)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {

                return false;
            }

            return true;
        }

        /// <summary>
        /// Archives ExportFilePath plus the given name under the same name; the archive folder is
        /// created first when missing.
        /// </summary>
        public bool ArchiveFile(string archiveFileNameAndExtension)
        {
            try
            {
                if (!Directory.Exists(ArchiveFilePath))
                {
                    Directory.CreateDirectory(ArchiveFilePath);
                }

                File.Copy(ExportFilePath + archiveFileNameAndExtension, ArchiveFilePath + "/" + archiveFileNameAndExtension, true);
                File.Delete(ExportFilePath + archiveFileNameAndExtension);
            }
            catch (Exception ex)
            {

                return false;
            }

            return true;
        }

        public bool DeleteTempFile()
        {
            try
            {
                try
                {
                    // File.Delete does not throw for a missing file, so this returns true when the
                    // temp file is already gone.
                    File.Delete(ExportTempFilePathAndName);
                }
                catch (Exception ex)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {

                return false;
            }

            return true;
        }

        public bool DeleteFile()
        {
            try
            {
                try
                {
                    // Deletes the dated export file; as with the temp file, an absent file still
                    // gives true.
                    File.Delete(ExportFilePathAndName);
                }
                catch (Exception ex)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {

                return false;
            }

            return true;
        }

        public bool DeleteFile(string deleteFileNameAndExtension)
        {
            try
            {
                // Deletes ExportFilePath plus the given name; a missing folder throws and gives
                // false, while a missing file does not.
                File.Delete(ExportFilePath + deleteFileNameAndExtension);
            }
            catch (Exception ex)
            {

                return false;
            }

            return true;
        }
    }
}

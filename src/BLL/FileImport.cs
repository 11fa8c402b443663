/*
 * Decides whether a new import file is ready. For FTP tasks, it first downloads the file into the
 * local folder and unzips it if needed; for local tasks, it only unzips. It then scans the local
 * folder for a file whose name contains FileToProcess and that was written after the task last
 * ran. Progress and errors are reported through ReportFileImportStatus. On a match, FileDateTime
 * and CompleteFileName are set for the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using Ionic.Zip;
using Calvino.EnterpriseLibrary.Enums;

namespace SyteFen.BLL
{
    public class FileImport
    {
        public string FileToDownload { get; private set; }
        public string FileToProcess { get; private set; }

        public string LocalFilePath { get; private set; }
        public DateTime FileDateTime { get; private set; }
        public DateTime TaskLastRunDate { get; private set; }

        public event ReportStatusFromClassHandler ReportFileImportStatus;

        string FtpUri;
        string FtpUserId;
        string FtpPassword;

        public string CompleteFileName { get; private set; }

        /// <summary>
        /// FTP setup: FileToProcess stays null until FileReadyToProcess copies FileToDownload into
        /// it, and TaskLastRunDate keeps DateTime.MinValue, so any matching file counts as new.
        /// </summary>
        public FileImport(string fileToDownload, string ftpUri, string ftpUserId, string ftpPassword, string localFilePath)
        {
            FileToDownload = fileToDownload;
            FtpUri = ftpUri;
            FtpUserId = ftpUserId;
            FtpPassword = ftpPassword;
            LocalFilePath = localFilePath;
        }

        /// <summary>
        /// Local setup: no FTP credentials are set, so FileReadyToProcess should be called with
        /// isFtp false, and FileToProcess must be non-null for the name match.
        /// </summary>
        public FileImport(string fileToDownload, string fileToProcess, string localFilePath, DateTime taskLastRunDate)
        {
            FileToDownload = fileToDownload;
            FileToProcess = fileToProcess;
            LocalFilePath = localFilePath;
            TaskLastRunDate = taskLastRunDate;
        }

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

        public bool FileReadyToProcess(bool isFtp)
        {
            bool ret = false;

            if (isFtp)
            {
                // The name to look for defaults to the downloaded name only on the FTP path.
                if (String.IsNullOrEmpty(FileToProcess))
                {
                    FileToProcess = FileToDownload;
                }
                try
                {
                    FireEvent(false, "Checking FTP Server for file...");

                    if (DownloadFileFromServer() == FileTranferResultEnum.Success)
                    {
                        FileTranferResultEnum unzipResult = FileTranferResultEnum.None;
                        // Any downloaded name containing "ZIP" in any case is treated as an
                        // archive and extracted into LocalFilePath; an extraction failure ends the
                        // check with false.
                        if (FileToDownload.ToUpper().Contains("ZIP"))
                        {
                            if (ExtractAllFilesFromZip(FileToDownload))
                            {
                                if (unzipResult != FileTranferResultEnum.Error)
                                {
                                    unzipResult = FileTranferResultEnum.Success;
                                }
                            }
                            else
                            {
                                unzipResult = FileTranferResultEnum.Error;
                                return false;
                            }
                        }
                        else
                        {
                            unzipResult = FileTranferResultEnum.Success;
                        }
                        if (unzipResult == FileTranferResultEnum.Error)
                        {
                            return false; // we had an issue unzipping the files, so exit out of the task
                        }

                    }

                }
                catch (Exception ex)
                {
                    // The download rethrows its errors, so they land here: the error is reported
                    // and the method returns false without scanning the folder.
                    FireEvent(true, "An error occured while DoWork.  Error: " + ex.Message);
                    return false;
                }
            }
            else // local file, ALL zip files must be in the zip format
            {
                if (FileToDownload.ToUpper().Contains("ZIP"))
                {
                    FileTranferResultEnum result1 = FileTranferResultEnum.None;

                    if (ExtractAllFilesFromZip(FileToDownload))
                    {
                        if (result1 != FileTranferResultEnum.Error)
                        {
                            result1 = FileTranferResultEnum.Success;
                        }
                    }
                    else
                    {
                        result1 = FileTranferResultEnum.Error;
                    }
                }
            }
            DirectoryInfo dir = new DirectoryInfo(LocalFilePath);

            // Files are taken oldest first by creation time, so when several match, the earliest
            // qualifying one is returned.
            var Files = dir.EnumerateFiles().OrderBy(file => file.CreationTime);
            if (Files.Any())
            {
                foreach (FileInfo file in Files)
                {
                    if (file.Name.ToUpper().Contains(FileToProcess.ToUpper()))
                    {
                        // A file counts as new only if it was written at least one minute after
                        // the last run: 90 seconds later gives 1.5 and qualifies, while 30 seconds
                        // gives 0.5 and fires "No new file to process" for that file.
                        if ((file.LastWriteTime - TaskLastRunDate).TotalMinutes >= 1)
                        {
                            FileDateTime = file.LastWriteTime;
                            if (FileToProcess != file.Name)
                            {
                                // CompleteFileName is set only when the actual name differs from
                                // the search text, so an exact match leaves any earlier value in
                                // place.
                                CompleteFileName = file.Name;
                            }
                            return true;
                        }
                        else
                        {
                            FireEvent(true, "No new file to process");
                        }
                    }
                }
            }
            else
            {
                FireEvent(true, "No new file to process");
            }


            return ret;
        }

        /// <summary>
        /// Streams the server file at FtpUri into LocalFilePath plus FileToDownload in 2048-byte
        /// chunks, replacing any local copy. Binary mode keeps the bytes unchanged; active mode is
        /// used. Success is returned once the stream ends, and errors are reported and then
        /// rethrown.
        /// </summary>
        private FileTranferResultEnum DownloadFileFromServer()
        {
            FileTranferResultEnum ret = FileTranferResultEnum.None;

            FireEvent(false, "Downloading " + FileToDownload + " from server");

            List<string> convertedFiles = new List<string>();

            try
            {
                // Get the object used to communicate with the server.
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(FtpUri);
                request.Method = WebRequestMethods.Ftp.DownloadFile;
                request.Credentials = new
                NetworkCredential(FtpUserId, FtpPassword);
                request.UseBinary = true;
                request.UsePassive = false;
                request.KeepAlive = true;

                using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                using (Stream responseStream = response.GetResponseStream())
                using (FileStream writeStream = new FileStream(LocalFilePath + FileToDownload, FileMode.Create))
                {
                int Length = 2048;
                Byte[] buffer = new Byte[Length];
                int bytesRead = responseStream.Read(buffer, 0, Length);
                while (bytesRead > 0)
                {
                    writeStream.Write(buffer, 0, bytesRead);
                    bytesRead = responseStream.Read(buffer, 0, Length);
                }

                responseStream.Close();
                writeStream.Close();
                }
            }
            catch (Exception ex)
            {
                FireEvent(true, "An error occured while attempting to download file " + FileToDownload + ".  Error: " + ex.Message);
                throw ex; // for now just let it blow up
            }

            if (convertedFiles.Any())
            {
                ret = FileTranferResultEnum.Error;

            }
            else
            {
                ret = FileTranferResultEnum.Success;
            }

            return ret;
        }

        private bool ExtractAllFilesFromZip(string fileName)
        {
            try
            {
                // DotNetZip extracts every entry into LocalFilePath and silently overwrites
                // existing files with the same names. Failures are reported as non-error status
                // messages and return false.
                using (ZipFile zip = ZipFile.Read(LocalFilePath + fileName))
                {
                    zip.ExtractAll(LocalFilePath, ExtractExistingFileAction.OverwriteSilently);

                    return true;
                }
            }
            catch (Exception ex)
            {
                FireEvent(false, "An error occured while extracting file " + fileName + ".  Error: " + ex.Message);
                return false;
            }
        }
    }
}

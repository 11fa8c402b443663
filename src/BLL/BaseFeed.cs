/*
 * Prepares and finishes one feed file for a scheduled file-transfer task, leaving the per-feed
 * parsing to subclasses. FileIsReadyToBeProcessed must run first: it calls PopulateFeedProperties
 * to load FTP and local settings from TaskParams and create the import and Errors folders. It then
 * decides whether a file is ready and puts its name into filesToProcess. ProcessFile then calls
 * the subclass's ProcessFeedFile and maps TaskStatus to a result. After that, the archive, rename
 * and unzip helpers act on files in the local import folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ionic.Zip;
using MarketplaceWebService;
using SyteFen.Shared;
using Directory = System.IO.Directory;
using File = System.IO.File;

namespace SyteFen.BLL
{
    /// <summary>
    /// Subclasses implement ProcessFeedFile. All the fields behind the properties are set by
    /// PopulateFeedProperties or by the rename helpers, never by callers directly.
    /// </summary>
    public abstract class BaseFeed : BaseFileTransferWorker
    {
        #region Managed Variables

        /// <summary>
        /// Keys looked up in TaskParams. The import-path key is tried first, and the local-path key
        /// is only its fallback.
        /// </summary>
        private const string PARAM_FTP_URL = "FtpUrl";
        private const string PARAM_FTP_USER_ID = "FtpUserId";
        private const string PARAM_FTP_PASSWORD = "FtpPassword";
        private const string PARAM_FTP_FILE_NAME = "FtpFileName";
        private const string PARAM_FTP_FILE_PATH = "FtpFileFolder";
        private const string PARAM_LOCAL_FILE_PATH = "LocalFilePath";
        private const string PARAM_LOCAL_FILE_IMPORT_PATH = "LocalFileImportPath";
        private const string PARAM_LOCAL_FILE_NAME = "LocalFileName";
        private const string PARAM_LOCAL_FILE_NAME_ZIP = "LocalFileNameZip";

        public int TotalRecords;
        public int TotalErrors;

        #endregion

        #region Properties

        public string FtpUrl
        {
            get { return ftpUrl; }
        }

        public string FtpUserId
        {
            get { return ftpUserId; }
        }

        public string FtpPassword
        {
            get { return ftpPassword; }
        }

        public string FtpFileName
        {
            get { return ftpFileName; }
        }

        public string FtpFilePath
        {
            get { return ftpFilePath; }
        }

        public string LocalFileImportPath
        {
            get { return localFileImportPath; }
        }

        public string LocalFileName
        {
            get { return localFileName; }
        }

        public string LocalFileNameZip
        {
            get { return localFileNameZip; }
        }

        public DateTime FeedFileDate { get; set; }

        /// <summary>
        /// The parts are joined with no separator added, so the import path must already end with
        /// one.
        /// </summary>
        public string FileImportPathAndName
        {
            get { return LocalFileImportPath + LocalFileName; }
        }

        /// <summary>
        /// ArchiveFile creates this folder on first use, and PopulateFeedProperties creates the
        /// Errors folder.
        /// </summary>
        private string archiveFilePath
        {
            get { return LocalFileImportPath + @"Archive/"; }
        }

        public string ErrorFullFilePath
        {
            get { return LocalFileImportPath + @"Errors/"; }
        }

        #endregion
        #region Private Members

        private string ftpUrl = string.Empty;
        private string ftpUserId = string.Empty;
        private string ftpPassword = string.Empty;
        private string ftpFileName = string.Empty;
        private string ftpFilePath = string.Empty;
        private string localFileImportPath = string.Empty;
        private string localFileName = string.Empty;
        private string localFileNameZip = string.Empty;

        #endregion
        #region Constructors
        #endregion
        #region Public Methods


        /// <summary>
        /// Returns true once a feed file is ready, as judged by the FTP check or by a FileImport
        /// over the local file. ForceRun makes a local file count as ready even when FileImport
        /// says it is not.
        /// </summary>
        public bool FileIsReadyToBeProcessed()
        {
            PopulateFeedProperties();
            FileImport fi = null;

            if (TaskIsFtp && !UseLocalFiles)
            {
                // On the FTP path a ready result returns at once, so the FeedFileDate and
                // filesToProcess steps below are skipped. When nothing is ready, fi stays null and
                // the method returns false.
                if (ImportFilesReadyToProcess())
                {
                    return true;
                }
            }
            else
            {
                // When a zip name is configured, it is passed as the source name and the plain
                // local name as the name of the file inside it.
                if (!string.IsNullOrEmpty(LocalFileNameZip))
                {
                    fi = new FileImport(LocalFileNameZip, LocalFileName,
                        LocalFileImportPath, TaskLastRunFileDate.Value);
                }
                else
                {
                    fi = new FileImport(LocalFileName, LocalFileName,
                        LocalFileImportPath, TaskLastRunFileDate.Value);
                }
            }

            if (fi != null)
                WireFileImportStatusHandler(fi);

            if (fi != null && (fi.FileReadyToProcess(false) || ForceRun))
            {
                FeedFileDate = fi.FileDateTime;
                // The file name FileImport resolved replaces the configured name, so later
                // archiving and renaming act on the real file.
                if (!string.IsNullOrEmpty(fi.CompleteFileName) && fi.CompleteFileName != localFileName)
                {
                    localFileName = fi.CompleteFileName;
                }
                // filesToProcess is reset to just this one file on every ready run, while an
                // existing filesToRemove list is kept.
                filesToProcess = new List<string>();
                if (filesToRemove == null)
                {
                    filesToRemove = new List<string>();
                }
                filesToProcess.Add(LocalFileName);
                return true;
            }

            return false;
           
        }

        private void PopulateFeedProperties()
        {
            // FTP tasks take their local name from the FTP file name. Local tasks read the plain
            // name and an optional zip name straight from the parameters.
            if ((TaskIsFtp))
            {
                ftpUrl = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_FTP_URL)).Value;
                ftpUserId = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_FTP_USER_ID)).Value;
                ftpPassword = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_FTP_PASSWORD)).Value;
                ftpFileName = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_FTP_FILE_NAME)).Value;
                ftpFilePath = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_FTP_FILE_PATH)).Value;
                localFileName = FormatLocalFileName(ftpFileName);
            }
            else
            {
                localFileName = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_LOCAL_FILE_NAME)).Value;
                localFileNameZip = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_LOCAL_FILE_NAME_ZIP)).Value;
            }
            
            localFileImportPath = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_LOCAL_FILE_IMPORT_PATH)).Value;

            if (string.IsNullOrEmpty(localFileImportPath))
            {
                localFileImportPath = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_LOCAL_FILE_PATH)).Value;
            }

            // Both folders are made before any file work so that later moves into them have a
            // target.
            if (!Directory.Exists(localFileImportPath))
            {
                Directory.CreateDirectory(localFileImportPath);
            }

            if (!Directory.Exists(ErrorFullFilePath))
            {
                Directory.CreateDirectory(ErrorFullFilePath);
            }
        }        

        /// <summary>
        /// Works out the local name after decompression by matching on the upper-cased name, so a
        /// changed name comes back upper-cased. For example "feed.zip" becomes "FEED.TXT" and
        /// "data.csv.gz" becomes "DATA.CSV". A name with neither extension keeps its case.
        /// </summary>
        private string FormatLocalFileName(string ftpFileName)
        {
            if (ftpFileName.ToUpper().Contains(".ZIP"))
            {
                // One task name gets a different extension for its unzipped file.
                if( TaskName == "SynnexPriceAvailFeed2")
                {
                    return ftpFileName.ToUpper().Replace(".ZIP", ".ap");
                }
                else
                {
                    return ftpFileName.ToUpper().Replace(".ZIP", ".TXT");
                }
            }
            else if (ftpFileName.ToUpper().Contains(".GZ"))
            {
                return ftpFileName.ToUpper().Replace(".GZ", "");
            }

            return ftpFileName;
        }

        /// <summary>
        /// Only changes the stored name. The file on disk is not touched.
        /// </summary>
        public void ChangeLocalFileNameVariable(string newFileName)
        {
            localFileName = newFileName;
        }

        /// <summary>
        /// Moves the file inside the import folder and updates the stored name only if the move
        /// succeeds. Any exception gives false, and the old name is kept.
        /// </summary>
        public bool RenameLocalFile(string newFileName)
        {
            try
            {
                File.Move(LocalFileImportPath + LocalFileName, localFileImportPath + newFileName);
                localFileName = newFileName;
            }
            catch (Exception)
            {
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Returns false on any failure, including a failed folder creation, rather than throwing.
        /// </summary>
        public bool ArchiveFile()
        {
            ReportStatus(0, "Archiving file " + localFileName + "...");
            try
            {
                if (!Directory.Exists(archiveFilePath))
                {
                    Directory.CreateDirectory(archiveFilePath);
                }

                try
                {
                    // The run time is put between the base name and the extension, so "report.csv"
                    // becomes "Archive/report_yyyyMMddHHmmss.csv". This keeps archives from the
                    // same file apart across runs.
                    File.Move(LocalFileImportPath + LocalFileName, archiveFilePath + Path.GetFileNameWithoutExtension(LocalFileName)+"_"+CurrentTaskRunDate.ToString("yyyyMMddHHmmss")+Path.GetExtension(LocalFileName));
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
         /// <summary>
         /// Unzips into the import folder itself and overwrites same-named files. It returns false
         /// on any read or extract error.
         /// </summary>
         public bool ExtractAllFilesFromZip(string fileName)
         {
             try
             {
                 using (ZipFile zip = ZipFile.Read(localFileImportPath + fileName))
                 {
                     zip.ExtractAll(localFileImportPath, ExtractExistingFileAction.OverwriteSilently);
                     return true;
                 }
             }
             catch (Exception)
             {
                 return false;
             }
         }

        public abstract void ProcessFeedFile();

        /// <summary>
        /// Subclasses signal failure by setting TaskStatus to Failed, and every other status counts
        /// as Success.
        /// </summary>
        public override FileTranferResultEnum ProcessFile()
        {
            ProcessFeedFile();
            return TaskStatus == TaskStatusEnum.Failed ? FileTranferResultEnum.Error : FileTranferResultEnum.Success;
        }

        /// <summary>
        /// How many new products go by between two progress reports, by how many there are.
        /// </summary>
        public int GetImportLoggingThreshold(int productCount)
        {
            // With 5000 products a report comes every 100, with 500 every 50, and with exactly 200
            // every 25 because the test is strictly greater than.
            return productCount > 1000 ? 100 : (productCount > 200 ? 50 : 25);
        }

        #endregion
    }
}

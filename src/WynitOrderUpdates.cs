/*
 * Imports WYNIT order update files that FileIsReadyToBeProcessed has found. Each file is passed to
 * FtpOrderUpdates with IdentifyFile, which classifies it by its name as an ASN (856) or a PO
 * acknowledgement (855). After a file is processed, it is queued for removal and archived.
 * CleanUpProcessedFiles runs once all files are done. The finally block emails any errors, settles
 * the task status and advances the run dates.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Xml.Schema;
using System.Xml.Serialization;
using VaultDataLayer.Repositories;
using SyteFen.BLL;
using Calvino.EnterpriseLibrary;
using CalvinoVendorIntegration.BLL;
using CalvinoVendorIntegration.WynitOrderUpdate;
using CalvinoVendorIntegration.WynitOrderConfirmation;
namespace SyteFen
{
    class WynitOrderUpdates : BaseFeed
    {

        /// <summary>
        /// Passed to FtpOrderUpdates as the vendor name for every file.
        /// </summary>
        const string VENDOR_NAME = "Wynit";
        public override void DoWork()
        {
            ReportStatus(0, "Processing " + this.TaskName);

            CurrentTaskRunDate = DateTime.Now;
            if (FileIsReadyToBeProcessed())
            {
                // Set only when files were ready; later saved as TaskLastRunFileDate.
                FeedFileDate = DateTime.Now;
                ProcessFeedFile();
            }
        }

        public override void ProcessFeedFile()
        {

            try
            {
                // An exception on one file stops the loop, so later files and
                // CleanUpProcessedFiles are skipped for this run.
                foreach(string fileToProcess in this.filesToProcess)
                {
                    FtpOrderUpdates fou = new FtpOrderUpdates(this,VENDOR_NAME,this.LocalFileImportPath + fileToProcess,this.IdentifyFile);
                    fou.Process();
                    // A file is queued for removal only after Process returned without throwing.
                    this.filesToRemove.Add(fileToProcess);
                    this.ArchiveFile(fileToProcess);
                }
                this.CleanUpProcessedFiles();

               
            }
            catch (Exception exc)
            {
                AddError(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + " Error:\n" + exc.Message);
                TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }
            finally
            {
                if (this.TaskErrors.Any())
                {
                    Email.SendErrorEmail(General.ProcessorName, this.TaskName, this.ErrorsAsHtml());
                    if (this.TaskStatus == TaskStatusEnum.Unkown)
                        this.TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
                else if (this.TaskStatus == TaskStatusEnum.Unkown)
                {
                    this.TaskStatus = TaskStatusEnum.Completed;
                }

                // This class never sets Failed, so both dates advance whenever the method
                // finishes.
                if (this.TaskStatus != TaskStatusEnum.Failed)
                {
                    TaskLastRunFileDate = FeedFileDate;
                    TaskLastRunDate = CurrentTaskRunDate;
                }
            }
        }

        FtpOrderUpdates.FileType IdentifyFile(string fileName)
        {
           
                // Names that match neither marker stay Unknown. Because the 856 check comes first,
                // a name that contains both markers is treated as an ASN.
                FtpOrderUpdates.FileType ft = FtpOrderUpdates.FileType.Unknown;
                
                // file names look like
                // 20200819_856_308499488_3821.xml
                if (fileName.IndexOf("_856_", StringComparison.OrdinalIgnoreCase) >= 0)
                    ft = FtpOrderUpdates.FileType.ASN;
                else if( fileName.IndexOf("_855_", StringComparison.OrdinalIgnoreCase) >= 0)
                    ft=FtpOrderUpdates.FileType.POAck;
               return ft;
            
         }
       
    }
}

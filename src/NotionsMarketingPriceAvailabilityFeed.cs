/*
 * Imports this vendor's price and availability feed. DoWork stamps the run date, turns on the base
 * class's SFTP handling, and calls ProcessFeedFile only when FileIsReadyToBeProcessed agrees. Each
 * file in filesToProcess is bulk-loaded into the database, and if the load completed, product
 * updates are applied, flagged as a delta when the file name contains "delta". Every file is
 * archived whether or not its load succeeded. The finally block emails collected errors, derives
 * the final status, and stamps the last-run dates.
 */
using System;
using System.Linq;
using VaultDataLayer.Repositories;
using System.Data.SqlClient;

namespace SyteFen
{
    class NotionsMarketingPriceAvailabilityFeed : SyteFen.BLL.BaseFeed
    {
        public override void DoWork()
        {
            ReportStatus(0, "Processing " + this.TaskName);

            CurrentTaskRunDate = DateTime.Now;

            // Use the SFTP method which is already setup in the Base
            IsSftp = true;

            // Based upon supplied settings in external business rules section and the "utili" file
            // we determine if we need to process the feed file
            if (FileIsReadyToBeProcessed())
            {
                ProcessFeedFile();
            }
        } // End DoWork()

        public override void ProcessFeedFile()
        {

            //Process our side of things.

            // vendor catalog 1 (catalog file)
            SyteFen.BLL.TaskStatusEnum catalogStatus = SyteFen.BLL.TaskStatusEnum.Unkown;
            // Both statuses are overwritten for each file, so only the last file's results reach
            // OverallTaskStatus. If a later file's load fails, productStatus keeps the value from
            // the earlier file.
            SyteFen.BLL.TaskStatusEnum productStatus = SyteFen.BLL.TaskStatusEnum.Unkown;

            try
            {
                foreach (string file in filesToProcess)
                {
                    // Plain concatenation, so LocalFileImportPath must already end with a path
                    // separator.
                    catalogStatus = BulkInsertRecords(this.LocalFileImportPath + file);

                    if (catalogStatus == SyteFen.BLL.TaskStatusEnum.Completed)
                    {
                        bool isDelta = false;

                        // The match is case-sensitive: a name containing "delta" is treated as a
                        // delta, while one containing "Delta" is processed as a full file.
                        if (file.Contains("delta"))
                        {
                            isDelta = true;
                        }

                        productStatus = ProcessProductUpdates(isDelta);
                    }

                    //move the downloaded file to the Archive folder
                    ArchiveFile(file);

                    // Only files fetched from the remote side are queued for removal; local test
                    // files are left in place.
                    if (!this.UseLocalFiles)
                    {
                        filesToRemove.Add(file);
                    }
                }

                // Cleanup runs once, after every file has been handled, and the list is cleared so
                // entries do not carry into a later run on the same instance.
                this.IsSftp = false;
                CleanUpProcessedFiles();
                filesToRemove.Clear();
            }
            catch (Exception ex)
            {
                AddError("An error occured while ProcessFile. Error: " + ex.Message);
                this.TaskStatus = SyteFen.BLL.TaskStatusEnum.CompletedWithErrors;
            }
            finally
            {
                if (this.TaskErrors.Any())
                {
                    Calvino.EnterpriseLibrary.Email.SendErrorEmail(SyteFen.BLL.General.ProcessorName, this.TaskName, this.ErrorsAsHtml());

                    if (this.TaskStatus == SyteFen.BLL.TaskStatusEnum.Unkown)
                    {
                        this.TaskStatus = SyteFen.BLL.TaskStatusEnum.CompletedWithErrors;
                    }
                }
                else if (this.TaskStatus == SyteFen.BLL.TaskStatusEnum.Unkown)
                {
                    // Reached only when nothing was logged and no step set TaskStatus, so the
                    // final status is derived from the two step results.
                    this.TaskStatus = OverallTaskStatus(new SyteFen.BLL.TaskStatusEnum[] { catalogStatus, productStatus });
                }

                if (this.TaskStatus != SyteFen.BLL.TaskStatusEnum.Failed)
                {
                    // Both dates move forward unless the task ended as Failed, so a Failed run
                    // will look at the same files again next time.
                    this.TaskLastRunFileDate = CurrentTaskRunDate;
                    this.TaskLastRunDate = CurrentTaskRunDate;
                }
            }
        } // End ProcessFeedFile()

        /// <summary>
        /// Returns Completed or Failed, never Unkown. A null count prints as an empty string,
        /// giving " total records inserted".
        /// </summary>
        private SyteFen.BLL.TaskStatusEnum BulkInsertRecords(string localFilePath)
        {
            SyteFen.BLL.TaskStatusEnum status = SyteFen.BLL.TaskStatusEnum.Unkown;

            ReportStatus(0, "Beginning NotionsMarketing Availability record import");

            try
            {
                int? recordsAffected;

                using (VendorFeedRepository repo = new VendorFeedRepository())
                {
                    recordsAffected = repo.BulkInsertNotionsPriceAvail(localFilePath);
                }

                ReportStatus(0, "" + recordsAffected.ToString() + " total records inserted");

                status = SyteFen.BLL.TaskStatusEnum.Completed;

            }
            catch (Exception ex)
            {
                AddError("Error performing NotionsMarketing Availability record import: " + ex.Message);
                status = SyteFen.BLL.TaskStatusEnum.Failed;
            }

            return status;

        } //End BulkInsertRecords()

        /// <summary>
        /// isDelta is passed straight to the repository, which decides how a delta differs from a
        /// full update. The method returns Failed on any exception and Completed otherwise.
        /// </summary>
        private SyteFen.BLL.TaskStatusEnum ProcessProductUpdates(bool isDelta)
        {
            SyteFen.BLL.TaskStatusEnum status = SyteFen.BLL.TaskStatusEnum.Unkown;

            ReportStatus(0, "Processing NotionsMarketing Product Inventory updates.");

            try
            {
                using (VendorFeedRepository repo = new VendorFeedRepository())
                {
                    repo.PerformNotionsPriceAvailUpdates(this.CurrentTaskRunDate, isDelta);
                }

                status = SyteFen.BLL.TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing ProcessProductUpdates: " + ex.Message + "<br />" + ex.GetBaseException().ToString());
                status = SyteFen.BLL.TaskStatusEnum.Failed;
            }

            return status;
        } //End ProcessProductUpdates()

    } // End Class
}

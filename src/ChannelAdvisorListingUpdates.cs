/*
 * Builds a tab-delimited ChannelAdvisor listing export for product listings changed since the last
 * file date, and then uploads it by FTP or reports it by email. DoWork drives the run:
 * SetProperties loads sales channel ids and status reason ids, CreateListingsExportData builds
 * eBay inventory listings and assigns their classifications, GetProductListingUpdates fetches the
 * changed listings, CreateExportFile writes the header, and CreateChannelAdvisorListings writes
 * one row per listing. While writing rows it also activates or inactivates each listing's eBay and
 * Target sales channel records. The steps share the fileExport, CurrentTaskRunDate and
 * TaskLastRunFileDate state, and the finally block in DoWork settles the task status and the run
 * dates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using SyteFen.BLL;
using Calvino.EnterpriseLibrary;
using Email = Calvino.EnterpriseLibrary.Email;
using VaultDataLayer.Repositories;
using VaultDbModel;
using Calvino.IntegrationLibrary.Ftp;
using Calvino.IntegrationLibrary.ChannelAdvisor;
using SyteFen.ChannelAdvisorApi;
using System.Xml.Serialization;
using Calvino.ProductLibrary;
using Calvino.EnterpriseLibrary.Xml;

namespace SyteFen
{
    /// <summary>
    /// Worker for one export task. Its fields hold per-run state that DoWork fills in SetProperties
    /// and at the start of the run, and the row-writing helpers read that state later.
    /// </summary>
    public class ChannelAdvisorListingUpdates : BaseWorker
    {
        #region properties
        /// <summary>
        /// Sales channel ids read from the task parameters by SetProperties. A missing parameter
        /// yields 0, because Convert.ToInt32 returns 0 for null.
        /// </summary>
        int WalmartSalesChannelId;
        int EbaySalesChannelId;
        int TargetSalesChannelId;
        /// <summary>
        /// Timestamp taken once per run. It names the export file, is passed to the eBay inventory
        /// build, and becomes TaskLastRunDate and, on success, TaskLastRunFileDate.
        /// </summary>
        DateTime CurrentTaskRunDate;
        /// <summary>
        /// Status reason id found by description in SetProperties. It is written when an eBay or
        /// Target record is inactivated for missing details, and it is matched when deciding
        /// whether such a record may be reactivated.
        /// </summary>
        int? unableToPopulateListingDetailsReasonId;
        /// <summary>
        /// Status reason id written when a Target record is inactivated with the
        /// "RestrictedByTarget" failure reason.
        /// </summary>
        int? marketplaceRestrictionId;
        /// <summary>
        /// Owns the export file for this run. It is created in DoWork before any file work and set
        /// to null in the finally block; the status and file-date bookkeeping checks it for null.
        /// </summary>
        FileExport fileExport;
        #endregion

        #region constructors
        public ChannelAdvisorListingUpdates()
        {
        }

        public ChannelAdvisorListingUpdates(int exportTaskId, string exportDescription, bool zeroQty)
        {
        }
        #endregion

        #region BaseWorker overrides
        /// <summary>
        /// Builds the ChannelAdvisor listing export file for the updated listings
        /// and writes it to the FTP server or sends a completion email
        /// </summary>
        public override void DoWork()
        {
            List<ProductListing> productListingUpdates = new List<ProductListing>();
            List<ChannelAdvisorListing> channelAdvisorListings = new List<ChannelAdvisorListing>();
            try
            {
                // Runs first because the sales channel ids and reason ids it sets are read by
                // every later step. If the reason lookup fails, the status becomes Failed but the
                // run still continues.
                SetProperties();
                CurrentTaskRunDate = DateTime.Now;
                // The FileExport is built from the task name, run date and parameters with a
                // ".txt" extension. CreateExportFile, WriteRecordToExportFile and the FTP step all
                // write through this one instance.
                fileExport = new FileExport(this.TaskName, this.CurrentTaskRunDate, false, this.TaskParams, ".txt");

                ReportStatus(0, "Processing " + this.TaskName);

                //determine the data to write
                switch (this.TaskName)
                {
                    // Only this task name produces an export. Every other name falls to the
                    // default branch and is marked Failed.
                    case "ChannelAdvisorListingAllUpdates":
                        // The eBay inventory build must succeed before any listing is read. On
                        // failure CreateEbayInventoryFile has already set Failed, so nothing else
                        // in this case runs.
                        if (CreateListingsExportData())
                        {
                            // GetProductListingUpdates sorts ascending by ProductListingId, and
                            // this reorders the result descending. For ids 5, 9 and 7, rows are
                            // written as 9, 7, 5.
                            productListingUpdates = GetProductListingUpdates("All").OrderByDescending(p => p.ProductListingId).ToList();
                            // With no updates, no file is created. The finally block still marks
                            // the task Completed and advances TaskLastRunFileDate, because
                            // fileExport is not null.
                            if (productListingUpdates.Any())
                            {
                                // Archives any existing files and writes the header row. Data rows
                                // are only appended after this succeeds.
                                if (CreateExportFile())
                                {
                                    // Returns false only when an exception escapes the whole loop.
                                    // Failures on single rows are added as task errors and do not
                                    // reach this branch.
                                    if (CreateChannelAdvisorListings(productListingUpdates))
                                    {
                                        // An FTP task uploads the file and then archives it. A
                                        // non-FTP task leaves the file in place and only sends a
                                        // completion email.
                                        if (this.TaskIsFtp)
                                        {
                                            ReportStatus(0, "Writing file to FTP Server");
                                            if (fileExport.WriteFileToFtpServer())
                                            {
                                                ReportStatus(0, "Archiving file");
                                                // A failed archive adds an error but leaves the
                                                // status unset, so the finally block makes the run
                                                // CompletedWithErrors rather than Failed.
                                                if (!fileExport.ArchiveFile())
                                                    this.AddError("Failed to archive file " + fileExport.ExportFileNameAndExtension);
                                            }
                                            else
                                            {
                                                // A failed upload records the FTP error text, emails
                                                // it, and marks the task Failed. This stops
                                                // TaskLastRunFileDate from advancing, so the same
                                                // changes are picked up again on the next run.
                                                this.AddError("Failed to Write File to Server: " + fileExport.WriteFileToFtpServerError);
                                                SendWriteToFtpFailedEmail(fileExport.ExportFileNameAndExtension, fileExport.WriteFileToFtpServerError);
                                                this.TaskStatus = TaskStatusEnum.Failed;
                                            }
                                        }
                                        else
                                        {
                                            // Non-FTP path: only the file name is reported, and
                                            // the status is left for the finally block to settle.
                                            SendExportCompletedEmail(fileExport.ExportFileNameAndExtension);
                                        }
                                    }
                                    else
                                    {
                                        // Row creation aborted as a whole. Failed keeps the file
                                        // date where it was.
                                        this.SendExportFailedEmail("An error occured while trying to add listings to export file.  Please contact your system administrator.");
                                        this.TaskStatus = TaskStatusEnum.Failed;
                                    }
                                }
                                else
                                {
                                    this.SendExportFailedEmail("An error occured while trying to create export file.  Please contact your system administrator.");
                                    this.TaskStatus = TaskStatusEnum.Failed;
                                }
                            }
                        }
                        break;
                    // Unknown task names do no work. Failed still lets the finally block stamp
                    // TaskLastRunDate.
                    default:
                        this.TaskStatus = TaskStatusEnum.Failed;
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception that escapes the steps above ends the run as Failed, adds a task
                // error, and sends a short alert email.
                this.AddError("An error occured while DoWork.<br />Error: " + ex.Message);
                this.TaskStatus = TaskStatusEnum.Failed;
                Calvino.EnterpriseLibrary.Email.SendEmail("export.alerts@company.example", null, General.ProcessorEmailAddress, "ChannelAdvisor Export Error", "ChannelAdvisor Export failed");
            }
            finally
            {
                // Every error gathered by AddError during the run is sent in one HTML error email
                // as a bulleted list.
                if (this.TaskErrors.Any())
                {
                    StringBuilder emailMsg = new StringBuilder();
                    emailMsg.Append("Errors while performing " + this.TaskName + "<br />");
                    emailMsg.Append("<ul>");
                    foreach (string err in this.TaskErrors)
                    {
                        emailMsg.Append("<li>" + err + "</li>");
                    }
                    emailMsg.Append("</ul>");
                    Email.SendErrorEmail(General.ProcessorName, this.TaskName, emailMsg.ToString());
                    // The status is only upgraded from its unset value. Errors give
                    // CompletedWithErrors, no errors give Completed, and an explicit Failed is
                    // never overwritten.
                    if (this.TaskStatus == TaskStatusEnum.Unkown)
                        this.TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
                else if (this.TaskStatus == TaskStatusEnum.Unkown)
                {
                    this.TaskStatus = TaskStatusEnum.Completed;
                }
                // The file date and file name advance only on a non-failed run. The next run's
                // GetProductListingUpdates uses TaskLastRunFileDate as its lower bound.
                if (this.TaskStatus != TaskStatusEnum.Failed && fileExport != null)
                {
                    TaskLastRunFileDate = CurrentTaskRunDate;
                    LastFileName = fileExport.ExportFileNameAndExtension;
                }
                // TaskLastRunDate is recorded on every run, including failed ones.
                TaskLastRunDate = CurrentTaskRunDate;
                productListingUpdates = null;
                fileExport = null;
            }
        }

        #endregion

        #region methods
        /// <summary>
        /// Write Channel Advisor listing records to the export file
        /// </summary>
        /// <param name="productListings"></param>
        /// <returns></returns>
        private bool CreateChannelAdvisorListings(List<ProductListing> productListings)
        {
            // Writes one row per listing, adjusts the listing's Target and eBay sales channel
            // records along the way, and returns true unless the loop itself throws.
            this.ReportStatus(0, "Creating ChannelAdvisor Listing Records for " + productListings.Count().ToString() + " updates");
            try
            {
                int j = 0;
                int newListings = 0;
                // Progress interval: 2,500 listings report at 500, 1,000 and so on up to 2,500,
                // while 800 listings report every 100.
                int reportCount = productListings.Count() > 1000 ? 500 : 100;

                foreach (var prod in productListings)
                {
                    j++;

                    if (j % reportCount == 0)
                    {
                        this.ReportStatus(0, j.ToString() + " Product Listings processed");
                    }

                    // Each listing has its own try, so a failure adds an error naming the
                    // ProductListingId and the loop moves on.
                    try
                    {
                        // A full NewListing is built when the listing itself, or any of its
                        // ChannelAdvisor sales channels, was modified after the last file date;
                        // otherwise only price and quantity are sent. If TaskLastRunFileDate is
                        // null, both lifted comparisons are false and PriceQuantity is chosen.
                        ChannelAdvisorListing caListing = null;

                        //prod is new, so create NewListing
                        if (prod.ModifyDate > this.TaskLastRunFileDate || prod.ProductListingSalesChannels.Where(pls => pls.SalesChannel.ChannelAdvisor && pls.ProductModifyDate > this.TaskLastRunFileDate).Any())
                        {
                            caListing = new ChannelAdvisorListing(prod, ProductListingTypeEnum.ChannelAdvisorNewListing);
                            newListings++;
                        }
                        else
                        {
                            caListing = new ChannelAdvisorListing(prod, ProductListingTypeEnum.ChannelAdvisorPriceQuantity);
                        }
                        // A Target failure reason is acted on only when Target details could not
                        // be initialized and a reason string was given. The return value of the
                        // inactivation is not used here.
                        if (!caListing.TargetDetailsInitialized && !string.IsNullOrEmpty(caListing.TargetInitializedFailureReason))
                        {
                            this.InactivateTargetProductListingSalesChannelRecord(prod, caListing.TargetInitializedFailureReason);
                        }
                        // Successful Target initialization may reactivate a Target record that had
                        // been inactivated for missing details.
                        if (caListing.TargetDetailsInitialized)
                        {
                            this.ActivateTargetProductListingSalesChannelRecord(prod);
                        }

                        //if successfully intialized, write it
                        if (caListing.Initialized)
                        {
                            // Before the row is written, an eBay record inactivated earlier for
                            // missing details is reactivated.
                            ActivateProductListingSalesChannelRecord(prod);
                            // A failed write only adds an error, so later listings are still
                            // written and the method still returns true.
                            if (!this.WriteRecordToExportFile(caListing))
                            {
                                this.AddError("An error occured while trying to write ProductListing " + prod.ProductListingId.ToString());
                            }
                        }
                        else
                        {
                            //not successfully intialized, may have information required to make PriceQuantity
                            if (!InactivateProductListingSalesChannelRecord(prod))
                            {
                                //prod updated date must be more recent than the product listing salechannel update date
                                caListing = new ChannelAdvisorListing(prod, ProductListingTypeEnum.ChannelAdvisorPriceQuantity);

                                //write the pq row
                                if (caListing.Initialized)
                                {
                                    // Reached when the eBay record was not inactivated: it is
                                    // already inactive, was modified on a later day than it was
                                    // created, or the lookup threw. A price-and-quantity row is
                                    // rebuilt and written in place of the full listing.
                                    if (!this.WriteRecordToExportFile(caListing))
                                    {
                                        this.AddError("An error occured while trying to write ProductListing " + prod.ProductListingId.ToString());
                                    }
                                }
                                else
                                {
                                    // Neither the full listing nor the price-and-quantity fallback
                                    // could be built, so nothing is written for this listing.
                                    this.AddError("An error occured while attempting to create Price & Quantity Only.  Please address.");
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        this.AddError("An error occured while trying to create Channel Advisor Listing for ProductListingId " + prod.ProductListingId.ToString() + ".<br />Error: " + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only an exception outside the per-listing try reaches here, such as one from
                // counting a null list.
                this.AddError("An error occured while Creating Channel Advisor Listings.<br />Error: " + ex.Message);
                return false;
            }
            // True even when some rows failed. Those failures are visible only through TaskErrors.
            return true;
        }

        private void ActivateProductListingSalesChannelRecord(ProductListing prod)
        {
            try
            {
                // The channel is matched by name, ignoring case. SingleOrDefault throws if two
                // records match, and the catch below turns that into a task error.
                ProductListingSalesChannel ebaySc = prod.ProductListingSalesChannels.Where(sc => sc.SalesChannel.Name.ToUpper() == "EBAY").SingleOrDefault();
                if (ebaySc != null && !ebaySc.Active)
                {
                    // Only a record that is inactive for the "Unable to populate Listing details"
                    // reason is reactivated. Records inactivated for any other reason stay
                    // inactive.
                    if (ebaySc.ProductListingStatusReasonId == this.unableToPopulateListingDetailsReasonId)
                    {
                        using (ProductListingSalesChannelRepository rep = new ProductListingSalesChannelRepository())
                        {
                            // Reactivates the record and clears its status reason by passing a
                            // null reason id.
                            rep.UpdateStatus(ebaySc.ProductListingSalesChannelId, true, null, General.ProcessorUserId);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.AddError("An error occured while trying to activate eBay sales channel for ProductListingId " + prod.ProductListingId.ToString() + ".<br />Error: " + ex.Message);
            }
        }

        private void ActivateTargetProductListingSalesChannelRecord(ProductListing prod)
        {
            try
            {
                // Same rule as the eBay version, applied to the record whose channel name is
                // "TARGET" in any case.
                ProductListingSalesChannel targetSc = prod.ProductListingSalesChannels.Where(sc => sc.SalesChannel.Name.ToUpper() == "TARGET").SingleOrDefault();
                if (targetSc != null && !targetSc.Active)
                {
                    if (targetSc.ProductListingStatusReasonId == this.unableToPopulateListingDetailsReasonId)
                    {
                        using (ProductListingSalesChannelRepository rep = new ProductListingSalesChannelRepository())
                        {
                            // Sets the Target record active with a null reason.
                            rep.UpdateStatus(targetSc.ProductListingSalesChannelId, true, null, General.ProcessorUserId);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.AddError("An error occured while trying to activate Target sales channel for ProductListingId " + prod.ProductListingId.ToString() + ".<br />Error: " + ex.Message);
            }
        }

        private bool InactivateTargetProductListingSalesChannelRecord(ProductListing prod, string failureReason)
        {
            // Returns true when there is no Target record, or when an active record created and
            // modified on the same day was handled. It returns false for an inactive record, an
            // older modification, or an exception.
            bool rtn = false, inactivate = false;
            try
            {
                // More than one Target record makes SingleOrDefault throw, which ends in the catch
                // and a false result.
                ProductListingSalesChannel targetSc = prod.ProductListingSalesChannels.Where(sc => sc.SalesChannel.Name.ToUpper() == "TARGET").SingleOrDefault();

                //is there a sales channel for Target
                if (targetSc == null)
                {
                    // With no Target record there is nothing to change, and the method still
                    // reports true.
                    inactivate = true;
                }
                //is the sales channel record active
                else if (targetSc != null && targetSc.Active)
                {
                    //did we set it to active
                    if (targetSc.CreateDate.ToShortDateString() == targetSc.ModifyDate.ToShortDateString())
                    {
                        //is it active because we do not have the information
                        switch (failureReason)
                        {
                            // Reached only for an active record whose create and modify dates
                            // format to the same short date string. For example, 10:00 and 17:00
                            // on one day match, while 23:00 and 01:00 the next day do not.
                            case "UnableToPopulateDetails":
                                using (ProductListingSalesChannelRepository rep = new ProductListingSalesChannelRepository())
                                {
                                    rep.UpdateStatus(targetSc.ProductListingSalesChannelId, false, this.unableToPopulateListingDetailsReasonId, General.ProcessorUserId);
                                }
                                break;
                            case "RestrictedByTarget":
                                using (ProductListingSalesChannelRepository rep = new ProductListingSalesChannelRepository())
                                {
                                    // A marketplace restriction inactivates the record with the
                                    // marketplace-removed reason instead of the missing-details
                                    // reason.
                                    rep.UpdateStatus(targetSc.ProductListingSalesChannelId, false, this.marketplaceRestrictionId, General.ProcessorUserId);
                                }
                                break;
                        }
                        // Set for any failure reason in this branch. Unrecognised reasons change
                        // no record but still count as handled.
                        inactivate = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception leaves the handled flag false, so the method returns false after
                // adding the error.
                this.AddError("An error occured while trying to inactivate Target sales channel for ProductListingId " + prod.ProductListingId.ToString() + ".<br />Error: " + ex.Message);
            }
            finally
            {
                //inform
                if (inactivate)
                {
                    // The result equals the handled flag whether the try finished or threw.
                    rtn = true;
                }
            }
            return rtn;
        }

        private bool InactivateProductListingSalesChannelRecord(ProductListing prod)
        {
            bool rtn = false, inactivate = false;
            try
            {
                // eBay counterpart of the Target inactivation. Its result decides whether
                // CreateChannelAdvisorListings falls back to a price-and-quantity row.
                ProductListingSalesChannel ebaySc = prod.ProductListingSalesChannels.Where(sc => sc.SalesChannel.Name.ToUpper() == "EBAY").SingleOrDefault();

                //is there a sales channel for Ebay
                if (ebaySc == null)
                {
                    // No eBay record counts as handled, so no fallback row is written for the
                    // listing.
                    inactivate = true;
                }
                //is the sales channel record active
                else if (ebaySc != null && ebaySc.Active)
                {
                    //did we set it to active
                    if (ebaySc.CreateDate.ToShortDateString() == ebaySc.ModifyDate.ToShortDateString())
                    {
                        //is it active because we do not have the information
                        using (ProductListingSalesChannelRepository rep = new ProductListingSalesChannelRepository())
                        {
                            // An active record created and modified on the same calendar day is
                            // inactivated with the missing-details reason, which
                            // ActivateProductListingSalesChannelRecord later checks before
                            // reactivating it.
                            rep.UpdateStatus(ebaySc.ProductListingSalesChannelId, false, this.unableToPopulateListingDetailsReasonId, General.ProcessorUserId);
                        }
                        inactivate = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // A lookup or update failure returns false, which sends the caller down the
                // price-and-quantity path.
                this.AddError("An error occured while trying to inactivate eBay sales channel for ProductListingId " + prod.ProductListingId.ToString() + ".<br />Error: " + ex.Message);
            }
            finally
            {
                //inform
                if (inactivate)
                {
                    rtn = true;
                }
            }
            return rtn;
        }

        /// <summary>
        /// Create export file
        /// </summary>
        /// <returns></returns>
        private bool CreateExportFile()
        {
            // Runs before the try, so an exception from archiving is not caught here and reaches
            // the catch in DoWork.
            ArchiveExistingFiles(this.fileExport.ExportFilePath, this.fileExport.ArchiveFilePath);

            // Tab separates the columns. Every header is followed by one, except the last, and
            // WriteRecordToExportFile must keep the same 84 columns in the same order.
            string delimeter = "\t";
            try
            {
                StringBuilder data = null;

                //write header
                data = new StringBuilder();
                // The header order defines the column layout. Adding or moving a header needs the
                // matching change in WriteRecordToExportFile, or the values land under the wrong
                // names.
                data.Append(ChannelAdvisorListingExportFileHeader.ProductListingIdHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.ProductTitleHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.MfgNameHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.MfgPartNoHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.BrandNameHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.ModelHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.ProductLineHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.ProductTypeHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.UpcHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.GtinHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.ShipWeightHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.PrimaryImageUrlHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.WarrantyHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.ShortDescriptionHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.LongDescriptionHtmlHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.QuantityHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.LengthHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.WidthHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.HeightHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.ColorHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.GreenComplianceDetailsHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.ScreenSizeHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.AspectRatioHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.ResolutionHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.SupportedMediaTypeHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.PlatformSupportedHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.MaterialHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.CompatibilityHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.EarpieceDesignHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.EarpieceTypeHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.WirelessTechnologyHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.StorageCapacityHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.DriveTypeHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.InterfaceTypeHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.ProcessorMfgNameHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.ProcessorTypeHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.ProcessorCoreHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.ProcessorSpeedHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.StandardMemoryHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.MemoryTechnologyHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.OperatingSystemHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.DataTransferRateHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.BatteryLifeHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.BluetoothHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.MultiFunctionalHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.StyleHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.NumberOfBatteriesIncludedHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.ConnectivityTechnologyHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.EWasteRecycleRequiredHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.IsWirelessMicrophoneHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.HasAgeRestrictionHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.BaseUnitOfMeasureHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.TotalUnitsHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.PrintColorHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.LabelsHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.WalmartListingStatusHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.WalmartListPriceHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.WalmartProductTypeHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.ProductSpecificTypeHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.EbayTypeHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.FormFactorHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.ShortProductTitleHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.LargeImageUrlHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.EbayCategoryIdHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.EbayStoreCategoryHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.EbayListPriceHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.TopSellingPointsHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.WalmartSubCategoryHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.AgeRangeHeader + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.TargetPrice + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.TargetListingStatus + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.TargetItemType + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.TargetMapPrice + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.TargetLongCopy + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.TargetBulletPoint1 + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.TargetBulletPoint2 + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.TargetBulletPoint3 + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.TargetBulletPoint4 + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.TargetBulletPoint5 + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.TargetElectronicIndicator + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.TargetTaxCode + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.TargetMainImageUrl + delimeter);
                data.Append(ChannelAdvisorListingExportFileHeader.TargetQuantity + delimeter);
                // The last column has no trailing tab, matching the last field of each data row.
                data.Append(ChannelAdvisorListingExportFileHeader.TargetItemSubType);
                // A false result from CreateFile is turned into an exception, so both failure
                // kinds end in one error and a false result.
                if (!this.fileExport.CreateFile(data.ToString()))
                    throw new Exception("Unable to create " + this.fileExport.ExportFilePathAndName);
            }
            catch (Exception ex)
            {
                this.AddError("An error occured while trying to create Export File: " + ex.Message);
                return false;
            }
            return true;
        }

        private bool WriteRecordToExportFile(ChannelAdvisorListing listing)
        {
            try
            {
                string delimeter = "\t";
                StringBuilder data = new StringBuilder();
                data.Append(listing.ProductListingId.ToString() + delimeter);
                // Free-text fields such as the title and descriptions pass through
                // ToStringForTxtFile before being placed between tabs.
                data.Append(listing.ProductTitle.ToStringForTxtFile() + delimeter);
                data.Append(listing.MfgName + delimeter);
                data.Append(listing.MfgPartNo + delimeter);
                data.Append(listing.Brand + delimeter);
                data.Append(listing.Model + delimeter);
                data.Append(listing.ProductLine + delimeter);
                data.Append(listing.ProductType + delimeter);
                data.Append(listing.Upc + delimeter);
                data.Append(listing.Gtin + delimeter);
                data.Append(listing.ShipWeight.ToString() + delimeter);
                data.Append(listing.PrimaryImageUrl + delimeter);
                data.Append(listing.Warranty + delimeter);
                data.Append(listing.ShortDescription.ToStringForTxtFile() + delimeter);
                // An empty long description falls back to the product title, so this column is
                // never left empty while a title exists.
                data.Append((!string.IsNullOrEmpty(listing.LongDescriptionHtml) ? listing.LongDescriptionHtml : listing.ProductTitle).ToStringForTxtFile() + delimeter);
                data.Append(listing.Quantity.ToString() + delimeter);
                data.Append(listing.Length + delimeter);
                data.Append(listing.Width + delimeter);
                data.Append(listing.Height + delimeter);
                data.Append(listing.Color + delimeter);
                data.Append(listing.GreenComplianceDetails + delimeter);
                data.Append(listing.ScreenSize + delimeter);
                data.Append(listing.AspectRatio + delimeter);
                data.Append(listing.Resolution + delimeter);
                data.Append(listing.SupportedMediaType + delimeter);
                data.Append(listing.PlatformSupported + delimeter);
                data.Append(listing.Material + delimeter);
                data.Append(listing.Compatibility + delimeter);
                data.Append(listing.EarpieceDesign + delimeter);
                data.Append(listing.EarpieceType + delimeter);
                data.Append(listing.WirelessTechnology + delimeter);
                data.Append(listing.StorageCapacity + delimeter);
                data.Append(listing.DriveType + delimeter);
                data.Append(listing.InterfaceType + delimeter);
                data.Append(listing.ProcessorMfgName + delimeter);
                data.Append(listing.ProcessorType + delimeter);
                data.Append(listing.ProcessorCore + delimeter);
                data.Append(listing.ProcessorSpeed + delimeter);
                data.Append(listing.StandardMemory + delimeter);
                data.Append(listing.MemoryTechnology + delimeter);
                data.Append(listing.OperatingSystem + delimeter);
                data.Append(listing.DataTransferRate + delimeter);
                data.Append(listing.BatteryLife + delimeter);
                data.Append(listing.Bluetooth + delimeter);
                data.Append(listing.MultiFunctional + delimeter);
                data.Append(listing.Style + delimeter);
                data.Append(listing.NumberOfBatteriesIncluded + delimeter);
                data.Append(listing.ConnectivityTechnology + delimeter);
                // Nullable flags become "Y" or "N". A null flag concatenates as an empty string,
                // which leaves an empty column followed by its tab.
                data.Append((listing.EWasteRecycleRequired.HasValue ? (listing.EWasteRecycleRequired.Value ? "Y" : "N") : null) + delimeter);
                data.Append((listing.IsWirelessMicrophone.HasValue ? (listing.IsWirelessMicrophone.Value ? "Y" : "N") : null) + delimeter);
                data.Append((listing.HasAgeRestriction.HasValue ? (listing.HasAgeRestriction.Value ? "Y" : "N") : null) + delimeter);
                data.Append(listing.BaseUnitOfMeasure + delimeter);
                data.Append(listing.TotalUnits + delimeter);
                data.Append(listing.PrintColor + delimeter);
                data.Append(listing.Labels + delimeter);
                data.Append(listing.WalmartListingStatus + delimeter);
                // Prices use the "N2" format, which depends on the current culture. Under en-US,
                // 1234.5 becomes "1,234.50".
                data.Append(listing.WalmartPrice.ToString("N2") + delimeter);
                data.Append(listing.WalmartProductType + delimeter);
                data.Append(listing.ProductSpecificType + delimeter);
                data.Append(listing.EbayType + delimeter);
                data.Append(listing.FormFactor + delimeter);
                data.Append(listing.ShortProductTitle + delimeter);
                data.Append(listing.LargestImageUrl + delimeter);
                data.Append(listing.EbayCategoryId + delimeter);
                data.Append(listing.EbayStoreCategory + delimeter);
                data.Append(listing.EbayPrice.ToString("N2") + delimeter);
                data.Append(listing.TopSellingPoints + delimeter);
                data.Append(listing.WalmartSubCategoryName + delimeter);
                data.Append(listing.AgeRange + delimeter);
                data.Append(listing.TargetPrice + delimeter);
                data.Append(listing.TargetListingStatus + delimeter);
                data.Append(listing.TargetItemType + delimeter);
                // A missing MAP price leaves the column empty; otherwise it uses the same "N2"
                // formatting as the other prices.
                data.Append((listing.TargetMapPrice.HasValue ? listing.TargetMapPrice.Value.ToString("N2") : null) + delimeter);
                data.Append(listing.TargetLongCopy + delimeter);
                data.Append(listing.TargetBullet1 + delimeter);
                data.Append(listing.TargetBullet2 + delimeter);
                data.Append(listing.TargetBullet3 + delimeter);
                data.Append(listing.TargetBullet4 + delimeter);
                data.Append(listing.TargetBullet5 + delimeter);
                data.Append(listing.TargetElectronicIndicator + delimeter);
                data.Append(listing.TargetTaxCode + delimeter);
                data.Append(listing.TargetMainImageUrl + delimeter);
                data.Append(listing.TargetQty + delimeter);
                // The last field has no trailing tab, matching the header's last column.
                data.Append(listing.TargetItemSubType);
                // The ProductListingId goes to WriteRowToFile along with the row text. A false
                // result adds an error and returns false.
                if (!this.fileExport.WriteRowToFile(data.ToString(), listing.ProductListingId.ToString()))
                {
                    this.AddError("An error occured while writing ChannelAdvisor record to file for ProductListingId " + listing.ProductListingId.ToString());
                    return false;
                }
            }
            catch (Exception ex)
            {
                this.AddError("An error occured while writing ChannelAdvisor record to file for ProductListingId " + listing.ProductListingId.ToString() + ".<br />Error: " + ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Get entire list of channel advisor updates for any task
        /// </summary>
        /// <returns></returns>
        private List<ProductListing> GetProductListingUpdates(string type)
        {
            // Returns the listings changed since TaskLastRunFileDate, sorted ascending by id. It
            // returns null when the type matches neither case or when the query fails.
            this.ReportStatus(0, "Getting " + type + " Product Listing Updates");
            List<ProductListing> productListingUpdates = null;
            try
            {
                using (ProductListingRepository rep = new ProductListingRepository())
                {
                    switch (type)
                    {
                        case "All":
                            // "All" asks the repository for every ChannelAdvisor listing update
                            // after the last file date. Calling .Value throws if that date is
                            // null, and the catch below handles it.
                            productListingUpdates = rep.AllProductListingUpdatesForChannelAdvisor(this.TaskLastRunFileDate.Value).OrderBy(f => f.ProductListingId).ToList();
                            break;
                        case "Price":
                            // "Price" uses the repository's price-only query with the same date
                            // bound.
                            productListingUpdates = rep.AllPriceProductListingUpdatesForChannelAdvisor(this.TaskLastRunFileDate.Value).OrderBy(f => f.ProductListingId).ToList();
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure adds a task error and also sends its own error email with the base
                // exception. It sets Failed and returns null.
                this.AddError("An error occured while retrieving " + type + " Product Listing Updates.<br />Error: " + ex.Message + ". Base Exception: " + ex.GetBaseException().ToString());
                Email.SendErrorEmail(ex, "MarketplaceProcessor", "ChannelAdvisorGetProductListingUpdates", "An error occured while retrieving " + type + " Product Listing Updates.<br />Error: " + ex.Message + ". Base Exception: " + ex.GetBaseException().ToString());
                this.TaskStatus = TaskStatusEnum.Failed;
            }
            return productListingUpdates;
        }

        /// <summary>
        /// Create Listings export data
        /// </summary>
        private bool CreateListingsExportData()
        {
            ReportStatus(0, "Create Listings Export Data");

            // Listing export data currently consists of the eBay inventory build alone. Its
            // success decides whether DoWork reads any updates.
            return this.CreateEbayInventoryFile();
        }

        #region create inventory files
        private bool CreateEbayInventoryFile()
        {
            // Returns false only when the repository build throws. Classification problems are
            // recorded as errors by AssignEbayMarketplaceClassifications and do not affect the
            // result.
            bool rtn = true;
            bool getAllClassifications = false;
            ReportStatus(0, "Creating eBay Inventory File");
            try
            {
                using (SalesChannelRespository rep = new SalesChannelRespository())
                {
                    // Builds the eBay inventory listings for this task and eBay channel, stamped
                    // with the run date. getAllClassifications is false here.
                    rep.CreateEbayInventoryListings(this.TaskId, this.EbaySalesChannelId, getAllClassifications, this.CurrentTaskRunDate, General.ProcessorUserId);
                }
                // Runs after the inventory build so that newly created listings without a
                // classification are included.
                AssignEbayMarketplaceClassifications();
            }
            catch (Exception ex)
            {
                // A failed build marks the whole task Failed, and DoWork then writes no file.
                this.AddError("An error occured while trying to CreateEbayInventoryFile.<br />Error: " + ex.Message);
                rtn = false;
                TaskStatus = TaskStatusEnum.Failed;
            }

            return rtn;
        }

        private bool CreateTargetInventoryFile()
        {
            bool rtn = true;
            bool getAllClassifications = false;
            this.ReportStatus(0, "Creating Target Inventory File");
            try
            {
                using (SalesChannelRespository rep = new SalesChannelRespository())
                {
                    rep.CreateTargetInventoryListings(this.TaskId, this.TargetSalesChannelId, getAllClassifications, CurrentTaskRunDate, General.ProcessorUserId);
                }
                AssignTargetMarketplaceClassifications();
            }
            catch (Exception ex)
            {
                this.AddError("An error occured while trying to CreateTargetInventoryFile.<br />Error: " + ex.Message);
                rtn = false;
                TaskStatus = TaskStatusEnum.Failed;
            }

            return rtn;
        }
        #endregion

        #region IC Classifications
        private void AssignEbayMarketplaceClassifications()
        {
            this.ReportStatus(0, "Assigning Ebay Categories");
            List<ProductListingSalesChannel> categoryListings = null;
            var classSvc = new ThirdPartyMarketplaceProductService(General.ProcessorUserId);
            try
            {
                using (ProductListingSalesChannelRepository rep = new ProductListingSalesChannelRepository())
                {
                    // Loads the eBay sales channel rows with no marketplace classification, then
                    // closes the repository before the slow per-row calls.
                    categoryListings = rep.FindUndefinedMarketplaceClassificationListingsBySalesChannelId(this.EbaySalesChannelId).ToList();
                }
                // Progress is reported every 100 rows, as at 100 and 200 for 250 rows.
                this.ReportStatus(0, "Assigning Ebay categories for " + categoryListings.Count().ToString() + " listings");
                int i = 0;
                foreach (var q in categoryListings)
                {
                    try
                    {
                        i++;
                        if (i % 100 == 0)
                        {
                            this.ReportStatus(0, i.ToString() + " records processed");
                        }
                        string demStmt = null;
                        // MarketplaceId.Value and SourceProductId.Value throw on null. The per-row
                        // catch records such a row by its ProductListingSalesChannelId and moves
                        // on.
                        var cat = classSvc.GetEbayMarketplaceClassification(q.ProductListingId, q.SalesChannel.MarketplaceId.Value, q.ProductListing.ProductParentId,
                                            q.ProductListing.EtilizeProductId, q.ProductListing.EtilizeCategoryId, q.SourceProductId.Value, ref demStmt);

                        // A null classification leaves the row unclassified, so it is picked up
                        // again by the next run's query.
                        if (cat != null)
                        {
                            try
                            {
                                using (ProductListingSalesChannelRepository rep = new ProductListingSalesChannelRepository())
                                {
                                    // Each update opens its own repository, so one failed save
                                    // affects only that row.
                                    rep.UpdateMarketplaceClassification(q.ProductListingId, q.SalesChannelId, cat.ClassificationCode, cat.MarketplaceProductClassificationId, General.ProcessorUserId);
                                }
                            }
                            catch (Exception)
                            {
                                // The exception text is not included here; only the
                                // ProductListingId is recorded.
                                this.AddError("An error occured attempting to update MarketplaceClassification for ProductListingId " + q.ProductListingId.ToString());
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        this.AddError("An error occured while traying to AssignEbayCategoryId for ProductListingSalesChannelId " + q.ProductListingSalesChannelId.ToString() + ".  Error: " + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only a failure loading the row list reaches here. No classification is assigned
                // in that case.
                this.AddError("An error occured while traying to AssignEbayCategoryId.  Error: " + ex.Message);
            }
            finally
            {
                classSvc = null;
                categoryListings = null;
            }
        }

        private void AssignTargetMarketplaceClassifications()
        {
            this.ReportStatus(0, "Assigning Target Categories");
            List<ProductListingSalesChannel> categoryListings = null;
            ThirdPartyMarketplaceProductService classSvc = new ThirdPartyMarketplaceProductService(General.ProcessorUserId);
            try
            {
                using (ProductListingSalesChannelRepository rep = new ProductListingSalesChannelRepository())
                {
                    categoryListings = rep.FindUndefinedMarketplaceClassificationListingsBySalesChannelId(TargetSalesChannelId).ToList();
                }
                ReportStatus(0, "Assigning Target item types for " + categoryListings.Count().ToString() + " listings");
                int i = 0;
                foreach (var q in categoryListings)
                {
                    try
                    {
                        i++;
                        if (i % 100 == 0)
                        {
                            this.ReportStatus(0, i.ToString() + " records processed");
                        }
                        string demStmt = null;
                        var cat = classSvc.GetTargetMarketplaceClassification(q.ProductListingId, q.SalesChannel.MarketplaceId.Value,
                                                        q.ProductListing.ProductParentId, q.ProductListing.EtilizeProductId, q.ProductListing.EtilizeCategoryId,
                                                         q.SourceProductId, ref demStmt);

                        if (cat != null)
                        {
                            try
                            {
                                using (ProductListingSalesChannelRepository rep = new ProductListingSalesChannelRepository())
                                {
                                    rep.UpdateMarketplaceClassification(q.ProductListingId, q.SalesChannelId, cat.ClassificationCode, cat.MarketplaceProductClassificationId, General.ProcessorUserId);
                                }
                            }
                            catch (Exception)
                            {
                                this.AddError("An error occured attempting to update MarketplaceClassification for ProductListingId " + q.ProductListingId.ToString());
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        this.AddError("An error occured while traying to AssignTargetCategoryId for ProductListingSalesChannelId " + q.ProductListingSalesChannelId.ToString() + ".  Error: " + ex.Message);
                    }
                }

            }
            catch (Exception ex)
            {
                this.AddError("An error occured while traying to AssignTargetCategoryId.  Error: " + ex.Message);
            }
            finally
            {
                classSvc = null;
                categoryListings = null;
            }
        }
        #endregion

        #region Set Properties
        private void SetProperties()
        {
            // Each id comes from the first task parameter with that exact key. A parameter that is
            // missing or null gives 0, while non-numeric text throws before the try below.
            this.WalmartSalesChannelId = Convert.ToInt32(this.TaskParams.FirstOrDefault(p => p.Key.Equals("WalmartSalesChannelId")).Value);
            this.EbaySalesChannelId = Convert.ToInt32(this.TaskParams.FirstOrDefault(p => p.Key.Equals("EbaySalesChannelId")).Value);
            this.TargetSalesChannelId = Convert.ToInt32(this.TaskParams.FirstOrDefault(p => p.Key.Equals("TargetSalesChannelId")).Value);
            try
            {
                using (ProductListingRepository rep = new ProductListingRepository())
                {
                    // The reason ids are matched by exact description text. If a description is
                    // missing, or occurs twice, the lookup throws, the catch adds an error, and
                    // the task is marked Failed.
                    this.unableToPopulateListingDetailsReasonId = rep.AllProductListingStatusReasons.Where(s => s.Description == "Unable to populate Listing details").SingleOrDefault().ProductListingStatusReasonId;
                    this.marketplaceRestrictionId = rep.AllProductListingStatusReasons.Where(s => s.Description == "Excluded – Marketplace Removed Listing").SingleOrDefault().ProductListingStatusReasonId;
                }
            }
            catch (Exception ex)
            {
                // After this failure, DoWork still continues its run with a Failed status.
                this.AddError("An error occured while trying to get the listing status reasons.<br />Error: " + ex.Message);
                this.TaskStatus = TaskStatusEnum.Failed;
            }
        }
        #endregion
        #endregion
    }
}

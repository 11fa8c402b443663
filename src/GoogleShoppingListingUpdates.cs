/*
 * Builds a tab-delimited Google Shopping feed text file from the active product listings of one
 * configured shopping feed. DoWork reads the feed id from the task parameters, archives earlier
 * exports, loads the listings ordered by id, writes a header row, and then writes one row per
 * listing. Helpers never throw: each records problems through AddError and returns false or null,
 * and DoWork's finally block turns the collected errors into an HTML error email and a final task
 * status. Header columns and row fields are written in the same order, so the two methods must be
 * changed together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;

using VaultDbModel;
using VaultDataLayer;
using VaultDataLayer.Repositories;

using Calvino.EnterpriseLibrary;
using Email = Calvino.EnterpriseLibrary.Email;

using Calvino.IntegrationLibrary.Google;

using Calvino.OrderLibrary;

using Calvino.ProductLibrary;

using SyteFen.BLL;

namespace SyteFen
{
    public class GoogleShoppingListingUpdates : BaseWorker
    {
        /// <summary>
        /// Taken once per run so that the export file and both last-run dates share the same
        /// timestamp.
        /// </summary>
        DateTime CurrentTaskRunDate;

        /// <summary>
        /// Set by PopulateProperties. It stays 0 when the ShoppingFeedId parameter is missing or
        /// cannot be parsed.
        /// </summary>
        int shoppingFeedId = 0;

        public GoogleShoppingListingUpdates()
            : base()
        {
            
        }

        /// <summary>
        /// Runs the whole export: setup, retrieval, header, rows, and then status and error
        /// reporting in finally.
        /// </summary>
        public override void DoWork()
        {
            ReportStatus(0, "Processing " + TaskName);

            // Only records an error on a bad parameter, so the run carries on with whatever feed
            // id is left.
            PopulateProperties();

            List<ProductListingShoppingFeed> shoppingListings = new List<ProductListingShoppingFeed>();

            try
            {
                CurrentTaskRunDate = DateTime.Now;

                // A task that has never run gets a fixed start date, so TaskLastRunDate always has
                // a value from here on.
                if (!TaskLastRunDate.HasValue)
                    TaskLastRunDate = new DateTime(2014, 11, 1);

                string fileName = TaskParams.FirstOrDefault(p => p.Key.Equals("ExportFileName")).Value;
                string filePath = TaskParams.FirstOrDefault(p => p.Key.Equals("ExportFilePath")).Value;
                
                // FileExport takes the task name, the run timestamp, the folder, the base name and
                // a ".txt" extension.
                FileExport productListingsExport = new FileExport(TaskName, CurrentTaskRunDate, filePath, fileName, ".txt");
                // Existing files are archived before the new export is created. The archive folder
                // is made by plain string concatenation, so "exports/" becomes "exports/Archive";
                // the parameter needs its trailing separator.
                ArchiveExistingFiles(filePath, filePath + "Archive");

                // Returns null rather than an empty list when retrieval fails, and then sets the
                // task status to Failed.
                shoppingListings = GetProductShoppingFeedListings();

                // When there are no listings, no file is created and no failure email is sent.
                if (shoppingListings.Any())
                {
                    if (CreateExportFile(productListingsExport))
                    {
                        if (CreateGoogleListings(productListingsExport, shoppingListings))
                        {
                            ReportStatus(0, "The following file has been created and is ready to upload: " + productListingsExport.ExportFileNameAndExtension);
                        }
                        else
                            SendExportFailedEmail("An error occured while trying to add listings to export file.  Please contact your system administrator.");
                    }
                    else
                        SendExportFailedEmail("An error occured while trying to create export file.  Please contact your system administrator.");

                }
            }
            catch (Exception ex)
            {
                AddError("An error occured while DoWork.<br />" + 
                    "Error: " + ex.Message);
            }
            finally
            {
                // Errors from every step end up in TaskErrors and are sent as one email containing
                // an HTML bullet list.
                if (TaskErrors.Any())
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("Errors while performing " + TaskName + "<br />");
                    sb.Append("<ul>");

                    foreach (string e in TaskErrors)
                        sb.Append("<li>" + e + "</li>");

                    sb.Append("</ul>");

                    Email.SendErrorEmail(General.ProcessorName, TaskName, sb.ToString());

                    // A status already set explicitly, such as Failed, is kept. Only the initial
                    // Unkown status is resolved here.
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
                else
                {
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.Completed;
                }

                // The file date moves forward only on runs that did not fail. The plain run date
                // below moves forward on every run.
                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    TaskLastRunFileDate = CurrentTaskRunDate;
                }

                TaskLastRunDate = CurrentTaskRunDate;

                shoppingListings = null;
            }
        }

        #region Helper Methods
        /// <summary>
        /// Converts each listing to a GoogleShoppingFeedListing and appends it as a row. A bad
        /// record is logged and skipped, so this returns true even when some rows failed. It
        /// returns false only when the loop itself throws.
        /// </summary>
        private bool CreateGoogleListings(FileExport listingsExport, List<ProductListingShoppingFeed> shoppingListings)
        {
            ReportStatus(0, "Creating Google Shopping Feed Listing Records for " + shoppingListings.Count().ToString() + " updates");

            try
            {
                int cnt = 0;
                // Sets how often progress is reported. For 2500 listings it reports every 500 rows
                // (500, 1000, … 2500); for 300 listings it reports every 100 rows (100, 200, 300).
                int batchCnt = (shoppingListings.Count() > 1000) ? 500 : 100;

                foreach (ProductListingShoppingFeed shoppingListing in shoppingListings)
                {
                    cnt++;
                    if (cnt % batchCnt == 0)
                        ReportStatus(0, cnt + " Shopping Listings processed");

                    try
                    {
                        GoogleShoppingFeedListing GoogleListing = new GoogleShoppingFeedListing(shoppingListing);
                        // A listing whose conversion did not initialize is reported and left out
                        // of the file instead of being written with missing values.
                        if (GoogleListing.Initialized)
                        {
                            if (!WriteRecordToExportFile(listingsExport, GoogleListing))
                                AddError("An error occured while trying to write ProductListingShoppingFeedId " + shoppingListing.ProductListingShoppingFeedId);
                        }
                        else
                            AddError("An error occured while trying to initialize Google Listing for ProductListingShoppingFeedId " + shoppingListing.ProductListingShoppingFeedId);
                    }
                    catch (Exception ex)
                    {
                        AddError("An error occured while trying to create Google Listing Listing for ProductListingShoppingFeedId " +
                            shoppingListing.ProductListingShoppingFeedId +
                            ".<br />" +
                            "Error: " + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                AddError("An error occured while Creating Google Listings.<br />Error: " + ex.Message);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes one row of 26 tab-separated fields, passed through ToStringForTxtFile, and ends
        /// it with a line break. The field order must match the header columns in CreateExportFile.
        /// </summary>
        private bool WriteRecordToExportFile(FileExport fileExport, GoogleShoppingFeedListing listing)
        {
            try
            {
                string delimiter = "\t";
                StringBuilder sb = new StringBuilder();

                sb.Append(listing.ProductListingId.ToString().ToStringForTxtFile() + delimiter);
                sb.Append(listing.ProductTitle.ToStringForTxtFile() + delimiter);
                sb.Append(listing.Description.ToStringForTxtFile() + delimiter);
                sb.Append(listing.GoogleProductCategory.ToStringForTxtFile() + delimiter);
                sb.Append(listing.GoogleProductType.ToStringForTxtFile() + delimiter); 
                sb.Append(listing.Link.ToStringForTxtFile() + delimiter); 
                sb.Append(listing.ImageLink.ToStringForTxtFile() + delimiter); 
                sb.Append(listing.Condition.ToStringForTxtFile() + delimiter); 
                sb.Append(listing.Availability.ToStringForTxtFile() + delimiter);
                sb.Append(listing.Price.ToStringForTxtFile() + delimiter); 
                sb.Append(listing.SalePrice.ToStringForTxtFile() + delimiter); 
                sb.Append(listing.Brand.ToStringForTxtFile() + delimiter); 
                sb.Append(listing.Gtin.ToStringForTxtFile() + delimiter); 
                sb.Append(listing.MfgPartNo.ToStringForTxtFile() + delimiter); 
                sb.Append(listing.ShippingWeight.ToStringForTxtFile() + delimiter); 
                sb.Append(listing.ShippingLabel.ToStringForTxtFile() + delimiter); 
                sb.Append(listing.AdwordsGrouping.ToStringForTxtFile() + delimiter); 
                sb.Append(listing.AdwordsLabels.ToStringForTxtFile() + delimiter); 
                sb.Append(listing.AdwordsRedirect.ToStringForTxtFile() + delimiter); 
                sb.Append(listing.CustomLabel0.ToStringForTxtFile() + delimiter); 
                sb.Append(listing.CustomLabel1.ToStringForTxtFile() + delimiter); 
                sb.Append(listing.CustomLabel2.ToStringForTxtFile() + delimiter); 
                sb.Append(listing.CustomLabel3.ToStringForTxtFile() + delimiter); 
                sb.Append(listing.CustomLabel4.ToStringForTxtFile() + delimiter); 
                sb.Append(listing.ExcludedDestination.ToStringForTxtFile() + delimiter); 
                // The last field has no trailing delimiter, so each row has 25 tabs.
                sb.Append(listing.ExpirationDate.ToStringForTxtFile());
                
                sb.AppendLine();

                // The listing id is also handed to WriteRowToFile along with the row text. A false
                // result is recorded as an error and returned to the caller.
                if (!fileExport.WriteRowToFile(sb.ToString(), listing.ProductListingId.ToString()))
                {
                    AddError("An error occured while writing 3DCart record to file for ProductListingId " + listing.ProductListingId);
                    return false;
                }
            }
            catch (Exception ex)
            {
                AddError("An error occured while writing Google Listing record to file for ProductListingId " + 
                    listing.ProductListingId + 
                    ".<br />Error: " + 
                    ex.Message);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Creates the export file with its header row. The 26 columns are in the same order as the
        /// fields written by WriteRecordToExportFile.
        /// </summary>
        private bool CreateExportFile(FileExport fileExport)
        {
            string delimiter = "\t";

            try
            {
                StringBuilder sb = new StringBuilder();

                sb.Append(GoogleShoppingFeedHeader.ProductListingIdHeader + delimiter);
                sb.Append(GoogleShoppingFeedHeader.ProductTitleHeader + delimiter);
                sb.Append(GoogleShoppingFeedHeader.DescriptionHeader + delimiter);
                sb.Append(GoogleShoppingFeedHeader.GoogleProductCategoryHeader + delimiter);
                sb.Append(GoogleShoppingFeedHeader.GoogleProductTypeHeader + delimiter); 
                sb.Append(GoogleShoppingFeedHeader.LinkHeader + delimiter); 
                sb.Append(GoogleShoppingFeedHeader.ImageLinkHeader + delimiter); 
                sb.Append(GoogleShoppingFeedHeader.ConditionHeader + delimiter); 
                sb.Append(GoogleShoppingFeedHeader.AvailabilityHeader + delimiter);
                sb.Append(GoogleShoppingFeedHeader.PriceHeader + delimiter); 
                sb.Append(GoogleShoppingFeedHeader.SalePriceHeader + delimiter); 
                sb.Append(GoogleShoppingFeedHeader.BrandHeader + delimiter); 
                sb.Append(GoogleShoppingFeedHeader.GtinHeader + delimiter); 
                sb.Append(GoogleShoppingFeedHeader.MfgPartNoHeader + delimiter); 
                sb.Append(GoogleShoppingFeedHeader.ShippingWeightHeader + delimiter); 
                sb.Append(GoogleShoppingFeedHeader.ShippingLabelHeader + delimiter); 
                sb.Append(GoogleShoppingFeedHeader.AdwordsGroupingHeader + delimiter); 
                sb.Append(GoogleShoppingFeedHeader.AdwordsLabelsHeader + delimiter); 
                sb.Append(GoogleShoppingFeedHeader.AdwordsRedirectHeader + delimiter); 
                sb.Append(GoogleShoppingFeedHeader.CustomLabel0Header + delimiter); 
                sb.Append(GoogleShoppingFeedHeader.CustomLabel1Header + delimiter); 
                sb.Append(GoogleShoppingFeedHeader.CustomLabel2Header + delimiter); 
                sb.Append(GoogleShoppingFeedHeader.CustomLabel3Header + delimiter); 
                sb.Append(GoogleShoppingFeedHeader.CustomLabel4Header + delimiter); 
                sb.Append(GoogleShoppingFeedHeader.ExcludedDestinationHeader + delimiter); 
                sb.Append(GoogleShoppingFeedHeader.ExpirationDateHeader);

                sb.AppendLine();

                // The file is created here, not in the FileExport constructor, so the archiving
                // step in DoWork runs before the new file exists.
                fileExport.CreateFile(sb.ToString());
            }
            catch (Exception ex)
            {
                AddError("An error occured while trying to create Export File: " + ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Loads the active listings for shoppingFeedId, together with their
        /// ProductListingSalesChannel.ProductListing navigation.
        /// </summary>
        private List<ProductListingShoppingFeed> GetProductShoppingFeedListings()
        {
            ReportStatus(0, "Getting Product Shopping Feed Listings");

            List<ProductListingShoppingFeed> shoppingFeedListings = null;

            try
            {
                using (ProductListingShoppingFeedRepository pslRepository = new ProductListingShoppingFeedRepository())
                {
                    // ToList runs the query while the repository is still open, before it is
                    // disposed at the end of the using block. Ordering by
                    // ProductListingShoppingFeedId puts the file rows in ascending id order.
                    shoppingFeedListings = pslRepository.AllActiveByShoppingFeedIdIncluding(shoppingFeedId, 
                        s => s.ProductListingSalesChannel.ProductListing)
                        .OrderBy(s => s.ProductListingShoppingFeedId)
                        .ToList();
                }
            }
            catch (Exception ex)
            {
                AddError("An error occured while retrieving Product Shopping Feed Listings.<br />" + "Error: " + ex.Message);
                // Marking the task Failed stops DoWork's finally block from advancing
                // TaskLastRunFileDate for this run.
                TaskStatus = TaskStatusEnum.Failed;
            }

            return shoppingFeedListings;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Reads the ShoppingFeedId task parameter into shoppingFeedId and must run before
        /// GetProductShoppingFeedListings.
        /// </summary>
        private void PopulateProperties()
        {
            try
            {
                string feedIdValue = Convert.ToString(StringUtil.GetDictionaryValueByKey(TaskParams, "ShoppingFeedId"));
                // An empty or whitespace value is reported as missing. A non-numeric value makes
                // Convert.ToInt32 throw, and that is reported by the catch below.
                if (String.IsNullOrWhiteSpace(feedIdValue))
                    AddError("The ShoppingFeedId task parameter is missing.");
                else
                    this.shoppingFeedId = Convert.ToInt32(feedIdValue);
            }
            catch (Exception ex)
            {
                AddError("An error occured while reading the ShoppingFeedId task parameter.<br />" + "Error: " + ex.Message);
            }
        }
        #endregion
    }
}

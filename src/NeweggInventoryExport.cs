/*
 * Exports marketplace listing changes for one task run: it asks the database to build listing
 * rows, fetches them, and sorts them by kind into quantity, price, combined quantity-and-price,
 * item-creation and volume-discount outputs. Each kind is written as a tab-delimited local file
 * while a matching JSON feed object is filled with the same rows. After 10,000 rows (3,000 for
 * item creation) the feed is serialized and sent through SubmitFeed, and a new numbered file and
 * feed start. DoWorkV2 drives the run: SetupTaskAndWebService must come first so the client and
 * sales channel id exist, and then FetchNeweggProductListingsV2 builds and reads the rows.
 * Failures are collected with AddError instead of being thrown, then emailed at the end and turned
 * into the task status. Other methods build single-file exports with fixed headers, which are
 * uploaded over FTP or announced by email.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using VaultDataLayer.Repositories;
using VaultDbModel;
using SyteFen.BLL;
using SyteFen.MarketplaceProcessor.Newegg;
using CalvinoEnterpriseLibrary = Calvino.EnterpriseLibrary;
using MarketplaceWebService;
using MarketplaceWebService.Model;
using Calvino.IntegrationLibrary.Marketplaces.AmazonMarketplace;
using Calvino.IntegrationLibrary.NeweggMarketplace;
using NeweggFeedRequest = Calvino.IntegrationLibrary.NeweggMarketplace.DataFeedSubmitRequestJSON.NeweggInventoryAndPriceFeedRequest;
using NeweggFeedResponse = Calvino.IntegrationLibrary.NeweggMarketplace.DataFeedSubmitRequestResponseJSON;
using NeweggInventoryFeedRequest = Calvino.IntegrationLibrary.NeweggMarketplace.DataFeedSubmitRequestJSON.NeweggInventoryUpdateFeedRequest;
using NeweggInventoryResponse = Calvino.IntegrationLibrary.NeweggMarketplace.DataFeedSubmitRequestResponseJSON;
using NeweggPriceFeedRequest = Calvino.IntegrationLibrary.NeweggMarketplace.DataFeedSubmitRequestJSON.NeweggPriceUpdateFeedRequest;
using NeweggPriceResponse = Calvino.IntegrationLibrary.NeweggMarketplace.DataFeedSubmitRequestResponseJSON;
using NeweggItemCreationFeedRequest = Calvino.IntegrationLibrary.NeweggMarketplace.DataFeedSubmitRequestJSON.NeweggExistingItemCreationFeedRequest;
using NeweggItemCreationResponse = Calvino.IntegrationLibrary.NeweggMarketplace.DataFeedSubmitRequestResponseJSON;
using NeweggVolumeDiscountFeedRequest = Calvino.IntegrationLibrary.NeweggMarketplace.DataFeedSubmitRequestJSON.NeweggVolumeDiscountFeedRequest;
using NeweggVolumeDiscountResponse = Calvino.IntegrationLibrary.NeweggMarketplace.DataFeedSubmitRequestResponseJSON;
using Newtonsoft.Json;

namespace SyteFen
{
    /// <summary>
    /// Worker task started through DoWork. TaskParams, TaskName, TaskId, ReportStatus, AddError,
    /// TaskErrors and the task status and date members are not declared in this class, so they come
    /// from BaseWorker. Every file name, path, credential and flag is read from TaskParams by key,
    /// so a run changes only through its task parameters.
    /// </summary>
    public class NeweggInventoryExport : BaseWorker
    {
        /// <summary>
        /// Keys that SetupTaskAndWebService looks up in TaskParams. The lookup uses string Equals,
        /// so a key must match exactly, including case, or its value comes back empty.
        /// </summary>
        private const string PARAM_API_AUTHORIZATION_ID = "ApiAuthorizationId";
        private const string PARAM_SECRET_KEY = "SecretKey";
        private const string PARAM_SELLER_ID = "SellerId";
        private const string PARAM_SERVICE_URL = "ServiceUrl";
        private const string PARAM_CONFIRMATION_SERVICE_URL = "ConfirmationServiceUrl";
        private const string PARAM_SALESCHANNEL_ID = "SalesChannelId";
        private const string PARAM_ESTIMATED_EARNINGS_MULTIPLIER = "EstimatedEarningsMultiplier";

        /// <summary>
        /// Makes SetupTaskAndWebService build the client once per worker instance. It is set to
        /// true only after the client constructor returns without throwing, so a failed setup is
        /// tried again on the next call.
        /// </summary>
        private bool _webServiceSetup = false;
        /// <summary>
        /// Client that SubmitFeed uses for every feed call. It stays null until setup succeeds. If
        /// a feed is submitted while it is null, the call throws inside SubmitFeed's try, and that
        /// failure is recorded and emailed like any other submit error.
        /// </summary>
        private NeweggMarketplaceWebServiceClient _mwsService;
        /// <summary>
        /// Set once at the start of DoWorkV2 and reused for export file names, the database listing
        /// and volume-pricing calls, and both last-run dates. All files and queries in one run
        /// therefore share a single timestamp.
        /// </summary>
        private DateTime CurrentTaskRunDate;

        #region Properties

        /// <summary>
        /// Credential values copied from TaskParams by SetupTaskAndWebService and passed straight
        /// to the client constructor.
        /// </summary>
        private string apiAuthorizationId { get; set; }
        private string secretKey { get; set; }
        private string sellerId { get; set; }
        private string serviceUrl { get; set; }
        private string confirmationServiceUrl { get; set; }
        /// <summary>
        /// Parsed from the SalesChannelId parameter with Convert.ToInt32 and passed to
        /// LogNeweggFeed for each accepted feed. A non-numeric value makes setup throw, and the
        /// catch there records the error.
        /// </summary>
        private int salesChannelId { get; set; }

        #endregion

        public NeweggInventoryExport()
        {
        }

        public NeweggInventoryExport(int exportTaskId, string exportDescription, bool zeroQty)
        {
        }

        /// <summary>
        /// Runs one complete export. It resets state, sets up the client, reads the zero-quantity
        /// flag for scheduled runs, fetches the listing rows and sends each kind of change as
        /// batched feeds. Its finally block then reports the errors and sets the status and run
        /// dates. An exception from any feed step is caught here, so the finally block always runs.
        /// </summary>
        public void DoWorkV2()
        {
            ReportStatus(0, "Processing " + TaskName);
            // Captured before any other step so that file names, database calls and the two
            // last-run dates at the end all use the same moment.
            CurrentTaskRunDate = DateTime.Now;
            // Reset on every run, so a value left over from an earlier run on the same instance
            // never carries over. Only a scheduled run whose parameters ask for it turns it back
            // on.
            ZeroQtyExport = false;
            // Must run before any feed is built, because SubmitFeed needs _mwsService and the feed
            // log needs salesChannelId. A setup failure only records an error, so the run still
            // goes on to fetch and write files.
            SetupTaskAndWebService();

            List<spGetNeweggProductListingUpdates_Result> l_listExportData = new List<spGetNeweggProductListingUpdates_Result>();
            if(ScheduledExport)
            {
                string zeroQty = null;
                // Looked up by the ZeroQtyExport key. The flag is set only when the value is
                // non-empty and ToBoolean reports it as true, so a missing or blank parameter
                // keeps the run at false.
                zeroQty = CalvinoEnterpriseLibrary.StringUtil.GetDictionaryValueByKey(TaskParams, "ZeroQtyExport");
                if (!string.IsNullOrEmpty(zeroQty) && CalvinoEnterpriseLibrary.StringUtil.ToBoolean(zeroQty, false))
                {
                    ZeroQtyExport = true;
                }
            }

            try
            {
                // The flag is passed to both the listing-creation and the fetch calls. On any
                // database failure this returns an empty list rather than null and marks the task
                // Failed, so the Any check below skips every feed.
                l_listExportData = FetchNeweggProductListingsV2(ZeroQtyExport);
                if (l_listExportData != null && l_listExportData.Any())
                {
                    // One class serves several task names. "NeweggInventoryExport" sends separate
                    // quantity and price feeds. "NeweggBusinessInventoryExport" sends one combined
                    // feed holding each row that has either flag set. The two "Updates" names and
                    // any other name send neither kind, but they still reach item creation and
                    // volume discounts below.
                    switch (TaskName)
                    {
                        case "NeweggInventoryExport":
                            // Comparing with true keeps only rows whose flag is set. A row with
                            // both flags set goes into the quantity feed here and again into the
                            // price feed below.
                            if (l_listExportData.Where(d => d.ExportQuantityChange == true).Any())
                            {
                                CreateBatchInventoryUpdates(l_listExportData.Where(d => d.ExportQuantityChange == true).ToList());
                            }

                            if (l_listExportData.Where(d => d.ExportPriceChange == true).Any())
                            {
                                CreateBatchPriceUpdates(l_listExportData.Where(d => d.ExportPriceChange == true).ToList());
                            }
                            break;

                        case "NeweggBusinessInventoryExport":
                            // A row with both flags set appears only once in the combined feed,
                            // because this filter takes the union of the two flags.
                            if (l_listExportData.Where(d => d.ExportQuantityChange == true || d.ExportPriceChange == true).Any())
                            {
                                CreateBatchInventoryAndPriceUpdates(l_listExportData.Where(d => d.ExportQuantityChange == true || d.ExportPriceChange == true).ToList());
                            }
                            break;

                        case "NeweggBusinessInventoryExportUpdates":
                        case "NeweggInventoryExportUpdates":
                        default:
                            break;
                    }

                    // The gate is any row flagged ExportItemCreation, but the rows handed over are
                    // those with an empty MarketplaceSku, whatever their flag. If none of those
                    // exist, an empty list is passed on.
                    if (l_listExportData.Where(d => d.ExportItemCreation == true).Any())
                    {
                        CreateBatchItemCreations(l_listExportData.Where(d => string.IsNullOrEmpty(d.MarketplaceSku)).ToList());
                    }

                    // Runs its own volume-pricing query for this task and run date. It is reached
                    // whenever the listing fetch returned rows, for every task name.
                    CreateVolumeDiscountUpdates();
                }

                // Returning inside the try still runs the finally block below, so status, dates
                // and the error email are handled on every exit path.
                return;

                
            }
            catch (Exception exc)
            {
                // Any exception that escapes a feed method becomes one error entry. The status is
                // left for the finally block to derive from TaskErrors.
                AddError("An error occured whilte DoWork. Error: " + exc.Message);
                return;
            }
            finally
            {
                // Check to see if there are any errors, if so send notification
                if (TaskErrors.Any())
                {
                    // Builds an HTML body with one list item per collected error, in the order
                    // they were added. These include the per-row, file, FTP and feed-submit errors
                    // from every step of the run.
                    StringBuilder l_strEmailBody = new StringBuilder();
                    l_strEmailBody.Append("Errors while performing " + TaskName + "<br />");
                    l_strEmailBody.Append("<ul>");
                    foreach (string err in TaskErrors)
                    {
                        l_strEmailBody.Append("<li>" + err + "</li>");
                    }
                    l_strEmailBody.Append("</ul>");
                    CalvinoEnterpriseLibrary.Email.SendErrorEmail(General.ProcessorName, TaskName, l_strEmailBody.ToString());

                    // Unkown (spelled as the enum defines it) means no step set a status. It
                    // becomes CompletedWithErrors here. A Failed status set by the listing or
                    // fetch step is left as it is.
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

                // TaskLastRunFileDate moves forward unless the task is Failed. After a failed run
                // it keeps its previous value.
                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    TaskLastRunFileDate = CurrentTaskRunDate;
                }

                // TaskLastRunDate moves forward on every run, including failed ones, so it always
                // records when the task last ran.
                TaskLastRunDate = CurrentTaskRunDate;
                l_listExportData = null;
            }
        }

        /// <summary>
        /// Entry point used by BaseWorker; all of the work happens in DoWorkV2.
        /// </summary>
        public override void DoWork()
        {
            DoWorkV2();
        }



        /// <summary>
        /// Writes one un-batched tab file from inventory export rows and sends no JSON feed. The
        /// file name swaps "Inventory" for "InventoryPrice", so "NeweggInventory" becomes
        /// "NeweggInventoryPrice"; String.Replace changes every occurrence. The finally block
        /// uploads the file over FTP or emails its local path.
        /// </summary>
        private bool CreateBatchInventoryPriceUpdates(List<spGetNeweggInventoryExportData_Result> exportData)
        {
            string l_strFileName = CalvinoEnterpriseLibrary.StringUtil.GetDictionaryValueByKey(TaskParams, "ExportFileName").Replace("Inventory", "InventoryPrice");
            string l_strExportFilePath = CalvinoEnterpriseLibrary.StringUtil.GetDictionaryValueByKey(TaskParams, "ExportFilePath");

            var l_objExportFile = new FileExport(TaskName, CurrentTaskRunDate, l_strExportFilePath, l_strFileName);


            // The header line is written before any row. If header creation throws, an error is
            // recorded and false is returned, and no rows, upload or email follow.
            if (CreateBatchInventoryPriceExportFile(l_objExportFile))
            {
                ReportStatus(0, "Creating Batch Inventory Price Records for " + exportData.Count().ToString() + " records");
                try
                {
                    int l_iRecords = 0;
                    // Sets how often progress is reported. At 10,000 rows or fewer it reports
                    // every 1,000 rows, and above that every 2,000. For 25,000 rows, reports
                    // appear at 2,000, 4,000 and so on up to 24,000, twelve in all.
                    int l_iCommitCount = exportData.Count() <= 10000 ? 1000 : 2000;
                    string l_strDelimiter = "\t";
                    foreach (spGetNeweggInventoryExportData_Result d in exportData)
                    {
                        l_iRecords++;
                        if (l_iRecords % l_iCommitCount == 0)
                            ReportStatus(0, l_iRecords.ToString() + " Records processed");
                        // Each row gets its own try block. A value that fails to format records an
                        // error and skips only that row, and the loop continues with the next one.
                        bool l_isError = false;
                        StringBuilder l_strbFileRecord = new StringBuilder();
                        try
                        {
                            l_strbFileRecord.Append(d.SellerPartNbr + l_strDelimiter);
                            l_strbFileRecord.Append(d.NewEggItemNbr + l_strDelimiter);
                            l_strbFileRecord.Append(d.Currency + l_strDelimiter);
                            // "N2" gives two decimals with group separators in the current
                            // culture. For example, 1234.5 becomes "1,234.50" under en-US. A
                            // missing value leaves the column empty, and the tab still keeps the
                            // column count.
                            l_strbFileRecord.Append((d.Msrp.HasValue ? d.Msrp.Value.ToString("N2") : "") + l_strDelimiter);
                            l_strbFileRecord.Append((d.Map.HasValue ? d.Map.Value.ToString("N2") : "") + l_strDelimiter);
                            l_strbFileRecord.Append(d.CheckoutMap + l_strDelimiter);
                            l_strbFileRecord.Append(d.SellingPrice.ToString("N2") + l_strDelimiter);
                            l_strbFileRecord.Append(d.Inventory.ToString() + l_strDelimiter);
                            // The fixed "Seller" and "free" fill the FulfillmentOption and
                            // Shipping columns, which follow Inventory in the header built by
                            // CreateBatchInventoryPriceExportFile. That keeps 11 values lined up
                            // with 11 headers.
                            l_strbFileRecord.Append("Seller" + l_strDelimiter);
                            l_strbFileRecord.Append("free" + l_strDelimiter);
                            l_strbFileRecord.Append(d.ActivationMark);
                        }
                        catch (Exception)
                        {
                            l_isError = true;
                            AddError("An error occured attempting to create listing for SellerPartNbr " + d.SellerPartNbr);
                        }
                        if (!l_isError)
                        {
                            // A false return from WriteRowToFile is recorded as an error, and the
                            // remaining rows are still written.
                            if (!l_objExportFile.WriteRowToFile(l_strbFileRecord.ToString(), d.SellerPartNbr))
                            {
                                AddError("An error occured while trying to write SellerPartNbr " + d.SellerPartNbr + " to file.");
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    // Returning false from this catch still runs the finally block. A file that
                    // was only partly written is therefore still uploaded over FTP, or still
                    // announced by email.
                    AddError("An error occured while creating Newegg Batch Inventory Price Updates. Error: " + exc.Message);
                    return false;
                }
                finally
                {
                    // With TaskIsFtp set, the FTP URL, user, password and remote path come from
                    // TaskParams. A successful upload is followed by ArchiveFile. A failed upload
                    // records the error and sends the FTP-failure email with the local path.
                    // Without FTP, only the completion email is sent.
                    if (TaskIsFtp)
                    {
                        ReportStatus(0, "Writing file to FTP Server");
                        string l_strFtpUrl = CalvinoEnterpriseLibrary.StringUtil.GetDictionaryValueByKey(TaskParams, "FtpUrl");
                        string l_strFtpUserId = CalvinoEnterpriseLibrary.StringUtil.GetDictionaryValueByKey(TaskParams, "FtpUserId");
                        string l_strFtpPassword = CalvinoEnterpriseLibrary.StringUtil.GetDictionaryValueByKey(TaskParams, "FtpPassword");
                        string l_strFtpFilePath = CalvinoEnterpriseLibrary.StringUtil.GetDictionaryValueByKey(TaskParams, "InventoryPriceFtpFilePath");
                        if (l_objExportFile.WriteFileToFtpServer(l_strFtpUrl, l_strFtpFilePath, l_strFtpUserId, l_strFtpPassword))
                        {
                            ReportStatus(0, "Archiving file");
                            if (!l_objExportFile.ArchiveFile())
                            {
                                AddError("Failed to archive file " + l_objExportFile.ExportFileNameAndExtension);
                            }
                        }
                        else
                        {
                            AddError("Failed to Write File to Server: " + l_objExportFile.WriteFileToFtpServerError);
                            SendWriteToFtpFailedEmail(l_objExportFile.ExportFilePathAndName, l_objExportFile.WriteFileToFtpServerError);
                        }
                        l_objExportFile = null;
                    }
                    else
                    {
                        SendExportCompletedEmail(l_objExportFile.ExportFilePathAndName);
                    }
                }
            }
            else
            {
                AddError("Failed to create Export File");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes one volume-pricing tab file from its own database query and sends no JSON feed.
        /// continueFtpWrite drops to false when any row fails to format or the whole step throws.
        /// The method returns true on every path that does not throw out of the finally block.
        /// </summary>
        private bool CreateVolumePricingFile()
        {
            string l_strFileName = CalvinoEnterpriseLibrary.StringUtil.GetDictionaryValueByKey(TaskParams, "ExportFileName").Replace("Inventory", "VolumeDiscount");
            string l_strExportFilePath = CalvinoEnterpriseLibrary.StringUtil.GetDictionaryValueByKey(TaskParams, "ExportFilePath");

            var l_objExportFile = new FileExport(TaskName, CurrentTaskRunDate, l_strExportFilePath, l_strFileName);

            List<spGetNeweggVolumePricingExport_Result> l_listExportData = new List<spGetNeweggVolumePricingExport_Result>();
            bool continueFtpWrite = true;
            try
            {
                // If the header call reports failure, no query or rows follow, but the finally
                // block still runs its FTP-or-email step for the header-only file.
                if (CreateVolumePricingExportFile(l_objExportFile))
                {
                    using (var l_repoSalesChannel = new SalesChannelRespository())
                    {
                        // The repository is disposed as soon as the list is read, so the loop
                        // below works only on the data already fetched.
                        l_listExportData = l_repoSalesChannel.GetNeweggVolumePricingExport(TaskId, CurrentTaskRunDate);
                    }

                    ReportStatus(0, "Creating Batch Volume Pricing Records for " + l_listExportData.Count().ToString() + " records");
                    int l_iRecords = 0;
                    int l_iCommitCount = l_listExportData.Count() <= 10000 ? 1000 : 2000;
                    string l_strDelimiter = "\t";

                    foreach (spGetNeweggVolumePricingExport_Result l_dataRecord in l_listExportData)
                    {
                        l_iRecords++;
                        if (l_iRecords % l_iCommitCount == 0)
                            ReportStatus(0, l_iRecords.ToString() + " Records processed");
                        bool l_isError = false;
                        StringBuilder l_strbFileRecord = new StringBuilder();
                        try
                        {

                            l_strbFileRecord.Append(l_dataRecord.SellerSku + l_strDelimiter);
                            l_strbFileRecord.Append(l_dataRecord.MarketplaceSku + l_strDelimiter);
                            l_strbFileRecord.Append(l_dataRecord.VolumeActivation + l_strDelimiter);
                            // Each of the three tiers gives a lower bound, list price and shipping
                            // value. Null bounds and prices and empty shipping strings become
                            // empty columns, so every row keeps 12 columns.
                            l_strbFileRecord.Append((l_dataRecord.Qty1LowerBound.HasValue ? l_dataRecord.Qty1LowerBound.Value.ToString() : "") + l_strDelimiter);
                            l_strbFileRecord.Append((l_dataRecord.Qty1ListPrice.HasValue ? l_dataRecord.Qty1ListPrice.Value.ToString() : "") + l_strDelimiter);
                            l_strbFileRecord.Append((!string.IsNullOrEmpty(l_dataRecord.Qty1Shipping) ? l_dataRecord.Qty1Shipping : "") + l_strDelimiter);
                            l_strbFileRecord.Append((l_dataRecord.Qty2LowerBound.HasValue ? l_dataRecord.Qty2LowerBound.Value.ToString() : "") + l_strDelimiter);
                            l_strbFileRecord.Append((l_dataRecord.Qty2ListPrice.HasValue ? l_dataRecord.Qty2ListPrice.Value.ToString() : "") + l_strDelimiter);
                            l_strbFileRecord.Append((!string.IsNullOrEmpty(l_dataRecord.Qty2Shipping) ? l_dataRecord.Qty2Shipping : "") + l_strDelimiter);
                            l_strbFileRecord.Append((l_dataRecord.Qty3LowerBound.HasValue ? l_dataRecord.Qty3LowerBound.Value.ToString() : "") + l_strDelimiter);
                            l_strbFileRecord.Append((l_dataRecord.Qty3ListPrice.HasValue ? l_dataRecord.Qty3ListPrice.Value.ToString() : "") + l_strDelimiter);
                            // The last column has no trailing tab, so each row has 11 tabs between
                            // its 12 values.
                            l_strbFileRecord.Append((!string.IsNullOrEmpty(l_dataRecord.Qty3Shipping) ? l_dataRecord.Qty3Shipping : ""));


                        }
                        catch (Exception)
                        {
                            l_isError = true;
                            AddError("An error occured attempting to create volume pricing for NeweggSku " + l_dataRecord.SellerSku);
                            // A single row that fails to format stops the FTP upload for the whole
                            // file, although the rows after it are still written locally.
                            continueFtpWrite = false;
                        }
                        if (!l_isError)
                        {
                            if (!l_objExportFile.WriteRowToFile(l_strbFileRecord.ToString(), l_dataRecord.SellerSku))
                            {
                                AddError("An error occured while trying to write NeweggSku " + l_dataRecord.SellerSku + " to file.");
                            }
                        }
                    }
                }

            }
            catch (Exception exc)
            {
                AddError("Error attempting to create volume pricing file: " + exc.Message);
                continueFtpWrite = false;
            }
            finally
            {
                // The upload happens only when both TaskIsFtp and continueFtpWrite are true. If
                // FTP is on but a row failed, control takes the else branch and the completion
                // email is sent with the local path instead of uploading.
                if (TaskIsFtp && continueFtpWrite)
                {
                    ReportStatus(0, "Writing file to FTP Server");
                    string l_strFtpUrl = CalvinoEnterpriseLibrary.StringUtil.GetDictionaryValueByKey(TaskParams, "FtpUrl");
                    string l_strFtpUserId = CalvinoEnterpriseLibrary.StringUtil.GetDictionaryValueByKey(TaskParams, "FtpUserId");
                    string l_strFtpPassword = CalvinoEnterpriseLibrary.StringUtil.GetDictionaryValueByKey(TaskParams, "FtpPassword");
                    string l_strFtpFilePath = CalvinoEnterpriseLibrary.StringUtil.GetDictionaryValueByKey(TaskParams, "VolumePricingFtpFilePath");
                    if (l_objExportFile.WriteFileToFtpServer(l_strFtpUrl, l_strFtpFilePath, l_strFtpUserId, l_strFtpPassword))
                    {
                        ReportStatus(0, "Archiving file");
                        if (!l_objExportFile.ArchiveFile())
                        {
                            AddError("Failed to archive file " + l_objExportFile.ExportFileNameAndExtension);
                        }
                    }
                    else
                    {
                        AddError("Failed to Write File to Server: " + l_objExportFile.WriteFileToFtpServerError);
                        SendWriteToFtpFailedEmail(l_objExportFile.ExportFilePathAndName, l_objExportFile.WriteFileToFtpServerError);
                    }
                    l_objExportFile = null;
                }
                else
                {
                    SendExportCompletedEmail(l_objExportFile.ExportFilePathAndName);
                }
            }
            return true;
        }

        /// <summary>
        /// Builds the combined quantity-and-price feed. Each row becomes a JSON feed item and a
        /// line in a local tab file. Files are numbered _1, _2 and so on, and each batch of 10,000
        /// is submitted with its file's name. For example, 23,500 rows give three submits: 10,000,
        /// 10,000 and 3,500.
        /// </summary>
        private bool CreateBatchInventoryAndPriceUpdates(List<spGetNeweggProductListingUpdates_Result> exportData)
        {
            int l_iRecords = 0;
            int l_batchRecords = 0;
            // Suffix counter for the file names. It goes up by one after each submitted batch, so
            // each batch gets a new local file.
            int i = 1;
            string l_strDelimiter = "\t";
            // Sets how often progress is reported. This is separate from the fixed batch size of
            // 10,000 used for submitting.
            int l_iCommitCount = exportData.Count() <= 10000 ? 1000 : 2000;

            string l_strFileName = CalvinoEnterpriseLibrary.StringUtil.GetDictionaryValueByKey(TaskParams, "ExportFileName").Replace("Inventory", "InventoryPrice") + "_" + i.ToString();
            string l_strExportFilePath = CalvinoEnterpriseLibrary.StringUtil.GetDictionaryValueByKey(TaskParams, "ExportFilePath");


            var l_objExportFile = new FileExport(TaskName, CurrentTaskRunDate, l_strExportFilePath, l_strFileName);

            string inventoryFeedString = null;
            NeweggFeedRequest.NeweggInventoryAndPriceFeed l_objInventoryAndPriceFeed = new NeweggFeedRequest.NeweggInventoryAndPriceFeed();

            // The first file is created with the predefined header. If CreateFile returns false,
            // the method skips everything and still returns true, so nothing is written or
            // submitted.
            if (l_objExportFile.CreateFile(NeweggBatchInventoryPriceFileDefinition.FileHeader))
            {
                ReportStatus(0, "Creating Batch Inventory and Price Updates for " + exportData.Count().ToString() + " records");
                try
                {
                    foreach (spGetNeweggProductListingUpdates_Result l_datainventoryRecord in exportData)
                    {
                        l_iRecords++;
                        l_batchRecords++;

                        if (l_iRecords % l_iCommitCount == 0)
                            ReportStatus(0, l_iRecords.ToString() + " Records processed");

                        // Prices and quantities are passed with plain ToString, without the "N2"
                        // format used in the file line. LimitQuantity is always sent as an empty
                        // string, and a null or empty MarketplaceSku becomes "".
                        NeweggFeedRequest.Item feedItem = new NeweggFeedRequest.Item
                        {
                            SellerPartNumber = l_datainventoryRecord.SellerSku,
                            SellingPrice = l_datainventoryRecord.ListPrice.ToString(),
                            Inventory = l_datainventoryRecord.ListQuantity.ToString(),
                            LimitQuantity = "",
                            FulfillmentOption = l_datainventoryRecord.FulfillmentOption,
                            Shipping = l_datainventoryRecord.Shipping,
                            ActivationMark = l_datainventoryRecord.ActivationMark,
                            Currency = l_datainventoryRecord.Currency,
                            NeweggItemNumber = String.IsNullOrEmpty(l_datainventoryRecord.MarketplaceSku) ? "" : l_datainventoryRecord.MarketplaceSku
                        };

                        // The item is added before the file line is built, so a row whose file
                        // line fails to format is still sent in the feed.
                        l_objInventoryAndPriceFeed.AddItemToFeed(feedItem);

                        bool l_isError = false;
                        StringBuilder l_strbFileRecord = new StringBuilder();
                        try
                        {
                            l_strbFileRecord.Append(l_datainventoryRecord.SellerSku + l_strDelimiter);
                            l_strbFileRecord.Append(l_datainventoryRecord.MarketplaceSku + l_strDelimiter);
                            l_strbFileRecord.Append(l_datainventoryRecord.Currency + l_strDelimiter);
                            l_strbFileRecord.Append((l_datainventoryRecord.Msrp.HasValue ? l_datainventoryRecord.Msrp.Value.ToString("N2") : "") + l_strDelimiter);
                            l_strbFileRecord.Append((l_datainventoryRecord.Map.HasValue ? l_datainventoryRecord.Map.Value.ToString("N2") : "") + l_strDelimiter);
                            l_strbFileRecord.Append(l_datainventoryRecord.CheckoutMap + l_strDelimiter);
                            l_strbFileRecord.Append(l_datainventoryRecord.ListPrice.ToString("N2") + l_strDelimiter);
                            l_strbFileRecord.Append(l_datainventoryRecord.ListQuantity.ToString() + l_strDelimiter);
                            l_strbFileRecord.Append("Seller" + l_strDelimiter);
                            l_strbFileRecord.Append("free" + l_strDelimiter);
                            l_strbFileRecord.Append(l_datainventoryRecord.ActivationMark);
                        }
                        catch (Exception)
                        {
                            l_isError = true;
                            AddError("An error occured attempting to create listing for Sku " + l_datainventoryRecord.SellerSku);
                        }
                        if (!l_isError)
                        {
                            if (!l_objExportFile.WriteRowToFile(l_strbFileRecord.ToString(), l_datainventoryRecord.SellerSku))
                            {
                                AddError("An error occured while trying to write Sku " + l_datainventoryRecord.SellerSku + " to file.");
                            }
                        }

                        // When exactly 10,000 rows have built up, the feed is serialized and
                        // submitted. SubmitFeed's return value is not checked here, so a rejected
                        // batch does not stop the batches after it; SubmitFeed records its own
                        // errors.
                        if (l_batchRecords == 10000)
                        {
                            ReportStatus(0, "10k records hit - submit this file");
                            inventoryFeedString = JsonConvert.SerializeObject(l_objInventoryAndPriceFeed);
                            SubmitFeed("SubmitInventoryPriceFeed", l_objExportFile.ExportFileNameAndExtension, l_batchRecords, inventoryFeedString);
                            //reset variables
                            l_batchRecords = 0;
                            i++;
                            inventoryFeedString = null;
                            // A new feed object starts the next batch, so rows already submitted
                            // are not sent again.
                            l_objInventoryAndPriceFeed = new NeweggFeedRequest.NeweggInventoryAndPriceFeed();

                            l_strFileName = CalvinoEnterpriseLibrary.StringUtil.GetDictionaryValueByKey(TaskParams, "ExportFileName").Replace("Inventory", "InventoryPrice") + "_" + i.ToString();
                            l_objExportFile = new FileExport(TaskName, CurrentTaskRunDate, l_strExportFilePath, l_strFileName);
                            // The next numbered file is created right away with the same header.
                            // Its CreateFile result is not checked, unlike the first file's.
                            l_objExportFile.CreateFile(NeweggBatchInventoryPriceFileDefinition.FileHeader);
                        }
                    }

                    // Submits what is left after the loop. When the row count is an exact multiple
                    // of 10,000, such as 20,000, this sends an empty feed with a count of 0 under
                    // the newly created header-only file's name.
                    inventoryFeedString = JsonConvert.SerializeObject(l_objInventoryAndPriceFeed);
                    SubmitFeed("SubmitInventoryPriceFeed", l_objExportFile.ExportFileNameAndExtension, l_batchRecords, inventoryFeedString);
                }
                catch (Exception exc)
                {
                    // An exception part-way through leaves the earlier batches already submitted.
                    // The rows of the current batch are not sent, and false is returned.
                    AddError("An error occured while creating Newegg Batch Inventory Updates. Error: " + exc.Message);
                    return false;
                }
                finally
                {
                    l_objInventoryAndPriceFeed = null;
                    inventoryFeedString = null;
                    l_objExportFile = null;
                }
            }
            return true;
        }

        /// <summary>
        /// Builds the quantity-only feed in the same batched way as the combined feed. Files are
        /// named ExportFileName plus "_n" with no word replaced. Each item carries the seller part
        /// number, item number, warehouse location, fulfillment option and quantity.
        /// </summary>
        private bool CreateBatchInventoryUpdates(List<spGetNeweggProductListingUpdates_Result> exportData)
        {
            int l_iRecords = 0;
            int l_batchRecords = 0;
            int i = 1;
            string l_strDelimiter = "\t";
            int l_iCommitCount = exportData.Count() <= 10000 ? 1000 : 2000;

            string l_strFileName = CalvinoEnterpriseLibrary.StringUtil.GetDictionaryValueByKey(TaskParams, "ExportFileName") + "_" + i.ToString();
            string l_strExportFilePath = CalvinoEnterpriseLibrary.StringUtil.GetDictionaryValueByKey(TaskParams, "ExportFilePath");


            var l_objExportFile = new FileExport(TaskName, CurrentTaskRunDate, l_strExportFilePath, l_strFileName);

            string inventoryUpdateFeedString = null;
            NeweggInventoryFeedRequest.NeweggInventoryUpdateFeed l_objInventoryUpdateFeed = new NeweggInventoryFeedRequest.NeweggInventoryUpdateFeed();

            if (l_objExportFile.CreateFile(NeweggBatchInventoryUpdateFileDefinition.FileHeader))
            {
                ReportStatus(0, "Creating Batch Inventory Updates for " + exportData.Count().ToString() + " records");
                try
                {
                    foreach (spGetNeweggProductListingUpdates_Result l_datainventoryRecord in exportData)
                    {
                        l_iRecords++;
                        l_batchRecords++;

                        if (l_iRecords % l_iCommitCount == 0)
                            ReportStatus(0, l_iRecords.ToString() + " Records processed");

                        NeweggInventoryFeedRequest.Item inventoryItem = new NeweggInventoryFeedRequest.Item
                        {
                            SellerPartNumber = l_datainventoryRecord.SellerSku,
                            NeweggItemNumber = String.IsNullOrEmpty(l_datainventoryRecord.MarketplaceSku) ? "" : l_datainventoryRecord.MarketplaceSku,
                            WarehouseLocation = l_datainventoryRecord.WarehouseLocation,
                            FulfillmentOption = l_datainventoryRecord.FulfillmentOption,
                            Inventory = l_datainventoryRecord.ListQuantity.ToString()
                        };

                        l_objInventoryUpdateFeed.AddItemToInventoryFeed(inventoryItem);

                        bool l_isError = false;
                        StringBuilder l_strbFileRecord = new StringBuilder();
                        try
                        {
                            l_strbFileRecord.Append(l_datainventoryRecord.SellerSku + l_strDelimiter);
                            l_strbFileRecord.Append((!String.IsNullOrEmpty(l_datainventoryRecord.MarketplaceSku) ? l_datainventoryRecord.MarketplaceSku : "") + l_strDelimiter);
                            l_strbFileRecord.Append(l_datainventoryRecord.WarehouseLocation + l_strDelimiter);
                            l_strbFileRecord.Append(l_datainventoryRecord.FulfillmentOption + l_strDelimiter);
                            // This line ends with a tab after the last value, unlike the
                            // combined-feed lines.
                            l_strbFileRecord.Append(l_datainventoryRecord.ListQuantity.ToString() + l_strDelimiter);
                        }
                        catch (Exception)
                        {
                            l_isError = true;
                            AddError("An error occured attempting to create listing for Sku " + l_datainventoryRecord.SellerSku);
                        }
                        if (!l_isError)
                        {
                            if (!l_objExportFile.WriteRowToFile(l_strbFileRecord.ToString(), l_datainventoryRecord.SellerSku))
                            {
                                AddError("An error occured while trying to write Sku " + l_datainventoryRecord.SellerSku + " to file.");
                            }
                        }

                        // The batch size is the same 10,000, with the same submit, reset and
                        // new-file sequence as in the combined feed.
                        if (l_batchRecords == 10000)
                        {
                            ReportStatus(0, "10k records hit");
                            ReportStatus(0, "Submitting file " + l_objExportFile.ExportFileNameAndExtension);
                            inventoryUpdateFeedString = JsonConvert.SerializeObject(l_objInventoryUpdateFeed);
                            SubmitFeed("SubmitInventoryFeed", l_objExportFile.ExportFileNameAndExtension, l_batchRecords, inventoryUpdateFeedString);
                            //reset variables
                            l_batchRecords = 0;
                            i++;
                            inventoryUpdateFeedString = null;
                            ReportStatus(0, "Creating new file to continue export");
                            l_objInventoryUpdateFeed = new NeweggInventoryFeedRequest.NeweggInventoryUpdateFeed();

                            l_strFileName = CalvinoEnterpriseLibrary.StringUtil.GetDictionaryValueByKey(TaskParams, "ExportFileName") + "_" + i.ToString();
                            l_objExportFile = new FileExport(TaskName, CurrentTaskRunDate, l_strExportFilePath, l_strFileName);
                            l_objExportFile.CreateFile(NeweggBatchInventoryUpdateFileDefinition.FileHeader);
                        }
                    }

                    // Submits the final part-batch. When the row count is an exact multiple of
                    // 10,000, this sends an empty feed with a count of 0.
                    inventoryUpdateFeedString = JsonConvert.SerializeObject(l_objInventoryUpdateFeed);
                    SubmitFeed("SubmitInventoryFeed", l_objExportFile.ExportFileNameAndExtension, l_batchRecords, inventoryUpdateFeedString);

                }
                catch (Exception exc)
                {
                    AddError("An error occured while creating Newegg Batch Inventory Updates. Error: " + exc.Message);
                    return false;
                }
                finally
                {
                    l_objInventoryUpdateFeed = null;
                    inventoryUpdateFeedString = null;
                    l_objExportFile = null;
                }
            }
            return true;
        }

        /// <summary>
        /// Builds the price-only feed in batches of 10,000. Files are named with "Inventory"
        /// swapped for "Price" plus "_n". The feed's CountryCode takes the row's WarehouseLocation
        /// value. A null Map and an empty CheckoutMap are sent as empty strings.
        /// </summary>
        private bool CreateBatchPriceUpdates(List<spGetNeweggProductListingUpdates_Result> exportData)
        {
            int l_iRecords = 0;
            int l_batchRecords = 0;
            int i = 1;
            string l_strDelimiter = "\t";
            int l_iCommitCount = exportData.Count() <= 10000 ? 1000 : 2000;

            string l_strFileName = CalvinoEnterpriseLibrary.StringUtil.GetDictionaryValueByKey(TaskParams, "ExportFileName").Replace("Inventory", "Price") + "_" + i.ToString();
            string l_strExportFilePath = CalvinoEnterpriseLibrary.StringUtil.GetDictionaryValueByKey(TaskParams, "ExportFilePath");


            var l_objExportFile = new FileExport(TaskName, CurrentTaskRunDate, l_strExportFilePath, l_strFileName);

            string priceUpdateFeedString = null;
            NeweggPriceFeedRequest.NeweggPriceUpdateFeed l_objInventoryUpdateFeed = new NeweggPriceFeedRequest.NeweggPriceUpdateFeed();

            if (l_objExportFile.CreateFile(NeweggBatchPriceUpdateFileDefinition.FileHeader))
            {
                ReportStatus(0, "Creating Batch Price Updates for " + exportData.Count().ToString() + " records");
                try
                {
                    foreach (spGetNeweggProductListingUpdates_Result l_datainventoryRecord in exportData)
                    {
                        l_iRecords++;
                        l_batchRecords++;

                        if (l_iRecords % l_iCommitCount == 0)
                            ReportStatus(0, l_iRecords.ToString() + " Records processed");

                        NeweggPriceFeedRequest.Item priceItem = new NeweggPriceFeedRequest.Item
                        {
                            SellerPartNumber = l_datainventoryRecord.SellerSku,
                            NeweggItemNumber = String.IsNullOrEmpty(l_datainventoryRecord.MarketplaceSku) ? "" : l_datainventoryRecord.MarketplaceSku,
                            CountryCode = l_datainventoryRecord.WarehouseLocation,
                            Currency = l_datainventoryRecord.Currency,
                            MAP = l_datainventoryRecord.Map == null ? "" : l_datainventoryRecord.Map.ToString(),
                            CheckoutMAP = String.IsNullOrEmpty(l_datainventoryRecord.CheckoutMap) ? "" : l_datainventoryRecord.CheckoutMap,
                            SellingPrice = l_datainventoryRecord.ListPrice.ToString(),
                            Shipping = l_datainventoryRecord.Shipping,
                            ActivationMark = l_datainventoryRecord.ActivationMark
                        };

                        l_objInventoryUpdateFeed.AddItemToPriceFeed(priceItem);

                        bool l_isError = false;
                        StringBuilder l_strbFileRecord = new StringBuilder();
                        try
                        {
                            l_strbFileRecord.Append(l_datainventoryRecord.SellerSku + l_strDelimiter);
                            l_strbFileRecord.Append((String.IsNullOrEmpty(l_datainventoryRecord.MarketplaceSku) ? "" : l_datainventoryRecord.MarketplaceSku) + l_strDelimiter);
                            l_strbFileRecord.Append(l_datainventoryRecord.WarehouseLocation + l_strDelimiter);
                            l_strbFileRecord.Append(l_datainventoryRecord.Currency + l_strDelimiter);
                            // Unlike the other file builders, Msrp and Map here use unformatted
                            // ToString, so their text follows the value and the culture rather
                            // than being forced to two decimals.
                            l_strbFileRecord.Append((l_datainventoryRecord.Msrp != null ? l_datainventoryRecord.Msrp.ToString() : "") + l_strDelimiter);
                            l_strbFileRecord.Append((l_datainventoryRecord.Map != null ? l_datainventoryRecord.Map.ToString() : "") + l_strDelimiter);
                            l_strbFileRecord.Append((String.IsNullOrEmpty(l_datainventoryRecord.CheckoutMap) ? "" : l_datainventoryRecord.CheckoutMap) + l_strDelimiter);
                            l_strbFileRecord.Append(l_datainventoryRecord.ListPrice.ToString() + l_strDelimiter);
                            l_strbFileRecord.Append(l_datainventoryRecord.Shipping + l_strDelimiter);
                            // String.IsNullOrEmpty(null) is always true, so this appends null plus
                            // a tab, which is just a tab. That leaves an empty column between
                            // Shipping and ActivationMark.
                            l_strbFileRecord.Append(String.IsNullOrEmpty(null) ? null + l_strDelimiter : null);
                            l_strbFileRecord.Append(l_datainventoryRecord.ActivationMark + l_strDelimiter);
                            // The line ends with the literal "False" after ActivationMark, giving
                            // 12 values per line.
                            l_strbFileRecord.Append("False");
                        }
                        catch (Exception)
                        {
                            l_isError = true;
                            AddError("An error occured attempting to create listing for Sku " + l_datainventoryRecord.SellerSku);
                        }
                        if (!l_isError)
                        {
                            if (!l_objExportFile.WriteRowToFile(l_strbFileRecord.ToString(), l_datainventoryRecord.SellerSku))
                            {
                                AddError("An error occured while trying to write Sku " + l_datainventoryRecord.SellerSku + " to file.");
                            }
                        }

                        if (l_batchRecords == 10000)
                        {
                            ReportStatus(0, "10k records hit");
                            ReportStatus(0, "Submitting file " + l_objExportFile.ExportFileNameAndExtension);
                            priceUpdateFeedString = JsonConvert.SerializeObject(l_objInventoryUpdateFeed);
                            SubmitFeed("SubmitPriceFeed", l_objExportFile.ExportFileNameAndExtension, l_batchRecords, priceUpdateFeedString);
                            //reset variables
                            l_batchRecords = 0;
                            i++;
                            priceUpdateFeedString = null;
                            ReportStatus(0, "Creating new file to continue export");
                            l_objInventoryUpdateFeed = new NeweggPriceFeedRequest.NeweggPriceUpdateFeed();

                            l_strFileName = CalvinoEnterpriseLibrary.StringUtil.GetDictionaryValueByKey(TaskParams, "ExportFileName").Replace("Inventory", "Price") + "_" + i.ToString();
                            l_objExportFile = new FileExport(TaskName, CurrentTaskRunDate, l_strExportFilePath, l_strFileName);
                            l_objExportFile.CreateFile(NeweggBatchPriceUpdateFileDefinition.FileHeader);
                        }
                    }

                    priceUpdateFeedString = JsonConvert.SerializeObject(l_objInventoryUpdateFeed);
                    SubmitFeed("SubmitPriceFeed", l_objExportFile.ExportFileNameAndExtension, l_batchRecords, priceUpdateFeedString);

                }
                catch (Exception exc)
                {
                    AddError("An error occured while creating Newegg Batch Inventory Updates. Error: " + exc.Message);
                    return false;
                }
                finally
                {
                    l_objInventoryUpdateFeed = null;
                    priceUpdateFeedString = null;
                    l_objExportFile = null;
                }
            }
            return true;
        }

        /// <summary>
        /// Builds the item-creation feed in batches of 3,000, not 10,000. Files are named with
        /// "Inventory" swapped for "Item" plus "_n" and use the NeweggInventoryFileDefinition
        /// header. For example, 7,000 rows give files _1, _2 and _3 holding 3,000, 3,000 and 1,000
        /// rows.
        /// </summary>
        private bool CreateBatchItemCreations(List<spGetNeweggProductListingUpdates_Result> exportData)
        {
            int l_iRecords = 0;
            int l_batchRecords = 0;
            int i = 1;
            string l_strDelimiter = "\t";
            int l_iCommitCount = exportData.Count() <= 10000 ? 1000 : 2000;

            string l_strFileName = CalvinoEnterpriseLibrary.StringUtil.GetDictionaryValueByKey(TaskParams, "ExportFileName").Replace("Inventory", "Item") + "_" + i.ToString();
            string l_strExportFilePath = CalvinoEnterpriseLibrary.StringUtil.GetDictionaryValueByKey(TaskParams, "ExportFilePath");


            var l_objExportFile = new FileExport(TaskName, CurrentTaskRunDate, l_strExportFilePath, l_strFileName);

            string itemCreationFeedString = null;
            NeweggItemCreationFeedRequest.NeweggExistingItemCreationFeed l_objInventoryCreationFeed = new NeweggItemCreationFeedRequest.NeweggExistingItemCreationFeed();

            if (l_objExportFile.CreateFile(NeweggInventoryFileDefinition.FileHeader))
            {
                ReportStatus(0, "Creating Batch Item Creations for " + exportData.Count().ToString() + " records");
                try
                {
                    foreach (spGetNeweggProductListingUpdates_Result l_datainventoryRecord in exportData)
                    {
                        l_iRecords++;
                        l_batchRecords++;

                        if (l_iRecords % l_iCommitCount == 0)
                            ReportStatus(0, l_iRecords.ToString() + " Records processed");

                        NeweggItemCreationFeedRequest.Item itemCreation = new NeweggItemCreationFeedRequest.Item
                        {
                            SellerPartNumber = l_datainventoryRecord.SellerSku,
                            Manufacturer = l_datainventoryRecord.MfgName,
                            ManufacturerPartsNumber = l_datainventoryRecord.MfgPartNo,
                            UPCOrISBN = String.IsNullOrEmpty(l_datainventoryRecord.Upc) ? "" : l_datainventoryRecord.Upc,
                            NeweggItemNumber = String.IsNullOrEmpty(l_datainventoryRecord.MarketplaceSku) ? "" : l_datainventoryRecord.MarketplaceSku,
                            Currency = l_datainventoryRecord.Currency,
                            MAP = l_datainventoryRecord.Map.ToString(),
                            CheckoutMAP = String.IsNullOrEmpty(l_datainventoryRecord.CheckoutMap) ? "" : l_datainventoryRecord.CheckoutMap,
                            SellingPrice = l_datainventoryRecord.ListPrice.ToString(),
                            Shipping = l_datainventoryRecord.Shipping,
                            Inventory = l_datainventoryRecord.ListQuantity.ToString(),
                            ItemCondition = l_datainventoryRecord.ItemCondition,
                            PacksOrSets = "1",
                            ActivationMark = l_datainventoryRecord.ActivationMark
                        };

                        l_objInventoryCreationFeed.AddItemToFeed(itemCreation);

                        bool l_isError = false;
                        StringBuilder l_strbFileRecord = new StringBuilder();
                        try
                        {
                            l_strbFileRecord.Append(l_datainventoryRecord.SellerSku + l_strDelimiter);
                            l_strbFileRecord.Append(l_datainventoryRecord.MfgName + l_strDelimiter);
                            l_strbFileRecord.Append(l_datainventoryRecord.MfgPartNo + l_strDelimiter);
                            l_strbFileRecord.Append((String.IsNullOrEmpty(l_datainventoryRecord.Upc) ? "" : l_datainventoryRecord.Upc) + l_strDelimiter);
                            l_strbFileRecord.Append((String.IsNullOrEmpty(l_datainventoryRecord.MarketplaceSku) ? "" : l_datainventoryRecord.MarketplaceSku) + l_strDelimiter);
                            l_strbFileRecord.Append(l_datainventoryRecord.Currency + l_strDelimiter);
                            l_strbFileRecord.Append((l_datainventoryRecord.Msrp != null ? l_datainventoryRecord.Msrp.ToString() : "") + l_strDelimiter);
                            l_strbFileRecord.Append((l_datainventoryRecord.Map != null ? l_datainventoryRecord.Map.ToString() : "") + l_strDelimiter);
                            l_strbFileRecord.Append((String.IsNullOrEmpty(l_datainventoryRecord.CheckoutMap) ? "" : l_datainventoryRecord.CheckoutMap) + l_strDelimiter);
                            l_strbFileRecord.Append(l_datainventoryRecord.ListPrice.ToString() + l_strDelimiter);
                            l_strbFileRecord.Append(l_datainventoryRecord.ListQuantity.ToString() + l_strDelimiter);
                            l_strbFileRecord.Append("1" + l_strDelimiter);
                            l_strbFileRecord.Append(l_datainventoryRecord.ItemCondition + l_strDelimiter);
                            // This line ends with a trailing tab after ActivationMark.
                            l_strbFileRecord.Append(l_datainventoryRecord.ActivationMark + l_strDelimiter);
                        }
                        catch (Exception)
                        {
                            l_isError = true;
                            AddError("An error occured attempting to create listing for Sku " + l_datainventoryRecord.SellerSku);
                        }
                        if (!l_isError)
                        {
                            if (!l_objExportFile.WriteRowToFile(l_strbFileRecord.ToString(), l_datainventoryRecord.SellerSku))
                            {
                                AddError("An error occured while trying to write Sku " + l_datainventoryRecord.SellerSku + " to file.");
                            }
                        }

                        // The smaller batch size of 3,000 for this feed sets both when a file is
                        // submitted and when a new numbered file starts.
                        if (l_batchRecords == 3000)
                        {
                            ReportStatus(0, "3k records hit");
                            ReportStatus(0, "Submitting file " + l_objExportFile.ExportFileNameAndExtension);
                            itemCreationFeedString = JsonConvert.SerializeObject(l_objInventoryCreationFeed);
                            SubmitFeed("SubmitItemCreationFeed", l_objExportFile.ExportFileNameAndExtension, l_batchRecords, itemCreationFeedString);
                            //reset variables
                            l_batchRecords = 0;
                            i++;
                            itemCreationFeedString = null;
                            ReportStatus(0, "Creating new file to continue export");
                            l_objInventoryCreationFeed = new NeweggItemCreationFeedRequest.NeweggExistingItemCreationFeed();

                            l_strFileName = CalvinoEnterpriseLibrary.StringUtil.GetDictionaryValueByKey(TaskParams, "ExportFileName").Replace("Inventory", "Item") + "_" + i.ToString();
                            l_objExportFile = new FileExport(TaskName, CurrentTaskRunDate, l_strExportFilePath, l_strFileName);
                            l_objExportFile.CreateFile(NeweggInventoryFileDefinition.FileHeader);
                        }
                    }


                    itemCreationFeedString = JsonConvert.SerializeObject(l_objInventoryCreationFeed);
                    // Submits the final part-batch. When the row count is an exact multiple of
                    // 3,000, this sends an empty feed with a count of 0.
                    SubmitFeed("SubmitItemCreationFeed", l_objExportFile.ExportFileNameAndExtension, l_batchRecords, itemCreationFeedString);

                }
                catch (Exception exc)
                {
                    AddError("An error occured while creating Newegg Batch Inventory Updates. Error: " + exc.Message);
                    return false;
                }
                finally
                {
                    l_objInventoryCreationFeed = null;
                    itemCreationFeedString = null;
                    l_objExportFile = null;
                }
            }
            return true;
        }

        /// <summary>
        /// Called from DoWorkV2 for every run that has listing data. It creates the first
        /// volume-discount file, reads this task's volume-pricing rows for the run date, and fills
        /// the volume-discount feed. Batches of 10,000 are submitted under numbered file names
        /// ending in "_n", and the rest is submitted after the loop.
        /// </summary>
        private bool CreateVolumeDiscountUpdates()
        {
            int l_iRecords = 0;
            int l_batchRecords = 0;
            int i = 1;

            string l_strFileName = CalvinoEnterpriseLibrary.StringUtil.GetDictionaryValueByKey(TaskParams, "ExportFileName").Replace("Inventory", "VolumeDiscount") + "_" + i.ToString();
            string l_strExportFilePath = CalvinoEnterpriseLibrary.StringUtil.GetDictionaryValueByKey(TaskParams, "ExportFilePath");


            var l_objExportFile = new FileExport(TaskName, CurrentTaskRunDate, l_strExportFilePath, l_strFileName);

            List<spGetNeweggVolumePricingExport_Result> l_listExportData = new List<spGetNeweggVolumePricingExport_Result>();
            string volumePricingString = null;
            NeweggVolumeDiscountFeedRequest.NeweggVolumeDiscountFeed l_objVolumeDiscountFeed = new NeweggVolumeDiscountFeedRequest.NeweggVolumeDiscountFeed();
            try
            {
                // The header file is created before the query. If that step reports failure,
                // nothing is queried or submitted and the method still returns true.
                if (CreateVolumePricingExportFile(l_objExportFile))
                {
                    string l_strDelimiter = "\t";

                    // The repository is disposed before the loop starts, so the loop works only on
                    // the rows already read into memory.
                    using (var l_repoSalesChannel = new SalesChannelRespository())
                    {
                        l_listExportData = l_repoSalesChannel.GetNeweggVolumePricingExport(TaskId, CurrentTaskRunDate);
                    }
                    // The progress interval is worked out after the query, because the list size
                    // is only known then.
                    int l_iCommitCount = l_listExportData.Count() <= 10000 ? 1000 : 2000;

                    ReportStatus(0, "Creating Batch Volume Pricing Records for " + l_listExportData.Count().ToString() + " records");

                    foreach (spGetNeweggVolumePricingExport_Result l_dataRecord in l_listExportData)
                    {
                        l_iRecords++;
                        l_batchRecords++;

                        if (l_iRecords % l_iCommitCount == 0)
                            ReportStatus(0, l_iRecords.ToString() + " Records processed");

                        NeweggVolumeDiscountFeedRequest.ItemVolumeDiscountInfo l_objVolumeDiscountItem = new NeweggVolumeDiscountFeedRequest.ItemVolumeDiscountInfo
                        {
                            SellerPartNumber = l_dataRecord.SellerSku,
                            NeweggItemNumber = String.IsNullOrEmpty(l_dataRecord.MarketplaceSku) ? "" : l_dataRecord.MarketplaceSku,
                            VolumeActivation = l_dataRecord.VolumeActivation
                        };
                        // Tiers are added only when VolumeActivation is exactly the string "True",
                        // compared case-sensitively. Any other value, such as "true" or "False",
                        // sends the item with no tiers.
                        if (l_dataRecord.VolumeActivation == "True")
                        {
                            // Each tier takes its priority from its position (1 to 3) and always
                            // enables free shipping. Null bounds and prices become "" through
                            // nullable ToString. The per-tier shipping columns go into the file
                            // only, not into the feed.
                            l_objVolumeDiscountItem.DiscountSetting.AddTier(new NeweggVolumeDiscountFeedRequest.Tier
                            {
                                Priority = "1",
                                Quantity = l_dataRecord.Qty1LowerBound.ToString(),
                                SellingPrice = l_dataRecord.Qty1ListPrice.ToString(),
                                EnableFreeShipping = "1"
                            });
                            l_objVolumeDiscountItem.DiscountSetting.AddTier(new NeweggVolumeDiscountFeedRequest.Tier
                            {
                                Priority = "2",
                                Quantity = l_dataRecord.Qty2LowerBound.ToString(),
                                SellingPrice = l_dataRecord.Qty2ListPrice.ToString(),
                                EnableFreeShipping = "1"
                            });
                            l_objVolumeDiscountItem.DiscountSetting.AddTier(new NeweggVolumeDiscountFeedRequest.Tier
                            {
                                Priority = "3",
                                Quantity = l_dataRecord.Qty3LowerBound.ToString(),
                                SellingPrice = l_dataRecord.Qty3ListPrice.ToString(),
                                EnableFreeShipping = "1"
                            });
                        }
                        // The item is added whether or not tiers were attached, so deactivated
                        // rows are still sent, with only their activation value.
                        l_objVolumeDiscountFeed.AddItemToFeed(l_objVolumeDiscountItem);

                        bool l_isError = false;
                        StringBuilder l_strbFileRecord = new StringBuilder();
                        try
                        {

                            l_strbFileRecord.Append(l_dataRecord.SellerSku + l_strDelimiter);
                            l_strbFileRecord.Append(l_dataRecord.MarketplaceSku + l_strDelimiter);
                            l_strbFileRecord.Append(l_dataRecord.VolumeActivation + l_strDelimiter);
                            // Concatenating a null nullable value or a null string with the tab
                            // gives just the tab, so missing tier values become empty columns
                            // without explicit checks.
                            l_strbFileRecord.Append(l_dataRecord.Qty1LowerBound + l_strDelimiter);
                            l_strbFileRecord.Append(l_dataRecord.Qty1ListPrice + l_strDelimiter);
                            l_strbFileRecord.Append(l_dataRecord.Qty1Shipping + l_strDelimiter);
                            l_strbFileRecord.Append(l_dataRecord.Qty2LowerBound + l_strDelimiter);
                            l_strbFileRecord.Append(l_dataRecord.Qty2ListPrice + l_strDelimiter);
                            l_strbFileRecord.Append(l_dataRecord.Qty2Shipping + l_strDelimiter);
                            l_strbFileRecord.Append(l_dataRecord.Qty3LowerBound + l_strDelimiter);
                            l_strbFileRecord.Append(l_dataRecord.Qty3ListPrice + l_strDelimiter);
                            l_strbFileRecord.Append(l_dataRecord.Qty3Shipping);


                        }
                        catch (Exception)
                        {
                            l_isError = true;
                            AddError("An error occured attempting to create volume pricing for NeweggSku " + l_dataRecord.SellerSku);
                        }
                        if (!l_isError)
                        {
                            if (!l_objExportFile.WriteRowToFile(l_strbFileRecord.ToString(), l_dataRecord.SellerSku))
                            {
                                AddError("An error occured while trying to write NeweggSku " + l_dataRecord.SellerSku + " to file.");
                            }
                        }

                        // At 10,000 rows the feed is submitted, then a new feed and the next
                        // numbered file start. The new file's header comes from
                        // CreateVolumePricingExportFile, whose result is not checked here.
                        if (l_batchRecords == 10000)
                        {
                            ReportStatus(0, "10k records hit");
                            ReportStatus(0, "Submitting file " + l_objExportFile.ExportFileNameAndExtension);
                            volumePricingString = JsonConvert.SerializeObject(l_objVolumeDiscountFeed);
                            SubmitFeed("SubmitVolumeDiscountFeed", l_objExportFile.ExportFileNameAndExtension, l_batchRecords, volumePricingString);
                            //reset variables
                            l_batchRecords = 0;
                            i++;
                            volumePricingString = null;
                            ReportStatus(0, "Create new file to continue export");
                            l_objVolumeDiscountFeed = new NeweggVolumeDiscountFeedRequest.NeweggVolumeDiscountFeed();

                            l_strFileName = CalvinoEnterpriseLibrary.StringUtil.GetDictionaryValueByKey(TaskParams, "ExportFileName").Replace("Inventory", "VolumeDiscount") + "_" + i.ToString();
                            l_objExportFile = new FileExport(TaskName, CurrentTaskRunDate, l_strExportFilePath, l_strFileName);
                            CreateVolumePricingExportFile(l_objExportFile);
                        }

                    }

                    volumePricingString = JsonConvert.SerializeObject(l_objVolumeDiscountFeed);
                    // Runs after the loop even when the query returned no rows. In that case an
                    // empty feed with a count of 0 is submitted under the first file's name.
                    SubmitFeed("SubmitVolumeDiscountFeed", l_objExportFile.ExportFileNameAndExtension, l_batchRecords, volumePricingString);
                }
            }
            catch (Exception exc)
            {
                AddError("An error occured while creating Newegg Batch Volume Discount Updates. Error: " + exc.Message);
                return false;
            }
            finally
            {
                l_objVolumeDiscountFeed = null;
                volumePricingString = null;
                l_objExportFile = null;
            }
            return true;
        }

        /// <summary>
        /// Sends one serialized feed and reports whether it was accepted. A response containing
        /// "IsSuccess" is parsed, and its first entry's request id and status are logged against
        /// the sales channel, file name, time and record count. A null response, any other text, or
        /// an exception becomes an error that is recorded and emailed. The callers in this class do
        /// not check the result.
        /// </summary>
        private bool SubmitFeed(string feedType, string localFileName, int recordCount, string requestString)
        {
            bool l_isSuccess = true;
            string l_strEmailBody = null;

            ReportStatus(0, feedType + " feed to Newegg");

            try
            {
                // feedType, such as "SubmitInventoryFeed" or "SubmitPriceFeed", tells the client
                // which feed call to make. requestString is the JSON body built by the caller.
                var l_objResponseString = _mwsService.GetFeedSubmitRequestResponse(feedType, requestString);
                if (l_objResponseString != null)
                {
                    // This is an ordinal, case-sensitive substring test on the raw response. Any
                    // response containing the text counts, whatever the IsSuccess value is.
                    if (l_objResponseString.Contains("IsSuccess"))
                    {
                        // Only the first ResponseList entry is used. An empty list or a body that
                        // does not match NeweggFeedResponse.Root throws here, and the catch turns
                        // that into a submit error.
                        var responseList = JsonConvert.DeserializeObject<NeweggFeedResponse.Root>(l_objResponseString).ResponseBody.ResponseList[0];
                        using (var l_repoMarketplaceReportRequest = new MarketplaceReportRequestRepository())
                        {
                            // The log time is DateTime.Now at submission, not CurrentTaskRunDate,
                            // so batches from one run carry different times.
                            l_repoMarketplaceReportRequest.LogNeweggFeed(salesChannelId, feedType, localFileName, DateTime.Now, responseList.RequestId, responseList.RequestStatus, recordCount, General.ProcessorUserId);
                        }
                    }
                    else
                    {
                        l_strEmailBody = "Error occurred attempting to submit feed for file " + localFileName + "<br /><br />" + l_objResponseString;
                        l_isSuccess = false;
                    }
                }
                else
                {
                    // The response is null on this path, so the concatenation adds nothing after
                    // the file name.
                    l_strEmailBody = "Error occurred attempting to submit feed for file " + localFileName + "<br /><br />" + l_objResponseString;
                    l_isSuccess = false;
                }
            }
            catch (Exception exc)
            {
                // Only the exception message is kept, not the file name, so this email does not
                // say which batch failed.
                l_strEmailBody = "Caught Submit Feed Exception: " + exc.Message;
                l_isSuccess = false;
            }
            finally
            {
                // An error body is set on every failure path, so each failed submit both adds an
                // entry to TaskErrors and sends one email through EmailRepository.
                if (!String.IsNullOrEmpty(l_strEmailBody))
                {
                    AddError(l_strEmailBody);
                    using (var l_repoEmail = new EmailRepository())
                    {
                        l_repoEmail.SendEmail("NeweggFeedSubmitError", General.ProcessorEmailAddress, "feedalerts@mail.example", null, "Newegg Submit Feed Error", l_strEmailBody, General.ProcessorUserId);
                    }
                }
            }

            return l_isSuccess;
        }

        /// <summary>
        /// Overload for product listing rows that writes a single un-batched InventoryPrice file
        /// and sends no JSON feed. It matches the other overload except for its row fields and the
        /// LoadEmptyValuesFromParameters call made before the FTP upload.
        /// </summary>
        private bool CreateBatchInventoryPriceUpdates(List<spGetNeweggProductListings_Result> exportData)
        {
            string l_strFileName = CalvinoEnterpriseLibrary.StringUtil.GetDictionaryValueByKey(TaskParams, "ExportFileName").Replace("Inventory", "InventoryPrice");
            string l_strExportFilePath = CalvinoEnterpriseLibrary.StringUtil.GetDictionaryValueByKey(TaskParams, "ExportFilePath");

            var l_objExportFile = new FileExport(TaskName, CurrentTaskRunDate, l_strExportFilePath, l_strFileName);


            if (CreateBatchInventoryPriceExportFile(l_objExportFile))
            {
                ReportStatus(0, "Creating Batch Inventory Price Records for " + exportData.Count().ToString() + " records");
                try
                {
                    int l_iRecords = 0;
                    int l_iCommitCount = exportData.Count() <= 10000 ? 1000 : 2000;
                    string l_strDelimiter = "\t";
                    foreach (spGetNeweggProductListings_Result d in exportData)
                    {
                        l_iRecords++;
                        if (l_iRecords % l_iCommitCount == 0)
                            ReportStatus(0, l_iRecords.ToString() + " Records processed");
                        bool l_isError = false;
                        StringBuilder l_strbFileRecord = new StringBuilder();
                        try
                        {
                            l_strbFileRecord.Append(d.NeweggSku + l_strDelimiter);
                            l_strbFileRecord.Append(d.MarketplaceSku + l_strDelimiter);
                            l_strbFileRecord.Append(d.Currency + l_strDelimiter);
                            l_strbFileRecord.Append((d.Msrp.HasValue ? d.Msrp.Value.ToString("N2") : "") + l_strDelimiter);
                            l_strbFileRecord.Append((d.Map.HasValue ? d.Map.Value.ToString("N2") : "") + l_strDelimiter);
                            l_strbFileRecord.Append(d.CheckoutMap + l_strDelimiter);
                            // ListPrice is nullable and read through .Value. A null price throws,
                            // which the row's catch turns into an error, and that row is skipped.
                            l_strbFileRecord.Append(d.ListPrice.Value.ToString("N2") + l_strDelimiter);
                            l_strbFileRecord.Append(d.ListQuantity.ToString() + l_strDelimiter);
                            l_strbFileRecord.Append("Seller" + l_strDelimiter);
                            l_strbFileRecord.Append("free" + l_strDelimiter);
                            l_strbFileRecord.Append(d.ActivationMark);
                        }
                        catch (Exception)
                        {
                            l_isError = true;
                            AddError("An error occured attempting to create listing for NeweggSku " + d.NeweggSku);
                        }
                        if (!l_isError)
                        {
                            if (!l_objExportFile.WriteRowToFile(l_strbFileRecord.ToString(), d.NeweggSku))
                            {
                                AddError("An error occured while trying to write NeweggSku " + d.NeweggSku + " to file.");
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    AddError("An error occured while creating Newegg Batch Inventory Price Updates. Error: " + exc.Message);
                    return false;
                }
                finally
                {
                    if (TaskIsFtp)
                    {
                        ReportStatus(0, "Writing file to FTP Server");
                        string l_strFtpUrl = CalvinoEnterpriseLibrary.StringUtil.GetDictionaryValueByKey(TaskParams, "FtpUrl");
                        string l_strFtpUserId = CalvinoEnterpriseLibrary.StringUtil.GetDictionaryValueByKey(TaskParams, "FtpUserId");
                        string l_strFtpPassword = CalvinoEnterpriseLibrary.StringUtil.GetDictionaryValueByKey(TaskParams, "FtpPassword");
                        string l_strFtpFilePath = CalvinoEnterpriseLibrary.StringUtil.GetDictionaryValueByKey(TaskParams, "InventoryPriceFtpFilePath");
                        // Called with TaskParams after all rows are written and just before the
                        // upload. This happens only on the FTP path.
                        l_objExportFile.LoadEmptyValuesFromParameters(TaskParams);
                        if (l_objExportFile.WriteFileToFtpServer(l_strFtpUrl, l_strFtpFilePath, l_strFtpUserId, l_strFtpPassword))
                        {
                            ReportStatus(0, "Archiving file");
                            if (!l_objExportFile.ArchiveFile())
                            {
                                AddError("Failed to archive file " + l_objExportFile.ExportFileNameAndExtension);
                            }
                        }
                        else
                        {
                            AddError("Failed to Write File to Server: " + l_objExportFile.WriteFileToFtpServerError);
                            SendWriteToFtpFailedEmail(l_objExportFile.ExportFilePathAndName, l_objExportFile.WriteFileToFtpServerError);
                        }
                        l_objExportFile = null;
                    }
                    else
                    {
                        SendExportCompletedEmail(l_objExportFile.ExportFilePathAndName);
                    }
                }
            }
            else
            {
                AddError("Failed to create Export File");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes inventory rows into a FileExport the caller has already created. It adds no
        /// header and does no upload, so the caller owns the file's creation and delivery. The 15
        /// values per line line up with the 15 headers written by CreateExportFile.
        /// </summary>
        private bool CreateNeweggListings(FileExport fileExport, List<spGetNeweggInventoryExportData_Result> exportData)
        {
            ReportStatus(0, "Creating Newegg Inventory Records for " + exportData.Count().ToString() + " records");
            try
            {
                int l_iRecords = 0;
                int l_iCommitCount = exportData.Count() <= 10000 ? 1000 : 2000;
                string l_strDelimiter = "\t";
                foreach (spGetNeweggInventoryExportData_Result d in exportData)
                {
                    l_iRecords++;
                    if (l_iRecords % l_iCommitCount == 0)
                        ReportStatus(0, l_iRecords.ToString() + " Inventory Records processed");
                    // The middle try catches exceptions from WriteRowToFile itself. The inner try
                    // covers only formatting, so either kind of failure skips just that row.
                    try
                    {
                        bool l_isError = false;
                        StringBuilder l_strbFileRecord = new StringBuilder();
                        try
                        {
                            l_strbFileRecord.Append(d.SellerPartNbr + l_strDelimiter);
                            l_strbFileRecord.Append(d.MfgName + l_strDelimiter);
                            l_strbFileRecord.Append(d.MfgPartNo + l_strDelimiter);
                            l_strbFileRecord.Append(d.UPC + l_strDelimiter);
                            l_strbFileRecord.Append(d.NewEggItemNbr + l_strDelimiter);
                            l_strbFileRecord.Append(d.Currency + l_strDelimiter);
                            l_strbFileRecord.Append((d.Msrp.HasValue ? d.Msrp.Value.ToString("N2") : "") + l_strDelimiter);
                            l_strbFileRecord.Append((d.Map.HasValue ? d.Map.Value.ToString("N2") : "") + l_strDelimiter);
                            l_strbFileRecord.Append(d.CheckoutMap + l_strDelimiter);
                            l_strbFileRecord.Append(d.SellingPrice.ToString("N2") + l_strDelimiter);
                            l_strbFileRecord.Append(d.Shipping + l_strDelimiter);
                            l_strbFileRecord.Append(d.Inventory.ToString() + l_strDelimiter);
                            // The "1" fills the PackOrSets column, the thirteenth in
                            // CreateExportFile's header.
                            l_strbFileRecord.Append("1" + l_strDelimiter);
                            l_strbFileRecord.Append(d.ItemCondition + l_strDelimiter);
                            l_strbFileRecord.Append(d.ActivationMark);
                        }
                        catch (Exception)
                        {
                            l_isError = true;
                            AddError("An error occured attempting to create listing for SellerPartNbr " + d.SellerPartNbr);
                        }
                        if (!l_isError)
                        {
                            if (!fileExport.WriteRowToFile(l_strbFileRecord.ToString(), d.SellerPartNbr))
                            {
                                AddError("An error occured while trying to write SellerPartNbr " + d.SellerPartNbr + " to file.");
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        AddError("An error occured while trying to create Newegg Inventory Record for SellerPartNbr " + d.SellerPartNbr + ". Error: " + exc.Message);
                    }
                }
            }
            catch (Exception exc)
            {
                AddError("An error occured while creating Newegg Inventory Records. Error: " + exc.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes only rows with an empty MarketplaceSku. When there are none it writes nothing and
        /// returns true. The progress interval comes from the full list's size while the counter
        /// counts only the filtered rows: 15,000 rows with 3,000 filtered gives an interval of
        /// 2,000 and one report.
        /// </summary>
        private bool CreateNeweggListings(FileExport fileExport, List<spGetNeweggProductListings_Result> exportData)
        {
            if (exportData.Where(d => String.IsNullOrEmpty(d.MarketplaceSku)).Any())
            {
                ReportStatus(0, "Creating Newegg Inventory Records for " + exportData.Where(d => String.IsNullOrEmpty(d.MarketplaceSku)).Count().ToString() + " records");
                try
                {
                    int l_iRecords = 0;
                    int l_iCommitCount = exportData.Count() <= 10000 ? 1000 : 2000;
                    string l_strDelimiter = "\t";
                    foreach (spGetNeweggProductListings_Result d in exportData.Where(d => String.IsNullOrEmpty(d.MarketplaceSku)))
                    {
                        l_iRecords++;
                        if (l_iRecords % l_iCommitCount == 0)
                            ReportStatus(0, l_iRecords.ToString() + " Inventory Records processed");
                        try
                        {
                            bool l_isError = false;
                            StringBuilder l_strbFileRecord = new StringBuilder();
                            try
                            {
                                l_strbFileRecord.Append(d.NeweggSku + l_strDelimiter);
                                l_strbFileRecord.Append(d.MfgName + l_strDelimiter);
                                l_strbFileRecord.Append(d.MfgPartNo + l_strDelimiter);
                                l_strbFileRecord.Append(d.Upc + l_strDelimiter);
                                // Always empty here because of the filter above, but the tab keeps
                                // the item-number column in place.
                                l_strbFileRecord.Append(d.MarketplaceSku + l_strDelimiter);
                                l_strbFileRecord.Append(d.Currency + l_strDelimiter);
                                l_strbFileRecord.Append((d.Msrp.HasValue ? d.Msrp.Value.ToString("N2") : "") + l_strDelimiter);
                                l_strbFileRecord.Append((d.Map.HasValue ? d.Map.Value.ToString("N2") : "") + l_strDelimiter);
                                l_strbFileRecord.Append(d.CheckoutMap + l_strDelimiter);
                                // A null ListPrice throws on .Value. The row's catch records it,
                                // and that row is skipped.
                                l_strbFileRecord.Append(d.ListPrice.Value.ToString("N2") + l_strDelimiter);
                                l_strbFileRecord.Append(d.Shipping + l_strDelimiter);
                                l_strbFileRecord.Append(d.ListQuantity.ToString() + l_strDelimiter);
                                l_strbFileRecord.Append("1" + l_strDelimiter);
                                l_strbFileRecord.Append(d.ItemCondition + l_strDelimiter);
                                l_strbFileRecord.Append(d.ActivationMark);
                            }
                            catch (Exception)
                            {
                                l_isError = true;
                                AddError("An error occured attempting to create listing for NeweggSku " + d.NeweggSku);
                            }
                            if (!l_isError)
                            {
                                if (!fileExport.WriteRowToFile(l_strbFileRecord.ToString(), d.NeweggSku))
                                {
                                    AddError("An error occured while trying to write SellerPartNbr " + d.NeweggSku + " to file.");
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            AddError("An error occured while trying to create Newegg Inventory Record for SellerPartNbr " + d.NeweggSku + ". Error: " + exc.Message);
                        }
                    }
                }
                catch (Exception exc)
                {
                    AddError("An error occured while creating Newegg Inventory Records. Error: " + exc.Message);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Writes the header for the 15-column inventory file: a "Version=2.0" line, then the
        /// headers joined by tabs with no trailing tab. The CreateFile result is not checked, so
        /// this returns false only when an exception is thrown.
        /// </summary>
        private bool CreateExportFile(FileExport fileExport)
        {
            ReportStatus(0, "Creating Newegg Inventory Export File");
            string l_strDelimiter = "\t";
            try
            {
                StringBuilder l_strbFileHeader = new StringBuilder();
                l_strbFileHeader.Append("Version=2.0");
                l_strbFileHeader.AppendLine();
                l_strbFileHeader.Append(NeweggInventoryFileDefinition.SellerPartNbrHeader + l_strDelimiter);
                l_strbFileHeader.Append(NeweggInventoryFileDefinition.MfgNameHeader + l_strDelimiter);
                l_strbFileHeader.Append(NeweggInventoryFileDefinition.MfgPartNoHeader + l_strDelimiter);
                l_strbFileHeader.Append(NeweggInventoryFileDefinition.UpcHeader + l_strDelimiter);
                l_strbFileHeader.Append(NeweggInventoryFileDefinition.NewEggItemNbrHeader + l_strDelimiter);
                l_strbFileHeader.Append(NeweggInventoryFileDefinition.CurrencyHeader + l_strDelimiter);
                l_strbFileHeader.Append(NeweggInventoryFileDefinition.MsrpHeader + l_strDelimiter);
                l_strbFileHeader.Append(NeweggInventoryFileDefinition.MapHeader + l_strDelimiter);
                l_strbFileHeader.Append(NeweggInventoryFileDefinition.CheckoutMapHeader + l_strDelimiter);
                l_strbFileHeader.Append(NeweggInventoryFileDefinition.SellingPriceHeader + l_strDelimiter);
                l_strbFileHeader.Append(NeweggInventoryFileDefinition.ShippingHeader + l_strDelimiter);
                l_strbFileHeader.Append(NeweggInventoryFileDefinition.InventoryHeader + l_strDelimiter);
                l_strbFileHeader.Append(NeweggInventoryFileDefinition.PackOrSetsHeader + l_strDelimiter);
                l_strbFileHeader.Append(NeweggInventoryFileDefinition.ItemConditionHeader + l_strDelimiter);
                l_strbFileHeader.Append(NeweggInventoryFileDefinition.ActivationMarkHeader);
                fileExport.CreateFile(l_strbFileHeader.ToString());
            }
            catch (Exception exc)
            {
                AddError("An error occured while trying to create Export File: " + exc.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the predefined volume-pricing header. The CreateFile result is discarded, so the
        /// callers see false only when an exception is thrown.
        /// </summary>
        private bool CreateVolumePricingExportFile(FileExport fileExport)
        {
            ReportStatus(0, "Creating Newegg Batch Volume Pricing Export File");
            try
            {
                StringBuilder l_strbFileHeader = new StringBuilder();
                l_strbFileHeader.Append(NeweggBatchVolumePriceFileDefinition.FileHeader);
                fileExport.CreateFile(l_strbFileHeader.ToString());
            }
            catch (Exception exc)
            {
                AddError("An error occured while trying to create Export File: " + exc.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the overwrite text line, then 11 tab-separated headers whose order matches the 11
        /// values per line in the InventoryPrice builders: the fixed "Seller" and "free" fall under
        /// FulfillmentOption and Shipping. Only an exception makes this return false.
        /// </summary>
        private bool CreateBatchInventoryPriceExportFile(FileExport fileExport)
        {
            ReportStatus(0, "Creating Newegg Batch Inventory Price Export File");
            string l_strDelimiter = "\t";
            try
            {
                StringBuilder l_strbFileHeader = new StringBuilder();
                l_strbFileHeader.Append(NeweggBatchInventoryPriceFileDefinition.OverwriteStaticText);
                l_strbFileHeader.AppendLine();
                l_strbFileHeader.Append(NeweggBatchInventoryPriceFileDefinition.SellerPartNbrHeader + l_strDelimiter);
                l_strbFileHeader.Append(NeweggBatchInventoryPriceFileDefinition.NewEggItemNbrHeader + l_strDelimiter);
                l_strbFileHeader.Append(NeweggBatchInventoryPriceFileDefinition.CurrencyHeader + l_strDelimiter);
                l_strbFileHeader.Append(NeweggBatchInventoryPriceFileDefinition.MsrpHeader + l_strDelimiter);
                l_strbFileHeader.Append(NeweggBatchInventoryPriceFileDefinition.MapHeader + l_strDelimiter);
                l_strbFileHeader.Append(NeweggBatchInventoryPriceFileDefinition.CheckoutMapHeader + l_strDelimiter);
                l_strbFileHeader.Append(NeweggBatchInventoryPriceFileDefinition.SellingPriceHeader + l_strDelimiter);
                l_strbFileHeader.Append(NeweggBatchInventoryPriceFileDefinition.InventoryHeader + l_strDelimiter);
                l_strbFileHeader.Append(NeweggBatchInventoryPriceFileDefinition.FulfillmentOptionHeader + l_strDelimiter);
                l_strbFileHeader.Append(NeweggBatchInventoryPriceFileDefinition.ShippingHeader + l_strDelimiter);
                l_strbFileHeader.Append(NeweggBatchInventoryPriceFileDefinition.ActivationMarkHeader);
                fileExport.CreateFile(l_strbFileHeader.ToString());
            }
            catch (Exception exc)
            {
                AddError("An error occured while trying to create Export File: " + exc.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Asks the database to build this task's listing rows for the run date and zero-quantity
        /// setting before anything is fetched. A failure marks the task Failed, which keeps
        /// TaskLastRunFileDate from moving forward in DoWorkV2 and makes both fetch methods skip
        /// their read.
        /// </summary>
        private bool CreateListingsExportData()
        {
            bool l_isSuccess = true;
            ReportStatus(0, "Creating Newegg Product Listings");
            try
            {
                using (var l_repoSalesChannel = new SalesChannelRespository())
                {
                    l_repoSalesChannel.CreateNeweggInventoryListings(TaskId, ZeroQtyExport, CurrentTaskRunDate, General.ProcessorUserId);
                }
            }
            catch (Exception exc)
            {
                // The message includes the full text of the innermost exception, which is often
                // the database error that explains the failure.
                AddError("An error occured while trying to Create Newegg Product Listings.<br />Error: " + exc.Message + "  --- Base Exception:" + exc.GetBaseException().ToString());
                l_isSuccess = false;
                TaskStatus = TaskStatusEnum.Failed;
            }
            return l_isSuccess;
        }

        /// <summary>
        /// Builds the listings and then reads them in the spGetNeweggProductListings_Result shape.
        /// It returns an empty list when either step fails, with the task marked Failed.
        /// </summary>
        private List<spGetNeweggProductListings_Result> FetchNeweggProductListings(bool zeroQtyExport)
        {
            List<spGetNeweggProductListings_Result> l_listExportData = new List<spGetNeweggProductListings_Result>();
            if(CreateListingsExportData())
            {
                ReportStatus(0, "Fetching Newegg Inventory Records");
                try
                {
                    using (var l_repoSalesChannel = new SalesChannelRespository())
                    {
                        l_listExportData = l_repoSalesChannel.GetNeweggProductListings(TaskId, zeroQtyExport, CurrentTaskRunDate, General.ProcessorUserId).ToList();
                    }
                }
                catch (Exception exc)
                {
                    exc.GetBaseException().ToString();
                    AddError("An error occured while attempting to FetchNeweggProductListings New Process. Error: " + exc.Message);
                    TaskStatus = TaskStatusEnum.Failed;
                }
            }
            return l_listExportData;
        }

        /// <summary>
        /// The fetch DoWorkV2 uses. It builds the listings and then reads the update rows carrying
        /// the ExportQuantityChange, ExportPriceChange and ExportItemCreation flags. It returns an
        /// empty list rather than null when either step fails.
        /// </summary>
        private List<spGetNeweggProductListingUpdates_Result> FetchNeweggProductListingsV2(bool zeroQtyExport)
        {
            List<spGetNeweggProductListingUpdates_Result> l_listExportData = new List<spGetNeweggProductListingUpdates_Result>();
            if (CreateListingsExportData())
            {
                ReportStatus(0, "Fetching Newegg Inventory Records");
                try
                {
                    using (var l_repoSalesChannel = new SalesChannelRespository())
                    {
                        l_listExportData = l_repoSalesChannel.GetNeweggProductListingUpdates(TaskId, zeroQtyExport, CurrentTaskRunDate, General.ProcessorUserId).ToList();
                    }
                }
                catch (Exception exc)
                {
                    exc.GetBaseException().ToString();
                    AddError("An error occured while attempting to FetchNeweggProductListingUpdates New Process. Error: " + exc.Message);
                    // Marking the task Failed here keeps that status through DoWorkV2's finally
                    // block, which only replaces Unkown.
                    TaskStatus = TaskStatusEnum.Failed;
                }
            }
            return l_listExportData;
        }

        /// <summary>
        /// Reads inventory export rows by task and zero-quantity flag through
        /// MarketplaceRepository. It does not build listings first or pass a run date. On failure
        /// it returns an empty list and marks the task Failed.
        /// </summary>
        private List<spGetNeweggInventoryExportData_Result> FetchNeweggInventoryRecords(bool zeroQtyExport)
        {
            ReportStatus(0, "Fetching Newegg Inventory Records");
            List<spGetNeweggInventoryExportData_Result> l_listExportData = new List<spGetNeweggInventoryExportData_Result>();
            try
            {
                using (var l_repoMarketplace = new MarketplaceRepository())
                {
                    l_listExportData = l_repoMarketplace.GetNeweggInventoryExportData(TaskId, zeroQtyExport);
                }
            }
            catch (Exception exc)
            {
                AddError("An error occured while attempting to GetNeweggInventoryRecords. Error: " + exc.Message);
                TaskStatus = TaskStatusEnum.Failed;
            }
            return l_listExportData;
        }

        /// <summary>
        /// Reads the credentials and sales channel id from TaskParams and builds the client, once
        /// per instance. Any exception records an error and leaves _webServiceSetup false, so the
        /// run goes on without a client and every later SubmitFeed fails and reports.
        /// </summary>
        private void SetupTaskAndWebService()
        {
            try
            {
                if (!_webServiceSetup)
                {
                    apiAuthorizationId = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_API_AUTHORIZATION_ID)).Value;
                    secretKey = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_SECRET_KEY)).Value;
                    sellerId = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_SELLER_ID)).Value;
                    // Convert.ToInt32 throws on non-numeric text. Because this runs before the
                    // client is built, a bad sales channel id also leaves _mwsService null.
                    salesChannelId = Convert.ToInt32(TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_SALESCHANNEL_ID)).Value);

                    // The client receives only the authorization id, secret key and seller id.
                    _mwsService = new NeweggMarketplaceWebServiceClient(apiAuthorizationId, secretKey, sellerId);
                    _webServiceSetup = true;
                }
            }
            catch (Exception exc)
            {
                AddError("An error occured while setting up the web service.<br />Error: " + exc.Message);
            }
        }
    
    }
}

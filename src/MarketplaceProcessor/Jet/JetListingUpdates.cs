/*
 * Pushes catalog changes for the sales channel named "Jet" out as bulk JSON upload files. DoWork
 * loads settings and has a stored procedure create missing listings. It then pulls new or changed
 * products and, separately, listings whose price or quantity changed since the last run date. Each
 * set becomes one JSON text from a Build*UploadList method, is written to a temp file by
 * CreateBulkUploadFile and is sent by UploadBulkFile, which polls until the service reports a
 * final status. Settings read in DoWork are kept in fields that the helper methods read, and the
 * run date saved in the finally block decides which changes the next run picks up.
 */
using System;
using System.Collections.Generic;
using VaultDbModel;
using SyteFen.BLL;
using System.Linq;
using VaultDataLayer.Repositories;
using System.IO;
using SyteFen.BLL.Models;
using VaultDataLayer;
using Calvino.IntegrationLibrary.Jet;
using Calvino.EnterpriseLibrary;
using Email = Calvino.EnterpriseLibrary.Email;
using System.Configuration;
using System.Text;
using Newtonsoft.Json;
using VaultDataLayer.HelperClasses;
using Ionic.Zip;
using System.Runtime.InteropServices;
using System.IO.Compression;
using System.Threading;

namespace SyteFen.MarketplaceProcessor.Jet
{
    /// <summary>
    /// Runs as a BaseWorker task; its fields are filled partly by the constructor and partly at the
    /// start of DoWork, so the helper methods depend on DoWork's setup having run.
    /// </summary>
    public class JetListingUpdates : BaseWorker
    {
        /// <summary>
        /// Id of the sales channel named "Jet", looked up once in the constructor and passed to the
        /// listing creation and price/quantity queries.
        /// </summary>
        private int SalesChannelId;
        private int BatchSize;
        private DateTime CurrentTaskRunDate;
        private string JetDateFormat;
        private int CommandTimeout;
        private int JetReportWaitTime;
        private int JetUploadWaitTime;
        private DateTime CurrentTaskRunTime;
        /// <summary>
        /// Comma-separated node ids from the JetfulfillmentNodeId setting; GetFulfillmentNodeList
        /// splits it, and it stays empty until DoWork loads it.
        /// </summary>
        string fulfillmentNodes = string.Empty;
        /// <summary>
        /// Passed unchanged to spGetNewJetProductListings; the New-to-Pending status change after
        /// the SKU upload only runs while this text contains "New".
        /// </summary>
        string ProductStatusToQueryFor = "New,Active,Pending";
        /// <summary>
        /// Both DoWork's appSettings and JetConfigHelper's connection settings are read from this
        /// file.
        /// </summary>
        string ConfigFileName = "3P.config";
        private string tempFilePath = Path.GetTempPath();
        private List<int> ProductSalesChannelList = new List<int>();
        public JetListingUpdates()
        {
            using (VaultDbContext VaultDbContext = new VaultDbContext())
            {
                // FirstOrDefault returns null when no channel has the name "Jet", so reading
                // SalesChannelId then throws and the worker cannot be constructed.
                SalesChannelId = VaultDbContext.SalesChannels
                    .FirstOrDefault(w => w.Name == "Jet").SalesChannelId;
            }

            // Gives AddError and the finally block in DoWork a list to work with.
            if (TaskErrors == null)
            {
                TaskErrors = new List<string>();
            }
        }

        public override void DoWork()
        {
            // Handed to spCreateJetProductListings as the time of this run.
            CurrentTaskRunTime = DateTime.Now;
            LogHelper.LogEnter();
            AppSettingsSection appSettings = ConfigUtil.GetConfigFileSection(ConfigFileName, "appSettings");

            // Each of these keys must be present: a missing key makes the indexer return null and
            // .Value throw before the try block is entered, so the finally block does not run for
            // it.
            BatchSize = Convert.ToInt32(appSettings.Settings["JetBatchSize"].Value);
            CommandTimeout = Convert.ToInt32(appSettings.Settings["JetCommandTimeout"].Value);
            fulfillmentNodes = appSettings.Settings["JetfulfillmentNodeId"].Value;
            JetDateFormat = appSettings.Settings["JetDateFormat"].Value;
            JetReportWaitTime = Convert.ToInt32(appSettings.Settings["JetReportWaitTime"].Value);
            JetUploadWaitTime = Convert.ToInt32(appSettings.Settings["JetUploadWaitTime"].Value);

            // Without a saved file date the window starts one hour before now; otherwise every
            // change after the last run that advanced TaskLastRunFileDate is picked up.
            DateTime LastRunDate;
            if (TaskLastRunFileDate.HasValue == false)
            {
                LastRunDate = DateTime.Now.AddHours(-1);
            }
            else
            {
                LastRunDate = TaskLastRunFileDate.Value;
            }
            // Taken before any query runs; the finally block stores it as the next run's starting
            // point, so the next window begins at this moment rather than at the end of the run.
            DateTime ReturnLastRunDate = DateTime.Now;

            try
            {
                ReportStatus(0, "Start Creating Jet Product Listings");
                //Create new listings if they don't already exist
                using (var takeHawk = new VaultDbContext())
                {
                    takeHawk.Database.CommandTimeout = CommandTimeout;
                    LogHelper.LogInfo("Starting spCreateJetProductListings");
                    // Creates listings that don't exist yet, which must happen before the query
                    // below so that new listings are included in this run's SKU upload.
                    takeHawk.spCreateJetProductListings(TaskId, SalesChannelId, ZeroQtyExport, CurrentTaskRunTime, General.ProcessorUserId);
                    LogHelper.LogInfo("Ending spCreateJetProductListings");
                }
                //Get New Products and Updates to existing products
                ReportStatus(0, "Start Get New Jet Product Listings");
                // BatchSize and the status list are handed to the stored procedure; the date
                // filter below then decides which returned rows are sent as SKU updates.
                List<spGetNewJetProductListings_Result> NewProductList = GetJetNewProductList(LastRunDate, BatchSize, ProductStatusToQueryFor);
                // Uses the same ProductModifyDate filter as BuildSkuUploadList, so the reported
                // count matches the number of objects written to the file.
                int totalSkuRecords = NewProductList.Where(w => w.ProductModifyDate > LastRunDate).Count();

                // Nothing is built or uploaded when no product changed after LastRunDate.
                if (totalSkuRecords > 0)
                {
                    ReportStatus(0, "Processing " + totalSkuRecords.ToString() + " SKU Updates");
                    string SkuDataLine = BuildSkuUploadList(NewProductList, LastRunDate);
                    //create the file
                    string SkuFilePath = BuildFileName(FileUploadTypes.SkuUpdates.ToString());
                    CreateBulkUploadFile(SkuDataLine, SkuFilePath);
                    //upload
                    UploadBulkFile(SkuFilePath, FileUploadTypes.SkuUpdates.ToString());
                    // Reached only after UploadBulkFile returns, which happens only on a
                    // Processed_successfully status; a failed upload throws past this line and
                    // leaves those listings in New for the next run.
                    if (ProductStatusToQueryFor.Contains("New"))
                        UpdateProductListingSalesChannelStatus(NewProductList, "New", "Pending");
                }

                //Get all saleschannel price and quantity updates
                ReportStatus(0, "Start Jet Product Listings with Price or Qty Updates");
                List<ProductListingSalesChannel> UpdatedProductListings = new List<ProductListingSalesChannel>();
                using (ProductListingSalesChannelRepository plscRepo = new ProductListingSalesChannelRepository())
                {
                    // One query feeds both the quantity and the price files; each is filtered
                    // below by its own modify date, so a listing whose price and quantity both
                    // changed appears in both files.
                    UpdatedProductListings = plscRepo.AllProductListingPriceAndQtyUpdatesForSalesChannel(LastRunDate, SalesChannelId).ToList();
                }
                if (UpdatedProductListings != null && UpdatedProductListings.Any())
                {
                    ReportStatus(0, UpdatedProductListings.Count.ToString() + " total qty & price updates");
                    var QtyProductListingsCount = UpdatedProductListings.Where(w => w.QuantityModifyDate > LastRunDate).Count();
                    if (QtyProductListingsCount > 0)
                    {
                        ReportStatus(0, "Processing " + QtyProductListingsCount.ToString() + " Quantity Updates");
                        // Uses the ProductListingSalesChannel overload, which keys each object by
                        // ProductListingId rather than by merchant SKU.
                        string itemQtyDataLine = BuildQtyUploadList(UpdatedProductListings, LastRunDate);
                        //create the file
                        string QtyFilePath = BuildFileName(FileUploadTypes.QtyUpdates.ToString());
                        CreateBulkUploadFile(itemQtyDataLine, QtyFilePath);
                        //upload
                        UploadBulkFile(QtyFilePath, FileUploadTypes.QtyUpdates.ToString());
                    }
                    var PriceUpdatedProductListings = UpdatedProductListings.Where(w => w.ListPriceModifyDate > LastRunDate).Count();
                    if (PriceUpdatedProductListings > 0)
                    {
                        ReportStatus(0, "Processing " + PriceUpdatedProductListings.ToString() + " Price Updates");
                        string itemPriceDataLine = BuildPriceUploadList(UpdatedProductListings, LastRunDate);
                        //create the file
                        string PriceFilePath = BuildFileName(FileUploadTypes.PriceUpdates.ToString());
                        CreateBulkUploadFile(itemPriceDataLine, PriceFilePath);
                        //upload
                        UploadBulkFile(PriceFilePath, FileUploadTypes.PriceUpdates.ToString());
                    }
                }
                LogHelper.LogExit();
                return;
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex);
                // The message uses HTML tags because it becomes a list item in the error email
                // built in the finally block.
                AddError("An error occured while DoWork.<br />Error: " + ex.Message + "<br />BaseException:" + ex.GetBaseException().ToString());
                TaskStatus = TaskStatusEnum.Failed;
                return;
            }
            finally
            {
                // Runs on success and failure alike: any collected error sends one email listing
                // them all.
                if (TaskErrors.Any())
                {
                    StringBuilder body = new StringBuilder();
                    body.Append("Errors while performing " + TaskName + "<br />");
                    body.Append("<ul>");
                    foreach (string error in TaskErrors)
                    {
                        body.Append("<li>" + error + "</li>");
                    }
                    body.Append("</ul>");
                    Email.SendErrorEmail(General.ProcessorName, TaskName, body.ToString());
                    // Unkown means no earlier step set a status; a Failed status set by the catch
                    // block is left as it is.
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

                // After Failed or Cancelled only TaskLastRunDate moves; TaskLastRunFileDate keeps
                // its old value, so the next run re-reads the same window and sends those changes
                // again. Completed and CompletedWithErrors advance both dates.
                if (TaskStatus == TaskStatusEnum.Failed || TaskStatus == TaskStatusEnum.Cancelled)
                {
                    TaskLastRunDate = ReturnLastRunDate;
                }
                else
                {
                    TaskLastRunFileDate = ReturnLastRunDate;
                    TaskLastRunDate = ReturnLastRunDate;
                }
            }
        }

        /// <summary>
        /// Runs spGetNewJetProductListings with the shared CommandTimeout and materializes the rows
        /// with ToList before the context is disposed, since the caller reads them after this
        /// method returns.
        /// </summary>
        public List<spGetNewJetProductListings_Result> GetJetNewProductList(DateTime LastRunDate, int BatchSize, string status)
        {
            LogHelper.LogEnter();
            using (VaultDbContext VaultDbContext = new VaultDbContext())
            {
                VaultDbContext.Database.CommandTimeout = CommandTimeout;
                LogHelper.LogInfo("Starting spGetNewJetProductListings");
                var procResult = VaultDbContext.spGetNewJetProductListings(LastRunDate, BatchSize, status);
                LogHelper.LogInfo("Ending spGetNewJetProductListings");
                LogHelper.LogExit();
                return procResult.ToList();
            }
        }

        /// <summary>
        /// Builds one JSON object per listing whose quantity changed after LastRunDate and appends
        /// them with no separator; CreateBulkUploadFile later joins them into one object. Each
        /// listing gets one fulfillment node entry per configured node, all with the same quantity:
        /// nodes "A,B" and Quantity 5 give two entries, A with 5 and B with 5. No configured nodes
        /// gives an empty fulfillment_nodes array.
        /// </summary>
        public string BuildQtyUploadList(List<ProductListingSalesChannel> productListings, DateTime LastRunDate)
        {
            LogHelper.LogEnter();
            StringBuilder QtyDataLine = new StringBuilder();
            foreach (var prod in productListings.Where(w => w.QuantityModifyDate > LastRunDate))
            {
                var FulfillmentNodeList = new List<Fulfillment_Nodes>();
                foreach (var fulfillmentNodeId in this.GetFulfillmentNodeList())
                {
                    Fulfillment_Nodes newFulfillmentNode = new Fulfillment_Nodes()
                    {
                        fulfillment_node_id = fulfillmentNodeId,
                        quantity = prod.Quantity
                    };
                    FulfillmentNodeList.Add(newFulfillmentNode);
                }
                SkuQuantityUpdates newItemQuantity = new SkuQuantityUpdates()
                {
                    fulfillment_nodes = FulfillmentNodeList.ToArray()
                };
                MerchantSkuForBulkQuantityUploads newQuantityDataObject = new MerchantSkuForBulkQuantityUploads()
                {
                    MerchantSku = newItemQuantity
                };

                // The resolver receives the object, the property name "MerchantSku" and this
                // listing's ProductListingId; a new one is made for every listing.
                CustomDataContractResolver jsonHeler = new CustomDataContractResolver(newQuantityDataObject, "MerchantSku", prod.ProductListingId.ToString());
                // DefaultSettings is global to Newtonsoft.Json and the parameterless
                // SerializeObject call below reads it, so it is reassigned with this listing's
                // resolver before each serialization. Formatting.None keeps each object on one
                // line and null properties are left out.
                JsonConvert.DefaultSettings = () => new JsonSerializerSettings
                {
                    Formatting = Formatting.None,
                    NullValueHandling = NullValueHandling.Ignore,
                    ContractResolver = jsonHeler
                };
                string strObj = JsonConvert.SerializeObject(newQuantityDataObject);
                QtyDataLine.Append(strObj);
            }
            LogHelper.LogExit();
            return QtyDataLine.ToString();
        }
        /// <summary>
        /// Same output as the overload above but for stored procedure rows, with
        /// user_defined_merchant_sku handed to the resolver instead of ProductListingId.
        /// </summary>
        public string BuildQtyUploadList(List<spGetNewJetProductListings_Result> NewProductList, DateTime LastRunDate)
        {
            LogHelper.LogEnter();
            StringBuilder QtyDataLine = new StringBuilder();
            foreach (var prod in NewProductList.Where(w => w.QuantityModifyDate > LastRunDate))
            {
                var FulfillmentNodeList = new List<Fulfillment_Nodes>();
                foreach (var fulfillmentNodeId in this.GetFulfillmentNodeList())
                {
                    Fulfillment_Nodes newFulfillmentNode = new Fulfillment_Nodes()
                    {
                        fulfillment_node_id = fulfillmentNodeId,
                        quantity = prod.Quantity
                    };
                    FulfillmentNodeList.Add(newFulfillmentNode);
                }
                SkuQuantityUpdates newItemQuantity = new SkuQuantityUpdates()
                {
                    fulfillment_nodes = FulfillmentNodeList.ToArray()
                };
                MerchantSkuForBulkQuantityUploads newQuantityDataObject = new MerchantSkuForBulkQuantityUploads()
                {
                    MerchantSku = newItemQuantity
                };
                CustomDataContractResolver jsonHeler = new CustomDataContractResolver(newQuantityDataObject, "MerchantSku", prod.user_defined_merchant_sku.ToString());
                JsonConvert.DefaultSettings = () => new JsonSerializerSettings
                {
                    Formatting = Formatting.None,
                    NullValueHandling = NullValueHandling.Ignore,
                    ContractResolver = jsonHeler
                };
                string strObj = JsonConvert.SerializeObject(newQuantityDataObject);
                QtyDataLine.Append(strObj);
            }
            LogHelper.LogExit();
            return QtyDataLine.ToString();
        }

        /// <summary>
        /// Builds the price objects for listings whose list price changed after LastRunDate;
        /// ListPrice is cast to float and written both as the top-level price and as each node's
        /// fulfillment_node_price, so nodes "A,B" give one price plus two node entries carrying
        /// that same value.
        /// </summary>
        public string BuildPriceUploadList(List<ProductListingSalesChannel> productListings, DateTime LastRunDate)
        {
            LogHelper.LogEnter();
            StringBuilder PriceDataLine = new StringBuilder();
            foreach (var prod in productListings.Where(w => w.ListPriceModifyDate > LastRunDate))
            {
                var FulfillmentNodeList = new List<Fulfillment_Nodes>();
                foreach (var fulfillmentNodeId in this.GetFulfillmentNodeList())
                {
                    Fulfillment_Nodes newFulfillmentNode = new Fulfillment_Nodes()
                    {
                        fulfillment_node_id = fulfillmentNodeId,
                        fulfillment_node_price = (float)prod.ListPrice
                    };
                    FulfillmentNodeList.Add(newFulfillmentNode);
                }
                SkuPriceUpdates newPrice = new SkuPriceUpdates()
                {
                    fulfillment_nodes = FulfillmentNodeList.ToArray(),
                    price = (float)prod.ListPrice
                };
                MerchantSkuForBulkPriceUpdates newPriceDataObject = new MerchantSkuForBulkPriceUpdates()
                {
                    MerchantSku = newPrice
                };
                CustomDataContractResolver jsonHeler = new CustomDataContractResolver(newPriceDataObject, "MerchantSku", prod.ProductListingId.ToString());
                JsonConvert.DefaultSettings = () => new JsonSerializerSettings
                {
                    Formatting = Formatting.None,
                    NullValueHandling = NullValueHandling.Ignore,
                    ContractResolver = jsonHeler
                };
                string strObj = JsonConvert.SerializeObject(newPriceDataObject);
                PriceDataLine.Append(strObj);
            }
            LogHelper.LogExit();
            return PriceDataLine.ToString();
        }
        /// <summary>
        /// Row version of the price builder; ListPrice is nullable here and .Value throws
        /// InvalidOperationException for a row without a price, so every row passing the date
        /// filter needs one.
        /// </summary>
        public string BuildPriceUploadList(List<spGetNewJetProductListings_Result> NewProductList, DateTime LastRunDate)
        {
            LogHelper.LogEnter();
            StringBuilder PriceDataLine = new StringBuilder();
            foreach (var prod in NewProductList.Where(w => w.ListPriceModifyDate > LastRunDate))
            {
                var FulfillmentNodeList = new List<Fulfillment_Nodes>();
                foreach (var fulfillmentNodeId in this.GetFulfillmentNodeList())
                {
                    Fulfillment_Nodes newFulfillmentNode = new Fulfillment_Nodes()
                    {
                        fulfillment_node_id = fulfillmentNodeId,
                        fulfillment_node_price = (float)prod.ListPrice.Value
                    };
                    FulfillmentNodeList.Add(newFulfillmentNode);
                }
                SkuPriceUpdates newPrice = new SkuPriceUpdates()
                {
                    fulfillment_nodes = FulfillmentNodeList.ToArray(),
                    price = (float)prod.ListPrice.Value
                };
                MerchantSkuForBulkPriceUpdates newPriceDataObject = new MerchantSkuForBulkPriceUpdates()
                {
                    MerchantSku = newPrice
                };
                CustomDataContractResolver jsonHeler = new CustomDataContractResolver(newPriceDataObject, "MerchantSku", prod.user_defined_merchant_sku.ToString());
                JsonConvert.DefaultSettings = () => new JsonSerializerSettings
                {
                    Formatting = Formatting.None,
                    NullValueHandling = NullValueHandling.Ignore,
                    ContractResolver = jsonHeler
                };
                string strObj = JsonConvert.SerializeObject(newPriceDataObject);
                PriceDataLine.Append(strObj);
            }
            LogHelper.LogExit();
            return PriceDataLine.ToString();
        }

        /// <summary>
        /// Builds one full SKU object per product changed after LastRunDate, keyed by
        /// user_defined_merchant_sku. Product codes are added only when present: a row with UPC and
        /// GTIN yields two codes, one with neither yields an empty array.
        /// </summary>
        public string BuildSkuUploadList(List<spGetNewJetProductListings_Result> NewProductList, DateTime LastRunDate)
        {
            LogHelper.LogEnter();
            StringBuilder SkuDataLine = new StringBuilder();
            foreach (var prod in NewProductList.Where(w => w.ProductModifyDate > LastRunDate))
            {
                var StandardProductCodesList = new List<Standard_Product_Codes>();
                if (prod.UPC != null)
                {
                    StandardProductCodesList.Add(new Standard_Product_Codes()
                    {
                        standard_product_code = prod.UPC,
                        standard_product_code_type = StandardProductCodeType.UPC.Value
                    });
                }
                if (prod.GTIN != null)
                {
                    StandardProductCodesList.Add(new Standard_Product_Codes()
                    {
                        standard_product_code = prod.GTIN,
                        standard_product_code_type = StandardProductCodeType.GTIN14.Value
                    });
                }

                // Missing values stay null: ConvertToFloat keeps a null price null and
                // ConvertToInt turns a missing or non-numeric classification into null, and
                // NullValueHandling.Ignore then leaves those properties out of the JSON.
                MerchantSkuPut newSku = new MerchantSkuPut
                {
                    ASIN = prod.ASIN,
                    product_title = prod.product_title,
                    multipack_quantity = prod.multipack_quantity,
                    main_image_url = prod.main_image_url,
                    brand = prod.BrandName,
                    map_price = ConvertToFloat(prod.map_price),
                    msrp = ConvertToFloat(prod.Msrp),
                    type_of_unit_for_price_per_unit = prod.type_of_unit_for_price_per_unit,
                    number_units_for_price_per_unit = prod.number_units_for_price_per_unit,
                    standard_product_codes = StandardProductCodesList.ToArray(),
                    map_implementation = prod.map_implementation,
                    jet_browse_node_id = ConvertToInt(prod.MarketplaceClassification)
                };
                MerchantSkuForBulkSkuUploads newSkuObject = new MerchantSkuForBulkSkuUploads()
                {
                    MerchantSku = newSku
                };

                CustomDataContractResolver jsonHeler = new CustomDataContractResolver(newSkuObject, "MerchantSku", prod.user_defined_merchant_sku.ToString());
                JsonConvert.DefaultSettings = () => new JsonSerializerSettings
                {
                    Formatting = Formatting.None,
                    NullValueHandling = NullValueHandling.Ignore,
                    ContractResolver = jsonHeler
                };
                string strObj = JsonConvert.SerializeObject(newSkuObject);
                SkuDataLine.Append(strObj);
            }
            LogHelper.LogExit();
            return SkuDataLine.ToString();
        }

        /// <summary>
        /// Joins the appended objects into one JSON object by turning each "}}{" boundary into
        /// "},": {"a":{"q":1}}{"b":{"q":2}} becomes {"a":{"q":1},"b":{"q":2}}. The result is
        /// written to FilePath, replacing any file already there.
        /// </summary>
        public void CreateBulkUploadFile(string FileContents, string FilePath)
        {
            LogHelper.LogEnter();
            string NewLinesAdded = FileContents.Replace("}}{", "},");
            System.IO.File.WriteAllText(FilePath, NewLinesAdded);
            LogHelper.LogExit();
        }
        /// <summary>
        /// Reads the file as text and writes a gzip copy to NewFullFilePath through
        /// CompressStringToFile.
        /// </summary>
        public void gZipFile(string FilePath, string NewFullFilePath)
        {
            string fileText = File.ReadAllText(FilePath);

            CompressStringToFile(NewFullFilePath, fileText);
        }
        /// <summary>
        /// Requests an upload token, sends the file with the given type, then polls its status
        /// until it leaves the in-progress states; any final status other than
        /// Processed_successfully becomes an exception holding the service's error details and the
        /// uploaded content. Every exception is logged and rethrown, so DoWork's catch records it
        /// and marks the task Failed.
        /// </summary>
        public void UploadBulkFile(string FilePath, string FileType)
        {
            LogHelper.LogEnter();
            try
            {
                string FilePathName = Path.GetFileName(FilePath);
                string FileNameOnly = Path.GetFileNameWithoutExtension(FilePath);

                JetConfigHelper JetConfigHelper = new JetConfigHelper(ConfigFileName, false, "");
                JetWebServiceClient clientWS = new JetWebServiceClient(JetConfigHelper.GetJetConfig());
                UploadToken newToken = clientWS.GetUploadToken();

                clientWS.UploadAndProcessBulkFile(newToken.url, FilePath, FileType);

                // A new FileUploadStatus has a null status, which makes the loop sleep and query
                // at least once before the result is checked.
                FileUploadStatus fus = new FileUploadStatus();
                while (fus.status == null ||
                    fus.status == FuleUploadStatus.Acknowledged.Value ||
                    fus.status == FuleUploadStatus.Processing.Value)
                {
                    // Thread.Sleep takes milliseconds, so JetUploadWaitTime is the delay in
                    // milliseconds between status queries; the loop ends only when the status is
                    // something other than null, Acknowledged or Processing.
                    System.Threading.Thread.Sleep(JetUploadWaitTime);
                    fus = clientWS.GetUploadedFileStatus(newToken.jet_file_id);
                }

                if (fus.status != FuleUploadStatus.Processed_successfully.Value)
                {
                    // The file is read back here so the exception text shows exactly what was
                    // posted.
                    string FilePostedContent = File.ReadAllText(FilePath);
                    StringBuilder exceptionMessage = new StringBuilder();
                    exceptionMessage.AppendLine("An error occured during the jet bulk file upload");
                    exceptionMessage.AppendLine(fus.status);
                    exceptionMessage.AppendLine(fus.error_count.ToString());
                    foreach (var err in fus.error_excerpt)
                    {
                        exceptionMessage.AppendLine(err);
                    }
                    exceptionMessage.AppendLine(fus.error_url);
                    exceptionMessage.AppendLine("Uploaded File Content");
                    exceptionMessage.AppendLine(FilePostedContent);
                    throw new Exception(exceptionMessage.ToString());
                }


                LogHelper.LogExit();
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex);
                throw;
            }
        }
        /// <summary>
        /// Moves listings from srcStatus to targetStatus, but only those in NewProductList whose
        /// row status matches srcStatus ignoring case and whose stored status id still equals
        /// srcStatus's id at query time. Both status ids are looked up by an exact Description
        /// match. Matching rows also get StatusModifyDate set to now, and all changes are saved in
        /// one SaveChanges call.
        /// </summary>
        public void UpdateProductListingSalesChannelStatus(List<spGetNewJetProductListings_Result> NewProductList, string srcStatus, string targetStatus)
        {
            LogHelper.LogEnter();
            using (VaultDbContext VaultDbContext = new VaultDbContext())
            {
                var srcStatusId = VaultDbContext.ProductListingStatus.FirstOrDefault(s => s.Description == srcStatus);
                var targetStatusId = VaultDbContext.ProductListingStatus.FirstOrDefault(s => s.Description == targetStatus);
                List<int> ProductSaleChannelIdList = new List<int>();
                foreach (var item in NewProductList.Where(w => w.ProductListingStatus.ToUpper() == srcStatus.ToUpper()))
                {
                    ProductSaleChannelIdList.Add(item.ProductListingSalesChannelId);
                }

                // ToList loads the matching rows before they are changed; Entity Framework turns
                // the Contains call on the id list into an IN filter.
                foreach (var plsc in VaultDbContext.ProductListingSalesChannels.Where(plsc => ProductSaleChannelIdList.Contains(plsc.ProductListingSalesChannelId)
                    && plsc.ProductListingStatusId == srcStatusId.ProductListingStatusId).ToList())
                {
                    plsc.ProductListingStatusId = targetStatusId.ProductListingStatusId;
                    plsc.StatusModifyDate = System.DateTime.Now;
                }
                VaultDbContext.SaveChanges();
            }
            LogHelper.LogExit();
        }
        /// <summary>
        /// Returns null for null input, otherwise the value converted to float, which can lose
        /// decimal precision.
        /// </summary>
        private float? ConvertToFloat(decimal? decNumber)
        {
            if (decNumber != null)
            {
                return Convert.ToSingle(decNumber);
            }
            return null;
        }
        /// <summary>
        /// Example: "1234" gives 1234, while null, "" or "12a" give null instead of 0.
        /// </summary>
        private int? ConvertToInt(string Number)
        {
            int iNumber = 0;
            bool continueToConvert = false;
            if (Number != null)
            {
                continueToConvert = int.TryParse(Number, out iNumber);
            }
            if (continueToConvert)
            {
                return iNumber;
            }
            return null;
        }

        /// <summary>
        /// Writes value to a temporary file, reads its bytes back and deletes that file, then gzips
        /// the bytes into fileName, creating or overwriting it. Disposing the GZipStream before the
        /// FileStream writes out the gzip trailer.
        /// </summary>
        public static void CompressStringToFile(string fileName, string value)
        {
            var tempFile = System.IO.Path.GetTempFileName();
            File.WriteAllText(tempFile, value);

            byte[] buffer;
            using (var originalFileStream = new FileStream(tempFile, FileMode.Open))
            {
                buffer = new byte[originalFileStream.Length];
                originalFileStream.Read(buffer, 0, (int)originalFileStream.Length);
            }
            File.Delete(tempFile);

            using (var zipFileStream = new FileStream(fileName, FileMode.Create))
            {
                using (var compressionStream = new GZipStream(zipFileStream, CompressionMode.Compress))
                {
                    compressionStream.Write(buffer, 0, buffer.Length);
                }
            }
        }

        /// <summary>
        /// Builds a path in the system temp folder from the upload type and the current time to the
        /// second: the type, an underscore, a 14-digit yyyyMMddHHmmss stamp and ".json". Two calls
        /// for the same type within one second return the same path.
        /// </summary>
        public static string BuildFileName(string FileUploadType)
        {
            DateTime DeleteDataAfter = DateTime.Now.AddDays(-90);
            string tempFilePath = Path.GetTempPath();
            StringBuilder SkuFileName = new StringBuilder();
            SkuFileName.Append(tempFilePath);
            SkuFileName.Append(FileUploadType);
            SkuFileName.Append("_");
            SkuFileName.Append(DateTime.Now.ToString("yyyyMMddHHmmss"));
            SkuFileName.Append(".json");

            return SkuFileName.ToString();
        }
        /// <summary>
        /// Throws an Exception carrying ErrorMessage when IsAGreatSuccess is false and does nothing
        /// otherwise.
        /// </summary>
        private void ErrorBubbler(bool IsAGreatSuccess, string ErrorMessage)
        {
            if (!IsAGreatSuccess)
            {
                throw new Exception(ErrorMessage);
            }
        }
        /// <summary>
        /// Splits fulfillmentNodes on commas and drops empty entries, so "A,,B" gives A and B and
        /// an empty setting gives no nodes; spaces are not trimmed, so "A, B" gives "A" and " B".
        /// </summary>
        public List<string> GetFulfillmentNodeList()
        {
            return fulfillmentNodes.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }
    }
}

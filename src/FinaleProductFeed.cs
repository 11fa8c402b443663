/*
 * Pulls Finale's product report, saves it as a local CSV, rewrites it as a tab-delimited text file
 * and bulk-loads that into the database. It then builds product parents, products and
 * sales-channel listings from the loaded rows and finishes with a database-side update pass.
 * DoWork drives the run, and PopulateProperties must go first, because the file path and the
 * lookup ids it caches in fields are read by the download, conversion and listing steps. Most
 * steps report problems through the inherited AddError instead of throwing, so later steps still
 * run. DoWork gathers those errors into one HTML email and derives the final task status from
 * them, and CurrentTaskRunDate, set once per run, stamps the rows the run creates.
 */
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using VaultDataLayer.Repositories;
using VaultDbModel;
using Calvino.EnterpriseLibrary;
using Calvino.EnterpriseLibrary.ReadWriteCsv;
using Calvino.EnterpriseLibrary.Web;
using Calvino.IntegrationLibrary.AmazonMarketplace;
using Calvino.IntegrationLibrary.Finale;
using Calvino.OrderLibrary;
using Calvino.ProductLibrary;
using SyteFen.BLL;
using DL = VaultDataLayer;
using GEN = Calvino.EnterpriseLibrary;
using Email = Calvino.EnterpriseLibrary.Email;

namespace SyteFen
{
    /// <summary>
    /// Runs as a BaseFeed task: DoWork is the entry point, and ProcessFeedFile is the processing
    /// stage it calls once a file has been downloaded and judged ready.
    /// </summary>
    public class FinaleProductFeed : BaseFeed
    {
        #region Private Variables
        /// <summary>
        /// These four strings are product attribute names, not ids.
        /// CreateProductParentIdForFinaleProduct writes attributes under them and
        /// CreateProductListings looks them up by the same text, so a change here must still match
        /// the attribute names stored in the database.
        /// </summary>
        private string _ProdAttrIdAmazonAsin = "Amazon ASIN";
        private string _ProdAttrIdAmazonSellerSku = "Amazon Seller Sku";
        private string _ProdAttrIdWarehouseCreateDate = "Warehouse Create Date";
        private string _ProdAttrIdCondition = "Condition";
        /// <summary>
        /// Holds the full path: PopulateProperties appends the LocalFileName task parameter to the
        /// LocalFilePath parameter without adding a separator, so the path parameter must carry its
        /// own trailing separator.
        /// </summary>
        private string _LocalFilePath;
        private string _LocalFileName;
        private Dictionary<string, string> _AzConditions;

        /// <summary>
        /// These ids are resolved by name once per run in PopulateProperties and reused for every
        /// listing. They stay zero until that method has run.
        /// </summary>
        private int _AmazonSalesChannelId;
        private int _AmazonMarketplaceId;
        private int _NewProductListingStatusId;
        private int _ActiveProductListingStatusId;
        private int _UserEnteredSourceId;
        private int _WarehouseSourceId;
        private int _MarketplaceListingVerifiedStatusId;

        private AmazonMarketplaceWebServiceClient azIntegrationClient;
        #endregion
        
        public FinaleProductFeed()
            : base()
        {
        }        

        /// <summary>
        /// Errors anywhere below end up as an email and a status rather than an escaping exception.
        /// The finally block runs even when PopulateProperties throws, so the status and the
        /// last-run date are updated on every run.
        /// </summary>
        public override void DoWork()
        {
            ReportStatus((int)WorkerStatusCode.Processing, "Processing " + TaskName);

            CurrentTaskRunDate = DateTime.Now;
            // When the task has never run, both last-run markers are backdated one day so that
            // each has a value from here on.
            if (!TaskLastRunDate.HasValue)
            {
                TaskLastRunDate = DateTime.Now.AddDays(-1);
                TaskLastRunFileDate = DateTime.Now.AddDays(-1);
            }

            try
            {
                // Throws on failure after marking the task Failed, which skips the download
                // entirely and lands in the catch below.
                PopulateProperties();

                // Processing needs both a successful download and the inherited readiness check,
                // and the readiness check is skipped when the download fails.
                if (DownloadFileFromFinale() == TaskStatusEnum.Completed && FileIsReadyToBeProcessed())
                {
                    ProcessFeedFile();
                }
            }
            catch (Exception ex)
            {
                // GetBaseException gives the innermost exception, and its ToString puts the stack
                // trace into the recorded message.
                AddError("An error occurred while DoWork: " + ex.GetBaseException().ToString());
            }
            finally
            {
                // Every step adds its errors to TaskErrors, so one email per run lists them all as
                // an HTML list.
                if (TaskErrors.Any())
                {
                    StringBuilder errorMsg = new StringBuilder();
                    errorMsg.Append("Errors while performing " + this.TaskName + "<br />");
                    errorMsg.Append("<ul>");
                    foreach (string err in TaskErrors)
                    {
                        errorMsg.Append("<li>" + err + "</li>");
                    }
                    errorMsg.Append("</ul>");
                    Email.SendErrorEmail(General.ProcessorName, this.TaskName, errorMsg.ToString());

                    // Only an untouched status is upgraded, so a Failed or Cancelled status set
                    // earlier by a step is kept even though errors exist.
                    if (TaskStatus == TaskStatusEnum.Unkown)
                    {
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                    }
                }
                else
                {
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.Completed;
                }

                // The file-date marker moves forward only on a completed run, so a failed or
                // cancelled run leaves it at the last good file, while TaskLastRunDate below
                // advances every time.
                if (TaskStatus == TaskStatusEnum.Completed || TaskStatus == TaskStatusEnum.CompletedWithErrors)
                {
                    TaskLastRunFileDate = this.FeedFileDate;
                }
                TaskLastRunDate = CurrentTaskRunDate;
            }
        }


        /// <summary>
        /// Hands the update work to the repository, passing the run's timestamp; this method itself
        /// only turns an exception into a Failed status.
        /// </summary>
        TaskStatusEnum ProcessProductUpdates()
        {
            // new TaskStatusEnum() gives the enum's default value, and the finally block turns it
            // into Completed only while it still equals Unkown, that is, when nothing set Failed.
            TaskStatusEnum retStatus = new TaskStatusEnum();

            ReportStatus((int)WorkerStatusCode.Processing, "Processing " + EntityName + " Products Updates");
            try
            {
                using (var productRepo = new VendorFeedRepository())
                {
                    productRepo.ProcessFinaleProductUpdates(CurrentTaskRunDate);
                }
            }
            catch(Exception ex)
            {
                AddError("Error performing ProcessProductUpdates: " + ex.Message);
                retStatus = TaskStatusEnum.Failed;
            }
            finally
            {
                if (retStatus == TaskStatusEnum.Unkown)
                    retStatus = TaskStatusEnum.Completed;
            }
            return retStatus;
        }

        /// <summary>
        /// Loads the rows the database reports as new Calvino products and creates each one under a
        /// product parent: an existing parent for Stock rows, or one created here for all others.
        /// Each product runs in its own try, so a bad row is reported and the loop moves on. The
        /// result is Completed, CompletedWithErrors if any row collected errors, or Failed if the
        /// lookup or setup threw.
        /// </summary>
        TaskStatusEnum ProcessNewProducts()
        {
            TaskStatusEnum retStatus = new TaskStatusEnum();
            List<spGetNewCalvinoProducts_Result> newCalvinoProducts = new List<spGetNewCalvinoProducts_Result>();

            ReportStatus((int)WorkerStatusCode.Processing, "Processing New " + EntityName + " Products.");
            try
            {
                using (var productRepo = new VendorFeedRepository())
                {
                    newCalvinoProducts = productRepo.GetNewCalvinoProducts();
                }

                ReportStatus((int)WorkerStatusCode.Processing, newCalvinoProducts.Count().ToString() + " New products");

                var productService = new CalvinoProductService(General.ProcessorUserId);

                int i = 0;
                foreach (var prod in newCalvinoProducts)
                {
                    i++;
                    int? productParentId = null;

                    // Cancellation is checked before each row, after i was already incremented, so
                    // i - 1 is the number finished: a cancel seen at the 6th row reports 5
                    // processed.
                    if (Worker.CancellationPending)
                    {
                        ReportStatus((int)WorkerStatusCode.Processing, "Task cancelled.  Only " + (i - 1).ToString() + " new Product were processed out of " + newCalvinoProducts.Count().ToString());
                        TaskStatus = TaskStatusEnum.Cancelled;
                        break;
                    }

                    // Progress is reported after every tenth row: rows 10, 20, 30 and so on.
                    if (i % 10 == 0)
                        ReportStatus((int)WorkerStatusCode.Processing, i.ToString() + " Product processed");

                    var errors = new List<string>();

                    try
                    {
                        // The match on "stock" is case-insensitive through ToLower. These rows
                        // reuse the ProductParentId the query already supplies instead of creating
                        // a parent, and a null Condition falls to the else branch.
                        if (prod.Condition != null && prod.Condition.ToLower() == "stock")
                        {
                            if (prod.ProductParentId.HasValue)
                            {
                                productParentId = prod.ProductParentId;
                            }
                            else
                            {
                                // This goes straight to AddError rather than into errors, so on
                                // its own it does not change retStatus to CompletedWithErrors. The
                                // product is skipped because productParentId stays null.
                                AddError("ProductId " + prod.VendorSku + " has a condition of Stock but no ProductParent defined.");                                
                            }
                        }
                        else
                        {
                            productParentId = CreateProductParentIdForFinaleProduct(prod);
                        }

                        // A null parent id, from a failed creation or a Stock row without a
                        // parent, means no product is created. CreateNewCalvinoProduct reports its
                        // own problems through the errors list passed by ref.
                        if (productParentId.HasValue)
                            productService.CreateNewCalvinoProduct(prod, productParentId.Value, ref errors);
                    }
                    catch (Exception ex)
                    {
                        errors.Add("Error creating product " + ex.Message);
                    }

                    // A row's errors are joined with HTML line breaks because they end up in the
                    // HTML error email.
                    if (errors.Any())
                    {
                        StringBuilder errorMsg = new StringBuilder();
                        foreach (var err in errors)
                        {
                            errorMsg.Append(err + "<br />");
                        }
                        AddError("Error creating Product for VendorSku " + prod.VendorSku + ": " + errorMsg.ToString());

                        retStatus = TaskStatusEnum.CompletedWithErrors;
                    }
                }

                if (retStatus == TaskStatusEnum.Unkown)
                    retStatus = TaskStatusEnum.Completed;

            }
            catch (Exception ex)
            {
                AddError("Error performing ProcessNewProducts: " + ex.Message);
                retStatus = TaskStatusEnum.Failed;
                // Also marks the whole task Failed, which DoWork then keeps as the final status.
                TaskStatus = TaskStatusEnum.Failed;
            }
            finally
            {
                newCalvinoProducts = null;
            }

            return retStatus;
        }
        
        /// <summary>
        /// Inserts a new product parent from the row's vendor, part numbers, unit of measure,
        /// identifier type, UPC and locale. It then attaches up to four attributes (ASIN, warehouse
        /// create date, condition, seller SKU), each only when the row has a value. The .Value
        /// reads on VendorId, ProductIdentifierTypeId and LocaleId throw when those are null; the
        /// catch reports that and the method returns null.
        /// </summary>
        private int? CreateProductParentIdForFinaleProduct(spGetNewCalvinoProducts_Result prod)
        {
            int? productParentId = null;
            try
            {
                string error = null;
                using (var pRepo = new ProductParentRepository())
                {
                    productParentId = pRepo.Insert(prod.VendorId.Value,
                                                            prod.MfgPartNo,
                                                            prod.MfgPartNoStripped,
                                                            prod.ProductUnitOfMeasureId,
                                                            prod.ProductIdentifierTypeId.Value,
                                                            prod.Upc,
                                                            prod.LocaleId.Value,
                                                            General.ProcessorUserId,
                                                            out error);
                }

                // A non-null error skips every attribute insert, but whatever id Insert returned
                // is still passed back, and ProcessNewProducts creates a product whenever that id
                // has a value.
                if (error != null)
                {
                    this.AddError("An error occured attempting to save product parent id for prod " + prod.VendorSku + ": " + error);
                }
                else if (productParentId.HasValue)
                {
                    if (!string.IsNullOrEmpty(prod.AmazonAsin))
                    {
                        //Insert product attribute
                        using (var ppaRepo = new ProductParentAttributeRepository())
                        {
                            ppaRepo.InsertProductParentAttribute(productParentId.Value, _ProdAttrIdAmazonAsin, prod.AmazonAsin, 0, General.ProcessorUserId);
                        }
                    }


                    // The create date is stored as text through ToShortDateString, whose format
                    // follows the current culture.
                    if (prod.CreateDate.HasValue)
                    {
                        using (var ppaRepo = new ProductParentAttributeRepository())
                        {
                            ppaRepo.InsertProductParentAttribute(productParentId.Value, _ProdAttrIdWarehouseCreateDate, prod.CreateDate.Value.ToShortDateString(), 0, General.ProcessorUserId);
                        }
                    }

                    if (!string.IsNullOrEmpty(prod.Condition))
                    {
                        using (var ppaRepo = new ProductParentAttributeRepository())
                        {
                            ppaRepo.InsertProductParentAttribute(productParentId.Value, _ProdAttrIdCondition, prod.Condition, 0, General.ProcessorUserId);
                        }
                    }

                    if (!string.IsNullOrEmpty(prod.AzSellerSku))
                    {
                        using (var ppaRepo = new ProductParentAttributeRepository())
                        {
                            //Insert product attribute
                            ppaRepo.InsertProductParentAttribute(productParentId.Value, _ProdAttrIdAmazonSellerSku, prod.AzSellerSku, 0, General.ProcessorUserId);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.AddError("An error occured attempting to create product parent id for prod " + prod.VendorSku + ": " + ex.GetBaseException().ToString());
            }

            return productParentId;
        }
        
        /// <summary>
        /// Converts the downloaded CSV into a tab-delimited .txt export and bulk-inserts that file
        /// through the repository. A failure while converting returns Failed at once, so the bulk
        /// insert is not attempted. A failure in the bulk insert is reported and also gives Failed.
        /// </summary>
        TaskStatusEnum PerformBulkUpload()
        {
            ReportStatus((int)WorkerStatusCode.Processing, "Converting downloaded file into a .txt file");

            TaskStatusEnum retStatus = new TaskStatusEnum();

            //Create export file
            FileExport F = new FileExport(TaskName, CurrentTaskRunDate, StringUtil.GetDictionaryValueByKey(TaskParams, "LocalFilePath"), "Bulk_Finale_Product_", ".txt");

            try
            {
                var outLine = new StringBuilder();

                //Read each line in the csv file
                using (CsvFileReader reader = new CsvFileReader(_LocalFilePath))
                {
                    // The first row read is the header and becomes the new file's first line,
                    // written by CreateFile; every later row is a data line.
                    int i = 0;
                    // One CsvRow is reused throughout: ReadRow refills it on each call and returns
                    // false at the end of the file.
                    CsvRow row = new CsvRow();
                    while (reader.ReadRow(row))
                    {
                        i++;
                        if (i == 1)
                        {
                            //create tab-delimited header and create file
                            F.CreateFile(string.Join("\t", row.ToArray()));
                        }
                        else
                        {
                            //build text line
                            int j = 1;
                            // Tabs go between columns but not after the last one, so a row a, b, c
                            // becomes "a\tb\tc", with each value first passed through
                            // ToStringForTxtFile.
                            foreach (var col in row)
                            {
                                if (j != row.Count)
                                {
                                    outLine.Append(col.ToStringForTxtFile() + "\t");
                                }
                                else
                                {
                                    outLine.Append(col.ToStringForTxtFile());
                                }
                                j++;
                            }

                            //write text line to export file
                            F.WriteRowToFile(outLine.ToString(), i.ToString());

                            // outLine is shared across rows, so it must be cleared here or the
                            // next row would be appended onto this one.
                            outLine.Clear();
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                AddError("An error ocurred attempting to create the Bulk file: " + ex.GetBaseException().ToString());
                retStatus = TaskStatusEnum.Failed;
                return retStatus;
            }

            ReportStatus((int)WorkerStatusCode.Processing, "Performing Bulk Upload");

            //bulk upload data
            try
            {
                using (var vRepo = new VendorFeedRepository())
                {
                    vRepo.BulkInsertFinaleProducts(F.ExportFilePathAndName);
                }
            }
            catch (Exception ex)
            {
                AddError("An error occurred attempting to bulk upload data: " + ex.GetBaseException().ToString());
                retStatus = TaskStatusEnum.Failed;
            }

            if (retStatus == TaskStatusEnum.Unkown)
                retStatus = TaskStatusEnum.Completed;

            return retStatus;
        }

        /// <summary>
        /// Asks Finale for the PRODUCT_FEED report and writes the response text unchanged to
        /// _LocalFilePath, replacing any file already there. It returns Completed only after the
        /// write succeeds. A failed request and a failed write are reported with separate messages,
        /// and both give Failed.
        /// </summary>
        TaskStatusEnum DownloadFileFromFinale()
        {
            ReportStatus((int)WorkerStatusCode.Processing, "Download file from Finale");

            TaskStatusEnum retStatus = new TaskStatusEnum();
            
            try
            {
                FinaleWebServiceClient finale = new FinaleWebServiceClient();

                // Generate all products feed
                var response = finale.GetReport("PRODUCT_FEED");

                try
                {
                    //Create new export file
                    using (var file = new StreamWriter(_LocalFilePath))
                    {
                        file.Write(response);
                    }

                    retStatus = TaskStatusEnum.Completed;
                }
                catch (Exception ex)
                {
                    AddError("An error occurred attempting to write file: " + ex.GetBaseException().ToString());
                    retStatus = TaskStatusEnum.Failed;
                }
            }
            catch (Exception ex)
            {
                AddError("An error occurred attempting to dowload file from Finale: " + ex.GetBaseException().ToString());
                retStatus = TaskStatusEnum.Failed;
            }

            return retStatus;
        }

        /// <summary>
        /// Reads the file location from the task parameters and caches database ids for later
        /// steps, each looked up by a fixed name. Any failure marks the task Failed and is rethrown
        /// to DoWork, since later steps rely on these values.
        /// </summary>
        void PopulateProperties()
        {
            try
            {
                _LocalFileName = StringUtil.GetDictionaryValueByKey(TaskParams, "LocalFileName");
                _LocalFilePath = StringUtil.GetDictionaryValueByKey(TaskParams, "LocalFilePath") + _LocalFileName;

                //Sales Channel Properties
                using (var scRepo = new SalesChannelRespository())
                {
                    // SingleOrDefault returns null when no channel has this name, and the next
                    // line then throws NullReferenceException. More than one match makes
                    // SingleOrDefault itself throw, and MarketplaceId.Value throws when the
                    // channel has no marketplace; every case ends in the catch below.
                    var amazonSalesChannel = scRepo.All.Where(s => s.Name == "Amazon RenroTix").SingleOrDefault();
                    _AmazonMarketplaceId = amazonSalesChannel.MarketplaceId.Value;
                    _AmazonSalesChannelId = amazonSalesChannel.SalesChannelId;
                }

                _AzConditions = new Dictionary<string, string>();
                _AzConditions.Add("New", "11");
                _AzConditions.Add("Like New", "1");
                _AzConditions.Add("Very Good", "2");

                //Get ProductListingStatus values
                using (var plRepo = new ProductListingRepository())
                {
                    // ToUpper makes the description match case-insensitive, and the same
                    // missing-or-duplicate rule as above applies to each lookup.
                    _NewProductListingStatusId = plRepo.AllActiveProductListingStatuses.Where(s => s.Description.ToUpper() == "NEW").SingleOrDefault().ProductListingStatusId;
                    _ActiveProductListingStatusId = plRepo.AllActiveProductListingStatuses.Where(s => s.Description.ToUpper() == "ACTIVE").SingleOrDefault().ProductListingStatusId;
                }

                //Get MarketplaceProductListingSource & MarketplaceProductListingStatus
                using (var plRepo = new MarketplaceProductListingRepository())
                {
                    // Sources are filtered by _AmazonMarketplaceId, so this block depends on the
                    // sales-channel lookup above having run first.
                    _UserEnteredSourceId = plRepo.GetMarketplaceProductListingSources().Where
                        (s => s.MarketplaceId == _AmazonMarketplaceId && s.SourceDescription == "User Entered").SingleOrDefault().MarketplaceProductListingSourceId;
                    _WarehouseSourceId = plRepo.GetMarketplaceProductListingSources().Where
                        (s => s.MarketplaceId == _AmazonMarketplaceId && s.SourceDescription == "Warehouse").SingleOrDefault().MarketplaceProductListingSourceId;
                    _MarketplaceListingVerifiedStatusId = plRepo.GetMarketplaceProductListingStatuses().Where(s => s.StatusName == "VERIFIED").SingleOrDefault().MarketplaceProductListingStatusId;
                }

                if (azIntegrationClient == null)
                    azIntegrationClient = new AmazonMarketplaceWebServiceClient();
            }
            catch (Exception)
            {
                // Failed is set before rethrowing so DoWork keeps it instead of promoting the
                // status to CompletedWithErrors.
                TaskStatus = TaskStatusEnum.Failed;
                throw;
            }
        }
        
        /// <summary>
        /// The order is bulk load, new products, listings, then updates. New products are created
        /// only after a successful bulk load, while listing creation and the update pass run either
        /// way on whatever the database holds.
        /// </summary>
        public override void ProcessFeedFile()
        {
            try
            {
                //Bulk insert file into FinaleProduct table
                if (PerformBulkUpload() == TaskStatusEnum.Completed)
                {
                    ProcessNewProducts();
                }

                //Create listings for new warehouse products
                CreateProductListings();
                
                ProcessProductUpdates();
            }
            catch (Exception ex)
            {
                AddError("An error occurred attempting to bulk insert records: " + ex.GetBaseException().ToString());
            }
        }

        TaskStatusEnum BulkInsertRecords()
        {
            TaskStatusEnum retStatus = new TaskStatusEnum();

            ReportStatus((int)WorkerStatusCode.Processing, "Beginning Finale Product record import");

            try
            {
                retStatus = TaskStatusEnum.Completed;
                int? recordsImported;
                using (var repo = new VendorFeedRepository())
                {
                    recordsImported = repo.BulkInsertIngramMicroPrice(FileImportPathAndName);
                }

                if (recordsImported < 0)
                {
                    ReportStatus((int)WorkerStatusCode.Processing, recordsImported.ToString() + " total records inserted");
                    retStatus = TaskStatusEnum.Failed;
                }
                else
                {
                    ReportStatus((int)WorkerStatusCode.Processing, recordsImported.ToString() + " total records inserted");

                    retStatus = TaskStatusEnum.Completed;
                }

            }
            catch (Exception ex)
            {
                AddError("Error performing IngramMicro Price record import: " + ex.Message);
                retStatus = TaskStatusEnum.Failed;
            }

            return retStatus;
        }


        /// <summary>
        /// For each warehouse product the database reports as needing a listing, reads the parent's
        /// ASIN, condition and seller SKU attributes. When all three are present it creates the
        /// listing records with a marked-up price. A single product's problems are reported and the
        /// loop continues; only a failure to load the product list gives Failed.
        /// </summary>
        TaskStatusEnum CreateProductListings()
        {
            ReportStatus((int)WorkerStatusCode.Processing, "Creating Product Listings");
            TaskStatusEnum retStatus = new TaskStatusEnum();

            try
            {
                List<spGetWarehouseProductsNeedingListings_Result> newProducts = null;
                using (var repo = new ProductRepository())
                {
                    newProducts = repo.GetWarehouseProductsNeedingListings();
                }

                ReportStatus((int)WorkerStatusCode.Processing, "Creating Product Listings for " + newProducts.Count.ToString() + " products");

                int i = 0;
                foreach (var prod in newProducts)
                {
                    i++;

                    // Same cancellation rule as in ProcessNewProducts: i - 1 rows are finished
                    // when the cancel is seen.
                    if (Worker.CancellationPending)
                    {
                        ReportStatus((int)WorkerStatusCode.Processing, "Task cancelled.  Only " + (i - 1).ToString() + " new Product were processed out of " + newProducts.Count().ToString());
                        TaskStatus = TaskStatusEnum.Cancelled;
                        break;
                    }

                    if (i % 10 == 0)
                        ReportStatus((int)WorkerStatusCode.Processing, i.ToString() + " Product processed");

                    try
                    {
                        string prodAttrCondition = null;
                        string prodAttrAmazonAsin = null;
                        string prodAttrAmazonSellerSku = null;

                        List<ProductParentAttribute> ppAttr = null;
                        using (var pRepo = new ProductParentAttributeRepository())
                        {
                            ppAttr = pRepo.AllActiveProductParentAttributes(prod.ProductParentId).ToList();
                        }
                        
                        // SingleOrDefault throws if a parent has two active attributes with the
                        // same name, and a null ProductAttribute throws on the Name check. Both
                        // land in the per-product catch below.
                        if (ppAttr.Where(a => a.ProductAttribute.Name == _ProdAttrIdAmazonAsin).Any())
                        {
                            prodAttrAmazonAsin = ppAttr.Where(a => a.ProductAttribute.Name == _ProdAttrIdAmazonAsin).SingleOrDefault().DisplayValue;
                        }

                        if (ppAttr.Where(a => a.ProductAttribute.Name == _ProdAttrIdCondition).Any())
                        {
                            prodAttrCondition = ppAttr.Where(a => a.ProductAttribute.Name == _ProdAttrIdCondition).SingleOrDefault().DisplayValue;
                        }

                        if (ppAttr.Where(a => a.ProductAttribute.Name == _ProdAttrIdAmazonSellerSku).Any())
                        {
                            prodAttrAmazonSellerSku = ppAttr.Where(a => a.ProductAttribute.Name == _ProdAttrIdAmazonSellerSku).SingleOrDefault().DisplayValue;
                        }
                        


                        string error = null;

                        // All three attributes are required; a parent missing any of them, or
                        // holding an empty value, gets an error and no listing.
                        if (!string.IsNullOrEmpty(prodAttrCondition) && !string.IsNullOrEmpty(prodAttrAmazonAsin) && !string.IsNullOrEmpty(prodAttrAmazonSellerSku))
                        {
                            decimal azListPrice = new decimal();
                            // The listing price is the cost plus 15%, so a ListPriceCost of 20.00
                            // gives 20.00 + 3.00 = 23.00. ListPriceCost and SalesChannelId are
                            // read with .Value below, which throws when null, and that is caught
                            // per product.
                            azListPrice = Convert.ToDecimal(prod.ListPriceCost);
                            azListPrice = Convert.ToDecimal(azListPrice + (azListPrice * 0.15m));

                            InsertMarketplaceProductListing(prod.SalesChannel, prod.SalesChannelId.Value,
                                            prod.VendorSku, prodAttrAmazonSellerSku, prodAttrAmazonAsin,
                                            prod.ProductParentId, prod.ProductId, prod.MfgPartNo, prod.QtyAvailable, 
                                            prod.ListPriceCost.Value, azListPrice,
                                            out error);

                            if (!string.IsNullOrEmpty(error))
                            {
                                AddError("Vendor Sku " + prod.VendorSku + ": Error creating listings: " + error);
                            }
                        }
                        else
                        {
                            AddError("Vendor Sku " + prod.VendorSku + " is missing a product parent attribute. Cannot create listing.");
                        }
                    }
                    catch (Exception ex)
                    {
                        // This message carries only the SKU, not the exception's details.
                        AddError("An error occured attempting to create listing for SKU " + prod.VendorSku);
                    }
                }

            }
            catch (Exception ex)
            {
                AddError("An error occurred attempting to create product listings: " + ex.GetBaseException().ToString());
                retStatus = TaskStatusEnum.Failed;
            }
            finally
            {
                if (retStatus == TaskStatusEnum.Unkown)
                    retStatus = TaskStatusEnum.Completed;
            }

            return retStatus;
        }

        /// <summary>
        /// Creates the listing chain for one product: a ProductListing for the parent, then a
        /// ProductListingSalesChannel linking it to the channel with quantity, cost and price, then
        /// for Amazon a marketplace SKU cross-reference. It returns true only when that
        /// cross-reference insert reports success. Caught failures and an existing listing set
        /// error and return false, while a non-Amazon channel or a repository returning no id
        /// returns false with error left null.
        /// </summary>
        bool InsertMarketplaceProductListing(string salesChannel, int salesChannelId, string vendorSku, string sellerSku, string marketplaceSku,
                                                        int productParentId, int productId, string mfgPartNo, int quantity,
                                                        decimal unitCost, decimal listPrice, out string error)
        {
            error = null;
            bool retVal = false;
            try
            {
                int? newPlId = null;
                int? newPlscId = null;

                //Create ProductListing
                try
                {
                    // Only one listing is made per product parent: an existing listing stops the
                    // method with an error, so running again over the same parent adds no second
                    // listing.
                    ProductListing checkIfListingExists = null;
                    using (var plRepo = new ProductListingRepository())
                    {
                        checkIfListingExists = plRepo.FindByProductParentId(productParentId);
                    }
                                        
                    ProductListing pl = checkIfListingExists;
                    if (pl == null)
                    {
                        pl = new ProductListing();
                        pl.ObjectState = ObjectState.Added;
                        pl.CreateDate = CurrentTaskRunDate;
                        pl.CreateUser = General.ProcessorUserId;
                        pl.ModifyDate = CurrentTaskRunDate;
                        pl.ModifyUser = General.ProcessorUserId;
                        pl.StatusModifyDate = CurrentTaskRunDate;
                        pl.ProductParentId = productParentId;
                        pl.SourceProductId = productId;
                        pl.ProductListingStatusId = 1;  //New
                        pl.MfgPartNo = mfgPartNo;

                        try
                        {
                            using (var plRepo = new ProductListingRepository())
                            {
                                newPlId = plRepo.InsertOrUpdate(pl);
                            }
                        }
                        catch (Exception ex)
                        {
                            error = "Error occurred creating ProductListing";
                            return false;
                        }
                    }
                    else
                    {
                        error = "Product Listing already exists for VendorSKU " + vendorSku + ". ProductListingId = " + pl.ProductListingId.ToString();
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    error = "Error occurred finding ProductListingId";
                    return false;
                }

                // When InsertOrUpdate returns no id, the sales-channel row is skipped, and so is
                // the cross-reference, because it needs that row's id.
                if (newPlId.HasValue)
                {
                    //Create ProductListingSalesChannel
                    try
                    {
                        ProductListingSalesChannel plsc = new ProductListingSalesChannel();
                        plsc.ObjectState = ObjectState.Added;
                        plsc.CreateDate = CurrentTaskRunDate;
                        plsc.CreateUser = General.ProcessorUserId;
                        plsc.ModifyDate = CurrentTaskRunDate;
                        plsc.ModifyUser = General.ProcessorUserId;
                        plsc.ProductListingId = newPlId.Value;
                        plsc.SalesChannelId = salesChannelId;
                        plsc.SourceProductId = productId;
                        plsc.SellerSku = sellerSku;
                        plsc.Quantity = quantity;
                        plsc.UnitCost = unitCost;
                        plsc.ListPrice = listPrice;
                        plsc.QuantityModifyDate = CurrentTaskRunDate;
                        plsc.ListPriceModifyDate = CurrentTaskRunDate;
                        plsc.ProductModifyDate = CurrentTaskRunDate;
                        plsc.StatusModifyDate = CurrentTaskRunDate;
                        plsc.Active = true;
                        plsc.ManualListing = false;
                        plsc.AllowBackOrders = false;
                        // New channel rows start active with the status id cached by
                        // PopulateProperties, and all their modify dates share the run's
                        // timestamp.
                        plsc.ProductListingStatusId = _ActiveProductListingStatusId;

                        using (var plscRepo = new ProductListingSalesChannelRepository())
                        {
                            newPlscId = plscRepo.InsertOrUpdate(plsc);
                        }
                    }
                    catch (Exception ex)
                    {
                        error = "Error occurred creating ProductListingSalesChannel";
                        return false;
                    }
                }

                //Create Marketplace Listing XREF
                if (salesChannel.ToLower() == "amazon")
                {
                    if (newPlscId.HasValue)
                    {
                        using (var repo = new MarketplaceProductListingRepository())
                        {
                            // The cross-reference stores the ASIN passed in as marketplaceSku
                            // under the Amazon marketplace, the Warehouse source and the Verified
                            // status, all ids cached by PopulateProperties. Its result becomes
                            // this method's return value, and its out error replaces error.
                            retVal = repo.InsertMarketplaceProductListingXref(_AmazonMarketplaceId,
                                                                marketplaceSku,
                                                                null,
                                                                _WarehouseSourceId,
                                                                newPlscId.Value,
                                                                _MarketplaceListingVerifiedStatusId,
                                                                General.ProcessorUserId,
                                                                out error);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                error = "Error occurred creating Marketplace SKU Mapping: " + ex.Message;
                return false;
            }

            return retVal;
        }
    }
}

/*
 * Imports the BlueStar price-and-availability feed file. It bulk-loads the file into the database
 * through VendorFeedRepository, then runs vendor category updates, product updates and new-product
 * creation against the loaded data, and finally archives the file. DoWork builds Source from the
 * task parameters before checking readiness. ProcessFeedFile runs the later stages only when the
 * bulk insert completed. Each stage returns its own TaskStatusEnum: when no errors were logged
 * these are combined by OverallTaskStatus, otherwise the collected errors are mailed as an HTML
 * list. The per-record loops check Worker.CancellationPending before each record.
 */
namespace SyteFen
{
    #region Usings

    using System;
    using Calvino.EnterpriseLibrary;
    using Email = Calvino.EnterpriseLibrary.Email;
    using VaultDataLayer.Models;
    using SyteFen.BLL;
    using VaultDataLayer.Repositories;
    using System.Text;
    using VaultDbModel;
    using Calvino.ProductLibrary;
    using System.Collections.Generic;
    using System.Data.Entity.Infrastructure;
    using System.Linq;

    #endregion Usings

    public class BlueStarPriceAvailabilityFeed : BaseFeed
    {
        /// <summary>
        /// Full path of the feed file, formed from "LocalFilePath" followed by "LocalFileName". It
        /// stays empty if the parameter lookup fails.
        /// </summary>
        public string Source = "";
        public string FileName = "";

        #region Methods

        /// <summary>
        /// The run date is captured first so that ProcessFeedFile can store it as TaskLastRunDate
        /// when it finishes.
        /// </summary>
        public override void DoWork()
        {
            ReportStatus(0, "Processing " + this.TaskName);

            this.CurrentTaskRunDate = DateTime.Now;

            // Set the settings
            PopulateProperties();

            // Gives the last file date a fixed starting value when the task has never stored one.
            if (!this.TaskLastRunFileDate.HasValue)
            {
                this.TaskLastRunFileDate = new DateTime(2016, 4, 1);
            }

            if (this.FileIsReadyToBeProcessed())
            {
                // If we are ready to process then do it
                this.ProcessFeedFile();
            }
        }

        /// <summary>
        /// StartStatus is never changed, so it always reaches OverallTaskStatus as Unkown.
        /// ProcessStatus starts at Completed but is replaced by the bulk insert result before
        /// anything reads it.
        /// </summary>
        public override void ProcessFeedFile()
        {
            TaskStatusEnum StartStatus = TaskStatusEnum.Unkown;
            TaskStatusEnum ProcessStatus = TaskStatusEnum.Completed;
            TaskStatusEnum ProcessProductUpdateStatus = TaskStatusEnum.Unkown;
            TaskStatusEnum ProcessNewProductStatus = TaskStatusEnum.Unkown;
            TaskStatusEnum ProcessProductCategoryStatus = TaskStatusEnum.Unkown;

            try
            {
                ProcessStatus = this.BulkInsertRecords(this.Source);

                // The three later stages run one after another regardless of each other's results,
                // and the file is archived even if one of them failed. A failed bulk insert skips
                // all of them and leaves the file unarchived.
                if (ProcessStatus == TaskStatusEnum.Completed)
                {
                    ProcessProductCategoryStatus = this.ProcessBlueStarProductCategories();
                    ProcessProductUpdateStatus = this.ProcessProductUpdates();
                    // General.UseNewProcess switches between the generic query keyed on TaskId and
                    // the BlueStar-specific query for new products.
                    if (BLL.General.UseNewProcess)
                        ProcessNewProductStatus = this.NewProcessNewProducts();
                    else
                        ProcessNewProductStatus = this.ProcessNewProducts();

                    this.ArchiveFile();
                }
            }
            catch (Exception ex)
            {
                this.AddError("An error occured while ProcessFile. Error: " + ex.Message);

                this.TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }
            finally
            {
                if (this.TaskErrors.Any())
                {
                    var sb = new StringBuilder();
                    sb.Append("Errors while performing " + this.TaskName + "<br />");

                    sb.Append("<ul>");
                    foreach (var error in this.TaskErrors)
                    {
                        sb.Append("<li>" + error + "</li>");
                    }

                    sb.Append("</ul>");

                    Calvino.EnterpriseLibrary.Email.SendErrorEmail(General.ProcessorName, this.TaskName, sb.ToString());

                    // When errors were logged, the status becomes Failed only if the bulk insert
                    // failed; stage failures alone give CompletedWithErrors.
                    if (this.TaskStatus == TaskStatusEnum.Unkown)
                    {
                        this.TaskStatus = ProcessStatus == TaskStatusEnum.Failed ? TaskStatusEnum.Failed : TaskStatusEnum.CompletedWithErrors;
                    }
                }
                else
                {
                    // The per-stage statuses are consulted only when no error was logged and no
                    // earlier step has already set TaskStatus.
                    if (this.TaskStatus == TaskStatusEnum.Unkown)
                    {
                        this.TaskStatus = this.OverallTaskStatus(new[] {StartStatus, ProcessStatus, ProcessProductUpdateStatus, ProcessNewProductStatus, ProcessProductCategoryStatus});
                    }
                }

                // FeedFileDate is stored unless the run Failed, while TaskLastRunDate is always
                // stored.
                if (this.TaskStatus != TaskStatusEnum.Failed)
                {
                    this.TaskLastRunFileDate = this.FeedFileDate;
                }

                this.TaskLastRunDate = this.CurrentTaskRunDate;
            }
        }

        #endregion Methods

        #region Private Methods

        /// <summary>
        /// Backslashes are turned into forward slashes before the path goes to the repository. The
        /// returned count is a nullable int, so a null count prints as an empty string in the
        /// progress message.
        /// </summary>
        private TaskStatusEnum BulkInsertRecords(string localFilePath)
        {
            TaskStatusEnum returnStatus = TaskStatusEnum.Unkown;
            this.ReportStatus(0, "Beginning Blue Star Price Availability record import");

            try
            {
                int? i;
                using (var vendorFeedRepository = new VendorFeedRepository())
                {

                    string fixedLocalFilePath = localFilePath.Replace("\\", "/");
                    i = vendorFeedRepository.BulkInsertBlueStarPriceAvailability(fixedLocalFilePath);
                }

                this.ReportStatus(0, i + " total records inserted");

                returnStatus = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                this.AddError("Error performing Blue Star Price Availability record import: " + ex.Message);
                returnStatus = TaskStatusEnum.Failed;
            }

            return returnStatus;
        }

        /// <summary>
        /// Passes the run date to the repository for the whole update pass; any exception makes
        /// this stage Failed.
        /// </summary>
        private TaskStatusEnum ProcessProductUpdates()
        {
            TaskStatusEnum returnStatus = TaskStatusEnum.Unkown;

            this.ReportStatus(0, "Processing Blue Star Product updates.");

            try
            {
                using (var vendorFeedRepository = new VendorFeedRepository())
                {
                    vendorFeedRepository.PerformBlueStarProductUpdates(this.CurrentTaskRunDate);
                }

                returnStatus = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                this.AddError("Error performing ProcessProductUpdates: " + ex.Message);
                returnStatus = TaskStatusEnum.Failed;
            }

            return returnStatus;
        }

        /// <summary>
        /// Each product is created on its own. Errors returned through the ref list and exceptions
        /// thrown by CreateNewProduct are both gathered, logged once per VendorSku, and the loop
        /// continues. CompletedWithErrors, once set, stays set; otherwise the stage ends Completed.
        /// </summary>
        private TaskStatusEnum NewProcessNewProducts()
        {
            var returnStatus = TaskStatusEnum.Unkown;
            var newProducts = new List<spGetNewVendorProducts_Result>();

            this.ReportStatus(0, "Processing New " + EntityName + " Products.");

            try
            {
                using (var vendorFeedRepository = new VendorFeedRepository())
                {
                    newProducts = vendorFeedRepository.GetNewVendorProducts(TaskId);
                }

                this.ReportStatus(0, newProducts.Count().ToString() + " New products");

                CalvinoProductService productService = new CalvinoProductService(BLL.General.ProcessorUserId);

                var productCount = 0;

                foreach (var newProduct in newProducts)
                {
                    productCount++;
                    // On cancellation TaskStatus becomes Cancelled and the loop stops. For
                    // example, cancelling before the 26th product reports 25 processed, and the
                    // method still returns Completed unless earlier products failed.
                    if (this.Worker.CancellationPending)
                    {
                        this.ReportStatus(0, "Task cancelled." + "  Only " + (productCount - 1) + " new Product updates were processed out of " + newProducts.Count());
                        this.TaskStatus = TaskStatusEnum.Cancelled;
                        break;
                    }

                    if (productCount % 10 == 0)
                        this.ReportStatus(0, productCount + " Product updates processed");

                    List<string> newProductErrors = new List<string>();
                    try
                    {
                        productService.CreateNewProduct(newProduct, ref newProductErrors);
                    }
                    catch (Exception ex)
                    {
                        newProductErrors.Add("Error creating product " + ex.Message);
                    }

                    if (newProductErrors.Any())
                    {
                        StringBuilder sb = new StringBuilder();
                        foreach (string error in newProductErrors)
                        {
                            sb.Append(error + "<br />");
                        }

                        this.AddError("Error creating Product for VendorSku " + newProduct.VendorSku + ": " + sb.ToString());
                        returnStatus = TaskStatusEnum.CompletedWithErrors;
                    }
                }

                if (returnStatus != TaskStatusEnum.CompletedWithErrors)
                {
                    returnStatus = TaskStatusEnum.Completed;
                }
            }
            catch (Exception ex)
            {
                this.AddError("Error performing ProcessNewProducts: " + ex.Message);
                returnStatus = TaskStatusEnum.Failed;
            }
            finally
            {
                newProducts = null;
            }

            return returnStatus;
        }

        /// <summary>
        /// Follows the same per-product flow as NewProcessNewProducts but reads the
        /// BlueStar-specific new-product list.
        /// </summary>
        private TaskStatusEnum ProcessNewProducts()
        {
            var returnStatus = TaskStatusEnum.Unkown;
            var newProducts = new List<spGetNewBlueStarProducts_Result>();

            this.ReportStatus(0, "Processing New Blue Star Products.");

            try
            {
                using (var vendorFeedRepository = new VendorFeedRepository())
                {
                    newProducts = vendorFeedRepository.GetNewBlueStarProducts;
                }

                this.ReportStatus(0, newProducts.Count().ToString() + " New products");

                CalvinoProductService productService = new CalvinoProductService(BLL.General.ProcessorUserId);

                var productCount = 0;

                // The progress interval grows with the list size. For example, 1500 products
                // report every 100th, 500 every 50th and 150 every 25th.
                var reportCount = newProducts.Count > 1000 ? 100 : (newProducts.Count > 200 ? 50 : 25);

                foreach (var newProduct in newProducts)
                {
                    productCount++;
                    if (this.Worker.CancellationPending)
                    {
                        this.ReportStatus(0, "Task cancelled." + "  Only " + (productCount - 1) + " new Product updates were processed out of " + newProducts.Count());
                        this.TaskStatus = TaskStatusEnum.Cancelled;
                        break;
                    }

                    if (productCount % reportCount == 0)
                        this.ReportStatus(0, productCount + " Product updates processed");

                    List<string> newProductErrors = new List<string>();
                    try
                    {
                        productService.CreateNewProduct(newProduct, ref newProductErrors);
                    }
                    catch (Exception ex)
                    {
                        newProductErrors.Add("Error creating product " + ex.Message);
                    }

                    if (newProductErrors.Any())
                    {
                        StringBuilder sb = new StringBuilder();
                        foreach (string error in newProductErrors)
                        {
                            sb.Append(error + "<br />");
                        }

                        this.AddError("Error creating Product for VendorSku " + newProduct.VendorSku + ": " + sb.ToString());
                        returnStatus = TaskStatusEnum.CompletedWithErrors;
                    }
                }

                if (returnStatus != TaskStatusEnum.CompletedWithErrors)
                {
                    returnStatus = TaskStatusEnum.Completed;
                }
            }
            catch (Exception ex)
            {
                this.AddError("Error performing Process New Products: " + ex.Message);
                returnStatus = TaskStatusEnum.Failed;
            }
            finally
            {
                newProducts = null;
            }

            return returnStatus;
        }

        /// <summary>
        /// Lookup failures are swallowed and leave the remaining properties at their previous
        /// values.
        /// </summary>
        private void PopulateProperties()
        {
            try
            {
                this.FileName = StringUtil.GetDictionaryValueByKey(this.TaskParams, "LocalFileName");
                this.Source = StringUtil.GetDictionaryValueByKey(this.TaskParams, "LocalFilePath") + this.FileName;
            }
            catch (Exception)
            {
                // Error retrieving value for key.
            }
        }

        /// <summary>
        /// Loads category rows for the vendor through a stored procedure, allowing a 900-second
        /// command timeout (Entity Framework's CommandTimeout is in seconds). Each row's
        /// CategoryCode is split into up to three description levels. The row is applied to an
        /// existing VendorProductCategory, or to a new one when ProductCategoryId is null, and is
        /// then saved. Errors on one row are logged and the loop moves on to the next.
        /// </summary>
        private TaskStatusEnum ProcessBlueStarProductCategories()
        {
            this.ReportStatus(0, "Processing BlueStar Product Category updates.");

            TaskStatusEnum returnStatus = TaskStatusEnum.Unkown;
            List<spGetBlueStarProductCategoryUpdates_Result> products;

            // Used both as the stored procedure argument and as the VendorId of newly created
            // categories.
            int bluestarvendorid = 13;
            // One timestamp is shared by every category created or modified in this pass.
            DateTime transactiondate = DateTime.Now;
            try
            {
                products = new List<spGetBlueStarProductCategoryUpdates_Result>();
                using (VaultDbContext dbContext = new VaultDbContext())
                {
                    ((IObjectContextAdapter)dbContext).ObjectContext.CommandTimeout = 900;
                    products = dbContext.spGetBlueStarProductCategoryUpdates(bluestarvendorid).ToList();
                }

                // Count total records
                this.TotalRecords = products.Count();

                this.ReportStatus(0, "Processing " + this.TotalRecords + " total Product Category updates.");

                // Start Loop of records
                int recordCount = 0;

                foreach (var product in products)
                {
                    try
                    {
                        recordCount++;
                        if (this.Worker.CancellationPending)
                        {
                            this.ReportStatus(0, "Task cancelled." + "  Only " + (recordCount - 1) + " Product Category updates were processed out of " + this.TotalRecords);
                            returnStatus = TaskStatusEnum.Cancelled;
                            break;
                        }

                        if (recordCount % 50 == 0)
                            this.ReportStatus(0, recordCount + " Product Category updates processed");

                        // Dots split the code into levels. A fourth piece is appended to the third
                        // with a space, and anything after the fourth is ignored. For example,
                        // "A.B.C.D.E" gives c1 "A", c2 "B" and c3 "C D".
                        String[] priPart = product.CategoryCode.Split('.');
                        String c1 = null;
                        String c2 = null;
                        String c3 = null;

                        if (priPart.Length >= 1)
                        {
                            c1 = priPart[0].Trim();
                        }

                        if (priPart.Length >= 2)
                        {
                            c2 = priPart[1].Trim();
                        }

                        if (priPart.Length >= 3)
                        {
                            c3 = priPart[2].Trim();
                        }

                        if (priPart.Length >= 4)
                        {
                            c3 = c3 + " " + priPart[3].Trim();
                        }

                        VendorProductCategory vendorProductCategory = null;

                        if (product.ProductCategoryId != null)
                        {
                            using (var productRepository = new ProductRepository())
                            {
                                vendorProductCategory = productRepository.GetVendorProductCategory((int) product.ProductCategoryId);
                            }
                        }
                        else
                        {
                            vendorProductCategory = new VendorProductCategory();
                            vendorProductCategory.ObjectState = ObjectState.Added;
                            vendorProductCategory.CreateDate = transactiondate;
                            vendorProductCategory.ModifyDate = transactiondate;
                            vendorProductCategory.VendorId = bluestarvendorid;
                            vendorProductCategory.Export = true;
                        }

                        // When the lookup for an existing id returns null, the row is skipped
                        // without an error.
                        if (vendorProductCategory != null)
                        {
                            bool update = false;

                            if (vendorProductCategory.Code != product.CategoryCode)
                            {
                                vendorProductCategory.Code = product.CategoryCode;
                                update = true;
                            }

                            if (vendorProductCategory.LevelOneDescription != StringUtil.ToStringForDatabase(c1))
                            {
                                vendorProductCategory.LevelOneDescription = StringUtil.ToStringForDatabase(c1);
                                update = true;
                            }

                            if (vendorProductCategory.LevelTwoDescription != StringUtil.ToStringForDatabase(c2))
                            {
                                vendorProductCategory.LevelTwoDescription = StringUtil.ToStringForDatabase(c2);
                                update = true;
                            }

                            if (vendorProductCategory.LevelThreeDescription != StringUtil.ToStringForDatabase(c3))
                            {
                                vendorProductCategory.LevelThreeDescription = StringUtil.ToStringForDatabase(c3);
                                update = true;
                            }

                            // Only an existing category whose fields differ is marked Modified
                            // with a new ModifyDate; a new category stays Added.
                            // InsertOrUpdateVendorProductCategory is called for every row, changed
                            // or not.
                            if (update && vendorProductCategory.ObjectState != ObjectState.Added)
                            {
                                vendorProductCategory.ObjectState = ObjectState.Modified;
                                vendorProductCategory.ModifyDate = transactiondate;
                            }

                            try
                            {
                                using (var productRepository = new ProductRepository())
                                {
                                    productRepository.InsertOrUpdateVendorProductCategory(vendorProductCategory);
                                }
                            }
                            catch (Exception ex)
                            {
                                this.AddError("Error saving Product Category " + product.CategoryCode + ": " + ex.Message);
                                returnStatus = TaskStatusEnum.CompletedWithErrors;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        this.AddError("Error processing Product Category " + product.CategoryCode + ": " + ex.Message);
                        returnStatus = TaskStatusEnum.CompletedWithErrors;
                    }
                }

                products = null;
            }
            catch (Exception ex)
            {
                // A failure outside the per-row handling, such as in the stored procedure call, is
                // mailed directly instead of going through AddError, so it does not appear in
                // TaskErrors; ProcessFeedFile sees it only through the Failed status.
                returnStatus = TaskStatusEnum.Failed;

                Email.SendErrorEmail(ex, "VendorProcessor", this.TaskDescription + " - ProcessBlueStarProductCategories", "An error occurred while proessing the file.");
                this.ReportStatus(0, "Error: " + ex.ToString());
            }
            finally
            {
                // A Cancelled, Failed or CompletedWithErrors result is kept. Only an untouched
                // status is resolved from TotalErrors.
                if (returnStatus == TaskStatusEnum.Unkown)
                {
                    if (this.TotalErrors > 0)
                    {
                        returnStatus = TaskStatusEnum.CompletedWithErrors;
                    }
                    else
                    {
                        returnStatus = TaskStatusEnum.Completed;
                    }
                }

                this.ReportStatus(0, "Finished processing Blue Star Product Category updates.");
                products = null;
            }

            return returnStatus;
        }

        #endregion Private Methods
    }
}

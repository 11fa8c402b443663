using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;

using Calvino.EnterpriseLibrary;
using Email = Calvino.EnterpriseLibrary.Email;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Net;

using Calvino.IntegrationLibrary.MessageFactories;
using Calvino.IntegrationLibrary.Messages;
using VaultDataLayer.Repositories;
using SyteFen.BLL;
using Calvino.ProductLibrary;
using VaultDbModel;

namespace SyteFen
{
    /// <summary>
    /// This feed processes the TechData product file.  When no new file is present,
    /// a Zip File is downloaded from the TechData website.
    /// </summary>
    public class TechDataProductFeed : BaseFeed
    {
        #region Public Overridable Methods

        /// <summary>
        /// Function intended to be common as entry into ProcessFeedFile 
        /// and New Files section into the base DoWork
        /// </summary>
        public override void DoWork()
        {
            ReportStatus(0, "Processing " + this.TaskName);

            if (this.FileIsReadyToBeProcessed())
            {
                ProcessFeedFile();
            }
            else
            {
                // no file from GetProd.exe, try to get it from the website  
                try
                {
                    ReportStatus(0, "No new file from GetProd.exe, try to download from site");
                    GetUpdatedZipFromURL();

                    // if we got a zip file from the web site, run that
                    if (this.FileIsReadyToBeProcessed())
                    {
                        ProcessFeedFile();
                    }
                }
                catch (Exception ex)
                {
                    AddError("An error occurred attempting to get Zip file from URL: " + ex.Message);
                }
            }
        }

        // a method called from the DoWork() that accesses the Tech Data website 
        // to get an updated product zip file 
        public bool GetUpdatedZipFromURL()
        {
            try
            {
                ServicePointManager.Expect100Continue = true;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                WebClient webClient = new WebClient();
                string url = StringUtil.GetDictionaryValueByKey(TaskParams, "HttpFileUrl");
                string outputPathAndFilename = LocalFileImportPath + "techdata.zip";

                webClient.DownloadFile(url, outputPathAndFilename);
            }
            catch (Exception ex)
            {
                AddError("An error occured while ProcessFile. Error: " + ex.Message);
                this.TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }
            return false;
        }

        /// <summary>
        /// Main core functionality to process the files time and case to case
        /// </summary>
        public override void ProcessFeedFile()
        {
            //work tasks that are
            //1. bulk copy 
            //2. process category updates
            //3. process product updates
            //4. process new products

            CurrentTaskRunDate = DateTime.Now;
            TaskStatusEnum BulkInsertTaskStatus = TaskStatusEnum.Unkown;
            TaskStatusEnum ProcessProductUpdatesTaskStatus = TaskStatusEnum.Unkown;
            TaskStatusEnum ProcessNewProductsTaskStatus = TaskStatusEnum.Unkown;
            TaskStatusEnum ProcessCategoryTaskStatus = TaskStatusEnum.Unkown;

            try
            {
                #region Do work

                #region Check for Cancel

                if (this.Worker.CancellationPending)
                {
                    this.ReportStatus(0, "Task cancelled.  No records were processed.");
                    this.TaskStatus = TaskStatusEnum.Cancelled;
                }

                #endregion

                #region Bulk Copy File

                else
                {
                    BulkInsertTaskStatus = BulkInsertRecords();

                    if (BulkInsertTaskStatus == TaskStatusEnum.Completed)
                    {
                        ProcessCategoryTaskStatus = ProcessProductCategories();
                        ProcessProductUpdatesTaskStatus = ProcessProductUpdates();

                        if (General.UseNewProcess)
                        {
                            ProcessNewProductsTaskStatus = NewProcessNewProducts();
                        }
                        else
                        {
                            ProcessNewProductsTaskStatus = ProcessNewProducts();
                        }
                    }
                    else
                        TaskStatus = TaskStatusEnum.Failed;

                }
                #endregion
                #endregion // do work

                if (TaskStatus != TaskStatusEnum.Failed && TaskStatus != TaskStatusEnum.Cancelled)
                    ArchiveFile();
            }
            catch (Exception ex)
            {
                AddError("An error occured while DoWork. Error: " + ex.Message);
            }
            finally
            {
                #region Final Error Send and Task Status Determinator

                // send errors if there are some
                if (this.TaskErrors.Any())
                {
                    StringBuilder errorReport = new StringBuilder();
                    errorReport.Append("Errors while performing " + this.TaskName + "<br />");
                    errorReport.Append("<ul>");

                    foreach (string error in TaskErrors)
                        errorReport.Append("<li>" + error + "</li>");

                    errorReport.Append("</ul>");

                    Email.SendErrorEmail(General.ProcessorName, this.TaskName, errorReport.ToString());

                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
                else
                {
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = OverallTaskStatus(BulkInsertTaskStatus, ProcessCategoryTaskStatus, ProcessProductUpdatesTaskStatus, ProcessNewProductsTaskStatus);

                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.Completed;
                }

                #endregion

                #region update task run times if the task actually did something
                if (TaskStatus != TaskStatusEnum.Failed && TaskStatus != TaskStatusEnum.Cancelled)
                {
                    TaskLastRunFileDate = this.FeedFileDate;
                    TaskLastRunDate = this.CurrentTaskRunDate;
                }
                #endregion
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Determines the Overall Task Status based on this tasks specific results
        /// </summary>
        /// <param name="statusImportProducts">The TaskStatus of the product import.</param>
        /// <param name="statusProcessCategories">The TaskStatus of the category updates.</param>
        /// <param name="statusProcessProductUpdates">The TaskStatus of the product updates.</param>
        /// <param name="statusProcessNewProducts">The TaskStatus of the new product creation.</param>
        /// <returns>the overall TaskStatus as an enum</returns>
        private TaskStatusEnum OverallTaskStatus(TaskStatusEnum statusImportProducts, TaskStatusEnum statusProcessCategories, TaskStatusEnum statusProcessProductUpdates, TaskStatusEnum statusProcessNewProducts)
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;

            if (statusImportProducts == TaskStatusEnum.Failed || statusProcessProductUpdates == TaskStatusEnum.Failed || statusProcessCategories == TaskStatusEnum.Failed
                 || statusProcessNewProducts == TaskStatusEnum.Failed)
                taskStatus = TaskStatusEnum.Failed;

            else if (statusImportProducts == TaskStatusEnum.Cancelled || statusProcessProductUpdates == TaskStatusEnum.Cancelled || statusProcessCategories == TaskStatusEnum.Cancelled
                 || statusProcessNewProducts == TaskStatusEnum.Cancelled)
                taskStatus = TaskStatusEnum.Cancelled;

            else if (statusProcessProductUpdates == TaskStatusEnum.CompletedWithErrors || statusProcessCategories == TaskStatusEnum.CompletedWithErrors
                || statusProcessNewProducts == TaskStatusEnum.CompletedWithErrors)
                taskStatus = TaskStatusEnum.CompletedWithErrors;

            else
                taskStatus = TaskStatusEnum.Completed;

            return taskStatus;
        }

        /// <summary>
        /// Gets a list of newly identified products in the spcified vendor's product feed and uses dpr to 
        /// create new Partner and Product records accordingly (if these records don't already exists)
        /// </summary>
        /// <returns>The status of the task.</returns>
        private TaskStatusEnum NewProcessNewProducts()
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;
            List<spGetNewVendorProducts_Result> newProducts = new List<spGetNewVendorProducts_Result>();

            ReportStatus(0, "Processing New " + this.EntityName + " Products.");
            try
            {
                using (VendorFeedRepository feedRepo = new VendorFeedRepository())
                {
                    newProducts = feedRepo.GetNewVendorProducts(this.TaskId);
                }

                ReportStatus(0, newProducts.Count().ToString() + " New products");

                //get an instance of the ProductService to user to save products
                CalvinoProductService productService = new CalvinoProductService(SyteFen.BLL.General.ProcessorUserId);
                int recordCount = 0;
                foreach (spGetNewVendorProducts_Result newProduct in newProducts)
                {
                    recordCount++;

                    if (Worker.CancellationPending)
                    {
                        ReportStatus(0, "Task cancelled.  Only " + (recordCount - 1).ToString() + " new Product updates were processed out of " + newProducts.Count().ToString());
                        TaskStatus = TaskStatusEnum.Cancelled;
                        break;
                    }

                    if ((recordCount % 10) == 0)
                        ReportStatus(0, recordCount.ToString() + " Product updates processed");

                    List<string> errors = new List<string>();
                    try
                    {
                        productService.CreateNewProduct(newProduct, out errors);
                    }
                    catch(Exception ex)
                    {
                        errors.Add("Error creating product " + ex.Message);
                    }
                    if (errors.Any())
                    {
                        StringBuilder sbErrors = new StringBuilder();
                        foreach (var e in errors)
                        {
                            sbErrors.Append(e + "<br />");
                        }
                        AddError("Error creating Product for VendorSku " + newProduct.VendorSku + ": " + sbErrors.ToString());

                        taskStatus = TaskStatusEnum.CompletedWithErrors;
                    }
                }
                if (taskStatus == TaskStatusEnum.Unkown)
                    taskStatus = TaskStatusEnum.Completed;
            }
            catch (Exception e)
            {
                AddError("Error performing ProcessNewProducts: " + e.Message);
                taskStatus = TaskStatusEnum.Failed;
            }
            finally
            {
                newProducts = null;
            }

            return taskStatus;
        }

        /// <summary>
        /// Gets a list of newly identified products in TechData's product feed and uses dpr to 
        /// create new Partner and Product records accordingly (if these records don't already exists)
        /// </summary>
        /// <returns></returns>
        private TaskStatusEnum ProcessNewProducts()
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;
            List<spGetNewTechDataProducts_Result> newProducts = new List<spGetNewTechDataProducts_Result>();

            ReportStatus(0, "Processing New TechData Products.");
            try
            {
                using (VendorFeedRepository feedRepo = new VendorFeedRepository())
                {
                    newProducts = feedRepo.GetNewTechDataProducts;
                }

                ReportStatus(0, newProducts.Count().ToString() + " New products");

                //get an instance of the ProductService to user to save products
                CalvinoProductService productService = new CalvinoProductService(SyteFen.BLL.General.ProcessorUserId);
                int RecordCount = 0;
                foreach (spGetNewTechDataProducts_Result newProduct in newProducts)
                {
                    RecordCount++;

                    if (this.Worker.CancellationPending)
                    {
                        this.ReportStatus(0, "Task cancelled.  Only " + (RecordCount - 1).ToString() + " new Product updates were processed out of " + this.TotalRecords);
                        this.TaskStatus = TaskStatusEnum.Cancelled;
                        break;
                    }

                    if ((RecordCount % 10) == 0)
                        this.ReportStatus(0, RecordCount.ToString() + " Product updates processed");

                    List<string> errors = new List<string>();
                    try
                    {
                        productService.CreateNewProduct(newProduct, out errors);
                    }
                    catch(Exception ex)
                    {
                        errors.Add("Error creating product " + ex.Message);
                    }
                    if (errors.Any())
                    {
                        StringBuilder sbErrors = new StringBuilder();
                        foreach (var e in errors)
                        {
                            sbErrors.Append(e + "<br />");
                        }
                        AddError("Error creating Product for VendorSku " + newProduct.VendorSku + ": " + sbErrors.ToString());
                    }

                }
                taskStatus = TaskStatusEnum.Completed;
            }
            catch (Exception e)
            {
                AddError("Error performing ProcessNewProducts: " + e.Message);
                taskStatus = TaskStatusEnum.Failed;
            }
            finally
            {
                newProducts = null;
            }

            // don't overwrite already failed
            if (TaskErrors.Any() && taskStatus != TaskStatusEnum.Failed)
                taskStatus = TaskStatusEnum.CompletedWithErrors;

            return taskStatus;
        }


        /// <summary>
        /// Performs Partner and Product updates for TechData.  It compares the following fields for changes and updates when necessary:
        /// Product Title, UPC Code, Product Price (from Tech Data and sold price), Product Url
        /// Tech Data has existing products, and all new products will be uploaded for Partner 46.
        /// </summary>
        /// <returns></returns>
        private TaskStatusEnum ProcessProductUpdates()
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;

            ReportStatus(0, "Processing TechData Product updates.");
            try
            {
                using (VendorFeedRepository feedRepo = new VendorFeedRepository())
                {
                    feedRepo.PerformTechDataProductUpdates(this.CurrentTaskRunDate);
                }
                taskStatus = TaskStatusEnum.Completed;
            }
            catch (Exception e)
            {
                AddError("Error performing ProcessProductCategories: " + e.Message);
                taskStatus = TaskStatusEnum.CompletedWithErrors;
            }

            return taskStatus;
        }


        /// <summary>
        /// Performs Category updates for TechData.  It compares their TD Category to Product Categories and adds/updates new as necessary.
        /// Once the category is established, a PartnerCategory is established for each Partner loaded in the Tech Data product feed 
        /// and Available Categories are added for Partner owned Stores.  This will service subscription updates.
        /// </summary>
        /// <returns></returns>
        private TaskStatusEnum ProcessProductCategories()
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;

            ReportStatus(0, "Processing TechData Product Category updates.");
            try
            {
                using (VendorFeedRepository feedRepo = new VendorFeedRepository())
                {
                    feedRepo.PerformTechDataProductCategoryUpdates(this.CurrentTaskRunDate);
                }
                taskStatus = TaskStatusEnum.Completed;
            }
            catch (Exception e)
            {
                AddError("Error performing ProcessProductCategories: " + e.Message);
                taskStatus = TaskStatusEnum.CompletedWithErrors;
            }

            return taskStatus;
        }

        /// <summary>
        /// Core Process used to do a Bulk Insert of Product Records.
        /// </summary>
        /// <returns></returns>
        private TaskStatusEnum BulkInsertRecords()
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;
            ReportStatus(0, "Beginning TechData Product record import");
            try
            {
                int? importedRecords;
                using (VendorFeedRepository feedRepo = new VendorFeedRepository())
                {
                    importedRecords = feedRepo.BulkInsertTechDataProducts(FileImportPathAndName);
                }

                ReportStatus(0, importedRecords.ToString() + " total records inserted");
                taskStatus = TaskStatusEnum.Completed;
            }
            catch (Exception e)
            {
                AddError("Error performing Bulk TechData Product record import: " + e.Message);
                taskStatus = TaskStatusEnum.Failed;
            }
            return taskStatus;
        }

        #endregion
    }
}

/*
 * Runs clean-up against the store's web service and database. DoWork first calls
 * PerformMfgMaintenance, then PerformProductMaintenance, which fills in missing catalog ids for
 * active listings and reports products lacking reward values. Each helper returns a
 * TaskStatusEnum, and DoWork merges these with the errors gathered through AddError to set
 * TaskStatus. The manufacturer step catches its own exceptions, so a failure there does not stop
 * the product step.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using SyteFen.BLL;
using Calvino.EnterpriseLibrary;
using Email = Calvino.EnterpriseLibrary.Email;
using SyteFen.Helpers;
using System.Data.Entity.SqlServer;
using VaultDataLayer.Repositories;
using VaultDbModel;
using Calvino.IntegrationLibrary.Cart3D;

namespace SyteFen
{
    public class Cart3DDataMaintenance : BaseWorker
    {
        #region Public Methods

        public Cart3DDataMaintenance()
        {
        }

        /// <summary>
        /// Merging rule: a Failed manufacturer step wins. Otherwise a product status other than
        /// Completed replaces the manufacturer one. For example, Completed plus CompletedWithErrors
        /// gives CompletedWithErrors, and CompletedWithErrors plus Completed stays
        /// CompletedWithErrors.
        /// </summary>
        public override void DoWork()
        {
            var currentTaskRunDate = DateTime.Now;
            var taskStatus = TaskStatusEnum.Unkown;

            try
            {
                taskStatus = PerformMfgMaintenance();
                var productStatus = PerformProductMaintenance();
                if (taskStatus != TaskStatusEnum.Failed && productStatus != TaskStatusEnum.Completed)
                    taskStatus = productStatus;
            }
            catch (Exception ex)
            {
                AddError("An error occured while DoWork. Error: " + ex.Message);
            }
            finally
            {
                // Any recorded error forces at least CompletedWithErrors, even when both helpers
                // returned Completed. This covers a catalog id that could not be saved, which adds
                // an error without changing the helper's status.
                if (TaskErrors.Any())
                {
                    var str = new StringBuilder();
                    str.Append("Errors while performing " + TaskName + "<br />");
                    str.Append("<ul>");
                    foreach (var error in TaskErrors)
                    {
                        str.Append("<li>" + error + "</li>");
                    }
                    str.Append("</ul>");
                    Email.SendErrorEmail(General.ProcessorName, TaskName, str.ToString());
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = taskStatus == TaskStatusEnum.Failed ? TaskStatusEnum.Failed : TaskStatusEnum.CompletedWithErrors;
                }
                else if (TaskStatus == TaskStatusEnum.Unkown)
                    TaskStatus = taskStatus;

                // Both last-run dates are left untouched when the run failed, unlike the export
                // and feed tasks, which always advance TaskLastRunDate.
                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    TaskLastRunFileDate = currentTaskRunDate;
                    TaskLastRunDate = currentTaskRunDate;
                }
            }

        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Asks the web service to update manufacturers without websites and shows its result text
        /// as status. A returned message gives CompletedWithErrors, and an exception gives Failed.
        /// </summary>
        private TaskStatusEnum PerformMfgMaintenance()
        {
            ReportStatus(BLL.General.ALWAYS_REPORT_STATUS, "Performing Manufacturer Maintenance");
            var taskStatus = TaskStatusEnum.Unkown;

            var webServiceClient = new Cart3dWebServiceClient();

            var foundErrors = false;

            try
            {
                string errorMessage = null;

                string returnResult = webServiceClient.UpdateManufacturersWithoutWebsites(out errorMessage);

                ReportStatus(BLL.General.ALWAYS_REPORT_STATUS, returnResult);
                if (!String.IsNullOrEmpty(errorMessage))
                {
                    AddError(errorMessage);
                    foundErrors = true;
                }
            }
            catch (Exception ex)
            {
                AddError("An error occured while attempting to PerformMfgMaintenance.  Error: " + ex.Message);
                taskStatus = TaskStatusEnum.Failed;
            }
            finally
            {
                webServiceClient = null;

                if (taskStatus == TaskStatusEnum.Unkown)
                {
                    if (foundErrors)
                        taskStatus = TaskStatusEnum.CompletedWithErrors;
                    else
                        taskStatus = TaskStatusEnum.Completed;
                }
            }

            return taskStatus;
        }

        /// <summary>
        /// The returned status comes from the catalog-id step alone; the reward check runs
        /// afterwards for its status message.
        /// </summary>
        private TaskStatusEnum PerformProductMaintenance()
        {
            ReportStatus(BLL.General.ALWAYS_REPORT_STATUS, "Performing Product Maintenance");
            ReportStatus(BLL.General.ALWAYS_REPORT_STATUS, "Assign CatalogId's to SearchSpring Products");
            TaskStatusEnum taskStatus = AssignCatalogIdsToSearchSpringProducts();
            ReportStatus(BLL.General.ALWAYS_REPORT_STATUS, "Checking for 0 Redeem Reward points");

           
            CheckForRedeemRewards();

            return taskStatus;
        }

        /// <summary>
        /// Reports the web service's message about products with zero redeem reward points, when
        /// one is returned.
        /// </summary>
        private TaskStatusEnum CheckForRedeemRewards()
        {
            Int32 errorCount = 0;
            string returnValue = null;

            Cart3dWebServiceClient webServiceClient = new Cart3dWebServiceClient();
            webServiceClient.GetProductsWithNoRedeemRewards(out returnValue);
            if (!String.IsNullOrEmpty(returnValue))
                ReportStatus(BLL.General.ALWAYS_REPORT_STATUS, returnValue);

            return errorCount > 0 ? TaskStatusEnum.CompletedWithErrors : TaskStatusEnum.Completed;

        }

        /// <summary>
        /// Follows the same pattern as PerformMfgMaintenance, for products that should use the
        /// default RMA setting. The result text becomes status, a returned message gives
        /// CompletedWithErrors, and an exception gives Failed.
        /// </summary>
        private TaskStatusEnum UpdateRmaMaxPeriod()
        {
            ReportStatus(BLL.General.ALWAYS_REPORT_STATUS, "Performing RMA Max Period fixes");
            var taskStatus = TaskStatusEnum.Unkown;

            Cart3dWebServiceClient webServiceClient = new Cart3dWebServiceClient();

            var hasErrors = false;

            try
            {
                string errorMessage = null;

                var returnResult = webServiceClient.UpdateProductsToUseDefaultRMA(out errorMessage);

                ReportStatus(BLL.General.ALWAYS_REPORT_STATUS, returnResult);
                if (!String.IsNullOrEmpty(errorMessage))
                {
                    AddError(errorMessage);
                    hasErrors = true;
                }
            }
            catch (Exception ex)
            {
                AddError("An error occured while attempting to UpdateRMAMaxPeriod.  Error: " + ex.Message);
                taskStatus = TaskStatusEnum.Failed;
            }
            finally
            {
                webServiceClient = null;

                if (taskStatus == TaskStatusEnum.Unkown)
                {
                    if (hasErrors)
                        taskStatus = TaskStatusEnum.CompletedWithErrors;
                    else
                        taskStatus = TaskStatusEnum.Completed;
                }
            }

            return taskStatus;
        }

        /// <summary>
        /// Fills in missing catalog ids: each listing's id is looked up through the web service
        /// and, when found, saved through a fresh repository. A lookup message sets hasErrors,
        /// while a failed save or a per-product exception only adds an error, which DoWork still
        /// counts. With nothing to process, the result is Completed.
        /// </summary>
        private TaskStatusEnum AssignCatalogIdsToSearchSpringProducts()
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;
            bool hasErrors = false;

            List<SearchSpringProduct> searchSpringProducts = null;
            // The channel is requested with each product, and ToList runs inside the using block,
            // because the loop later reads ProductListingSalesChannel after this repository is
            // disposed. Only products on active channels without a CatalogId are selected.
            using (var rep = new SearchSpringProductRepository())
            {
                searchSpringProducts = rep.AllIncluding(s => s.ProductListingSalesChannel).
                    Where(s => !s.CatalogId.HasValue && s.ProductListingSalesChannel.Active).ToList();
            }

            if (searchSpringProducts.Any())
            {
                ReportStatus(BLL.General.ALWAYS_REPORT_STATUS, "Find CatalogId's for " + searchSpringProducts.Count().ToString() + " SearchSpring Products");

                var webServiceClient = new Cart3dWebServiceClient();

                int recordCount = 0;

                try
                {
                    recordCount = 0;
                    foreach (var ssProduct in searchSpringProducts)
                    {
                        recordCount++;
                        // Progress is reported every 25 products, including those that fail.
                        if (recordCount % 25 == 0)
                        {
                            ReportStatus(BLL.General.ALWAYS_REPORT_STATUS, recordCount.ToString() + " records processed");
                        }
                        // Each product has its own try, so one failing lookup or save does not
                        // stop the rest.
                        try
                        {
                            string errorMessage = null;

                            int? result = webServiceClient.GetCatalogIdByProductListingId(ssProduct.ProductListingId, out errorMessage);
                            if (!String.IsNullOrEmpty(errorMessage))
                            {
                                hasErrors = true;
                                AddError("Error for ProductListingId " + ssProduct.ProductListingId.ToString() + ": " + errorMessage);
                            }

                            // A lookup can return both a message and a value; the value is still
                            // saved in that case.
                            if (result.HasValue)
                            {
                                bool result2 = false;
                                using (var rep = new SearchSpringProductRepository())
                                {
                                    // The save is keyed by ProductListingSalesChannelId, while
                                    // error messages identify the product by ProductListingId.
                                    result2 = rep.UpdateCatalogId(ssProduct.ProductListingSalesChannelId, result.Value, General.ProcessorUserId);
                                }

                                if (!result2)
                                    AddError("An error occured while trying to save CatalogId for ProductListingId " + ssProduct.ProductListingId.ToString());
                            }
                            else if (ssProduct.ProductListingSalesChannel.Active)
                            {
                                var productListingStatusReason = ssProduct.ProductListingSalesChannel.ProductListingStatusReason;
                            }
                        }
                        catch (Exception ex)
                        {
                            AddError("An error occurred attemping to find Catalog ID for ProductListing Id " + ssProduct.ProductListingId.ToString() + ": " + ex.Message);
                        }

                    }
                }
                catch (Exception ex)
                {
                    AddError("An error occured while attempting to PerformMfgMaintenance.  Error: " + ex.Message);
                    taskStatus = TaskStatusEnum.Failed;
                }
                finally
                {
                    webServiceClient = null;
                }
            }
            else
            {
                ReportStatus(BLL.General.ALWAYS_REPORT_STATUS, "0 SearchSpring Product Records to process");
            }

            if (taskStatus == TaskStatusEnum.Unkown)
            {
                if (hasErrors)
                    taskStatus = TaskStatusEnum.CompletedWithErrors;
                else
                    taskStatus = TaskStatusEnum.Completed;
            }

            return taskStatus;
        }

        #endregion
    }
}

/*
 * Finds cart orders that are still unshipped but have tracking data. When an order's shipped
 * quantity matches its ordered quantity and it has exactly one package, the package's ship date
 * and tracking number are sent to the cart web service. Settings are resolved once at
 * construction; DoWork then fetches the orders through a repository, passes them to the update
 * loop, and in its finally block mails any collected errors, settles TaskStatus and stamps the
 * last-run dates. Problems are gathered through AddError into TaskErrors rather than thrown, so
 * one bad order does not stop the rest of the run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Mail;
using SyteFen.BLL;
using System.Xml.Serialization;
using System.Data.SqlClient;
using System.Data;
using Calvino.ProductLibrary;
using Calvino.EnterpriseLibrary;
using VaultDbModel;
using VaultDataLayer;
using VaultDataLayer.Repositories;
using Calvino.IntegrationLibrary.Cart3D;
using Calvino.IntegrationLibrary.Walmart.Feeds;
using Calvino.IntegrationLibrary.Target;
using Calvino.OrderLibrary.BLL;
using Calvino.OrderLibrary;
using Calvino.Workflow.BLL;

namespace SyteFen
{
    public class Cart3DTrackingUpdates : BaseWorker
    {
        /// <summary>
        /// Captured once at the start of DoWork and written to the last-run dates in its finally
        /// block, so the stamps reflect when the run began rather than when it ended.
        /// </summary>
        DateTime CurrentTaskRunDate;
        bool ExportFileHasData = false;
        FileExport fileExport;
        string exportFilePath;
        int _marketplaceId;
        /// <summary>
        /// Holds the message from a failed PopulateProperties call made during construction; it
        /// stays null on success and reaches TaskErrors only when DoWork runs.
        /// </summary>
        string populatePropertiesError;
        
        public Cart3DTrackingUpdates()
        {
            PopulateProperties();
        }

        public Cart3DTrackingUpdates(int exportTaskId, string exportDescription, bool zeroQty)
        {
            PopulateProperties();
        }

        public override void DoWork()
        {            
            List<Cart3DOrder> unShippedCartOrders = new List<Cart3DOrder>();
            List<string> orderFiles = new List<string>();
            try
            {
                ExportFileHasData = false;
                CurrentTaskRunDate = DateTime.Now;
                ReportStatus(0, "Processing " + TaskName);
                // A construction-time failure is reported but does not stop the run; the fetch and
                // updates still go ahead.
                if (populatePropertiesError != null)
                    AddError(populatePropertiesError);

                unShippedCartOrders = FetchUnshippedOrdersWithTrackingInfo();
                // The fetch returns null when it failed and an empty list when nothing qualifies;
                // both cases skip the update step.
                if (unShippedCartOrders != null && unShippedCartOrders.Any())
                {
                    CreateBuyCalvinoTrackingRecords(unShippedCartOrders);
                }
            }
            catch (Exception exp)
            {
                AddError("An error occured while DoWork.<br />Error: " + exp.Message);
            }
            finally
            {
                // All errors gathered during the run go out in a single HTML-formatted email, one
                // list item per error.
                if (TaskErrors.Any())
                {
                    StringBuilder errors = new StringBuilder();
                    errors.Append("Errors while performing " + TaskName + "<br />");
                    errors.Append("<ul>");
                    foreach (var error in TaskErrors)
                        errors.Append("<li>" + error + "</li>");
                    errors.Append("</ul>");
                    Calvino.EnterpriseLibrary.Email.SendErrorEmail(SyteFen.BLL.General.ProcessorName, TaskName, errors.ToString());

                    // Status is only settled here if nothing earlier set it, so a Failed status
                    // from the fetch is kept.
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
                else
                {
                    if(TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.Completed;
                }

                // TaskLastRunDate always advances to the run's start time, but TaskLastRunFileDate
                // is held back when the fetch failed.
                if (TaskStatus != TaskStatusEnum.Failed)
                    TaskLastRunFileDate = CurrentTaskRunDate;
                TaskLastRunDate = CurrentTaskRunDate;

                fileExport = null;
                unShippedCartOrders = null;
            }
        }

        /// <summary>
        /// Handles each order independently. An order is sent to the web service only when the
        /// summed quantity of its matched shipped items equals the summed quantity of its lines,
        /// and all its vendor orders together hold exactly one package. Mismatches, multiple
        /// packages, missing tracking numbers and service failures each become an error entry for
        /// that order.
        /// </summary>
        private void CreateBuyCalvinoTrackingRecords(List<Cart3DOrder> cartOrders)
        {
            ReportStatus(0, "Creating 3dCart Tracking Records for " + cartOrders.Count().ToString() + " orders");
            Cart3dWebServiceClient cart3dClient = new Cart3dWebServiceClient();
            List<string> buyCalvinoTrackingLines = new List<string>();
            try
            {                
                int counter = 0;
                foreach (Cart3DOrder cartOrder in cartOrders)
                {
                    counter++;
                    if (counter % 5 == 0)
                        ReportStatus(0, counter.ToString() + " Orders processed");

                    // This inner handler keeps one failing order from stopping the loop, such as
                    // an order whose ShipDate or InternalOrderId is null so that .Value throws.
                    try
                    {
                        // Packages are flattened across all vendor orders of the linked order, so
                        // two vendor orders with one package each count as two packages.
                        var packages = cartOrder.Order.VendorOrders.SelectMany(vo => vo.VendorOrderPackages).ToList();

                        var itemsShipped = new List<VendorOrderPackageItem>();
                        foreach (var item in packages.SelectMany(p => p.VendorOrderPackageItems).ToList())
                        {
                            // An item counts as shipped when it has a QtyShipped value and its
                            // part number matches any cart line's part number, ignoring case; Any
                            // ensures that an item matching several lines is added only once.
                            if (cartOrder.Cart3DOrderLines.Where(l => (l.MfgPartNo.ToUpper() == item.MfgPartNo.ToUpper()) && item.QtyShipped.HasValue).Any())
                                itemsShipped.Add(item);
                        }

                        var cartOrderQty = cartOrder.Cart3DOrderLines.Sum(l => l.ItemQuantity);
                        var itemsShippedQty = itemsShipped.Sum(i => i.QtyShipped.Value);
                        // Example: cart lines of 2 and 1 give 3 ordered, and shipped items of 2
                        // and 1 give 3 shipped, so the order moves on to the package check;
                        // shipped items of 2 alone give 3 <> 2.
                        if (cartOrderQty != itemsShippedQty)
                        {
                            // When nothing has shipped yet, the mismatch is only reported as
                            // status; a partial shipment is recorded as an error.
                            if (itemsShippedQty == 0)
                                ReportStatus(0, "Cart3dOrderId " + cartOrder.Cart3DOrderId.ToString() + 
                                    ": Qty Ordered Items (" + cartOrderQty.ToString() + ") <> Qty Shipped Items (" + itemsShippedQty.ToString() + ")");
                            else
                                AddError("Cart3dOrderId " + cartOrder.Cart3DOrderId.ToString() + 
                                    ": Qty Ordered Items (" + cartOrderQty.ToString() + ") <> Qty Shipped Items (" + itemsShippedQty.ToString() + ")");
                        }
                        else if (packages.Count() == 1)
                        {
                            //BuyCALVINO only supports 1 package
                            var package = packages.SingleOrDefault();
                            // With exactly one package, SingleOrDefault returns it. An empty
                            // tracking number is reported as an error instead of being sent.
                            if (!string.IsNullOrEmpty(package.TrackingNo))
                            {                                
                                string message = null;
                                // The invoice number identifies the order to the service. A false
                                // return and a non-empty message are checked separately, so one
                                // failure can produce two error entries.
                                if (!cart3dClient.UpdateOrderShipment(cartOrder.InvoiceNo.ToString(), null, package.ShipDate.Value, package.TrackingNo, ref message))
                                    AddError("Shipment update failed for InvoiceNo " + cartOrder.InvoiceNo.ToString() + ", InternalOrderId " + cartOrder.InternalOrderId.Value.ToString());
                                if(!string.IsNullOrEmpty(message))
                                    AddError("An error occured updating shipment for InvoiceNo " + cartOrder.InvoiceNo.ToString() + ", InternalOrderId " + cartOrder.InternalOrderId.Value.ToString() + ": " + message);
                            }
                            else
                                AddError("Tracking Number is null for package " + package.VendorOrderPackageId + " for InternalOrderId " + cartOrder.InternalOrderId.Value.ToString());
                        }
                        else
                            AddError("More than 1 VendorOrderPackage - please run manually");
                    }
                    catch (Exception exp)
                    {
                        // Besides the task error, an immediate alert email carrying the base
                        // exception's full text goes out for this order, separate from the summary
                        // email sent at the end of DoWork.
                        AddError("An error occured while trying to create 3dCart Tracking Records for Order Id " + cartOrder.Cart3DOrderId.ToString() + ".<br />Error: " + exp.Message);
                        Calvino.EnterpriseLibrary.Email.SendEmail("ops-alerts@mail.example", null, SyteFen.BLL.General.ProcessorEmailAddress, 
                            "Error - BuyCALVINO Tracking", "CreateBuyCalvinoTrackingRecord Error: An error occured while trying to create 3dCart Tracking Records for Order Id " + cartOrder.Cart3DOrderId.ToString() + "<br /> Error: " + exp.Message + "<br />" + exp.GetBaseException().ToString(), false, null);                        
                    }                    
                }
            }
            catch (Exception exp)
            {
                AddError("An error occured while Creating 3dCart Tracking Records.<br />Error: " + exp.Message);
            }
            finally
            {
                cart3dClient = null;
            }
        }

        /// <summary>
        /// Returns what the repository classes as unshipped with tracking, or null on failure;
        /// failure also marks the task Failed.
        /// </summary>
        private List<Cart3DOrder> FetchUnshippedOrdersWithTrackingInfo()
        {
            ReportStatus(0, "Getting Unshipped 3dCart Orders with Tracking");
            List<Cart3DOrder> unShippedCartOrders = null;

            try
            {
                using (Cart3DOrderRepository repository = new Cart3DOrderRepository())
                {                    
                    // ToList runs the query while the repository is still open; a deferred query
                    // would only run after the using block had disposed it.
                    unShippedCartOrders = repository.AllUnshippedWithTracking().ToList();
                }               
            }
            catch (Exception exp)
            {
                AddError("An error occured while retrieving All Unshipped With Tracking Orders.<br />Error: " + exp.Message);
                TaskStatus = TaskStatusEnum.Failed;
            }

            return unShippedCartOrders;
        }

        /// <summary>
        /// Any failure here is stored in populatePropertiesError instead of being thrown, so
        /// constructing the worker does not fail because of it.
        /// </summary>
        private void PopulateProperties()
        {
            try
            {
                exportFilePath = TaskParams.FirstOrDefault(p => p.Key.Equals("ExportFilePath")).Value;
                using (MarketplaceRepository marketplaceRepository = new MarketplaceRepository())
                {
                    // The marketplace is matched by name, ignoring case. SingleOrDefault throws if
                    // more than one matches, and no match gives null so reading MarketplaceId
                    // throws; both cases land in the catch below.
                    _marketplaceId = marketplaceRepository.All.Where(m => m.Name.ToUpper() == "BUYVPC").SingleOrDefault().MarketplaceId;
                }
            }
            catch (Exception exp)
            {
                populatePropertiesError = "An error occured while populating properties.<br />Error: " + exp.Message;
            }
        }        
    }
}

/*
 * Loads the purchase orders awaiting submission. For each one it checks whether the vendor's
 * system is available, sends the order through a single web service client, and after a send with
 * no response errors it processes the order's status changes. A failure on one order is recorded
 * as an error and does not stop the others. TaskStatus is set once, after the loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calvino.IntegrationLibrary;
using SyteFen.BLL;
using VaultDataLayer.Repositories;
using VaultDbModel;
using General = SyteFen.BLL.General;

namespace SyteFen
{
    /// <summary>
    /// The half of VendorOrderSubmissionRetry that the first commit names and doesn't hold: it sends the purchase orders
    /// still awaiting submission to their vendors again.
    /// </summary>
    public partial class VendorOrderSubmissionRetry
    {
        private void ProcessVendorOrderSubmissionRetries()
        {
            List<spGetVendorPurchaseOrdersAwaitingSubmission_Result> purchaseOrders;
            using (var repository = new VendorPurchaseOrderRepository())
            {
                purchaseOrders = repository.GetVendorPurchaseOrdersAwaitingSubmission();
            }
            ReportStatus(0, purchaseOrders.Count + " purchase orders awaiting vendor submission.");

            // One client is created and shared by every purchase order in the loop.
            var webServiceClient = new WebServiceClient("VendorProcessor");
            foreach (var purchaseOrder in purchaseOrders)
            {
                try
                {
                    string unavailable;
                    using (var repository = new VendorRepository())
                    {
                        // An unavailable vendor only produces a status message, not an error. The
                        // continue still disposes the repository.
                        if (!repository.VendorIsAvailable(purchaseOrder.VendorId, DateTime.Now, out unavailable))
                        {
                            ReportStatus(0, purchaseOrder.VendorDisplayName + " system is not available: " + unavailable);
                            continue;
                        }
                    }
                    var response = webServiceClient.SendPurchaseOrderToVendor(purchaseOrder.VendorPurchaseOrderId, General.ProcessorUserId, purchaseOrder.VendorName);
                    if (response.ResponseErrors.Any())
                    {
                        // The response errors are joined with spaces into a single task error for
                        // this order.
                        AddError("PO " + purchaseOrder.PurchaseOrderNo + " to " + purchaseOrder.VendorDisplayName + ": " + string.Join(" ", response.ResponseErrors));
                    }
                    else
                    {
                        // Status changes are processed only for an order whose send returned no
                        // errors.
                        Calvino.IntegrationLibrary.General.ProcessVendorOrderStatusChanges(purchaseOrder.VendorPurchaseOrderId);
                        ReportStatus(0, "PO " + purchaseOrder.PurchaseOrderNo + " was sent to " + purchaseOrder.VendorDisplayName);
                    }
                }
                catch (Exception ex)
                {
                    AddError("PO " + purchaseOrder.PurchaseOrderNo + " to " + purchaseOrder.VendorDisplayName + ": " + ex.Message);
                }
            }
            // This overwrites any TaskStatus set earlier, and is based only on whether any error
            // was recorded.
            TaskStatus = TaskErrors.Any() ? TaskStatusEnum.CompletedWithErrors : TaskStatusEnum.Completed;
        }
    }
}

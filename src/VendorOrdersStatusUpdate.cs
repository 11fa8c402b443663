/*
 * Requests order details from the vendor service for each vendor order that the order repository
 * marks as needing a status update, and sets the task status from the outcome. DoWork calls the
 * empty ProcessFeedFile, then ProcessVendorOrderStatusUpdates, then stores RunStartTime as
 * TaskLastRunFileDate. Unlike the tracking update, the loop has no per-order catch. An exception
 * on any order ends the whole run through the outer catch, and no retry is requested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VaultDbModel;
using VaultDataLayer.Models;
using SyteFen.BLL;
using Calvino.EnterpriseLibrary;
using Calvino.IntegrationLibrary;
using Email = Calvino.EnterpriseLibrary.Email;

namespace SyteFen
{
    public class VendorOrdersStatusUpdate : BaseFeed
    {
        public VendorOrdersStatusUpdate()
        {

        }

        public override void DoWork()
        {
            ProcessFeedFile();

            ProcessVendorOrderStatusUpdates();
            TaskLastRunFileDate = RunStartTime;
        }

        public override void ProcessFeedFile()
        { }


        private void ProcessVendorOrderStatusUpdates()
        {
            bool bErrorOccurred = false;
            // Both are declared outside the try so the finally can release them on every exit
            // path.
            List<spGetVendorOrdersForStatusUpdate_Result> vendorOrdersForUpdates = null;
            WebServiceClient webServiceClient = new WebServiceClient("VendorProcessor");
            try
            {
                ReportStatus(0, "Getting Vendor Orders that need Status Updates");

                using (OrderRepository orderRepo = new OrderRepository())
                    vendorOrdersForUpdates = orderRepo.GetVendorOrdersForStatusUpdates();
                // A null list counts as a load failure and marks the task Failed. An empty list
                // skips the loop and ends as Completed if the status was still Unkown.
                if (vendorOrdersForUpdates != null)
                {
                    ReportStatus(0, "Processing " + vendorOrdersForUpdates.Count + " total Vendor Orders");

                    int i = 0;

                    foreach (spGetVendorOrdersForStatusUpdate_Result vendorOrder in vendorOrdersForUpdates)
                    {
                        Calvino.IntegrationLibrary.Model.GetVendorOrderDetailResponse response = null;
                        i++;

                        // Checked before the call, so the count in the message leaves out the
                        // order that was about to be sent: stopping at i = 4 reports 3 processed.
                        if (Worker.CancellationPending)
                        {
                            ReportStatus(0, "Task cancelled.  Only " + (i - 1) + " Vendor Order Status Updates were processed out of " + vendorOrdersForUpdates.Count());
                            TaskStatus = TaskStatusEnum.Cancelled;                            
                            break;
                        }

                        if (i % 5 == 0) ReportStatus(0, i + " Vendor Order Updates processed");

                        // Orders with a vendor purchase order id use the purchase-order overload.
                        // The rest build a detail request from the vendor id, the vendor name and
                        // the order numbers. User id 0 is passed either way.
                        if (vendorOrder.VendorPurchaseOrderId.HasValue)
                        {
                            response = webServiceClient.GetVendorOrderDetails((int)vendorOrder.VendorPurchaseOrderId, vendorOrder.PurchaseOrderNo, 0, vendorOrder.VendorName);
                        }
                        else
                        {
                            var request = new Calvino.IntegrationLibrary.Model.GetVendorOrderDetailRequest(vendorOrder.VendorId, vendorOrder.VendorName, 0);
                            request.UserId = 0;
                            request.VendorOrderNo = vendorOrder.VendorOrderNo;
                            request.PurchaseOrderNo = vendorOrder.PurchaseOrderNo;
                            request.InternalOrderId = vendorOrder.InternalOrderId;

                            response = webServiceClient.GetVendorOrderDetails(request);
                        }

                        if (response != null)
                        {
                            // Service errors are reported with the VendorOrderId and flag the run,
                            // but the loop continues to the next order.
                            if (response.ResponseErrors.Count > 0)
                            {
                                StringBuilder sbResponseErrors = new StringBuilder();
                                foreach (string error in response.ResponseErrors)
                                    sbResponseErrors.AppendLine(error + "   ");

                                ReportStatus(0, "Alert for VendorOrderId " + vendorOrder.VendorOrderId.ToString() + " : " + sbResponseErrors.ToString());
                                bErrorOccurred = true;
                            }
                        }
                        else
                        {
                            ReportStatus(0, "Response is null for Vendor Order Id " + vendorOrder.VendorOrderId);
                            bErrorOccurred = true;
                        }
                        response = null;
                    }
                }
                else
                {
                    ReportStatus(0, "Problem Getting Vendor Orders that need Status Updates" );
                    TaskStatus = TaskStatusEnum.Failed;
                    return;
                }
            }
            catch (Exception ex)
            {
                // Any exception from the loop also lands here, so the email text about getting
                // orders may describe a failure on a single order. The remaining orders are
                // skipped.
                Email.SendErrorEmail(ex, "VendorProcessor", TaskDescription + " - ProcessVendorOrderStatusUpdate", "An error occurred while getting Vendor Orders to process.");
                TaskStatus = TaskStatusEnum.Failed;
                return;
            }
            finally
            {
                // With errors, Failed and Cancelled are kept and other statuses become
                // CompletedWithErrors. Without errors, only Unkown becomes Completed. No RetryTask
                // is set here, even for Failed.
                if (bErrorOccurred == true)
                {
                    if (TaskStatus != TaskStatusEnum.Failed && TaskStatus != TaskStatusEnum.Cancelled)
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                    else
                        TaskStatus = TaskStatus == TaskStatusEnum.Cancelled ? TaskStatusEnum.Cancelled : TaskStatusEnum.Failed;
                }
                else
                {
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.Completed;
                }

                vendorOrdersForUpdates = null;
                webServiceClient = null;
            }
        }
    }
}

/*
 * Requests tracking for each vendor order that the order repository marks as needing a tracking
 * update, through a WebServiceClient, and turns the outcome into the task status. DoWork calls the
 * empty ProcessFeedFile, then ProcessVendorOrderTrackingUpdates, then stores RunStartTime as
 * TaskLastRunFileDate. A failure on one order is caught, reported and emailed without stopping the
 * loop. A failure to load the list marks the task Failed and sets RetryTask.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VaultDataLayer.Models;
using VaultDbModel;
using SyteFen.BLL;
using Calvino.EnterpriseLibrary;
using Calvino.IntegrationLibrary;
using Email = Calvino.EnterpriseLibrary.Email;

namespace SyteFen
{
    public class VendorOrderTrackingUpdate : BaseFeed
    {
        public VendorOrderTrackingUpdate()
        { }

        public override void DoWork()
        {
            ProcessFeedFile();

            ProcessVendorOrderTrackingUpdates();
            TaskLastRunFileDate = RunStartTime;
        }

        public override void ProcessFeedFile()
        { }
          

        public void ProcessVendorOrderTrackingUpdates()
        {
            bool bErrorOccurred = false;
            // Declared outside the try so the finally can drop both references whether the method
            // returns early, throws or finishes.
            List<spGetVendorOrdersForTrackingUpdate_Result> vendorOrdersForUpdates = null;
            WebServiceClient webServiceClient = new WebServiceClient("VendorProcessor");
            try
            {
                ReportStatus(0, "Getting Vendor Orders that need Tracking Updates");

                using (OrderRepository orderRepo = new OrderRepository())
                    vendorOrdersForUpdates = orderRepo.GetVendorOrdersForTrackingUpdates();
                // A null list, unlike an empty one, counts as a load failure: the else branch
                // marks the task Failed and the finally then requests a retry. An empty list skips
                // the loop and ends as Completed if the status was still Unkown.
                if (vendorOrdersForUpdates != null)
                {
                    ReportStatus(0, "Processing " + vendorOrdersForUpdates.Count + " total Vendor Orders");

                    int i = 0;

                    foreach (spGetVendorOrdersForTrackingUpdate_Result vendorOrder in vendorOrdersForUpdates)
                    {
                        i++;

                        // Cancellation is checked before the order is sent. If it is seen on the
                        // fourth order, i is 4 and the message reports 3 processed.
                        if (Worker.CancellationPending)
                        {
                            ReportStatus(0, "Task cancelled.  Only " + (i - 1) + " Vendor Order Status Updates were processed out of " + vendorOrdersForUpdates.Count());
                            TaskStatus = TaskStatusEnum.Cancelled;
                            break;
                        }

                        // Progress is reported on every fifth order; with 12 orders it is reported
                        // at 5 and 10 only.
                        if (i % 5 == 0) ReportStatus(0, i + " Vendor Order Updates processed");

                        try
                        {
                            Calvino.IntegrationLibrary.Model.GetVendorOrderTrackingResponse response = null;

                            // Orders tied to a vendor purchase order use the purchase-order
                            // overload. All others send a request built from the vendor, the order
                            // numbers and the internal and vendor order ids. Both paths pass user
                            // id 0.
                            if (vendorOrder.VendorPurchaseOrderId.HasValue)
                            {
                                response = webServiceClient.GetVendorOrderTracking((int)vendorOrder.VendorPurchaseOrderId, vendorOrder.PurchaseOrderNo, 0, vendorOrder.VendorOrderNo, vendorOrder.VendorName);
                            }
                            else
                            {
                                var request = new Calvino.IntegrationLibrary.Model.GetVendorOrderTrackingRequest((int)vendorOrder.VendorId, vendorOrder.VendorName);
                                request.UserId = 0;
                                request.VendorOrderNo = vendorOrder.VendorOrderNo;
                                request.PurchaseOrderNo = vendorOrder.PurchaseOrderNo;
                                request.InternalOrderId = (int)vendorOrder.InternalOrderId;
                                request.VendorOrderId = (int)vendorOrder.VendorOrderId;

                                response = webServiceClient.GetVendorOrderTracking(request);
                            }

                            if (response != null)
                            {
                                // Errors returned by the service are joined one per line and
                                // reported. They do not stop the loop; they only mark the run as
                                // having errors.
                                if (response.ResponseErrors.Count > 0)
                                {
                                    StringBuilder sbResponseErrors = new StringBuilder();
                                    foreach (string error in response.ResponseErrors)
                                        sbResponseErrors.AppendLine(error + "   ");

                                    ReportStatus(0, "Alert for VendorOrderId " + vendorOrder.VendorOrderId.ToString() + "| InternalOrderId " + vendorOrder.InternalOrderId + " : " + sbResponseErrors.ToString());
                                    bErrorOccurred = true;
                                }
                            }
                            else
                            {
                                ReportStatus(0, "Response is null for Vendor Order Id " + vendorOrder.VendorOrderId + "| InternalOrderId " + vendorOrder.InternalOrderId);
                                bErrorOccurred = true;
                            }
                            response = null;
                        }
                        catch(Exception exc){
                            ReportStatus(0, "An error occured while trying to process tracking response for Vendor Order Id " + vendorOrder.VendorOrderId.ToString() + " | Internal Order Id " + vendorOrder.InternalOrderId + "  Error: " + exc.ToString());
                            Email.SendErrorEmail(exc, "VendorProcessor", TaskDescription + " - ProcessVendorOrderTrackingUpdate", "An error occurred while trying to process tracking response for Vendor Order Id " + vendorOrder.VendorOrderId.ToString() + " | Internal Order Id " + vendorOrder.InternalOrderId);
                            bErrorOccurred = true;
                        }
                    }
                }
                else
                {
                    ReportStatus(0, "Problem Getting Vendor Orders that need Tracking Updates");
                    TaskStatus = TaskStatusEnum.Failed;
                    return;
                }
            }
            catch (Exception ex)
            {
                // Reached by exceptions from loading the list or from reporting outside the
                // per-order catch; the finally still runs after this return.
                Email.SendErrorEmail(ex, "VendorProcessor", TaskDescription + " - ProcessVendorOrderTrackingUpdate", "An error occurred while getting Vendor Orders to process.");
                TaskStatus = TaskStatusEnum.Failed;
                return;
            }
            finally
            {
                // With errors, a Failed or Cancelled status is kept and any other status becomes
                // CompletedWithErrors. Without errors, only an Unkown status becomes Completed.
                // Only a Failed outcome then sets RetryTask, so cancelled runs and runs that
                // completed with errors are not retried.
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

                //if it failed let it retry
                if (TaskStatus == TaskStatusEnum.Failed)
                    RetryTask = true;

                vendorOrdersForUpdates = null;
                webServiceClient = null;
            }
        }
    }
}

/*
 * Runs a scheduled task that fills in carrier-reported data for products in two passes. First it
 * sends each product needing a carrier ship weight through
 * WebServiceClient.UpdateProductCarrierShipWeight; then it builds a
 * ProductCarrierShipWeightResponse for each package needing a dimensional weight. Both passes
 * catch per-item exceptions, so one bad item does not stop the rest, and both feed errors into
 * TaskErrors through AddError. DoWork's finally block turns those errors into one HTML email,
 * marks a Completed task CompletedWithErrors, and records the run start as the last run dates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Calvino.EnterpriseLibrary;
using Calvino.IntegrationLibrary;
using Calvino.IntegrationLibrary.Fedex;
using Calvino.IntegrationLibrary.Model;
using SyteFen.BLL;
using VaultDataLayer;
using VaultDataLayer.Repositories;
using VaultDbModel;
using VaultDataLayer.Models;
using General = SyteFen.BLL.General;
using Email = Calvino.EnterpriseLibrary.Email;

namespace SyteFen
{
    public class ProductCarrierShipWeight : BaseWorker
    {
        public override void DoWork()
        {
            // Captured before either pass so both run dates reflect the start of the run.
            DateTime CurrentTaskRunDate = DateTime.Now;

            try
            {
                // Ship weights are done before dimensional weights. Both methods catch their own
                // exceptions, so the second pass runs even when the first fails.
                PerformShipWeightUpdates();

                PerformDimensionalWeightUpdates();
            }
            catch (Exception ex)
            {
                AddError("An error occured while DoWork.<br />Error: " + ex.Message);
            }
            finally
            {
                // Collected errors go out as list items in one HTML email, and a Completed status
                // becomes CompletedWithErrors; other statuses are kept.
                if (TaskErrors.Any() || TaskErrors.Any())
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("Errors while performing " + TaskName + "<br />");
                    sb.Append("<ul>");
                    foreach (string s in TaskErrors)
                    {
                        sb.Append("<li>" + s + "</li>");
                    }
                    foreach (string err in TaskErrors)
                    {
                        sb.Append("<li>" + err + "</li>");
                    }
                    sb.Append("</ul>");
                    Email.SendErrorEmail(General.ProcessorName, TaskName, sb.ToString());
                    if (TaskStatus == TaskStatusEnum.Completed) { TaskStatus = TaskStatusEnum.CompletedWithErrors; }
                }
                else
                {
                    if (TaskStatus == TaskStatusEnum.Completed) { TaskStatus = TaskStatusEnum.Completed; }
                }

                // TaskLastRunFileDate advances only when the task did not fail; TaskLastRunDate
                // always records the run start.
                if (TaskStatus != TaskStatusEnum.Failed) { TaskLastRunFileDate = CurrentTaskRunDate; }
                TaskLastRunDate = CurrentTaskRunDate;
            }


        }
        private void TestTrackingHistory()
        {
            try
            {
                string responseError = null;
                var myClient = new FedexWebServiceClient();
                var td = myClient.GetTrackingReply(889695, "919414072209114", out responseError);
            }
            catch (Exception ex)
            {
                var test = ex.Message;
            }
        }
        private void PerformShipWeightUpdates()
        {
            Calvino.IntegrationLibrary.Model.ProductCarrierShipWeightResponse response = null;
            // Holds the tracking number of the item in progress so the outer catch can name it; it
            // stays empty when the failure happens before the loop.
            string tNo = "";
            try
            {
                List<spGetProductsNeedingCarrierShipWeight_Result> wList = new List<spGetProductsNeedingCarrierShipWeight_Result>();

                using (ProductRepository pR = new ProductRepository())
                {
                    wList = pR.GetProductsneedingCarrierShipWeight(DateTime.Now);
                }

                int count = 0;
                if (wList.Any())
                {
                    ReportStatus(0, wList.Count() + " Products needing Carrier Weight.");
                    // One client is reused for every product in the list.
                    WebServiceClient wsc = new WebServiceClient();
                    foreach (var p in wList)
                    {
                        tNo = p.TrackingNo;
                        ++count;
                        // Progress is reported on every hundredth item, e.g. at 100 and 200.
                        if (count % 100 == 0) { ReportStatus(0, count.ToString() + " Products needing Carrier Weights Added."); }

                        try
                        {
                            response = wsc.UpdateProductCarrierShipWeight(p, General.ProcessorUserId);
                            if (response != null)
                            {
                                // Every returned error is recorded in TaskErrors, and those
                                // mentioning PackageWeight are also shown in the status as they
                                // occur.
                                foreach (string s in response.ResponseErrors)
                                {
                                    if (s.Contains("PackageWeight"))
                                    {
                                        ReportStatus(0, s);
                                    }
                                    AddError(s);
                                }
                            }
                            else
                            {
                                // A null response counts as an error, identified by the item's
                                // tracking number.
                                AddError("No response available for item: " + p.TrackingNo);
                            }
                        }
                        catch (Exception ex)
                        {
                            // The per-item catch records the carrier failure and moves on to the
                            // next product.
                            AddError("Issue returned from carrier for tracking no " + p.TrackingNo + ": " + ex.Message);
                        }
                    }
                }
                else
                {
                    ReportStatus(0, "No products to update.");
                }
            }

            catch (Exception ex)
            {
                AddError("Tracking No: " + tNo + " - Exception: <br />" + ex.Message);
            }

        }

        /// <summary>
        /// Dimensional-weight pass; unlike the ship-weight pass, an empty list reports nothing.
        /// </summary>
        private void PerformDimensionalWeightUpdates()
        {
            try
            {
                List<spGetProductsNeedingCarrierDimensionalWeight_Result> dList = new List<spGetProductsNeedingCarrierDimensionalWeight_Result>();
                using (ProductRepository pR = new ProductRepository())
                {
                    dList = pR.GetProductsNeedingCarrierDimensionalWeight();
                }

                int count = 0;
                if (dList.Any())
                {
                    ReportStatus(0, "Getting Dimensional Weights for " + dList.Count().ToString() + " packages.");
                    foreach (var p in dList)
                    {
                        count++;
                        // Progress is reported every 20 packages.
                        if (count % 20 == 0) { ReportStatus(0, count.ToString() + " records processed"); }

                        try
                        {
                            //Get Response from Provider
                            Calvino.IntegrationLibrary.Model.ProductCarrierShipWeightResponse response = new Calvino.IntegrationLibrary.Model.ProductCarrierShipWeightResponse(General.ProcessorUserId, p);
                            // The constructor does the provider lookup; all errors for one package
                            // are joined into a single TaskErrors entry, separated by a comma and
                            // spaces.
                            if (response.ResponseErrors.Any())
                            {
                                AddError(string.Join(",   ", response.ResponseErrors.ToArray()));
                            }
                            response = null;
                        }
                        catch (Exception ex)
                        {
                            string err = ex.Message;
                            AddError("An error occured getting Dimensional Weight for a package: " + err);
                        }
                    }        //end foreach
                }
            }
            catch(Exception ex)
            {
                // Reached only by exceptions outside the per-package catch, such as a failure of
                // the list query.
                AddError("An error occured attempting to perform Dimensional Weight Updates: " + ex.Message);
            }

        }
    }
}

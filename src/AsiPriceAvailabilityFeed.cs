/*
 * Loads the ASI price-and-availability file into the database and then applies product,
 * new-product, price and inventory changes through VendorFeedRepository calls. DoWork stamps the
 * run time and runs ProcessFeedFile only when the readiness check passes. ProcessFeedFile
 * bulk-loads the file first, and only a completed load lets the later steps run in a fixed order.
 * The inventory step's result is passed to ClearPreviousVendorInventory before the file is
 * archived. Each step catches its own exceptions and records them through AddError, and the
 * finally block emails the collected errors and settles TaskStatus and the run dates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VaultDataLayer.Repositories;
using SyteFen.BLL;
using VaultDbModel;
using Calvino.ProductLibrary;
using Calvino.EnterpriseLibrary;
using Email = Calvino.EnterpriseLibrary.Email;
using System.Threading.Tasks;

namespace SyteFen
{
    public class AsiPriceAvailabilityFeed: BaseFeed
    {
        public AsiPriceAvailabilityFeed()
        { }

        public override void DoWork()
        {
            ReportStatus(0, "Processing " + TaskName);

            // The run date is stamped first because every update step passes it to the repository
            // and the finally block copies it into TaskLastRunDate. No default last-file date is
            // supplied here.
            CurrentTaskRunDate = System.DateTime.Now;

            // When the readiness check fails, nothing runs and TaskStatus and both run dates stay
            // as they were.
            if (FileIsReadyToBeProcessed())
                ProcessFeedFile();
        }

        /// <summary>
        /// Applies product updates for the current run date. It returns Completed, or Failed after
        /// recording the exception message, and reports no row count.
        /// </summary>
        TaskStatusEnum ProcessProductUpdates()
        {
            TaskStatusEnum retval = TaskStatusEnum.Unkown;
            ReportStatus(0, "Processing ASI Product updates.");
            try
            {
                using (var vfr = new VendorFeedRepository())
                {
                    vfr.PerformAsiProductUpdates(CurrentTaskRunDate);
                }
                retval = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing ProcessProductUpdates: " + ex.Message);
                retval = TaskStatusEnum.Failed;
            }

            return retval;
        }

        TaskStatusEnum BulkInsertRecords()
        {
            TaskStatusEnum retval = TaskStatusEnum.Unkown;
            ReportStatus(0, "Beginning ASI Price Availability record import");
            int c;
            // The path is built by plain concatenation of the "LocalFilePath" and "FtpFileName"
            // parameters, so the local path value must already end with a separator. For example,
            // "D:\\feeds\\" plus "asi.csv" gives "D:\\feeds\\asi.csv". This line sits outside the
            // try, so an exception here reaches ProcessFeedFile's catch instead of being reported
            // as an import failure.
            var filename = TaskParams.FirstOrDefault(p => p.Key.Equals("LocalFilePath")).Value + TaskParams.FirstOrDefault(p => p.Key.Equals("FtpFileName")).Value;

            try
            {

                using (var vfr = new VendorFeedRepository())
                {  
                    // The row count is reported only when the call returns. On an exception the
                    // step records the error and returns Failed, which stops ProcessFeedFile
                    // before any update.
                    c = vfr.BulkInsertAsiProductAvailability(filename);
                }
                ReportStatus(0, c + " total records inserted");
                retval = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing ASI Price Availability record import: " + ex.Message);
                retval = TaskStatusEnum.Failed;
            }

            return retval;
        }


        /// <summary>
        /// Applies inventory updates for the run date. It is the only step whose status
        /// ProcessFeedFile keeps, because ClearPreviousVendorInventory receives it.
        /// </summary>
        TaskStatusEnum ProcessProductInventoryUpdates()
        {
            TaskStatusEnum retval = TaskStatusEnum.Unkown;
            ReportStatus(0, "Processing Asi Product Inventory updates.");
            try
            {
                using (var vfr = new VendorFeedRepository())
                {
                    vfr.PerformAsiProductInventoryUpdates(CurrentTaskRunDate);
                }
                retval = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing ProcessProductInventory: " + ex.Message);
                retval = TaskStatusEnum.Failed;
            }

            return retval;
        }


        /// <summary>
        /// Applies price updates for the run date using the same Completed-or-Failed pattern as the
        /// other update steps.
        /// </summary>
        TaskStatusEnum ProcessProductPriceUpdates()
        {
            TaskStatusEnum retval = TaskStatusEnum.Unkown;
            ReportStatus(0, "Processing Asi Product Price updates.");
            try
            {
                using (var vfr = new VendorFeedRepository())
                {
                    vfr.PerformAsiProductPriceUpdates(CurrentTaskRunDate);
                }
                retval = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing ProcessProductPrices: " + ex.Message);
                retval = TaskStatusEnum.Failed;
            }

            return retval;
        }

        /// <summary>
        /// Creates products for the rows that GetNewVendorProducts returns for this TaskId. Each
        /// product's exceptions and reported errors are gathered separately, so one bad row is
        /// recorded and skipped while the rest continue.
        /// </summary>
        TaskStatusEnum NewProcessNewProducts()
        {
            TaskStatusEnum retval = TaskStatusEnum.Unkown;
            List<spGetNewVendorProducts_Result> NewProducts = new List<spGetNewVendorProducts_Result>();

            ReportStatus(0, "Processing New " + EntityName + " Products.");
            try
            {
                using (var vfr = new VendorFeedRepository())
                {
                    // The list is read inside the using block and iterated after disposal, so the
                    // repository must hand back a fully loaded list.
                    NewProducts = vfr.GetNewVendorProducts(TaskId);
                }

                ReportStatus(0, NewProducts.Count().ToString() + " New products");

                var ps = new CalvinoProductService(General.ProcessorUserId);

                int i = 0;

                foreach (var vp in NewProducts)
                {
                    // The counter includes the current item, so cancelling when i = 12 reports 11
                    // processed out of the total. TaskStatus is set to Cancelled, which the final
                    // status rule leaves unchanged.
                    i++;
                    if (Worker.CancellationPending)
                    {
                        ReportStatus(0, "Task cancelled.  Only " + (i - 1).ToString() + " new Product updates were processed out of " + NewProducts.Count());
                        TaskStatus = TaskStatusEnum.Cancelled;
                        break;
                    }

                    // Progress is reported on every tenth item: 10, 20, 30 and so on.
                    if (i % 10 == 0)
                    {
                        ReportStatus(0, i.ToString() + " Product updates processed");
                    }

                    // sometimes a CalvinoProduct object may be bad.
                    // this happens when a manufacturer or part number is too long.
                    // in this case skip the Product and let someone
                    // fix the underlying vendor feed record
                    var createErrors = new List<string>();
                    // The per-product try block turns an exception into one more entry in
                    // createErrors, so the VendorSku check below handles thrown and reported
                    // failures alike.
                    try
                    {
                        ps.CreateNewProduct(vp, ref createErrors);
                    }
                    catch (Exception ex)
                    {
                        createErrors.Add("Error creating product " + ex.Message);
                    }


                    // check for product processing errors
                    if (createErrors.Any())
                    {
                        // The errors are joined with "<br />" after each one, for example "a<br
                        // />b<br />" for two errors, before being attached to the VendorSku.
                        StringBuilder sbCreateErrors = new StringBuilder();
                        foreach (var e in createErrors)
                            sbCreateErrors.Append(e + "<br />");

                        AddError("Error creating Product for VendorSku " + vp.VendorSku + ": " + sbCreateErrors.ToString());

                        // make sure PerformVendorUpdates doesn't say Everything is OK

                        retval = TaskStatusEnum.CompletedWithErrors;
                    }

                }

                // Unkown here means no product recorded an error, so the step returns Completed.
                // Otherwise it stays CompletedWithErrors.
                if (retval == TaskStatusEnum.Unkown)
                    retval = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing ProcessNewProducts: " + ex.Message);
                retval = TaskStatusEnum.Failed;
            }
            finally
            {
                NewProducts = null;
            }

            return retval;
        }


        /// <summary>
        /// This is the same per-product loop as NewProcessNewProducts, but its rows come from the
        /// GetNewAsiProducts property with no TaskId filter. Which routine runs depends on
        /// General.UseNewProcess.
        /// </summary>
        TaskStatusEnum ProcessNewProducts()
        {
            TaskStatusEnum retval = TaskStatusEnum.Unkown;
            List<spGetNewAsiProducts_Result> NewProducts = new List<spGetNewAsiProducts_Result>();

            ReportStatus(0, "Processing New Asi Products.");
            try
            {
                using (var vfr = new VendorFeedRepository())
                {
                    NewProducts = vfr.GetNewAsiProducts;
                }

                ReportStatus(0, NewProducts.Count().ToString() + " New products");

                var ps = new CalvinoProductService(General.ProcessorUserId);

                int i = 0;

                foreach (var vp in NewProducts)
                {
                    i++;
                    if (Worker.CancellationPending)
                    {
                        ReportStatus(0, "Task cancelled.  Only " + (i - 1).ToString() + " new Product updates were processed out of " + NewProducts.Count());
                        TaskStatus = TaskStatusEnum.Cancelled;
                        break;
                    }

                    if (i % 10 == 0)
                    {
                        ReportStatus(0, i.ToString() + " Product updates processed");
                    }

                    var createErrors = new List<string>();


                    try
                    {
                        ps.CreateNewProduct(vp, ref createErrors);
                    }
                    catch (Exception ex)
                    {
                        createErrors.Add("Error creating product " + ex.Message);
                    }


                    // check for product processing errors
                    if (createErrors.Any())
                    {
                        StringBuilder sbCreateErrors = new StringBuilder();
                        foreach (var e in createErrors)
                            sbCreateErrors.Append(e + "<br />");

                        AddError("Error creating Product for VendorSku " + vp.VendorSku + ": " + sbCreateErrors.ToString());

                        // make sure PerformVendorUpdates doesn't say Everything is OK

                        retval = TaskStatusEnum.CompletedWithErrors;
                    }

                }

                if (retval == TaskStatusEnum.Unkown)
                    retval = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing ProcessNewProducts: " + ex.Message);
                retval = TaskStatusEnum.Failed;
            }
            finally
            {
                NewProducts = null;
            }

            return retval;
        }


        public override void ProcessFeedFile()
        {
            // This holds the inventory step's result for ClearPreviousVendorInventory. It stays
            // Unkown only if the bulk insert path is not taken, and in that case the clear call is
            // never reached.
            TaskStatusEnum inventoryStatus = TaskStatusEnum.Unkown;

            try
            {
                // A bulk insert that returns anything but Completed skips every later step,
                // including the inventory clear and archiving, and marks the run Failed.
                if (BulkInsertRecords() == TaskStatusEnum.Completed)
                {
                    ProcessProductUpdates();
                    // two different processes for new products,
                    // selected by the general "UseNewProcess" setting in the config file
                    if (General.UseNewProcess)
                        NewProcessNewProducts();
                    else
                        ProcessNewProducts();
                    // Price and inventory updates run after new products are created, so rows for
                    // newly created products are included in this run's price and inventory
                    // passes.
                    ProcessProductPriceUpdates();
                    inventoryStatus = ProcessProductInventoryUpdates();

                    // Only the inventory step's status is handed on. Errors from the other steps
                    // affect the run only through TaskErrors and the final status.
                    ClearPreviousVendorInventory(inventoryStatus);

                    ArchiveFile();
                }
                else
                    TaskStatus = TaskStatusEnum.Failed;

            }
            catch (Exception ex)
            {
                // An exception escaping a step lands here and sets CompletedWithErrors, which
                // still lets the finally block commit LastFileDate.
                AddError("An error occured while ProcessFile. Error: " + ex.Message);
                TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }
            finally
            {

                // An Unkown status becomes CompletedWithErrors when any error was recorded and
                // Completed when none was. Failed and Cancelled are kept, and each recorded error
                // becomes one "<li>" entry in the emailed HTML report.
                if (TaskErrors.Any())
                {
                    StringBuilder sbErrors = new StringBuilder();
                    sbErrors.Append("Errors while performing " + TaskName + "<br />");
                    sbErrors.Append("<ul>");

                    foreach (var e in TaskErrors)
                        sbErrors.Append("<li>" + e + "</li>");

                    sbErrors.Append("</ul>");

                    Email.SendErrorEmail(General.ProcessorName, TaskName, sbErrors.ToString());
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
                else
                {
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.Completed;
                }

                // The last-file date advances only on Completed or CompletedWithErrors. Failed and
                // Cancelled runs leave it unchanged.
                if (TaskStatus == TaskStatusEnum.Completed || TaskStatus == TaskStatusEnum.CompletedWithErrors)
                    TaskLastRunFileDate = LastFileDate;

                // The run date is written on every path through this method, whatever the outcome.
                TaskLastRunDate = CurrentTaskRunDate;
            }
        } // ProcessFile

    } // CLASS
} // NAMESPACE

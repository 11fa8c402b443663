/*
 * Loads the AcdToys price-and-availability file into the database and then applies its changes
 * through VendorFeedRepository calls. DoWork stamps the run time, supplies a default last-file
 * date when none is stored, and runs ProcessFeedFile only when the readiness check passes.
 * ProcessFeedFile bulk-loads the file first. Only if that load completes does it run category
 * updates, product updates, one of two new-product routines chosen by General.UseNewProcess, and
 * archiving. Each step catches its own exceptions and records them through AddError into
 * TaskErrors, and the finally block turns those errors into an emailed HTML report and a final
 * TaskStatus.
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

namespace SyteFen
{
    public class AcdToysPriceAvailabilityFeed : BaseFeed
    {
        public AcdToysPriceAvailabilityFeed()
        { }

        public override void DoWork()
        {
            ReportStatus(0, "Processing " + TaskName);

            // This is set before anything else because every repository update call receives it as
            // the run stamp, and the finally block in ProcessFeedFile copies it into
            // TaskLastRunDate.
            CurrentTaskRunDate = System.DateTime.Now;

            // When no previous file date is stored, a fixed default is substituted so that later
            // code never sees a null last-file date.
            if (TaskLastRunFileDate == null)
            {
                TaskLastRunFileDate = new System.DateTime(2015, 10, 1);
            }

            // When the readiness check fails, the run ends here without touching TaskStatus,
            // TaskLastRunFileDate or TaskLastRunDate.
            if (FileIsReadyToBeProcessed())
                ProcessFeedFile();
        }

        public override void ProcessFeedFile()
        {
            try
            {
                // The bulk insert gates the whole run. If it returns anything but Completed, no
                // update, new-product or archive step runs, TaskStatus becomes Failed, and the
                // file stays unarchived.
                if (BulkInsertRecords() == TaskStatusEnum.Completed)
                {
                    // The statuses these steps return are not inspected here. Their failures
                    // affect the outcome only through the errors they add to TaskErrors.
                    ProcessProductCategoryUpdates();
                    ProcessProductUpdates();

                    if (General.UseNewProcess)
                        NewProcessNewProducts();
                    else
                        ProcessNewProducts();

                    // Every step catches its own exceptions, so archiving still follows a
                    // completed bulk insert even when later steps have recorded errors.
                    ArchiveFile();
                }
                else
                    TaskStatus = TaskStatusEnum.Failed;

            }
            catch (Exception ex)
            {
                // Only an exception that escapes a step's own handling lands here. Setting
                // CompletedWithErrors means the finally block still commits LastFileDate.
                AddError("An error occured while ProcessFile. Error: " + ex.Message);
                TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }
            finally
            {

                // Final status rule: an Unkown status becomes CompletedWithErrors if any error was
                // recorded and Completed otherwise, while Failed and Cancelled are left as they
                // are. For example, a clean run with one bad product leaves TaskStatus Unkown with
                // one error, which ends as CompletedWithErrors.
                if (TaskErrors.Any())
                {
                    System.Text.StringBuilder sbErrors = new StringBuilder();
                    sbErrors.Append("Errors while performing " + TaskName + "<br />");
                    sbErrors.Append("<ul>");

                    // Each recorded error becomes one HTML list item, so errors "a" and "b" give
                    // "<ul><li>a</li><li>b</li></ul>" after the heading line.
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

                // The file date advances only for Completed or CompletedWithErrors. A Failed or
                // Cancelled run leaves TaskLastRunFileDate unchanged.
                if (TaskStatus == TaskStatusEnum.Completed || TaskStatus == TaskStatusEnum.CompletedWithErrors)
                    TaskLastRunFileDate = LastFileDate;

                // The run date is recorded on every path through this method, including failed and
                // cancelled runs.
                TaskLastRunDate = CurrentTaskRunDate;
            }
        } // ProcessFeedFile


        /// <summary>
        /// Runs the category update for this run date inside a short-lived repository. It returns
        /// Completed with the reported row count, or Failed after recording the exception message.
        /// </summary>
        TaskStatusEnum ProcessProductCategoryUpdates()
        {
            TaskStatusEnum retval = TaskStatusEnum.Unkown;
            ReportStatus(0, "Beginning AcdToys Product Category Updates");
            try
            {
                int c;
                using (var vfr = new VendorFeedRepository())
                {
                    c = vfr.PerformAcdToysProductCategoryUpdates(CurrentTaskRunDate);
                }
                ReportStatus(0, c + " total records inserted");
                retval = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing AcdToys Category Updates: " + ex.Message);
                retval = TaskStatusEnum.Failed;
            }

            return retval;
        }

        /// <summary>
        /// This follows the same pattern as the category step, but its error text also appends the
        /// base exception's full text after a "&lt;br /&gt;" for the HTML report.
        /// </summary>
        TaskStatusEnum ProcessProductUpdates()
        {
            TaskStatusEnum retval = TaskStatusEnum.Unkown;
            ReportStatus(0, "Beginning AcdToys Product Updates");
            try
            {
                int c;
                using (var vfr = new VendorFeedRepository())
                {
                    c = vfr.PerformAcdToysProductUpdates(CurrentTaskRunDate);
                }
                ReportStatus(0, c + " total records processed");
                retval = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing AcdToys Updates: " + ex.Message + "<br />" + ex.GetBaseException().ToString());
                retval = TaskStatusEnum.Failed;
            }

            return retval;
        }

        /// <summary>
        /// Loads the file named by FileImportPathAndName and returns Completed only when the
        /// repository call does not throw. ProcessFeedFile uses that exact value to decide whether
        /// anything else runs.
        /// </summary>
        TaskStatusEnum BulkInsertRecords()
        {
            TaskStatusEnum retval = TaskStatusEnum.Unkown;
            ReportStatus(0, "Beginning AcdToys Product record import");
            try
            {
                int c;
                using (var vfr = new VendorFeedRepository())
                {
                    c = vfr.BulkInsertAcdToysPriceAvailability(FileImportPathAndName);
                }
                ReportStatus(0, c + " total records inserted");
                retval = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing Bulk AcdToys Product record import: " + ex.Message);
                retval = TaskStatusEnum.Failed;
            }

            return retval;
        }


        /// <summary>
        /// Creates catalogue products for the rows that GetNewVendorProducts returns for this
        /// TaskId. A product that fails is recorded and skipped rather than stopping the loop.
        /// </summary>
        TaskStatusEnum NewProcessNewProducts()
        {
            TaskStatusEnum retval = TaskStatusEnum.Unkown;
            List<spGetNewVendorProducts_Result> NewProducts = new List<spGetNewVendorProducts_Result>();

            ReportStatus(0, "Processing New " + EntityName + " Products.");
            try
            {
                // The list is fetched inside the using block but counted and iterated after the
                // repository is disposed, so the repository must return fully loaded results.
                using (var vfr = new VendorFeedRepository())
                {
                    NewProducts = vfr.GetNewVendorProducts(TaskId);
                }

                ReportStatus(0, NewProducts.Count().ToString() + " New products");

                var ps = new CalvinoProductService(General.ProcessorUserId);

                int i = 0;

                foreach (var vp in NewProducts)
                {
                    // The counter counts the current item, so a cancellation seen at i = 5 reports
                    // 4 processed. The break leaves TaskStatus as Cancelled, which the finally
                    // block in ProcessFeedFile keeps.
                    i++;
                    if (Worker.CancellationPending)
                    {
                        ReportStatus(0, "Task cancelled.  Only " + (i - 1).ToString() + " new Product updates were processed out of " + NewProducts.Count());
                        TaskStatus = TaskStatusEnum.Cancelled;
                        break;
                    }

                    // Progress is reported on every tenth item (10, 20, …) to keep status messages
                    // sparse.
                    if (i % 10 == 0)
                    {
                        ReportStatus(0, i.ToString() + " Product updates processed");
                    }

                    // sometimes a CalvinoProduct object may be bad.
                    // this happens when a manufacturer or part number is too long.
                    // in this case skip the Product and let someone
                    // fix the underlying vendor feed record
                    var createErrors = new List<string>();
                    // The per-product try block keeps one thrown exception from ending the loop.
                    // The exception's message joins any errors that CreateNewProduct put into the
                    // list.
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
                        // The errors are joined with "<br />" after each one, so errors "x" and
                        // "y" become "x<br />y<br />" behind the VendorSku.
                        StringBuilder sbCreateErrors = new StringBuilder();
                        foreach (var e in createErrors)
                            sbCreateErrors.Append(e + "<br />");

                        AddError("Error creating Product for VendorSku " + vp.VendorSku + ": " + sbCreateErrors.ToString());

                        // make sure PerformVendorUpdates doesn't say Everything is OK

                        retval = TaskStatusEnum.CompletedWithErrors;
                    }

                }

                // Unkown at this point means no product recorded an error, so the result is
                // Completed. Any failure has already set CompletedWithErrors.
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
        /// This is the same loop as NewProcessNewProducts, except that its rows come from the
        /// GetNewAcdToysProducts property instead of a task-keyed lookup, and its status message
        /// names the vendor directly.
        /// </summary>
        TaskStatusEnum ProcessNewProducts()
        {
            TaskStatusEnum retval = TaskStatusEnum.Unkown;
            List<spGetNewAcdToysProducts_Result> NewProducts = new List<spGetNewAcdToysProducts_Result>();

            ReportStatus(0, "Processing New AcdToys Products.");
            try
            {
                using (var vfr = new VendorFeedRepository())
                {
                    // The rows come from a property rather than a method, so no TaskId filter is
                    // applied here.
                    NewProducts = vfr.GetNewAcdToysProducts;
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

                    // sometimes a CalvinoProduct object may be bad.
                    // this happens when a manufacturer or part number is too long.
                    // in this case skip the Product and let someone
                    // fix the underlying vendor feed record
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
                // This catch handles failures outside the per-product block, such as fetching the
                // list or constructing the product service, and reports the whole step as Failed.
                AddError("Error performing ProcessNewProducts: " + ex.Message);
                retval = TaskStatusEnum.Failed;
            }
            finally
            {
                NewProducts = null;
            }

            return retval;
        }

    } // CLASS


} // NAMESPACE

/*
 * Imports marketplace order files: each tab-separated file is read into one record per line, the
 * lines are grouped into whole orders, and each order is passed to an order service with the
 * markup, the per-item fee and the sales channel. DoWork sets up the service and reads the task
 * parameters before ProcessFeedFile walks the downloaded files. ProcessFeedFile archives a file
 * only after ProcessOrderFile returns without throwing. Errors from every step collect in
 * TaskErrors, which DoWork emails at the end. A failed or cancelled run keeps the previous run
 * dates, so the next run fetches the same window again.
 */
using VaultDataLayer.Repositories;
using Calvino.EnterpriseLibrary.ReadWriteCsv;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Calvino.IntegrationLibrary.Rakuten;
using SyteFen.BLL;
using Calvino.EnterpriseLibrary;
using Calvino.OrderLibrary;
using VaultDataLayer.Models;
using VaultDbModel;

namespace SyteFen
{
    /// <summary>
    /// Runs as a feed task. It shares TaskErrors, TaskStatus, the file lists and the run dates with
    /// the base feed.
    /// </summary>
    class RakutenGetOrders : BaseFeed
    {
        #region Parameters
        /// <summary>
        /// Keys looked up in TaskParams by PopulateRakutenProperties. They must match the
        /// configured parameter names exactly, because the lookup uses Equals.
        /// </summary>
        const string PARAM_SALESCHANNEL_ID = "SalesChannelId";
        const string PARAM_COSTMARKUP = "CostMarkup";
        const string PARAM_ADDITIONALFLATAMOUNT = "AdditionalFlatAmount";

        string salesChannelId { get; set; }
        /// <summary>
        /// Holds the CostMarkup parameter as a fraction, not a percent. For example, a configured
        /// value of 15 is stored as 0.15.
        /// </summary>
        decimal _DefaultEarningsMultiplier { get; set; }
        /// <summary>
        /// Holds the AdditionalFlatAmount parameter unchanged. It is passed to the order service
        /// for every order.
        /// </summary>
        decimal _PerItemFee { get; set; }

       
        /// <summary>
        /// Reset to false for each file. It becomes true only when the configured sales channel is
        /// found, and it decides whether the service saves data for automated order processing.
        /// </summary>
        bool lockForAutomatedOrderProcessing { get; set; }

        private DateTime? _LastStatusCheck = null;

        /// <summary>
        /// Created lazily in DoWork and set back to null in its finally block, so each run gets a
        /// fresh service.
        /// </summary>
        private RakutenOrderService _RakutenOrderService = null;
       
        #endregion Parameters

        #region DoWork
        public override void DoWork()
        {
            ReportStatus(0, "Processing " + TaskName);
            CurrentTaskRunDate = DateTime.Now;

            // Holds the date to restore if this run fails or is cancelled. When the task has never
            // run, it falls back to twelve hours before now.
            DateTime taskLastRunDate = TaskLastRunDate == null ? DateTime.Now.AddHours(-12) : TaskLastRunDate.Value;
            // Captured before any file is read. A successful run saves this start time, not its
            // finish time, so orders entered while the run was working fall inside the next
            // window.
            DateTime currentTaskRunDate = DateTime.Now;
         
            if (_RakutenOrderService == null)
                _RakutenOrderService = new RakutenOrderService(SyteFen.BLL.General.ProcessorUserId);          

            try
            {
                // ProcessFeedFile iterates filesToProcess, so the parameters are read and files
                // are processed only when the base check reports a file ready.
                if (FileIsReadyToBeProcessed())
                {
                    this.FeedFileDate = DateTime.Now;
                    // Must run before ProcessFeedFile, because ProcessOrderFile reads
                    // salesChannelId and the two amounts this method sets.
                    PopulateRakutenProperties();
                    ProcessFeedFile();
                }

                // Returning here still runs the finally block, so status, email and run dates are
                // settled on every path.
                return;
            }
            catch (Exception ex)
            {
                // The error is only recorded here. TaskStatus stays at its current value, so the
                // finally block can turn an Unkown status into CompletedWithErrors.
                this.AddError("An error occurred while DoWork.<br />Error: " + ex.Message + "<br />Base Exception: " + ex.GetBaseException().ToString() + Environment.NewLine);
            }
            finally
            {
                // TaskErrors holds every error added during the run, including the per-order
                // errors from ProcessOrderFile. They are sent together as one HTML list.
                if (this.TaskErrors.Any())
                {
                    // Email errors and set status to "completed with errors"
                    StringBuilder sb = new StringBuilder();
                    sb.Append("Errors while performing " + this.TaskName + "<br />");
                    sb.Append("<ul>");
                    foreach (string x in TaskErrors)
                    {
                        sb.Append("<li>" + x + "</li>");
                    }
                    sb.Append("</ul>");

                    try
                    {
                        using (EmailRepository emailRepo = new EmailRepository())
                        {
                            // If the repository send throws, the catch below sends the same HTML
                            // body through the library mail helper instead, so the report is still
                            // sent.
                            emailRepo.SendEmail("MarketplaceAlert", "processor@company.example", "first.contact@company.example", "second.contact@company.example", "Rakuten Get Orders Error", sb.ToString(), SyteFen.BLL.General.ProcessorUserId);
                        }
                    }
                    catch
                    {
                        Calvino.EnterpriseLibrary.Email.SendEmail("first.contact@company.example", "second.contact@company.example", SyteFen.BLL.General.ProcessorEmailAddress, "Rakuten Get Orders Error", sb.ToString());
                    }

                    // The status is overwritten only while it is still Unkown. This keeps Failed,
                    // Cancelled or CompletedWithErrors set earlier in ProcessFeedFile or
                    // ProcessOrderFile.
                    if (TaskStatus == SyteFen.BLL.TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                  
                }
                else
                {
                    // Everything is ok so set status to "completed"
                    if (TaskStatus == SyteFen.BLL.TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.Completed;
                }

                // our last run date is now today's date
                // If the task failed then let's give it another try on the next run.  Otherwise, cache the currentTaskRunDate so we update the task settings property in the finally block.
                if (TaskStatus == TaskStatusEnum.Failed || TaskStatus == TaskStatusEnum.Cancelled)
                {
                   
                    // Restoring the old date makes the next run cover the same period again. This
                    // pairs with the file being left unarchived when it failed.
                    TaskLastRunFileDate = taskLastRunDate;
                    TaskLastRunDate = taskLastRunDate;
                }
                else
                {
                    TaskLastRunFileDate = currentTaskRunDate;
                    TaskLastRunDate = currentTaskRunDate;
                }

                // Dropping the service makes the next DoWork create a new one.
                _RakutenOrderService = null;

            }
        }

        private void PopulateRakutenProperties()
        {
            // salesChannelId stays a string here. ProcessOrderFile converts it to an int inside a
            // try block, so a bad value only leaves the automated-processing lock off.
            salesChannelId = this.TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_SALESCHANNEL_ID)).Value;
            // The configured percentage is divided by 100. For example, "20" becomes 0.20.
            _DefaultEarningsMultiplier = Convert.ToDecimal(this.TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_COSTMARKUP)).Value) / 100;
            _PerItemFee = Convert.ToDecimal(this.TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_ADDITIONALFLATAMOUNT)).Value);
        }

        public override void ProcessFeedFile()
        {
            try
            {
                // Each file is handled on its own. A file that throws marks the task Failed, but
                // the loop still goes on to the remaining files.
                foreach (string x in filesToProcess)
                {
                    try
                    {
                        ProcessOrderFile(this.LocalFileImportPath + x);
                    }
                    catch (Exception)
                    {
                        // the error is reported; the file stays and the run dates are kept, so it is fetched again
                        this.TaskStatus = TaskStatusEnum.Failed;
                        continue;
                    }

                    // A cancel inside ProcessOrderFile stops the loop before this file is queued
                    // for removal or archived.
                    if (this.TaskStatus == TaskStatusEnum.Cancelled)
                        break;

                    // Remote copies are queued for removal only when the task is not running from
                    // local files.
                    if (!this.UseLocalFiles)
                        this.filesToRemove.Add(x);

                    this.ArchiveFile(x);
                }

                // Runs once after the loop and acts on the files queued in filesToRemove.
                CleanUpProcessedFiles();
            }
            catch (Exception ex)
            {
                // The message is prefixed with the declaring type and method name, found through
                // reflection, for example "SyteFen.RakutenGetOrders.ProcessFeedFile Error:". This
                // catch also overwrites any earlier Failed status with CompletedWithErrors.
                this.AddError(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + " Error:\n" + ex.Message);
                this.TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }
        }

        private void ProcessOrderFile(string filePath)
        {
           
            List<RakutenGetOrderRecord> fileOrderLines = new List<RakutenGetOrderRecord>();
            RakutenGetOrderRecord currentRecord = null;

            try
            {
                // The order files are tab-separated, even though they are read with the CSV
                // reader.
                char fieldDelimiter = '\t';

                using (CsvFileReader csvReader = new CsvFileReader(filePath))
                {                  
                    int rowCount = 0;
                    CsvRow row = new CsvRow();
                    // ReadRow returns false at the end of the file. The same CsvRow instance is
                    // passed in for every line.
                    while (csvReader.ReadRow(row, fieldDelimiter))
                    {
                        rowCount++;
                        // The first line of every file is treated as the header and skipped,
                        // whatever it contains.
                        if (rowCount == 1)
                            continue;  //skip header row
                        else
                        {
                            int cellCount = 0;
                            // Each data line becomes one record, and every field is kept as the
                            // raw text of its cell.
                            currentRecord = new RakutenGetOrderRecord();

                            foreach (string cell in row)
                            {
                                // Columns are mapped by position, so the file layout must keep
                                // this column order. Cells after index 32 fall to the default case
                                // and are ignored. If a row is short, the missing fields keep
                                // their initial values.
                                switch (cellCount)
                                {
                                    case 0:
                                        currentRecord.MerchantShopperNumber = cell; //  GlobalShopper ID
                                        break;
                                    case 1:
                                        currentRecord.ReceiptId = cell; //  Receipt ID
                                        break;
                                    case 2:
                                        currentRecord.ReceiptItemId = cell; //  Receipt Item ID
                                        break;
                                    case 3:
                                        currentRecord.ListingId = cell; //  Listing ID
                                        break;
                                    case 4:
                                        currentRecord.DateEntered = cell; //  Date Entered
                                        break;
                                    case 5:
                                        currentRecord.Sku = cell; //  SKU
                                        break;
                                    case 6:
                                        currentRecord.ReferenceId = cell; //  Reference ID
                                        break;
                                    case 7:
                                        currentRecord.Quantity = cell; //  Quantity
                                        break;
                                    case 8:
                                        currentRecord.QtyShipped = cell; //  Qty Shipped
                                        break;
                                    case 9:
                                        currentRecord.QtyCancelled = cell; //  Qty Cancelled
                                        break;
                                    case 10:
                                        currentRecord.Title = cell; //  Title
                                        break;
                                    case 11:
                                        currentRecord.Price = cell; //  Price
                                        break;
                                    case 12:
                                        currentRecord.ProductRev = cell; //  Product Rev
                                        break;
                                    case 13:
                                        currentRecord.ShippingCost = cell; //  Shipping Cost
                                        break;
                                    case 14:
                                        currentRecord.ProductOwed = cell; //  Product Owed
                                        break;
                                    case 15:
                                        currentRecord.ShippingOwed = cell; //  Shipping Owed
                                        break;
                                    case 16:
                                        currentRecord.Commission = cell; //  Commission
                                        break;
                                    case 17:
                                        currentRecord.ShippingFee = cell; //  Shipping Fee
                                        break;
                                    case 18:
                                        currentRecord.PerItemFee = cell; //  Per Item Fee
                                        break;
                                    case 19:
                                        currentRecord.TaxCost = cell; //  Tax Cost
                                        break;
                                    case 20:
                                        currentRecord.BillToCompany = cell; //  Bill To Company
                                        break;
                                    case 21:
                                        currentRecord.BillToPhone = cell; //  Bill To Phone
                                        break;
                                    case 22:
                                        currentRecord.BillToFName = cell; //  Bill To F_Name
                                        break;
                                    case 23:
                                        currentRecord.BillToLName = cell; //  Bill To L_Name
                                        break;
                                    case 24:
                                        currentRecord.Email = cell; //  Email
                                        break;
                                    case 25:
                                        currentRecord.ShipToName = cell; //  Ship To Name
                                        break;
                                    case 26:
                                        currentRecord.ShipCompanyName = cell; //  Ship Company Name
                                        break;
                                    case 27:
                                        currentRecord.ShipToStreet1 = cell; //  Ship To Street 1
                                        break;
                                    case 28:
                                        // A blank second street line is stored as null instead of
                                        // an empty string.
                                        currentRecord.ShipToStreet2 = (!String.IsNullOrEmpty(cell)) ? cell : null; //  Ship To Street 2
                                        break;
                                    case 29:
                                        currentRecord.ShipToCity = cell; //  Ship To City
                                        break;
                                    case 30:
                                        currentRecord.ShipToState = cell; //  Ship To State
                                        break;
                                    case 31:
                                        currentRecord.ShipToZip = cell; //  Ship To Zip
                                        break;
                                    case 32:
                                        currentRecord.ShippingMethodId = cell; //  Shipping Method ID
                                        break;
                                    default:
                                        break;
                                }

                                cellCount++;
                            }

                            // add record to our list
                            fileOrderLines.Add(currentRecord);
                        }

                        // Updated after each data line, so after the loop it equals the number of
                        // data lines read from this file.
                        TotalRecords = fileOrderLines.Count;
                    }

                   
                }

                ReportStatus(0, "Processing " + this.TotalRecords + " total orders from file " + filePath);



                //First try to initiate lock for automated order processing so we know whether to save data to our new tables
                lockForAutomatedOrderProcessing = false;
                SalesChannel rakutenSalesChannel = null;
                // The sales channel is looked up only when the file had at least one order line.
                if (this.TotalRecords > 0)
                {
                    try
                    {
                        using (AdminRepository adminRepo = new AdminRepository())
                        {
                            int paramSalesChannelId = Convert.ToInt32(this.salesChannelId);
                            // SingleOrDefault throws if two channels share the id. Like any other
                            // lookup failure, that is caught below and the lock stays false.
                            rakutenSalesChannel = adminRepo.GetSalesChannels().Where(s => s.SalesChannelId == paramSalesChannelId).SingleOrDefault();

                            if (rakutenSalesChannel != null)
                            {
                                // The lock is on only when the channel exists. Otherwise
                                // rakutenSalesChannel stays null and is passed that way to the
                                // service.
                                lockForAutomatedOrderProcessing = true;
                            }
                        }
                    }
                    catch (Exception protectException)
                    {
                        //couldn't retrieve the sales channel record or there were no Vault Purchase Setting Config values.  Leave the lock false, don't populate the new Vault orderNumber, treat order import the same as it was before
                    }
                }
               

                // group the orders by ReceiptID so we process orders as a whole, not line by line
                // the object on which we are grouping should consist of all order header related stuff
                var orders = fileOrderLines.GroupBy(q => new 
                                                                {q.MerchantShopperNumber,
                                                                 q.ReceiptId,
                                                                 q.DateEntered,
                                                                 q.BillToCompany,
                                                                 q.BillToPhone,
                                                                 q.BillToFName,
                                                                 q.BillToLName,
                                                                 q.Email,
                                                                 q.ShipToName,
                                                                 q.ShipCompanyName,
                                                                 q.ShipToStreet1,
                                                                 q.ShipToStreet2,
                                                                 q.ShipToCity,
                                                                 q.ShipToState,
                                                                 q.ShipToZip,
                                                                 q.ShippingMethodId
                                                                })
                                                                .Select(g => new RakutenGroupedOrder()
                                                                {
                                                                    MerchantShopperNumber = g.Key.MerchantShopperNumber,
                                                                    ReceiptId = g.Key.ReceiptId,
                                                                    DateEntered = g.Key.DateEntered,
                                                                    BillToCompany = g.Key.BillToCompany,
                                                                    BillToPhone = g.Key.BillToPhone,
                                                                    BillToFirstName = g.Key.BillToFName,
                                                                    BillToLastName = g.Key.BillToLName,
                                                                    BuyerEmail = g.Key.Email,
                                                                    ShipToName = g.Key.ShipToName,
                                                                    ShipToCompanyName = g.Key.ShipCompanyName,
                                                                    ShipToAddressLine1 = g.Key.ShipToStreet1,
                                                                    ShipToAddressLine2 = g.Key.ShipToStreet2,
                                                                    ShipToCity = g.Key.ShipToCity,
                                                                    ShipToState = g.Key.ShipToState,
                                                                    ShipToZip = g.Key.ShipToZip,
                                                                    ShippingMethodId = g.Key.ShippingMethodId,
                                                                    OrderLines = g.ToList()
                                                                })
                                                                .ToList();

                // orders holds one entry per distinct set of header fields. Two lines with the
                // same ReceiptId but, for example, a different ShipToZip end up in two separate
                // orders.
                ReportStatus(0, "Processing " + orders.Count().ToString() + " Rakuten Open Orders");
                int recCount = 0;
                foreach (RakutenGroupedOrder order in orders)
              {
                    // Cancellation is checked before each order. Orders already sent to the
                    // service stay processed, and the rest of the file is skipped.
                    if (Worker.CancellationPending)
                    {
                        ReportStatus(0, "Task cancelled.  Only " + recCount.ToString() + " records were processed out of " + orders.Count.ToString() + " Orders");
                        TaskStatus = TaskStatusEnum.Cancelled;
                        break;
                    }

                    // Progress is reported every five orders. For example, just before the sixth
                    // order is handled, recCount is 5 and "5 Orders processed" is reported.
                    if (recCount % 5 == 0 && recCount != 0)
                    {
                        ReportStatus(0, recCount.ToString() + " Orders processed");
                    }

                    recCount++;
                  
                    List<string> errors = new List<string>();

                    // The service fills the errors list for this order instead of throwing.
                    // Problems with one order are recorded and the loop moves on to the next
                    // order.
                    _RakutenOrderService.ProcessRakutenOrderChanges(order, _DefaultEarningsMultiplier, _PerItemFee, rakutenSalesChannel, lockForAutomatedOrderProcessing, ref errors);

                    if (errors.Any())
                    {
                        // Errors for each receipt are joined with HTML line breaks, so they fit
                        // the HTML email that DoWork builds.
                        this.AddError("Error Processing Rakuten Order Id " + order.ReceiptId + ".  Errors: " + string.Join("<br />", errors.ToArray()));
                    }
                    
                }

            }
            catch (Exception ex)
            {
                // The error is recorded and then rethrown. ProcessFeedFile then marks the task
                // Failed and leaves this file unarchived.
                this.AddError("An error occurred Processing Rakuten Order File " + this.FtpFileName + "<br />Error: " + ex.Message + "<br />Base Exception: " + ex.GetBaseException().ToString());
                throw;
            }
        }

       #endregion FeedDownloadandProcessing
    }
}

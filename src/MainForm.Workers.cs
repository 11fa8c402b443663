/*
 * Hosts the processor's scheduled workers on the main form. LoadTasks reads the integration tasks
 * assigned to this processor and server location, builds one BaseWorker per task through
 * WorkerFactory, fills it from the task row and its parameters into the shared _workers list, then
 * fills the task combo box and attaches the same three BackgroundWorker handlers to every worker.
 * A 30-second timer starts each idle worker that is due, and progress messages are routed by task
 * name to a per-task text box. The Run and Stop buttons and form closing act on all workers
 * through CancelAsync and the ForceRun and ForceDisable flags.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.ComponentModel;
using VaultDataLayer.Repositories;
using Calvino.EnterpriseLibrary.Logging;
using SyteFen.BLL;
using Calvino.EnterpriseLibrary;
using VaultDataLayer.Models;
using VaultDbModel;
using SyteFen.Amazon;
using SyteFen.Ebay;
using SyteFen.Essendant;
using SyteFen.Newegg;
using SyteFen.Wynit;
using SyteFen.Jet;
using SyteFen.Walmart;
using SyteFen.Rakutan;
using Email = Calvino.EnterpriseLibrary.Email;

namespace SyteFen {

    public partial class MainForm : Form
    {

        /// <summary>
        /// Errors are caught at two levels: one task's failure is logged and skips only that task,
        /// while a failure reading the task list skips them all; either way the combo box and
        /// handler wiring run afterwards on whatever was added.
        /// </summary>
        private void LoadTasks()
        {
            TextToDisplay(txtMsgLog, "Loading tasks...");

            try
            {
                // Becomes true only after Yes in the debug prompt; it switches the filter below
                // from processor and location to task name.
                bool bDebugLoadOnlyDebugTask = false;

                // The prompt appears only with a debugger attached and a non-blank debugTaskName;
                // otherwise the normal filtered load runs without asking.
                if (Debugger.IsAttached && !string.IsNullOrWhiteSpace(debugTaskName))
                {
                    // The default button is Button3, Cancel, so pressing Enter exits the
                    // application; No falls through to the normal load.
                    var result = MessageBox.Show("Because you are running in the IDE and because the variable debugTaskName='" + debugTaskName + "' the process will load only this task.\n\nYes = If you want to continue with the single task load\n\nNo = If you want to do the normal load process\n\nCancel = end the app", "Information", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button3);

                    if (result == DialogResult.Yes)
                    {
                        bDebugLoadOnlyDebugTask = true;
                    }

                    if (result == DialogResult.Cancel)
                    {
                        // Ends the process with exit code -1 before any task is loaded.
                        Environment.Exit(-1);
                    }
                }

                var tasks = new List<vIntegrationTask>();

                using (var ctx = new AdminRepository())
                {
                    // let's load tasks.
                    if (bDebugLoadOnlyDebugTask)
                    {
                        // Matching by Name alone skips the processor and server location filter,
                        // so the chosen task loads even when assigned elsewhere; an unknown name
                        // loads nothing.
                        tasks = ctx.GetIntegrationTasksFromView().Where(t => t.Name == debugTaskName).ToList();
                    }
                    else
                    {
                        // get the tasks where this processor will process
                        tasks = ctx.GetIntegrationTasksFromView().Where(t => t.Processor == SyteFen.BLL.General.ProcessorName && t.ServerLocation == SyteFen.BLL.General.ServerLocation).ToList();
                    }
                }

                // order by
                foreach (vIntegrationTask task in tasks.OrderBy(t => t.Name))
                {
                    // The worker joins _workers only at the end of this block, so a throw from the
                    // factory, the field copying or Initialize leaves that task out and the loop
                    // moves to the next one.
                    try
                    {
                        TextToDisplay(txtMsgLog, "Loading " + task.Name);

                        // get a blank task...
                        BaseWorker worker = WorkerFactory.GetWorker(task.Name);

                        if (worker != null) // populate the worker
                        {
                            #region populate the worker with data from the DB

                            worker.TaskId = task.TaskId;
                            worker.TaskName = task.Name;
                            worker.TaskActive = task.TaskActive;
                            worker.TaskDescription = task.Description;
                            // Enum.Parse here is case-sensitive and needs the exact
                            // FrequencyTypeEnum member name; any other text throws
                            // ArgumentException and the task is skipped.
                            worker.TaskFrequency = (FrequencyTypeEnum)Enum.Parse(typeof(FrequencyTypeEnum), task.Frequency);
                            worker.TaskMinutes = Convert.ToInt32(task.Minutes);
                            worker.TaskLastRunDate = task.LastRunFileDate;
                            worker.TaskLastRunFileDate = task.LastFileDate;
                            worker.TaskStartDate = task.StartDate;
                            // A null LogTaskRun means no run-detail logging.
                            worker.LogTaskRunDetails = (task.LogTaskRun.HasValue ? task.LogTaskRun.Value : false);
                            worker.TaskServerLocation = task.ServerLocation;
                            worker.EntityName = task.EntityName;

                            worker.TaskIsFtp = task.IsFtp;

                            // A null VendorId is stored as 0.
                            worker.TaskVendorId = (task.VendorId.HasValue ? task.VendorId.Value : 0);

                            #endregion
                        }

                        var taskParams = new List<vIntegrationParameter>();
                        using (var ctx = new AdminRepository())
                        {
                            // A fresh repository per task reloads the parameter view and keeps
                            // only this task's rows.
                            taskParams = ctx.GetIntegrationParameters().Where(p => p.TaskId == task.TaskId).ToList();
                        }

                        foreach (vIntegrationParameter taskParam in taskParams)
                        {
                            // For this one task, parameters are dropped by ParameterId, so the
                            // exclusion follows ids 13 and 15 rather than their names.
                            if (task.Name == "SynnexPriceAvailFeed2")
                            {
                                if (taskParam.ParameterId == 13 || taskParam.ParameterId == 15)
                                {
                                    continue; // these 2 parameter are used in the old process
                                }
                            }
                            // Parameters are keyed by ParamName, and the worker reads them back by
                            // that name through TaskParams.
                            worker.TaskParams.Add(taskParam.ParamName, taskParam.ParamValue);
                        }

                        // Called only after every field and parameter has been copied in.
                        worker.Initialize();
                        _workers.Add(worker);
                    }
                    catch (Exception ex)
                    {
                        TextToDisplay(txtMsgLog, ex.Message.ToString());
                    }
                }

                // Reached only when the task list query succeeded; a failure there leaves the
                // previous value in place.
                LastWorkerLoad = DateTime.Now;
            }
            catch (Exception ex)
            {
                // Adds the inner exception's full ToString text, or nothing when there is none.
                TextToDisplay(txtMsgLog, ex.Message.ToString() + "  InnerException: " + (ex.InnerException != null ? ex.InnerException.ToString() : string.Empty));
            }


            // Both calls run even after a failed load, so the combo box and the event wiring match
            // whatever made it into _workers.
            PopulateTaskComboBox();
            LinkWorkersToUI();
        }

        /// <summary>
        /// Lists each worker's description in _workers order, then puts Run All in front, so item
        /// i+1 is worker i and Run All is preselected.
        /// </summary>
        private void PopulateTaskComboBox()
        {
            cmbForceTask.Items.Clear();

            foreach (BaseWorker worker in _workers)
            {
                cmbForceTask.Items.Add(worker.TaskDescription);
            }

            cmbForceTask.Items.Insert(0, "Run All");
            cmbForceTask.SelectedIndex = 0;

            // Resets the label to Run All, with the local-files suffix when that box is ticked.
            SetProcessThreadLabel("Run All");
        }

        /// <summary>
        /// The timer is off during the tick so a slow scan cannot overlap the next one; the finally
        /// block always turns it back on at 30 seconds, even after an error. An exception ends that
        /// tick's scan silently, and workers after the failing one wait for the next tick.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            try
            {
                timer1.Enabled = false;

                // The heartbeat only moves lastHeartBeat forward once ten minutes have passed;
                // nothing else in this method uses the span.
                TimeSpan span = DateTime.Now - lastHeartBeat;

                //HEART BEAT
                if (span.TotalMinutes >= 10)
                {
                    lastHeartBeat = DateTime.Now;
                }

                //If trying to stop and no worker is busy any more, reset the flag
                string paramList;
                // TryingToStop stays set after Stop until a tick finds no worker busy; the busy
                // list returned in paramList is not used here.
                if (TryingToStop && !AnyWorkerBusy(out paramList))
                {
                    TryingToStop = false;
                }

                //background scan for process to perform
                foreach (BaseWorker worker in _workers)
                {
                    // A worker starts only when its BackgroundWorker is idle and TimeToRunAgain
                    // says it is due; one still running from an earlier tick is skipped.
                    if (!worker.Worker.IsBusy && worker.TimeToRunAgain())
                    {
                        // The checkbox is read at each start, so changing it affects the next run,
                        // not one already in progress.
                        worker.UseLocalFiles = chkUseLocalFiles.Checked;
                        // The BaseWorker is passed as the argument so bgWorker_DoWork finds it in
                        // e.Argument; because this call is made on the UI thread, progress events
                        // are raised back on it.
                        worker.Worker.RunWorkerAsync(worker);
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                timer1.Interval = 30000;
                timer1.Enabled = true;
            }
        }

        /// <summary>
        /// Stops every worker regardless of the combo selection, whose text only appears in the
        /// log, and shows None; timer1_Tick clears TryingToStop once nothing is busy.
        /// </summary>
        private void btnStop_Click(object sender, EventArgs e)
        {
            TextToDisplay(txtMsgLog, "Attempting to stop task(s)." + " " + cmbForceTask.Text);
            TryingToStop = true;
            StopTheWorkers();
            // update the text box;
            SetProcessThreadLabel("None");
        }

        /// <summary>
        /// CancelAsync only asks a running worker to stop by setting CancellationPending, and the
        /// worker ends when its own code checks that. ForceDisable is set on idle workers too, and
        /// btnRun_Click is where this form clears it again.
        /// </summary>
        private void StopTheWorkers()
        {
            try
            {
                foreach (BaseWorker worker in _workers)
                {
                    if (worker.Worker.IsBusy)
                    {
                        worker.Worker.CancelAsync();
                    }

                    //Signal to stop ftp operation
                    worker.ForceDisable = true;
                }
            }
            catch (Exception ex)
            {
                // Errors are mailed rather than shown, and the loop stops at the failing worker.
                Email.SendErrorEmail(ex, SyteFen.BLL.General.ProcessorName, "FormMain - StopTheWorkers", string.Empty);
            }
        }

        /// <summary>
        /// Collects one line per busy worker; for example busy workers described A and B give "A is
        /// busy" and "B is busy", each followed by a newline, and the method returns true.
        /// </summary>
        private bool AnyWorkerBusy(out string paramList)
        {
            paramList = string.Empty;

            try
            {
                foreach (BaseWorker worker in _workers)
                {
                    if (worker.Worker.IsBusy)
                    {
                        paramList = paramList + worker.TaskDescription + " is busy" + Environment.NewLine;
                    }
                }
            }
            catch (Exception ex)
            {
                // After an error the list holds only the workers checked so far, so the result can
                // be false even if a later worker is busy.
                Email.SendErrorEmail(ex, SyteFen.BLL.General.ProcessorName, "FormMain - AnyWorkerBusy", string.Empty);
            }

            // An empty list, whether no worker is busy or the first check failed, means false.
            return (paramList != string.Empty);
        }

        /// <summary>
        /// The suffix is appended with no space: Run All with local files ticked shows Run AllLocal
        /// File(s).
        /// </summary>
        private void SetProcessThreadLabel(string paramThreadName)
        {
            string threadName = paramThreadName;

            if (chkUseLocalFiles.Checked == true)
            {
                threadName += "Local File(s)";
            }

            lblSetToProcess.Text = threadName;
        }

        /// <summary>
        /// Every worker gets the same three handlers, which tell workers apart only through
        /// e.Argument and the ThreadStatus in UserState; calling this again on the same workers
        /// would attach each handler a second time.
        /// </summary>
        private void LinkWorkersToUI()
        {
            try
            {
                foreach (BaseWorker worker in _workers)
                {
                    worker.Worker.DoWork += new DoWorkEventHandler(bgWorker_DoWork);
                    worker.Worker.ProgressChanged += new ProgressChangedEventHandler(bgWorker_ProgressChanged);
                    worker.Worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgWorker_RunWorkerCompleted);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Exact, case-sensitive match on the task name; any name without a case reports into
        /// txtMsgLog. Several tasks share one box, so their lines interleave there in time order.
        /// </summary>
        private TextBox GetReportStatusTextbox(string taskName)
        {
            switch (taskName)
            {
                case "CnetGetDataUpdates":
                    return txtCnetDataUpdates;
                case "CnetLeadUpdates":
                    return txtCnetLeadUpdates;
                case "ChannelAdvisorListingAllUpdates":
                    return txtChannelAdvisorListingUpdates;
                case "ChannelAdvisorGetOrders":
                    return txtChannelAdvisorGetOrders;
                case "ChannelAdvisorTrackingUpdates":
                    return txtChannelAdvisorTrackingUpdates;
                case "WalmartListingUpdates":
                    return txtWalmartListingUpdates;
                case "WalmartFeedAndItemStatus":
                    return txtWalmartFeedAndItemStatus;
                case "WalmartGetOrders":
                    return txtWalmartGetOrders;
                case "WalmartTrackingUpdates":
                    return txtWalmartTrackingUpdates;
                case "WalmartProcessReports":
                    return txtWalmartReportProcessing;
                case "WalmartTransactionUpdates":
                case "WalmartProductTypeUpdates":
                    return txtChannelAdvisorGetReports;
                case "RakutenRenroTixTrackingExport":
                    return txtRakutenTrackingUpdates;
                case "RakutenRenroTixInventoryExport":
                    return txtRakutenInventoryExport;
                case "RakutenGetOrders":
                    return txtRakutenGetOrders;
                case "RakutenGetPayments":
                    return txtRakutenGetPayments;
                case "RakutenProcessNewSkuResponse":
                    return txtRakutenProcessReports;
                // Both 3dCart listing tasks write to one box.
                case "3dCartListingProductUpdates":
                case "3dCartListingPriceQtyUpdates":
                    return txt3dCartListingUpdates;
                case "TechDataProductFeed":
                    return txtTechDataProduct;
                case "TechDataPriceFeed":
                    return txtTechDataPrice;
                case "TechDataAvailabilityFeed":
                    return txtTechDataAvailability;
                case "TestFreaksRatingFeed":
                    return txtTestFreaksRatingFeed;
                case "3dCartDataMaintenance":
                    return txt3dCartDataMaintenance;
                case "3dCartGetOrders":
                    return txt3dCartGetOrders;
                case "3dCartCustomerUpdates":
                    return txt3dCartCustomerUpdates;
                case "3dCartTrackingUpdates":
                    return txt3dCartTrackingUpdates;
                case "GoogleShoppingListingUpdates":
                    return txt3dCartSignifydCaseUpdates;
                // The consumer and business inventory exports share one box; the two groups below
                // do the same for order and tracking tasks.
                case "NeweggBusinessInventoryExport":
                case "NeweggInventoryExport":
                    return txtNeweggListingUpdates;
                case "NeweggGetOrdersServiceRenroTix2":
                case "NeweggGetOrderStatusesServiceRenroTix2":
                case "NeweggBusinessGetOrdersService2":
                case "NeweggBusinessGetOrderStatusesService2":
                    return txtNeweggGetOrders;
                case "NeweggTrackingExportRenroTix":
                case "NeweggBusinessTrackingExport":
                    return txtNeweggTrackingUpdates;
                case "AsiPriceAvailabilityFeed":
                    return txtAsiPriceAvailbilityFeed;
                case "AmazonRenroTixFeedvisorExport":
                    return txtFeedvisorExport;
                case "AmazonGetOrders":
                    return txtAmazonGetOrders;
                case "AmazonRenroTixAppEagle":
                case "AmazonExportCmax":
                    return txtAmazonRepricer;
                // AmazonExportQtyUpdates and AmazonRenewedInventoryExport, two of the names
                // AmazonInventoryExport handles, report here; AmazonExportMain has no case and
                // goes to txtMsgLog.
                case "AmazonExportRyan":
                case "AmazonExportQtyUpdates":
                case "AmazonRenewedInventoryExport":
                    return txtAmazonListingUpdates;
                case "SynnexPriceAvailFeed2":
                    return txtSynnexPriceAvailFeed;
                case "SynnexCategoryFeed2":
                    return txtSynnexCat;
                case "SynnexInventoryFeed2":
                    return txtSynnexInventory;
                case "RakutenAppEagleExport":
                    return txtRakutenAppEagle;
                case "EbayAppEagleExport":
                    return txtEbayAppEagle;
                case "EssendantPriceAvailabilityFeed":
                    return txtEssendantPriceAvail;
                case "AmazonReportPickup":
                    return txtAmazonReportPickup1;
                case "IngramMicroPriceFeed":
                    return txtIngramProductPriceFeed;
                case "IngramMicroCategoryFeed":
                    return txtIngramCategoryFeed;
                case "IngramMicroAvailabilityFeed":
                    return txtIngramQtyFeed;
                // Four report-processing tasks share txtAmazonProcessReports.
                case "AmazonUnshippedOrdersReport":
                case "AmazonActiveListingUpdates":
                case "AmazonReferralFeeUpdates":
                case "AmazonRenewedUnshippedOrdersReport":
                    return txtAmazonProcessReports;
                case "MarketplaceScheduledExports":
                    return txtScheduledExports;
                case "EbayTransactionUpdates":
                    return txtEbayTransactionUpdates;
                case "PayPalTransactionUpdates":
                    return txtPayPalTransactionUpdates;
                case "AcdDistributionPriceAvailability":
                    return txtACDPriceAvail;
                case "AcdDistributionOrderSubmit":
                    return txtACDPlaceOrder;
                case "AcdDistributionOrderUpdates":
                    return txtACDOrderUpdates;
                case "DouglasStewartPriceAvailability":
                    return txtDouglasStewartPriceAvail;
                case "NewWavePriceAvailability":
                    return txtNewWavePriceAvail;
                case "WynitPriceAvail":
                    return txtWynitPriceAvail;
                case "WynitOrderSubmit":
                    return txtWynitPlaceOrder;
                case "WynitOrderUpdates":
                    return txtWynitOrderUpdates;
                case "SpRichardsOrderSubmit":
                    return txtSpRichardsPlaceOrder;
                case "SpRichardsAvail":
                    return txtSpRichardsAvail;
                case "SpRichardsOrderUpdates":
                    return txtSpRichardsOrderUpdates;
                case "SpRichardsProductPriceFeed":
                    return txtSpRichardsPrice;
                case "TestFreaksReviewExport":
                    return txtTestFreaksReviewExport;
                case "SearsProductListingUpdates":
                    return txtSearsListingsUpdates;
                case "SearsContentMatchingReport":
                    return txtSearsProcessReports;
                case "SearsGetOrders":
                    return txtSearsOrderUpdates;
                // Same box as SearsContentMatchingReport above.
                case "SearsFeedProcessingReport":
                    return txtSearsProcessReports;
                case "SearsTrackingUpdate":
                    return txtSearsTrackingUpdates;
                case "JetGetOrders":
                    return textJetGetOrders;
                case "JetListingAllUpdates":
                    return textJetListingUpdate;
                case "JetProductSync":
                    return textJetProductSync;
                case "JetProcessTrackingUpdates":
                    return textJetShipSync;
                case "JetGetReturns":
                    return textJetReturns;
                case "JetGetRefunds":
                    return textJetRefunds;
                case "SunrisePriceAvailability":
                    return txtSunrisePriceAvail;
                case "ArbitechPriceAvailabilityFeed":
                    return txtArbitechPriceAvail;
                case "BlueStarPriceAvailabilityFeed":
                    return txtBlueStarPriceAvailability;
                case "BlueStarOrderUpdates":
                    return txtBlueStarOrderUpdates;
                case "BlueStarProductOrderSubmit":
                    return txtBlueStarPlaceOrder;
                case "SuppliesNetworkPriceAvailabilityFeed":
                    return txtSuppliesNetworkPriceAvail;
                case "DAndHPriceAvailabilityFeed":
                    return txtDAndHPriceAvailFeed;
                case "DAndHCategoryFeed":
                    return txtDAndHCat;
                case "ScanSourcePriceAvailability":
                    return txtScanSourcePriceAvailFeed;
                case "VendorOrdersStatusUpdate":
                    return txtVendorOrderUpdates;
                case "VendorOrderTrackingUpdate":
                    return txtVendorTrackingUpdates;
                case "ProductCarrierShipWeightUpdate":
                    return txtProductCarrierShipWeightUpdate;
                case "AutomaticOrderProcessing":
                    return txtAutomaticOrderProcessor;
                case "CALVINOEmailProcessor":
                    return txtCALVINOEmailProcessor;
                case "SportsmansSupplyIncProductFeed":
                    return txtSSIProduct;
                case "SportsmansSupplyIncPriceFeed":
                    return txtSSIPrice;
                case "SportsmansSupplyIncAvailabilityFeed":
                    return txtSSIAvailability;
                case "SportsmansSupplyIncOrderSubmit":
                    return txtSSIPlaceOrder;
                case "SportsmansSupplyIncOrderStatus":
                    return txtSSIOrderUpdates;
                case "SportsmansSupplyIncInvoiceFeed":
                    return txtSSIInvoice;
                case "TransamericanPriceAvailability":
                    return txtTransamericanAvailFeed;
                case "TransamericanProductFeed":
                    return txtTransamericanProductFeed;
                case "TransamericanDimensionsFeed":
                    return txtTransamericanDimensionsFeed;
                case "KeystonePriceAvailability":
                    return txtKeystonePriceAvailFeed;
                case "NotionsMarketingProductFeed":
                    return txtNotionsProductFeed;
                case "NotionsMarketingPriceAvailabilityFeed":
                    return txtNotionsPriceAvailFeed;
                case "NotionsMarketingOrderSubmit":
                    return txtNotionsPlaceOrder;
                case "NotionsMarketingOrderStatus":
                    return txtNotionsOrderUpdates;
                case "NotionsMarketingInvoiceFeed":
                    return txtNotionsInvoices;
                case "FileUploadProcessing":
                    return txtFileUploadProcessor;
                case "EssendantOrderSubmit":
                    return txtEssendantOrderPlacement;
                case "EssendantOrderUpdates":
                    return txtEssendantUpdateOrders;
                // Shares txtFileUploadProcessor with FileUploadProcessing.
                case "VendorXMLInvoiceUpdates":
                    return txtFileUploadProcessor;
                case "CalvinoProductProcessor":
                    return txtProductProcessor;
                case "NeweggConsumerReportPickup":
                case "NeweggBusinessReportPickup":
                    return txtNeweggReportPickups;
                case "NeweggBusinessProcessInventoryReport":
                case "NeweggConsumerProcessInventoryReport":
                    return txtNeweggReportProcessor;
                // Shares its box with GoogleShoppingListingUpdates.
                case "SignifydPerformCaseUpdates":
                    return txt3dCartSignifydCaseUpdates;
                case "AutomatedReturnsProcessor":
                    return txtReturnsProcessor;
                case "AmazonTrackingExportRenroTix":
                case "AmazonRenewedTrackingExport":
                    return txtAmazonTrackingUpdates;
                case "ProcessZendeskTickets":
                    return txtZendeskTicketUpdates;
                case "AmazonListingDataManagement":
                    return txtAmazonListingDataManagement;
                case "EcommOrderProfitabilityTests":
                    return txtEcommOrderTests;
                case "FinaleProductFeed":
                    return txtCalvinoProductFeed;
                case "FlxpointInventoryExport":
                    return txtFlxpointListingUpdates;
                case "FlxpointGetOrders":
                    return txtFlxpointGetOrders;
                case "CalvinoLeadScore":
                    return txtSalesforceIntegration;
                // Unknown names still show up, in the main log.
                default:
                    return txtMsgLog;
            }
        }

        /// <summary>
        /// Prepends the newest entry (a newline, short date, short time, then the message) to the
        /// box's existing text, so the newest line is on top. Any exception is swallowed so logging
        /// never interrupts the caller.
        /// </summary>
        private void TextToDisplay(TextBox paramTextBox, string paramMsg)
        {
            try
            {
                string txtToAdd = System.Environment.NewLine + System.DateTime.Now.ToShortDateString() + " " + System.DateTime.Now.ToShortTimeString() + " " + paramMsg;
                txtToAdd += paramTextBox.Text;

                // Keeping the first 8000 characters cuts the oldest text at the bottom; for
                // example 7990 existing characters plus a 30-character entry gives 8020, and the
                // last 20 old characters are dropped.
                if (txtToAdd.Length > 8000)
                {
                    txtToAdd = txtToAdd.Substring(0, 8000);
                }

                paramTextBox.Text = txtToAdd;
            }
            catch (Exception) { }
        }

        #region worker events

        /// <summary>
        /// Runs on a thread-pool thread. An exception from Process is mailed here instead of
        /// reaching RunWorkerCompleted's e.Error, so completion looks like a normal finish.
        /// </summary>
        private void bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                BaseWorker task = e.Argument as BaseWorker;

                // A null or non-BaseWorker argument does nothing.
                if (task != null)
                {
                    task.Process();
                }
            }
            catch (Exception ex)
            {
                Email.SendErrorEmail(ex, SyteFen.BLL.General.ProcessorName, "Main.bgWorker_DoWork", string.Empty);
            }
        }

        /// <summary>
        /// Each ThreadStatus message goes to the task's own box; start and finish messages are also
        /// copied to the main log and keep lstCurrentlyRunning in step, keyed by WorkerName.
        /// </summary>
        private void bgWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                ThreadStatus status = e.UserState as ThreadStatus;

                if (status != null)
                {
                    TextToDisplay(GetReportStatusTextbox(status.WorkerName), string.Format("{0} {1}", status.WorkerDescription, status.Message));

                    // The phrases are matched as substrings anywhere in the message, so workers
                    // have to keep this exact wording for the running list to update.
                    if (status.Message.Contains("Starting to process") || status.Message.Contains("Finished processing"))
                    {
                        TextToDisplay(txtMsgLog, string.Format("{0} {1}", status.WorkerDescription, status.Message));

                        try
                        {
                            // The start phrase is tested first, so a message containing both
                            // phrases only adds the name; Remove does nothing when the name is not
                            // in the list.
                            if (status.Message.Contains("Starting to process"))
                            {
                                lstCurrentlyRunning.Items.Add(status.WorkerName);
                            }
                            else if (status.Message.Contains("Finished processing"))
                            {
                                lstCurrentlyRunning.Items.Remove(status.WorkerName);
                            }
                        }
                        catch (Exception eSub)
                        {
                            var error = eSub.Message;
                            TextToDisplay(txtMsgLog, "Error attempting to Add or Remove iterm from currently running: " + status.WorkerName);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Unlike the other handlers, this mail passes an empty processor name.
                Email.SendErrorEmail(ex, "", "FormMain", string.Empty);
            }
        }

        /// <summary>
        /// Writes to the main log only when UserState holds a ThreadStatus.
        /// </summary>
        private void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                ThreadStatus status = e.UserState as ThreadStatus;

                if (status != null)
                {
                    TextToDisplay(txtMsgLog, string.Format("{0} {1}", status.WorkerDescription, status.Message));
                }
            }
            catch (Exception ex)
            {
                Email.SendErrorEmail(ex, SyteFen.BLL.General.ProcessorName, "FormMain error", string.Empty);
            }
        }

        #endregion

        /// <summary>
        /// Run All needs no confirmation: it cancels running workers, then clears ForceRun and
        /// ForceDisable on all of them, returning every worker to its schedule. Any other selection
        /// asks first, and No leaves everything untouched.
        /// </summary>
        private void btnRun_Click(object sender, EventArgs e)
        {
            if (cmbForceTask.Text == "Run All")
            {
                TextToDisplay(txtMsgLog, string.Format("{0} {1}", "Forcing Run of Task: ", cmbForceTask.Text));
                SetProcessThreadLabel(cmbForceTask.Text);
                // StopTheWorkers sets ForceDisable on every worker, so the loop that follows has
                // to come after it to undo or keep that flag.
                StopTheWorkers();

                foreach (BaseWorker worker in _workers)
                {
                    worker.ForceRun = false;
                    worker.ForceDisable = false;
                }
            }
            else if (MessageBox.Show("Are you sure you want to stop all threads and only perform " + cmbForceTask.Text + "?", "Force a Run", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                TextToDisplay(txtMsgLog, string.Format("{0} {1}", "Forcing Run of Task: ", cmbForceTask.Text));
                SetProcessThreadLabel(cmbForceTask.Text);
                StopTheWorkers();

                foreach (BaseWorker worker in _workers)
                {
                    // Matching is by description text, so every worker whose TaskDescription
                    // equals the selection is forced and all others are disabled.
                    if (cmbForceTask.Text == worker.TaskDescription)
                    {
                        worker.ForceRun = true;
                        worker.ForceDisable = false;
                    }
                    else
                    {
                        worker.ForceRun = false;
                        worker.ForceDisable = true;
                    }
                }
            }
        }

        /// <summary>
        /// A user close is refused while any worker is busy, and the busy list is shown. Other
        /// close reasons, such as a system shutdown, stop the workers and wait before letting the
        /// close go ahead. Any exception here lets the close proceed.
        /// </summary>
        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                string paramList;

                //This tells us if someone is trying to close us
                if (AnyWorkerBusy(out paramList))
                {
                    // Only UserClosing is cancelled here; every other reason proceeds after the
                    // stop and the wait.
                    CloseReason closeReason = e.CloseReason;
                    if (closeReason == CloseReason.UserClosing)
                    {
                        MessageBox.Show(paramList + @"Cannot close while tasks are processing.  Stop threads first.");
                        // Keeps the form open; the user has to press Stop and let the workers
                        // finish first.
                        e.Cancel = true;
                    }
                    else
                    {
                        // The system needs to end the process and programmer
                        // wants to ensure the process ends gracefully.
                        StopTheWorkers();
                        // Waits 20 seconds on the UI thread, so the form handles no events during
                        // the wait.
                        Thread.Sleep(20000);
                    }
                }
            }
            catch (Exception) { }
        }

        private void txtChannelAdvisorListingUpdates_TextChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Disposes the designer's components container only on an explicit Dispose, then lets Form
        /// release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}

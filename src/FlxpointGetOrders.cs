/*
 * Turns CSV order exports into order line records and creates Flxpoint orders from them, one
 * service call per order id. DoWork runs the steps in order. PopulateProperties resets the shared
 * _Orders list and reads the sales channel. ImportFilesReadyToProcess and ProcessFiles come from
 * the base worker, and the ProcessFile override appends one record per data row to _Orders.
 * ProcessOrders then groups those records by OrderId. Failures are collected through AddError
 * rather than thrown, and DoWork's finally block turns them into the task status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SyteFen.BLL;
using Calvino.IntegrationLibrary.Flxpoint;
using CalvinoDownloadCsv.Helper;
using Calvino.OrderLibrary;
using Calvino.EnterpriseLibrary.ReadWriteCsv;
using VaultDataLayer.Models;
using System.Data;
using VaultDbModel;
using CalvinoDownloadCsv.Dal;

namespace SyteFen
{
    class FlxpointGetOrders: BaseFileTransferWorker
    {
        #region Vars
        /// <summary>
        /// Shared between ProcessFile, which fills it, and ProcessOrders, which reads it. It is
        /// recreated in PopulateProperties and set to null in DoWork's finally block, so it only
        /// holds rows for the current run.
        /// </summary>
        private IList<FlxpointGetOrderRecord> _Orders;
        private FlxpointOrderService _FlxpointOrderService;
        /// <summary>
        /// Assigned from Convert.ToInt32, so after PopulateProperties it always has a value, which
        /// is why ProcessOrders can read .Value directly.
        /// </summary>
        private int? _SalesChannelId;
        #endregion

        public override void DoWork()
        {
            // Must run before the file and order steps because both use _Orders and
            // _SalesChannelId. It sits outside the try block, so an exception here escapes DoWork
            // without reaching the catch or finally.
            PopulateProperties();
            ReportStatus(0, "Processing " + TaskName);
            CurrentTaskRunDate = DateTime.Now;
            try
            {
                if (ImportFilesReadyToProcess())
                {
                    ProcessFiles();

                    // Orders are created only when at least one data row was read from the files.
                    if (_Orders.Any())
                    {
                        ProcessOrders();
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is recorded and not rethrown; the finally block then derives the
                // status from the collected errors.
                AddError("An error occured while DoWork. Error: " + ex.Message);
            }
            finally
            {
                _Orders = null;
                // Only derives a status when no step has set one already. For example, ProcessFile
                // sets CompletedWithErrors on a read failure, and that value is kept here.
                if (TaskStatus == TaskStatusEnum.Unkown)
                    TaskStatus = TaskErrors.Any() ? TaskStatusEnum.CompletedWithErrors : TaskStatusEnum.Completed;
                // The last-run dates advance only for runs that did not fail. A null LastFileDate
                // keeps the stored file date.
                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    TaskLastRunFileDate = LastFileDate ?? TaskLastRunFileDate;
                    TaskLastRunDate = CurrentTaskRunDate;
                }
            }

        }


        private void PopulateProperties()
        {
            _Orders = new List<FlxpointGetOrderRecord>();
            // The parameter value is parsed as an integer, so non-numeric text makes
            // Convert.ToInt32 throw.
            _SalesChannelId = Convert.ToInt32(TaskParams.FirstOrDefault(p => p.Key.Equals("SalesChannelId")).Value);
            _FlxpointOrderService = new FlxpointOrderService(General.ProcessorUserId);
        }

        private void ProcessOrders()
        {
            bool testMode = false;

            try
            {
                using (AdminRepository rep = new AdminRepository())
                {
                    // Test mode comes from the Debug flag of the first feed setting for this sales
                    // channel. With no matching setting, testMode stays false.
                    var getTestModeSetting = (from fs in rep.GetFlxpointFeedSettings() where fs.SalesChannelId == _SalesChannelId select fs).FirstOrDefault();
                    testMode = getTestModeSetting != null && getTestModeSetting.Debug;
                }

                // Rows are grouped per order. For example, rows with OrderIds A, A, B give two
                // groups, and both A rows go to the service together.
                var distinctOrders = _Orders.GroupBy(o => o.OrderId).ToList();
                
                ReportStatus(0, "Processing " + distinctOrders.Count + " Orders");

                foreach (var distinctOrder in distinctOrders)
                {
                    ReportStatus(0, "Processing Order " + distinctOrder.FirstOrDefault().OrderId);
                    List<string> errors = new List<string>();
                    // Refiltering _Orders by the group's id yields the same rows as the group
                    // itself. The service reports problems through the errors out list rather than
                    // by throwing.
                    _FlxpointOrderService.CreateFlxpointOrder(_Orders.Where(o => o.OrderId == distinctOrder.FirstOrDefault().OrderId).ToList(), _SalesChannelId.Value, testMode, out errors);

                    if (errors.Any())
                    {
                        // One order's errors are logged and the loop moves on to the next order.
                        AddError("Error Processing Flxpoint Order Id " + distinctOrder.FirstOrDefault().OrderId + ".  Errors: " + string.Join("<br />", errors.ToArray()));
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception here, such as from the repository, stops all remaining orders in
                // this run.
                AddError("An error occurred Processing Flxpoint Orders <br />Error: " + ex.Message + "<br />Base Exception: " + ex.GetBaseException().ToString());
            }
        }

        public override FileTranferResultEnum ProcessFile()
        {
            ReportStatus(0, "Processing " + CurrentFileNameToProcess);
            // Stays None on every path, so success or failure is reported only through AddError
            // and TaskStatus.
            var fileTransferResult = FileTranferResultEnum.None;
            try
            {
                FlxpointGetOrderRecord flxpointGetOrder = null;
                using (var csvReader = new CsvFileReader(CurrentFileToProcess))
                {
                    int rowCount = 0;
                    var csvRow = new CsvRow();
                    // ReadRow refills the same csvRow object on each call until the file ends.
                    while (csvReader.ReadRow(csvRow))
                    {
                        rowCount++;

                        // The first row is treated as a header and skipped; every later row
                        // becomes one record.
                        if (rowCount != 1)
                        {
                            flxpointGetOrder = new FlxpointGetOrderRecord();
                            int cellIndex = 0;
                            foreach (var cell in csvRow)
                            {
                                // Cells are mapped by position and kept as raw strings, so cost
                                // and quantity are not parsed here. Cells past index 21 are
                                // ignored, and a short row leaves its trailing fields unset.
                                switch (cellIndex)
                                {
                                    case 0:
                                        flxpointGetOrder.DealerName = cell;
                                        break;
                                    case 1:
                                        flxpointGetOrder.DealerContact = cell;
                                        break;
                                    case 2:
                                        flxpointGetOrder.DealerEmail = cell;
                                        break;
                                    case 3:
                                        flxpointGetOrder.DealerPhone = cell;
                                        break;
                                    case 4:
                                        flxpointGetOrder.OrderId = cell;
                                        break;
                                    case 5:
                                        flxpointGetOrder.OrderDate = cell;
                                        break;
                                    case 6:
                                        flxpointGetOrder.ShippingService = cell;
                                        break;
                                    case 7:
                                        flxpointGetOrder.ShipToName = cell;
                                        break;
                                    case 8:
                                        flxpointGetOrder.ShipToCompany = cell;
                                        break;
                                    case 9:
                                        flxpointGetOrder.ShipToPhone = cell;
                                        break;
                                    case 10:
                                        flxpointGetOrder.ShipToEmail = cell;
                                        break;
                                    case 11:
                                        flxpointGetOrder.ShipToAddress1 = cell;
                                        break;
                                    case 12:
                                        flxpointGetOrder.ShipToAddress2 = cell;
                                        break;
                                    case 13:
                                        flxpointGetOrder.ShipToCity = cell;
                                        break;
                                    case 14:
                                        flxpointGetOrder.ShipToState = cell;
                                        break;
                                    case 15:
                                        flxpointGetOrder.ShipToZip = cell;
                                        break;
                                    case 16:
                                        flxpointGetOrder.ShipToCountry = cell;
                                        break;
                                    case 17:
                                        flxpointGetOrder.ProductSku = cell;
                                        break;
                                    case 18:
                                        flxpointGetOrder.ProductTitle = cell;
                                        break;
                                    case 19:
                                        flxpointGetOrder.ProductCost = cell;
                                        break;
                                    case 20:
                                        flxpointGetOrder.QtyPurchased = cell;
                                        break;
                                    case 21:
                                        flxpointGetOrder.TotalCost = cell;
                                        break;
                                }
                                cellIndex++;
                            }
                            // The record is added only after all of its cells are assigned.
                            _Orders.Add(flxpointGetOrder);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Rows read before the exception stay in _Orders and are still passed to
                // ProcessOrders.
                AddError("An error occurred Processing Flxpoint Orders from file " + FtpFileName + "<br />Error: " + ex.Message + "<br />Base Exception: " + ex.GetBaseException().ToString());
                // Setting the status here stops DoWork's finally block from recomputing it.
                TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }

            return fileTransferResult;
        }   

    }
}

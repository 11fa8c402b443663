/*
 * Sends purchase orders that are waiting for submission to the vendor as CSV files over FTP, then
 * advances their line status. The constructor resolves the internal target and error statuses
 * once. DoWork builds a single FileExport on first use, checks vendor availability, runs
 * ProcessFiles, and then moves orders stuck too long in either status to the error status.
 * ProcessFiles loads the matching purchase orders and calls CreateAndFTPFile for each one that has
 * request content; that method names, writes, uploads and archives the file and reports success as
 * a bool. Errors collected during a run are emailed from the finally block of ProcessFiles,
 * together with the failed order ids.
 */
using SyteFen.BLL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.IO;
using System.Data.SqlClient;
using VaultDbModel;
using VaultDataLayer.Repositories;
using VaultDataLayer.Models;
using Calvino.EnterpriseLibrary;
using Email = Calvino.EnterpriseLibrary.Email;
using OrderRepository = VaultDataLayer.Models.OrderRepository;

namespace SyteFen
{
    class SportsmansSupplyIncOrderSubmit : BaseWorker
    {
        const string VENDOR_NAME = "SPORTSMANSSUPPLYINC";
        const string CURRENT_STATUS = "AWAITING VENDOR SUBMISSION";
        const string TARGET_STATUS = "AWAITING VENDOR CONFIRMATION";
        const string ERROR_STATUS = "VENDOR ISSUE";

        /// <summary>
        /// Shared by the constructor, DoWork and ProcessFiles to look up statuses and to change
        /// order line statuses for this vendor name.
        /// </summary>
        ManulOrderPlacement _manualOrder = new ManulOrderPlacement(VENDOR_NAME);

        private OrderStatus _targetStatus = null;
        private OrderStatus _errorStatus = null;
        private DateTime _currentTaskRunDate;

        private FileExport _fileExport = null;

        public SportsmansSupplyIncOrderSubmit()
            : base()
        {
            // Both statuses are resolved once per instance, so every run reuses the same internal
            // status ids.
            _targetStatus = _manualOrder.GetInternalStatusFromVendorStatus(TARGET_STATUS);
            _errorStatus = _manualOrder.GetInternalStatusFromVendorStatus(ERROR_STATUS);
        }

        public override void DoWork()
        {
            _currentTaskRunDate = DateTime.Now;

            // Built only on the first run and reused afterwards, so target directories are created
            // once per instance, while ExportDate is refreshed on every run.
            if (_fileExport == null)
            {
                _fileExport = new FileExport(UseLocalFiles, TaskIsFtp);
                _fileExport.LoadEmptyValuesFromParameters(TaskParams);
                _fileExport.CreateTargetDirectories();
            }

            _fileExport.ExportDate = DateTime.Now;

            bool isAvailable = true;
            string message = null;
            using (VendorRepository vendorRepo = new VendorRepository())
            {
                // The check takes the current time, so the vendor can be available on one run and
                // not on the next; when it is unavailable, nothing is submitted and stragglers are
                // not switched.
                isAvailable = vendorRepo.VendorIsAvailable(TaskVendorId, DateTime.Now, out message);
            }

            if (isAvailable)
            {
                ProcessFiles();
                // Runs after ProcessFiles, so orders submitted successfully in this run have
                // already left CURRENT_STATUS; both calls move stuck orders to the error status,
                // and 2880 is 48 times 60.
                _manualOrder.SwitchStatusOnStragglers(CURRENT_STATUS, _errorStatus.OrderStatusId, 60);             //Submission may take up to an hour
                _manualOrder.SwitchStatusOnStragglers(TARGET_STATUS, _errorStatus.OrderStatusId, 2880);            //But might need a manual confirm 48 hours
            }
            else
            {
                ReportStatus(0, "System not available: " + message);
                return;
            }
        }

        public void ProcessFiles()
        {
            string currentOrderId = "";
            string failedOrderIds = "";
            try
            {
                List<VendorPurchaseOrder> purchaseOrders = null;
                try
                {
                    using (OrderRepository repo = new OrderRepository())
                    {
                        // VENDOR_NAME is upper case and the stored vendor name is upper-cased
                        // before the comparison, so the match ignores case.
                        purchaseOrders = repo.GetVendorPurchaseOrderByStatus(CURRENT_STATUS)
                            .Where(p => p.Vendor.Name.ToUpper() == VENDOR_NAME).ToList();
                    }
                }
                catch (Exception ex)
                {
                    // A retrieval failure is only reported, not added to TaskErrors, so on its own
                    // it sends no error email; purchaseOrders stays null and the loop is skipped.
                    ReportStatus(0, VENDOR_NAME + ": An error occured while retrieving POs by Status " + CURRENT_STATUS + ". Error: " + ex.Message + " InnerException: " + (ex.InnerException != null ? ex.InnerException.ToString() : ""));
                    TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }

                if (purchaseOrders != null)
                {
                    foreach (VendorPurchaseOrder po in purchaseOrders)
                    {
                        // Orders without request content are skipped and keep their current
                        // status.
                        if (po.RequestXml != null)
                        {
                            currentOrderId = po.OrderId.ToString();
                            ReportStatus(25, "Order Id #:" + po.OrderId.ToString());

                            if (CreateAndFTPFile(po))
                            {
                                // The status advances only after the file was created and
                                // uploaded; a failed upload leaves the order in CURRENT_STATUS.
                                _manualOrder.UpdateVendorOrderLineStatus(po.VendorPurchaseOrderId, _targetStatus.OrderStatusId);

                                // Set for each successful order, so a run with no successful
                                // upload leaves TaskLastRunFileDate unchanged.
                                TaskLastRunFileDate = _fileExport.ExportDate;
                            }
                            else
                            {
                                // Ids are joined with ", "; for example, failures on orders 101
                                // and then 105 give "101, 105".
                                failedOrderIds += (failedOrderIds.Length > 0 ? ", " : "") + currentOrderId;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception ends the loop, so later orders are not handled in this run; the
                // order being handled when it was thrown is added to the failed list.
                if (currentOrderId != "")
                {
                    failedOrderIds += (failedOrderIds.Length > 0 ? ", " : "") + currentOrderId;
                }
                AddError(VENDOR_NAME + ": An error occured while ProcessFile. Error: " + ex.Message + ". InnerException: " + (ex.InnerException != null ? ex.InnerException.ToString() : ""));
                TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }
            finally
            {
                if (TaskErrors.Any())
                {
                    Email.SendErrorEmail(General.ProcessorName, TaskName, ErrorsAsHtml());
                    using (EmailRepository emailRepo = new EmailRepository())
                    {
                        // Besides the processor error email, a second message lists the failed
                        // order ids together with the same error HTML.
                        emailRepo.SendEmail("VendorError", General.ProcessorEmailAddress, "vendor.errors@company.example", null, "SSI Order Submit Error", "Error for OrderId " + failedOrderIds + ": " + ErrorsAsHtml(), General.ProcessorUserId);
                    }
                    if (TaskStatus == TaskStatusEnum.Unkown)
                    {
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                    }
                }
                else
                {
                    if (TaskStatus == TaskStatusEnum.Unkown)
                    {
                        TaskStatus = TaskStatusEnum.Completed;
                    }
                }

                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    // Only the run date is set here; the file date is set for each successful
                    // order in the loop.
                    TaskLastRunDate = _currentTaskRunDate;
                }
            }
        }

        public bool CreateAndFTPFile(VendorPurchaseOrder po)
        {
            bool retVal = false;
            try
            {
                VendorAccount vAccount = null;
                // An account set on the order takes priority; otherwise the vendor's active XML
                // account is used.
                if (po.VendorAccountId != null)
                {
                    using (VendorAccountRepository repo = new VendorAccountRepository())
                    {
                        vAccount = repo.FindById(po.VendorAccountId.Value);
                    }
                }
                else
                {
                    using (VendorAccountRepository repo = new VendorAccountRepository())
                    {
                        vAccount = repo.FindActiveXmlAccountByVendorId(po.VendorId);
                    }
                }
                // The name is AccountNo, PurchaseOrderNo and the request time as yyyyMMdd_HHmmss,
                // ending in .csv, and the current time is used when RequestXmlDate has no value; a
                // null account throws here and is caught below.
                string targetFileName = String.Format("{0}_{1}_{2:yyyyMMdd_HHmmss}.csv", vAccount.AccountNo, po.PurchaseOrderNo, po.RequestXmlDate.HasValue ? po.RequestXmlDate.Value : DateTime.Now);
                // Set before CreateFile so the uploaded file carries the same name as the local
                // one.
                _fileExport.FtpFileNameOverride = targetFileName;

                if (_fileExport.CreateFile(po.RequestXml, targetFileName))
                {
                    if (_fileExport.WriteFileToFtpServer(targetFileName))
                    {
                        // Archiving happens only after a successful upload; true is returned only
                        // when create and upload both succeed and archiving does not throw.
                        _fileExport.ArchiveFile(targetFileName);
                        retVal = true;
                    }
                    else
                    {
                        AddError(VENDOR_NAME + ": An error occured in CreateAndFTPFile. Failure in WriteFileToFtpServer. Error " + _fileExport.WriteFileToFtpServerError + " for PO:" + po.PurchaseOrderNo);
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                    }
                }
                else
                {
                    AddError(VENDOR_NAME + ": An error occured in CreateAndFTPFile. Unable to CreateFile from FileExport File target" + _fileExport.ExportFilePathAndName + " for PO:" + po.PurchaseOrderNo);
                    TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
            }
            catch (Exception ex)
            {
                AddError(VENDOR_NAME + ": An error occured while CreateAndFTPFile. Error: " + ex.Message);
                TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }
            return retVal;
        }
    }
}

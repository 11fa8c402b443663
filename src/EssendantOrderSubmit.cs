/*
 * Submits pending purchase orders for one vendor by writing each order's stored request XML to a
 * file, uploading it through WinSCP and moving the order's lines to a confirmation or error
 * status. DoWork sets up a FileExport on first use, checks the vendor's availability, then calls
 * ProcessFiles, which loads orders in the submission status and hands each one to
 * CreateAndFTPTransferFile. The OrderStatus records resolved in the constructor are shared by
 * every step. Task status, the error list and the run dates are BaseWorker state that ProcessFiles
 * settles in its finally block. After processing, DoWork asks ManulOrderPlacement to switch
 * lingering orders in either status to the error status.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VaultDbModel;
using VaultDataLayer.Models;
using VaultDataLayer;
using Calvino.EnterpriseLibrary;
using Calvino.ProductLibrary.Essendant;
using Calvino.ProductLibrary;
using RestSharp;
using SyteFen.BLL;
using VaultDataLayer.Repositories;
using WinSCP;
using Email = Calvino.EnterpriseLibrary.Email;
using OrderRepository = VaultDataLayer.Models.OrderRepository;

namespace SyteFen
{
    class EssendantOrderSubmit : BaseWorker
    {
        /// <summary>
        /// This value is compared against the upper-cased vendor name when orders are filtered, so
        /// it must stay upper case.
        /// </summary>
        private const string VENDOR_NAME = "ESSENDANT";

        //Manual order processing
        //Place Orders
        private const string CURRENT_STATUS = "AWAITING VENDOR SUBMISSION";
        /// <summary>
        /// The constructor maps the target and error names to internal OrderStatus records through
        /// ManulOrderPlacement. The current status is used only as a plain string in the order
        /// query.
        /// </summary>
        private const string TARGET_STATUS = "AWAITING VENDOR CONFIRMATION";
        private const string ERROR_STATUS = "VENDOR ISSUE";

        private OrderStatus _targetStatus;
        private OrderStatus _errorStatus;
        /// <summary>
        /// Set at the start of DoWork and copied to TaskLastRunDate in ProcessFiles' finally block,
        /// so the recorded run date is when the run began, not when it ended.
        /// </summary>
        private DateTime _currentTaskRunDate;
        /// <summary>
        /// Created on the first DoWork call and reused by later calls on the same instance; only
        /// its ExportDate is refreshed on each run.
        /// </summary>
        private FileExport _fileExport;
        private SessionOptions so { get; set; }

        private string Sender = "EVLATIA";
        private string Receiver = "ESSENDANT";

        private bool testing = true;

        ManulOrderPlacement _manualOrder;

        public EssendantOrderSubmit()
        {
            // Both lookups must resolve, because later code reads OrderStatusId from them without
            // a null check.
            _manualOrder = new ManulOrderPlacement(VENDOR_NAME);
            _targetStatus = _manualOrder.GetInternalStatusFromVendorStatus(TARGET_STATUS);
            _errorStatus = _manualOrder.GetInternalStatusFromVendorStatus(ERROR_STATUS);
        }

        public override void DoWork()
        {
            _currentTaskRunDate = DateTime.Now;

            // Parameter loading and directory creation happen only here, so later runs keep the
            // export settings from the first run even if TaskParams change.
            if (_fileExport == null)
            {
                _fileExport = new FileExport(UseLocalFiles, TaskIsFtp);
                _fileExport.LoadEmptyValuesFromParameters(TaskParams);
                _fileExport.CreateTargetDirectories();
            }

            // Refreshed per run; ProcessFiles copies this value into TaskLastRunFileDate after
            // each successful transfer.
            _fileExport.ExportDate = DateTime.Now;

            bool available = true;
            string status = null;

            // Availability is checked for this task's vendor at the current time. When the vendor
            // is unavailable, the reason comes back in status and no orders are touched.
            using (VendorRepository vendorRepo = new VendorRepository())
            {
                available = vendorRepo.VendorIsAvailable(this.TaskVendorId, DateTime.Now, out status);
            }

            if (available)
            {
                // The status switches run only after ProcessFiles and only when the vendor is
                // available. The two calls pass different thresholds: 60 for the submission status
                // and 120 for the confirmation status.
                ProcessFiles();

                //Switch Status on file creation failure
                _manualOrder.SwitchStatusOnStragglers(CURRENT_STATUS, _errorStatus.OrderStatusId, 60);
                _manualOrder.SwitchStatusOnStragglers(TARGET_STATUS, _errorStatus.OrderStatusId, 120);
            }
            else
                ReportStatus(0, "System not available: " + status);
        }

        /// <summary>
        /// Loads this vendor's orders that are in the submission status and submits each in turn. A
        /// failure on one order records an error, sets its lines to the error status and moves on
        /// to the next order. The finally block also runs after the early returns; it sends the
        /// error emails and settles the task status and run date.
        /// </summary>
        public void ProcessFiles()
        {
            try
            {
                //Get all the orders ready for vendor Submission

                List<VendorPurchaseOrder> list = null;
                try
                {
                    using (OrderRepository orderRepository = new OrderRepository())
                    {

                        // The vendor filter runs in memory after the status query and uses
                        // ToUpper, so a stored name such as a mixed-case spelling still matches
                        // VENDOR_NAME.
                        list = orderRepository.GetVendorPurchaseOrderByStatus(CURRENT_STATUS).Where(p => p.Vendor.Name.ToUpper() == VENDOR_NAME).ToList();
                    }
                }
                catch (Exception ex)
                {
                    // This failure goes to ReportStatus rather than AddError, so on its own it
                    // triggers no error email. list stays null, so the loop below is skipped.
                    ReportStatus(0, VENDOR_NAME + ": An error occured while retrieving POs by Status " + CURRENT_STATUS + ". Error: " + ex.Message + " InnerException: " + (ex.InnerException != null ? ex.InnerException.ToString() : ""));
                    TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }

                if (list != null && list.Count() > 0)
                {
                    //Create File
                    foreach (VendorPurchaseOrder po in list)
                    {
                        try
                        {
                            ReportStatus(25, "Order Id #:" + po.OrderId.ToString());
                            // A true result moves the lines to the confirmation status and records
                            // the export date. On false, CreateAndFTPTransferFile has already
                            // logged the error.
                            if (CreateAndFTPTransferFile(po))
                            {
                                _manualOrder.UpdateVendorOrderLineStatus(po.VendorPurchaseOrderId, _targetStatus.OrderStatusId);
                                TaskLastRunFileDate = _fileExport.ExportDate;
                            }
                            else
                                _manualOrder.UpdateVendorOrderLineStatus(po.VendorPurchaseOrderId, _errorStatus.OrderStatusId);

                        }
                        catch (Exception ex)
                        {
                            AddError(VENDOR_NAME + ": An error occured while ProcessFile for PO " + po.PurchaseOrderNo + ". Error: " + ex.Message + " InnerException: " + (ex.InnerException != null ? ex.InnerException.ToString() : ""));
                            TaskStatus = TaskStatusEnum.CompletedWithErrors;

                            // Keeps the order from staying in the submission status after an
                            // unexpected exception; continue then goes on to the next PO.
                            _manualOrder.UpdateVendorOrderLineStatus(po.VendorPurchaseOrderId, _errorStatus.OrderStatusId);

                            continue;
                        }
                    }
                }
                return;

            }

            catch (Exception ex)
            {
                AddError(VENDOR_NAME + ": An error occured while ProcessFile. Error: " + ex.Message);
                TaskStatus = TaskStatusEnum.CompletedWithErrors;
                return;
            }
            finally
            {
                // Any error added during the run, here or in CreateAndFTPTransferFile, sends the
                // HTML error list twice: once through Email.SendErrorEmail and once through
                // EmailRepository.SendEmail under the 'VendorError' type.
                if (TaskErrors.Any())
                {
                    Email.SendErrorEmail(General.ProcessorName, TaskName, ErrorsAsHtml());
                    using (EmailRepository emailRepo = new EmailRepository())
                    {
                        emailRepo.SendEmail("VendorError", General.ProcessorEmailAddress, "vendor-alerts@mail.example", null, "Essendant Order Submit Error", ErrorsAsHtml(), General.ProcessorUserId);
                    }
                    // A status already set by an earlier step, such as CompletedWithErrors, is
                    // kept; only the Unkown starting value is replaced.
                    if (TaskStatus == TaskStatusEnum.Unkown)
                    {
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                    }
                }
                else if (TaskStatus == TaskStatusEnum.Unkown)
                {
                    TaskStatus = TaskStatusEnum.Completed;
                }

                // The run date is recorded for every outcome except Failed, a status that nothing
                // in this class sets.
                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    TaskLastRunDate = _currentTaskRunDate;
                }
            }

        }

        /// <summary>
        /// Writes the order's RequestXml to a timestamped file, uploads it with WinSCP and archives
        /// it after a good upload; it returns true only when the upload succeeded. Each failure
        /// branch logs an error, marks the task CompletedWithErrors and sets the order's lines to
        /// the error status, while a caught exception is only logged. The flag is set before
        /// ArchiveFile, so an exception while archiving is logged but the method still returns
        /// true, and the caller moves the order to the confirmation status.
        /// </summary>
        public bool CreateAndFTPTransferFile(VendorPurchaseOrder po)
        {
            bool fileTransferted = false;
            try
            {
                // The timestamp goes down to milliseconds and is taken fresh for each order rather
                // than from ExportDate.
                string exportFileName = string.Format("ProcessPO_{0:yyyyMMddHHmmssfff}", DateTime.Now) + ".xml";//Out put: ProcessPO_20181104025627312.xml

                // A null RequestXml skips file creation entirely, and the order goes straight to
                // the error status.
                if (po.RequestXml != null)
                {
                    if (_fileExport.CreateFile(po.RequestXml, exportFileName))
                    {
                        if (_fileExport.WriteFileToWinSCP(exportFileName))
                        {
                            fileTransferted = true;
                            // Archiving follows only a confirmed upload, so a failed upload leaves
                            // the file unarchived.
                            _fileExport.ArchiveFile(exportFileName);
                        }
                        else
                        {
                            AddError(VENDOR_NAME + ": An error occured in CreateAndFTPFile. Failure in WriteFileToFtpServer. Error " + _fileExport.WriteFileToFtpServerError + " for PO:" + po.PurchaseOrderNo);
                            TaskStatus = TaskStatusEnum.CompletedWithErrors;

                            _manualOrder.UpdateVendorOrderLineStatus(po.VendorPurchaseOrderId, _errorStatus.OrderStatusId);

                            //change po Status to vendor Error

                        }
                    }
                    else
                    {
                        AddError(VENDOR_NAME + ": An error occured in CreateAndFTPFile. Unable to CreateFile from FileExport File target" + _fileExport.ExportFilePathAndName + " for PO:" + po.PurchaseOrderNo);
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;


                        _manualOrder.UpdateVendorOrderLineStatus(po.VendorPurchaseOrderId, _errorStatus.OrderStatusId);

                        //change po Status to vendor Error
                    }

                }
                else
                {
                    AddError(VENDOR_NAME + ": No XML String was parsed for this order. Error " + _fileExport.WriteFileToFtpServerError + " for PO:" + po.PurchaseOrderNo);
                    TaskStatus = TaskStatusEnum.CompletedWithErrors;

                    _manualOrder.UpdateVendorOrderLineStatus(po.VendorPurchaseOrderId, _errorStatus.OrderStatusId);
                }
            }
            catch (Exception ex)
            {
                // The status is not changed here; the false return makes ProcessFiles set the
                // error status instead.
                AddError(VENDOR_NAME + ": An error occured while CreateAndFTPFile. Error: " + ex.Message + ". InnerException: " + (ex.InnerException != null ? ex.InnerException.ToString() : ""));
                TaskStatus = TaskStatusEnum.CompletedWithErrors;

            }
            return fileTransferted;
        }
    }
}

/*
 * Submits pending purchase orders for one vendor as text files sent over FTP, then advances their
 * status. Each run, DoWork builds the shared FileExport on first use and checks whether the vendor
 * is available. Only when it is available does it call ProcessFiles. ProcessFiles loads orders in
 * the submission status and sends each stored request through CreateAndFTPFile, which creates,
 * uploads and archives the file. Each order sent this way is marked with the confirmation status.
 * Afterwards, orders in either status are passed to SwitchStatusOnStragglers with the error status
 * as target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calvino.EnterpriseLibrary;
using System.IO;
using VaultDataLayer.Models;
using System.Data;
using VaultDataLayer.Repositories;
using VaultDbModel;
using Calvino.OrderLibrary;
using SyteFen.BLL;
using Email = Calvino.EnterpriseLibrary.Email;
using OrderRepository = VaultDataLayer.Models.OrderRepository;

namespace SyteFen
{
    class AcdToysOrderPlacement : BaseWorker
    {
        private const string VENDOR_NAME = "ACDDISTRIBUTION";
        private const string CURRENT_STATUS = "AWAITING VENDOR SUBMISSION";
        const string TARGET_STATUS = "AWAITING VENDOR CONFIRMATION";
        const string ERROR_STATUS = "VENDOR ISSUE";

        /// <summary>
        /// Shared helper built for the fixed vendor name; it maps vendor status text to internal
        /// statuses, updates line statuses and handles stragglers.
        /// </summary>
        ManulOrderPlacement _manualOrder = new ManulOrderPlacement(VENDOR_NAME);

        OrderStatus _targetStatus;
        OrderStatus _errorStatus;

        DateTime _currentTaskRunDate;
        FileExport _fileExport;

        public AcdToysOrderPlacement()
        {
             // Both statuses are resolved once, at construction, and reused on every run; DoWork
             // and ProcessFiles read only their OrderStatusId.
             _targetStatus = _manualOrder.GetInternalStatusFromVendorStatus(TARGET_STATUS);
             _errorStatus = _manualOrder.GetInternalStatusFromVendorStatus(ERROR_STATUS);
        }

        public override void DoWork()
        {
            _currentTaskRunDate = DateTime.Now;

            // The FileExport is created, configured from task parameters and given its directories
            // only on the first run; later runs reuse it and only reset ExportDate below.
            if (_fileExport == null)
            {
                _fileExport = new SyteFen.BLL.FileExport(UseLocalFiles, TaskIsFtp);
                _fileExport.LoadEmptyValuesFromParameters(TaskParams);
                _fileExport.CreateTargetDirectories();
            }

            _fileExport.ExportDate = DateTime.Now;

            bool availableSystemResult = true;
            string reason = null;

            using (VendorRepository vr = new VendorRepository())
            {
                // Availability is judged at the current time; when false, reason carries the text
                // that is reported instead of processing.
                availableSystemResult = vr.VendorIsAvailable(TaskVendorId, DateTime.Now, out reason);
            }

            if (availableSystemResult)
            {
                ProcessFiles();
                // Runs after ProcessFiles, so orders just submitted have already left the
                // submission status; each status gets its own numeric argument, 60 and 240, and
                // both route to the error status.
                _manualOrder.SwitchStatusOnStragglers(CURRENT_STATUS, _errorStatus.OrderStatusId, 60);
                _manualOrder.SwitchStatusOnStragglers(TARGET_STATUS, _errorStatus.OrderStatusId, 240);
            }
            else
            {
                ReportStatus(0, String.Format("System not available: {0}", reason));
            }

            return;
        }


        public void ProcessFiles()
        {
            try
            {
                List<VaultDbModel.VendorPurchaseOrder> vendorPurchOrders = null;
                try
                {
                    // The status query covers every vendor; the filter uppercases the vendor name,
                    // so any casing of the constant matches.
                    using (OrderRepository orderRepo = new OrderRepository())
                    {
                        // ACD only
                        vendorPurchOrders = orderRepo.GetVendorPurchaseOrderByStatus(CURRENT_STATUS).Where(p => p.Vendor.Name.ToUpper() == VENDOR_NAME).ToList();
                    }

                }
                catch (Exception ex)
                {
                    // A failed lookup leaves the list null, so the loop is skipped but the finally
                    // block still mails errors and settles the status.
                    ReportStatus(0, "ACDDISTRIBUTION: An error occured while retrieving POs by Status AWAITING VENDOR SUBMISSION. Error: " + ex.Message + " InnerException: " + (ex.InnerException != null ? ex.InnerException.ToString() : ""));
                    TaskStatus = TaskStatusEnum.CompletedWithErrors;

                }
                if (vendorPurchOrders != null)
                {
                    foreach (VaultDbModel.VendorPurchaseOrder vpo in vendorPurchOrders)
                    {
                        // Orders without a stored request have nothing to send and stay in the
                        // submission status.
                        if (vpo.RequestXml != null)
                        {
                            ReportStatus(25, "Order Id #:" + vpo.OrderId.ToString());
                            if (CreateAndFTPFile(vpo))
                            {
                                // Status and last file date change only after a successful upload,
                                // so a failed order stays in the submission status for the next
                                // run or the straggler check.
                                _manualOrder.UpdateVendorOrderLineStatus(vpo.VendorPurchaseOrderId, _targetStatus.OrderStatusId);

                                TaskLastRunFileDate = _fileExport.ExportDate;
                            }

                        }
                    }
                }
       
            }
            catch (Exception ex)
            {
                AddError("ACDDISTRIBUTION: An error occured while ProcessFile. Error: " + ex.Message + "<br />BaseException: " + ex.GetBaseException().ToString());
                TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }
            finally
            {
                // All errors collected across orders are mailed once; an Unknown status becomes
                // CompletedWithErrors or Completed, and the run date is kept unless the task
                // Failed.
                if (TaskErrors.Any())
                {
                    Email.SendErrorEmail(General.ProcessorName, TaskName, ErrorsAsHtml());
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
                else
                {
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.Completed;
                }
                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    TaskLastRunDate = _currentTaskRunDate;
                }
            }
        }

        public bool CreateAndFTPFile( VaultDbModel.VendorPurchaseOrder po)
        {
            bool result = false;
            try
            {
               // Name is the PO number plus the request timestamp, or the current time when none
               // is stored, e.g. PO 123 gives 123_yyyyMMdd_HHmmss.txt with that time filled in.
               string fileName = string.Format("{0}_{1:yyyyMMdd_HHmmss}.txt", po.PurchaseOrderNo, po.RequestXmlDate.HasValue ? po.RequestXmlDate.Value : DateTime.Now);
               // The override is set on the shared FileExport before each file, so it always holds
               // the current order's name.
               _fileExport.FtpFileNameOverride = fileName;

                if (_fileExport.CreateFile(po.RequestXml, fileName))
                {
                    // Archiving happens only after the upload succeeds; any failure leaves result
                    // false, so the caller does not advance the order.
                    if (_fileExport.WriteFileToFtpServer(fileName))
                    {
                        _fileExport.ArchiveFile(fileName);
                        result = true;
                    }
                    else
                    {
                        AddError("ACDDISTRIBUTION: An error occured in CreateAndFTPFile. Failure in WriteFileToFtpServer. Error " + _fileExport.WriteFileToFtpServerError  + " for PO:" + po.PurchaseOrderNo);
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                    }
                }
                else
                {
                    AddError("ACDDISTRIBUTION: An error occured in CreateAndFTPFile. Unable to CreateFile from FileExport File target" + _fileExport.ExportFilePathAndName  + " for PO:" + po.PurchaseOrderNo);
                    TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
            }
            catch (Exception ex)
            {
                AddError("ACDDISTRIBUTION: An error occured while CreateAndFTPFile. Error: " + ex.Message);
                TaskStatus = TaskStatusEnum.CompletedWithErrors;
              
            }

            return result;
        }



    }
}

/*
 * Submits vendor purchase orders as files. Each PO awaiting submission for this vendor has its
 * stored RequestXml written to a dated file, uploaded over FTP and archived, after which its lines
 * move to the awaiting-confirmation status. The constructor translates the status names to
 * internal OrderStatus records through ManulOrderPlacement. DoWork creates the FileExport on its
 * first run and reuses it on later runs. Vendor availability is checked before any submission, and
 * afterwards orders left in either status past limits of 60 and 120 are moved to the vendor-issue
 * status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VaultDataLayer.Models;
using VaultDbModel;
using SyteFen.BLL;
using Calvino.EnterpriseLibrary;
using Email = Calvino.EnterpriseLibrary.Email;

namespace SyteFen
{
    class SpRichardsOrderPlacement : BaseWorker
    {
        /// <summary>
        /// Vendor-side status names: CURRENT_STATUS selects which POs are picked up, and the
        /// constructor maps the target and error names to internal statuses.
        /// </summary>
        private const string VENDOR_NAME = "SPRICHARDS";
        private const string CURRENT_STATUS = "AWAITING VENDOR SUBMISSION";
        private const string TARGET_STATUS = "AWAITING VENDOR CONFIRMATION";

        private const string ERROR_STATUS = "VENDOR ISSUE";

        private OrderStatus _targetStatus;
        private OrderStatus _errorStatus;
        private DateTime _currentTaskRunDate;
        private FileExport _fileExport;
        /// <summary>
        /// One instance per worker, keyed by VENDOR_NAME, used for status lookups, order line
        /// updates and straggler handling.
        /// </summary>
        private ManulOrderPlacement _manualOrder = new ManulOrderPlacement(VENDOR_NAME);


        public SpRichardsOrderPlacement()
        {
            _targetStatus = _manualOrder.GetInternalStatusFromVendorStatus(TARGET_STATUS);
            _errorStatus = _manualOrder.GetInternalStatusFromVendorStatus(ERROR_STATUS);
        }

        public override void DoWork()
        {
            _currentTaskRunDate = DateTime.Now;

            //--initialize FileExport class
            if (_fileExport == null)
            {
                _fileExport = new FileExport(UseLocalFiles, this.TaskIsFtp);
                _fileExport.LoadEmptyValuesFromParameters(TaskParams);
                _fileExport.CreateTargetDirectories();
            }

            _fileExport.ExportDate = DateTime.Now;
            bool processed = true;
            string statusInfoMessage = null;
            using (VaultDataLayer.Repositories.VendorRepository repo = new VaultDataLayer.Repositories.VendorRepository())
            {
                // When the vendor is unavailable, nothing is submitted and the reason is only
                // reported as status, not added as an error.
                processed = repo.VendorIsAvailable(TaskVendorId, DateTime.Now, out statusInfoMessage);
            }

            if (processed)
            {
                this.ProcessFiles();

                //log orders that are awaiting vendor submission or vendor confirmation that are more than x (in time) 
                _manualOrder.SwitchStatusOnStragglers(CURRENT_STATUS, _errorStatus.OrderStatusId, 60);
                // Running after ProcessFiles means POs submitted in this pass have already left
                // CURRENT_STATUS and are judged by the longer 120 limit.
                _manualOrder.SwitchStatusOnStragglers(TARGET_STATUS, _errorStatus.OrderStatusId, 120);
            }
            else
            {
                this.ReportStatus(0, string.Concat("System not available: ", statusInfoMessage));
            }
        }

        /// <summary>
        /// Loads POs in CURRENT_STATUS, keeps those whose vendor name upper-cases to VENDOR_NAME,
        /// and submits each one that has RequestXml; POs without it are skipped and stay in
        /// CURRENT_STATUS. Each PO's failure is caught on its own so the rest still run, and its
        /// OrderId joins a comma-separated list used in the alert email.
        /// </summary>
        public void ProcessFiles()
        {
            string orderId = "";
            string failedOrderIds = "";
            try
            {
                List<VendorPurchaseOrder> vendorPurchaseOrders = null;


                try
                {
                    using (OrderRepository orderRepo = new OrderRepository())
                    {
                        //Gathering only SPRICHARDS vendor POs (there may be some registered in other vendors as backups)
                        vendorPurchaseOrders = orderRepo.GetVendorPurchaseOrderByStatus(CURRENT_STATUS).Where(p => p.Vendor.Name.ToUpper() == VENDOR_NAME).ToList();
                    }
                }
                catch (System.Exception ex)
                {
                    // A failure to load POs is only reported as status and not added to
                    // TaskErrors, so no email is sent for it; the task is still marked
                    // CompletedWithErrors.
                    this.ReportStatus(0, "SPRICHARDS: An error occured while retrieving POs by Status AWAITING VENDOR SUBMISSION. Error: " + ex.Message + " InnerException: " + ex.InnerException);
                    TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }


                if (vendorPurchaseOrders != null)
                {
                    foreach (VendorPurchaseOrder vendor in vendorPurchaseOrders)
                    {
                        try
                        {
                            if (vendor.RequestXml != null)
                            {
                                orderId = vendor.OrderId.ToString();
                                ReportStatus(25, "Order Id #:" + vendor.OrderId.ToString());


                                if (CreateAndFTPFile(vendor))
                                {
                                    // The status moves to TARGET_STATUS only after a successful
                                    // upload. TaskLastRunFileDate then takes the shared
                                    // ExportDate, which is the same value for every PO in one run.
                                    _manualOrder.UpdateVendorOrderLineStatus(vendor.VendorPurchaseOrderId, _targetStatus.OrderStatusId);
                                    TaskLastRunFileDate = _fileExport.ExportDate;
                                }
                                else
                                {
                                    // Ids accumulate as, for example, 101 and then 101, 205.
                                    failedOrderIds += (failedOrderIds.Length > 0 ? ", " : "") + orderId;
                                }
                            }
                        }
                        catch (System.Exception ex)
                        {
                            failedOrderIds += (failedOrderIds.Length > 0 ? ", " : "") + vendor.OrderId.ToString();
                            AddError("SPRICHARDS: An error occured while ProcessFile for PO "+vendor.PurchaseOrderNo+". Error: " + ex.Message + " InnerException: " + ex.InnerException);
                            TaskStatus = TaskStatusEnum.CompletedWithErrors;
                        }

                    }
                }
            }
            catch (System.Exception ex)
            {
                AddError("SPRICHARDS: An error occured while ProcessFile. Error: " + ex.Message + " InnerException: " + ex.InnerException);
                TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }
            finally
            {
                // Any error triggers both emails. The second one carries failedOrderIds, which is
                // empty when the errors came from outside the PO loop.
                if (TaskErrors.Any())
                {
                    Email.SendErrorEmail(General.ProcessorName, TaskName, ErrorsAsHtml());

                    using( VaultDataLayer.Repositories.EmailRepository r = new VaultDataLayer.Repositories.EmailRepository())
                    {
                        r.SendEmail("VendorError", General.ProcessorEmailAddress, "vendor.alerts@company.example", null, "SPRichards Order Submit Error", "Error for OrderId " + failedOrderIds + ": " + ErrorsAsHtml(), General.ProcessorUserId);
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
                    TaskLastRunDate = _currentTaskRunDate;
                }
            }
        }

        /// <summary>
        /// Names the file from a fixed prefix, two digits each for the run's month, day and year,
        /// and the PO number with non-digits removed; for example, PO-4512 contributes 4512.
        /// Returns true only when the file is created and uploaded. A failed upload records
        /// FileExport's upload error but leaves TaskStatus as it was.
        /// </summary>
        public bool CreateAndFTPFile(VendorPurchaseOrder po)
        {
            bool processedFile = false;

            try
            {
                string fileDateTimeStamp = "CALVINO." + String.Format("{0:MMddyy}.{1}", _currentTaskRunDate, StringUtil.ToDigitsOnly(po.PurchaseOrderNo.ToString()));

                if (_fileExport.CreateFile(po.RequestXml, fileDateTimeStamp))
                {
                    if (_fileExport.WriteFileToFtpServer(fileDateTimeStamp))
                    {
                        _fileExport.ArchiveFile(fileDateTimeStamp);
                        processedFile = true;
                    }
                    else
                    {
                        AddError("SPRICHARDS: An error occured in CreateAndFTPFile. Failure in WriteFileToFtpServer. Error " + _fileExport.WriteFileToFtpServerError + " for PO:" + po.PurchaseOrderNo);
                    }
                }
                else
                {
                    AddError("SPRICHARDS: An error occured in CreateAndFTPFile. Unable to CreateFile from FileExport File target" + _fileExport.ExportFilePathAndName + " for PO:" + po.PurchaseOrderNo);
                    TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
            }
            catch (Exception ex)
            {
                AddError("SPRICHARDS: An error occured while CreateAndFTPFile. Error: " + ex.Message);
                TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }

            return processedFile;
        }


    }
}

/*
 * Sends this vendor's pending purchase orders by writing each order's stored request payload to a
 * named file, uploading it, archiving it, and then moving the order lines on to the
 * awaiting-confirmation status. DoWork gates each run on the minute of the hour and on vendor
 * availability. It builds the shared FileExport once and then calls ProcessFiles, which loads
 * orders in the submission status and hands each one to CreateAndFTPFile. Failures are recorded
 * through AddError and TaskStatus instead of being thrown, and the finally block in ProcessFiles
 * emails them and settles the final status. After processing, orders left too long in either
 * vendor status are switched to the error status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Net.Mail;
using VaultDataLayer.Models;
using VaultDataLayer.Repositories;
using Email = Calvino.EnterpriseLibrary.Email;
using OrderRepository = VaultDataLayer.Models.OrderRepository;

namespace SyteFen
{
    class NotionsMarketingOrderSubmit : SyteFen.BLL.BaseWorker
    {
        #region Variables

        private const string VENDOR_NAME = "NOTIONSMARKETING";
        private const string CURRENT_STATUS = "AWAITING VENDOR SUBMISSION";
        private const string TARGET_STATUS = "AWAITING VENDOR CONFIRMATION";
        private const string ERROR_STATUS = "VENDOR ISSUE";
        /// <summary>
        /// Tied to this vendor's name; it resolves status names and updates order line statuses for
        /// the whole worker.
        /// </summary>
        private ManulOrderPlacement _manualOrder = new ManulOrderPlacement(VENDOR_NAME);
        /// <summary>
        /// Resolved once in the constructor and reused for every order; ProcessFiles reads its
        /// OrderStatusId after each successful upload.
        /// </summary>
        private VaultDbModel.OrderStatus _targetStatus;
        private VaultDbModel.OrderStatus _errorStatus;
        /// <summary>
        /// Captured when processing starts and copied into TaskLastRunDate at the end of
        /// ProcessFiles unless the task ended as Failed.
        /// </summary>
        private DateTime _currentTaskRunDate;
        /// <summary>
        /// Created on the first run that passes the gates and reused by later runs on this
        /// instance; only ExportDate is refreshed each time.
        /// </summary>
        private SyteFen.BLL.FileExport _fileExport;

        #endregion

        public NotionsMarketingOrderSubmit()
        {
            _targetStatus = _manualOrder.GetInternalStatusFromVendorStatus(TARGET_STATUS);
            _errorStatus = _manualOrder.GetInternalStatusFromVendorStatus(ERROR_STATUS);
        }

        public override void DoWork()
        {
            int minutesAfterHour = DateTime.Now.Minute;
            
            // SETUP
            bool skipExecution = false;
            // Bounds are inclusive, and && binds tighter than ||. A run at minute 15 or minute 40
            // is skipped, while a run at minute 21 or 39 goes ahead.
            if (minutesAfterHour >= 10 && minutesAfterHour <= 20 || minutesAfterHour >= 40 && minutesAfterHour <= 50)
            {
                ReportStatus(0, "Between 10-20 and 40-50 past the hour we won't send files to avoid vendor reading them before send is complete.");
                skipExecution = true;
            }

            // PROCESSING...
            if (!skipExecution)
            {
                _currentTaskRunDate = DateTime.Now;

                if (_fileExport == null)
                {
                    _fileExport = new SyteFen.BLL.FileExport(UseLocalFiles, this.TaskIsFtp);
                    _fileExport.LoadEmptyValuesFromParameters(this.TaskParams);
                    _fileExport.CreateTargetDirectories();
                }
                // ProcessFiles copies this into TaskLastRunFileDate, but only after at least one
                // order has been exported.
                _fileExport.ExportDate = DateTime.Now;

                bool vendorAvailable = true;
                string nextAvailableExecutionTime = null;
                using (VendorRepository repo = new VendorRepository())
                {
                    // When the vendor is unavailable, the out parameter holds the text reported
                    // below, and nothing is sent or switched on this run.
                    vendorAvailable = repo.VendorIsAvailable(TaskVendorId, DateTime.Now, out nextAvailableExecutionTime);
                }
                
                if (vendorAvailable)
                {
                    // Call our own routine to craft our on "POXML" and FTP it to the vendor order entry system
                    ProcessFiles();

                    // Runs after the sends so that orders just moved to the target status are not
                    // swept up. The thresholds 60 and 2880 are interpreted by
                    // SwitchStatusOnStragglers.
                    _manualOrder.SwitchStatusOnStragglers(CURRENT_STATUS, _errorStatus.OrderStatusId, 60);
                    _manualOrder.SwitchStatusOnStragglers(TARGET_STATUS, _errorStatus.OrderStatusId, 2880);
                }
                else
                {
                    ReportStatus(0, "System not available: " + nextAvailableExecutionTime);
                }
            }
        }

        public void ProcessFiles()
        {
            try
            {
                // We are going to create a vendor PO with our own format, because the format provided by vendor seems
                // to be a moving target and they just let us dump anything into their FTP.  We will do better to just manage
                // our own outgoing "PO" format - which is the same for all vendors

                List<VaultDbModel.VendorPurchaseOrder> newVendorPos = null;
                using (OrderRepository orderRepository = new OrderRepository())
                {
                    // The stored vendor name is upper-cased, so the match ignores case. ToList
                    // runs inside the using, so the query and the Vendor reads happen while the
                    // repository is still open.
                    newVendorPos = orderRepository.GetVendorPurchaseOrderByStatus(CURRENT_STATUS).Where(p => p.Vendor.Name.ToUpper() == VENDOR_NAME).ToList();
                }

                foreach (VaultDbModel.VendorPurchaseOrder po in newVendorPos)
                {
                    // Orders with no request payload are passed over and stay in the submission
                    // status.
                    if (po.RequestXml != null)
                    {
                        ReportStatus(25, "Order Id #:" + po.OrderId.ToString());
                        if (CreateAndFTPFile(po))
                        {
                            // Status advances only when the upload succeeded; a failed order keeps
                            // its status and is tried again on the next run.
                            _manualOrder.UpdateVendorOrderLineStatus(po.VendorPurchaseOrderId, _targetStatus.OrderStatusId);

                            // Set our Export Date only if we successfully exported something.
                            TaskLastRunFileDate = _fileExport.ExportDate;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddError("NOTIONSMARKETING: An error occured while ProcessFile. Error: " + ex.Message + "<br />BaseException: " + ex.GetBaseException().ToString());
                this.TaskStatus = SyteFen.BLL.TaskStatusEnum.CompletedWithErrors;
            }
            finally
            {
                // If errors were collected, they are emailed and an undecided status becomes
                // CompletedWithErrors. If there were none, an undecided status becomes Completed.
                // A status already set elsewhere, such as CompletedWithErrors, is left alone.
                if (this.TaskErrors.Any())
                {
                    Calvino.EnterpriseLibrary.Email.SendErrorEmail(SyteFen.BLL.General.ProcessorName, this.TaskName, this.ErrorsAsHtml());

                    if (this.TaskStatus == SyteFen.BLL.TaskStatusEnum.Unkown)
                    {
                        this.TaskStatus = SyteFen.BLL.TaskStatusEnum.CompletedWithErrors;
                    }
                }
                else if (this.TaskStatus == SyteFen.BLL.TaskStatusEnum.Unkown)
                {
                    this.TaskStatus = SyteFen.BLL.TaskStatusEnum.Completed;
                }

                if (this.TaskStatus != SyteFen.BLL.TaskStatusEnum.Failed)
                {
                    this.TaskLastRunDate = _currentTaskRunDate;
                }
            }
        }

        /// <summary>
        /// Returns true only when the file was created, uploaded and archived. Any failure adds an
        /// error, marks the task CompletedWithErrors and returns false, so the caller leaves the
        /// order's status unchanged.
        /// </summary>
        public bool CreateAndFTPFile(VaultDbModel.VendorPurchaseOrder po)
        {
            bool success = false;

            try
            {
                VaultDbModel.VendorAccount vendorAccount = null;

                // Uses the order's own account when it has one, otherwise the first account found
                // for its vendor. If no account is found, the AccountNo read below throws, and the
                // catch records that as an error.
                if (po.VendorAccountId.HasValue)
                {
                    using (VendorAccountRepository repo = new VendorAccountRepository())
                    {
                        vendorAccount = repo.FindById(po.VendorAccountId.Value);
                    }
                }
                else
                {
                    using (VendorAccountRepository repo = new VendorAccountRepository())
                    {
                        vendorAccount = repo.All.Where(v => v.VendorId == po.VendorId).FirstOrDefault();
                    }
                }

                // Prepare file name - AccountNo_PurchaseOrderNo_yyyyMMdd_HHmmss.txt
                string fileNameTemplate = String.Format("{0}_{1}_{2:yyyyMMdd_HHmmss}.txt",
                    vendorAccount.AccountNo, po.PurchaseOrderNo, po.RequestXmlDate ?? DateTime.Now);

                // Set so the FTP upload uses the same name as the local file. When RequestXmlDate
                // is null, the name's timestamp comes from the current time.
                _fileExport.FtpFileNameOverride = fileNameTemplate;

                // Try to save the PO to a file, then open file and save it to FTP server.
                if (_fileExport.CreateFile(po.RequestXml, fileNameTemplate))
                {
                    if (_fileExport.WriteFileToFtpServer(fileNameTemplate))
                    {
                        // Archiving happens only after a successful upload, so a failed upload
                        // leaves the local file where it was created.
                        _fileExport.ArchiveFile(fileNameTemplate);
                        success = true;
                    }
                    else
                    {
                        AddError("NOTIONSMARKETING: An error occured in CreateAndFTPFile. Failure in WriteFileToFtpServer. Error " + _fileExport.WriteFileToFtpServerError + " for PO:" + po.PurchaseOrderNo);
                        this.TaskStatus = SyteFen.BLL.TaskStatusEnum.CompletedWithErrors;
                    }
                }
                else
                {
                    AddError("NOTIONSMARKETING: An error occured in CreateAndFTPFile. Unable to CreateFile from FileExport File target" + _fileExport.ExportFilePathAndName + " for PO:" + po.PurchaseOrderNo);
                    this.TaskStatus = SyteFen.BLL.TaskStatusEnum.CompletedWithErrors;
                }
            }
            catch (Exception ex)
            {
                AddError("NOTIONSMARKETING: An error occured while CreateAndFTPFile. Error: " + ex.Message);
                this.TaskStatus = SyteFen.BLL.TaskStatusEnum.CompletedWithErrors;
            }

            return success;
        }

    } // End Class
}

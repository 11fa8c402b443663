/*
 * Sends WYNIT purchase orders that are waiting for submission as XML files over FTP, then moves
 * their status forward. DoWork builds the FileExport once per instance and stamps the export date.
 * It goes on only when the vendor repository reports the vendor available; otherwise it reports
 * the reason. ProcessFiles loads the waiting orders for this vendor and passes each one that has
 * request XML to CreateAndFTPFile, which writes, uploads and archives the file. An order's lines
 * move to the confirmation status only when that succeeds. Afterwards, orders left in either
 * status past a threshold of 60 or 240 are moved to the vendor-issue status.
 */
#region  Using statements

using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using VaultDataLayer.Models;
using VaultDataLayer.Repositories;
using VaultDbModel;
using SyteFen.BLL;
using Calvino.EnterpriseLibrary;
using CalvinoVendorIntegration.BLL;
using CalvinoVendorIntegration.WynitPurchaseOrder;
using Calvino.OrderLibrary;
using Calvino.OrderLibrary.Wynit;
using Email = Calvino.EnterpriseLibrary.Email;
using OrderRepository = VaultDataLayer.Models.OrderRepository;

#endregion

namespace SyteFen
{
    internal class WynitOrderPlacement : BaseWorker
    {
        /// <summary>
        /// The filter in ProcessFiles upper-cases the vendor name before comparing, so this value
        /// must stay upper case or no order will match.
        /// </summary>
        private const string VENDOR_NAME = "WYNIT";
        private const string CURRENT_STATUS = "AWAITING VENDOR SUBMISSION";
        private const string TARGET_STATUS = "AWAITING VENDOR CONFIRMATION";
        private const string ERROR_STATUS = "VENDOR ISSUE";
        /// <summary>
        /// Resolved once in the constructor from TARGET_STATUS and ERROR_STATUS, then reused on
        /// every run for status updates and the straggler sweep.
        /// </summary>
        private OrderStatus _targetStatus;
        private OrderStatus _errorStatus;
        private DateTime _currentTaskRunDate;
        /// <summary>
        /// Field initializers run before the constructor body, so this object already exists when
        /// the constructor asks it to translate statuses.
        /// </summary>
        private ManulOrderPlacement _manualOrder = new ManulOrderPlacement(VENDOR_NAME);
        private FileExport _fileExport;

        public WynitOrderPlacement()
        {
            _targetStatus = _manualOrder.GetInternalStatusFromVendorStatus(TARGET_STATUS);
            _errorStatus = _manualOrder.GetInternalStatusFromVendorStatus(ERROR_STATUS);
        }

        public override void DoWork()
        {
            _currentTaskRunDate = DateTime.Now;
            // The export helper is created lazily and kept for later runs of the same instance, so
            // target directories are only created on the first run.
            if (_fileExport == null)
            {
                _fileExport = new FileExport(UseLocalFiles, TaskIsFtp);
                _fileExport.LoadEmptyValuesFromParameters(TaskParams);
                _fileExport.CreateTargetDirectories();
            }
            // Reset on every run because ProcessFiles copies it into TaskLastRunFileDate after
            // each successful upload.
            _fileExport.ExportDate = DateTime.Now;
            var vendorIsAvailable = true;
            string notAvailableReason = null;
            using (VendorRepository vr = new VendorRepository())
            {
                vendorIsAvailable = vr.VendorIsAvailable(TaskVendorId, DateTime.Now, out notAvailableReason);


            }
            // Processing and both straggler sweeps run only when the vendor is available.
            if (vendorIsAvailable == true)
            {
                this.ProcessFiles();
                // Runs after ProcessFiles, so orders sent in this run have already left
                // CURRENT_STATUS and only unsent ones can be swept.
                _manualOrder.SwitchStatusOnStragglers(CURRENT_STATUS, _errorStatus.OrderStatusId, 60);
                _manualOrder.SwitchStatusOnStragglers(TARGET_STATUS, _errorStatus.OrderStatusId, 240);
            }
            else
            {
                // When the vendor is unavailable, nothing is sent, no sweep runs and no run date
                // is saved.
                ReportStatus(0, "System not available: " + notAvailableReason);
            }
        }

        public void ProcessFiles()
        {
            try
            {
                List<VendorPurchaseOrder> POs = null;
                using (OrderRepository or = new OrderRepository())
                {
                    // ToList applies the vendor filter while the repository is still open, since
                    // LINQ would otherwise defer it until after disposal.
                    POs = or.GetVendorPurchaseOrderByStatus(CURRENT_STATUS).Where(p => p.Vendor.Name.ToUpper() == VENDOR_NAME).ToList();
                }
                foreach (VendorPurchaseOrder po in POs)
                {
                    try
                    {
                        // Orders without request XML are skipped and keep CURRENT_STATUS, which
                        // leaves them to the straggler sweep.
                        if (po.RequestXml != null)
                        {
                            //now we need to create the file and move it to the outgoing wynit ftp folder
                            this.ReportStatus(25, "Order Id #:" + po.OrderId.ToString());
                            if (this.CreateAndFTPFile(po) == true)
                            {
                                // Reached only after create, upload and archive all succeeded. A
                                // failed order keeps CURRENT_STATUS and is picked up again on the
                                // next run.
                                _manualOrder.UpdateVendorOrderLineStatus(po.VendorPurchaseOrderId, _targetStatus.OrderStatusId);
                                TaskLastRunFileDate = this._fileExport.ExportDate;
                            }
                        }
                    }
                    catch (Exception pex)
                    {
                        // The per-order catch records the error and lets the loop continue with
                        // the remaining orders.
                        AddError("WYNIT: An error occured while ProcessFile for PO " + po.PurchaseOrderNo + ". Error: " + pex.Message + " InnerException: " + (pex.InnerException != null ? pex.InnerException.ToString() : string.Empty));
                        this.TaskStatus = TaskStatusEnum.CompletedWithErrors;
                    }
                } 
            }
            catch (Exception ex)
            {
                AddError("WYNIT: An error occured while ProcessFile. Error: " + ex.Message + " InnerException: " + (ex.InnerException != null ? ex.InnerException.ToString() : string.Empty));
                this.TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }
            finally
            {
                // Unkown here means no step set a status. It becomes CompletedWithErrors when
                // errors were logged, otherwise Completed.
                if (this.TaskErrors.Any())
                {
                    Email.SendErrorEmail(General.ProcessorName, this.TaskName, this.ErrorsAsHtml());
                    if (this.TaskStatus == TaskStatusEnum.Unkown)
                        this.TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
                else if (this.TaskStatus == TaskStatusEnum.Unkown)
                {
                    this.TaskStatus = TaskStatusEnum.Completed;
                }

                // Nothing in this class sets Failed, so the run date advances on every finished
                // pass.
                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    TaskLastRunDate = _currentTaskRunDate;
                }
            }
        }

        public bool CreateAndFTPFile(VendorPurchaseOrder po)
        {
            bool rtnval = false;
            try
            {
                // The name is the PO number plus the request XML's timestamp in yyyyMMdd_HHmmss.
                // When that timestamp is missing, the current time is used, so a resend gets a new
                // name.
                string sFileName = string.Format("{0}_{1:yyyyMMdd_HHmmss}.xml", po.PurchaseOrderNo, (po.RequestXmlDate.HasValue ? po.RequestXmlDate.Value : DateTime.Now));
                // Set before the file is created so the FTP upload uses the same name as the local
                // file.
                this._fileExport.FtpFileNameOverride = sFileName;
                if (_fileExport.CreateFile(po.RequestXml, sFileName) == true)
                {
                    // The file is archived only after the upload succeeds, so a failed upload
                    // leaves the local file in place.
                    if (_fileExport.WriteFileToFtpServer(sFileName) == true)
                    {
                        _fileExport.ArchiveFile(sFileName);
                        rtnval = true;
                    }
                    else
                    {
                        AddError("WYNIT: An error occured in CreateAndFTPFile. Failure in WriteFileToFtpServer. Error " + _fileExport.WriteFileToFtpServerError + " for PO:" + po.PurchaseOrderNo);
                        this.TaskStatus = TaskStatusEnum.CompletedWithErrors;
                    }
                }
                else
                {
                    AddError("WYNIT: An error occured in CreateAndFTPFile. Unable to CreateFile from FileExport File target" + _fileExport.ExportFilePathAndName + " for PO:" + po.PurchaseOrderNo);
                    this.TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
            }
            catch (Exception ex)
            {
                // Any exception makes the method return false, so the order's status is left
                // unchanged.
                AddError("WYNIT: An error occured while CreateAndFTPFile. Error: " + ex.Message);
                this.TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }
            return rtnval;
        }
    }
}

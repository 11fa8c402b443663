/*
 * Submits BlueStar purchase orders that are waiting for vendor submission. Each order's stored
 * RequestXml is written to a file, sent by FTP and archived, and the order's lines are moved to
 * the confirmation-wait status. The internal target and error statuses are resolved once in the
 * constructor through ManulOrderPlacement. DoWork prepares FileExport on the first run and checks
 * vendor availability. Only when the vendor is available does it process orders and then move
 * stragglers left in either waiting status to the error status. A failure on one order is logged
 * without stopping the others, and collected errors are mailed at the end.
 */
namespace SyteFen
{
    #region Namespaces

    using System;
    using System.IO;
    using Calvino.EnterpriseLibrary;
    using VaultDataLayer.Models;
    using VaultDataLayer.Repositories;
    using SyteFen.BLL;
    using System.Linq;
    using System.Collections.Generic;
    using VaultDbModel;
    using Email = Calvino.EnterpriseLibrary.Email;
    using OrderRepository = VaultDataLayer.Models.OrderRepository;

    #endregion

    public class BlueStarProductOrderSubmit : BaseWorker
    {
        #region Private Members

        /// <summary>
        /// Vendor-side status names that ManulOrderPlacement translates into internal OrderStatus
        /// records.
        /// </summary>
        private const string VENDOR_NAME = "BLUESTAR";
        private const string CURRENT_STATUS = "AWAITING VENDOR SUBMISSION";
        private const string TARGET_STATUS = "AWAITING VENDOR CONFIRMATION";
        private const string ERROR_STATUS = "VENDOR ISSUE";

        private OrderStatus _targetStatus;
        private OrderStatus _errorStatus;

        /// <summary>
        /// Used both in the exported file names and as the value stored in TaskLastRunDate.
        /// </summary>
        private DateTime _currentTaskRunDate;

        /// <summary>
        /// Created on the first DoWork call and reused afterwards; only ExportDate is refreshed on
        /// each run.
        /// </summary>
        private FileExport _fileExport;

        private String Sender = "EVLATIA";
        private String Receiver = "BLUESTAR";
        private String MessageType = "850";

        private ManulOrderPlacement _manualOrder = new ManulOrderPlacement(VENDOR_NAME);

        #endregion

        #region Constructor

        public BlueStarProductOrderSubmit()
        {
            _targetStatus = _manualOrder.GetInternalStatusFromVendorStatus(TARGET_STATUS);
            _errorStatus = _manualOrder.GetInternalStatusFromVendorStatus(ERROR_STATUS);


        }

        #endregion

        #region methods

        /// <summary>
        /// The export setup loads empty values from the task parameters and creates the target
        /// directories, and it runs only while _fileExport is still null.
        /// </summary>
        public override void DoWork()
        {
            this._currentTaskRunDate = DateTime.Now;

            // Setup task object
            if (_fileExport == null)
            {
                _fileExport = new FileExport(UseLocalFiles, this.TaskIsFtp);
                _fileExport.LoadEmptyValuesFromParameters(TaskParams);
                _fileExport.CreateTargetDirectories();
            }

            _fileExport.ExportDate = DateTime.Now;

            bool vendorAvailable = true;
            String detailErrors = null;
            using (VendorRepository vendorRepository = new VendorRepository())
            {
                vendorAvailable = vendorRepository.VendorIsAvailable(this.TaskVendorId, DateTime.Now, out detailErrors);
            }
            if (vendorAvailable)
            {
                ProcessFiles();

                // Orders still waiting for submission or confirmation are moved to the error
                // status, with a different threshold passed for each waiting status.
                _manualOrder.SwitchStatusOnStragglers(CURRENT_STATUS, _errorStatus.OrderStatusId, 60);

                _manualOrder.SwitchStatusOnStragglers(TARGET_STATUS, _errorStatus.OrderStatusId, 780);

            }
            else
            {
                ReportStatus(0, "System not available: " + detailErrors);
            }
        }

        public void ProcessFiles()
        {

            try
            {
                List<VendorPurchaseOrder> productsForFeed = null;

                using (OrderRepository orderRepository = new OrderRepository())
                {
                    try
                    {
                        // Orders are kept only when the upper-cased vendor name equals "BLUESTAR".
                        // A failed query is reported through ReportStatus, not AddError, so it
                        // sends no email but sets CompletedWithErrors, and the null list skips the
                        // loop.
                        productsForFeed = orderRepository.GetVendorPurchaseOrderByStatus(CURRENT_STATUS).Where(p => p.Vendor.Name.ToUpper() == VENDOR_NAME).ToList();
                    }
                    catch (Exception Ex)
                    {
                        ReportStatus(0, "BLUESTAR: An error occured while retrieving POs by Status AWAITING VENDOR SUBMISSION. Error: " + Ex.Message + " InnerException: " + (Ex.InnerException != null ? Ex.InnerException.ToString() : string.Empty));
                        this.TaskStatus = TaskStatusEnum.CompletedWithErrors;
                    }

                    if (productsForFeed != null)
                    {
                        foreach (VendorPurchaseOrder po in productsForFeed)
                        {
                            try
                            {
                                ReportStatus(25, "Order Id #:" + po.OrderId.ToString());

                                // The order lines change status only when the file was both
                                // created and uploaded. TaskLastRunFileDate is set to ExportDate
                                // after each successful order.
                                if (CreateandCopyFile(po))
                                {
                                    _manualOrder.UpdateVendorOrderLineStatus(po.VendorPurchaseOrderId, _targetStatus.OrderStatusId);
                                    this.TaskLastRunFileDate = this._fileExport.ExportDate;

                                }
                            }
                            catch (Exception Ex)
                            {
                                this.AddError("BLUESTAR: An error occured while ProcessFile for PO " + po.PurchaseOrderNo + ". Error: " + Ex.Message + " InnerException: " + (Ex.InnerException != null ? Ex.InnerException.ToString() : string.Empty));
                                this.TaskStatus = TaskStatusEnum.CompletedWithErrors;
                            }

                        
                        }
                    }

                }
            }
            catch (Exception Ex)
            {
                this.AddError("BLUESTAR: An error occured while ProcessFile. Error: " + Ex.Message);
                this.TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }
            finally
            {
                // Errors are mailed as HTML, and an untouched status becomes CompletedWithErrors
                // or Completed depending on whether any were logged.
                if (this.TaskErrors.Any())
                {
                    Email.SendErrorEmail(General.ProcessorName, this.TaskName, ErrorsAsHtml());

                    if (this.TaskStatus == TaskStatusEnum.Unkown)
                    {
                        this.TaskStatus = TaskStatusEnum.CompletedWithErrors;
                    }
                }
                else
                {
                    if (this.TaskStatus == TaskStatusEnum.Unkown)
                    {
                        this.TaskStatus = TaskStatusEnum.Completed;
                    }
                }

                // TaskLastRunDate is stored only when the run did not end Failed.
                if (this.TaskStatus != TaskStatusEnum.Failed)
                {
                    this.TaskLastRunDate = _currentTaskRunDate;
                }
            }
        }

        /// <summary>
        /// The file name is "CALVINO." followed by the run date as MMddyy, the PO number passed
        /// through StringUtil.ToDigitsOnly, and the export file extension. The method returns true
        /// only when both CreateFile and WriteFileToFtpServer succeed; the result of archiving is
        /// not checked.
        /// </summary>
        public bool CreateandCopyFile(VendorPurchaseOrder po)
        {

            bool returnStatus = false;
            
            try
            {
                String fileName = String.Format("CALVINO.{0:MMddyy}.{1}", _currentTaskRunDate, StringUtil.ToDigitsOnly(po.PurchaseOrderNo)) + _fileExport.ExportFileExtension;

               if (_fileExport.CreateFile(po.RequestXml, fileName))
               {
                   if (_fileExport.WriteFileToFtpServer(fileName))
                   {
                       _fileExport.ArchiveFile(fileName);
                       returnStatus = true;
                   }
                   else
                   {
                       this.AddError("BLUESTAR: An error occured in CreateAndFTPFile. Failure in WriteFileToFtpServer. Error " + _fileExport.WriteFileToFtpServerError + " for PO:" + po.PurchaseOrderNo);
                   }
               }
               else
               {
                   this.AddError("BLUESTAR: An error occured in CreateAndFTPFile. Unable to CreateFile from FileExport File target" + _fileExport.ExportFilePathAndName + " for PO:" + po.PurchaseOrderNo);
                this.TaskStatus = TaskStatusEnum.CompletedWithErrors;
               }
            }
            catch (Exception Ex)
            {
                this.AddError("BLUESTAR: An error occured while CreateAndFTPFile. Error: " + Ex.Message);
                this.TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }

            return returnStatus;

        }

        /// <summary>
        /// Moves a file from ExportFilePath into its Archive subfolder, creating the folder when
        /// missing. The file is copied with overwrite and then the source is deleted. The method
        /// returns false on any IO failure.
        /// </summary>
        public bool ArchiveFile(String archiveFileNameAndExtension)
        {
            String tempFilePath = this._fileExport.ExportFilePath;
            String tempArchiveFilePath = tempFilePath + "Archive\\"; ;

            String tempArchiveFileNameAndExtension = archiveFileNameAndExtension.Replace(tempFilePath, tempArchiveFilePath);

            try
            {
                if (!Directory.Exists(tempArchiveFilePath))
                {
                    Directory.CreateDirectory(tempArchiveFilePath);
                }
                File.Copy(archiveFileNameAndExtension, tempArchiveFileNameAndExtension, true);
                File.Delete(archiveFileNameAndExtension);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        #endregion
    }

}

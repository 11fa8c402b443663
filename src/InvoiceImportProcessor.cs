/*
 * Builds vendor invoice records from imported vendor XML invoice rows. GetInvoicesToUpdate loads
 * the pending rows into VendorInvoices, and ProcessInvoiceIntoFileUpload creates a file upload
 * record whose total count comes from that list, so GetInvoicesToUpdate must run first.
 * ProcessInvoice takes a single row and either finds the existing Vendor-sourced invoice of the
 * same type for the PO or builds a new one. It then copies over the changed fields, links the
 * vendor order and saves the invoice. Errors are kept in memory: rows whose save failed go to
 * InvoiceErrored, and unmatched orders go to UploadErrors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using VaultDataLayer.Models;
using Calvino.EnterpriseLibrary;
using SyteFen.BLL;
using VaultDataLayer.Repositories;
using VaultDbModel;
using OrderRepository = VaultDataLayer.Models.OrderRepository;

namespace SyteFen
{
    class InvoiceImportProcessor : BaseWorker
    {

        /// <summary>
        /// Errors queued by ReportError, each tagged with the upload id and the reference number.
        /// </summary>
        private List<FileUploadError> UploadErrors = new List<FileUploadError>();
        /// <summary>
        /// Created on the first ProcessInvoice call; collects the rows whose save threw.
        /// </summary>
        private List<spGetNewVendorXmlInvoices_Result> InvoiceErrored;
        /// <summary>
        /// Set by GetInvoicesToUpdate and null until then.
        /// </summary>
        private List<spGetNewVendorXmlInvoices_Result> VendorInvoices;

        public override void DoWork()
        {
        }

        /// <summary>
        /// Returns Completed when the save succeeds and Failed when it throws; an unmatched vendor
        /// order only queues an upload error and does not change the status. The out invoice is set
        /// before the save, so the caller receives it in both cases.
        /// </summary>
        public TaskStatusEnum ProcessInvoice(spGetNewVendorXmlInvoices_Result Invoice, int FileUploadId, out VendorInvoice VendorInvoice)
        {
            TaskStatusEnum ReturnStatus = TaskStatusEnum.Unkown;
            List<VendorInvoice> Invoices = null;

            InvoiceErrored = InvoiceErrored ?? new List<spGetNewVendorXmlInvoices_Result>();

            using (AdminRepository _Repository = new AdminRepository())
            {
                Invoices = _Repository.GetVendorInvoicesByPo(Invoice.VendorId, Invoice.PurchaseOrderNo).ToList();
            }

            // SingleOrDefault throws when more than one Vendor-sourced invoice of this type exists
            // for the PO, and that exception propagates to the caller.
            VendorInvoice InvoiceToUpdate = Invoices.Where(p => p.InvoiceType == Invoice.VendorInvoiceType && p.InvoiceSource == "Vendor").SingleOrDefault();

            // New invoices get fixed create and modify users and an Open status; their Added state
            // keeps the modified block below from changing them.
            if (InvoiceToUpdate == null)
            {
                InvoiceToUpdate = new VendorInvoice();
                InvoiceToUpdate.ObjectState = VaultDbModel.ObjectState.Added;
                InvoiceToUpdate.CreateDate = System.DateTime.Now;
                InvoiceToUpdate.CreateUser = 74;
                InvoiceToUpdate.ModifyDate = System.DateTime.Now;
                InvoiceToUpdate.ModifyUser = 74;
                InvoiceToUpdate.VendorId = Invoice.VendorId;
                InvoiceToUpdate.InvoiceType = Invoice.VendorInvoiceType;
                InvoiceToUpdate.Status = "Open";
                InvoiceToUpdate.VendorInvoiceNo = Invoice.VendorOrderNo;
            }

            bool IsDirty = false;
            // IsDirty records whether any field changed; it only matters for existing invoices,
            // which are then marked Modified.
            if (string.IsNullOrWhiteSpace(InvoiceToUpdate.InvoiceSource) || InvoiceToUpdate.InvoiceSource != "Vendor")
            {
                InvoiceToUpdate.InvoiceSource = "Vendor";
                IsDirty = true;
            }
            if (string.IsNullOrWhiteSpace(InvoiceToUpdate.Status) || InvoiceToUpdate.Status != "Open")
            {
                InvoiceToUpdate.Status = "Open";
                IsDirty = true;
            }
            if (InvoiceToUpdate.VendorOrderNo != Invoice.VendorOrderNo)
            {
                InvoiceToUpdate.VendorOrderNo = Invoice.VendorOrderNo.Trim();
                IsDirty = true;
            }
            if (InvoiceToUpdate.ReferenceNo != Invoice.ReferenceNo)
            {
                InvoiceToUpdate.ReferenceNo = Invoice.ReferenceNo == null ? null : Invoice.ReferenceNo.Trim();
                IsDirty = true;
            }
            // InvoiceDate and DueDate arrive as XML date strings and are parsed with
            // XmlConvert.ToDateTime; a malformed string throws before the save.
            if (InvoiceToUpdate.InvoiceDate == null || InvoiceToUpdate.InvoiceDate != XmlConvert.ToDateTime(Invoice.InvoiceDate))
            {
                InvoiceToUpdate.InvoiceDate = XmlConvert.ToDateTime(Invoice.InvoiceDate);
                IsDirty = true;
            }
            if (InvoiceToUpdate.DueDate == null || InvoiceToUpdate.DueDate != XmlConvert.ToDateTime(Invoice.DueDate))
            {
                InvoiceToUpdate.DueDate = XmlConvert.ToDateTime(Invoice.DueDate);
                IsDirty = true;
            }
            // AmountDue is parsed with Decimal.Parse in the current culture; "1234.50" becomes
            // 1234.50 where that culture uses a dot as the decimal separator.
            if (InvoiceToUpdate.AmountDue == null || (decimal)InvoiceToUpdate.AmountDue != Decimal.Parse(Invoice.AmountDue))
            {
                InvoiceToUpdate.AmountDue = Decimal.Parse(Invoice.AmountDue);
                IsDirty = true;
            }

            if (InvoiceToUpdate.VendorOrderNo != Invoice.VendorOrderNo)
            {
                InvoiceToUpdate.VendorOrderNo = Invoice.VendorOrderNo.Trim();
                IsDirty = true;
            }

            VendorOrder PurchaseOrder = null;
            using (OrderRepository _Repository = new OrderRepository())
            {
                // Looked up by vendor and vendor order number; when a vendor order is found, its
                // id and PO number overwrite the ones on the invoice.
                PurchaseOrder = _Repository.GetVendorOrder(Invoice.VendorId, Invoice.VendorOrderNo);
            }
            if (PurchaseOrder != null)
            {
                if (InvoiceToUpdate.VendorOrderId != PurchaseOrder.VendorOrderId)
                {
                    InvoiceToUpdate.VendorOrderId = PurchaseOrder.VendorOrderId;
                    IsDirty = true;
                }

                if (InvoiceToUpdate.PurchaseOrderNo != PurchaseOrder.PurchaseOrderNo)
                {
                    InvoiceToUpdate.PurchaseOrderNo = PurchaseOrder.PurchaseOrderNo;
                    IsDirty = true;
                }
            }
            else
            {
                // Without a match the invoice is still saved; the message is queued together with
                // the invoice reference number.
                ReportError("Could not match Invoice to a Vendor Order. Please Manually enter it.", FileUploadId, InvoiceToUpdate.ReferenceNo);
            }


            // Only existing invoices that changed get the processor user and the Modified state;
            // unchanged existing invoices keep their state.
            if (IsDirty == true && InvoiceToUpdate.ObjectState != ObjectState.Added)
            {
                InvoiceToUpdate.ModifyDate = System.DateTime.Now;
                InvoiceToUpdate.ModifyUser = General.ProcessorUserId;
                InvoiceToUpdate.ObjectState = ObjectState.Modified;
            }

            VendorInvoice = InvoiceToUpdate;
            try
            {
                using (OrderRepository _Repository = new OrderRepository())
                {
                    _Repository.InsertOrUpdateVendorInvoice(InvoiceToUpdate);
                }
            }
            catch (Exception e)
            {
                // The exception is not rethrown; the row is kept in InvoiceErrored and Failed is
                // returned.
                InvoiceErrored.Add(Invoice);
                ReturnStatus = TaskStatusEnum.Failed;
            }

            if (ReturnStatus == TaskStatusEnum.Unkown)
            {
                ReturnStatus = TaskStatusEnum.Completed;
            }

            return ReturnStatus;
        }

        /// <summary>
        /// Creates one Added FileUpload whose name is a fixed prefix, LastRunDate formatted as
        /// MMddyy, and .XML. All counters start at zero except the total records. The result is
        /// Completed only when InsertOrUpdate returns an id greater than zero; null, zero or a
        /// negative id gives Failed.
        /// </summary>
        public TaskStatusEnum ProcessInvoiceIntoFileUpload(out FileUpload VendorFileUpload)
        {
            TaskStatusEnum Status = TaskStatusEnum.Unkown;
            FileUpload VendorInvoiceUpload = new FileUpload();

            string FileName = String.Format("CALVINO.InvoiceImport.{0:MMddyy}",LastRunDate) + ".XML";

            VendorInvoiceUpload.FileName = FileName;
            VendorInvoiceUpload.FileUploadTypeId = 15;
            VendorInvoiceUpload.UploadDate = LastRunDate;
            VendorInvoiceUpload.Status = "In Process";
            VendorInvoiceUpload.TotalRecords = VendorInvoices.Count();
            VendorInvoiceUpload.TotalErrors = 0;
            VendorInvoiceUpload.TotalUpdates = 0;
            VendorInvoiceUpload.TotalInserts = 0;
            VendorInvoiceUpload.CreateDate = DateTime.Now;
            VendorInvoiceUpload.CreateUser = 74;
            VendorInvoiceUpload.ModifyDate = DateTime.Now;
            VendorInvoiceUpload.ModifyUser = 74;
            VendorInvoiceUpload.ObjectState = ObjectState.Added;
            VendorFileUpload = VendorInvoiceUpload;
            int? InsertedId;

            using (var _Repository = new FileUploadRepository())
            {
                InsertedId = _Repository.InsertOrUpdate(VendorInvoiceUpload);
            }

            if (InsertedId != null)
            {
                if (InsertedId > 0)
                {
                    Status = TaskStatusEnum.Completed;
                }
                else
                {
                    Status = TaskStatusEnum.Failed;
                }
            }
            else
            {
                Status = TaskStatusEnum.Failed;
            }

            return Status;
        }

        /// <summary>
        /// Stores the rows in VendorInvoices; a null or empty result returns FailedNoNewFile
        /// instead of Completed.
        /// </summary>
        public TaskStatusEnum GetInvoicesToUpdate()
        {
            ReportStatus(0, "Retrieving Vendor Invoices that are scheduled for processing at " + DateTime.Now);
            TaskStatusEnum Status = TaskStatusEnum.Unkown;

            using (var _Repository = new VendorFeedRepository())
            {
                VendorInvoices = _Repository.GetNewVendorXmlInvoices();
            }
            if (VendorInvoices != null && VendorInvoices.Count() > 0)
            {
                Status = TaskStatusEnum.Completed;
            }
            else
            {
                Status = TaskStatusEnum.FailedNoNewFile;
            }

            return Status;
        }

        /// <summary>
        /// Only queues the error in UploadErrors and writes nothing; CreateDate takes LastRunDate,
        /// not the current time.
        /// </summary>
        public void ReportError(string Message, int FileUploadId, string ReferenceNo)
        {

            FileUploadError Error = new FileUploadError();
            Error.Error = Message;
            Error.FileUploadId = FileUploadId;
            Error.ReferenceNo = ReferenceNo;
            Error.ObjectState = ObjectState.Added;
            Error.CreateDate = LastRunDate;
            Error.CreateUser = General.ProcessorUserId;
            UploadErrors.Add(Error);
        }
    }
}

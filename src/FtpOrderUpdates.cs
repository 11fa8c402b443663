/*
 * Converts one vendor order-update file into XML and hands it to the matching response processor,
 * reporting problems to the owning worker. Process asks the injected delegate what kind of file
 * the name denotes and reads the file. It passes the text through CheckForXML, which returns it
 * unchanged when it already holds an XML declaration. Otherwise CheckForXML re-reads the file as
 * delimited rows, matches rows to stored vendor order lines and serializes a batch object chosen
 * by vendor name. The resulting string goes to ProcessASN, ProcessPOAck or ProcessInvoice, each of
 * which constructs a processing object, catches its exceptions and marks the worker's TaskStatus
 * as CompletedWithErrors on failure. The worker, vendor name and file name given to the
 * constructor are the state every step shares.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using WinSCP;
using Calvino.EnterpriseLibrary.ReadWriteCsv;
using SyteFen.BLL;
using Calvino.OrderLibrary;
using Calvino.IntegrationLibrary;
using Calvino.IntegrationLibrary.Model;
using Calvino.EnterpriseLibrary;
using VaultDataLayer.Models;
using System.Data;
using System.Reflection;
using General = SyteFen.BLL.General;

namespace SyteFen
{
    /// <summary>
    /// Each instance handles a single file. The constructor fixes the file, vendor and classifier,
    /// and Process is the only public method that does work.
    /// </summary>
    public class FtpOrderUpdates
    {
        /// <summary>
        /// Kinds of file the identification delegate can report. Unknown is the zero default and,
        /// like any other unmatched value, ends in the error branch of Process.
        /// </summary>
        public enum FileType
        {
            Unknown,
            ASN,
            POAck,
            Invoice
        }

        /// <summary>
        /// Maps the file name, not its content, to a FileType. Process calls it once per run,
        /// before anything is read from disk.
        /// </summary>
        private Func<string, FileType> _fileIdentify;
        private string _fileText;
        private string _fileName;
        /// <summary>
        /// Must equal a stored vendor Name exactly. It selects the parsing branch in CheckForXML by
        /// plain string match, is used for the vendor-id lookups and is passed to every processor.
        /// </summary>
        private string _vendorName;
        /// <summary>
        /// Collects error messages and carries TaskStatus and TaskParams. Handler failures are
        /// written here instead of being thrown, but exceptions from the file reads in Process or
        /// from CheckForXML are not caught in this class and propagate to the caller of Process.
        /// </summary>
        private BaseWorker _worker;
        /// <summary>
        /// Only stores the arguments; no file access or database lookup happens until Process runs.
        /// </summary>
        public FtpOrderUpdates(BaseWorker worker,string vendorName,string fileName, Func<string, FileType> fileIdentify)
        {
            _fileIdentify = fileIdentify;
            _fileName = fileName;
            _worker = worker;
            _vendorName = vendorName;
        }

        /// <summary>
        /// Classifies the file, normalizes it to XML and dispatches it, so only ASN, POAck and
        /// Invoice reach a handler. For example, a delegate that returns Unknown for the name means
        /// the file is never opened and a single error is logged instead.
        /// </summary>
        public void Process()
        {
            var xml = string.Empty;
            switch (_fileIdentify(_fileName))
            {
                case FileType.ASN:
                    // This text is used only for the XML test and the pass-through result. When
                    // the file is not XML, the delimited parsing in CheckForXML reopens the file
                    // by name rather than reusing this string.
                    var fileText = File.ReadAllText(_fileName);
                    xml = CheckForXML(_fileName, fileText, FileType.ASN); //Ensure file is XML
                    ProcessASN(xml);
                    break;
                case FileType.POAck:
                    fileText = File.ReadAllText(_fileName);
                    xml = CheckForXML(_fileName, fileText, FileType.POAck); //Ensure file is XML
                    ProcessPOAck(xml);
                    break;
                case FileType.Invoice:
                    fileText = File.ReadAllText(_fileName);
                    xml = CheckForXML(_fileName, fileText, FileType.Invoice); //Ensure file is XML
                    ProcessInvoice(xml);
                    break;
                default:
                    // Reached for Unknown or any value without a case. The status change here does
                    // not stop the caller; it only records the outcome on the worker.
                    _worker.AddError("Unable to identify file type for " + _fileName);
                    _worker.TaskStatus = TaskStatusEnum.CompletedWithErrors;
                    break;
            }
        }
        /// <summary>
        /// Calls the invoice processor's full constructor with the vendor, processor user id, XML
        /// and file name; construction is the only call made. Unlike the other two handlers, it
        /// reads no ResponseErrors afterwards, so only a thrown exception is reported to the
        /// worker.
        /// </summary>
        private void ProcessInvoice(string response)
        {
            ProcessVendorOrderInvoiceResponseDelayed r = new ProcessVendorOrderInvoiceResponseDelayed();
            try
            {

                r = new ProcessVendorOrderInvoiceResponseDelayed(_vendorName, General.ProcessorUserId, response, _fileName);
            }
            catch (Exception ex)
            {
                // The message is built from the declaring type and method name obtained by
                // reflection, then the file name and the exception message. The stack trace and
                // inner exceptions are not included.
                _worker.AddError(MethodBase.GetCurrentMethod().DeclaringType + "." + MethodBase.GetCurrentMethod().Name + "FileName: " + _fileName + "\n Error:\n" + ex.Message);
                _worker.TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }
        }
        /// <summary>
        /// Runs the tracking processor and then, in the finally block, copies any ResponseErrors it
        /// collected to the worker, whether or not its constructor threw.
        /// </summary>
        private void ProcessASN(string response)
        {
            // Starting from a parameterless instance keeps r non-null, so the finally block can
            // read ResponseErrors even when the full constructor throws. In that case r still
            // refers to this default instance.
            var r = new ProcessVendorOrderTrackingResponseDelayed();
            try
            {
                r = new ProcessVendorOrderTrackingResponseDelayed(_vendorName, General.ProcessorUserId, response, _fileName);
            }
            catch (Exception ex)
            {
                _worker.AddError(MethodBase.GetCurrentMethod().DeclaringType + "." + MethodBase.GetCurrentMethod().Name + "FileName: " + _fileName + "\n Error:\n" + ex.Message);
                _worker.TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }
            finally
            {
                // Null and empty lists are both skipped. LoadResponseErrorsToWorker would
                // otherwise mark the task as failed even when there are no messages to log.
                if (r.ResponseErrors != null && r.ResponseErrors.Any())
                {
                    LoadResponseErrorsToWorker("An error occured in ProcessASN\nFile:" + _fileName, r.ResponseErrors);
                }

                r = null;
            }
        }
        /// <summary>
        /// Follows the same pattern as ProcessASN. The acknowledgement processor receives no file
        /// name, so the file appears only in the messages logged here.
        /// </summary>
        private void ProcessPOAck(string response)
        {

            var r = new ProcessVendorOrderResponseDelayed();
            try
            {
                r = new ProcessVendorOrderResponseDelayed(_vendorName, General.ProcessorUserId, response);
            }
            catch (Exception ex)
            {
                _worker.AddError(MethodBase.GetCurrentMethod().DeclaringType + "." + MethodBase.GetCurrentMethod().Name + "FileName: " + _fileName + "\n Error:\n" + ex.Message);
                _worker.TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }
            finally
            {
                if (r.ResponseErrors != null && r.ResponseErrors.Any())
                {
                    LoadResponseErrorsToWorker("An error occured in ProcessPOAck\nFile: " + _fileName, r.ResponseErrors);
                }
            }
        }


        /// <summary>
        /// Returns content unchanged when it contains an XML declaration; otherwise builds XML from
        /// the delimited file named by filename, according to _vendorName. Each vendor branch skips
        /// the header row and maps columns by position into vendor-specific row objects. For ASN
        /// and acknowledgement rows it looks up the stored vendor order by PO number to fill at
        /// most one detail line per row. It then serializes the collected rows as one batch. A
        /// vendor name that matches none of the cases returns an empty string, which the caller
        /// still passes on to its handler.
        /// </summary>
        private string CheckForXML(string filename, string content, FileType type)
        {
            string ret = "";
            // A plain case-sensitive substring test, so the declaration counts wherever it appears
            // in the text, not only at the start.
            if (!content.Contains("<?xml"))
            {
                // These locals live outside the row loops, so a value set by one row stays in
                // place until a later row overwrites it. qtyorg starts as the text 0.
                string vendorSKU = "";
                string tr = "";
                string qtyorg = "0";
                string SSIvendorSKU = "";
                int vendid = 0;
                // Resolves the vendor id by exact name before branching. SingleOrDefault throws if
                // two vendors share the same name.
                using (AdminRepository adminRepo = new AdminRepository())
                {
                    VaultDbModel.Vendor vendor = adminRepo.GetVendors().Where(v => v.Name == _vendorName).SingleOrDefault();
                    vendid = vendor.VendorId;
                }
                // Branches on the exact vendor name with no default case, so any other vendor
                // leaves ret as the empty string set above.
                switch (_vendorName)
                {

                    // Comma-delimited branch. It parses ASN rows when asked for ASN and
                    // acknowledgement rows for every other type, Invoice included.
                    case "AcdDistribution":

                        // These are batch containers plus scratch lists. The detail lists are
                        // cleared after each use, so they never hold more than one entry at a
                        // time.
                        Calvino.IntegrationLibrary.AcdDistribution.ASN.Batch aoasnbatch = new Calvino.IntegrationLibrary.AcdDistribution.ASN.Batch();
                        Calvino.IntegrationLibrary.AcdDistribution.ASN.BatchASN aoasn = null;
                        Calvino.IntegrationLibrary.AcdDistribution.ASN.BatchASNShipDetail aoasnshipdetail = null;
                        List<Calvino.IntegrationLibrary.AcdDistribution.ASN.BatchASN> aolistasn = new List<Calvino.IntegrationLibrary.AcdDistribution.ASN.BatchASN>();
                        List<Calvino.IntegrationLibrary.AcdDistribution.ASN.BatchASNShipDetail> aolistasnshipdetail = new List<Calvino.IntegrationLibrary.AcdDistribution.ASN.BatchASNShipDetail>();
                        Calvino.IntegrationLibrary.AcdDistribution.POAck.Batch aopoackfile = new Calvino.IntegrationLibrary.AcdDistribution.POAck.Batch();
                        Calvino.IntegrationLibrary.AcdDistribution.POAck.BatchOrderAck aoorderack = null;
                        Calvino.IntegrationLibrary.AcdDistribution.POAck.BatchOrderAckOrderDetail aoorderdetail = null;
                        List<Calvino.IntegrationLibrary.AcdDistribution.POAck.BatchOrderAck> aolistppac = new List<Calvino.IntegrationLibrary.AcdDistribution.POAck.BatchOrderAck>();
                        List<Calvino.IntegrationLibrary.AcdDistribution.POAck.BatchOrderAckOrderDetail> aolistdetail = new List<Calvino.IntegrationLibrary.AcdDistribution.POAck.BatchOrderAckOrderDetail>();

                        var sba = new StringBuilder();
                        // The reader reopens the file by name. ReadRow refills the same CsvRow
                        // object for each line and returns false at the end of the file.
                        using (var reader = new CsvFileReader(filename))
                        {
                            int rowindex = 0;
                            CsvRow row = new CsvRow();
                            while (reader.ReadRow(row))
                            {
                                rowindex++;
                                // The first row is treated as a header and skipped whatever it
                                // contains, so a file without a header loses its first data row.
                                if (rowindex == 1)
                                { continue; }
                                if (type == FileType.ASN)
                                {
                                    // Columns are matched by position through a running index: 0
                                    // PO number, 1 order number, 2 ship date, 3 tracking number, 4
                                    // vendor SKU, 5 status text. Any further columns are ignored.
                                    int colIndex = 0;
                                    aoasn = new Calvino.IntegrationLibrary.AcdDistribution.ASN.BatchASN();
                                    foreach (string column in row)
                                    {
                                        switch (colIndex)
                                        {
                                            case 0:
                                                aoasn.PurchaseOrderNumber = column;
                                                break;
                                            case 1:
                                                // Any order number containing VP gets an SO- prefix;
                                                // for example, VP1001 becomes SO-VP1001, while other
                                                // values are kept as read.
                                                if (column.Contains("VP"))
                                                {
                                                    aoasn.OrderNumber = "SO-" + column;
                                                }
                                                else
                                                {
                                                    aoasn.OrderNumber = column;
                                                }
                                                break;
                                            case 2:
                                                // DateTime.Parse uses the current culture and throws
                                                // on text it cannot parse, which aborts the whole
                                                // conversion. A parsed value is rewritten as eight
                                                // digits in year, month, day order.
                                                DateTime sd = DateTime.Parse(column);
                                                aoasn.ShipDate = sd.ToString("yyyyMMdd");
                                                break;
                                            case 3:
                                                aoasn.TrackingNumber = column;
                                                break;
                                            case 4:
                                                vendorSKU = column;
                                                break;
                                            case 5:
                                                tr = column;
                                                break;
                                        }
                                        colIndex = colIndex + 1;
                                    }
                                    // The carrier is inferred from the tracking number's length
                                    // rather than read from a column.
                                    aoasn.Carrier = GetCarrierByTrackingNo(aoasn.TrackingNumber);
                                    VaultDbModel.VendorOrder vendorOrder = null;
                                    VaultDbModel.VendorOrderLine vendorOrderLine = null;
                                    // A repository is opened and disposed for each row, so every
                                    // line costs its own PO lookup against this vendor's id.
                                    using (OrderRepository repo = new OrderRepository())
                                    {
                                        vendorOrder = repo.GetVendorOrderByPo(vendid, aoasn.PurchaseOrderNumber);
                                        if (vendorOrder != null)
                                        {
                                            // Picks the first order line whose stored VendorSku
                                            // equals this row's SKU. If there is no order for the
                                            // PO, or no matching line, the ASN gets no ShipDetail
                                            // but is still added below.
                                            vendorOrderLine = vendorOrder.VendorOrderLines.Where(l => l.VendorSku == vendorSKU).FirstOrDefault();
                                            if (vendorOrderLine != null)
                                            {
                                                aoasnshipdetail = new Calvino.IntegrationLibrary.AcdDistribution.ASN.BatchASNShipDetail();

                                                aoasnshipdetail.CustomerPartNo = "";
                                                aoasnshipdetail.LineNumber = vendorOrderLine.VendorOrderLineNo;
                                                // The shipped quantity is the line's ordered
                                                // quantity from the database, not a value from the
                                                // file. Unit cost and manufacturer part number also
                                                // come from the stored line.
                                                aoasnshipdetail.QuantityShipped = vendorOrderLine.QtyOrdered.ToString();
                                                aoasnshipdetail.UnitCost = vendorOrderLine.UnitPrice.ToString();
                                                aoasnshipdetail.VendorPartNo = vendorOrderLine.MfgPartNo;
                                                // The shared list is filled, copied to an array and
                                                // cleared, so each ASN carries exactly one ship
                                                // detail. Two rows for the same PO therefore become
                                                // two separate ASN entries rather than one ASN with
                                                // two lines.
                                                aolistasnshipdetail.Add(aoasnshipdetail);
                                                aoasn.ShipDetail = aolistasnshipdetail.ToArray();
                                                aolistasnshipdetail.Clear();
                                            }
                                        }
                                    }

                                    // Rows whose SKU is exactly FLATRATE are dropped from the
                                    // batch, after their lookup has already run.
                                    if (vendorSKU != "FLATRATE")
                                    {
                                        aolistasn.Add(aoasn);
                                    }
                                }
                                else
                                {
                                    // Acknowledgement columns are 0 PO number, 1 order number, 3
                                    // vendor SKU, 4 quantity and 6 status text. Column 2 is not
                                    // read, and column 5 must parse as a decimal or the conversion
                                    // throws.
                                    int colIndex = 0;
                                    aoorderack = new Calvino.IntegrationLibrary.AcdDistribution.POAck.BatchOrderAck();
                                    foreach (string column in row)
                                    {
                                        switch (colIndex)
                                        {
                                            case 0:
                                                aoorderack.PONumber = column;
                                                break;
                                            case 1:
                                                if (column.Contains("VP"))
                                                {
                                                    aoorderack.OrderNumber = "SO-" + column;
                                                }
                                                else
                                                {
                                                    aoorderack.OrderNumber = column;
                                                }
                                                break;

                                            case 3:
                                                vendorSKU = column;
                                                break;
                                            case 4:
                                                qtyorg = column;
                                                break;
                                            case 5:
                                                var ab = Convert.ToDecimal(column);
                                                break;
                                            case 6:
                                                tr = column;
                                                break;
                                        }
                                        colIndex = colIndex + 1;
                                    }
                                    VaultDbModel.VendorOrder vendorOrder = null;
                                    VaultDbModel.VendorOrderLine vendorOrderLine = null;
                                    using (OrderRepository repo = new OrderRepository())
                                    {
                                        vendorOrder = repo.GetVendorOrderByPo(vendid, aoorderack.PONumber);
                                        if (vendorOrder != null)
                                        {
                                            vendorOrderLine = vendorOrder.VendorOrderLines.Where(l => l.VendorSku == vendorSKU).FirstOrDefault();
                                            if (vendorOrderLine != null)
                                            {
                                                aoorderdetail = new Calvino.IntegrationLibrary.AcdDistribution.POAck.BatchOrderAckOrderDetail();
                                                aoorderdetail.VendorPartNo = vendorSKU;
                                                aoorderdetail.LineNumber = vendorOrderLine.VendorOrderLineNo;
                                                // A status containing the success phrase accepts the
                                                // line with the quantity from the file. Any other
                                                // status, including an empty one, rejects the line
                                                // with the quantity ordered in the database.
                                                if (tr.Contains("Sales Order Inserted Successfully"))
                                                {
                                                    aoorderdetail.QuantityOrdered = qtyorg;
                                                    aoorderdetail.ItemRejected = "N";
                                                }
                                                else
                                                {
                                                    aoorderdetail.QuantityOrdered = vendorOrderLine.QtyOrdered.ToString();
                                                    aoorderdetail.ItemRejected = "Y";
                                                }
                                                aoorderdetail.UnitCost = vendorOrderLine.UnitPrice.ToString();
                                                aolistdetail.Add(aoorderdetail);
                                                aoorderack.OrderDetail = aolistdetail.ToArray();
                                                aolistdetail.Clear();
                                            }
                                        }
                                    }
                                    // Unlike ASN rows, every acknowledgement row is added, even
                                    // when its order or line was not found and it has no
                                    // OrderDetail.
                                    aolistppac.Add(aoorderack);
                                }
                            }
                        }
                        // Only the list for the requested type was filled, so just that batch is
                        // serialized.
                        if (type == FileType.ASN)
                        {
                            aoasnbatch.Items = aolistasn.ToArray();
                            ret = SerializationUtil.XmlSerialize<Calvino.IntegrationLibrary.AcdDistribution.ASN.Batch>(aoasnbatch);
                        }
                        else
                        {
                            aopoackfile.Items = aolistppac.ToArray();
                            ret = SerializationUtil.XmlSerialize<Calvino.IntegrationLibrary.AcdDistribution.POAck.Batch>(aopoackfile);
                        }

                        break;
                    // Comma-delimited branch. It parses ASN rows when asked for ASN and invoice
                    // rows for every other type.
                    case "SportsmansSupplyInc":

                        Calvino.IntegrationLibrary.SSI.ASN.Batch ssibacth = new Calvino.IntegrationLibrary.SSI.ASN.Batch();
                        Calvino.IntegrationLibrary.SSI.ASN.BatchASN ssiasnbatch = null;
                        Calvino.IntegrationLibrary.SSI.ASN.BatchASNShipDetail ssiasnshipdetail = null;
                        List<Calvino.IntegrationLibrary.SSI.ASN.BatchASN> ssilistasn = new List<Calvino.IntegrationLibrary.SSI.ASN.BatchASN>();
                        List<Calvino.IntegrationLibrary.SSI.ASN.BatchASNShipDetail> ssilistasnshipdetail = new List<Calvino.IntegrationLibrary.SSI.ASN.BatchASNShipDetail>();
                        Calvino.IntegrationLibrary.SSI.Invoices.Invoices ssiinvbatch = new Calvino.IntegrationLibrary.SSI.Invoices.Invoices();
                        Calvino.IntegrationLibrary.SSI.Invoices.InvoicesInvoice ssiinvoices = null;
                        List<Calvino.IntegrationLibrary.SSI.Invoices.InvoicesInvoice> ssilistinvoces = new List<Calvino.IntegrationLibrary.SSI.Invoices.InvoicesInvoice>();

                        // A second lookup by the same vendor name supplies the id used for this
                        // branch's order queries.
                        int ssvendorid=0;
                        using (AdminRepository adminRepo = new AdminRepository())
                        {
                            VaultDbModel.Vendor vendor = adminRepo.GetVendors()
                                .Where(v => v.Name == _vendorName)
                                .SingleOrDefault();
                            ssvendorid = vendor.VendorId;
                        }
                        var sb = new StringBuilder();
                        using (var reader = new CsvFileReader(filename))
                        {
                            int rowindex = 0;
                            CsvRow row = new CsvRow();
                            while (reader.ReadRow(row))
                            {
                                rowindex++;
                                if(rowindex==1)
                                { continue; }
                                if (type == FileType.ASN)
                                {
                                    
                                    // ASN columns are 0 ship date, 2 PO number, 3 SKU, 4 carrier
                                    // and 5 tracking number. Column 1 is not read, and this layout
                                    // has no order number.
                                    int colIndex = 0;
                                    ssiasnbatch = new Calvino.IntegrationLibrary.SSI.ASN.BatchASN();
                                    foreach (string column in row)
                                    {
                                        switch (colIndex)
                                        {
                                            case 0:
                                                DateTime sd = DateTime.Parse(column);
                                                ssiasnbatch.ShipDate = sd.ToString("yyyyMMdd");
                                                break;
                                            case 2:
                                                ssiasnbatch.PurchaseOrderNumber = column;
                                                break;
                                            case 3:
                                                SSIvendorSKU = column;
                                                break;
                                            case 4:
                                                // The carrier name is compared upper-cased, so any
                                                // casing of this one service name becomes the short
                                                // code. Other carriers pass through exactly as
                                                // written.
                                                if(column.ToUpper() == "UPS GROUND RESIDENTIAL")
                                                {
                                                    ssiasnbatch.Carrier = "UPS_GR_RES";
                                                }
                                                else
                                                {
                                                    ssiasnbatch.Carrier = column;
                                                }
                                                break;
                                            case 5:
                                                ssiasnbatch.TrackingNumber = column;
                                                break;
                                        }
                                        colIndex = colIndex + 1;
                                    }

                                    VaultDbModel.VendorOrder vendorOrder = null;
                                    VaultDbModel.VendorOrderLine vendorOrderLine = null;
                                    using (OrderRepository repo = new OrderRepository())
                                    {
                                        vendorOrder = repo.GetVendorOrderByPo(ssvendorid, ssiasnbatch.PurchaseOrderNumber);
                                        if (vendorOrder != null)
                                        {
                                            // Matches against this branch's own SKU variable,
                                            // which also persists across rows.
                                            vendorOrderLine = vendorOrder.VendorOrderLines.Where(l => l.VendorSku == SSIvendorSKU).FirstOrDefault();
                                            if (vendorOrderLine != null)
                                            {
                                                ssiasnshipdetail = new Calvino.IntegrationLibrary.SSI.ASN.BatchASNShipDetail();

                                                ssiasnshipdetail.CustomerPartNo = "";
                                                ssiasnshipdetail.LineNumber = vendorOrderLine.VendorOrderLineNo;
                                                // As in the first branch, the shipped quantity and
                                                // cost come from the stored order line, with at most
                                                // one detail per ASN.
                                                ssiasnshipdetail.QuantityShipped = vendorOrderLine.QtyOrdered.ToString();
                                                ssiasnshipdetail.UnitCost = vendorOrderLine.UnitPrice.ToString();
                                                ssiasnshipdetail.VendorPartNo = vendorOrderLine.MfgPartNo;
                                                ssilistasnshipdetail.Add(ssiasnshipdetail);
                                                ssiasnbatch.ShipDetail = ssilistasnshipdetail.ToArray();
                                                ssilistasnshipdetail.Clear();
                                            }
                                        }
                                    }
                                    // Every ASN row is kept here; this branch has no FLATRATE
                                    // filter.
                                    ssilistasn.Add(ssiasnbatch);
                                }
                                else
                                {
                                    // Invoice columns 0 through 11 map one-to-one onto invoice
                                    // fields. The amount columns go through Convert.ToDecimal,
                                    // which uses the current culture and throws on text that is
                                    // not a number.
                                    int colIndex = 0;
                                    ssiinvoices = new Calvino.IntegrationLibrary.SSI.Invoices.InvoicesInvoice();
                                    foreach (string column in row)
                                    {
                                        switch (colIndex)
                                        {
                                            case 0:
                                                ssiinvoices.InvoiceNumber = column;
                                                break;
                                            case 1:
                                                ssiinvoices.OrderNumber = column;
                                                break;
                                            case 2:
                                                ssiinvoices.SSIOrderNumber = column;
                                                break;
                                            case 3:
                                                ssiinvoices.GrossAmount = Convert.ToDecimal(column);
                                                break;
                                            case 4:
                                                ssiinvoices.ShippingAmount = Convert.ToDecimal(column);
                                                break;
                                            case 5:
                                                ssiinvoices.TotalAmount = Convert.ToDecimal(column);
                                                break;
                                            case 6:
                                                ssiinvoices.ProductID = column;
                                                break;
                                            case 7:
                                                ssiinvoices.DisplayName = column;
                                                break;
                                            case 8:
                                                // The quantity is parsed as a double and floored
                                                // before the integer conversion; for example, 3.7
                                                // becomes 3, so a fractional quantity never rounds
                                                // up.
                                                var sss = Math.Floor(Convert.ToDouble(column));
                                                ssiinvoices.Qty = Convert.ToInt32(sss);
                                                break;
                                            case 9:
                                                ssiinvoices.UnitCost = Convert.ToDecimal(column);
                                                break;
                                            case 10:
                                                ssiinvoices.ExtAmount = Convert.ToDecimal(column);
                                                break;
                                            case 11:
                                                ssiinvoices.CustNo = column;
                                                break;
                                        }
                                        colIndex = colIndex + 1;
                                    }
                                    // Invoice rows need no database lookup, and all of them are
                                    // kept.
                                    ssilistinvoces.Add(ssiinvoices);
                                }
                            }
                        }
                        if (type == FileType.ASN)
                        {
                            ssibacth.Items = ssilistasn.ToArray();
                            ret = SerializationUtil.XmlSerialize<Calvino.IntegrationLibrary.SSI.ASN.Batch>(ssibacth);
                        }
                        else
                        {
                            ssiinvbatch.Invoice = ssilistinvoces.ToArray();
                            ret = SerializationUtil.XmlSerialize<Calvino.IntegrationLibrary.SSI.Invoices.Invoices>(ssiinvbatch);
                        }
                        break;
                    // Tab-delimited branch that handles all three types. ASN, acknowledgement and
                    // invoice rows each have their own column layout.
                    case "NotionsMarketing":
                        Calvino.IntegrationLibrary.NotionsMarketing.ASN.Batch asnbatch = new Calvino.IntegrationLibrary.NotionsMarketing.ASN.Batch();
                        Calvino.IntegrationLibrary.NotionsMarketing.ASN.BatchASN nasnbatch = null;
                        Calvino.IntegrationLibrary.NotionsMarketing.ASN.BatchASNShipDetail nasnshipdetail = null;
                        List<Calvino.IntegrationLibrary.NotionsMarketing.ASN.BatchASN> listasn = new List<Calvino.IntegrationLibrary.NotionsMarketing.ASN.BatchASN>();
                        List<Calvino.IntegrationLibrary.NotionsMarketing.ASN.BatchASNShipDetail> listasnshipdetail = new List<Calvino.IntegrationLibrary.NotionsMarketing.ASN.BatchASNShipDetail>();
                        Calvino.IntegrationLibrary.NotionsMarketing.Invoices.Invoices invbatch = new Calvino.IntegrationLibrary.NotionsMarketing.Invoices.Invoices();
                        Calvino.IntegrationLibrary.NotionsMarketing.Invoices.InvoicesInvoice invoices = null;
                        List<Calvino.IntegrationLibrary.NotionsMarketing.Invoices.InvoicesInvoice> listinvoces = new List<Calvino.IntegrationLibrary.NotionsMarketing.Invoices.InvoicesInvoice>();
                        Calvino.IntegrationLibrary.NotionsMarketing.POAck.Batch npoackfile = new Calvino.IntegrationLibrary.NotionsMarketing.POAck.Batch();
                        Calvino.IntegrationLibrary.NotionsMarketing.POAck.BatchOrderAck noorderack = null;
                        Calvino.IntegrationLibrary.NotionsMarketing.POAck.BatchOrderAckOrderDetail noorderdetail = null;
                        List<Calvino.IntegrationLibrary.NotionsMarketing.POAck.BatchOrderAck> listppac = new List<Calvino.IntegrationLibrary.NotionsMarketing.POAck.BatchOrderAck>();
                        List<Calvino.IntegrationLibrary.NotionsMarketing.POAck.BatchOrderAckOrderDetail> listdetail = new List<Calvino.IntegrationLibrary.NotionsMarketing.POAck.BatchOrderAckOrderDetail>();

                            // Row values for this branch only. Like the outer locals, they persist
                            // across rows until they are overwritten.
                            string NotionsMarketingvendorSKU = "";
                        string quantitych = "";
                        string quantityaccepted = "";
                        string orderchng = "";
                        // The order fee comes from the worker's task parameter keyed OrderFee and
                        // is copied onto every ASN and acknowledgement built below.
                        string orderfee = (_worker.TaskParams.FirstOrDefault(p => p.Key.Equals("OrderFee")).Value);
                        char tabchar = '\t';

                        // Resolved by the same exact-name lookup as vendid. The ASN lookups below
                        // use this id, while the acknowledgement lookups use vendid.
                        int nmvendid;
                        using (AdminRepository adminRepo = new AdminRepository())
                        {
                            VaultDbModel.Vendor vendor = adminRepo.GetVendors().Where(v => v.Name == _vendorName).SingleOrDefault();
                            nmvendid = vendor.VendorId;
                        }

                        var sbh = new StringBuilder();
                        using (var reader = new CsvFileReader(filename))
                        {
                            int rowindex = 0;
                            CsvRow row = new CsvRow();
                            // This overload splits each line on the tab character instead of the
                            // reader's default delimiter.
                            while (reader.ReadRow(row, tabchar))
                            {
                                rowindex++;
                                if (rowindex == 1)
                                { continue; }
                                if (type == FileType.ASN)
                                {
                                    // ASN columns are 0 PO, 1 order number, 2 ship-to name, 3 ship
                                    // date kept as raw text, 4 carrier, 5 and 6 SKU, 7 changed
                                    // quantity, 8 accepted quantity, 9 tracking, 10 box and 12
                                    // freight. Column 11 is not read.
                                    int colIndex = 0;
                                    nasnbatch = new Calvino.IntegrationLibrary.NotionsMarketing.ASN.BatchASN();
                                    foreach (string column in row)
                                    {
                                        switch (colIndex)
                                        {
                                            case 0:
                                                nasnbatch.PurchaseOrderNumber = column;
                                                break;
                                            case 1:
                                                nasnbatch.OrderNumber = column;
                                                break;
                                            case 2:
                                                nasnbatch.ShipToName = column;
                                                break;
                                            case 3:
                                                nasnbatch.ShipDate = column;
                                                break;
                                            case 4:
                                                nasnbatch.Carrier = column;
                                                break;
                                            // Both columns write the same variable, so whenever a
                                            // row has seven or more columns the SKU in column 6
                                            // replaces the one in column 5.
                                            case 5:
                                            case 6:
                                                NotionsMarketingvendorSKU = column;
                                                break;
                                            case 7:
                                                quantitych = column;
                                                break;
                                            case 8:
                                                quantityaccepted = column;
                                                break;
                                            case 9:
                                                nasnbatch.TrackingNumber = column;
                                                break;
                                            case 10:
                                                nasnbatch.Box = column;
                                                break;
                                            case 12:
                                                nasnbatch.Freight = column;
                                                break;
                                        }
                                        colIndex = colIndex + 1;
                                    }
                                    nasnbatch.OrderFee = orderfee;
                                    VaultDbModel.VendorOrder vendorOrder = null;
                                    VaultDbModel.VendorOrderLine vendorOrderLine = null;
                                    using (OrderRepository repo = new OrderRepository())
                                    {
                                        vendorOrder = repo.GetVendorOrderByPo(nmvendid, nasnbatch.PurchaseOrderNumber);
                                        if (vendorOrder != null)
                                        {
                                            vendorOrderLine = vendorOrder.VendorOrderLines.Where(l => l.VendorSku == NotionsMarketingvendorSKU).FirstOrDefault();
                                            if (vendorOrderLine != null)
                                            {
                                                nasnshipdetail = new Calvino.IntegrationLibrary.NotionsMarketing.ASN.BatchASNShipDetail();
                                                nasnshipdetail.CustomerPartNo = "";
                                                nasnshipdetail.LineNumber = vendorOrderLine.VendorOrderLineNo;
                                                // Here the shipped quantity is the accepted quantity
                                                // taken from the file, not the ordered quantity from
                                                // the database.
                                                nasnshipdetail.QuantityShipped = quantityaccepted;
                                                nasnshipdetail.UnitCost = vendorOrderLine.UnitPrice.ToString();
                                                nasnshipdetail.VendorPartNo = vendorOrderLine.MfgPartNo;
                                                listasnshipdetail.Add(nasnshipdetail);
                                                nasnbatch.ShipDetail = listasnshipdetail.ToArray();
                                                listasnshipdetail.Clear();
                                            }
                                        }
                                    }
                                    listasn.Add(nasnbatch);
                                }
                                else if (type == FileType.POAck)
                                {
                                    // Acknowledgement columns are 0 PO, 1 order number, 2 change
                                    // status, 5 SKU, 6 changed quantity and 7 original quantity.
                                    int colIndex = 0;
                                    noorderack = new Calvino.IntegrationLibrary.NotionsMarketing.POAck.BatchOrderAck();
                                    foreach (string column in row)
                                    {
                                        switch (colIndex)
                                        {
                                            case 0:
                                                noorderack.PONumber = column;
                                                break;
                                            case 1:
                                                noorderack.OrderNumber = column;
                                                break;
                                            case 2:
                                                orderchng = column;
                                                break;
                                            case 5:
                                                vendorSKU = column;
                                                break;
                                            case 6:
                                                quantitych = column;
                                                break;
                                            case 7:
                                                qtyorg = column;
                                                break;
                                        }
                                        colIndex = colIndex + 1;
                                    }

                                    noorderack.OrderFee = orderfee;
                                    VaultDbModel.VendorOrder vendorOrder = null;
                                    VaultDbModel.VendorOrderLine vendorOrderLine = null;
                                    using (OrderRepository repo = new OrderRepository())
                                    {
                                        // Looks up the order with vendid from the outer lookup,
                                        // which is the same name-based id as nmvendid.
                                        vendorOrder = repo.GetVendorOrderByPo(vendid, noorderack.PONumber);
                                        // When an order is found, its nullable estimated shipping
                                        // total is copied as text, or the text 0 when it has no
                                        // value. An acknowledgement for an unknown PO keeps
                                        // ShippingCost unset.
                                        if (vendorOrder != null)
                                        {
                                            //check shipping cost
                                            noorderack.ShippingCost = vendorOrder.Order.CostEstimatedShippingTotal.HasValue ?
                                                                        vendorOrder.Order.CostEstimatedShippingTotal.Value.ToString() : "0";
                                            vendorOrderLine = vendorOrder.VendorOrderLines.Where(l => l.VendorSku == vendorSKU).FirstOrDefault();
                                            if (vendorOrderLine != null)
                                            {
                                                noorderdetail = new Calvino.IntegrationLibrary.NotionsMarketing.POAck.BatchOrderAckOrderDetail();
                                                noorderdetail.VendorPartNo = vendorSKU;
                                                noorderdetail.LineNumber = vendorOrderLine.VendorOrderLineNo;
                                                // The status is upper-cased and tested for both
                                                // spellings. Canceled text therefore rejects the
                                                // line with the changed quantity, and any other
                                                // status accepts it with the original quantity.
                                                if (orderchng.ToUpper().Contains("CANCELED") || orderchng.ToUpper().Contains("CANCELLED"))
                                                {
                                                    noorderdetail.QuantityOrdered = quantitych;
                                                    noorderdetail.ItemRejected = "Y";
                                                }
                                                else
                                                {
                                                    noorderdetail.QuantityOrdered = qtyorg;
                                                    noorderdetail.ItemRejected = "N";
                                                }
                                                noorderdetail.UnitCost = vendorOrderLine.UnitPrice.ToString();
                                                listdetail.Add(noorderdetail);
                                                noorderack.OrderDetail = listdetail.ToArray();
                                                listdetail.Clear();
                                            }
                                        }
                                    }
                                    listppac.Add(noorderack);
                                }
                                else
                                {
                                    // Rows whose first column contains the lowercase word totals
                                    // are left out, so summary lines do not become invoices.
                                    var line1 = row[0];
                                    if (!line1.Contains("totals"))
                                    {
                                        // Invoice columns are 0 invoice number, 1 ship date
                                        // reformatted to eight digits, 2 order number, 3 total, 4
                                        // gross, 5 order fee, 6 shipping, 7 the vendor's own order
                                        // number and 9 carrier code. Column 8 is not read.
                                        int colIndex = 0;
                                        invoices = new Calvino.IntegrationLibrary.NotionsMarketing.Invoices.InvoicesInvoice();
                                        foreach (string column in row)
                                        {
                                            switch (colIndex)
                                            {
                                                case 0:
                                                    invoices.InvoiceNumber = column;
                                                    break;
                                                case 1:
                                                    DateTime sd = DateTime.Parse(column);
                                                    invoices.ShipDate = sd.ToString("yyyyMMdd");
                                                    break;
                                                case 2:
                                                    invoices.OrderNumber = column;
                                                    break;
                                                case 3:
                                                    invoices.TotalAmount = Convert.ToDecimal(column);
                                                    break;
                                                case 4:
                                                    invoices.GrossAmount = Convert.ToDecimal(column);
                                                    break;
                                                case 5:
                                                    invoices.OrderFeeAmount = Convert.ToDecimal(column);
                                                    break;
                                                case 6:
                                                    invoices.ShippingAmount = Convert.ToDecimal(column);
                                                    break;
                                                case 7:
                                                    invoices.NotionsOrderNumber = column;
                                                    break;
                                                case 9:
                                                    invoices.CarrierCode = column;
                                                    break;
                                            }
                                            colIndex = colIndex + 1;
                                        }

                                        listinvoces.Add(invoices);
                                    }
                                }
                            }
                        }
                        // This choice is three-way, whereas the two comma-delimited branches
                        // serialize their non-ASN list for any other type.
                        if (type == FileType.ASN)
                        {
                            asnbatch.Items = listasn.ToArray();
                            ret = SerializationUtil.XmlSerialize<Calvino.IntegrationLibrary.NotionsMarketing.ASN.Batch>(asnbatch);
                        }
                        else if (type == FileType.POAck)
                        {
                            npoackfile.Items = listppac.ToArray();
                            ret = SerializationUtil.XmlSerialize<Calvino.IntegrationLibrary.NotionsMarketing.POAck.Batch>(npoackfile);
                        }
                        else
                        {
                            invbatch.Invoice = listinvoces.ToArray();
                            ret = SerializationUtil.XmlSerialize<Calvino.IntegrationLibrary.NotionsMarketing.Invoices.Invoices>(invbatch);
                        }
                        break;
                }
            }
            else
            {
                ret = content;
            }
            return ret;
        }

        /// <summary>
        /// Infers a carrier code from the tracking number's length alone. Numbers of 12, 18 or 22
        /// characters each map to one fixed code, and null, empty or any other length gives an
        /// empty string. For example, a 15-character number returns empty; the characters
        /// themselves are never inspected.
        /// </summary>
        private string GetCarrierByTrackingNo(string TrackingNumber)
        {
            string carrier = "";
            if (string.IsNullOrEmpty(TrackingNumber)) {
                carrier = "";
            } else { 
                switch (TrackingNumber.Length)
                {
                    case 12:
                        carrier = "FEDEX";
                        break;
                    case 18:
                        carrier = "UPS";
                        break;
                    case 22:
                        carrier = "USPS";
                        break;
                    default:
                        carrier = "";
                        break;
                }
            }

            return carrier;
        }

        /// <summary>
        /// Adds one worker error per message, built from the prefix, a separator and the message.
        /// It then marks the task CompletedWithErrors even for an empty list, which is why callers
        /// check Any first.
        /// </summary>
        private void LoadResponseErrorsToWorker(string errorPrefix, List<string> errors)
        {
            foreach (string error in errors)
            {
                _worker.AddError(errorPrefix + ". Error: " + error);
            }
            _worker.TaskStatus = TaskStatusEnum.CompletedWithErrors;
        }

    }
}

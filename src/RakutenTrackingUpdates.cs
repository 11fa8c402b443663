/*
 * Loads the Rakuten order items awaiting tracking confirmation for one sales channel. It keeps
 * only those shipped in full in a single package that have a carrier code, and writes them as
 * tab-delimited rows through a FileExport. It then uploads the file to the FTP server and archives
 * it. No file is built when nothing qualifies. The finally block emails the errors and sets the
 * status. TaskLastRunDate is set on every run, but TaskLastRunFileDate only when the run did not
 * fail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SyteFen.BLL;
using VaultDataLayer.Repositories;
using VaultDbModel;
using Calvino.EnterpriseLibrary;
using Email = Calvino.EnterpriseLibrary.Email;

namespace SyteFen
{
    /// <summary>
    /// Confirms the Rakuten orders' shipments: a tab-delimited file of the unshipped order items that their vendors
    /// shipped in full in one package (receipt-id, receipt-item-id, quantity, tracking-type, tracking-number, ship-date),
    /// uploaded to the Rakuten FTP (FtpUrl, FtpFilePath) and archived. Rakuten's next order file then reports them shipped.
    /// </summary>
    public class RakutenTrackingUpdates : BaseWorker
    {
        /// <summary>
        /// Created only when at least one item qualifies, so a run with nothing to confirm never
        /// assigns it.
        /// </summary>
        private FileExport fileExport;

        public RakutenTrackingUpdates() : base() { }

        public override void DoWork()
        {
            DateTime currentTaskRunDate = DateTime.Now;
            ReportStatus(0, "Processing " + TaskName);

            try
            {
                int salesChannelId = Convert.ToInt32(StringUtil.GetDictionaryValueByKey(TaskParams, "SalesChannelId"));
                List<spGetRakutenOrderTrackingExportData_Result> exportData;
                using (RakutenOrderRepository repository = new RakutenOrderRepository())
                {
                    exportData = repository.GetRakutenOrderTrackingExportData(salesChannelId);
                }

                List<spGetRakutenOrderTrackingExportData_Result> shipped = new List<spGetRakutenOrderTrackingExportData_Result>();
                // An item that is not ready is only reported, not treated as an error. For
                // example, Quantity 2 with QtyShipped 1 is skipped, and so is Quantity 2 shipped
                // in two packages. An item with no carrier code is an error, but the other items
                // are still exported.
                foreach (spGetRakutenOrderTrackingExportData_Result item in exportData)
                {
                    // only an item shipped in full in a single package can be confirmed with its tracking number
                    if (item.QtyShipped != item.Quantity || item.PackageCount != 1)
                        ReportStatus(0, "Receipt " + item.ReceiptId + " item " + item.ReceiptItemId + " is not shipped in full in one package yet");
                    else if (string.IsNullOrEmpty(item.MarketplaceCarrierCode))
                        AddError("No Rakuten carrier for the package of receipt " + item.ReceiptId + " item " + item.ReceiptItemId);
                    else
                        shipped.Add(item);
                }

                ReportStatus(0, shipped.Count + " Rakuten order items to confirm");
                if (shipped.Any())
                {
                    fileExport = new FileExport(TaskName, currentTaskRunDate, false, TaskParams, ".txt");
                    // Files already at the export path are archived before the new file is
                    // created.
                    ArchiveExistingFiles(fileExport.ExportFilePath, fileExport.ArchiveFilePath);
                    fileExport.CreateFile("receipt-id\treceipt-item-id\tquantity\ttracking-type\ttracking-number\tship-date");
                    foreach (spGetRakutenOrderTrackingExportData_Result item in shipped)
                    {
                        // The carrier code goes in the tracking-type column. ShipDate must have a
                        // value, because a null one throws and the catch marks the whole run
                        // Failed. A row that fails to write is recorded as an error and the loop
                        // continues, so the uploaded file lacks that row.
                        if (!fileExport.WriteRowToFile(item.ReceiptId + "\t" + item.ReceiptItemId + "\t" + item.Quantity + "\t" + item.MarketplaceCarrierCode + "\t" +
                                                       item.TrackingNo + "\t" + item.ShipDate.Value.ToString("yyyy-MM-dd"), item.ReceiptId))
                            AddError("An error occured while writing Rakuten tracking record to file for receipt " + item.ReceiptId);
                    }

                    // The name is recorded before the upload, so it is kept even when the upload
                    // fails.
                    LastFileName = fileExport.ExportFileNameAndExtension;
                    if (!fileExport.WriteFileToFtpServer())
                    {
                        AddError("Failed to Write File to Server: " + fileExport.WriteFileToFtpServerError);
                        // A failed upload marks the run Failed and skips archiving the file.
                        TaskStatus = TaskStatusEnum.Failed;
                    }
                    else if (!fileExport.ArchiveFile())
                    {
                        // A failed archive is only an error, so the run ends CompletedWithErrors.
                        AddError("Failed to archive file " + fileExport.ExportFileNameAndExtension);
                    }
                }
            }
            catch (Exception ex)
            {
                AddError("An error occured while DoWork.<br />Error: " + ex.Message);
                TaskStatus = TaskStatusEnum.Failed;
            }
            finally
            {
                if (TaskErrors.Any())
                {
                    StringBuilder body = new StringBuilder();
                    body.Append("Errors while performing " + TaskName + "<br /><ul>");
                    foreach (string error in TaskErrors)
                    {
                        body.Append("<li>" + error + "</li>");
                    }
                    body.Append("</ul>");
                    Email.SendErrorEmail(General.ProcessorName, TaskName, body.ToString());
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
                else if (TaskStatus == TaskStatusEnum.Unkown)
                {
                    TaskStatus = TaskStatusEnum.Completed;
                }

                // A failed run still updates TaskLastRunDate but not TaskLastRunFileDate.
                if (TaskStatus != TaskStatusEnum.Failed)
                    TaskLastRunFileDate = currentTaskRunDate;
                TaskLastRunDate = currentTaskRunDate;
            }
        }
    }
}

/*
 * Runs a scheduled worker that sends product listing changes for one sales channel to a 3dCart
 * store and keeps the SearchSpring and Google feed tables in step. Changes go out either as CSV
 * files, uploaded over implicit FTPS or announced by email, or as direct calls to the 3dCart web
 * service. DoWork fixes one run timestamp, reads task parameters, lets CreateListingsExportData
 * run the database preparation for the task named in TaskName, and then branches on that name.
 * Changed rows are found by comparing modify dates with TaskLastRunFileDate, which DoWork advances
 * at the end of every run whose status is not Failed. Row writers and header writers both pick
 * their column layout from the export file name, so the two must agree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Calvino.EnterpriseLibrary;
using Email = Calvino.EnterpriseLibrary.Email;
using Calvino.IntegrationLibrary.Cart3D;
using Calvino.ProductLibrary.BuyCALVINO;
using VaultDataLayer.Models;
using VaultDataLayer.Repositories;
using SyteFen.BLL;
using VaultDbModel;
using System.IO;
using Calvino.ProductLibrary;
using Newtonsoft.Json;
using Calvino.IntegrationLibrary.Cart3D.Product;
using WinSCP;
using System.Security.Cryptography.X509Certificates;
using Product = Calvino.IntegrationLibrary.Cart3D.Product.Product;
using Category = Calvino.IntegrationLibrary.Cart3D.Product.Category;
using Manufacturer = Calvino.IntegrationLibrary.Cart3D.Manufacturer.Manufacturer;
using GoogleFeedProduct = Calvino.ProductLibrary.BuyCALVINO.GoogleFeedProduct;

namespace SyteFen
{
    /// <summary>
    /// Uses members it does not declare, among them TaskName, TaskParams, TaskStatus, TaskErrors,
    /// TaskId, ReportStatus and AddError. DoWork is the entry point for a run, and TestFileUpload
    /// is a separate manual check. Methods share state through the fields below more than through
    /// return values: SetProperties must run before any query, and the HasData flags are reset in
    /// DoWork and raised by the row-writing loops.
    /// </summary>
    public class Cart3DListingUpdates : BaseWorker
    {
        /// <summary>
        /// Sales channel whose listings are read and written. SetProperties parses it from the
        /// BuyCalvinoSalesChannelId parameter. It filters the update queries and category
        /// assignment, and it finds the listing-channel row whose catalog id is stored after a
        /// 3dCart insert.
        /// </summary>
        private int SalesChannelId;
        /// <summary>
        /// Folder for generated CSV files. Names are appended to it by plain concatenation
        /// ("Archive/", "product_import.csv"), so the configured value needs a trailing separator.
        /// </summary>
        private String ExportFilePath;
        /// <summary>
        /// Destination for ArchiveExistingFiles at the start of each price/qty run; SetProperties
        /// derives it from ExportFilePath.
        /// </summary>
        private String ArchiveFilePath;

        /// <summary>
        /// One timestamp for the whole run. It is passed to every FileExport, written into Google
        /// feed and SearchSpring rows, and stored at the end as TaskLastRunDate and, unless the run
        /// failed, as TaskLastRunFileDate. Rows modified after this moment during the run therefore
        /// compare greater than the stored watermark and are picked up again on the next run.
        /// </summary>
        private DateTime CurrentTaskRunDate;
        /// <summary>
        /// Raised by a row writer once a row lands in the matching file. DoWork reads these flags
        /// to decide between RenameTempFile and DeleteTempFile.
        /// </summary>
        private bool exportProductDetailsHasData;
        private bool exportProductDetailsErrorHasData;
        /// <summary>
        /// Set by both Create3dCartListingsPriceQty overloads after each successful row write. One
        /// good row is enough, even if other rows failed.
        /// </summary>
        private bool exportPriceQtyHasData;

        public Cart3DListingUpdates() { }

        public Cart3DListingUpdates(int exportTaskId, String exportDescription, bool zeroQty)
        {
        }

        /// <summary>
        /// Manual check that uploads a fixed, previously generated price/qty file to a fixed FTPS
        /// host, outside the DoWork flow. It first copies the file to product_import.csv. File.Copy
        /// without overwrite throws if that copy already exists, and since the copy is outside the
        /// try block, the exception reaches the caller. Upload failures are caught and logged
        /// through AddError, and the copy is deleted afterwards whether or not the upload worked.
        /// </summary>
        public void TestFileUpload()
        {
            // This FileExport only receives an FtpFileNameOverride; the transfer below works from
            // the literal paths.
            FileExport exportPriceQty = new FileExport(TaskName, CurrentTaskRunDate, ExportFilePath, "BuyCalvinoPriceQtyExport_20161014_0830.csv", ".csv");

            String ftpUrl = TaskParams.GetDictionaryValueByKey("FtpUrl");
			String ftpUserId = TaskParams.GetDictionaryValueByKey("FtpUserId");
			String ftpPassword = TaskParams.GetDictionaryValueByKey("FtpPassword");
			// Only FtpFilePath feeds the transfer here, as the remote directory given to PutFiles.
			String ftpFilePath = TaskParams.GetDictionaryValueByKey("FtpFilePath");
			exportPriceQty.FtpFileNameOverride = "product_import.csv";

			String physicalFilePath = @"E:\MarketplaceFiles\BuyCALVINO\Outbound\Listings\BuyCalvinoPriceQtyExport_20161014_0830.csv";
            String newFileName = @"E:\MarketplaceFiles\BuyCALVINO\Outbound\Listings\product_import.csv";

            File.Copy(physicalFilePath, newFileName);          


            try
            {             
                // Implicit FTPS on port 990 means TLS starts as soon as the connection opens,
                // before any FTP command is sent.
                SessionOptions sessionOptions = new SessionOptions
                {
                    Protocol = Protocol.Ftp,
                    HostName = "ftp.store.example",
                    PortNumber = 990,
                    UserName = "<FTP_USER>",
                    Password = "<FTP_PASSWORD>",
                    FtpSecure = FtpSecure.Implicit,
                };

                // Disposing the WinSCP session closes the connection even when PutFiles or Check
                // throws.
                using (WinSCP.Session session = new WinSCP.Session())
                {
                    // Connect

                    session.Open(sessionOptions);


                    
                    TransferOptions transferOptions = new TransferOptions();
                    // Binary mode sends the CSV byte for byte, without line-ending conversion.
                    transferOptions.TransferMode = TransferMode.Binary;

                    TransferOperationResult transferResult;

                    // PutFiles with remove set to false leaves the local copy in place. Check
                    // throws if any transfer failed, which sends control to the catch below.
                    transferResult = session.PutFiles(newFileName, ftpFilePath, false, transferOptions);
                    transferResult.Check();
                        
                    
                    // Print results
                    foreach (WinSCP.TransferEventArgs transfer in transferResult.Transfers)
                    {
                        Console.WriteLine("Upload of {0} succeeded", transfer.FileName);
                    }
                }
            }
            catch (Exception e)
            {
                // The failure is recorded only as a task error; the method returns normally, and
                // the copy is still deleted below.
                AddError("An error occured attemting to FTP file: " + e.Message);
            }
            File.Delete(newFileName);
        }

        /// <summary>
        /// Order matters here. CurrentTaskRunDate must be set, and SetProperties must fill
        /// ExportFilePath, before the FileExport objects are built, because each FileExport
        /// receives the run date and the folder at construction.
        /// </summary>
        public override void DoWork()
        {
            CurrentTaskRunDate = DateTime.Now;
            SetProperties();
            List<ProductListingSalesChannel> productListingUpdates = new List<ProductListingSalesChannel>();
            List<SearchSpringProduct> searchSpringUpdates = new List<SearchSpringProduct>();

            // All three candidate outputs are built for every task name. Which of them get a temp
            // file, rows, a rename or a delete depends on the switch below.
            FileExport exportProductDetails = new FileExport(TaskName, CurrentTaskRunDate, ExportFilePath, "BuyCalvinoCompleteListingsExport", ".csv");
            FileExport exportProductDetailsError = new FileExport(TaskName, CurrentTaskRunDate, ExportFilePath, "BuyCalvinoCompleteListingsPriceQtyExport", ".csv");
            FileExport exportPriceQty = new FileExport(TaskName, CurrentTaskRunDate, ExportFilePath, "BuyCalvinoPriceQtyExport", ".csv");
            // The flags live on the worker instance and the writers only ever set them to true, so
            // they are reset at the start of each run.
            exportProductDetailsHasData = false;
            exportProductDetailsErrorHasData = false;
            exportPriceQtyHasData = false;

            // For scheduled runs, the ZeroQtyExport parameter can switch the flag on when
            // ToBoolean reads it as true. Nothing here switches it off, so a value that is already
            // true stays true. The flag is passed to CreateBuyCalvinoInventoryListings during
            // preparation.
            if (ScheduledExport)
            {
                String s = TaskParams.GetDictionaryValueByKey("ZeroQtyExport");
                if (!String.IsNullOrEmpty(s) && s.ToBoolean(false))
                {
                    ZeroQtyExport = true;
                }
            }

            try
            {
                // A fixed fallback date gives a first run a value. It sets TaskLastRunDate only;
                // the change queries compare against TaskLastRunFileDate.
                if (TaskLastRunDate == null)
                    TaskLastRunDate = new DateTime(2016, 4, 30);

                ReportStatus(0, "Processing " + TaskName);

                // Preparation returns false only when a price/qty preparation step fails. In that
                // case the whole switch is skipped and TaskStatus is already Failed. For task
                // names it does not list, it returns true, so the default case below still runs.
                if (CreateListingsExportData())
                {
                    switch (TaskName)
                    {
                        // Price/qty task. Previous files are archived first, then every
                        // SearchSpring row changed since the last file run that already has a
                        // 3dCart catalog id is exported. The && chain short-circuits: the temp
                        // file is created only when rows exist, and rows are written only when the
                        // temp file and its header were created.
                        case "3dCartListingPriceQtyUpdates":
                            ArchiveExistingFiles(ExportFilePath, ArchiveFilePath);
                            // GetUpdatedSearchSpringProducts marks the task Failed and returns
                            // null when its query throws.
                            searchSpringUpdates = GetUpdatedSearchSpringProducts();
                            if (searchSpringUpdates.Any() && CreateExportFile(exportPriceQty) && Create3dCartListingsPriceQty(exportPriceQty, searchSpringUpdates))
                            {
                                // A file with a header but no successful rows is discarded. Only
                                // files with data are renamed, reported, and then uploaded or
                                // announced by email.
                                if (exportPriceQtyHasData)
                                {
                                    exportPriceQty.RenameTempFile();
                                    ReportStatus(0, "The " + exportPriceQty.ExportFileNameAndExtension + " file has been created and is ready to upload.");
                                    if (TaskIsFtp)
                                    {
                                        ReportStatus(0, "Writing file to FTP Server");
                                        // The upload always lands as product_import.csv;
                                        // WriteFileToFtpServer builds that name itself from
                                        // ExportFilePath.
                                        exportPriceQty.FtpFileNameOverride = "product_import.csv";
										// An FTP failure does not stop the run. The method logs
										// the error and returns false, and the fallback email asks
										// for a manual import with 'Update Only'.
										if (WriteFileToFtpServer(exportPriceQty))
                                        {
                                            ReportStatus(0, "FTP Completed Successfully");
                                        }
										else
										{
											ReportStatus(0, "FTP FAILED. Send email asking for manual upload.");
											SendExportCompletedEmail("The " + exportPriceQty.ExportFileNameAndExtension + " file has been created and FAILED to FTP.  Please upload manually.  Please choose 'Update Only' when importing the file into 3DCart.");
										}
                                    }
                                    else
                                    {
                                        // Email failures are only reported as status and are not
                                        // passed to AddError, so they do not change the final task
                                        // status.
                                        try
                                        {
											SendExportCompletedEmail("The " + exportPriceQty.ExportFileNameAndExtension + " file has been created and is ready to upload.  Please choose 'Update Only' when importing the file into 3DCart.");
										}
                                        catch (Exception ex)
                                        {
                                            ReportStatus(0, "Unable to send Export Completed Email");
                                        }
                                    }
                                    // Only a file that actually held data becomes LastFileName.
                                    LastFileName = exportPriceQty.ExportFileNameAndExtension;
                                }
                                else
                                {
                                    // With no rows written, the temp file is removed, so no
                                    // header-only file stays in the export folder.
                                    exportPriceQty.DeleteTempFile();
                                }
                            }
                            searchSpringUpdates = null;
                            break;
                        // Product task. Listings changed since TaskLastRunFileDate are pushed one
                        // by one through the 3dCart web service inside
                        // Create3dCartListingsProductDetails, which also refreshes their Google
                        // feed rows. Afterwards this branch checks the detail flags and collects
                        // the names of any files that hold data.
                        case "3dCartListingProductUpdates":
                            productListingUpdates = GetProductListingUpdates("Product");
                            if (productListingUpdates.Any() && Create3dCartListingsProductDetails(exportProductDetails, exportProductDetailsError, productListingUpdates))
                            {
                                StringBuilder sb = new StringBuilder();
                                if (exportProductDetailsHasData)
                                {
                                    exportProductDetails.RenameTempFile();
                                    ReportStatus(0, "The " + exportProductDetails.ExportFilePathAndName + " has been created and is ready for import. Please choose 'Insert & Update' when importing the file into 3DCart.");
                                    sb.Append("<li>" + exportProductDetails.ExportFileNameAndExtension + "</li>");
                                }
                                if (exportProductDetailsErrorHasData)
                                {
                                    sb.Append("<li>" + exportProductDetailsError.ExportFileNameAndExtension + "</li>");
                                }
                            }
                            break;
                        // Combined task. It runs the price/qty file step without archiving and
                        // always announces the file by email rather than FTP, then runs the
                        // product push. CreateListingsExportData has no case for this name, so no
                        // database preparation or category assignment runs first.
                        case "3dCartListingAllUpdates":
                            searchSpringUpdates = GetUpdatedSearchSpringProducts();
                            if (searchSpringUpdates.Any() && CreateExportFile(exportPriceQty) && Create3dCartListingsPriceQty(exportPriceQty, searchSpringUpdates))
                            {
                                if (exportPriceQtyHasData)
                                {
                                    exportPriceQty.RenameTempFile();
                                    ReportStatus(0, "The " + exportPriceQty.ExportFileNameAndExtension + " file has been created and is ready to upload.");
                                    try
                                    {
                                        SendExportCompletedEmail("The " + exportPriceQty.ExportFileNameAndExtension + " file has been created and is ready to upload.  Please choose 'Update Only' when importing the file into 3DCart.");
                                    }
                                    catch (Exception ex)
                                    {
                                        ReportStatus(0, "Unable to send Export Completed Email");
                                    }
                                }
                                else
                                {
                                    exportPriceQty.DeleteTempFile();
                                }
                            }

                            // The SearchSpring list is dropped before the product listings are
                            // loaded, so both lists are not referenced through the second phase.
                            searchSpringUpdates = null;
                            productListingUpdates = GetProductListingUpdates("Product");
                            // Both detail files get the same handling as the price/qty file. A
                            // file with data is renamed and reported with its import mode, and a
                            // file without data is deleted.
                            if (productListingUpdates.Any() && Create3dCartListingsProductDetails(exportProductDetails, exportProductDetailsError, productListingUpdates))
                            {
                                StringBuilder sb = new StringBuilder();
                                if (exportProductDetailsHasData)
                                {
                                    exportProductDetails.RenameTempFile();
                                    ReportStatus(0, "The " + exportProductDetails.ExportFilePathAndName + " has been created and is ready for import. Please choose 'Insert & Update' when importing the file into 3DCart.");
                                    sb.Append("<li>" + exportProductDetails.ExportFileNameAndExtension + "</li>");
                                }
                                else
                                {
                                    exportProductDetails.DeleteTempFile();
                                }
                                if (exportProductDetailsErrorHasData)
                                {
                                    exportProductDetailsError.RenameTempFile();
                                    ReportStatus(0, "The " + exportProductDetailsError.ExportFilePathAndName + " has been created and is ready for import. Please choose 'Update Only' when importing the file into 3DCart.");
                                    sb.Append("<li>" + exportProductDetailsError.ExportFileNameAndExtension + "</li>");
                                }
                                else
                                {
                                    exportProductDetailsError.DeleteTempFile();
                                }
                                // One summary email lists every file that held data. When neither
                                // detail file did, a failure email goes out instead, but only
                                // inside this block, which requires the product push to have
                                // returned true.
                                if (sb.Length > 0)
                                {
                                    try
                                    {
                                        SendExportCompletedEmail("<ul>" + sb.ToString() + "</ul>");
                                    }
                                    catch (Exception ex)
                                    {
                                        ReportStatus(0, "Unable to send Export Completed Email");
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        SendExportFailedEmail("An error occured while trying to add listings to export file.  Please contact your system administrator.");
                                    }
                                    catch (Exception ex)
                                    {
                                        ReportStatus(0, "Unable to send Export Failed Email");
                                    }
                                }
                            }
                            break;
                        // Any other task name marks the run Failed, and the finally block then
                        // keeps TaskLastRunFileDate where it was.
                        default:
                            TaskStatus = TaskStatusEnum.Failed;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions that escape the branches are logged rather than rethrown, so the
                // status and watermark bookkeeping in the finally block always runs.
                AddError("An error occured while DoWork.<br />Error: " + ex.Message);
            }
            finally
            {
                // Every error collected during the run goes out in one HTML email, one list item
                // per error. A status still at Unkown becomes CompletedWithErrors or Completed.
                // Statuses set earlier, such as Failed, Cancelled or CompletedWithErrors, are
                // kept.
                if (TaskErrors.Any())
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("Errors while performing " + TaskName + "<br />");
                    sb.Append("<ul>");
                    foreach (String s in TaskErrors)
                    {
                        sb.Append("<li>" + s + "</li>");
                    }
                    sb.Append("</ul>");
                    Email.SendErrorEmail(SyteFen.BLL.General.ProcessorName, TaskName, sb.ToString());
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

                // TaskLastRunFileDate is the change watermark for the next run, so it moves only
                // when the run did not fail, and a Failed run makes the next run reconsider the
                // same changes. Cancelled is not Failed, so a cancelled run still advances it.
                // TaskLastRunDate always moves.
                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    TaskLastRunFileDate = CurrentTaskRunDate;
                }
                TaskLastRunDate = CurrentTaskRunDate;

                productListingUpdates = null;
                exportPriceQty = null;
                exportProductDetails = null;
                exportProductDetailsError = null;
            }
        }

		/// <summary>
		/// Uploads an export file to the store's FTP server and returns true on success. Any
		/// exception, whether from the copy, the connection, the transfer check or the delete, is
		/// logged through AddError and becomes false, which DoWork answers with a manual-upload
		/// email.
		/// </summary>
		private bool WriteFileToFtpServer(FileExport exportPriceQty)
        {
            Boolean retValue = true;

            try
            {
                // Connection settings are read from task parameters on every call; FtpUrl serves
                // as the host name and FtpFilePath as the remote directory.
                String ftpUrl = TaskParams.GetDictionaryValueByKey("FtpUrl");
                String ftpUserId = TaskParams.GetDictionaryValueByKey("FtpUserId");
                String ftpPassword = TaskParams.GetDictionaryValueByKey("FtpPassword");
                String ftpFilePath = TaskParams.GetDictionaryValueByKey("FtpFilePath");

				String sourcePath = exportPriceQty.ExportFilePathAndName;
                String destinationPath = exportPriceQty.ExportFilePath + "product_import.csv"; //must use the full path name for the WinSCP ftp app to work

                // Sets the process-wide ServicePointManager protocol list to TLS 1.0, 1.1 and 1.2.
                // The setting stays in force for the rest of the process, beyond this upload.
                ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;

                //Copying Source File to Destination
                File.Copy(sourcePath, destinationPath, true);

                // A missing FtpPort falls back to 990, the implicit FTPS port, while a non-numeric
                // value makes Convert.ToInt32 throw and the upload fail. The server is accepted
                // only if its certificate matches the fingerprint pinned here, so a new server
                // certificate needs this value changed.
                SessionOptions sessionOptions = new SessionOptions
                {
                    Protocol = Protocol.Ftp,
                    HostName = ftpUrl,
                    PortNumber = Convert.ToInt32(TaskParams.GetDictionaryValueByKey("FtpPort") ?? "990"),
                    UserName = ftpUserId,
                    Password = ftpPassword,
                    FtpSecure = FtpSecure.Implicit,
                    TlsHostCertificateFingerprint = "13:dd:95:c2:28:e2:2b:5f:43:60:35:87:23:39:59:ed:b4:b0:cc:8f"
                };

                // The using block closes the session even if the transfer throws; the local copy
                // is then left in place, and the next call's File.Copy overwrites it.
                using (WinSCP.Session session = new WinSCP.Session())
                {
                    // Connect

                    session.Open(sessionOptions);

                    
                    TransferOptions transferOptions = new TransferOptions();
                    transferOptions.TransferMode = TransferMode.Binary;

                    TransferOperationResult transferResult;
                    // The product_import.csv copy is uploaded into the FtpFilePath directory. With
                    // remove set to false, the copy stays on disk for the explicit delete below,
                    // and Check turns any failed transfer into an exception.
                    transferResult = session.PutFiles(destinationPath, ftpFilePath, false, transferOptions);
                    transferResult.Check();

                    // Print results
                    foreach (WinSCP.TransferEventArgs transfer in transferResult.Transfers)
                    {
                        ReportStatus(0, "Upload of {0} succeeded: " + transfer.FileName);
                    }

                }

                //Delete file after upload
                File.Delete(destinationPath);
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
                // retValue turns false only here, so any exception after the copy also reports the
                // upload as failed.
                AddError("An error occured attemting to FTP file: " + ex.Message.ToString());
                retValue = false;
            }

            return retValue;
        }

        /// <summary>
        /// Rebuilds SearchSpring product rows from the product list returned by
        /// AdminRepository.Get3dCartProducts. Each product is matched by ProductListingId, created
        /// when missing, and then overwritten field by field. Every product runs in its own try, so
        /// a bad row is logged with its listing id and the loop goes on. Each repository call opens
        /// its own short-lived repository, so rows are saved one at a time.
        /// </summary>
        private void TempCreateSearchSpringProduct()
        {
            Cart3dWebServiceClient cartService = new Cart3dWebServiceClient();
            List<spGet3dCartProds_Result> cartProds = null;
            using (AdminRepository repo = new AdminRepository())
            {
                cartProds = repo.Get3dCartProducts();
            }
            int prodListingCount = 0;
            // A progress line every 500 products, at 500, 1000, 1500 and so on.
            int reportCount = 500;
            foreach (spGet3dCartProds_Result cartProd in cartProds)
            {
                try
                {
                    prodListingCount++;
                    if (prodListingCount % reportCount == 0)
                    {
                        ReportStatus(0, prodListingCount.ToString() + " Product Listings processed");
                    }

                    SearchSpringProduct record = null;
                    int productListingId = Convert.ToInt32(cartProd.ProductListingId);
                    int catalogId = Convert.ToInt32(cartProd.CatalogId);
                    using (SearchSpringProductRepository repo = new SearchSpringProductRepository())
                    {
                        // One lookup per product; a found row is updated in place with the same
                        // field mapping as a new one.
                        record = repo.FindByProductListingId(productListingId);
                    }
                    // A new row is linked to the listing's row for sales channel 9. If that lookup
                    // finds no row, dereferencing it throws, and the per-product catch logs the
                    // listing.
                    if (record == null)
                    {
                        int? productListingSalesChannelId = null;
                        int productListngId = Convert.ToInt32(cartProd.ProductListingId);
                        using (ProductListingSalesChannelRepository repo = new ProductListingSalesChannelRepository())
                        {
                            productListingSalesChannelId = repo.FindByProductListingIdAndSalesChannelId(productListingId, 9).ProductListingSalesChannelId;
                        }

                        record = new SearchSpringProduct();
                        // Added marks the row for insert. The ObjectState check further down keeps
                        // new rows Added and turns loaded rows into Modified.
                        record.ObjectState = ObjectState.Added;
                        record.CreateDate = DateTime.Now;
                        record.CreateUser = BLL.General.ProcessorUserId;
                        record.ModifyDate = DateTime.Now;
                        record.ModifyUser = BLL.General.ProcessorUserId;
                        record.ProductListingSalesChannelId = productListingSalesChannelId.Value;
                        record.ProductListingId = productListingId;
                        record.MfgPartNo = cartProd.MfgId;
                    }
                    if (record != null)
                    {
                        // From here on, every field is rewritten from the source product for both
                        // new and existing rows.
                        record.ProductCreateDate = Convert.ToDateTime(cartProd.DateCreated);
                        record.ProductName = cartProd.Name;
                        record.ImageUrl = StringUtil.ToStringForDatabase(cartProd.ImageUrl);
                        record.ThumbnailImageUrl = StringUtil.ToStringForDatabase(cartProd.ThumbnailUrl);
                        record.ShortDescription = cartProd.ShortDescription;
                        record.MfgName = StringUtil.ToStringForDatabase(cartProd.MfgName);
                        record.ListPrice = Convert.ToDecimal(cartProd.Price);
                        record.PriceDisplayText = StringUtil.ToStringForDatabase(cartProd.DisplayText);
                        // An empty or null Price2 leaves Msrp null instead of reaching
                        // Convert.ToDecimal.
                        record.Msrp = !String.IsNullOrEmpty(cartProd.Price2) ? (decimal?)Convert.ToDecimal(cartProd.Price2) : null;
                        // OnSale, Hide and FreeShipping are read through .Value, so a null in any
                        // of them throws and the product is skipped with an error.
                        record.OnSale = (bool)StringUtil.ToBoolean(cartProd.OnSale.Value);
                        record.HideProduct = (bool)StringUtil.ToBoolean(cartProd.Hide.Value);
                        record.FreeShipping = (bool)StringUtil.ToBoolean(cartProd.FreeShipping.Value);
                        record.ProductType = cartProd.ProductType;
                        // Zero or negative redeem points are stored as null.
                        record.RedeemPoints = cartProd.RewardRedeem > 0 ? cartProd.RewardRedeem : null;
                        record.DepartmentHierarchy = cartProd.CategoryNav;
                        // Turns the category path into a pipe list: "Computers > Laptops > Gaming"
                        // becomes "Computers|Laptops|Gaming". A null CategoryNav makes Split
                        // throw, and the product is skipped.
                        String categories = String.Join("|", record.DepartmentHierarchy.Split('>').Select(s => s.Trim()).ToArray());
                        record.Categories = categories;
                        // Filters arrive as pipe-separated "Name: value" pairs. Each block below
                        // finds the one entry containing its name, splits it on ':' and keeps the
                        // second part. For example, "Brand: Acme | Screen Size: 15.6" gives
                        // BrandName "Acme" and ScreenSize 15.6. A name that is absent sets its
                        // field to null.
                        List<String> filters = cartProd.SearchSpringFilters.Split('|').Select(p => p.Trim()).ToList();
                        List<String> tempArray = null;
                        if (filters.Where(a => a.Contains("Brand")).Any())
                        {
                            // SingleOrDefault throws when more than one entry contains the text. A
                            // value holding its own ':' is cut at that point, because only element
                            // 1 of the split is kept.
                            tempArray = filters.Where(a => a.Contains("Brand")).SingleOrDefault().Split(':').Select(a => a.Trim()).ToList();
                            record.BrandName = tempArray[1];
                            tempArray = null;
                        }
                        else
                        {
                            record.BrandName = null;
                        }
                        if (filters.Where(a => a.Contains("Review Rating")).Any())
                        {
                            tempArray = filters.Where(a => a.Contains("Review Rating")).SingleOrDefault().Split(':').Select(a => a.Trim()).ToList();
                            // Numeric filters go through Convert, which throws on text it cannot
                            // parse, such as "4.5 stars". That fails the whole product rather than
                            // one field.
                            record.ReviewRating = Convert.ToDecimal(tempArray[1]);
                            tempArray = null;
                        }
                        else
                        {
                            record.ReviewRating = null;
                        }
                        if (filters.Where(a => a.Contains("Review Count")).Any())
                        {
                            tempArray = filters.Where(a => a.Contains("Review Count")).SingleOrDefault().Split(':').Select(a => a.Trim()).ToList();
                            record.ReviewCount = Convert.ToInt32(tempArray[1]);
                            tempArray = null;
                        }
                        else
                        {
                            record.ReviewCount = null;
                        }
                        if (filters.Where(a => a.Contains("Cable Length")).Any())
                        {
                            tempArray = filters.Where(a => a.Contains("Cable Length")).SingleOrDefault().Split(':').Select(a => a.Trim()).ToList();
                            record.CableLength = Convert.ToDouble(tempArray[1]);
                            tempArray = null;
                        }
                        else
                        {
                            record.CableLength = null;
                        }
                        if (filters.Where(a => a.Contains("Cable Type")).Any())
                        {
                            tempArray = filters.Where(a => a.Contains("Cable Type")).SingleOrDefault().Split(':').Select(a => a.Trim()).ToList();
                            record.CableType = tempArray[1];
                            tempArray = null;
                        }
                        else
                        {
                            record.CableType = null;
                        }
                        // The presence test looks for "Color:" with the colon, but the lookup
                        // matches "Color" alone. An entry such as "Print Color: Mono" next to
                        // "Color: Black" therefore gives SingleOrDefault two matches, and it
                        // throws.
                        if (filters.Where(a => a.Contains("Color:")).Any())
                        {
                            tempArray = filters.Where(a => a.Contains("Color")).SingleOrDefault().Split(':').Select(a => a.Trim()).ToList();
                            record.Color = tempArray[1];
                            tempArray = null;
                        }
                        else
                        {
                            record.Color = null;
                        }
                        if (filters.Where(a => a.Contains("Hard Drive Size")).Any())
                        {
                            tempArray = filters.Where(a => a.Contains("Hard Drive Size")).SingleOrDefault().Split(':').Select(a => a.Trim()).ToList();
                            record.HardDriveSize = tempArray[1];
                            tempArray = null;
                        }
                        else
                        {
                            record.HardDriveSize = null;
                        }
                        if (filters.Where(a => a.Contains("Memory Size")).Any())
                        {
                            tempArray = filters.Where(a => a.Contains("Memory Size")).SingleOrDefault().Split(':').Select(a => a.Trim()).ToList();
                            record.MemorySize = tempArray[1];
                            tempArray = null;
                        }
                        else
                        {
                            record.MemorySize = null;
                        }
                        if (filters.Where(a => a.Contains("Operating System")).Any())
                        {
                            tempArray = filters.Where(a => a.Contains("Operating System")).SingleOrDefault().Split(':').Select(a => a.Trim()).ToList();
                            record.OperatingSystem = tempArray[1];
                            tempArray = null;
                        }
                        else
                        {
                            record.OperatingSystem = null;
                        }
                        if (filters.Where(a => a.Contains("Print Color")).Any())
                        {
                            tempArray = filters.Where(a => a.Contains("Print Color")).SingleOrDefault().Split(':').Select(a => a.Trim()).ToList();
                            record.PrintColor = tempArray[1];
                            tempArray = null;
                        }
                        else
                        {
                            record.PrintColor = null;
                        }
                        if (filters.Where(a => a.Contains("Processor Core")).Any())
                        {
                            tempArray = filters.Where(a => a.Contains("Processor Core")).SingleOrDefault().Split(':').Select(a => a.Trim()).ToList();
                            record.ProcessorCore = tempArray[1];
                            tempArray = null;
                        }
                        else
                        {
                            record.ProcessorCore = null;
                        }
                        if (filters.Where(a => a.Contains("Processor Manufacturer")).Any())
                        {
                            tempArray = filters.Where(a => a.Contains("Processor Manufacturer")).SingleOrDefault().Split(':').Select(a => a.Trim()).ToList();
                            record.ProcessorMfg = tempArray[1];
                            tempArray = null;
                        }
                        else
                        {
                            record.ProcessorMfg = null;
                        }
                        if (filters.Where(a => a.Contains("Processor Supported")).Any())
                        {
                            tempArray = filters.Where(a => a.Contains("Processor Supported")).SingleOrDefault().Split(':').Select(a => a.Trim()).ToList();
                            record.ProcessorSupported = tempArray[1];
                            tempArray = null;
                        }
                        else
                        {
                            record.ProcessorSupported = null;
                        }
                        if (filters.Where(a => a.Contains("Processor Type")).Any())
                        {
                            tempArray = filters.Where(a => a.Contains("Processor Type")).SingleOrDefault().Split(':').Select(a => a.Trim()).ToList();
                            record.ProcessorType = tempArray[1];
                            tempArray = null;
                        }
                        else
                        {
                            record.ProcessorType = null;
                        }
                        if (filters.Where(a => a.Contains("Product Model")).Any())
                        {
                            tempArray = filters.Where(a => a.Contains("Product Model")).SingleOrDefault().Split(':').Select(a => a.Trim()).ToList();
                            record.ProductModel = tempArray[1];
                            tempArray = null;
                        }
                        else
                        {
                            record.ProductModel = null;
                        }
                        if (filters.Where(a => a.Contains("Screen Size")).Any())
                        {
                            tempArray = filters.Where(a => a.Contains("Screen Size")).SingleOrDefault().Split(':').Select(a => a.Trim()).ToList();
                            record.ScreenSize = Convert.ToDouble(tempArray[1]);
                            tempArray = null;
                        }
                        else
                        {
                            record.ScreenSize = null;
                        }

                        // Rows loaded from the repository become Modified and get a fresh
                        // ModifyDate. GetUpdatedSearchSpringProducts later compares that date with
                        // TaskLastRunFileDate.
                        if (record.ObjectState != ObjectState.Added)
                        {
                            DateTime now = DateTime.Now;
                            record.ObjectState = ObjectState.Modified;
                            record.ModifyDate = now;
                        }
                        using (SearchSpringProductRepository repo = new SearchSpringProductRepository())
                        {
                            // InsertOrUpdate receives the ObjectState set above, Added for new
                            // rows and Modified for loaded ones.
                            repo.InsertOrUpdate(record);
                        }
                    }
                }
                catch (Exception ex)
                {
                    AddError("Error saving record for ProductListingId " + cartProd.ProductListingId + ": " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Writes one price/qty row per SearchSpring product into a temp file that already has its
        /// header, and raises exportPriceQtyHasData on the first successful row. A row that fails
        /// to write is logged and skipped. An exception thrown inside the loop ends the method with
        /// false, and the rows written so far stay in the temp file.
        /// </summary>
        private bool Create3dCartListingsPriceQty(FileExport listingsPriceQtyExport, List<SearchSpringProduct> searchSpringProducts)
        {
            ReportStatus(0, "Creating 3dCart Price & Qty Listing Records for " + searchSpringProducts.Count().ToString() + " updates");

            try
            {
                int prodListingCount = 0;
                // The progress interval grows with the list: 800 items report every 100, while
                // 2500 items report at 1000 and 2000.
                int reportCount = searchSpringProducts.Count() <= 1000 ? 100 : 1000;
                foreach (SearchSpringProduct productUpdate in searchSpringProducts)
                {
                    prodListingCount++;
                    if (prodListingCount % reportCount == 0)
                    {
                        ReportStatus(0, prodListingCount.ToString() + " Updates processed");
                    }

                    try
                    {
                        // WriteRecordToExportFile catches its own exceptions and returns false, so
                        // most per-row problems end up in this branch rather than in the catch
                        // below.
                        if (!WriteRecordToExportFile(listingsPriceQtyExport, productUpdate))
                        {
                            AddError("An error occured while trying to write StockAndPriceListing " + productUpdate.ProductListingId.ToString());
                        }
                        else
                        {
                            exportPriceQtyHasData = true;
                        }

                    }
                    catch (Exception ex)
                    {
                        // Returning false here abandons the remaining products, and DoWork then
                        // neither renames nor deletes the temp file.
                        AddError("An error occured while Creating 3DCart Price & Qty Listings.<br />Error: " + ex.Message);
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                AddError("An error occured while Creating 3DCart Price & Qty Listings.<br />Error: " + ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Does the same job for ProductListingSalesChannel rows, building each record through
        /// Cart3DListing in QtyAndPrice mode. Here a failure on one listing is logged and the loop
        /// continues; false is returned only when the loop itself throws.
        /// </summary>
        private bool Create3dCartListingsPriceQty(FileExport listingsPriceQtyExport, List<ProductListingSalesChannel> productListings)
        {
            ReportStatus(0, "Creating 3dCart Price & Qty Listing Records for " + productListings.Count().ToString() + " updates");

            Cart3DListing cartListing = null;
            try
            {
                int prodListingCount = 0;
                // Reports every 100 listings up to 1000, otherwise every 500.
                int reportCount = productListings.Count() <= 1000 ? 100 : 500;
                foreach (ProductListingSalesChannel productListing in productListings)
                {
                    prodListingCount++;
                    if (prodListingCount % reportCount == 0)
                    {
                        ReportStatus(0, prodListingCount.ToString() + " Complete Product Listings processed");
                    }

                    try
                    {
                        List<String> errors = null;
                        // The Cart3DListing constructor reports problems through the errors list
                        // and signals usability through Initialized. The two are independent, so
                        // both are checked.
                        cartListing = new Cart3DListing(productListing, ProductListingTypeEnum.QtyAndPrice, BLL.General.ProcessorUserId, CurrentTaskRunDate, out errors);

                        // A listing can initialize and still report errors; it is then logged and
                        // written anyway. A listing that neither initializes nor reports errors is
                        // skipped without a message.
                        if (cartListing.Initialized)
                        {
                            if (errors.Any())
                            {
                                AddError("3dCart Listing for ProductListing " + productListing.ProductListingId.ToString() + " but errors occurred. Errors:"
                                    + Environment.NewLine + String.Join(Environment.NewLine, errors.ToArray()));
                            }

                            if (!WriteRecordToExportFile(listingsPriceQtyExport, cartListing))
                            {
                                AddError("An error occured while trying to write StockAndPriceListing " + productListing.ProductListingId.ToString());
                            }
                            else
                            {
                                exportPriceQtyHasData = true;
                            }
                        }
                        else if (errors.Any())
                        {
                            AddError("An error occured while trying to initialize 3dCart Listing for ProductListing " + productListing.ProductListingId.ToString()
                                        + ".  Errors:" + Environment.NewLine + String.Join(Environment.NewLine, errors.ToArray()));
                        }
                    }
                    catch (Exception ex)
                    {
                        AddError("An error occured while trying to create 3DCart Price & Qty Listing for ProductListingId " + productListing.ProductListingId.ToString() + ".<br />Error: " + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                AddError("An error occured while Creating 3DCart Price & Qty Listings.<br />Error: " + ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Pushes full product data to 3dCart for each changed listing and refreshes its Google
        /// feed row. Listings without a marketplace classification skip the 3dCart step. For the
        /// rest, a full insert or update is tried first, with a price/qty-only update as the
        /// fallback; listings that cannot be built and are not in 3dCart are deactivated and hidden
        /// from SearchSpring. Failures are logged per listing, and the method returns true unless
        /// the loop itself throws.
        /// </summary>
        private bool Create3dCartListingsProductDetails(FileExport listingsExport, FileExport listingsPriceQtyExport, List<ProductListingSalesChannel> productListings)
        {
            ReportStatus(0, "Creating 3dCart Complete Product Listing Records for " + productListings.Count().ToString() + " updates");

            Cart3DListing cartListing = null;
            try
            {
                int prodListingCount = 0;
                // Reports every 100 listings up to 1000, otherwise every 200.
                int reportCount = productListings.Count() <= 1000 ? 100 : 200;
                foreach (ProductListingSalesChannel productListing in productListings)
                {
                    prodListingCount++;
                    // Cancellation is checked before each listing. It sets TaskStatus to
                    // Cancelled, which DoWork's finally block keeps, and leaves the loop, so the
                    // method returns true. The count in the message includes the listing at which
                    // the loop stopped.
                    if (Worker.CancellationPending)
                    {
                        ReportStatus(0, "Task cancelled.  Only " + prodListingCount.ToString() + " 3dCart Listing updates were processed");
                        TaskStatus = TaskStatusEnum.Cancelled;
                        break;
                    }

                    if (prodListingCount % reportCount == 0)
                    {
                        ReportStatus(0, prodListingCount.ToString() + " Complete Product Listings processed");
                    }

                    try
                    {
                        // In the product task, AssignBuyCalvinoCategoryIds runs during preparation
                        // and supplies classifications. A listing that still has none gets only
                        // the Google feed step below.
                        if (productListing.MarketplaceProductClassificationId != null)
                        {
                            List<String> errors = null;
                            cartListing = new Cart3DListing(productListing, ProductListingTypeEnum.Product, BLL.General.ProcessorUserId, CurrentTaskRunDate, out errors);
                            String error = null;
                            if (cartListing.Initialized)
                            {
                                if (errors.Any())
                                {
                                    AddError("3dCart Listing for ProductListing " + productListing.ProductListingId.ToString() + " but errors occurred. Errors:"
                                        + Environment.NewLine + String.Join(Environment.NewLine, errors.ToArray()));
                                }
                                // After a successful push, an inactive listing with status reason
                                // 20 is reactivated. 20 is the same reason this method assigns
                                // further down when it deactivates a listing that 3dCart lacks, so
                                // such listings come back once they can be pushed again.
                                if (InsertUpdate3DCartProduct(cartListing, out error))
                                {
                                    if (!productListing.Active)
                                    {
                                        if (productListing.ProductListingStatusReasonId.GetValueOrDefault() == 20)
                                        {
                                            using (ProductListingSalesChannelRepository repo = new ProductListingSalesChannelRepository())
                                            {
                                                repo.UpdateStatus(productListing.ProductListingSalesChannelId, true, null, BLL.General.ProcessorUserId);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // The price/qty fallback runs only when the listing carries a
                                    // catalog id. The full attempt's error is logged first, and
                                    // then a fresh QtyAndPrice listing is built, replacing
                                    // cartListing and errors.
                                    if (cartListing.Cart3dCatalogId != null)
                                    {
                                        AddError("ProductListingId: " + cartListing.ProductListingId
                                            + " An error occured while trying to update 3dCart Product " + productListing.ProductListingId.ToString() + ": " + error + ".  Update Price & Qty only.");
                                        cartListing = new Cart3DListing(productListing, ProductListingTypeEnum.QtyAndPrice, BLL.General.ProcessorUserId, CurrentTaskRunDate, out errors);

                                        if (cartListing.Initialized)
                                        {
                                            if (!Update3DCartPriceQuantity(cartListing, out error))
                                            {
                                                AddError("ProductListingId: " + cartListing.ProductListingId
                                                + " An error occured while trying to update 3dCart Price/Qty " + productListing.ProductListingId.ToString() + ": " + error);
                                            }
                                        }
                                        else
                                        {
                                            AddError("An error occured while trying to initialize 3DCart Listing for ProductListing " + productListing.ProductListingId.ToString());
                                        }
                                    }
                                    else
                                    {
                                        // Without a catalog id, nothing else is tried for this
                                        // listing in 3dCart.
                                        AddError("ProductListingId: " + cartListing.ProductListingId
                                            + " An error occured while trying to update 3dCart Product " + productListing.ProductListingId.ToString() + ": " + error + ".  Product does NOT exist - cannot update Price/Qty");
                                    }
                                }
                            }
                            else
                            {
                                // The full product could not be built. If 3dCart already has the
                                // listing, only its price and quantity are updated.
                                if (errors.Any())
                                {
                                    AddError("An error occured while trying to initialize 3dCart Listing for ProductListing " + productListing.ProductListingId.ToString()
                                        + ".  Errors:" + Environment.NewLine + String.Join(Environment.NewLine, errors.ToArray()));
                                }
                                //update price & qty listing
                                Cart3dWebServiceClient cartService = new Cart3dWebServiceClient();
                                if (cartService.ProductListingExistsIn3DCart(productListing.ProductListingId))
                                {
                                    AddError("An error occured while trying to initialize 3dCart Listing for ProductListing " + productListing.ProductListingId.ToString()
                                        + ". Update Price & Quantity Listing.");
                                    cartListing = new Cart3DListing(productListing, ProductListingTypeEnum.QtyAndPrice, BLL.General.ProcessorUserId, CurrentTaskRunDate, out errors);

                                    if (cartListing.Initialized)
                                    {
                                        if (!Update3DCartPriceQuantity(cartListing, out error))
                                        {
                                            AddError("ProductListingId: " + cartListing.ProductListingId
                                            + " An error occured while trying to update 3dCart Price/Qty " + productListing.ProductListingId.ToString() + ": " + error);
                                        }
                                    }
                                    else
                                    {
                                        AddError("An error occured while trying to initialize 3DCart Listing for ProductListing " + productListing.ProductListingId.ToString());
                                    }
                                }
                                else
                                {
                                    // The listing is neither buildable nor in 3dCart. An active
                                    // listing is deactivated with reason 20, and its SearchSpring
                                    // row is hidden, stamped with the run date and processor user.
                                    if (productListing.Active)
                                    {
                                        using (ProductListingSalesChannelRepository repo = new ProductListingSalesChannelRepository())
                                        {
                                            repo.UpdateStatus(productListing.ProductListingSalesChannelId, false, 20, BLL.General.ProcessorUserId);
                                        }
                                    }
                                    using (SearchSpringProductRepository repo = new SearchSpringProductRepository())
                                    {
                                        repo.HideFromSearchSpring(productListing.ProductListingSalesChannelId, true, this.CurrentTaskRunDate, BLL.General.ProcessorUserId);
                                    }
                                }
                            }
                        }

                        // Google feed handling has its own try, so its failures never undo the
                        // 3dCart result. It runs for every listing, classified or not, that got
                        // through the 3dCart step without an exception reaching the outer catch.
                        try
                        {
                            List<String> errors = new List<string>();
                            // The constructor reports its problems through errors; they are
                            // logged, but the product is still used if it initialized.
                            GoogleFeedProduct googleProduct = new GoogleFeedProduct(productListing.ProductListingSalesChannelId, CurrentTaskRunDate, BLL.General.ProcessorUserId, out errors);
                            if (errors.Any())
                            {
                                AddError("GoogleProductFeed errors occurred for ProductListingId: " + productListing.ProductListingId.ToString()
                                + ". Errors:" + Environment.NewLine + String.Join(Environment.NewLine, errors.ToArray()));
                            }
                            if (googleProduct.Initialized)
                            {
                                UpdateGoogleFeedProductRecord(googleProduct);
                            }

                            // An inactive feed product turns an existing active row inactive. If
                            // UpdateGoogleFeedProductRecord already saved Active as false,
                            // MarkGoogleProductInactive finds the row inactive and writes nothing.
                            if (!googleProduct.Active)
                            {
                                MarkGoogleProductInactive(productListing.ProductListingSalesChannelId);
                            }
                        }
                        catch (Exception ex)
                        {
                            AddError("An error occured while trying to create Google Feed Product for ProductListingId "
                                + productListing.ProductListingId.ToString() + ".<br />Error: " + ex.Message);
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception in the 3dCart step lands here and skips the Google feed
                        // step for this listing only.
                        AddError("An error occured while trying to create 3DCart Complete Product Listing for ProductListingId "
                                + productListing.ProductListingId.ToString() + ".<br />Error: " + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                AddError("An error occured while Creating 3DCart Complete Product Listings.<br />Error: " + ex.Message);
                return false;
            }
            finally
            {
                cartListing = null;
            }

            return true;
        }

        /// <summary>
        /// Inserts or updates the stored Google feed row for one listing-channel id. The row is
        /// loaded by that id, or started as a new active row with creation stamps and the Google
        /// category. Each feed field is then compared and copied when different, and the row is
        /// saved only if at least one field changed. Errors are logged, not thrown.
        /// </summary>
        private void UpdateGoogleFeedProductRecord(GoogleFeedProduct googleProduct)
        {
            try
            {
                VaultDbModel.GoogleFeedProduct record = null;
                using (GoogleFeedProductRepository repo = new GoogleFeedProductRepository())
                {
                    record = repo.FindById(googleProduct.ProductListingSalesChannelId);
                }
                if (record == null)
                {
                    record = new VaultDbModel.GoogleFeedProduct();
                    record.ProductListingSalesChannelId = googleProduct.ProductListingSalesChannelId;
                    record.ProductListingId = googleProduct.ProductListingId;
                    record.ObjectState = ObjectState.Added;
                    record.CreateDate = CurrentTaskRunDate;
                    record.CreateUser = BLL.General.ProcessorUserId;
                    record.ProductModifyDate = CurrentTaskRunDate;
                    record.ModifyDate = CurrentTaskRunDate;
                    record.ModifyUser = BLL.General.ProcessorUserId;
                    record.Active = true;
                    // GoogleCategoryId is set only when the row is created; it is not among the
                    // fields compared below.
                    record.GoogleCategoryId = googleProduct.GoogleCategoryId;
                }

                // Fields are compared with !=, so for strings null and empty count as different. A
                // new row whose incoming values all equal the blank row's values, with Active
                // true, is not saved.
                bool isChanged = false;
                if (record.Title != googleProduct.Title)
                {
                    record.Title = googleProduct.Title;
                    isChanged = true;
                }
                if (record.Description != googleProduct.Description)
                {
                    record.Description = googleProduct.Description;
                    isChanged = true;
                }
                if (record.BuyCalvinoCategory != googleProduct.BuyCalvinoCategory)
                {
                    record.BuyCalvinoCategory = googleProduct.BuyCalvinoCategory;
                    isChanged = true;
                }
                if (record.ProductUrl != googleProduct.ProductUrl)
                {
                    record.ProductUrl = googleProduct.ProductUrl;
                    isChanged = true;
                }
                if (record.PrimaryImageUrl != googleProduct.ImageUrl)
                {
                    record.PrimaryImageUrl = googleProduct.ImageUrl;
                    isChanged = true;
                }
                if (record.Condition != googleProduct.Condition)
                {
                    record.Condition = googleProduct.Condition;
                    isChanged = true;
                }
                if (record.Availability != googleProduct.Availability)
                {
                    record.Availability = googleProduct.Availability;
                    isChanged = true;
                }
                if (record.Price != googleProduct.Price)
                {
                    record.Price = googleProduct.Price;
                    isChanged = true;
                }
                if (record.SalePrice != googleProduct.SalePrice)
                {
                    record.SalePrice = googleProduct.SalePrice;
                    isChanged = true;
                }
                if (record.Upc != googleProduct.Upc)
                {
                    record.Upc = googleProduct.Upc;
                    isChanged = true;
                }
                if (record.MfgPartNo != googleProduct.MfgPartNo)
                {
                    record.MfgPartNo = googleProduct.MfgPartNo;
                    isChanged = true;
                }
                if (record.Brand != googleProduct.Brand)
                {
                    record.Brand = googleProduct.Brand;
                    isChanged = true;
                }
                if (record.Color != googleProduct.Color)
                {
                    record.Color = googleProduct.Color;
                    isChanged = true;
                }

                if (record.Gender != googleProduct.Gender)
                {
                    record.Gender = googleProduct.Gender;
                    isChanged = true;
                }
                if (record.AgeGroup != googleProduct.AgeGroup)
                {
                    record.AgeGroup = googleProduct.AgeGroup;
                    isChanged = true;
                }
                if (record.ShippingWeight != googleProduct.ShippingWeight)
                {
                    record.ShippingWeight = googleProduct.ShippingWeight;
                    isChanged = true;
                }
                // Active is compared like any other field, so a product going inactive is saved
                // through this path when it initialized.
                if (record.Active != googleProduct.Active)
                {
                    record.Active = googleProduct.Active;
                    isChanged = true;
                }

                // Existing rows become Modified with fresh modify stamps, while new rows stay
                // Added. ProductModifyDate moves on any change, new or existing.
                if (isChanged)
                {
                    if (record.ObjectState != ObjectState.Added)
                    {
                        record.ObjectState = ObjectState.Modified;
                        record.ModifyDate = CurrentTaskRunDate;
                        record.ModifyUser = BLL.General.ProcessorUserId;
                    }

                    record.ProductModifyDate = CurrentTaskRunDate;
                    using (GoogleFeedProductRepository repo = new GoogleFeedProductRepository())
                    {
                        repo.InsertOrUpdate(record);
                    }
                }
            }
            catch (Exception ex)
            {
                AddError("An error occured attempting to Update Google Feed Product Record for ProductListingSalesChannelId: " + googleProduct.ProductListingSalesChannelId + ex.Message);
            }
        }

        /// <summary>
        /// Deactivates an existing active Google feed row and saves it; a missing or already
        /// inactive row is left alone. Exceptions are not caught here and reach the Google feed try
        /// block in Create3dCartListingsProductDetails.
        /// </summary>
        private void MarkGoogleProductInactive(int productListingSalesChannelId)
        {
            VaultDbModel.GoogleFeedProduct record = null;
            using (GoogleFeedProductRepository repo = new GoogleFeedProductRepository())
            {
                record = repo.FindById(productListingSalesChannelId);
            }
            if (record != null)
            {
                if (record.Active)
                {
                    record.Active = false;
                    record.ObjectState = ObjectState.Modified;
                    record.ModifyDate = CurrentTaskRunDate;
                    record.ModifyUser = BLL.General.ProcessorUserId;
                    using (GoogleFeedProductRepository repo = new GoogleFeedProductRepository())
                    {
                        repo.InsertOrUpdate(record);
                    }
                }
            }
        }

        /// <summary>
        /// Updates only the price, stock and display flags of a product already in 3dCart. The
        /// catalog id comes from the listing or, when missing, from a lookup. The product is
        /// fetched, nine fields are compared, and UpdateProduct is called only when one differs; no
        /// differences counts as success. Failures come back as false with a message in error, not
        /// as an exception.
        /// </summary>
        private bool Update3DCartPriceQuantity(Cart3DListing cartListing, out String error)
        {
            Boolean retValue = false;
            error = null;
            Product cartProd = null;

            Cart3dWebServiceClient service = new Cart3dWebServiceClient();
            try
            {
                int? catalogId = cartListing.Cart3dCatalogId;
                // The existence check runs first, so a listing that 3dCart does not know ends with
                // error "CatalogId is null" and no id lookup.
                if (catalogId == null && service.ProductListingExistsIn3DCart(cartListing.ProductListingId))
                {
                    catalogId = service.GetCatalogIdByProductListingId(cartListing.ProductListingId, out error);
                }
                if (catalogId != null)
                {
                    // GetProduct overwrites error, so a message from the id lookup survives only
                    // if GetProduct sets it again.
                    cartProd = service.GetProduct((int)catalogId, out error);
                    if (cartProd != null)
                    {
                        bool needsUpdate = false;
                        //update price & qty only
                        if (cartProd.SKUInfo.Price != cartListing.ListPrice.ToDouble())
                        {
                            cartProd.SKUInfo.Price = cartListing.ListPrice.ToDouble();
                            needsUpdate = true;
                        }
                        if (cartProd.SKUInfo.RetailPrice != cartListing.Msrp.ToDouble())
                        {
                            cartProd.SKUInfo.RetailPrice = cartListing.Msrp.ToDouble();
                            needsUpdate = true;
                        }
                        if (cartProd.SKUInfo.SalePrice != cartListing.SalePrice.ToDouble())
                        {
                            cartProd.SKUInfo.SalePrice = cartListing.SalePrice.ToDouble();
                            needsUpdate = true;
                        }
                        if (cartProd.SKUInfo.OnSale != cartListing.OnSale)
                        {
                            cartProd.SKUInfo.OnSale = cartListing.OnSale;
                            needsUpdate = true;
                        }
                        if (cartProd.Hide != cartListing.HideProduct)
                        {
                            cartProd.Hide = cartListing.HideProduct;
                            needsUpdate = true;
                        }
                        if (cartProd.NotForSale != cartListing.ProductNotForSale)
                        {
                            cartProd.NotForSale = cartListing.ProductNotForSale;
                            needsUpdate = true;
                        }
                        if (cartProd.RedeemPoints != cartListing.RewardRedeemPoints)
                        {
                            cartProd.RedeemPoints = cartListing.RewardRedeemPoints;
                            needsUpdate = true;
                        }
                        // ToNonNullString is applied on both the compare and the assign, so the
                        // stored display text is the same normalized value that was compared.
                        if (cartProd.DisplayText != cartListing.PriceDisplayText.ToNonNullString())
                        {
                            cartProd.DisplayText = cartListing.PriceDisplayText.ToNonNullString();
                            needsUpdate = true;
                        }
                        if (cartProd.SKUInfo.Stock != cartListing.Quantity.ToDouble())
                        {
                            cartProd.SKUInfo.Stock = cartListing.Quantity.ToDouble();
                            needsUpdate = true;
                        }

                        // LastUpdate and UserID are stamped only when a field changed. Otherwise
                        // the method succeeds without a service call.
                        if (needsUpdate)
                        {
                            cartProd.LastUpdate = DateTime.Now;
                            cartProd.UserID = BLL.General.ProcessorUserId;
                            retValue = service.UpdateProduct(cartProd, out error);
                        }
                        else
                        {
                            retValue = true;
                        }
                    }
                    else
                    {
                        error = "Cart3DProduct is null";
                    }
                }
                else
                {
                    error = "CatalogId is null";
                }
            }
            catch (Exception ex)
            {
                error = "An error occured while trying to update 3dCart Price & Qty: " + ex.Message;
            }
            return retValue;
        }

        /// <summary>
        /// Creates or fully updates a listing's product in 3dCart. A catalog id, from the listing
        /// or a lookup, means fetch and update; no id means a new Product with the listing id as
        /// SKU and an empty category list. The manufacturer id and the category chain must both
        /// resolve before any field is touched, otherwise the method returns false. After an
        /// insert, the new catalog id is written back to the SearchSpring row.
        /// </summary>
        private bool InsertUpdate3DCartProduct(Cart3DListing cartListing, out String error)
        {
            Boolean retValue = false;
            error = null;
            Product cartProd = null;
            Cart3dWebServiceClient service = new Cart3dWebServiceClient();
            try
            {
                int? catalogId = cartListing.Cart3dCatalogId;
                if (catalogId == null && service.ProductListingExistsIn3DCart(cartListing.ProductListingId))
                {
                    catalogId = service.GetCatalogIdByProductListingId(cartListing.ProductListingId, out error);
                }
                if (catalogId != null)
                {
                    // A null product from GetProduct skips all field work and returns false with
                    // "3dCartProduct is null".
                    cartProd = service.GetProduct((int)catalogId, out error);
                }
                else
                {
                    // The new product's SKU is the listing id as text, the same value compared
                    // with SKUInfo.SKU below.
                    cartProd = new Product();
                    cartProd.SKUInfo = new SKUInfo();
                    cartProd.SKUInfo.SKU = cartListing.ProductListingId.ToString();
                    cartProd.CategoryList = new List<Category>();
                    cartProd.DateCreated = DateTime.Now;

                    cartProd.RMAMaxPeriod = "30"; // Days to System default value
                }

                if (cartProd != null)
                {
                    int? mfgId = null;
                    List<Category> cats = null;

                    // Lookup errors are logged and error is cleared, so when the method returns
                    // false for this reason, the caller sees a null error.
                    mfgId = Get3DCartMfgId(cartListing.MfgName, service, out error);
                    if (!String.IsNullOrEmpty(error))
                    {
                        AddError("ProductListingId " + cartListing.ProductListingId.ToString() + ": " + error);
                        retValue = false;
                        error = null;
                    }

                    // The category path comes from SearchSpringCategoryNavigation, the same value
                    // later stored in ExtraField12.
                    cats = Get3DCartCategories(cartListing.SearchSpringCategoryNavigation, service, out error);
                    if (!String.IsNullOrEmpty(error))
                    {
                        AddError("ProductListingId " + cartListing.ProductListingId.ToString() + ": " + error);
                        retValue = false;
                        error = null;
                    }

                    // Without a manufacturer id and at least one category, the product is neither
                    // inserted nor updated, and retValue stays false.
                    if (mfgId != null && cats.Any())
                    {
                        //save changes to the cart
                        bool needsUpdate = false;

                        //update all cart attributes
                        if (cartProd.SKUInfo.SKU != cartListing.ProductListingId.ToString())
                        {
                            cartProd.SKUInfo.SKU = cartListing.ProductListingId.ToString();
                            needsUpdate = true;
                        }
                        if (cartProd.SKUInfo.Name != cartListing.ProductTitle)
                        {
                            cartProd.SKUInfo.Name = cartListing.ProductTitle;
                            needsUpdate = true;
                        }
                        if (cartProd.SKUInfo.Price != cartListing.ListPrice.ToDouble())
                        {
                            cartProd.SKUInfo.Price = cartListing.ListPrice.ToDouble();
                            needsUpdate = true;
                        }
                        if (cartProd.SKUInfo.RetailPrice != cartListing.Msrp.ToDouble())
                        {
                            cartProd.SKUInfo.RetailPrice = cartListing.Msrp.ToDouble();
                            needsUpdate = true;
                        }
                        if (cartProd.SKUInfo.SalePrice != cartListing.SalePrice.ToDouble())
                        {
                            cartProd.SKUInfo.SalePrice = cartListing.SalePrice.ToDouble();
                            needsUpdate = true;
                        }
                        if (cartProd.SKUInfo.OnSale != cartListing.OnSale)
                        {
                            cartProd.SKUInfo.OnSale = cartListing.OnSale;
                            needsUpdate = true;
                        }
                        if (cartProd.DisplayText != cartListing.PriceDisplayText.ToNonNullString())
                        {
                            cartProd.DisplayText = cartListing.PriceDisplayText.ToNonNullString();
                            needsUpdate = true;
                        }
                        if (cartProd.SKUInfo.Stock != cartListing.Quantity.ToDouble())
                        {
                            cartProd.SKUInfo.Stock = cartListing.Quantity.ToDouble();
                            needsUpdate = true;
                        }
                        if (cartProd.MFGID != cartListing.MfgPartNo)
                        {
                            cartProd.MFGID = cartListing.MfgPartNo;
                            needsUpdate = true;
                        }
                        if (cartProd.ShortDescription != cartListing.ShortDescription)
                        {
                            cartProd.ShortDescription = cartListing.ShortDescription;
                            needsUpdate = true;
                        }
                        if (cartProd.MainImageFile != cartListing.PrimaryImageUrl.ToNonNullString())
                        {
                            cartProd.MainImageFile = cartListing.PrimaryImageUrl.ToNonNullString();
                            needsUpdate = true;
                        }
                        if (cartProd.MainImageCaption != cartListing.PrimaryImageCaption.ToNonNullString())
                        {
                            cartProd.MainImageCaption = cartListing.PrimaryImageCaption.ToNonNullString();
                            needsUpdate = true;
                        }
                        if (cartProd.ThumbnailFile != cartListing.ThumbnailUrl.ToNonNullString())
                        {
                            cartProd.ThumbnailFile = cartListing.ThumbnailUrl.ToNonNullString();
                            needsUpdate = true;
                        }
                        // ManufacturerID is compared with the id resolved above, not with a value
                        // held on the listing.
                        if (cartProd.ManufacturerID != (int)mfgId)
                        {
                            cartProd.ManufacturerID = (int)mfgId;
                            needsUpdate = true;
                        }
                        if (cartProd.GTIN != cartListing.Upc.ToNonNullString())
                        {
                            cartProd.GTIN = cartListing.Upc.ToNonNullString();
                            needsUpdate = true;
                        }

                        // InventoryControl is forced to -1 on every call, and needsUpdate with it,
                        // so every product that reaches this point is sent to 3dCart even if no
                        // other field changed.
                        cartProd.InventoryControl = -1; //allow backorder & display out of stock
                        needsUpdate = true;

                        //verify any category change
                        bool catsNeedsUpdate = false;
                        // Category lists are compared by count and then position by position, so
                        // order matters. [12, 40] against [12, 41] or against [40, 12] both count
                        // as changed, and the whole list is replaced.
                        if (cartProd.CategoryList.Count() != cats.Count())
                        {
                            catsNeedsUpdate = true;
                        }
                        else
                        {
                            int c = 0;
                            foreach (Category cat in cats)
                            {
                                if (cartProd.CategoryList[c] == null || cartProd.CategoryList[c].CategoryID != cat.CategoryID)
                                {
                                    catsNeedsUpdate = true;
                                    break;
                                }
                                c++;
                            }
                        }
                        if (catsNeedsUpdate)
                        {
                            cartProd.CategoryList = cats;
                            needsUpdate = true;
                        }

                        if (cartProd.NotForSale != cartListing.ProductNotForSale)
                        {
                            cartProd.NotForSale = cartListing.ProductNotForSale;
                            needsUpdate = true;
                        }
                        if (cartProd.Hide != cartListing.HideProduct)
                        {
                            cartProd.Hide = cartListing.HideProduct;
                            needsUpdate = true;
                        }

                        // A missing ship weight is compared and sent as 0.
                        if (cartProd.Weight != (cartListing.ShipWeight != null ? (double)cartListing.ShipWeight : 0))
                        {
                            cartProd.Weight = (cartListing.ShipWeight != null ? (double)cartListing.ShipWeight : 0);
                            needsUpdate = true;
                        }
                        if (cartProd.Height != cartListing.Height.ToDouble())
                        {
                            cartProd.Height = cartListing.Height.ToDouble();
                            needsUpdate = true;
                        }
                        if (cartProd.Width != cartListing.Width.ToDouble())
                        {
                            cartProd.Width = cartListing.Width.ToDouble();
                            needsUpdate = true;
                        }
                        if (cartProd.Depth != cartListing.Depth.ToDouble())
                        {
                            cartProd.Depth = cartListing.Depth.ToDouble();
                            needsUpdate = true;
                        }
                        if (cartProd.FreeShipping != cartListing.FreeShipping)
                        {
                            cartProd.FreeShipping = cartListing.FreeShipping;
                            needsUpdate = true;
                        }
                        if (cartProd.RedeemPoints != cartListing.RewardRedeemPoints)
                        {
                            cartProd.RedeemPoints = cartListing.RewardRedeemPoints;
                            needsUpdate = true;
                        }
                        if (cartProd.Description != cartListing.ProductOverview)
                        {
                            cartProd.Description = cartListing.ProductOverview;
                            needsUpdate = true;
                        }
                        // The ExtraField slots carry store-specific content; the trailing comments
                        // give what each slot holds.
                        if (cartProd.ExtraField2 != cartListing.ProductType)  //Product Type
                        {
                            cartProd.ExtraField2 = cartListing.ProductType;
                            needsUpdate = true;
                        }
                        if (cartProd.ExtraField6 != cartListing.ProductDetailedSpecs)
                        {
                            cartProd.ExtraField6 = cartListing.ProductDetailedSpecs; //Product Detail Specs
                            needsUpdate = true;
                        }
                        // ExtraField7 always holds the same fixed placeholder text for a review
                        // widget, matching the placeholder column in the CSV export.
                        if (cartProd.ExtraField7 != "Placeholder for TestFreaks Review Widget")
                        {
                            cartProd.ExtraField7 = "Placeholder for TestFreaks Review Widget"; //Place Holder for TestFreaks Review Widget
                            needsUpdate = true;
                        }
                        if (cartProd.ExtraField8 != cartListing.AboutTheBrand.ToNonNullString())
                        {
                            cartProd.ExtraField8 = cartListing.AboutTheBrand.ToNonNullString(); // About the Brand
                            needsUpdate = true;
                        }
                        if (cartProd.ExtraField12 != cartListing.SearchSpringCategoryNavigation)
                        {
                            cartProd.ExtraField12 = cartListing.SearchSpringCategoryNavigation; // SearchSpring Category Navigation
                            needsUpdate = true;
                        }
                        if (cartProd.ExtraField13 != cartListing.SearchSpringFilters)
                        {
                            cartProd.ExtraField13 = cartListing.SearchSpringFilters; // SearchSpring Filters
                            needsUpdate = true;
                        }
                        if (cartProd.Title != cartListing.MetaTitle)
                        {
                            cartProd.Title = cartListing.MetaTitle;
                            needsUpdate = true;
                        }
                        if (cartProd.CustomFileName != cartListing.MetaFileName)
                        {
                            cartProd.CustomFileName = cartListing.MetaFileName;
                            needsUpdate = true;
                        }
                        if (cartProd.MetaTags != cartListing.MetaDescription)
                        {
                            cartProd.MetaTags = cartListing.MetaDescription;
                            needsUpdate = true;
                        }

                        if (needsUpdate)
                        {
                            cartProd.LastUpdate = DateTime.Now;

                            // A product fetched from 3dCart carries a non-zero CatalogID and is
                            // updated; otherwise it is inserted. The id returned from the insert
                            // is saved against the SearchSpring row for this listing and
                            // SalesChannelId. That stored id is what lets
                            // GetUpdatedSearchSpringProducts include the product in later
                            // price/qty files.
                            if (cartProd.SKUInfo.CatalogID != 0)
                            {
                                retValue = service.UpdateProduct(cartProd, out error);
                            }
                            else
                            {
                                catalogId = null;
                                retValue = service.InsertProduct(cartProd, out catalogId, out error);
                                if (catalogId != null)
                                {
                                    int productListingSalesChannelId;
                                    using (ProductListingSalesChannelRepository repo = new ProductListingSalesChannelRepository())
                                    {
                                        // If no listing-channel row is found here, the dereference
                                        // throws. The catch below then sets error, but the
                                        // insert's retValue is still returned.
                                        productListingSalesChannelId = repo.FindByProductListingIdAndSalesChannelId(cartListing.ProductListingId, this.SalesChannelId).ProductListingSalesChannelId;
                                    }
                                    using (SearchSpringProductRepository repo = new SearchSpringProductRepository())
                                    {
                                        repo.UpdateCatalogId(productListingSalesChannelId, (int)catalogId, BLL.General.ProcessorUserId);
                                    }
                                }
                            }
                        }
                        else
                        {
                            retValue = true;
                        }
                    }
                }
                else
                {
                    error = "3dCartProduct is null";
                }
            }
            catch (Exception ex)
            {
                // An exception leaves retValue as it was, which is false unless it was thrown
                // after a successful service call.
                error = "An error occured while trying to update 3dCart Product: " + ex.Message;
            }
            return retValue;
        }

        /// <summary>
        /// Turns a '&gt;'-separated category path into 3dCart category ids, walking from the root.
        /// Each level is looked up by name under the previous level's id, starting at parent 0. For
        /// example, "Computers &gt; Laptops" looks up Computers under 0, say id 12, then Laptops
        /// under 12. A level that is not found throws with the lookup message, and the whole path
        /// is retried, up to four attempts.
        /// </summary>
        private List<Category> Get3DCartCategories(String categories, Cart3dWebServiceClient cartService, out String error)
        {
            List<Category> cat3dList = new List<Category>();
            List<String> cat4 = new List<string>();
            String er = null;
            error = null;
            Boolean error3 = false;
            int attempt = 0;

            while (!error3 && attempt < 4)
            {
                try
                {
                    attempt++;
                    // Cleared at each attempt, so ids from a failed attempt are not repeated by
                    // the next one.
                    cat3dList.Clear();

                    // Segments are trimmed, so "A>B" and "A > B" resolve the same way.
                    String[] cats = categories.Split('>').Select(s => s.Trim()).ToArray();
                    int parentId = 0;
                    for (int c = 0; c < cats.Length; c++)
                    {
                        int? catId = cartService.GetCategoryIdByName(cats[c], parentId, out er);
                        if (catId != null)
                        {
                            cat3dList.Add(new Category { CategoryID = (int)catId, CategoryName = cats[c] });
                        }
                        else
                        {
                            throw new Exception(er);
                        }
                        // Each found id becomes the parent for the next segment, so a name is
                        // matched only under its own parent.
                        parentId = (int)catId;
                    }
                    error3 = true;
                }
                catch (Exception ex)
                {
                    // error is filled only when the third attempt fails; failures on other
                    // attempts leave it as it was.
                    if (attempt == 3)
                    {
                        error = "An error occured attempting to find CategoryIDs for " + categories + ": " + ex.Message;
                    }
                }
            }

            return cat3dList;
        }

        /// <summary>
        /// Finds a manufacturer id by name and creates the manufacturer when the name is unknown,
        /// with up to four attempts. An exception, or a failed insert that reports a message, is
        /// caught, wrapped into error, and retried. A failed insert with no message ends the loop
        /// with a null id.
        /// </summary>
        private int? Get3DCartMfgId(String mfgName, Cart3dWebServiceClient cartService, out String error)
        {
            int? mfgId = null;
            error = null;

            Boolean error3 = false;
            int attempt = 0;
            while (!error3 && attempt < 4)
            {
                try
                {
                    attempt++;
                    // Each attempt starts with a fresh lookup, so a manufacturer that an earlier
                    // attempt did insert is found on retry rather than inserted again.
                    mfgId = cartService.GetMfgIdByName(mfgName, out error);
                    if (mfgId == null)
                    {
                        int? mfgIdReturned = null;
                        Manufacturer mfg = new Manufacturer();
                        mfg.ManufacturerName = mfgName;
                        mfg.LastUpdate = DateTime.Now;
                        if (cartService.InsertManufacturer(mfg, out mfgIdReturned, out error))
                        {
                            mfgId = mfgIdReturned;
                            error3 = true;
                        }
                        else if (!String.IsNullOrEmpty(error))
                        {
                            throw new Exception(error);
                        }
                    }
                    error3 = true;
                }
                catch (Exception ex)
                {
                    // The wrapped message replaces the service's own error text and names the
                    // manufacturer.
                    error = "An error occured attempting to find MfgId for " + mfgName + ": " + ex.Message;
                }
            }
            return mfgId;
        }

        /// <summary>
        /// Sorts listings into full-product or price/qty output by comparing modify dates with
        /// TaskLastRunFileDate. A product or listing change selects the full record, a quantity or
        /// list price change alone selects the price/qty record, and anything else is skipped. Each
        /// listing runs in its own try, so one failure is logged and the rest continue.
        /// </summary>
        private bool Create3dCartListings(FileExport listingsExport, FileExport stockPriceExport, List<ProductListingSalesChannel> productListings)
        {
            ReportStatus(0, "Creating 3dCart Listing Records for " + productListings.Count().ToString() + " updates");

            try
            {
                int prodListingCount = 0;
                // Reports every 100 listings up to 1000, otherwise every 500.
                int reportCount = productListings.Count() <= 1000 ? 100 : 500;
                List<ProductListingSalesChannel> productsExport = new List<ProductListingSalesChannel>();
                List<ProductListingSalesChannel> productPriceQtysExport = new List<ProductListingSalesChannel>();
                foreach (ProductListingSalesChannel productListing in productListings)
                {
                    prodListingCount++;
                    if (prodListingCount % reportCount == 0)
                    {
                        ReportStatus(0, prodListingCount.ToString() + " Product Listings processed");
                    }

                    try
                    {
                        Cart3DListing cartListing = null;

                        // The product and listing dates are checked before quantity and price, so
                        // a listing with both kinds of change goes to the full export only.
                        if ((productListing.ProductModifyDate > TaskLastRunFileDate || productListing.ProductListing.ModifyDate > TaskLastRunFileDate))
                        {
                            if (cartListing.Initialized)
                            {
                                //get all
                                if (WriteRecordToExportFile(listingsExport, cartListing))
                                {
                                    //successful
                                }
                                else
                                {
                                    AddError("An error occured while trying to write ProductListing " + productListing.ProductListingId.ToString() + ". Update Price & Qty");
                                    if (cartListing.Initialized)
                                    {
                                        if (WriteRecordToExportFile(stockPriceExport, cartListing))
                                        {
                                            //successful
                                        }
                                        else
                                        {
                                            AddError("An error occured while trying to write StockAndPriceListing " + productListing.ProductListingId.ToString());
                                        }
                                    }
                                    else
                                    {
                                        AddError("An error occured while trying to initialize 3DCart Listing for ProductListing " + productListing.ProductListingId.ToString());
                                    }
                                }
                            }
                            else
                            {
                                if (productListing.CreateDate == productListing.ModifyDate) //brand new - will get inventory information in an additional upload
                                {
                                    AddError("An error occured while trying to initialize 3dCart Listing for ProductListing " + productListing.ProductListingId.ToString() + ". Brand New Listing - exclude from export.");
                                }
                                else
                                {
                                    AddError("An error occured while trying to initialize 3dCart Listing for ProductListing " + productListing.ProductListingId.ToString() + ". Update Price & Quantity Listing.");
                                    if (cartListing.Initialized)
                                    {
                                        if (WriteRecordToExportFile(stockPriceExport, cartListing))
                                        {
                                            //successful
                                        }
                                        else
                                        {
                                            AddError("An error occured while trying to write StockAndPriceListing " + productListing.ProductListingId.ToString());
                                        }
                                    }
                                    else
                                    {
                                        AddError("An error occured while trying to initialize 3DCart Listing for ProductListing " + productListing.ProductListingId.ToString());
                                    }
                                }
                            }
                        }
                        else if ((productListing.QuantityModifyDate > TaskLastRunFileDate || productListing.ListPriceModifyDate > TaskLastRunFileDate))
                        {
                            //get stock & price
                            if (cartListing.Initialized)
                            {
                                if (!WriteRecordToExportFile(stockPriceExport, cartListing))
                                {
                                    AddError("An error occured while trying to write StockAndPriceListing " + productListing.ProductListingId.ToString());
                                }
                                else
                                {
                                    //successful
                                }
                            }
                            else
                            {
                                AddError("An error occured while trying to initialize 3DCart Listing for ProductListing " + productListing.ProductListingId.ToString());
                            }
                        }
                        else
                        {
                            //do not export - no changes
                        }
                    }
                    catch (Exception ex)
                    {
                        AddError("An error occured while trying to create 3DCart Listing for ProductListingId " + productListing.ProductListingId.ToString() + ".<br />Error: " + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                AddError("An error occured while Creating 3DCart Listings.<br />Error: " + ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds one 11-column price/qty row from a SearchSpring product, in the order of the
        /// PRICEQTY header in CreateExportFile: id, list price, sale price, on-sale flag, MSRP,
        /// stock, redeem points, hide, not-for-sale, display text and weight. Any exception,
        /// including a null NotForSale read through .Value, is logged and gives false.
        /// </summary>
        private bool WriteRecordToExportFile(FileExport fileExport, SearchSpringProduct productUpdate)
        {
            try
            {
                String sep = ",";

                StringBuilder itemLine = new StringBuilder();

                itemLine.Append(productUpdate.ProductListingId.ToString().ToStringForCsvFile() + sep);
                // N2 gives two decimals with the current culture's group separator, so 1234.5
                // becomes "1,234.50" in en-US, which contains the same character as sep. Such
                // values pass through ToStringForCsvFile before they are joined.
                itemLine.Append(productUpdate.ListPrice.ToString("N2").ToStringForCsvFile() + sep);
                // A missing sale price or MSRP is written as a literal "0.00" that skips
                // ToStringForCsvFile, and booleans become 1 or 0.
                itemLine.Append((productUpdate.SalePrice.HasValue ? productUpdate.SalePrice.Value.ToString("N2").ToStringForCsvFile() : "0.00") + sep);
                itemLine.Append(productUpdate.OnSale ? "1" + sep : "0" + sep);
                itemLine.Append((productUpdate.Msrp.HasValue ? productUpdate.Msrp.Value.ToString("N2").ToStringForCsvFile() : "0.00") + sep);
                itemLine.Append(productUpdate.QtyInStock.ToString().ToStringForCsvFile() + sep);
                itemLine.Append(productUpdate.RedeemPoints.ToString().ToStringForCsvFile() + sep);
                itemLine.Append(productUpdate.HideProduct ? "1".ToStringForCsvFile() + sep : "0".ToStringForCsvFile() + sep);
                itemLine.Append(productUpdate.NotForSale.Value ? "1".ToStringForCsvFile() + sep : "0".ToStringForCsvFile() + sep);
                itemLine.Append(productUpdate.PriceDisplayText.ToStringForCsvFile() + sep);
                // The last column has no trailing separator, and a missing weight leaves it empty.
                itemLine.Append(productUpdate.ShippingWeight.HasValue ? productUpdate.ShippingWeight.Value.ToString().ToStringForCsvFile() : "");


                // WriteRowToTempFile also receives the listing id, and a false return is logged
                // with that id.
                if (!fileExport.WriteRowToTempFile(itemLine.ToString(), productUpdate.ProductListingId.ToString()))
                {
                    AddError("An error occured while writing 3DCart stock & price record to file for ProductListingId " + productUpdate.ProductListingId.ToString());
                    return false;
                }
            }
            catch (Exception ex)
            {
                AddError("An error occured while writing 3DCart record to file for ProductListingId " + productUpdate.ProductListingId.ToString() + ".<br />Error: " + ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes one row for a Cart3DListing, with the layout chosen by the export file name.
        /// Names containing COMPLETELISTINGSEXPORT get the 35-column full product row, and names
        /// containing PRICEQTY get the price/qty row. A name matching neither writes nothing and
        /// still returns true. If the name keeps the base given in DoWork,
        /// BuyCalvinoCompleteListingsPriceQtyExport matches only PRICEQTY, because the letters
        /// between COMPLETELISTINGS and EXPORT break the first pattern.
        /// </summary>
        private bool WriteRecordToExportFile(FileExport fileExport, Cart3DListing listing)
        {
            try
            {
                String sep = ",";
                StringBuilder itemLine = new StringBuilder();

                if (fileExport.ExportFileNameAndExtension.ToUpper().Contains("COMPLETELISTINGSEXPORT"))
                {
                    // Columns match the COMPLETELISTINGSEXPORT header order in CreateExportFile
                    // one for one, so adding or moving a column means changing both places.
                    itemLine.Append(listing.ProductListingId.ToString().ToStringForCsvFile() + sep);
                    itemLine.Append(listing.ProductTitle.ToStringForCsvFile() + sep);
                    itemLine.Append(listing.Categories.ToStringForCsvFile() + sep);
                    itemLine.Append(listing.MfgPartNo.ToStringForCsvFile() + sep);
                    itemLine.Append(listing.MfgName.ToStringForCsvFile() + sep);
                    itemLine.Append(listing.ListPrice.ToString("N2").ToStringForCsvFile() + sep);
                    itemLine.Append((listing.Msrp.HasValue ? listing.Msrp.Value.ToString("N2") : "0.00").ToStringForCsvFile() + sep);
                    itemLine.Append((listing.SalePrice.HasValue ? listing.SalePrice.Value.ToString("N2") : "0.00").ToStringForCsvFile() + sep);
                    itemLine.Append((listing.OnSale ? "1".ToStringForCsvFile() + sep : "0".ToStringForCsvFile() + sep));
                    itemLine.Append(listing.Quantity.ToString().ToStringForCsvFile() + sep);
                    itemLine.Append(listing.ShipWeight.ToString().ToStringForCsvFile() + sep);
                    itemLine.Append(listing.Width.ToStringForCsvFile() + sep);
                    itemLine.Append(listing.Height.ToStringForCsvFile() + sep);
                    itemLine.Append(listing.Depth.ToStringForCsvFile() + sep);
                    itemLine.Append(listing.ShortDescription.ToStringForCsvFile() + sep);
                    itemLine.Append(listing.ProductOverview.ToStringForCsvFile() + sep);
                    itemLine.Append(listing.AboutTheBrand.ToStringForCsvFile() + sep);
                    // Detailed specs fall back to the product title when they are null or empty.
                    itemLine.Append(((!String.IsNullOrEmpty(listing.ProductDetailedSpecs) ?
                                    listing.ProductDetailedSpecs.ToStringForCsvFile() + sep : listing.ProductTitle.ToStringForCsvFile() + sep)));
                    itemLine.Append(listing.ThumbnailUrl.ToStringForCsvFile() + sep);
                    itemLine.Append(listing.PrimaryImageUrl.ToStringForCsvFile() + sep);
                    itemLine.Append(listing.PrimaryImageCaption.ToStringForCsvFile() + sep);
                    itemLine.Append(listing.FreeShipping ? "1".ToStringForCsvFile() + sep : "0".ToStringForCsvFile() + sep);
                    itemLine.Append(listing.Upc.ToStringForCsvFile() + sep);
                    itemLine.Append(listing.ProductType.ToStringForCsvFile() + sep);
                    itemLine.Append(listing.RewardRedeemPoints.ToString().ToStringForCsvFile() + sep);
                    itemLine.Append(listing.PriceDisplayText.ToStringForCsvFile() + sep);
                    itemLine.Append(listing.SearchSpringCategoryNavigation.ToStringForCsvFile() + sep);
                    itemLine.Append(listing.SearchSpringFilters.ToStringForCsvFile() + sep);
                    itemLine.Append(listing.HideProduct ? "1".ToStringForCsvFile() + sep : "0".ToStringForCsvFile() + sep);
                    itemLine.Append(listing.ProductNotForSale ? "1".ToStringForCsvFile() + sep : "0".ToStringForCsvFile() + sep);
                    // Back orders map to 1 and otherwise -1, under the show-out-of-stock header.
                    // The review column is a fixed placeholder written without CSV encoding.
                    itemLine.Append(listing.AllowBackOrders ? "1".ToStringForCsvFile() + sep : "-1".ToStringForCsvFile() + sep);
                    itemLine.Append("Placeholder for TestFreaks Review Widget" + sep);
                    itemLine.Append(listing.MetaTitle.ToStringForCsvFile() + sep);
                    itemLine.Append(listing.MetaFileName.ToStringForCsvFile() + sep);
                    itemLine.Append(listing.MetaDescription.ToStringForCsvFile());

                    if (!fileExport.WriteRowToTempFile(itemLine.ToString(), listing.ProductListingId.ToString()))
                    {
                        AddError("An error occured while writing 3DCart record to file for ProductListingId " + listing.ProductListingId.ToString());
                        return false;
                    }
                }
                else if (fileExport.ExportFileNameAndExtension.ToUpper().Contains("PRICEQTY"))
                {
                    // This layout writes nine columns: id, list price, MSRP ("0.00" when missing),
                    // quantity, redeem points, hide, not-for-sale, display text and free shipping.
                    itemLine.Append(listing.ProductListingId.ToString().ToStringForCsvFile() + sep);
                    itemLine.Append(listing.ListPrice.ToString("N2").ToStringForCsvFile() + sep);
                    itemLine.Append((listing.Msrp.HasValue ? listing.Msrp.Value.ToString("N2").ToStringForCsvFile() + sep : "0.00" + sep));
                    itemLine.Append(listing.Quantity.ToString().ToStringForCsvFile() + sep);
                    itemLine.Append(listing.RewardRedeemPoints.ToString().ToStringForCsvFile() + sep);
                    itemLine.Append(listing.HideProduct ? "1".ToStringForCsvFile() + sep : "0".ToStringForCsvFile() + sep);
                    itemLine.Append(listing.ProductNotForSale ? "1".ToStringForCsvFile() + sep : "0".ToStringForCsvFile() + sep);
                    itemLine.Append(listing.PriceDisplayText.ToStringForCsvFile() + sep);
                    itemLine.Append(listing.FreeShipping ? "1".ToStringForCsvFile() : "0".ToStringForCsvFile());

                    if (!fileExport.WriteRowToTempFile(itemLine.ToString(), listing.ProductListingId.ToString()))
                    {
                        AddError("An error occured while writing 3DCart stock & price record to file for ProductListingId " + listing.ProductListingId.ToString());
                        return false;
                    }
                }

            }
            catch (Exception ex)
            {
                AddError("An error occured while writing 3DCart record to file for ProductListingId " + listing.ProductListingId.ToString() + ".<br />Error: " + ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Creates the temp file with a header row chosen by the same file-name tests the row
        /// writer uses, and returns CreateTempFile's result. Only names containing PRICEQTY or
        /// COMPLETELISTINGSEXPORT get headers; any other name passes an empty header. Exceptions
        /// are logged and give false, which in DoWork stops the price/qty branch before any rows
        /// are written.
        /// </summary>
        private bool CreateExportFile(FileExport fileExport)
        {
            String sep = ",";
            bool successful = false;

            try
            {
                StringBuilder itemLine = new StringBuilder();

                if (fileExport.ExportFileNameAndExtension.ToUpper().Contains("COMPLETELISTINGSEXPORT"))
                {
                    // 35 header names, with no separator after the last one.
                    itemLine.Append(Cart3DListingExportFileHeader.ProductListingIdHeader + sep);
                    itemLine.Append(Cart3DListingExportFileHeader.ProductTitleHeader + sep);
                    itemLine.Append(Cart3DListingExportFileHeader.CategoriesHeader + sep);
                    itemLine.Append(Cart3DListingExportFileHeader.MfgPartNoHeader + sep);
                    itemLine.Append(Cart3DListingExportFileHeader.MfgNameHeader + sep);
                    itemLine.Append(Cart3DListingExportFileHeader.ListPriceHeader + sep);
                    itemLine.Append(Cart3DListingExportFileHeader.MsrpHeader + sep);
                    itemLine.Append(Cart3DListingExportFileHeader.SalesPriceHeader + sep);
                    itemLine.Append(Cart3DListingExportFileHeader.OnSaleHeader + sep);
                    itemLine.Append(Cart3DListingExportFileHeader.StockQtyHeader + sep);
                    itemLine.Append(Cart3DListingExportFileHeader.WeightHeader + sep);
                    itemLine.Append(Cart3DListingExportFileHeader.WidthHeader + sep);
                    itemLine.Append(Cart3DListingExportFileHeader.HeightHeader + sep);
                    itemLine.Append(Cart3DListingExportFileHeader.DepthHeader + sep);
                    itemLine.Append(Cart3DListingExportFileHeader.ShortDescriptionHeader + sep);
                    itemLine.Append(Cart3DListingExportFileHeader.ProductOverviewHeader + sep);
                    itemLine.Append(Cart3DListingExportFileHeader.AboutTheBrandHeader + sep);
                    itemLine.Append(Cart3DListingExportFileHeader.ProductDetailedSpecsHeader + sep);
                    itemLine.Append(Cart3DListingExportFileHeader.ThumbnailUrlHeader + sep);
                    itemLine.Append(Cart3DListingExportFileHeader.PrimaryImageUrlHeader + sep);
                    itemLine.Append(Cart3DListingExportFileHeader.PrimaryImageCaptionHeader + sep);
                    itemLine.Append(Cart3DListingExportFileHeader.FreeShippingHeader + sep);
                    itemLine.Append(Cart3DListingExportFileHeader.UpcHeader + sep);
                    itemLine.Append(Cart3DListingExportFileHeader.ProductTypeHeader + sep);
                    itemLine.Append(Cart3DListingExportFileHeader.RewardRedeemPointsHeader + sep);
                    itemLine.Append(Cart3DListingExportFileHeader.PriceDisplayTextHeader + sep);
                    itemLine.Append(Cart3DListingExportFileHeader.SearchSpringCategoryNavigation + sep);
                    itemLine.Append(Cart3DListingExportFileHeader.SearchSpringFilterHeader + sep);
                    itemLine.Append(Cart3DListingExportFileHeader.HideProductHeader + sep);
                    itemLine.Append(Cart3DListingExportFileHeader.ProductNotForSaleHeader + sep);
                    itemLine.Append(Cart3DListingExportFileHeader.ShowOutOfStockHeader + sep);
                    itemLine.Append(Cart3DListingExportFileHeader.TestFreaksReviewHeader + sep);
                    itemLine.Append(Cart3DListingExportFileHeader.MetaTitleHeader + sep);
                    itemLine.Append(Cart3DListingExportFileHeader.MetaFileNameHeader + sep);
                    itemLine.Append(Cart3DListingExportFileHeader.MetaDescriptionHeader);
                }
                else if (fileExport.ExportFileNameAndExtension.ToUpper().Contains("PRICEQTY"))
                {
                    // 11 header names, in the column order of the SearchSpring row writer.
                    itemLine.Append(Cart3DListingExportFileHeader.ProductListingIdHeader + sep);
                    itemLine.Append(Cart3DListingExportFileHeader.ListPriceHeader + sep);
                    itemLine.Append(Cart3DListingExportFileHeader.SalesPriceHeader + sep);
                    itemLine.Append(Cart3DListingExportFileHeader.OnSaleHeader + sep);
                    itemLine.Append(Cart3DListingExportFileHeader.MsrpHeader + sep);
                    itemLine.Append(Cart3DListingExportFileHeader.StockQtyHeader + sep);
                    itemLine.Append(Cart3DListingExportFileHeader.RewardRedeemPointsHeader + sep);
                    itemLine.Append(Cart3DListingExportFileHeader.HideProductHeader + sep);
                    itemLine.Append(Cart3DListingExportFileHeader.ProductNotForSaleHeader + sep);
                    itemLine.Append(Cart3DListingExportFileHeader.PriceDisplayTextHeader + sep);
                    itemLine.Append(Cart3DListingExportFileHeader.WeightHeader);
                }

                successful = fileExport.CreateTempFile(itemLine.ToString());

            }
            catch (Exception ex)
            {
                AddError("An error occured while trying to create Export File: " + ex.Message);
                successful = false;
            }
            return successful;
        }

        /// <summary>
        /// Returns SearchSpring rows modified after TaskLastRunFileDate that already have a 3dCart
        /// catalog id, so products never inserted into 3dCart are left out. On failure it logs,
        /// marks the task Failed and returns null.
        /// </summary>
        private List<SearchSpringProduct> GetUpdatedSearchSpringProducts()
        {
            ReportStatus(0, "Getting Updates from SearchSpring Products");

            List<SearchSpringProduct> updateList = null;
            try
            {
                using (SearchSpringProductRepository repo = new SearchSpringProductRepository())
                {
                    // ToList runs the query inside the using block, before the repository is
                    // disposed.
                    updateList = repo.All.Where(s => s.ModifyDate > TaskLastRunFileDate && s.CatalogId != null).ToList();

                }

            }
            catch (Exception ex)
            {
                AddError("An error occured while getting pdates from SearchSpring Products.<br />Error: " + ex.Message);
                TaskStatus = TaskStatusEnum.Failed;
            }
            return updateList;
        }

        /// <summary>
        /// Loads listing-channel rows of this sales channel that changed since TaskLastRunFileDate.
        /// Only "Product" and "QuantityAndPrice" run a query; "Quantity", "Price", "All" and
        /// unknown values return null. On failure it logs, marks the task Failed and returns null.
        /// </summary>
        private List<ProductListingSalesChannel> GetProductListingUpdates(String type)
        {
            ReportStatus(0, "Getting " + type + " Product Listing Updates");

            List<ProductListingSalesChannel> updateList = null;
            try
            {
                using (ProductListingSalesChannelRepository repo = new ProductListingSalesChannelRepository())
                {
                    switch (type)
                    {
                        case "Product":
                            // TaskLastRunFileDate.Value throws when no file date is stored, and
                            // the catch turns that into Failed. The second ordering call starts a
                            // new primary sort, so the list comes back ordered by
                            // ProductListingSalesChannelId descending.
                            updateList = repo.AllProductListingProductUpdatesForSalesChannel(TaskLastRunFileDate.Value, SalesChannelId)
                                                        .OrderBy(p => p.ProductListingId)
                                                        .OrderByDescending(p => p.ProductListingSalesChannelId)
                                                        .ToList();
                            break;
                        case "Quantity":
                            break;
                        case "Price":
                            break;
                        case "QuantityAndPrice":
                            updateList = repo.AllProductListingPriceAndQtyUpdatesForSalesChannel(TaskLastRunFileDate.Value, this.SalesChannelId)
                                                        .OrderBy(p => p.ProductListingId)
                                                        .ToList();
                            break;
                        case "All":
                            break;
                    }

                }

            }
            catch (Exception ex)
            {
                AddError("An error occured while retrieving " + type + " Product Listing Updates.<br />Error: " + ex.Message);
                TaskStatus = TaskStatusEnum.Failed;
            }
            return updateList;
        }

        /// <summary>
        /// Runs the database-side preparation for the task. For price/qty, three repository
        /// procedures run in order, each in its own try, so a failure in one still lets the next
        /// run; any failure returns false and sets Failed, and DoWork then skips all export work.
        /// For product, listings are created and categories assigned, and a failure only sets
        /// CompletedWithErrors and still returns true. Other task names, including the combined
        /// task, do nothing and return true.
        /// </summary>
        private bool CreateListingsExportData()
        {
            Boolean retValue = true;
            switch (TaskName)
            {
                case "3dCartListingPriceQtyUpdates":
                    ReportStatus(0, "Creating 3dCart Price & Qty File");
                    try
                    {
                        using (SalesChannelRespository repo = new SalesChannelRespository())
                        {
                            // The false flag here and true in the product case is the only
                            // difference between the two calls.
                            repo.CreateBuyCalvinoInventoryListings(this.TaskId, this.SalesChannelId, this.ZeroQtyExport, CurrentTaskRunDate, false, BLL.General.ProcessorUserId);
                        }
                    }
                    catch (Exception ex)
                    {
                        // GetBaseException adds the innermost exception's full text, which usually
                        // holds the database error behind a wrapped failure.
                        AddError("An error occured while trying to Create 3dCart Price & Qty File.<br />Error: " + ex.Message + ". Base Exception: " + ex.GetBaseException().ToString());
                        retValue = false;
                        TaskStatus = TaskStatusEnum.Failed;
                    }
                    ReportStatus(0, "Performing SearchSpring Product Updates");
                    try
                    {
                        using (SalesChannelRespository repo = new SalesChannelRespository())
                        {
                            repo.PerformBuyCalvinoSearchSpringProductUpdates(CurrentTaskRunDate);
                        }
                    }
                    catch (Exception ex)
                    {
                        AddError("An error occured while trying to Perform SearchSpring Product Updates.<br />Error: " + ex.Message + ". Base Exception: " + ex.GetBaseException().ToString());
                        retValue = false;
                        TaskStatus = TaskStatusEnum.Failed;
                    }
                    // The Google feed procedure runs last, after the SearchSpring updates, using
                    // the same run date.
                    ReportStatus(0, "Performing Google Feed Product Updates");
                    try
                    {
                        using (SalesChannelRespository repo = new SalesChannelRespository())
                        {
                            repo.PerformBuyCalvinoGoogleFeedProductUpdates(CurrentTaskRunDate);
                        }

                    }
                    catch (Exception ex)
                    {
                        AddError("An error occured while trying to Perform Google Feed Product Updates.<br />Error: " + ex.Message + ". Base Exception: " + ex.GetBaseException().ToString());
                        retValue = false;
                        TaskStatus = TaskStatusEnum.Failed;
                    }
                    break;
                case "3dCartListingProductUpdates":
                    ReportStatus(0, "Creating 3dCart Product Updates");
                    try
                    {
                        using (SalesChannelRespository repo = new SalesChannelRespository())
                        {
                            repo.CreateBuyCalvinoInventoryListings(this.TaskId, this.SalesChannelId, this.ZeroQtyExport, CurrentTaskRunDate, true, BLL.General.ProcessorUserId);
                        }
                    }
                    catch (Exception ex)
                    {
                        AddError("An error occured while trying to Create 3dCart Product Updates.<br />Error: " + ex.Message + "  --- Base Exception:" + ex.GetBaseException().ToString());
                        // retValue stays true, so the product push still runs. CompletedWithErrors
                        // set here survives DoWork's finally block, which only replaces Unkown.
                        retValue = true;
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                    }
                    // Category assignment runs even after a failed listing creation, and it runs
                    // before the product push because that push skips unclassified listings.
                    AssignBuyCalvinoCategoryIds();
                    break;
                default:
                    break;
            }


            return retValue;
        }

        /// <summary>
        /// Gives each listing of this sales channel that lacks a marketplace classification one
        /// from the product service lookup; the result feeds the classification check in
        /// Create3dCartListingsProductDetails. A lookup error is logged, but a returned
        /// classification is still saved. Update failures are caught per listing. An exception in
        /// the lookup call itself, such as a null SourceProductId or MarketplaceId read through
        /// .Value, reaches the outer catch and stops the remaining listings.
        /// </summary>
        private void AssignBuyCalvinoCategoryIds()
        {
            ReportStatus(0, "Assigning BuyCALVINO Categories");
            List<ProductListingSalesChannel> productListings = null;

            BuyCalvinoProductService buyCalvinoProductService = new BuyCalvinoProductService(BLL.General.ProcessorUserId);
            try
            {
                using (ProductListingSalesChannelRepository repo = new ProductListingSalesChannelRepository())
                {
                    productListings = repo.FindUndefinedMarketplaceClassificationListingsBySalesChannelId(SalesChannelId).ToList();
                }

                ReportStatus(0, "Assigning BuyCALVINO categories for " + productListings.Count().ToString() + " listings");

                int prodListingCount = 0;
                foreach (ProductListingSalesChannel productListing in productListings)
                {
                    prodListingCount++;
                    // A progress line every 500 listings.
                    if (prodListingCount % 500 == 0)
                    {
                        ReportStatus(0, prodListingCount.ToString() + " records processed");
                    }
                    String error = null;
                    MarketplaceProductClassification cat = buyCalvinoProductService.GetBuyCalvinoMarketplaceClassification(productListing.ProductListingId, productListing.SourceProductId.Value, productListing.SalesChannel.MarketplaceId.Value, productListing.ProductListing.ProductParentId, productListing.ProductListing.EtilizeProductId, productListing.ProductListing.EtilizeCategoryId, out error);
                    if (!String.IsNullOrEmpty(error))
                    {
                        AddError("An error occured attempting to find BuyCalvino CategoryId from ProductListingId " + productListing.ProductListingId.ToString());
                    }
                    if (cat != null)
                    {
                        try
                        {
                            using (ProductListingSalesChannelRepository repo = new ProductListingSalesChannelRepository())
                            {
                                // Classification code and id are saved together, keyed by listing
                                // id and sales channel.
                                repo.UpdateMarketplaceClassification(productListing.ProductListingId, productListing.SalesChannelId, cat.ClassificationCode, cat.MarketplaceProductClassificationId, BLL.General.ProcessorUserId);
                            }
                        }
                        catch (Exception ex)
                        {
                            AddError("An error occured attempting to update MarketplaceClassification for ProductListingId " + productListing.ProductListingId.ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddError("An error occured while attempting to AssignBuyCalvinoCategoryIds. Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Reads channel and folder settings from TaskParams; it must run before any query or
        /// FileExport is built, as DoWork does. ArchiveFilePath is plain concatenation: an
        /// ExportFilePath of E:\Out\ gives E:\Out\Archive/.
        /// </summary>
        private void SetProperties()
        {
            SalesChannelId = Convert.ToInt32(TaskParams.FirstOrDefault(p => p.Key.Equals("BuyCalvinoSalesChannelId")).Value);
            ExportFilePath = TaskParams.FirstOrDefault(p => p.Key.Equals("ExportFilePath")).Value;
            ArchiveFilePath = ExportFilePath + @"Archive/";
        }
    }
}

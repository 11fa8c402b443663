/*
 * Loads a vendor's price and availability CSV into the database and turns it into product changes.
 * DoWork first reads the file name and local path from task parameters. ProcessFeedFile then
 * converts the CSV into a pipe-delimited bulk file with its own header and bulk-inserts it through
 * the repository. On success it runs category updates, product updates and new-product creation
 * before archiving the feed. The bulk file is then deleted, and the finally block mails collected
 * errors and settles the task status and run dates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using VaultDataLayer.Repositories;
using VaultDbModel;
using Calvino.EnterpriseLibrary;
using Email = Calvino.EnterpriseLibrary.Email;
using Calvino.EnterpriseLibrary.ReadWriteCsv;
using Calvino.EnterpriseLibrary.SFtp;
using Calvino.ProductLibrary;
using SyteFen.BLL;

namespace SyteFen
{
    class ArbitechPriceAvailabilityFeed:BaseFeed
    {

      public string Source = "";
      /// <summary>
      /// Full path of the downloaded CSV that CreateBulkFile reads; filled by PopulateProperties.
      /// </summary>
      public string Destination = "";
      public string FileName = "";

      public ArbitechPriceAvailabilityFeed() { }


      #region Feed Methods
      public override void DoWork()
      {
          ReportStatus(0, "Processing " + TaskName);

          CurrentTaskRunDate = DateTime.Now;

          if (FileIsReadyToBeProcessed())
          {
              // Must run before ProcessFeedFile, whose bulk file step reads Destination.
              PopulateProperties();
              ProcessFeedFile();
          }
      }

      public override void ProcessFeedFile()
      {
        // Each step's result starts Unknown and is held in its own local; the task's own
        // TaskStatus is settled in the finally block.
        TaskStatusEnum bulkInsertTask = TaskStatusEnum.Unkown;
        TaskStatusEnum processNewItemsTasks = TaskStatusEnum.Unkown;
        TaskStatusEnum processItemUpdatesTasks = TaskStatusEnum.Unkown;
        TaskStatusEnum processCategoryUpdatesTasks = TaskStatusEnum.Unkown;
        string localFilePath = null;
        string bulkFileName = null;

        try
        {

          // Both out paths are set as soon as the FileExport is built, so the bulk file name is
          // available for the delete below even when writing fails.
          bulkInsertTask = CreateBulkFile(out localFilePath, out bulkFileName);

          // If we were able to create the bulk file on the database server, then attempt performing the bulk insert
          if (bulkInsertTask == TaskStatusEnum.Completed || bulkInsertTask == TaskStatusEnum.CompletedWithErrors)
          {
            // The status is overwritten with the insert's result, so the single check below covers
            // both file creation and insert.
            bulkInsertTask = BulkInsertRecords(localFilePath);
          }

          if (bulkInsertTask == TaskStatusEnum.Completed || bulkInsertTask == TaskStatusEnum.CompletedWithErrors)
          {
            // Category updates run before product updates, and all three product steps run even if
            // an earlier one fails; each reports failure through AddError.
            processCategoryUpdatesTasks = ProcessProductCategoryUpdates();
            processItemUpdatesTasks = ProcessProductUpdates();
            
            // General.UseNewProcess chooses between the generic new-product query keyed by TaskId
            // and the vendor-specific one.
            if (General.UseNewProcess)
              processNewItemsTasks = NewProcessNewProducts();
            else
              processNewItemsTasks = ProcessNewProducts();

            ArchiveFile();
          }
          else
          {
            // A failed file creation or bulk insert skips all product work and the archive, and
            // marks the whole task Failed.
            TaskStatus = TaskStatusEnum.Failed;
          }
          
          // Deletion runs on both the success and failure paths, but is skipped when an exception
          // escapes a step above.
          DeleteFile(bulkFileName);
        }
        catch (Exception ex)
        {
          AddError("An error occured while ProcessFile. Error: " + ex.Message);
          TaskStatus = TaskStatusEnum.CompletedWithErrors;
        }
        finally
        {
          if (TaskErrors.Any())
          {
            // Errors are rendered as an HTML list, one item per entry, to form the email body.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("Errors while performing " + TaskName + "<br />");
            sb.Append("<ul>");
            foreach (string err in TaskErrors)
            {
              sb.Append("<li>" + err + "</li>");
            }
            sb.Append("</ul>");


            Email.SendErrorEmail(General.ProcessorName, TaskName, sb.ToString());
            if (TaskStatus == TaskStatusEnum.Unkown)
              TaskStatus = TaskStatusEnum.CompletedWithErrors;
          }
          else
          {
            if (TaskStatus == TaskStatusEnum.Unkown)
              TaskStatus = TaskStatusEnum.Completed;
          }

          // The file date moves only on a completed run, while the run date is recorded in every
          // case, including Failed and Cancelled.
          if (TaskStatus == TaskStatusEnum.Completed || TaskStatus == TaskStatusEnum.CompletedWithErrors)
          {
            TaskLastRunFileDate = FeedFileDate;
          }
          TaskLastRunDate = CurrentTaskRunDate;
        }
      }

      private TaskStatusEnum ProcessProductCategoryUpdates()
      {
        TaskStatusEnum result = TaskStatusEnum.Unkown;

        ReportStatus(0, "Beginning Arbitech Product Category Updates");

        try
        {
          int? recordsProcessed;
          using (VendorFeedRepository vendorFeedRepo = new VendorFeedRepository())
          {
            // The repository applies category updates for the current run date and returns a
            // nullable count; a null count prints as an empty string.
            recordsProcessed = vendorFeedRepo.PerformArbitechProductCategoryUpdatess(CurrentTaskRunDate);
          }
          ReportStatus(0, recordsProcessed.ToString() + " total records inserted");

          result = TaskStatusEnum.Completed;
        }
        catch (Exception ex)
        {
          AddError("Error performing Arbitech Category Updates: " + ex.Message);
          result = TaskStatusEnum.Failed;
        }

        return result;
      }

      private TaskStatusEnum ProcessProductUpdates()
      {
        TaskStatusEnum result = TaskStatusEnum.Unkown;

        ReportStatus(0, "Beginning Arbitech Product Updates");

        try
        {
          int? recordsProcessed;
          using (VendorFeedRepository vendorFeedRepo = new VendorFeedRepository())
          {
             // Uses the same run date as the category step, so both updates work against the same
             // import.
             recordsProcessed = vendorFeedRepo.PerformArbitechProductUpdates(CurrentTaskRunDate);
          }
          ReportStatus(0, recordsProcessed.ToString() + " total records processed");

          result = TaskStatusEnum.Completed;
        }
        catch (Exception ex)
        {
          AddError("Error performing Arbitech Updates: " + ex.Message);
          result = TaskStatusEnum.Failed;
        }

        return result;
      }

      private TaskStatusEnum BulkInsertRecords(string bulkLocalFilePath)
      {
        TaskStatusEnum result = TaskStatusEnum.Unkown;

        ReportStatus(0, "Beginning Arbitech Product record import");

        try
        {
          int? recordsProcessed;
          using (VendorFeedRepository vendorFeedRepo = new VendorFeedRepository())
          {
            // The path is the one built by CreateBulkFile; the repository performs the insert and
            // returns a nullable record count.
            recordsProcessed = vendorFeedRepo.BulkInsertArbitechPriceAvailability(bulkLocalFilePath);
          }
          ReportStatus(0, recordsProcessed.ToString() + " total records inserted");

          result = TaskStatusEnum.Completed;
        }
        catch (Exception ex)
        {
          AddError("Error performing Bulk Arbitech Product record import: " + ex.Message);
          result = TaskStatusEnum.Failed;
        }

        return result;
      }
      private TaskStatusEnum NewProcessNewProducts()
      {
        TaskStatusEnum result = TaskStatusEnum.Unkown;
        List<spGetNewVendorProducts_Result> newProducts = new List<spGetNewVendorProducts_Result>();

        ReportStatus(0, "Processing New " + EntityName + " Products.");

        try
        {
          using (VendorFeedRepository vfRepo = new VendorFeedRepository())
          {
            // The query is keyed by this task's TaskId.
            newProducts = vfRepo.GetNewVendorProducts(TaskId);
          }

          ReportStatus(0, newProducts.Count().ToString() + " New products");
          CalvinoProductService productService = new CalvinoProductService(General.ProcessorUserId);

          int counter = 0;
          foreach (spGetNewVendorProducts_Result vsp in newProducts)
          {
            counter++;
            // Jump out if task was cancelled
            if (Worker.CancellationPending)
            {
              ReportStatus(0, "Task cancelled.  Only " + (counter - 1).ToString() + " new Product updates were processed out of " + newProducts.Count().ToString());
              TaskStatus = TaskStatusEnum.Cancelled;
              break;
            }
            // Only update on multiples of 10
            if (counter % 10 == 0)
            {
              ReportStatus(0, counter.ToString() + " Product updates processed");
            }

            List<string> Errors = new List<string>();
            try
            {
              // Errors returned by the service and a thrown exception are collected the same way,
              // so a failing product is logged by VendorSku and the loop moves on.
              productService.CreateNewProduct(vsp, out Errors);
            }
            catch (Exception ex)
            {
              Errors.Add("Error creating product " + ex.Message);
            }
            if (Errors.Any())
            {
              StringBuilder Err = new StringBuilder();
              foreach (string Error in Errors) { Err.Append(Error + "<br />"); }
              AddError("Error creating Product for VendorSku " + vsp.VendorSku + ": " + Err.ToString());
              // Any product error makes the result CompletedWithErrors; with no errors the result
              // becomes Completed, even when the loop was cancelled.
              result = TaskStatusEnum.CompletedWithErrors;
            }
          }
          if (result == TaskStatusEnum.Unkown) { result = TaskStatusEnum.Completed; }
        }
        catch (Exception ex)
        {
          AddError("Error performing ProcessNewProducts: " + ex.Message);
          result = TaskStatusEnum.Failed;
        }
        finally
        {
          newProducts = null;
        }

        return result;
      }
      /// <summary>
      /// Same loop as NewProcessNewProducts, but fed by the vendor-specific new-product list, which
      /// is read as a property rather than queried by task id.
      /// </summary>
      private TaskStatusEnum ProcessNewProducts()
      {
        TaskStatusEnum result = TaskStatusEnum.Unkown;
        List<spGetNewArbitechProducts_Result> newProducts = new List<spGetNewArbitechProducts_Result>();

        ReportStatus(0, "Processing New Arbitech Products.");

        try
        {
          using (VendorFeedRepository vendorFeedRepo = new VendorFeedRepository())
          {
            newProducts = vendorFeedRepo.GetNewArbitechProducts;
          }

          ReportStatus(0, newProducts.Count().ToString() + " New products");
          CalvinoProductService productService = new CalvinoProductService(General.ProcessorUserId);

          int counter = 0;
          foreach (spGetNewArbitechProducts_Result ap in newProducts)
          {
            counter++;
            // Jump out if task was cancelled
            if (Worker.CancellationPending)
            {
              ReportStatus(0, "Task cancelled.  Only " + (counter - 1).ToString() + " new Product updates were processed out of " + newProducts.Count().ToString());
              TaskStatus = TaskStatusEnum.Cancelled;
              break;
            }
            // Only update on multiples of 10
            if (counter % 10 == 0)
            {
              ReportStatus(0, counter.ToString() + " Product updates processed");
            }

            List<string> Errors = new List<string>();
            try
            {
              productService.CreateNewProduct(ap, out Errors);
            }
            catch (Exception ex)
            {
              Errors.Add("Error creating product " + ex.Message);
            }
            if (Errors.Any())
            {
              StringBuilder Err = new StringBuilder();
              foreach (string Error in Errors) { Err.Append(Error + "<br />"); }
              AddError("Error creating Product for VendorSku " + ap.VendorSku + ": " + Err.ToString());
              result = TaskStatusEnum.CompletedWithErrors;
            }
          }
          if (result == TaskStatusEnum.Unkown) { result = TaskStatusEnum.Completed; }
        }
        catch (Exception ex)
        {
          AddError("Error performing ProcessNewProducts: " + ex.Message);
          result = TaskStatusEnum.Failed;
        }
        finally
        {
          newProducts = null;
        }

        return result;
      }

    /// <summary>
    /// Returns Completed when the header and every data row were written, and Failed when the
    /// header cannot be created or any exception occurs.
    /// </summary>
    private TaskStatusEnum CreateBulkFile(out string localFilePath, out string bulkFileName)
    {
      ReportStatus(0, "Beginning Arbitech Price Availability Bulk File Creation");

      localFilePath = null;
      bulkFileName = null;

      try
      {

        // FileExport is given the task name, run date, LocalFilePath parameter, a fixed base name
        // and a .txt extension, and supplies the path used for both out values.
        FileExport fe = new FileExport(TaskName, CurrentTaskRunDate, StringUtil.GetDictionaryValueByKey(TaskParams, "LocalFilePath"), "Bulk_Arbitech_Pricing", ".txt");

        localFilePath = fe.ExportFilePathAndName;
        bulkFileName = Path.GetFileName(fe.ExportFilePathAndName);

        // CreateExportFile writes the header line first; data rows are then written to the same
        // export with WriteRowToFile.
        if (CreateExportFile(fe))
        {
          string delimiter = "|";
          StringBuilder sb = new StringBuilder();

          using (CsvFileReader reader = new CsvFileReader(Destination))
          {
            int lineCount = 0;
            CsvRow row = new CsvRow();
            while (reader.ReadRow(row))
            {
              // lineCount counts every CSV row, so the first row (the feed's own header) is
              // skipped, and each data row passes its CSV line number, starting at 2, to
              // WriteRowToFile.
              lineCount++;

              // Skips the Header
              if (lineCount != 1)
              {

                  int colCount = 0;
                  foreach (string s in row)
                  {
                      // Columns 0 to 20 get a trailing pipe and later ones do not: a 22-column row
                      // becomes 22 fields joined by 21 pipes, matching the 22-name header.
                      if(colCount < 21) //actually 22
                        sb.Append(s + delimiter);
                      else
                        sb.Append(s);

                      colCount++;
                  }

                fe.WriteRowToFile(sb.ToString(), lineCount.ToString());
                // The builder is reused across rows, so it must be cleared after each write.
                sb.Clear();
              }
            }// wend
          }// end using

        }
        else
        {
          // Header creation failed; CreateExportFile has already recorded the error.
          return TaskStatusEnum.Failed;
        }

      }
      catch (Exception ex)
      {
          AddError("Error creating Sun Rise Bulk File: " + ex.Message);
          return TaskStatusEnum.Failed;
      }

      return TaskStatusEnum.Completed;
    }

    private bool CreateExportFile(FileExport fileExport)
    {
      string delimiter = "|";
    // Head 
        try
        {
            // The header has 22 column names, pipe-separated with none after the last, matching
            // the row layout built in CreateBulkFile.
            StringBuilder sb = new StringBuilder();
            sb.Append("MfgName" + delimiter);
            sb.Append("MfgPartNo" + delimiter);
            sb.Append("VendorPartNo" + delimiter);
            sb.Append("PartDesc" + delimiter);
            sb.Append("ListPrice" + delimiter);
            sb.Append("Liquidation" + delimiter);
            sb.Append("Map" + delimiter);
            sb.Append("Msrp" + delimiter);
            sb.Append("Upc" + delimiter);
            sb.Append("MarketingDesc" + delimiter);
            sb.Append("MasterCategory" + delimiter);
            sb.Append("SubCategory" + delimiter);
            sb.Append("EndOfLife" + delimiter);
            sb.Append("PartWeight" + delimiter);
            sb.Append("ShipWeight" + delimiter);
            sb.Append("PartLength" + delimiter);
            sb.Append("PartWidth" + delimiter);
            sb.Append("PartHeight" + delimiter);
            sb.Append("ShipVia" + delimiter);
            sb.Append("InventoryAmount" + delimiter);
            sb.Append("InventoryBackorder" + delimiter);
            sb.Append("InventoryBackorderDate");

            // A false result is turned into an exception, so the catch below records one error and
            // returns false.
            if (!fileExport.CreateFile(sb.ToString()))
              throw new Exception("Unable to create " + fileExport.ExportFilePathAndName);

        }
        catch (Exception ex)
        {
            AddError("An error occured while trying to create Export File: " + ex.Message);
            return false;
        }

      return true;
    }



    private void PopulateProperties()
    {
      try
      {
        // Destination is the LocalFilePath value and the file name concatenated directly, with no
        // separator added; any exception is swallowed and leaves the fields unchanged.
        FileName = StringUtil.GetDictionaryValueByKey(TaskParams, "FtpFileName");
        Destination = StringUtil.GetDictionaryValueByKey(TaskParams, "LocalFilePath") + FileName;
      }
      catch (Exception)
      {
      }
    }
    

    #endregion
    }
}

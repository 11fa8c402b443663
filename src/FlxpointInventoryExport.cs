/*
 * Builds a tab-separated Flxpoint product cost feed as a worker task. DoWork stamps a run date and
 * asks the sales channel repository to create inventory listings for the task. It then builds
 * FlxpointProduct records for new listings from Etilize catalog data (descriptions, attributes,
 * features, image, weight and categories) and inserts them one at a time. Last, it reads the cost
 * feed rows from the database and writes them through FileExport, archiving earlier output and
 * leaving a copy under a fixed name. Errors go to AddError, and the run carries on past most
 * failures instead of stopping.
 */
namespace SyteFen
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using Calvino.EnterpriseLibrary;
    using Calvino.OrderLibrary;
    using Calvino.ProductLibrary;
    using SyteFen.BLL;
    using VaultDataLayer.Repositories;
    using VaultDbModel;

    class FlxpointInventoryExport : BaseWorker
    {   
        /// <summary>
        /// Stamped once at the start of DoWork and passed to both listing creation and FileExport,
        /// so one run uses a single timestamp; it holds the default DateTime until DoWork sets it.
        /// </summary>
        DateTime CurrentTaskRunDate;

        public FlxpointInventoryExport()
        {
        }

        public FlxpointInventoryExport(int exportTaskId, string exportDescription, bool zeroQty)
        { }

        public override void DoWork()
        {
            ReportStatus(0, "Processing " + this.TaskName);
            // Must be set before CreateFlxpointProductListings and CreateExportFile run, since
            // both read it.
            CurrentTaskRunDate = DateTime.Now;

            // get any private listings that have not yet had an flxpoint product inserted into the database
            bool listingsCreated = CreateFlxpointProductListings();
            // Failures in this step are logged per listing and never change TaskStatus, so the
            // feed is still exported afterwards.
            CreateProductsForNewListings();

            // Stays null if the feed query throws, which skips the whole export block below.
            List<spGetFlxpointProductCostFeed_Result> exportData = null;
            try
            {
                using (var repo = new SalesChannelRespository())
                {
                    exportData = repo.GetFlxpointProductCostFeed();
                }
            }
            catch (Exception ex)
            {
                string error = ex.GetBaseException().ToString();
                AddError("An error occured while attempting to GetFlxpointProductCostFeed New Process. Error: " + ex.Message);
                TaskStatus = TaskStatusEnum.Failed;
            }

            // With no rows, no file is written and TaskStatus keeps whatever earlier steps set, so
            // an empty feed is marked neither Completed nor Failed here.
            if (exportData != null && exportData.Any())
            {
                ReportStatus(0, "Creating export file of " + exportData.Count().ToString() + " records.");
                bool created = CreateExportFile(exportData);
                if (created)
                {
                    ReportStatus(0, "File Created");
                    // Completed needs both a written file and successful listing creation; when
                    // listing creation failed, TaskStatus was already set to Failed there and
                    // stays that way.
                    if (listingsCreated)
                    {
                        TaskStatus = TaskStatusEnum.Completed;
                    }
                }
                else
                {
                    TaskStatus = TaskStatusEnum.Failed;
                }

            }
        }

        /// <summary>
        /// Hands the task id, zero-quantity flag, run date and processor user id to the repository.
        /// On any exception it logs the error, marks the task Failed and returns false, but DoWork
        /// still goes on to build products and export.
        /// </summary>
        private bool CreateFlxpointProductListings()
        {
            bool success = true;
            ReportStatus(0, "Creating Flxpoint Inventory File");
            try
            {
                using (var repo = new SalesChannelRespository())
                {
                    repo.CreateFlxpointInventoryListings(this.TaskId, this.ZeroQtyExport, this.CurrentTaskRunDate, General.ProcessorUserId);
                }
            }
            catch (Exception ex)
            {
                AddError("An error occured while trying to CreateFlxpointProductListingsFile.<br />Error: " + ex.Message + ". Base Exception: " + ex.GetBaseException().ToString());
                success = false;
                TaskStatus = TaskStatusEnum.Failed;
            }

            return success;
        }

        /// <summary>
        /// Loads the new listings from ProductRepository, builds a product for each one that has
        /// Etilize data, and inserts it. Errors are logged but never change TaskStatus.
        /// </summary>
        private void CreateProductsForNewListings()
        {
            ReportStatus(0, "Create Products for New Listings");

            var flxpointProducts = new List<spGetFlxpointNewProductListings_Result>();
            try
            {
                using (var repo = new ProductRepository())
                {
                    flxpointProducts = repo.GetFlxpointNewProductListings();
                }

                ReportStatus(0, "Creating " + flxpointProducts.Count.ToString() + " new products");
                int count = 0;
                foreach (var p in flxpointProducts)
                {
                    count++;
                    // Progress message on every 50th listing, e.g. at 50, 100 and 150.
                    if(count % 50 == 0)
                    {
                        ReportStatus(0, count.ToString() + " records processed");
                    }

                    // Each listing has its own try, so a failure is logged with its listing id and
                    // the loop moves on to the next listing.
                    try
                    {
                        FlxpointProduct flxpointProduct = null;
                        // Both Etilize ids are required because PopulateProductFromEtilize reads
                        // their .Value; a listing missing either one is only reported and is never
                        // inserted.
                        if (p.EtilizeProductId.HasValue && p.EtilizeCategoryId.HasValue)
                        {
                            flxpointProduct = PopulateProductFromEtilize(p);
                        }
                        else
                        {
                            ReportStatus(0, "No Etiize data for Product Listing Id: " + p.ProductListingId.Value.ToString());
                        }
                        // Null when Etilize returned no attributes for the product; such listings
                        // are skipped without an error.
                        if (flxpointProduct != null)
                        {
                            // Each insert opens and disposes its own repository.
                            using (var repo = new ProductRepository())
                            {
                                repo.InsertFlxpointProduct(flxpointProduct);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        AddError("ProductListingId " + p.ProductListingId.ToString() + ": Error occured creating Flxpoint Product: " + ex.GetBaseException().ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached when loading the listing list fails or status reporting throws; errors
                // for a single listing are caught inside the loop.
                AddError("An error occured creating products for new listings: " + ex.GetBaseException().ToString());
            }
        }

        /// <summary>
        /// Builds an unsaved FlxpointProduct for one listing from Etilize data. It expects
        /// EtilizeProductId and EtilizeCategoryId to have values and returns null when Etilize has
        /// no basic attributes for the product. Errors are logged with the listing id instead of
        /// being thrown to the caller.
        /// </summary>
        public FlxpointProduct PopulateProductFromEtilize(spGetFlxpointNewProductListings_Result listing)
        {
            FlxpointProduct flxpointProduct = null;

            string productName = null;
            string productType = null;
            string brand = null;
            string mfgPartNo = null;
            string marketingInformation = null;
            string imageUrl = null;
            try
            {
                List<vEtilizeProductDescription> etilizeProductDescriptions = new List<vEtilizeProductDescription>();
                List<vEtilizeProductAttribute> etilizeAttributes = new List<vEtilizeProductAttribute>();
                List<vEtilizeProductFeature> etilizeFeatures = new List<vEtilizeProductFeature>();
                using (var repo = new EtilizeRepository())
                {
                    etilizeAttributes = repo.AllEtilizeBasicProductAttributesById(listing.EtilizeProductId.Value, (int)listing.EtilizeCategoryId).ToList();
                    etilizeProductDescriptions = repo.AllEtilizeProductDescriptionsById(listing.EtilizeProductId.Value).ToList();
                    etilizeFeatures = repo.GetEtilizeProductFeatures(listing.EtilizeProductId.Value).ToList();
                    imageUrl = repo.LargestEtilizeImageUrlId(listing.EtilizeProductId.Value, 110);
                }

                // Attributes decide whether anything is built: with none, null is returned even if
                // descriptions, features or an image exist.
                if (etilizeAttributes.Any())
                {
                    flxpointProduct = new FlxpointProduct();
                    flxpointProduct.ProductListingId = listing.ProductListingId.Value;

                    flxpointProduct.CreateDate = DateTime.Now;
                    flxpointProduct.ModifyDate = DateTime.Now;

                    #region -- populate the calvino flxpoint object --
                    productName = EtilizeUtil.GetAttributeValue(etilizeAttributes, "General Information", "Product Name");
                    productType = EtilizeUtil.GetAttributeValue(etilizeAttributes, "General Information", "Product Type");
                    string manufacturer = EtilizeUtil.GetAttributeValue(etilizeAttributes, "General Information", "Manufacturer");
                    brand = EtilizeUtil.GetAttributeValue(etilizeAttributes, "General Information", "Brand Name");
                    marketingInformation = EtilizeUtil.GetAttributeValue(etilizeAttributes, "General Information", "Marketing Information");
                    string attributeMfgPartNo = EtilizeUtil.GetAttributeValue(etilizeAttributes, "General Information", "Manufacturer Part Number");
                    
                    // SingleOrDefault throws when more than one description of the same type
                    // exists; the outer catch then logs it against the listing.
                    var basicDesc = etilizeProductDescriptions.Where(d => d.typedescription == "Basic").SingleOrDefault();
                    var detailedDesc = etilizeProductDescriptions.Where(d => d.typedescription == "Detailed").SingleOrDefault();

                    if (basicDesc != null)
                    {
                        flxpointProduct.Title = basicDesc.description;
                    }
                    else
                    {
                        // Fallback title, e.g. brand "Alpha" and name "Widget" give "Alpha
                        // Widget"; if either part is missing, a leading or trailing space is left.
                        flxpointProduct.Title = brand + " " + productName;
                    }

                    // Parts are joined with no separator in this order: bold detailed description,
                    // marketing text, feature list, then the specification HTML.
                    List<string> descriptionHtmlList = new List<string>();
                    if(detailedDesc != null)
                    {
                        descriptionHtmlList.Add("<p><b>" + detailedDesc.description + "</b></p>");
                    }
                    if (!String.IsNullOrEmpty(marketingInformation))
                    {
                        // Only leading double quotes are trimmed from the marketing text; trailing
                        // ones are kept.
                        descriptionHtmlList.Add(marketingInformation.TrimStart('\"'));
                    }
                    if (etilizeFeatures != null && etilizeFeatures.Any())
                    {
                        // Features are emitted as one unordered list, one item per feature text,
                        // in the order the repository returned them.
                        string featuresHtml = "<ul>";
                        foreach (var feature in etilizeFeatures)
                        {
                            featuresHtml += "<li>" + feature.text + "</li>";
                        }
                        featuresHtml += "</ul>";
                        descriptionHtmlList.Add(featuresHtml);
                    }
                    // Passing false merges the attributes of all headers into one Product
                    // Specifications list.
                    string productDescriptionHtml = GetProductDescriptionHtml(etilizeAttributes, false);
                    if (!String.IsNullOrEmpty(productDescriptionHtml))
                    {
                        descriptionHtmlList.Add(productDescriptionHtml);
                    }

                    if (descriptionHtmlList != null)
                    {
                        flxpointProduct.Description = String.Join("", descriptionHtmlList.ToArray());
                    }

                    // The Etilize part number wins; the listing's own value is used only when the
                    // attribute is null or empty.
                    flxpointProduct.MfgPartNo = String.IsNullOrEmpty(attributeMfgPartNo) ? listing.MfgPartNo : attributeMfgPartNo;
                    flxpointProduct.Upc = listing.Upc;

                    flxpointProduct.Brand = brand;
                    flxpointProduct.ProductType = productType;

                    // A missing or zero listing weight falls back to the heaviest weighted product
                    // with the same ProductParentId. E.g. siblings weighing 2.5, 1.0 and null give
                    // 2.5; if the heaviest is 0, ShipWeight stays unset.
                    if (listing.ShipWeight == null || listing.ShipWeight == 0)
                    {
                        var products = new List<vwProduct>();
                        using (var repo = new ProductRepository())
                        {
                            products = repo.GetvwProductsByProductParentId(listing.ProductParentId.Value)
                                .Where(p => p.ShipWeight.HasValue)
                                .OrderByDescending(p => p.ShipWeight.Value)
                                .ToList();
                        }

                        if (products.Any() && products.FirstOrDefault().ShipWeight.Value != 0)
                        {
                            flxpointProduct.ShipWeight = Convert.ToDouble(products.FirstOrDefault().ShipWeight);
                        }
                    }
                    else
                    {
                        flxpointProduct.ShipWeight = Convert.ToDouble(listing.ShipWeight.Value);
                    }

                    // Only the first '>' segment becomes ParentCategory, trimmed, e.g. "Computers
                    // > Storage > Drives" gives "Computers". ChildCategory comes from
                    // CategoryName, not from the path, and neither is set when the path is empty.
                    if (!String.IsNullOrEmpty(listing.CategoryNavigationPath))
                    {
                        string[] navigationPath = listing.CategoryNavigationPath.Split('>');
                        flxpointProduct.ParentCategory = navigationPath[0].Trim();
                        flxpointProduct.ChildCategory = listing.CategoryName;    
                    }

                    flxpointProduct.ImageUrl = imageUrl;
                    #endregion
                }
            } catch (Exception ex)
            {
                AddError("ProductListingId " + listing.ProductListingId.ToString() + ": Error occured creating Flxpoint Product: " + ex.GetBaseException().ToString());
            }

            return flxpointProduct;
        }
        /// <summary>
        /// Renders attributes as nested HTML lists. With isSpecDetails true, each header gets its
        /// own titled list; with false, all headers go into one list under "Product
        /// Specifications".
        /// </summary>
        private string GetProductDescriptionHtml(List<vEtilizeProductAttribute> etilizeAttributes, Boolean isSpecDetails) {
            StringBuilder descriptionHtml = new StringBuilder();
            // Groups attributes by header and sorts each header's attributes by display order; the
            // headers keep the order in which they first appear in the input.
            var attGroups = (from a in etilizeAttributes
                             group a by new { a.headerid, a.headername, a.headerdisplayorder } into g
                             select new
                             {
                                 headerId = g.Key.headerid,
                                 headerName = g.Key.headername,
                                 headerDisplayOrder = g.Key.headerdisplayorder,
                                 Attributes = g.OrderBy(a => a.attributedisplayorder).ToList()
                             }).ToList();

            StringBuilder attributeListItems = new StringBuilder();
            foreach (var attHeader in attGroups)
            {
                // Attributes failing ValidFlxpointDescriptionDisplayAttribute are dropped, and the
                // rest are grouped by name and display order, so a multi-valued attribute becomes
                // one group.
                var parentAttGroups = (from a in attHeader.Attributes
                                     where EtilizeUtil.ValidFlxpointDescriptionDisplayAttribute(a, isSpecDetails)
                                     group a by new { a.attributename, a.attributedisplayorder } into g
                                     select new
                                     {
                                         attributeName = g.Key.attributename,
                                         attributedisplayorder = g.Key.attributedisplayorder,
                                         Values = g.ToList()
                                     }).ToList();
                foreach (var attGroup in parentAttGroups)
                {
                    // One value gives "<li>Name: value</li>". Several give a nested list, e.g.
                    // Color with Red and Blue gives "<li>Color:
                    // <ul><li>Red</li><li>Blue</li></ul></li>". StripDotCom runs only in the
                    // nested case.
                    if (attGroup.Values.Count() == 1)
                    {
                        attributeListItems.Append("<li>" + attGroup.attributeName + ": " + attGroup.Values.SingleOrDefault().displayvalue + "</li>");
                    }
                    else
                    {
                        attributeListItems.Append("<li>" + attGroup.attributeName + ": <ul>");
                        foreach (var val in attGroup.Values)
                        {
                            attributeListItems.Append("<li>" + StringUtil.StripDotCom(val.displayvalue) + "</li>");
                        }
                        attributeListItems.Append("</ul></li>");
                    }
                }

                // In spec-details mode each header with items is written with its own bold title,
                // and the buffer is reset so its items do not carry into the next header; headers
                // with no valid items produce nothing.
                if (isSpecDetails && attributeListItems.Length > 0)
                {
                    StringBuilder attributes = new StringBuilder();
                    attributes.Append("<b>" + attHeader.headerName + "</b>");
                    attributes.Append("<ul>" + attributeListItems.ToString() + "</ul>");
                    descriptionHtml.Append(attributes.ToString());
                    attributeListItems = new StringBuilder();
                }
            }
            // Otherwise the items of every header have built up in one buffer and are written once
            // under a single heading.
            if (!isSpecDetails && attributeListItems.Length > 0)
            {
                StringBuilder attributes = new StringBuilder();
                attributes.Append("<b>Product Specifications</b>");
                attributes.Append("<ul>" + attributeListItems.ToString() + "</ul>");
                descriptionHtml.Append(attributes.ToString());
            }
            
            // Always wrapped in a paragraph, so empty input yields "<p></p>" rather than an empty
            // string.
            return "<p>" + descriptionHtml.ToString() + "</p>";
        }
        
        /// <summary>
        /// Turns a tab-separated draft selection file into a comma-separated file with fixed
        /// columns. The first input row is replaced by the header row, and later rows are remapped
        /// by column index.
        /// </summary>
        private void CreateSampleFile()
        {
            string sep = ",";
            var fileExport = new FileExport(this.TaskName, this.CurrentTaskRunDate, "E:\\MarketplaceFiles\\Flxpoint\\", "DraftProductFile", ".csv");
            try
            {
                string[] allRows = File.ReadAllLines("E:\\MarketplaceFiles\\Flxpoint\\ProductSelectionDraft.txt");
                int count = 0;
                foreach (string row in allRows)
                {
                    StringBuilder line = new StringBuilder();
                    count++;
                    if (count % 50 == 0)
                    {
                        ReportStatus(0, count.ToString() + " records processed");
                    }

                    if (count != 1)
                    {
                        try
                        {
                            var rowArray = row.Split('\t');
                            line.Append(StringUtil.ToStringForCsvFile(rowArray[1]) + sep);
                            line.Append(StringUtil.ToStringForCsvFile(rowArray[2]) + sep);
                            line.Append(StringUtil.ToStringForCsvFile(rowArray[3]) + sep);
                            line.Append(StringUtil.ToStringForCsvFile(rowArray[4]) + sep);
                            // Column 5 is overwritten by the Etilize Marketing Information looked
                            // up with the product and category ids in columns 13 and 14. A row too
                            // short for any index used here throws, and the error is logged with
                            // its row number.
                            string marketingInformation = StringUtil.ToStringForCsvFile(rowArray[5]);
                            using (var repo = new EtilizeRepository())
                            {
                                var atts = repo.AllEtilizeBasicProductAttributesById(Convert.ToInt32(rowArray[13]), Convert.ToInt32(rowArray[14]));
                                marketingInformation = EtilizeUtil.GetAttributeValue(atts.ToList(), "General Information", "Marketing Information");
                            }
                            line.Append(StringUtil.ToStringForCsvFile(marketingInformation) + sep);
                            // The remaining output fields take input columns 8, 6, 7, 9, 10, 12
                            // and 11 in that order.
                            line.Append(StringUtil.ToStringForCsvFile(rowArray[8]) + sep);
                            line.Append(StringUtil.ToStringForCsvFile(rowArray[6]) + sep);
                            line.Append(StringUtil.ToStringForCsvFile(rowArray[7]) + sep);
                            line.Append(StringUtil.ToStringForCsvFile(rowArray[9]) + sep);
                            line.Append(StringUtil.ToStringForCsvFile(rowArray[10]) + sep);
                            line.Append(StringUtil.ToStringForCsvFile(rowArray[12]) + sep);
                            line.Append(StringUtil.ToStringForCsvFile(rowArray[11]) + sep);
                        }
                        catch (Exception ex)
                        {
                            AddError("An error occurred writing row " + count.ToString() + " to bulk file.  Error: " + ex.Message);
                        }
                    }
                    else
                    {
                        // Every header and data field, the last one included, is followed by a
                        // comma.
                        line.Append("SKU" + sep);
                        line.Append("Quantity" + sep);
                        line.Append("Wholesale Cost" + sep);
                        line.Append("Title" + sep);
                        line.Append("Description" + sep);
                        line.Append("Image URL" + sep);
                        line.Append("Main Category" + sep);
                        line.Append("Sub Category" + sep);
                        line.Append("UPC" + sep);
                        line.Append("MSRP / Retail Price" + sep);
                        line.Append("Manufacturer/Brand" + sep);
                        line.Append("MAP" + sep);
                    }

                    fileExport.WriteRowToFile(line.ToString(), count.ToString());
                }
            }
            catch (Exception ex)
            {
                AddError("An error occurred creating sample file: " + ex.GetBaseException().ToString());
            }
        }

        /// <summary>
        /// Writes the feed rows to a tab-separated file under the ExportFilePath task parameter. If
        /// anything after the initial cleanup throws, it logs only the exception message and
        /// returns false.
        /// </summary>
        private bool CreateExportFile(List<spGetFlxpointProductCostFeed_Result> exportData)
        {
            bool success = true;
            try
            {
                var fileExport = new FileExport(this.TaskName, this.CurrentTaskRunDate, StringUtil.GetDictionaryValueByKey(TaskParams, "ExportFilePath"), "FlxpointProductCostFeed", ".txt");
                // Removing the previous run's fixed-name file and archiving are best effort; their
                // failures are ignored so the export still proceeds.
                try
                {
                    fileExport.DeleteFile("FlxpointProductCostFeed.txt");
                    ArchiveExistingFiles(fileExport.ExportFilePath, fileExport.ArchiveFilePath);
                }
                catch (Exception)
                {

                }

                // Header columns must stay in the same order as the row fields appended below.
                string sep = "\t";
                var sb = new StringBuilder();
                // count starts at 1 for the header, so the first data row is written as row 2 and
                // the first progress report comes after 1999 data rows.
                int count = 1;
                sb.Append("Sku" + sep);
                sb.Append("Brand" + sep);
                sb.Append("MfgPartNo" + sep);
                sb.Append("ParentCategory" + sep);
                sb.Append("ChildCategory" + sep);
                sb.Append("Title" + sep);
                sb.Append("Description" + sep);
                sb.Append("Upc" + sep);
                sb.Append("ShipWeight" + sep);
                sb.Append("ImageUrl" + sep);
                sb.Append("ProductType" + sep);
                sb.Append("WholesaleCost" + sep);
                sb.Append("Msrp" + sep);
                sb.Append("Map" + sep);
                sb.Append("Quantity" + sep);
                sb.Append("Archived");
                fileExport.CreateFile(sb.ToString());

                foreach (spGetFlxpointProductCostFeed_Result row in exportData)
                {
                    count++;
                    if (count % 2000 == 0)
                    {
                        ReportStatus(0, count.ToString() + " records processed");
                    }
                    sb = new StringBuilder();
                    sb.Append(row.Sku + sep);
                    sb.Append(row.Brand + sep);
                    sb.Append(row.MfgPartNo + sep);
                    sb.Append(row.ParentCategory + sep);
                    sb.Append(row.ChildCategory + sep);
                    // Only Title and Description pass through ToStringForTxtFile; all other fields
                    // are appended as they are.
                    sb.Append(row.Title.ToStringForTxtFile() + sep);
                    sb.Append(row.Description.ToStringForTxtFile() + sep);
                    sb.Append(row.Upc + sep);
                    sb.Append(row.ShipWeight + sep);
                    sb.Append(row.ImageUrl + sep);
                    sb.Append(row.ProductType + sep);
                    sb.Append(row.WholesaleCost + sep);
                    sb.Append(row.Msrp + sep);
                    sb.Append(row.Map + sep);
                    sb.Append(row.Quantity + sep);
                    // Archived is the last field and, like the header's last column, has no
                    // trailing tab.
                    sb.Append(row.Archived);

                    fileExport.WriteRowToFile(sb.ToString(), count.ToString());
                }
                // Leaves a copy under the fixed name FlxpointProductCostFeed.txt, which is the
                // same name the next run deletes before writing.
                fileExport.CreateCopyOfFileWithNewName("FlxpointProductCostFeed.txt");
            }
            catch (Exception ex)
            {
                AddError("An error occured creating export file: " + ex.Message);
                success = false;
            }

            return success;
        }
    }
}

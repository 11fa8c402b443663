/*
 * Runs a scheduled pass that assigns store categories to product parents that lack one, using the
 * supplier's "Application/Usage" attribute values. DoWork loads the candidate products in a single
 * repository call and passes each to AssignProductCategory. That method reads the product's usage
 * values, turns them into a category path string through GetCategoryPathForCarryingCases, resolves
 * the path to a category row and saves the product-category link. Resolved paths are cached in
 * categoryPaths for the length of one DoWork run. Each failure is collected with AddError and
 * logged per product, and at the end of the run the collected errors are emailed and the task
 * status and run dates are set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using SyteFen.BLL;
using SyteFen.BLL.Products;

using VaultDataLayer.Repositories;
using VaultDbModel;

using Calvino.EnterpriseLibrary;
using Email = Calvino.EnterpriseLibrary.Email;




namespace SyteFen
{

/// <summary>
/// Scheduled worker built on BaseWorker, which supplies the task status, error list and run-date
/// properties used here.
/// </summary>
public class ProductCategoryMapping : BaseWorker {


        #region Member Variables

        /// <summary>
        /// Holds each category row already resolved by path, so a path is looked up in the database
        /// only once per run. A row is added only after a cache miss, so each path appears at most
        /// once and SingleOrDefault in AssignProductCategory cannot find two matches.
        /// </summary>
        List<vCategoryPath> categoryPaths;       //List used to cache the categorypaths that are found


        #endregion Member Variables




        #region Override Methods

        /// <summary>
        /// Takes action as a scheduled task
        /// </summary>
        public override void DoWork()
        {

            // The time is captured at the start, so both run dates written in the finally block
            // record when the run began rather than when it ended.
            DateTime taskRunTime = DateTime.Now;
            // The cache is created fresh on each run and set to null in finally.
            // AssignProductCategory reads it, so it relies on being called while DoWork has the
            // list set.
            categoryPaths = new List<vCategoryPath>();


            //Get Products that do not have a CategoryId and that have a dtPrimary_Category in the categorymapping
            //Do this all at once - it doesnt happen very often and it should not amount to much
            try
            {
                List<spGetProductsForBusinessRuleCategoryMapping_Result> products = new List<spGetProductsForBusinessRuleCategoryMapping_Result>();
                using (ProductParentRepository repository = new ProductParentRepository())
                {
                    // All candidates are loaded in one call and the repository is disposed before
                    // any product is processed.
                    products = repository.AllNeedingBusinessRuleCategoryMaping();
                }

                int count = 0;
                if (products.Any())
                {
                    foreach (var item in products)
                    {
                        count++;
                        // A progress status is reported every 100 products, at counts 100, 200 and
                        // so on. A run of 250 products reports twice.
                        if ((count % 100) == 0)
                            ReportStatus(0, count.ToString() + " Product Mapping products processed");

                        string msg = null;
                        // msg is not read here, because AssignProductCategory already records its
                        // own message through AddError and the product log. The .Value calls
                        // assume the three IDs returned for each row are not null.
                        AssignProductCategory(item.ProductParentId.Value, item.EtilizeProductId.Value, item.EtilizeCategoryId.Value, item.EtilizeProductType, out msg);

                    }

                }
                else
                {
                    ReportStatus(0, "No mapping to process");
                }

            }
            catch (Exception x)
            {
                // Only a failure outside AssignProductCategory, such as the initial load, reaches
                // here, because AssignProductCategory catches its own exceptions.
                AddError("An error occured while DoWork.<br />Error: " + x.Message);
            }
            finally
            {
                // Releases the cache so category rows are not kept between scheduled runs.
                categoryPaths = null;


                // Errors come both from this method and from each product handled by
                // AssignProductCategory. They are sent together as one HTML list in a single
                // email.
                if (TaskErrors.Any())
                {
                    StringBuilder body = new StringBuilder();
                    body.Append("Errors while performing " + TaskName + "<br />");
                    body.Append("<ul>");
                    foreach (string error in TaskErrors)
                    {
                        body.Append("<li>" + error + "</li>");
                    }
                    body.Append("</ul>");

                    Email.SendErrorEmail(General.ProcessorName, TaskName, body.ToString());

                    // The status is only upgraded from Unkown. A status already set elsewhere,
                    // such as Failed, is left unchanged.
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
                else if (TaskStatus == TaskStatusEnum.Unkown)
                {
                    TaskStatus = TaskStatusEnum.Completed;
                }


                // A failed run does not advance TaskLastRunFileDate, so it keeps the start time of
                // the last run that did not fail. TaskLastRunDate below is set on every run.
                if (TaskStatus != TaskStatusEnum.Failed)
                    TaskLastRunFileDate = taskRunTime;

                TaskLastRunDate = taskRunTime;
            }
        }


        #endregion Override Methods


        #region Public Methods


        /// <summary>
        /// Figures out the CategoryId for the product
        /// </summary>
        /// <param name="productParentId"></param>
        /// <param name="etilizeCategoryId"></param>
        public void AssignProductCategory(Int32 productParentId, Int32 etilizeProductId, Int32 etilizeCategoryId, string etilizeProductType, out string message)
        {
            // A null message at the end means success. Any text placed in it is logged as an error
            // for this product.
            message = null;
            string categoryPath = null;

            List<string> usages = new List<string>();
            //Get the Basic Attributes for the etilize product
            try
            {

                using (EtilizeRepository repository = new EtilizeRepository())
                {
                    // Only attributes named exactly "Application/Usage" are kept, and only their
                    // display values are used. A product can have several, for example "iPad" and
                    // "Tablet".
                    usages = repository.AllEtilizeBasicProductAttributesById(etilizeProductId, etilizeCategoryId)
                                       .Where(a => a.attributename == "Application/Usage")
                                       .Select(a => a.displayvalue)
                                       .ToList();

                }

                if (usages.Any())
                {

                    // A category path is worked out only for the two carrying-case categories. A
                    // product in any other category that has usages leaves categoryPath null and
                    // ends with "No Category Path defined for usage".
                    if (etilizeCategoryId == (int)EtilizeCategoryEnum.CarryingCases || etilizeCategoryId == (int)EtilizeCategoryEnum.CarryingCases140)
                    {
                        categoryPath = GetCategoryPathForCarryingCases(usages);
                    }
                }
                else
                {
                    message = "No Application/Usage defined";
                }


                // An empty or null path here means that either no usages existed or no rule
                // matched them.
                if (String.IsNullOrEmpty(categoryPath))
                {
                    // The ?? keeps the more specific "No Application/Usage defined" message when
                    // it has already been set.
                    message = message ?? "No Category Path defined for usage";
                }
                else
                {
                    // The cache is checked first, so on a cache hit the database is not queried
                    // for the path.
                    vCategoryPath vcategoryPath = categoryPaths.Where(p => p.CategoryPathByName == categoryPath).SingleOrDefault();
                    if (vcategoryPath == null)
                    {
                        using (CategoryRepository repository = new CategoryRepository())
                        {
                            // Looks up the category by its full slash-separated path name, for
                            // example "Electronics / Gaming / Accessories".
                            vcategoryPath = repository.CategoryByPath(categoryPath);
                        }

                        //Add it to the generator list so it finds it next time
                        if (vcategoryPath != null)
                            categoryPaths.Add(vcategoryPath);
                    }

                    // If the path does not resolve to a category, only the message is set and no
                    // link is inserted. The else applies to the using block below.
                    if (vcategoryPath == null)
                        message = "No Category found for Category Path";
                    else


                    //Add the ProductParent - Category Association
                    using (ProductParentRepository repository = new ProductParentRepository())
                    {
                        // The link is saved with its boolean argument set to true under the
                        // processor user. A false result is turned into an error message for this
                        // product.
                        if (!repository.InsertProductParentCategoryXref(productParentId, vcategoryPath.CategoryId, true, General.ProcessorUserId))
                            message = "An error occured while attempting to save Product Parent Category Xref";
                    }
                }


            }
            catch (Exception x)
            {
                // The exception text is not kept. Every failure in the steps above, including a
                // null cache, ends with this same message.
                message = "An error occured while attempting to assign product category";
            }

            // Each product that did not get a category is recorded twice, in the task error list
            // for the email and in the per-product processing log.
            if (!String.IsNullOrEmpty(message))
            {
                AddError("ProductParentId: " + productParentId.ToString() + " - " + message);
                using (ProductParentRepository repository = new ProductParentRepository())
                {
                    repository.LogProductCategoryProcessingMessage(productParentId, message);
                }
            }


        }

        /// <summary>
        /// Returns the first category path whose rule list contains any of the usage values, or
        /// null if none match. The branches are tested in order, so the earlier branch wins. For
        /// example, usages ["iPad", "Notebook"] give the laptops path, not the tablets path.
        /// </summary>
        private string GetCategoryPathForCarryingCases(List<string> usages)
        {
            string categoryPath = null;


            // List.Contains compares whole strings with case-sensitive equality. "notebook" or
            // "Notebook Sleeve" would therefore not match "Notebook".
            if (usages.Contains("Notebook") || usages.Contains("Netbook") || usages.Contains("Ultrabook") || usages.Contains("MacBook") ||
                    usages.Contains("MacBook Air") || usages.Contains("MacBook Pro") || usages.Contains("MacBook Pro (Retina Display)") || usages.Contains("Mobile Computer"))
            {
                categoryPath = "Computers & Tablets / Laptops & Notebooks / Bags, Cases & Covers";
            }
            else if (usages.Contains("iPad") || usages.Contains("iPad 2") || usages.Contains("iPad Air") || usages.Contains("iPad Air 2") ||
                    usages.Contains("iPad mini") || usages.Contains("iPad mini 2") || usages.Contains("iPad mini 3") || usages.Contains("iPad with Retina display") ||
                    usages.Contains("Tablet PC") || usages.Contains("Tablet") || usages.Contains("Digital Text Reader") || usages.Contains("Handheld PC") ||
                    usages.Contains("Handheld") || usages.Contains("Handheld PC") || usages.Contains("The new iPad"))
            {
                // This branch is reached only when no laptop usage is present. Its list includes
                // generic values such as "Tablet" and "Handheld".
                categoryPath = "Computers & Tablets / Tablets & Tablet PCs / Bags, Cases & Covers";

            }
            else if (usages.Contains("Cellphone") || usages.Contains("Cellular Phone") || usages.Contains("Cell Phone") || usages.Contains("Smartphone") ||
                    usages.Contains("iPhone") || usages.Contains("PDA") || usages.Contains("iPhone 6 Plus") || usages.Contains("iPhone 5") ||
                    usages.Contains("iPhone 5S") || usages.Contains("iPhone 5c") || usages.Contains("iPhone 6") || usages.Contains("iPhone 6 Plus"))
            {
                // Phone usages reach this branch only after the laptop and tablet branches have
                // failed to match.
                categoryPath = "Electronics / Cell Phones / Bags, Cases & Covers";

            }
            else if (usages.Contains("Camcorder") || usages.Contains("Camera") || usages.Contains("Camera Equipment") || usages.Contains("Camera Flash") ||
                    usages.Contains("Camera Lens") || usages.Contains("Document Camera") || usages.Contains("Lens") || usages.Contains("Tripod") ||
                    usages.Contains("Lens Cap") || usages.Contains("Film"))
            {
                categoryPath = "Electronics / Cameras & Camcorders / Bags, Cases & Covers";

            }

            else if (usages.Contains("iPod") || usages.Contains("iPod touch") || usages.Contains("iPod touch 4G") || usages.Contains("Audience Response System") ||
                    usages.Contains("Digital Audio Player") || usages.Contains("Digital Player") || usages.Contains("Portable Speaker") || usages.Contains("Portable Video Player") ||
                    usages.Contains("Speaker") || usages.Contains("Speaker Stand") || usages.Contains("Speaker System") || usages.Contains("Video Player") || usages.Contains("Satellite Radio")
                    || usages.Contains("Multimedia Player") || usages.Contains("Remote Control"))
            {
                // Apart from the three Sports & Outdoors paths, this is the only path used here
                // whose last segment is not "Bags, Cases & Covers", "Accessories", "Power
                // Accessories", "Projector Accessories" or "Miscellaneous".
                categoryPath = "Electronics / Home Audio & Home Theater / Audio & Video Accessories";
            }
            else if (usages.Contains("Barebone System") || usages.Contains("All-in-One PC"))
            {
                categoryPath = "Computers & Tablets / Computer Systems / Bags, Cases & Covers";
            }
            else if (usages.Contains("GPS Receiver") || usages.Contains("Portable GPS Navigator") || usages.Contains("Portable Navigator"))
            {
                categoryPath = "Electronics / GPS Navigation / Accessories";
            }
            else if (usages.Contains("Headset"))
            {
                categoryPath = "Electronics / Headsets & Headphones / Accessories";
            }
            else if (usages.Contains("Power Adapter") || usages.Contains("Charger") || usages.Contains("Battery") || usages.Contains("Power Supply") || usages.Contains("Test Equipment"))
            {
                categoryPath = "Electronics / Power Equipment / Power Accessories";
            }
            else if (usages.Contains("Projector") || usages.Contains("Projection Screen"))
            {
                categoryPath = "Office Supplies & Equipment / Projectors / Projector Accessories";
            }
            else if (usages.Contains("Fishing Tackle") || usages.Contains("Gun") || usages.Contains("Fishing Lure") || usages.Contains("Handgun Magazine") ||
                    usages.Contains("Pistol") || usages.Contains("Tackle") || usages.Contains("Fishfinder"))
            {
                // This branch comes before the general sports branch, so a case listing both "Gun"
                // and "Ball" maps to Hunting & Fishing.
                categoryPath = "Sports & Outdoors / Hunting & Fishing";

            }
            else if (usages.Contains("Sports Equipment") || usages.Contains("Glove") || usages.Contains("Helmet") || usages.Contains("Baseball Bat") || usages.Contains("Golf") ||
                    usages.Contains("Golf Accessories") || usages.Contains("Baseball") || usages.Contains("Bat") || usages.Contains("Softball") || usages.Contains("Ball") ||
                    usages.Contains("Gym Gear") || usages.Contains("Lacrosse Stick") || usages.Contains("Golf Shoes"))    
            {
                categoryPath = "Sports & Outdoors / Sports";
            }
            else if (usages.Contains("Navigation Compass") || usages.Contains("Table") || usages.Contains("Knife") || usages.Contains("Flashlight"))
            {
                categoryPath = "Sports & Outdoors / Camping";

            }
            else if (usages.Contains("Grill"))
            {
                categoryPath = "Home & Health / Kitchen / Miscellaneous";

            }
            else if (usages.Contains("Brush") || usages.Contains("Toiletries") || usages.Contains("Cosmetics"))
            {
                categoryPath = "Home & Health / Personal Care";

            }
            else if (usages.Contains("IP Phone") || usages.Contains("Speakerphone") || usages.Contains("Telephone") || usages.Contains("Cordless Phone Handset") ||
                    usages.Contains("Cordless Phone") || usages.Contains("Handset") || usages.Contains("Wireless Transceiver"))
            {
                // The plain "Handset" value maps here, but "Headset" has already been claimed by
                // the headsets branch above.
                categoryPath = "Office Supplies & Equipment / Telephone & VoIP / Miscellaneous";

            }
            else if (usages.Contains("Gaming Console") || usages.Contains("Gaming Controller") || usages.Contains("Game Pad") || usages.Contains("Game Cartridge") ||
                    usages.Contains("Portable Gaming Console"))
            {
                categoryPath = "Electronics / Gaming / Accessories";

            }
            else if (usages.Contains("Scanner") || usages.Contains("Printer") || usages.Contains("Portable Printer") || usages.Contains("Portable Scanner") ||
                    usages.Contains("Portable Label Printer"))
            {
                categoryPath = "Office Supplies & Equipment / Printers, Scanners, Fax & Copiers / Accessories";

            }
            else if (usages.Contains("Tools") || usages.Contains("Power Tool") || usages.Contains("Tape Measure"))
            {
                categoryPath = "Home & Health / Hardware & Tools / Accessories";

            }
            else if (usages.Contains("Credit Card Terminal") || usages.Contains("Bar Code Scanner") || usages.Contains("Handheld Terminal") || usages.Contains("POS Terminal") ||
                    usages.Contains("Mobile POS Terminal"))
            {
                categoryPath = "Office Supplies & Equipment / Point of Sale / Accessories";

            }
            else if (usages.Contains("Calculator") || usages.Contains("Cart") || usages.Contains("File Folder") || usages.Contains("Magazine") || usages.Contains("Paper Sheet") ||
                    usages.Contains("Pen") || usages.Contains("Presentation Easel") || usages.Contains("Pencil") || usages.Contains("Ticket") || usages.Contains("Document") ||
                    usages.Contains("Electronic Paper Cutter") || usages.Contains("ID Card"))
            {
                categoryPath = "Office Supplies & Equipment / Miscellaneous";

            }
            else if (usages.Contains("Hard Drive"))
            {
                categoryPath = "Computer Hardware / Hard Drives & Storage Devices / Miscellaneous";

            }
            else if (usages.Contains("Keyboard") || usages.Contains("Keypad") || usages.Contains("Notebook Keyboard") || usages.Contains("Trackpad"))
            {
                // "Notebook Keyboard" reaches this branch only if plain "Notebook" and every
                // earlier usage are absent. If "Notebook" is also listed, the laptop branch wins.
                categoryPath = "Computer Hardware / Keyboards, Keypads & Mice / Accessories";

            }
            else if (usages.Contains("Optical Disc"))
            {
                categoryPath = "Computer Hardware / Backup Devices & Media";

            }


            // null is returned when no branch matches. The caller treats that as "No Category Path
            // defined for usage".
            return categoryPath;

        }


        #endregion Public Methods




}
}

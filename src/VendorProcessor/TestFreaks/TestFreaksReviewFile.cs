/*
 * Holds the comma delimiter and the column header names for a review export file as public static
 * strings.
 */
using Calvino.EnterpriseLibrary;
using SyteFen.Properties;

namespace SyteFen.VendorProcessor.TestFreaks
{
    public class TestFreaksReviewFileDefinition
    {
        /// <summary>
        /// A plain static field, not readonly or const, so a reassignment anywhere changes the
        /// delimiter for every later use.
        /// </summary>
        public static string ExportDelimiter = ",";
    }

    public class TestFreaksReviewFileHeader
    {
        public static string OrderNumberHeader = "OrderNumber";
        public static string OrderDateHeader = "OrderDate";
        public static string CustomerIdHeader = "CustomerId";
        public static string CustomerNameHeader = "CustomerName";
        public static string CustomerEmailHeader = "CustomerEmail";
        public static string ProductCatalogIdHeader = "ProductCatalogId";
        public static string ProductNameHeader = "ProductName";
        public static string EstimatedDeliveryDateHeader = "EstimatedDeliveryDate";
    }
}

using System.Collections;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using System.Data.Entity;
using System.Reflection;
using System.Runtime.CompilerServices;
using MySql.Data.MySqlClient;

namespace VaultDbModel
{
    [DbConfigurationType(typeof(MySql.Data.Entity.MySqlEFConfiguration))]
    public class VaultDbContext : DbContext
    {
        static VaultDbContext()
        {
            // MariaDB names its utf8 charset "utf8mb3", which MySql.Data 6.9 does not know: map it to utf8.
            var charSetMap = typeof(MySqlConnection).Assembly.GetType("MySql.Data.MySqlClient.CharSetMap", true);
            RuntimeHelpers.RunClassConstructor(charSetMap.TypeHandle);
            var mapping = (IDictionary)charSetMap.GetField("mapping", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            lock (mapping)
            {
                if (!mapping.Contains("utf8mb3")) mapping["utf8mb3"] = mapping["utf8"];
            }

            // schema.sql creates the tables
            Database.SetInitializer<VaultDbContext>(null);
        }

        public VaultDbContext()
            : base("name=VaultDbContext")
        {
        }

        public DbSet<Task> Tasks { get; set; }
        public DbSet<TaskRun> TaskRuns { get; set; }
        public DbSet<User> Users { get; set; }
        public DbSet<Email> Emails { get; set; }
        public DbSet<vIntegrationTask> vIntegrationTasks { get; set; }
        public DbSet<vIntegrationParameter> vIntegrationParameters { get; set; }
        public DbSet<VendorProductCategory> VendorProductCategories { get; set; }
        public DbSet<Order> Orders { get; set; }
        public DbSet<WalmartOrder> WalmartOrders { get; set; }
        public DbSet<AmazonOrderNew> AmazonOrders { get; set; }
        public DbSet<MarketplaceReportRequest> MarketplaceReportRequests { get; set; }
        public DbSet<AmazonFeed> AmazonFeeds { get; set; }
        public DbSet<MarketplaceCarrierXref> MarketplaceCarrierXrefs { get; set; }
        public DbSet<Marketplace> Marketplaces { get; set; }
        public DbSet<MarketplaceProductListingXref> MarketplaceProductListingXrefs { get; set; }
        public DbSet<MarketplaceProductListingStatus> MarketplaceProductListingStatuses { get; set; }
        public DbSet<OverrideReason> OverrideReasons { get; set; }
        public DbSet<vMarketplaceProductListingXref> vMarketplaceProductListingXrefs { get; set; }
        public DbSet<vProductListing> vProductListings { get; set; }
        public DbSet<ProductListing> ProductListings { get; set; }
        public DbSet<ProductListingStatus> ProductListingStatuses { get; set; }
        public DbSet<fnGetMarketplaceMfgNameReferences_Result> MarketplaceMfgNameReferences { get; set; }
        public DbSet<VendorOrderPackage> VendorOrderPackages { get; set; }
        public DbSet<VendorOrderPackageItem> VendorOrderPackageItems { get; set; }
        public DbSet<vMarketplaceVendorCarrierXref> vMarketplaceVendorCarrierXrefs { get; set; }
        public DbSet<WalmartFeed> WalmartFeeds { get; set; }
        public DbSet<WalmartFeedError> WalmartFeedErrors { get; set; }
        public DbSet<ProductListingSalesChannel> ProductListingSalesChannels { get; set; }
        public DbSet<SalesChannel> SalesChannels { get; set; }
        public DbSet<ProductListingStatusReason> ProductListingStatusReasons { get; set; }
        public DbSet<MarketplaceProductClassification> MarketplaceProductClassifications { get; set; }
        public DbSet<VendorOrder> VendorOrders { get; set; }
        public DbSet<VendorPurchaseOrder> VendorPurchaseOrders { get; set; }
        public DbSet<Cart3DOrder> Cart3DOrders { get; set; }
        public DbSet<Cart3DCustomer> Cart3DCustomers { get; set; }
        public DbSet<OrderLine> OrderLines { get; set; }
        public DbSet<OrderAdjustment> OrderAdjustments { get; set; }
        public DbSet<OrderAdjustmentReason> OrderAdjustmentReasons { get; set; }
        public DbSet<OrderAdjustmentType> OrderAdjustmentTypes { get; set; }
        public DbSet<NeweggOrderLine> NeweggOrderLines { get; set; }
        public DbSet<vOrderTestResult> vOrderTestResults { get; set; }
        // FileUploadProcessor
        public DbSet<FileUpload> FileUploads { get; set; }
        public DbSet<FileUploadError> FileUploadErrors { get; set; }
        public DbSet<FileUploadCreditApprovalDll> FileUploadCreditApprovalDlls { get; set; }
        public DbSet<FileUploadCreditApprovalGe> FileUploadCreditApprovalGes { get; set; }
        public DbSet<FileUploadVendorInvoice> FileUploadVendorInvoices { get; set; }
        public DbSet<FileUploadAmazonSettlement> FileUploadAmazonSettlements { get; set; }
        public DbSet<CreditLineApproval> CreditLineApprovals { get; set; }
        public DbSet<CreditLineApprovalAudit> CreditLineApprovalAudits { get; set; }
        public DbSet<Vendor> Vendors { get; set; }
        public DbSet<VendorInvoiceStatement> VendorInvoiceStatements { get; set; }
        public DbSet<AmazonSettlementTransactionNew> AmazonSettlementTransactions { get; set; }
        public DbSet<OrderAddress> OrderAddresses { get; set; }
        public DbSet<OrderAdjustmentShipment> OrderAdjustmentShipments { get; set; }
        // issue 23
        public DbSet<Cart3DOrderLine> Cart3DOrderLines { get; set; }
        public DbSet<Cart3DOrderSignifydCase> Cart3DOrderSignifydCases { get; set; }
        public DbSet<SearchSpringProduct> SearchSpringProducts { get; set; }
        public DbSet<GoogleFeedProduct> GoogleFeedProducts { get; set; }

        /// <summary>
        /// The category codes of the staged BlueStar file, each with the vendor's category of that code, if any.
        /// </summary>
        public virtual ObjectResult<spGetBlueStarProductCategoryUpdates_Result> spGetBlueStarProductCategoryUpdates(int? vendorId)
        {
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteStoreQuery<spGetBlueStarProductCategoryUpdates_Result>(
                "SELECT DISTINCT i.CategoryCode, c.VendorProductCategoryId AS ProductCategoryId FROM BlueStarPriceAvailabilityImport i " +
                "LEFT JOIN VendorProductCategory c ON c.VendorId = @vendorId AND c.Code = i.CategoryCode WHERE i.CategoryCode IS NOT NULL",
                new MySqlParameter("@vendorId", vendorId));
        }
    }
}

/*
 * The Entity Framework 6 context for the MySQL database. Its static constructor runs once, before
 * any instance exists: it teaches MySql.Data the utf8mb3 charset name and turns off database
 * initialization. Each instance then takes its connection from the configuration, exposes tables
 * and views as DbSets, and runs raw SQL through several methods. Those methods cover BlueStar
 * category codes and the Jet channel's listings, shipments, returns and refunds, and only
 * spCreateJetProductListings writes. ExecuteStoreQuery maps columns to the result type's
 * properties by name, so each alias in these queries must match a property name exactly.
 */
using System;
using System.Collections;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using System.Data.Entity;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using MySql.Data.MySqlClient;

namespace VaultDbModel
{
    /// <summary>
    /// DbConfigurationType makes EF take its provider services and SQL generation from
    /// MySqlEFConfiguration for this context.
    /// </summary>
    [DbConfigurationType(typeof(MySql.Data.Entity.MySqlEFConfiguration))]
    public class VaultDbContext : DbContext
    {
        /// <summary>
        /// Static, so the charset patch and the null initializer are applied once per app domain,
        /// before the first VaultDbContext is constructed.
        /// </summary>
        static VaultDbContext()
        {
            // MariaDB names its utf8 charset "utf8mb3", which MySql.Data 6.9 does not know: map it to utf8.
            var charSetMap = typeof(MySqlConnection).Assembly.GetType("MySql.Data.MySqlClient.CharSetMap", true);
            // Forces CharSetMap's static constructor to run now, so its mapping field is already
            // filled when it is read below.
            RuntimeHelpers.RunClassConstructor(charSetMap.TypeHandle);
            // Reads a private static field by reflection. If the loaded MySql.Data has no field of
            // that name, GetField returns null and this line throws. Inside a static constructor,
            // that makes every later use of VaultDbContext fail with TypeInitializationException.
            var mapping = (IDictionary)charSetMap.GetField("mapping", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // Makes the check and the add below one step for any other code that locks the same
            // dictionary.
            lock (mapping)
            {
                // The Contains check makes the patch run only once and leaves an existing utf8mb3
                // entry alone. The new entry gets whatever value utf8 has.
                if (!mapping.Contains("utf8mb3")) mapping["utf8mb3"] = mapping["utf8"];
            }

            // schema.sql creates the tables
            Database.SetInitializer<VaultDbContext>(null);
        }

        /// <summary>
        /// With the "name=" form, EF uses only the connection string named VaultDbContext in the
        /// config file and throws if it is absent. It does not build a database by convention.
        /// </summary>
        public VaultDbContext()
            : base("name=VaultDbContext")
        {
        }

        /// <summary>
        /// When a context is constructed, DbContext assigns every DbSet property that has a public
        /// setter. Each entity's Table attribute chooses the table or view behind it.
        /// </summary>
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
        /// <summary>
        /// Rows of the file upload processor's parsed files and their errors, with one set for each
        /// kind of uploaded file below.
        /// </summary>
        public DbSet<FileUploadError> FileUploadErrors { get; set; }
        public DbSet<FileUploadCreditApprovalDll> FileUploadCreditApprovalDlls { get; set; }
        public DbSet<FileUploadCreditApprovalGe> FileUploadCreditApprovalGes { get; set; }
        public DbSet<FileUploadVendorInvoice> FileUploadVendorInvoices { get; set; }
        public DbSet<FileUploadAmazonSettlement> FileUploadAmazonSettlements { get; set; }
        public DbSet<CreditLineApproval> CreditLineApprovals { get; set; }
        public DbSet<CreditLineApprovalAudit> CreditLineApprovalAudits { get; set; }
        public DbSet<Vendor> Vendors { get; set; }
        public DbSet<VendorInvoiceStatement> VendorInvoiceStatements { get; set; }
        public DbSet<VendorInvoice> VendorInvoices { get; set; }
        public DbSet<AmazonSettlementTransactionNew> AmazonSettlementTransactions { get; set; }
        public DbSet<OrderAddress> OrderAddresses { get; set; }
        public DbSet<OrderAdjustmentShipment> OrderAdjustmentShipments { get; set; }
        // Rakuten and Flxpoint
        public DbSet<RakutenOrder> RakutenOrders { get; set; }
        public DbSet<RakutenOrderLine> RakutenOrderLines { get; set; }
        public DbSet<FlxpointFeedSetting> FlxpointFeedSettings { get; set; }
        public DbSet<FlxpointProduct> FlxpointProducts { get; set; }
        // Newegg
        public DbSet<NeweggOrder> NeweggOrders { get; set; }
        public DbSet<NeweggFeed> NeweggFeeds { get; set; }
        // the SyteFen processor's jobs
        public DbSet<OrderLead> OrderLeads { get; set; }
        /// <summary>
        /// Entity sets for the order and ticket jobs; TicketAgents and TicketCommentUpdates map the
        /// classes declared with the ticket types.
        /// </summary>
        public DbSet<vwOrderLineItem> vwOrderLineItems { get; set; }
        public DbSet<VendorOrderLine> VendorOrderLines { get; set; }
        public DbSet<TicketAgent> TicketAgents { get; set; }
        public DbSet<TicketCommentUpdate> TicketCommentUpdates { get; set; }
        public DbSet<Product> Products { get; set; }
        public DbSet<ProductParent> ProductParents { get; set; }
        public DbSet<ProductStatus> ProductStatuses { get; set; }
        // TestFreaks, CNET and scheduled exports
        public DbSet<ProductTestFreaksRating> ProductTestFreaksRatings { get; set; }
        public DbSet<ScheduledExport> ScheduledExports { get; set; }
        public DbSet<ProductParentAttribute> ProductParentAttributes { get; set; }
        public DbSet<CnetDocument> CnetDocuments { get; set; }
        // vendor orders
        public DbSet<VendorAccount> VendorAccounts { get; set; }
        public DbSet<OrderStatus> OrderStatuses { get; set; }
        // shopping feeds and ChannelAdvisor
        public DbSet<ProductListingShoppingFeed> ProductListingShoppingFeeds { get; set; }
        /// <summary>
        /// ChannelAdvisor orders and eBay transactions share this group only by placement; nothing
        /// here links them.
        /// </summary>
        public DbSet<ChannelAdvisorOrder> ChannelAdvisorOrders { get; set; }
        public DbSet<EbayTransaction> EbayTransactions { get; set; }
        // Jet
        public DbSet<JetOrder> JetOrders { get; set; }
        public DbSet<JetOrderItem> JetOrderItems { get; set; }
        public DbSet<JetReturn> JetReturns { get; set; }
        public DbSet<JetReturnItemRequest> JetReturnItemRequests { get; set; }
        public DbSet<JetReturnItemResponse> JetReturnItemResponses { get; set; }
        public DbSet<JetRefund> JetRefunds { get; set; }
        public DbSet<JetRefundItem> JetRefundItems { get; set; }
        public DbSet<ProductListingSalesChannelReject> ProductListingSalesChannelRejects { get; set; }
        // Sears
        public DbSet<SearsOrder> SearsOrders { get; set; }
        public DbSet<SearsFeed> SearsFeeds { get; set; }
        // the Jet jobs' name of ProductListingStatuses
        public IQueryable<ProductListingStatus> ProductListingStatus { get { return ProductListingStatuses; } }
        // 3dCart and Signifyd
        public DbSet<Cart3DOrderLine> Cart3DOrderLines { get; set; }
        /// <summary>
        /// 3dCart lines and Signifyd cases are sets of their own; this context adds no relationship
        /// between them.
        /// </summary>
        public DbSet<Cart3DOrderSignifydCase> Cart3DOrderSignifydCases { get; set; }
        public DbSet<SearchSpringProduct> SearchSpringProducts { get; set; }
        public DbSet<GoogleFeedProduct> GoogleFeedProducts { get; set; }

        /// <summary>
        /// The category codes of the staged BlueStar file, each with the vendor's category of that code, if any.
        /// </summary>
        public virtual ObjectResult<spGetBlueStarProductCategoryUpdates_Result> spGetBlueStarProductCategoryUpdates(int? vendorId)
        {
            // The LEFT JOIN keeps codes that have no category for this vendor, and their
            // ProductCategoryId comes back null. DISTINCT removes repeated code and id pairs, so
            // staged codes A, A, B with only A known give (A, id) and (B, null). With a null
            // vendorId, c.VendorId = NULL is never true, so every id is null. The returned
            // ObjectResult can be enumerated only once.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteStoreQuery<spGetBlueStarProductCategoryUpdates_Result>(
                "SELECT DISTINCT i.CategoryCode, c.VendorProductCategoryId AS ProductCategoryId FROM BlueStarPriceAvailabilityImport i " +
                "LEFT JOIN VendorProductCategory c ON c.VendorId = @vendorId AND c.Code = i.CategoryCode WHERE i.CategoryCode IS NOT NULL",
                new MySqlParameter("@vendorId", vendorId));
        }

        #region Jet

        /// <summary>
        /// Lists on the Jet sales channel, as New, the active product listings with a UPC that it lacks, then brings its
        /// listings' prices and stock up to date as the Walmart channel's are.
        /// </summary>
        public virtual int spCreateJetProductListings(int? taskId, int? salesChannelId, bool? zeroQtyExport, DateTime? runDate, int? userId)
        {
            // Each product listing that is Active, has a product with a UPC and has no row yet for
            // this channel gets one channel row. That row copies the listing's prices, sets
            // quantity 0 and takes the id of the status named New. If no status is named New, the
            // join yields no rows and nothing is added. ExecuteSqlCommand commits in its own
            // transaction and returns the number of rows inserted.
            int added = Database.ExecuteSqlCommand(
                "INSERT INTO ProductListingSalesChannel (ProductListingId, SalesChannelId, ListPrice, Map, Msrp, Quantity, ProductListingStatusId, StatusModifyDate, CreateDate, CreateUser, ModifyDate, ModifyUser) " +
                "SELECT pl.ProductListingId, @salesChannelId, pl.ListPrice, pl.Map, pl.Msrp, 0, s.ProductListingStatusId, @runDate, @runDate, @userId, @runDate, @userId " +
                "FROM ProductListing pl JOIN Product p ON p.ProductId = pl.ProductId JOIN ProductListingStatus a ON a.ProductListingStatusId = pl.ProductListingStatusId AND a.Description = 'Active' " +
                "JOIN ProductListingStatus s ON s.Description = 'New' WHERE p.Upc IS NOT NULL AND NOT EXISTS (SELECT 1 FROM ProductListingSalesChannel c " +
                "WHERE c.ProductListingId = pl.ProductListingId AND c.SalesChannelId = @salesChannelId)",
                new MySqlParameter("@salesChannelId", salesChannelId), new MySqlParameter("@runDate", runDate), new MySqlParameter("@userId", userId));
            // Runs after the insert, so the rows just added exist when the repository's update
            // runs. The using block disposes the repository afterwards. Each .Value throws
            // InvalidOperationException on a null argument, and by then the insert is already
            // committed.
            using (var channels = new VaultDataLayer.Repositories.SalesChannelRespository())
                channels.CreateWalmartInventoryListings(taskId.Value, salesChannelId.Value, zeroQtyExport.Value, runDate.Value, userId.Value);
            // Only the insert's row count is returned; the repository call adds nothing to it.
            return added;
        }

        /// <summary>
        /// At most batchSize of the Jet listings in the statuses (comma-separated) changed since the date, with their products.
        /// </summary>
        public virtual ObjectResult<spGetNewJetProductListings_Result> spGetNewJetProductListings(DateTime? since, int? batchSize, string statuses)
        {
            // FIND_IN_SET compares s.Description with whole items of the comma-separated list.
            // "New,Active" matches either status, but " Active" with a leading space matches
            // neither. A row qualifies if any of its three modify dates is strictly after since,
            // and a null since matches nothing. Ordering by id before the LIMIT gives repeatable
            // batches. The LEFT JOIN keeps listings without a product, whose title, brand and UPC
            // come back null.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteStoreQuery<spGetNewJetProductListings_Result>(
                "SELECT c.ProductListingSalesChannelId, c.ProductListingId AS user_defined_merchant_sku, s.Description AS ProductListingStatus, " +
                "p.Description AS product_title, p.MfgName AS BrandName, p.Upc AS UPC, c.Map AS map_price, c.Msrp, c.ListPrice, c.Quantity, " +
                "c.MarketplaceClassificationCode AS MarketplaceClassification, c.ProductModifyDate, c.QuantityModifyDate, c.ListPriceModifyDate " +
                "FROM ProductListingSalesChannel c JOIN SalesChannel sc ON sc.SalesChannelId = c.SalesChannelId AND sc.Name = 'Jet' " +
                "JOIN ProductListingStatus s ON s.ProductListingStatusId = c.ProductListingStatusId JOIN ProductListing pl ON pl.ProductListingId = c.ProductListingId " +
                "LEFT JOIN Product p ON p.ProductId = pl.ProductId WHERE FIND_IN_SET(s.Description, @statuses) " +
                "AND (c.ProductModifyDate > @since OR c.QuantityModifyDate > @since OR c.ListPriceModifyDate > @since) ORDER BY c.ProductListingSalesChannelId LIMIT @batchSize",
                new MySqlParameter("@since", since), new MySqlParameter("@batchSize", batchSize), new MySqlParameter("@statuses", statuses));
        }

        /// <summary>
        /// The items of the vendors' packages of Jet orders shipped since the date, one row each, with the Jet item they ship.
        /// </summary>
        public virtual ObjectResult<spGetJetShipmentDetails_Result> spGetJetShipmentDetails(DateTime? since)
        {
            // Each package item with a tracking number is paired with the Jet order items whose
            // listing, found by ProductListingId equal to merchant_sku, has the same MfgPartNo.
            // The carrier and the shipment method fall back to the package's raw CarrierCode when
            // there is no Jet cross-reference for this vendor and code. ShipDate fills both the
            // shipment date and the pickup date, and the date test is inclusive (>=).
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteStoreQuery<spGetJetShipmentDetails_Result>(
                "SELECT j.merchant_order_id, j.InternalOrderId AS alt_order_id, p.VendorOrderPackageId AS alt_shipment_id, p.TrackingNo AS shipment_tracking_number, " +
                "COALESCE(x.MarketplaceCarrierName, p.CarrierCode) AS carrier, COALESCE(x.VendorCarrierDescription, p.CarrierCode) AS response_shipment_method, " +
                "p.ShipDate AS response_shipment_date, p.ShipDate AS carrier_pick_up_date, i.VendorOrderPackageItemId AS alt_shipment_item_id, ji.merchant_sku, " +
                "i.QtyShipped AS response_shipment_sku_quantity FROM JetOrder j JOIN VendorOrder vo ON vo.OrderId = j.InternalOrderId " +
                "JOIN VendorOrderPackage p ON p.VendorOrderId = vo.VendorOrderId JOIN VendorOrderPackageItem i ON i.VendorOrderPackageId = p.VendorOrderPackageId " +
                "JOIN JetOrderItem ji ON ji.JetOrderId = j.JetOrderId JOIN ProductListing pl ON pl.ProductListingId = ji.merchant_sku AND pl.MfgPartNo = i.MfgPartNo " +
                "LEFT JOIN MarketplaceVendorCarrierXref x ON x.MarketplaceName = 'Jet' AND x.VendorId = vo.VendorId AND x.VendorCarrierCode = p.CarrierCode " +
                "WHERE p.TrackingNo IS NOT NULL AND p.ShipDate >= @since",
                new MySqlParameter("@since", since));
        }

        /// <summary>
        /// The answered items of the Jet returns in the status changed since the date, with their return.
        /// </summary>
        public virtual ObjectResult<spGetJetReturnsByStatus_Result> spGetJetReturnsByStatus(DateTime? since, string status)
        {
            // Rows come from the return's item responses. Request rows are joined on
            // alt_order_item_id only where they match, so order_item_id is null for a response
            // with no request. The four money columns give 0 in place of null. The status must
            // match exactly, and ModifiedDate on or after since counts.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteStoreQuery<spGetJetReturnsByStatus_Result>(
                "SELECT r.jet_return_id, r.merchant_order_id, r.alt_order_id, r.agree_to_return_charge, r.return_charge_feedback, q.order_item_id, s.alt_order_item_id, " +
                "s.total_quantity_returned, s.order_return_refund_qty, s.return_refund_feedback, s.notes, COALESCE(s.principal, 0) AS principal, COALESCE(s.tax, 0) AS tax, " +
                "COALESCE(s.shipping_cost, 0) AS shipping_cost, COALESCE(s.shipping_tax, 0) AS shipping_tax FROM JetReturn r " +
                "JOIN JetReturnItemResponse s ON s.JetReturnId = r.JetReturnId LEFT JOIN JetReturnItemRequest q ON q.JetReturnId = r.JetReturnId AND q.alt_order_item_id = s.alt_order_item_id " +
                "WHERE r.return_status = @status AND r.ModifiedDate >= @since",
                new MySqlParameter("@since", since), new MySqlParameter("@status", status));
        }

        /// <summary>
        /// The items of the Jet refunds in the status changed since the date, with their refund.
        /// </summary>
        public virtual ObjectResult<spGetJetRefundsByStatus_Result> spGetJetRefundsByStatus(DateTime? since, string status)
        {
            // One row per refund item, with the refund's merchant_order_id renamed order_id to fit
            // the result type. Null money columns come back as 0, and only refunds in exactly this
            // status with ModifiedDate on or after since are returned.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteStoreQuery<spGetJetRefundsByStatus_Result>(
                "SELECT f.merchant_order_id AS order_id, f.alt_refund_id, i.order_item_id, i.alt_order_item_id, i.total_quantity_returned, i.order_return_refund_qty, " +
                "i.refund_reason, i.refund_feedback, i.notes, COALESCE(i.principal, 0) AS principal, COALESCE(i.tax, 0) AS tax, COALESCE(i.shipping_cost, 0) AS shipping_cost, " +
                "COALESCE(i.shipping_tax, 0) AS shipping_tax FROM JetRefund f JOIN JetRefundItem i ON i.JetRefundId = f.JetRefundId " +
                "WHERE f.refund_status = @status AND f.ModifiedDate >= @since",
                new MySqlParameter("@since", since), new MySqlParameter("@status", status));
        }

        #endregion
    }
}

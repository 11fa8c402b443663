/*
 * Reads and updates the rows that tie a product listing to a sales channel. Lookups and change
 * feeds go through Entity Framework queries, while most writes are parameterized SQL updates that
 * stamp ModifyDate and ModifyUser. The writes also set dedicated dates that the two feed queries
 * at the end filter on. The quantity and price updates set QuantityModifyDate or
 * ListPriceModifyDate, which feed AllProductListingPriceAndQtyUpdatesForSalesChannel. The
 * classification update sets ProductModifyDate, which feeds
 * AllProductListingProductUpdatesForSalesChannel. Because the SQL updates bypass the change
 * tracker, entities this context already holds keep their old values.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using MySql.Data.MySqlClient;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    public class ProductListingSalesChannelRepository : RepositoryBase
    {
        public ProductListingSalesChannel FindByProductListingIdAndSalesChannelId(int productListingId, int salesChannelId)
        {
            // Matches on the listing and channel pair and returns null when no row has it.
            return Context.ProductListingSalesChannels.FirstOrDefault(p => p.ProductListingId == productListingId && p.SalesChannelId == salesChannelId);
        }

        /// <summary>
        /// Saves the listing as its ObjectState says; returns its id.
        /// </summary>
        public int? InsertOrUpdate(ProductListingSalesChannel productListingSalesChannel)
        {
            Save(productListingSalesChannel, productListingSalesChannel.ObjectState);
            // The id is read from the entity only after Save has run on it.
            return productListingSalesChannel.ProductListingSalesChannelId;
        }

        public void UpdateStatus(int productListingSalesChannelId, bool active, int? productListingStatusReasonId, int userId)
        {
            // A null reason id is sent as DBNull, so the column is set to NULL rather than left
            // unchanged.
            Context.Database.ExecuteSqlCommand(
                "UPDATE ProductListingSalesChannel SET Active = @active, ProductListingStatusReasonId = @reasonId, ModifyDate = NOW(), ModifyUser = @userId WHERE ProductListingSalesChannelId = @id",
                new MySqlParameter("@active", active), new MySqlParameter("@reasonId", (object)productListingStatusReasonId ?? DBNull.Value),
                new MySqlParameter("@userId", userId), new MySqlParameter("@id", productListingSalesChannelId));
        }

        public void UpdateQuantityById(int productListingSalesChannelId, int quantity, int userId)
        {
            // Stamping QuantityModifyDate puts the row into the price-and-quantity feed for any
            // since date earlier than now. ProductModifyDate is left alone, so the row does not
            // enter the product feed.
            Context.Database.ExecuteSqlCommand(
                "UPDATE ProductListingSalesChannel SET Quantity = @quantity, QuantityModifyDate = NOW(), ModifyDate = NOW(), ModifyUser = @userId WHERE ProductListingSalesChannelId = @id",
                new MySqlParameter("@quantity", quantity), new MySqlParameter("@userId", userId), new MySqlParameter("@id", productListingSalesChannelId));
        }

        /// <summary>
        /// The sales channel's listings that have no marketplace category yet, with their sales channel and product listing.
        /// </summary>
        public IEnumerable<ProductListingSalesChannel> FindUndefinedMarketplaceClassificationListingsBySalesChannelId(int salesChannelId)
        {
            // A null MarketplaceClassificationCode is the test for "no category yet". Both
            // Includes load in the same query, and ToList runs it immediately.
            return Context.ProductListingSalesChannels.Include(c => c.SalesChannel).Include(c => c.ProductListing)
                .Where(c => c.SalesChannelId == salesChannelId && c.MarketplaceClassificationCode == null).ToList();
        }

        public void UpdateMarketplaceClassification(int productListingId, int salesChannelId, string classificationCode, int marketplaceProductClassificationId, int userId)
        {
            // Rows are matched by the listing and channel pair rather than by row id, so every row
            // with that pair is changed. Setting ProductModifyDate makes those rows show up in
            // AllProductListingProductUpdatesForSalesChannel.
            Context.Database.ExecuteSqlCommand(
                "UPDATE ProductListingSalesChannel SET MarketplaceClassificationCode = @code, MarketplaceProductClassificationId = @classificationId, ProductModifyDate = NOW(), ModifyDate = NOW(), ModifyUser = @userId " +
                "WHERE ProductListingId = @productListingId AND SalesChannelId = @salesChannelId",
                new MySqlParameter("@code", classificationCode), new MySqlParameter("@classificationId", marketplaceProductClassificationId), new MySqlParameter("@userId", userId),
                new MySqlParameter("@productListingId", productListingId), new MySqlParameter("@salesChannelId", salesChannelId));
        }

        /// <summary>
        /// The listing the sales channel lists under the seller SKU, if any.
        /// </summary>
        public vProductListing FindvProductListingBySalesChannelAndSellerSku(int salesChannelId, string sellerSku)
        {
            // The view is joined back to the table because the channel and seller SKU filters are
            // applied on the table. The columns of v.* are mapped to vProductListing by name.
            // LIMIT 1 with FirstOrDefault gives null when nothing matches, and the result is not
            // tracked by the context.
            return Context.Database.SqlQuery<vProductListing>(
                "SELECT v.* FROM vProductListing v JOIN ProductListingSalesChannel c ON c.ProductListingSalesChannelId = v.ProductListingSalesChannelId " +
                "WHERE c.SalesChannelId = @salesChannelId AND c.SellerSku = @sellerSku LIMIT 1",
                new MySqlParameter("@salesChannelId", salesChannelId), new MySqlParameter("@sellerSku", sellerSku)).FirstOrDefault();
        }

        /// <summary>
        /// Stores the marketplace's SKU of the listing.
        /// </summary>
        public void UpdateMarketplaceSku(int productListingSalesChannelId, string marketplaceSku, int userId)
        {
            // No feed date changes here, so storing a SKU alone does not bring the row into either
            // update feed.
            Context.Database.ExecuteSqlCommand(
                "UPDATE ProductListingSalesChannel SET MarketplaceSku = @sku, ModifyDate = NOW(), ModifyUser = @userId WHERE ProductListingSalesChannelId = @id",
                new MySqlParameter("@sku", marketplaceSku), new MySqlParameter("@userId", userId), new MySqlParameter("@id", productListingSalesChannelId));
        }

        /// <summary>
        /// Dates the listing's price changed now, so that the price is sent again.
        /// </summary>
        public void UpdateListPriceModifyDateBySellerSku(int salesChannelId, string sellerSku, int userId)
        {
            // Every row with this channel and seller SKU gets stamped. When none matches, zero
            // rows change and no error is raised. The new ListPriceModifyDate places the row in
            // the price-and-quantity feed.
            Context.Database.ExecuteSqlCommand(
                "UPDATE ProductListingSalesChannel SET ListPriceModifyDate = NOW(), ModifyDate = NOW(), ModifyUser = @userId WHERE SalesChannelId = @salesChannelId AND SellerSku = @sku",
                new MySqlParameter("@userId", userId), new MySqlParameter("@salesChannelId", salesChannelId), new MySqlParameter("@sku", sellerSku));
        }

        /// <summary>
        /// The sales channel's listings whose product changed since the date, with their product listing.
        /// </summary>
        public IEnumerable<ProductListingSalesChannel> AllProductListingProductUpdatesForSalesChannel(DateTime since, int salesChannelId)
        {
            // The comparison is strictly greater than. With since at 10:00:00, a row stamped
            // 10:00:00 is excluded and one stamped 10:00:01 is included. A NULL ProductModifyDate
            // never matches.
            return Context.ProductListingSalesChannels.Include(c => c.ProductListing)
                .Where(c => c.SalesChannelId == salesChannelId && c.ProductModifyDate > since).ToList();
        }

        /// <summary>
        /// The sales channel's listings whose price or stock changed since the date.
        /// </summary>
        public IEnumerable<ProductListingSalesChannel> AllProductListingPriceAndQtyUpdatesForSalesChannel(DateTime since, int salesChannelId)
        {
            // Either date passing the strict comparison is enough. ProductListing is not included
            // here, unlike the product feed query.
            return Context.ProductListingSalesChannels
                .Where(c => c.SalesChannelId == salesChannelId && (c.ListPriceModifyDate > since || c.QuantityModifyDate > since)).ToList();
        }
    }
}

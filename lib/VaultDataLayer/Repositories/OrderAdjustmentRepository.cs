using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using MySql.Data.MySqlClient;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    /// <summary>
    /// Order adjustments (returns) with their shipments, items and amounts.
    /// </summary>
    public class OrderAdjustmentRepository : RepositoryBase
    {
        /// <summary>
        /// The adjustment shipments of the tracking number, each with its adjustment.
        /// </summary>
        public IEnumerable<OrderAdjustmentShipment> FindOrderAdjustmentShipmentsByTrackingNoIncludeOrderAdjustment(string trackingNo)
        {
            return Context.OrderAdjustmentShipments.Include(s => s.OrderAdjustment).Where(s => s.TrackingNo == trackingNo).ToList();
        }

        public OrderAdjustmentType GetOrderAdjustmentTypeByDescription(string description)
        {
            return Context.OrderAdjustmentTypes.FirstOrDefault(t => t.Description == description);
        }

        /// <summary>
        /// The marketplace's adjustment of the internal order with the marketplace's reference (RMA number), if any.
        /// </summary>
        public OrderAdjustment FindByInternalOrderIdAndMarketplaceRmaNumber(int marketplaceId, int internalOrderId, string rmaNumber)
        {
            return Context.OrderAdjustments.FirstOrDefault(a => a.MarketplaceId == marketplaceId && a.OrderId == internalOrderId && a.MarketplaceReferenceId == rmaNumber);
        }

        /// <summary>
        /// Saves the adjustment as its ObjectState says (a new one with its shipments, items and amounts); returns its id.
        /// </summary>
        public int? InsertOrUpdate(OrderAdjustment orderAdjustment)
        {
            Save(orderAdjustment, orderAdjustment.ObjectState);
            return orderAdjustment.OrderAdjustmentId;
        }

        /// <summary>
        /// The marketplace's reason of the adjustment type worded as the text, if any.
        /// </summary>
        public OrderAdjustmentReason GetOrderAdjustmentReason(int marketplaceId, int orderAdjustmentTypeId, string reasonText)
        {
            return Context.OrderAdjustmentReasons.FirstOrDefault(r => r.MarketplaceId == marketplaceId && r.OrderAdjustmentTypeId == orderAdjustmentTypeId && r.MarketplaceReason == reasonText);
        }

        /// <summary>
        /// The adjustments still open 90 days after they were requested, except Jet's.
        /// </summary>
        public IEnumerable<OrderAdjustment> AllNonJetOlderThan90Days()
        {
            DateTime cutoff = DateTime.Now.AddDays(-90);
            return Context.OrderAdjustments.Where(a => a.Status == "Open" && a.RequestedDate < cutoff &&
                !Context.Marketplaces.Any(m => m.MarketplaceId == a.MarketplaceId && m.Name == "Jet")).ToList();
        }

        public void UpdateStatus(int orderAdjustmentId, string status, int userId)
        {
            Context.Database.ExecuteSqlCommand(
                "UPDATE OrderAdjustment SET Status = @status, ModifyDate = NOW(), ModifyUser = @userId WHERE OrderAdjustmentId = @id",
                new MySqlParameter("@status", status), new MySqlParameter("@userId", userId), new MySqlParameter("@id", orderAdjustmentId));
        }
    }
}

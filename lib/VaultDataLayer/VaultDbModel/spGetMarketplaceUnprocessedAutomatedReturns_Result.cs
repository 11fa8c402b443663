using System;

namespace VaultDbModel
{
    /// <summary>
    /// A marketplace's return notification ticket that no order adjustment was made from yet
    /// (MarketplaceRepository.GetMarketplaceUnprocessedAutomatedReturns).
    /// </summary>
    public class spGetMarketplaceUnprocessedAutomatedReturns_Result
    {
        public int TicketId { get; set; }
        public string TicketDescription { get; set; }
        public string SalesChannelName { get; set; }
        public int? MarketplaceId { get; set; }
        public int? SalesChannelId { get; set; }
        public string MarketplaceOrderId { get; set; }
        public int? VaultInternalOrderId { get; set; }
        public DateTime? ZendeskCreateDateLocalTime { get; set; }
    }
}

namespace Calvino.ProductLibrary
{
    /// <summary>
    /// What a listing's export carries: the whole product (a new listing) or its price and quantity only, for
    /// ChannelAdvisor and for the web store.
    /// </summary>
    public enum ProductListingTypeEnum
    {
        ChannelAdvisorNewListing,
        ChannelAdvisorPriceQuantity,
        QtyAndPrice,
        Product
    }
}

namespace Calvino.ProductLibrary
{
    /// <summary>
    /// What a listing's export row carries: the whole product (a new listing) or its price and quantity only.
    /// </summary>
    public enum ProductListingTypeEnum
    {
        ChannelAdvisorNewListing,
        ChannelAdvisorPriceQuantity
    }
}

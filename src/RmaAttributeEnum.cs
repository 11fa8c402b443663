/*
 * Numbers the twelve members explicitly from 0 to 11, so each cast to int gives a fixed value.
 * Casting any other integer back to this enum still succeeds but matches no member.
 */
namespace SyteFen
{
    public enum RmaAttributeEnum
    {
        OrderId                         = 0,
        RmaNumber                       = 1,
        ItemName                        = 2,
        ReturnQty                       = 3,
        ReturnReason                    = 4,
        CustomerComments                = 5,
        ReturnShippingCarrier           = 6,
        TrackingNumber                  = 7,
        ReturnRequestReceived           = 8,
        OrderAdjustmentReturnReasonId   = 9,
        MarketplaceOrderLineId          = 10,
        OrderLineId                     = 11
    }
}

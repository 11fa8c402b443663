/*
 * Models a Signifyd fraud case in both directions. SignifySubmitCase and its nested types
 * (purchase with products, recipient with delivery address, card with billing address, user
 * account) are filled in by the caller and turned into JSON by the ToJson extension. That string
 * is what Cart3dWebServiceClient.SubmitNewCaseToSignifyd posts. SignifydCase is the shape
 * GetSignifydCase deserializes from a case lookup. Its lowercase property names are bound by
 * Json.NET's default matching.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace Calvino.IntegrationLibrary.Cart3D.SignifydCase
{
    /// <summary>
    /// A new case for Signifyd's fraud review (its v2 cases API): the purchase, who receives it, the card and the account.
    /// </summary>
    public class SignifySubmitCase
    {
        public Purchase Purchase { get; set; }
        public Recipient Recipient { get; set; }
        public Card Card { get; set; }
        public UserAccount UserAccount { get; set; }
    }

    public class Purchase
    {
        public string BrowserIpAddress { get; set; }
        public string OrderId { get; set; }
        public string CreatedAt { get; set; }
        public string PaymentGateway { get; set; }
        /// <summary>
        /// Nullable so it can be left out. When set, ToJson writes it by name, as "CARD" or
        /// "PAYPAL", not as 0 or 1.
        /// </summary>
        public PaymentMethod? PaymentMethod { get; set; }
        public string AvsResponseCode { get; set; }
        public string CvvResponseCode { get; set; }
        public string TransactionId { get; set; }
        public OrderChannel? OrderChannel { get; set; }
        /// <summary>
        /// A plain double, so unlike the nullable fields it is always written, as 0 when unset.
        /// </summary>
        public double TotalPrice { get; set; }
        public SignidfydProduct[] Products { get; set; }
    }

    public enum PaymentMethod
    {
        CARD,
        PAYPAL
    }

    public enum OrderChannel
    {
        WEB,
        PHONE
    }

    public class SignidfydProduct
    {
        public string ItemId { get; set; }
        public string ItemName { get; set; }
        /// <summary>
        /// Always written, as false unless set, since NullValueHandling.Ignore drops only nulls.
        /// </summary>
        public bool ItemIsDigital { get; set; }
        public string ItemCategory { get; set; }
        public string ItemSubCategory { get; set; }
        public string ItemUrl { get; set; }
        public string ItemImage { get; set; }
        /// <summary>
        /// Nullable, so a product without a quantity omits the key instead of sending 0.
        /// </summary>
        public double? ItemQuantity { get; set; }
        public double ItemPrice { get; set; }
    }

    public class Recipient
    {
        public string FullName { get; set; }
        public string ConfirmationEmail { get; set; }
        public string ConfirmationPhone { get; set; }
        public DeliveryAddress DeliveryAddress { get; set; }
    }

    public class DeliveryAddress
    {
        public string StreetAddress { get; set; }
        public string Unit { get; set; }
        public string City { get; set; }
        public string ProvinceCode { get; set; }
        public string PostalCode { get; set; }
    }

    public class Card
    {
        public string CardHolderName { get; set; }
        public string Last4 { get; set; }
        /// <summary>
        /// Written as numbers; Order's int? expiry month and year convert to these implicitly.
        /// </summary>
        public double? ExpiryMonth { get; set; }
        public double? ExpiryYear { get; set; }
        public BillingAddress BillingAddress { get; set; }
    }

    public class BillingAddress
    {
        public string StreetAddress { get; set; }
        public string Unit { get; set; }
        public string City { get; set; }
        public string ProvinceCode { get; set; }
        public string PostalCode { get; set; }
    }

    public class UserAccount
    {
        public string Email { get; set; }
        public string Username { get; set; }
        public string Phone { get; set; }
        public string AccountNumber { get; set; }
        public double? AggregateOrderCount { get; set; }
        public double? AggregateOrderDollars { get; set; }
    }

    public static class Serialize
    {
        /// <summary>
        /// The case as Signifyd takes it: camelCase names, enums by name, no empty values.
        /// </summary>
        public static string ToJson(this SignifySubmitCase signifySubmitCase)
        {
            // CamelCasePropertyNamesContractResolver turns BrowserIpAddress into
            // "browserIpAddress". StringEnumConverter writes enums by member name. Ignore omits
            // null strings, null nullables and null nested objects, but keeps zeros and false.
            return JsonConvert.SerializeObject(signifySubmitCase, new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                Converters = { new StringEnumConverter() },
                NullValueHandling = NullValueHandling.Ignore
            });
        }
    }

    /// <summary>
    /// A case as Signifyd gives it back: its review's state.
    /// </summary>
    public class SignifydCase
    {
        /// <summary>
        /// Json.NET matches JSON names to these properties ignoring case, so the lowercase names
        /// bind as well as PascalCase would.
        /// </summary>
        public string uuid { get; set; }
        public string headline { get; set; }
        public string guaranteeDisposition { get; set; }
        public string reviewDisposition { get; set; }
        public string status { get; set; }
        /// <summary>
        /// Stays null when the response has no score, so a missing score can be told from a score
        /// of 0.
        /// </summary>
        public double? score { get; set; }
        public double? adjustedScore { get; set; }
        public DateTime? updatedAt { get; set; }
        public string orderId { get; set; }
    }
}

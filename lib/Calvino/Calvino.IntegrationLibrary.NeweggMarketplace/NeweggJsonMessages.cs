/*
 * JSON message shapes for Newegg's marketplace API. They cover datafeeds that push items,
 * inventory, prices and volume discounts, requests for feed and report status, and the answers and
 * processing reports that come back. Each namespace holds one message, so class names such as
 * Root, Item and Result repeat and are told apart by namespace. Every feed derives from DataFeed,
 * which builds the envelope in its constructor and whose Add puts items into the list under the
 * feed's message type. Values that Newegg treats as numbers, such as prices and counts, are
 * strings here, so callers format them before adding.
 */
using System.Collections.Generic;

// The JSON bodies of Newegg's datafeeds and reports.
namespace Calvino.IntegrationLibrary.NeweggMarketplace.DataFeedSubmitRequestJSON
{
    /// <summary>
    /// A datafeed: {"NeweggEnvelope":{"Header":{"DocumentVersion":"1.0"},"MessageType":T,"Message":{T:{"Item":[...]}}}}.
    /// </summary>
    public abstract class DataFeed<TItem>
    {
        protected DataFeed(string messageType)
        {
            // One list keyed "Item" is made per feed. Add appends to this same list, so items come
            // out in the order they were added.
            var items = new Dictionary<string, List<TItem>> { { "Item", new List<TItem>() } };
            // The message type is both MessageType and the only key of Message: a price feed gives
            // {"MessageType":"Price","Message":{"Price":{"Item":[...]}}}.
            NeweggEnvelope = new Envelope { MessageType = messageType, Message = new Dictionary<string, Dictionary<string, List<TItem>>> { { messageType, items } } };
        }

        public Envelope NeweggEnvelope { get; private set; }

        protected void Add(TItem item)
        {
            // Finds the list through MessageType, so MessageType must still equal the key made in
            // the constructor. A changed value throws KeyNotFoundException.
            NeweggEnvelope.Message[NeweggEnvelope.MessageType]["Item"].Add(item);
        }

        public class Envelope
        {
            /// <summary>
            /// Getter-only, yet Json.NET still writes it, so every envelope carries DocumentVersion
            /// "1.0".
            /// </summary>
            public Dictionary<string, string> Header { get; } = new Dictionary<string, string> { { "DocumentVersion", "1.0" } };
            public string MessageType { get; set; }
            public Dictionary<string, Dictionary<string, List<TItem>>> Message { get; set; }
        }
    }

    public static class NeweggInventoryAndPriceFeedRequest
    {
        /// <summary>
        /// Both this feed and NeweggInventoryUpdateFeed use message type "Inventory" but differ in
        /// item fields. This one also carries price, shipping and activation.
        /// </summary>
        public class NeweggInventoryAndPriceFeed : DataFeed<Item>
        {
            public NeweggInventoryAndPriceFeed() : base("Inventory") { }
            public void AddItemToFeed(Item item) { Add(item); }
        }

        public class Item
        {
            public string SellerPartNumber { get; set; }
            public string NeweggItemNumber { get; set; }
            public string Currency { get; set; }
            public string SellingPrice { get; set; }
            public string Inventory { get; set; }
            public string LimitQuantity { get; set; }
            public string FulfillmentOption { get; set; }
            public string Shipping { get; set; }
            public string ActivationMark { get; set; }
        }
    }

    public static class NeweggInventoryUpdateFeedRequest
    {
        public class NeweggInventoryUpdateFeed : DataFeed<Item>
        {
            public NeweggInventoryUpdateFeed() : base("Inventory") { }
            public void AddItemToInventoryFeed(Item item) { Add(item); }
        }

        public class Item
        {
            public string SellerPartNumber { get; set; }
            public string NeweggItemNumber { get; set; }
            public string WarehouseLocation { get; set; }
            public string FulfillmentOption { get; set; }
            public string Inventory { get; set; }
        }
    }

    public static class NeweggPriceUpdateFeedRequest
    {
        public class NeweggPriceUpdateFeed : DataFeed<Item>
        {
            public NeweggPriceUpdateFeed() : base("Price") { }
            public void AddItemToPriceFeed(Item item) { Add(item); }
        }

        public class Item
        {
            public string SellerPartNumber { get; set; }
            public string NeweggItemNumber { get; set; }
            public string CountryCode { get; set; }
            public string Currency { get; set; }
            public string MAP { get; set; }
            public string CheckoutMAP { get; set; }
            public string SellingPrice { get; set; }
            public string Shipping { get; set; }
            public string ActivationMark { get; set; }
        }
    }

    public static class NeweggExistingItemCreationFeedRequest
    {
        public class NeweggExistingItemCreationFeed : DataFeed<Item>
        {
            /// <summary>
            /// Message type "Itemfeed". Unlike the price and inventory feeds, each item also names
            /// the manufacturer, the manufacturer part number and a UPC or ISBN.
            /// </summary>
            public NeweggExistingItemCreationFeed() : base("Itemfeed") { }
            public void AddItemToFeed(Item item) { Add(item); }
        }

        public class Item
        {
            public string SellerPartNumber { get; set; }
            public string Manufacturer { get; set; }
            public string ManufacturerPartsNumber { get; set; }
            public string UPCOrISBN { get; set; }
            public string NeweggItemNumber { get; set; }
            public string Currency { get; set; }
            public string MAP { get; set; }
            public string CheckoutMAP { get; set; }
            public string SellingPrice { get; set; }
            public string Shipping { get; set; }
            public string Inventory { get; set; }
            public string ItemCondition { get; set; }
            public string PacksOrSets { get; set; }
            public string ActivationMark { get; set; }
        }
    }

    public static class NeweggVolumeDiscountFeedRequest
    {
        public class NeweggVolumeDiscountFeed : DataFeed<ItemVolumeDiscountInfo>
        {
            public NeweggVolumeDiscountFeed() : base("VolumeDiscount") { }
            public void AddItemToFeed(ItemVolumeDiscountInfo item) { Add(item); }
        }

        public class ItemVolumeDiscountInfo
        {
            public string SellerPartNumber { get; set; }
            public string NeweggItemNumber { get; set; }
            public string VolumeActivation { get; set; }
            /// <summary>
            /// Getter-only and created here, so each item starts with an empty tier list that
            /// AddTier fills. Json.NET writes it as {"DiscountSetting":{"Tier":[...]}}.
            /// </summary>
            public DiscountSetting DiscountSetting { get; } = new DiscountSetting();
        }

        public class DiscountSetting
        {
            public List<Tier> Tier { get; } = new List<Tier>();
            public void AddTier(Tier tier) { Tier.Add(tier); }
        }

        public class Tier
        {
            public string Priority { get; set; }
            public string Quantity { get; set; }
            public string SellingPrice { get; set; }
            public string EnableFreeShipping { get; set; }
        }
    }

    public static class NeweggGetFeedStatusRequest
    {
        /// <summary>
        /// {"OperationType":"GetFeedStatusRequest","RequestBody":{"GetRequestStatus":{"RequestIDList":{"RequestID":[...]},"MaxCount":"100"}}}
        /// </summary>
        public class NeweggGetFeedStatus
        {
            private readonly List<string> requestIds = new List<string>();

            /// <summary>
            /// A computed property that Json.NET serializes like any other, so every instance sends
            /// this operation name.
            /// </summary>
            public string OperationType { get { return "GetFeedStatusRequest"; } }

            public object RequestBody
            {
                // Built afresh on each read from the current requestIds, so every id added before
                // serialization appears. MaxCount is always "100".
                get { return new { GetRequestStatus = new { RequestIDList = new { RequestID = requestIds }, MaxCount = "100" } }; }
            }

            public void AddRequestId(string requestId) { requestIds.Add(requestId); }
        }
    }
}

namespace Calvino.IntegrationLibrary.NeweggMarketplace.DataFeedSubmitRequestResponseJSON
{
    /// <summary>
    /// Newegg's answer to a request: {"IsSuccess":true,"ResponseBody":{"ResponseList":[{"RequestId":..,"RequestStatus":..,"RequestDate":..}]}}.
    /// </summary>
    public class Root
    {
        /// <summary>
        /// A bool defaults to false, so an answer without this key reads as unsuccessful.
        /// </summary>
        public bool IsSuccess { get; set; }
        public ResponseBody ResponseBody { get; set; }
    }

    public class ResponseBody
    {
        public List<Response> ResponseList { get; set; }
    }

    public class Response
    {
        public string RequestId { get; set; }
        public string RequestType { get; set; }
        public string RequestStatus { get; set; }
        public string RequestDate { get; set; }
    }
}

namespace Calvino.IntegrationLibrary.NeweggMarketplace.DataFeedStatusRequestResponseJSON
{
    /// <summary>
    /// The feed status answer has the same shape as the submit answer, so it reuses it by
    /// inheritance.
    /// </summary>
    public class Root : DataFeedSubmitRequestResponseJSON.Root { }
}

namespace Calvino.IntegrationLibrary.NeweggMarketplace.DataFeedResultRequestResponseJSON
{
    /// <summary>
    /// A finished feed's processing report: {"NeweggEnvelope":{"Message":{"ProcessingReport":{"ProcessingSummary":..,"Result":[..]}}}}.
    /// </summary>
    public class ResultRoot<TResult>
    {
        /// <summary>
        /// Generic in the result row type, because item-creation reports give ErrorDescription as a
        /// list while the other feed reports give a single string.
        /// </summary>
        public ResultEnvelope<TResult> NeweggEnvelope { get; set; }
    }

    public class ResultEnvelope<TResult>
    {
        public ResultMessage<TResult> Message { get; set; }
    }

    public class ResultMessage<TResult>
    {
        public ProcessingReport<TResult> ProcessingReport { get; set; }
    }

    public class ProcessingReport<TResult>
    {
        public ProcessingSummary ProcessingSummary { get; set; }
        public List<TResult> Result { get; set; }
    }

    public class ProcessingSummary
    {
        /// <summary>
        /// The counts arrive as strings and are left unparsed here.
        /// </summary>
        public string ProcessedCount { get; set; }
        public string SuccessCount { get; set; }
        public string WithErrorCount { get; set; }
    }

    public class AdditionalInfo
    {
        public string SellerPartNumber { get; set; }
    }

    public class Root : ResultRoot<Result> { }

    public class Result
    {
        public AdditionalInfo AdditionalInfo { get; set; }
        public ErrorList ErrorList { get; set; }
    }

    public class ErrorList
    {
        /// <summary>
        /// A single string here, while the item-creation report's ErrorList in the next namespace
        /// holds a list of them.
        /// </summary>
        public string ErrorDescription { get; set; }
    }
}

namespace Calvino.IntegrationLibrary.NeweggMarketplace.DataFeedItemCreationResultRequestResponseJSON
{
    public class Root : DataFeedResultRequestResponseJSON.ResultRoot<Result> { }

    public class Result
    {
        public DataFeedResultRequestResponseJSON.AdditionalInfo AdditionalInfo { get; set; }
        public ErrorList ErrorList { get; set; }
    }

    public class ErrorList
    {
        public List<string> ErrorDescription { get; set; }
    }
}

namespace Calvino.IntegrationLibrary.NeweggMarketplace.ReportSubmitRequestJSON
{
    public class InternationalInventoryReportRequest
    {
        public string OperationType { get { return "InternationalInventoryReportRequest"; } }

        public object RequestBody
        {
            // The body is fixed: it always asks for the international inventory report as a CSV
            // file.
            get { return new { InternationalInventoryReportCriteria = new { RequestType = "INTERNATIONAL_INVENTORY_REPORT", FileType = "CSV" } }; }
        }
    }
}

namespace Calvino.IntegrationLibrary.NeweggMarketplace.ReportSubmitRequestResponseJSON
{
    /// <summary>
    /// Same shape as the feed submit answer, reused by inheritance.
    /// </summary>
    public class Root : DataFeedSubmitRequestResponseJSON.Root { }
}

namespace Calvino.IntegrationLibrary.NeweggMarketplace.ReportStatusRequestJSON
{
    public enum OperationType
    {
        /// <summary>
        /// RootObject.OperationType is a string, so this member's name has to be written as text,
        /// "GetRequestStatus".
        /// </summary>
        GetRequestStatus
    }

    public class RootObject
    {
        public string OperationType { get; set; }
        public RequestBody RequestBody { get; set; }
    }

    public class RequestBody
    {
        public GetRequestStatus GetRequestStatus { get; set; }
    }

    public class GetRequestStatus
    {
        public string MaxCount { get; set; }
        public RequestIDList RequestIDList { get; set; }
    }

    public class RequestIDList
    {
        /// <summary>
        /// One id as a string, unlike the list in NeweggGetFeedStatus, so this body asks about a
        /// single request.
        /// </summary>
        public string RequestID { get; set; }
    }
}

namespace Calvino.IntegrationLibrary.NeweggMarketplace.ReportStatusRequestResponseJSON
{
    public class RootObject
    {
        public ResponseBody ResponseBody { get; set; }
    }

    public class ResponseBody
    {
        public List<ResponseList> ResponseList { get; set; }
    }

    public class ResponseList
    {
        public string RequestId { get; set; }
        public string RequestStatus { get; set; }
    }
}

namespace Calvino.IntegrationLibrary.NeweggMarketplace.ReportResultRequestJSON
{
    /// <summary>
    /// RootObject.OperationType below is a string, so one of these names is passed as text.
    /// </summary>
    public enum OperationType
    {
        InternationalInventoryReport,
        DailyInventoryReport,
        SettlementSummaryReport,
        SettlementTransactionReport,
        RMAListReport
    }

    public class RootObject
    {
        public string OperationType { get; set; }
        public RequestBody RequestBody { get; set; }
    }

    public class RequestBody
    {
        public string RequestID { get; set; }
        /// <summary>
        /// Both page values are strings, like the other numbers in these messages.
        /// </summary>
        public PageInfo PageInfo { get; set; }
    }

    public class PageInfo
    {
        public string PageSize { get; set; }
        public string PageIndex { get; set; }
    }
}

namespace Calvino.IntegrationLibrary.NeweggMarketplace.ReportResultRequestResponseJSON.DAILY_INVENTORY_REPORT
{
    public class RootObject
    {
        /// <summary>
        /// Unlike the other answers here, this one wraps its body in NeweggAPIResponse, and it
        /// gives only the report file's URL.
        /// </summary>
        public NeweggAPIResponse NeweggAPIResponse { get; set; }
    }

    public class NeweggAPIResponse
    {
        public ResponseBody ResponseBody { get; set; }
    }

    public class ResponseBody
    {
        public string ReportFileURL { get; set; }
    }
}

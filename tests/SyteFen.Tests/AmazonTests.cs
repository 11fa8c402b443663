using MySql.Data.MySqlClient;
using SyteFen.BLL;
using Xunit;

namespace SyteFen.Tests
{
    [Collection("Vault")]
    public class AmazonTests : IClassFixture<StandInServer>
    {
        // the order of StandInFiles/POST/amazon/Orders/2013-09-01/ListOrders
        private const string AMAZON_ORDER = "114-3941689-8772232";
        private readonly VaultDatabase db;
        private readonly StandInServer standIn;

        public AmazonTests(VaultDatabase db, StandInServer standIn)
        {
            this.db = db;
            this.standIn = standIn;
        }

        private BaseWorker RunGetOrders()
        {
            var worker = db.CreateWorker("AmazonGetOrders", 0, false, "AccessKeyId", "AKIAIOSFODNN7EXAMPLE", "SecretAccessKey", "wJalrXUtnFEMI/K7MDENG",
                "ServiceUrl", "http://127.0.0.1:8091/amazon", "MarketplaceId", "ATVPDKIKX0DER", "MerchantId", "A2SELLER", "SalesChannelId", "2", "SalesChannelIdFBA", "3");
            worker.Process();
            Assert.True(worker.TaskErrors.Count == 0, string.Join("\n", worker.TaskErrors));
            return worker;
        }

        [Fact]
        public void AmazonGetOrdersStoresNewOrdersWithTheirItemsAndSkipsUnchangedOnes()
        {
            db.Scalar("DELETE l FROM AmazonOrderLineNew l JOIN AmazonOrderNew o ON o.AmazonOrderNewId = l.AmazonOrderNewId WHERE o.AmazonOrderId = @id; DELETE FROM AmazonOrderNew WHERE AmazonOrderId = @id",
                new MySqlParameter("@id", AMAZON_ORDER));

            RunGetOrders();

            Assert.Equal("Unshipped 37.98 1 68828574383266 CALVINO6001 2 37.98", db.Scalar(
                "SELECT CONCAT_WS(' ', o.OrderStatus, o.OrderTotal, o.InternalOrderId IS NOT NULL, l.OrderItemId, l.SellerSku, l.QuantityOrdered, l.ItemPrice) " +
                "FROM AmazonOrderNew o JOIN AmazonOrderLineNew l ON l.AmazonOrderNewId = o.AmazonOrderNewId WHERE o.AmazonOrderId = @id", new MySqlParameter("@id", AMAZON_ORDER)));
            string listOrders = Assert.Single(standIn.Received("POST /amazon/Orders/2013-09-01"), r => r.Contains("Action=ListOrders&"));
            Assert.Contains("SellerId=A2SELLER", listOrders);
            Assert.Contains("MarketplaceId.Id.1=ATVPDKIKX0DER", listOrders);
            Assert.Contains("&Signature=", listOrders);

            // Amazon gives the same order again, unchanged: its items are not fetched again
            RunGetOrders();
            Assert.Single(standIn.Received("POST /amazon/Orders/2013-09-01"), r => r.Contains("Action=ListOrderItems&"));
        }
    }
}

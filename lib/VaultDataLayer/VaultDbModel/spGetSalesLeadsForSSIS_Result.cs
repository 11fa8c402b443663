namespace VaultDbModel
{
    /// <summary>
    /// A sales lead of the web store not yet a CNET customer.
    /// </summary>
    public class spGetSalesLeadsForSSIS_Result
    {
        public int MarketplaceOrderLeadsId { get; set; }
        public string CompanyName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public int AccountId { get; set; }
        public int AddressId { get; set; }
        public int ContactId { get; set; }
    }
}

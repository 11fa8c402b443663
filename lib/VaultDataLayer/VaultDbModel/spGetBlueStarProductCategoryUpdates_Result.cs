namespace VaultDbModel
{
    /// <summary>
    /// A category code of the staged BlueStar file, with the vendor's category of that code when it has one.
    /// </summary>
    public class spGetBlueStarProductCategoryUpdates_Result
    {
        public string CategoryCode { get; set; }
        public int? ProductCategoryId { get; set; }
    }
}

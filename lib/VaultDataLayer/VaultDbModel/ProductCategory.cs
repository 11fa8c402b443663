namespace VaultDbModel
{
    public class vCategoryPath
    {
        public int CategoryId { get; set; }
        public string CategoryPathByName { get; set; }
    }

    /// <summary>
    /// An attribute of an Etilize product (table EtilizeProductAttribute).
    /// </summary>
    public class vEtilizeProductAttribute
    {
        public int headerid { get; set; }
        public string headername { get; set; }
        public int headerdisplayorder { get; set; }
        public string attributename { get; set; }
        public int attributedisplayorder { get; set; }
        public string displayvalue { get; set; }
    }

    public class spGetProductsForBusinessRuleCategoryMapping_Result
    {
        public int? ProductParentId { get; set; }
        public int? EtilizeProductId { get; set; }
        public int? EtilizeCategoryId { get; set; }
        public string EtilizeProductType { get; set; }
    }
}

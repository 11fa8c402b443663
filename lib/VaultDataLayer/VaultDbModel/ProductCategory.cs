/*
 * Defines plain row shapes: a category id with its path text, and a product parent with nullable
 * product, category and type fields.
 */
namespace VaultDbModel
{
    public class vCategoryPath
    {
        public int CategoryId { get; set; }
        public string CategoryPathByName { get; set; }
    }

    public class spGetProductsForBusinessRuleCategoryMapping_Result
    {
        /// <summary>
        /// All four fields are nullable, so a row may lack any of them; check each before use.
        /// </summary>
        public int? ProductParentId { get; set; }
        public int? EtilizeProductId { get; set; }
        public int? EtilizeCategoryId { get; set; }
        public string EtilizeProductType { get; set; }
    }
}

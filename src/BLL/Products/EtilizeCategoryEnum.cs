namespace SyteFen.BLL.Products
{
    /// <summary>
    /// Etilize categories by their ids (table EtilizeCategory).
    /// </summary>
    public enum EtilizeCategoryEnum
    {
        CarryingCases140 = 140,
        CarryingCases = 4830
    }
}

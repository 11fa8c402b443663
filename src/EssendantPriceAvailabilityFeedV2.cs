/*
 * Declares a file-transfer worker that adds no members to its base.
 */
using SyteFen.BLL;

namespace SyteFen
{
    internal class EssendantPriceAvailabilityFeedV2 : BaseFileTransferWorker
    {
    }
}

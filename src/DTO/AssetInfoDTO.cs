/*
 * Holds one asset id with its rank and label, all as strings.
 */
namespace Brarolio.Service_DTO
{
    public class AssetInfoDTO
    {
        public string AssetId { get; set; }
        public string Rank { get; set; }
        public string Label { get; set; }
    }
}

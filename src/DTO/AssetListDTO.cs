/*
 * Wraps an array of AssetInfoDTO items with the request's client, user and token ids.
 */
namespace Brarolio.Service_DTO
{
    public class AssetListDTO
    {
        public AssetInfoDTO[] assetList { get; set; }
        public string ClientId { get; set; }
        public string UserUniqueId { get; set; }
        public string TokenId { get; set; }
    }
}

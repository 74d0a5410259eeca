/*
 * Same fields as AssetIdsDTO: asset ids with the client, user and token.
 */
namespace Brarolio.Service_DTO
{
    public class HideAssetDTO
    {
        public string[] AssetIDList { get; set; }
        public string ClientId { get; set; }
        public string UserUniqueID { get; set; }
        public string TokenID { get; set; }
    }
}

/*
 * One asset id, an operation name and its update information, plus the client, user and token ids.
 */
namespace Brarolio.Service_DTO
{
    public class UpdateThumbnailDTO
    {
        public string AssetID { get; set; }
        public string Operation { get; set; }
        public string UpdateInformation { get; set; }
        public string ClientId { get; set; }
        public string UserUniqueID { get; set; }
        public string TokenID { get; set; }
    }
}

/*
 * Names a parent folder and a client, plus optional sort column and direction strings.
 */
namespace Brarolio.Service_DTO
{
    public class FolderDTO
    {
        public string ParentID { get; set; }
        public string ClientId { get; set; }
        public string OrderBy { get; set; }
        public string OrderDirection { get; set; }
    }
}

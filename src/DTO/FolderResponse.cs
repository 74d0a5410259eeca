/*
 * Folder-creation reply holding a message, an existing folder's id and a typed payload.
 */
namespace Brarolio.Service_DTO
{
    public class FolderResponse<T>
    {
        public string Message { get; set; }
        public string ExistingFolderId { get; set; }
        public T RData { get; set; }
    }
}

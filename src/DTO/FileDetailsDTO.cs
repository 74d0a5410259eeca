/*
 * Describes one asset, either a folder or a file, in both requests and listings. For a new file
 * the example sets name, size, extension, path, parent and the ids; for a new folder it sets only
 * the name and the ids. Size, Length and ViewCount are strings, so numbers travel as text such as
 * "2048".
 */
namespace Brarolio.Service_DTO
{
    public class FileDetailsDTO
    {
        public string AssetId { get; set; }
        public string AssetName { get; set; }
        public string AssetTypeCode { get; set; }
        public string ParentId { get; set; }
        public string ContextID { get; set; }
        public string Thumbnail { get; set; }
        public string ClientId { get; set; }
        public string TokenID { get; set; }
        public string UserUniqueID { get; set; }
        public string CreatedBy { get; set; }
        public string CreatedOn { get; set; }
        public string CustomLogo { get; set; }
        public string Description { get; set; }
        public string Displayname { get; set; }
        public string Extension { get; set; }
        public string ExtensionOld { get; set; }
        public string IsShared { get; set; }
        public string LabelID { get; set; }
        public string LabelName { get; set; }
        public string LastModifiedOn { get; set; }
        public string Length { get; set; }
        public string ModifiedBy { get; set; }
        public string PathToFetch { get; set; }
        public string Size { get; set; }
        public string Status { get; set; }
        public string UploadID { get; set; }
        public string UploadFileId { get; set; }
        public string ViewCount { get; set; }
        public string IsCheckin { get; set; }
        public string insertType { get; set; }
        /// <summary>
        /// IsDeleted is an int while IsActive and IsFolder are bools, so these three flags do not
        /// share one type.
        /// </summary>
        public bool IsActive { get; set; }
        public int IsDeleted { get; set; }
        public bool IsFolder { get; set; }
    }
}

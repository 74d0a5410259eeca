/*
 * Wraps one FileDetailsDTO, through which the example prints each listed asset.
 */
namespace Brarolio.Service_DTO
{
    public class AssetOfFolderDTO
    {
        public FileDetailsDTO FileDetails { get; set; }
    }
}

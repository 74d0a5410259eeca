/*
 * Tests DAMSDataAccessLayer against the database that the shared collection fixture serves. Each
 * test makes a fresh folder whose name carries a new GUID, adds files to it, runs one operation,
 * and then reads the result back through FetchAssetsOfFolder. Because every test uses its own
 * folder, tests that share one database don't see each other's assets. The helpers copy the
 * fixture's Client, Token and User constants into every request DTO.
 */
using Brarolio.Service_DTO;
using Xunit;
using static Brarolio.Service_DataAccessLayer.Tests.StandInFixture;

namespace Brarolio.Service_DataAccessLayer.Tests
{
    [Collection("StandIn")]
    public class FileChestTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test also gets its own
        /// DAMSDataAccessLayer.
        /// </summary>
        private readonly DAMSDataAccessLayer dams = new DAMSDataAccessLayer();

        /// <summary>
        /// When a folder with that name already exists, the response has RData null and
        /// ExistingFolderId set, so callers reading RData.AssetId need a name that has not been
        /// used.
        /// </summary>
        private FolderResponse<FileDetailsDTO> MakeFolder(string name, string parentId = null)
        {
            return dams.NewFolderCreation(new FileDetailsDTO { AssetName = name, ParentId = parentId, ClientId = Client, TokenID = Token, UserUniqueID = User });
        }

        /// <summary>
        /// The GUID in the name stops the duplicate-name path, which would leave RData null and
        /// make the AssetId read throw.
        /// </summary>
        private string NewFolder() => MakeFolder("Folder " + Guid.NewGuid()).RData.AssetId;

        private ResponseDTO<FileDetailsDTO[]> Add(string folderId, string name)
        {
            // The paths are built from the name, so "front.jpg" gives "/files/front.jpg", which
            // the add test checks.
            var file = new FileDetailsDTO { AssetName = name, ParentId = folderId, Size = "2048", Extension = ".jpg", PathToFetch = "/files/" + name, Thumbnail = "/thumbs/" + name, ClientId = Client, TokenID = Token, UserUniqueID = User };
            return dams.AddFiles(new[] { file });
        }

        /// <summary>
        /// The request holds one file, so RData[0] is the only asset that comes back.
        /// </summary>
        private string AddFile(string folderId, string name) => Add(folderId, name).RData[0].AssetId;

        private List<FileDetailsDTO> List(string folderId)
        {
            // The list keeps the order the server returns, and the ranking test depends on that
            // order.
            return dams.FetchAssetsOfFolder(new FolderDTO { ParentID = folderId, ClientId = Client }).RData.Select(a => a.FileDetails).ToList();
        }

        /// <summary>
        /// The same DTO serves UpdateThumbnail, which takes its operation as a separate argument
        /// and so leaves Operation null, and UpdateAsset, which reads Operation.
        /// </summary>
        private UpdateThumbnailDTO One(string assetId, string operation = null, string information = null)
        {
            return new UpdateThumbnailDTO { AssetID = assetId, Operation = operation, UpdateInformation = information, ClientId = Client, TokenID = Token, UserUniqueID = User };
        }

        private AssetIdsDTO Many(params string[] assetIds)
        {
            return new AssetIdsDTO { AssetIDList = assetIds, ClientId = Client, TokenID = Token, UserUniqueID = User };
        }

        [Fact]
        public void NewFolderCreationMakesAFolderOnceAndOneInsideIt()
        {
            string name = "Listings " + Guid.NewGuid();
            var first = MakeFolder(name);
            Assert.Equal("Folder created", first.Message);
            // The upper-cased copy of the name still counts as a duplicate, so the name check
            // ignores case and returns the first folder's id instead of making a second one.
            var second = MakeFolder(name.ToUpperInvariant());
            Assert.Equal(first.RData.AssetId, second.ExistingFolderId);
            Assert.Null(second.RData);

            var inner = MakeFolder("Photos", first.RData.AssetId);
            // The folder made inside has the outer folder as its parent, so it is the only child
            // listed, and it has IsFolder true.
            var listed = Assert.Single(List(first.RData.AssetId));
            Assert.Equal((inner.RData.AssetId, "Photos", true), (listed.AssetId, listed.AssetName, listed.IsFolder));
        }

        [Fact]
        public void AddFilesListsTheFileWithWhatWasSent()
        {
            string folder = NewFolder();
            var added = Add(folder, "front.jpg");
            Assert.Equal("success", added.Message);

            var file = Assert.Single(List(folder));
            // A new file starts with IsActive true and IsFolder false, and it keeps the size,
            // extension and path that were sent.
            Assert.Equal((added.RData[0].AssetId, "front.jpg", "2048", ".jpg", "/files/front.jpg", true, false), (file.AssetId, file.AssetName, file.Size, file.Extension, file.PathToFetch, file.IsActive, file.IsFolder));
        }

        [Fact]
        public void ShowHideAssetHidesAndShows()
        {
            string folder = NewFolder();
            string file = AddFile(folder, "a.jpg");
            var hide = new HideAssetDTO { AssetIDList = new[] { file }, ClientId = Client, TokenID = Token, UserUniqueID = User };
            Assert.Equal("Asset updated", dams.ShowHideAsset(hide, "hide").Message);
            // Index 0 is safe because the folder holds only the one file.
            Assert.False(List(folder)[0].IsActive);
            dams.ShowHideAsset(hide, "show");
            Assert.True(List(folder)[0].IsActive);
        }

        [Fact]
        public void UpdateThumbnailChangesTheThumbnail()
        {
            string folder = NewFolder();
            string file = AddFile(folder, "a.jpg");
            // This method reports its outcome in RData, while ShowHideAsset and UpdateAssetRanking
            // report theirs in Message.
            Assert.Equal("Asset updated", dams.UpdateThumbnail(One(file, null, "/thumbs/new.png"), "THUMBNAIL").RData);
            Assert.Equal("/thumbs/new.png", List(folder)[0].Thumbnail);
        }

        [Fact]
        public void UpdateAssetRankingChangesTheOrder()
        {
            string folder = NewFolder();
            string a = AddFile(folder, "a.jpg");
            string b = AddFile(folder, "b.jpg");
            // Before any ranking, the listing follows the order in which the files were added.
            Assert.Equal(new[] { a, b }, List(folder).Select(f => f.AssetId));

            // Ranks are strings, and giving b "1" and a "2" should reverse the listing.
            var ranks = new AssetListDTO { assetList = new[] { new AssetInfoDTO { AssetId = a, Rank = "2" }, new AssetInfoDTO { AssetId = b, Rank = "1" } }, ClientId = Client, TokenId = Token, UserUniqueId = User };
            Assert.Equal("Ranking updated", dams.UpdateAssetRanking(ranks).Message);
            Assert.Equal(new[] { b, a }, List(folder).Select(f => f.AssetId));
        }

        [Fact]
        public void UpdateAssetDeleteMarksTheAssetDeleted()
        {
            string folder = NewFolder();
            string file = AddFile(folder, "a.jpg");
            Assert.Equal("Asset updated", dams.UpdateAsset(One(file, "DELETE")).RData);
            // A soft delete sets IsDeleted to 1 and leaves the asset in the listing.
            Assert.Equal(1, List(folder)[0].IsDeleted);
            // An operation name the method does not know returns "Invalid operation" in RData.
            Assert.Equal("Invalid operation", dams.UpdateAsset(One(file, "RENAME")).RData);
        }

        [Fact]
        public void PermanentDeleteAssetLabelsAndRemoves()
        {
            string folder = NewFolder();
            string a = AddFile(folder, "a.jpg");
            string b = AddFile(folder, "b.jpg");
            var label = Guid.NewGuid();
            // LABEL sets the same label name and Guid on every listed id, and LabelID reads back
            // as the Guid's string form.
            Assert.Equal("Asset updated", dams.PermanentDeleteAsset(Many(a, b), "LABEL", "Approved", label).RData);
            Assert.All(List(folder), f => Assert.Equal(("Approved", label.ToString()), (f.LabelName, f.LabelID)));

            // PERMDELETE removes the row itself, so only b is listed afterwards; it needs no label
            // name or id.
            dams.PermanentDeleteAsset(Many(a), "PERMDELETE", null, null);
            Assert.Equal(b, Assert.Single(List(folder)).AssetId);
        }

        [Fact]
        public void UpdateAssetLabelLabelsOnlyTheFoldersAssets()
        {
            string folder = NewFolder();
            string a = AddFile(folder, "a.jpg");
            // This DTO carries no client, token or user; the call is scoped only by the folder id
            // passed with it.
            var labels = new AssetListDTO { assetList = new[] { new AssetInfoDTO { AssetId = a, Label = "Rejected" } } };
            var response = dams.UpdateAssetLabel(folder, labels);
            Assert.Equal((1, "Assets updated"), (response.Status, response.RData));
            Assert.Equal("Rejected", List(folder)[0].LabelName);

            // Asset a is not in the other new folder, so nothing is updated and Status is 0.
            Assert.Equal(0, dams.UpdateAssetLabel(NewFolder(), labels).Status);
        }

        [Fact]
        public void AMalformedIdGivesTheErrorResponse()
        {
            // A malformed id still gives Status 1, so callers must check RCode or RData for
            // "error" and cannot rely on Status alone.
            var response = dams.UpdateAsset(One("not-a-guid", "DELETE"));
            Assert.Equal((1, "error", "error"), (response.Status, response.RCode, response.RData));
        }
    }
}

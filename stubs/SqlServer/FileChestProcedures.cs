// Stand-in for SQL Server: the file chest procedures, over the assets (folders and files) of clients.
namespace SqlServerStandIn;

public sealed partial class Database
{
    private const string AssetSchema = "AssetID:guid,AssetName:text,TypeCode:text,ParentID:guid,ContextID:guid,ClientID:guid,"
        + "UserUniqueID:guid,CreatedBy:guid,CreatedOn:datetime,ModifiedBy:guid,LastModifiedOn:datetime,CustomLogo:text,"
        + "Description:text,DisplayName:text,Extensions:text,Extensions_old:text,IsActive:bit,IsShared:bit,IsFolder:bit,"
        + "IsDeleted:bit,IsCheckIn:bit,LabelID:guid,LabelName:text,Length:text,Size:text,Status:text,PathToFetch:text,"
        + "Thumbnail:text,UploadID:guid,UploadFileId:guid,ViewCount:int,Rank:int";

    private Row NewAsset(Args a, bool isFolder)
    {
        var asset = new Row
        {
            ["AssetID"] = Guid.NewGuid(),
            ["AssetName"] = a.Text("assetName"),
            ["ParentID"] = a.Id("parentId"),
            ["ContextID"] = a.Id("contextID"),
            ["ClientID"] = a.Id("clientId"),
            ["UserUniqueID"] = a.Id("userUniqueID"),
            ["CreatedBy"] = a.Id("userUniqueID"),
            ["CreatedOn"] = DateTime.Now,
            ["IsFolder"] = isFolder,
            ["IsActive"] = true,
            ["IsDeleted"] = false,
            ["IsShared"] = false,
            ["IsCheckIn"] = false,
            ["ViewCount"] = 0,
            ["Rank"] = 0,
        };
        assets.Add(asset);
        return asset;
    }

    private ProcResult InsertNewFolder(Args a)
    {
        var result = new ProcResult();
        var existing = assets.Find(x => (bool)x["IsFolder"] && !(bool)x["IsDeleted"]
            && Equals(x["ParentID"], a.Id("parentId")) && Equals(x["ClientID"], a.Id("clientId"))
            && string.Equals((string)x["AssetName"], a.Text("assetName"), StringComparison.OrdinalIgnoreCase));
        if (existing != null)
        {
            result.Out["existingFolderId"] = existing["AssetID"];
            result.Out["returnMessage"] = "Folder exists";
            return result;
        }
        var folder = NewAsset(a, true);
        folder["TypeCode"] = a.Text("typeCode");
        folder["Thumbnail"] = a.Text("thumbnailUrl");
        result.Out["returnMessage"] = "Folder created";
        return result.Set("AssetID:guid", folder);
    }

    private ProcResult InsertNewFiles(Args a)
    {
        var file = NewAsset(a, false);
        file["Size"] = a.Text("size");
        file["UploadID"] = a.Id("uploadId");
        file["PathToFetch"] = a.Text("pathToFetch");
        file["Length"] = a.Text("length");
        file["Thumbnail"] = a.Text("thumbnail");
        file["Extensions"] = a.Text("extension");
        file["UploadFileId"] = a.Id("uploadFileId");
        var result = new ProcResult();
        result.Out["returnMessage"] = "File added";
        return result.Set(AssetSchema, file);
    }

    private ProcResult FetchAssetsOfFolder(Args a)
    {
        var rows = assets.Where(x => Equals(x["ParentID"], a.Id("parentId"))
            && (a.Id("clientId") == null || Equals(x["ClientID"], a.Id("clientId"))));
        string orderBy = a.Text("OrderBy");
        if (Columns(AssetSchema).Any(column => string.Equals(column.Name, orderBy, StringComparison.OrdinalIgnoreCase)))
        {
            bool descending = string.Equals(a.Text("OrderDirection")?.Trim(), "DESC", StringComparison.OrdinalIgnoreCase);
            rows = descending ? rows.OrderByDescending(x => x[orderBy]) : rows.OrderBy(x => x[orderBy]);
        }
        else
        {
            rows = rows.OrderBy(x => x["Rank"]).ThenBy(x => x["AssetName"]);
        }
        var result = new ProcResult();
        result.Out["returnMessage"] = "Assets fetched";
        return result.Set(AssetSchema, rows);
    }

    private ProcResult UpdateAsset(Args a)
    {
        // Malformed xml or a bad Id attribute makes XDocument.Parse or Guid.Parse throw a .NET
        // exception here, where SQL Server would raise a numbered SQL error for unparsable XML or
        // a failed conversion.
        var ids = XmlList(a.Text("xml"), "AssetId").Select(e => Guid.Parse(e.Attribute("Id").Value)).ToList();
        if (ids.Count == 0 && a.Id("assetId") is Guid assetId)
        {
            ids.Add(assetId);
        }
        string information = a.Text("updateInformation");
        Action<Row> change = a.Text("opeartionType")?.ToUpperInvariant() switch
        {
            "ACTDECT" => x => x["IsActive"] = string.Equals(information, "show", StringComparison.OrdinalIgnoreCase),
            "THUMBNAIL" => x => x["Thumbnail"] = information,
            "LABEL" => x => { x["LabelID"] = a.Id("labelId"); x["LabelName"] = information; },
            "DELETE" => x => x["IsDeleted"] = true,
            "PERMDELETE" => x => assets.Remove(x),
            _ => null,
        };
        var result = new ProcResult();
        if (change == null)
        {
            return result.Say(false, "Invalid operation");
        }
        var targets = assets.Where(x => ids.Contains((Guid)x["AssetID"])).ToList();
        if (targets.Count == 0)
        {
            return result.Say(false, "Asset not found");
        }
        foreach (var asset in targets)
        {
            change(asset);
            asset["ModifiedBy"] = a.Id("userUniqueID");
            asset["LastModifiedOn"] = DateTime.Now;
        }
        return result.Say(true, "Asset updated");
    }

    private ProcResult UpdateAssetRanking(Args a)
    {
        foreach (var info in XmlList(a.Text("xml"), "AssetInfo"))
        {
            var asset = assets.Find(x => Equals(x["AssetID"], Guid.Parse(info.Attribute("Id").Value)));
            if (asset != null)
            {
                asset["Rank"] = int.Parse(info.Attribute("Rank").Value);
            }
        }
        return new ProcResult().Say(true, "Ranking updated");
    }

    private ProcResult AcceptRejectAssets(Args a)
    {
        int found = 0;
        foreach (var item in XmlList(a.Text("assetIDS"), "WOAssets"))
        {
            var asset = assets.Find(x => Equals(x["AssetID"], Guid.Parse(item.Attribute("AssetID").Value)) && Equals(x["ParentID"], a.Id("parentId")));
            if (asset != null)
            {
                asset["LabelName"] = item.Attribute("Label").Value;
                found++;
            }
        }
        return new ProcResult().Say(found > 0, found > 0 ? "Assets updated" : "No assets found");
    }
}

// Example: makes a folder, adds a file to it and lists it, then adds a calendar event and lists
// the day's events, against the SQL Server stand-in that App.config points at.
using Brarolio.Service_DataAccessLayer;
using Brarolio.Service_DTO;

// The same fixed client, user and token id strings are copied into each request below, and
// calendarType goes into both calendar calls.
const string client = "c1000000-0000-0000-0000-000000000001";
const string user = "a1000000-0000-0000-0000-000000000001";
const string token = "7a000000-0000-0000-0000-000000000001";
const string calendarType = "ca000000-0000-0000-0000-000000000001";

// The result is only printed, so the folder, file and calendar calls that follow run whether it is
// true or false.
Console.WriteLine("Token valid: " + new CommonDataAccessLayer().IsTokenValid(token));

var dams = new DAMSDataAccessLayer();
var folder = dams.NewFolderCreation(new FileDetailsDTO { AssetName = "Example listing", ClientId = client, TokenID = token, UserUniqueID = user });
// Uses the new folder's AssetId, or ExistingFolderId when RData or that id is null. The file added
// next and the folder listing both depend on this value.
string folderId = folder.RData?.AssetId ?? folder.ExistingFolderId;
Console.WriteLine(folder.Message + ": " + folderId);
dams.AddFiles(new[] { new FileDetailsDTO { AssetName = "front.jpg", Size = "2048", Extension = ".jpg", PathToFetch = "/files/front.jpg", ParentId = folderId, ClientId = client, TokenID = token, UserUniqueID = user } });
foreach (var asset in dams.FetchAssetsOfFolder(new FolderDTO { ParentID = folderId, ClientId = client }).RData)
{
    Console.WriteLine("  " + asset.FileDetails.AssetName + " (" + asset.FileDetails.Size + " bytes, " + asset.FileDetails.PathToFetch + ")");
}

var calendar = new CalenderDataAccessLayer();
// Formats the local date as yyyy-MM-dd, so Start becomes that date followed by 10:00 and End that
// date followed by 11:00.
string today = DateTime.Today.ToString("yyyy-MM-dd");
var created = calendar.InsertCalendarDetails(new CalendarDTO { Subject = "Photo shoot", Start = today + " 10:00", End = today + " 11:00", EventType = "event", CreatedBy = "example", ClientId = client, UserUniqueID = user, CalendarTypeID = calendarType });
Console.WriteLine(created.RCode);
// Both bounds are the bare date string with no time, so the request names a single day.
foreach (var item in calendar.FetchCalendarDetails(new CalendarDTO { Start = today, End = today, ClientId = client, TokenID = token, CalendarTypeID = calendarType }).RData)
{
    Console.WriteLine("  " + item.Start + " - " + item.End + ": " + item.Subject);
}

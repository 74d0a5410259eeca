// Stand-in for SQL Server: the tables held in memory, seeded from seed.json, and the stored
// procedures that the data access layer calls, each doing its work on those tables.
using System.Globalization;
using System.Text.Json;
using System.Xml.Linq;

namespace SqlServerStandIn;

/// <summary>One row: column name to value, null for NULL and for a column that isn't there.</summary>
public sealed class Row : Dictionary<string, object>
{
    public Row() : base(StringComparer.OrdinalIgnoreCase) { }

    public Row(Row other) : base(other, StringComparer.OrdinalIgnoreCase) { }

    public new object this[string column]
    {
        // In this stub an unknown column reads as null, whereas SQL Server rejects a query that
        // names a column that does not exist.
        get => TryGetValue(column, out var value) ? value : null;
        set => base[column] = value;
    }
}

/// <summary>A result set: its columns as "Name:type,…" (text, int, bit, guid, datetime) and its rows.</summary>
public sealed record ResultSet(string Schema, List<Row> Rows);

public sealed class ProcResult
{
    public List<ResultSet> Sets { get; } = new();

    /// <summary>Output parameter values by name without '@'.</summary>
    public Row Out { get; } = new();

    // The rows are copied, so that they are sent as they stand while the call still holds the lock.
    public ProcResult Set(string schema, params IEnumerable<Row> rows)
    {
        Sets.Add(new ResultSet(schema, rows.Select(row => new Row(row)).ToList()));
        return this;
    }

    public ProcResult Say(bool ok, string message)
    {
        Out["statusCode"] = ok;
        Out["returnMessage"] = message;
        return this;
    }
}

public sealed class SqlError : Exception
{
    public SqlError(int number, string message) : base(message) => Number = number;

    public int Number { get; }
}

/// <summary>The parameters of one call, by name without '@', any case.</summary>
public sealed class Args
{
    private readonly Row values = new();

    public void Add(string name, object value)
    {
        if (!values.TryAdd(name.TrimStart('@'), value))
        {
            throw new SqlError(8143, "Parameter '" + name + "' was supplied multiple times.");
        }
    }

    public object this[string name] => values[name];

    public string Text(string name) => values[name]?.ToString();

    public Guid? Id(string name) => values[name] is Guid id ? id : Guid.TryParse(Text(name), out id) ? id : null;

    public int? Int(string name) => values[name] == null ? null : Convert.ToInt32(values[name]);

    public bool? Bit(string name) => values[name] == null ? null : Convert.ToBoolean(values[name]);

    public DateTime? Time(string name) => values[name] is DateTime moment ? moment
        : string.IsNullOrWhiteSpace(Text(name)) ? null : DateTime.Parse(Text(name), CultureInfo.InvariantCulture);
}

public sealed partial class Database
{
    private readonly object gate = new();
    private readonly Dictionary<string, Func<Args, ProcResult>> procedures;
    private readonly List<Row> tokens = new();
    private readonly List<Row> calendarTypes = new();
    private readonly List<Row> tasks = new();
    private readonly List<Row> assets = new();
    private readonly List<Row> events = new();

    public Database()
    {
        procedures = new(StringComparer.OrdinalIgnoreCase)
        {
            ["Proc_BOS_Auth_ValidateToken"] = ValidateToken,
            ["Proc_BOS_FileChest_InsertNewFolder"] = InsertNewFolder,
            ["Proc_BOS_Filechest_InsertNewFiles"] = InsertNewFiles,
            ["Proc_BOS_Filechest_FetchAssetsOfFolder"] = FetchAssetsOfFolder,
            ["Proc_BOS_FileChest_UpdateAsset"] = UpdateAsset,
            ["Proc_BOS_FileChest_UpdateAssetRanking"] = UpdateAssetRanking,
            ["Proc_BOS_WorkOrder_AcceptRejectAssets"] = AcceptRejectAssets,
            ["Proc_FinishUpload_ForArtist"] = FinishUploadForArtist,
            ["Proc_Editors_ClaimWorkOrder"] = ClaimWorkOrder,
            ["Proc_Grid_QC_ClaimWorkOrder"] = QCClaimWorkOrder,
            ["Proc_Editors_UnClaimWorkOrder"] = UnClaimWorkOrder,
            ["Proc_WorkOrderTasks_UpdateStatus"] = UpdateTaskStatus,
            ["Proc_WorkOrder_SubmitToQC"] = SubmitToQC,
            ["Proc_Editors_FetchAllCompletedWorkOrders"] = FetchAllCompletedWorkOrders,
            ["Proc_BOS_Calendar_InsertCalendarDetails"] = InsertCalendarDetails,
            ["Proc_BOS_Calendar_FetchDetails"] = FetchCalendarDetails,
            ["Proc_BOS_Calendar_FetchEventByID"] = FetchEventByID,
            ["Proc_BOS_Calendar_UpdateDetails"] = UpdateCalendarDetails,
            ["Proc_BOS_Calendar_DeleteEvents"] = DeleteCalendarEvents,
        };
    }

    public static Database Load(string seedFile)
    {
        var database = new Database();
        using var seed = JsonDocument.Parse(File.ReadAllText(seedFile));
        foreach (var token in seed.RootElement.GetProperty("tokens").EnumerateArray())
        {
            var row = Read(token, "TokenID:guid,UserUniqueID:guid,ClientID:guid");
            row["LastUsed"] = DateTime.Now;
            database.tokens.Add(row);
        }
        foreach (var type in seed.RootElement.GetProperty("calendarTypes").EnumerateArray())
        {
            database.calendarTypes.Add(Read(type, "CalendarTypeID:guid,CalendarType:text"));
        }
        foreach (var task in seed.RootElement.GetProperty("tasks").EnumerateArray())
        {
            database.tasks.Add(Read(task, TaskSchema));
        }
        return database;
    }

    private static Row Read(JsonElement element, string schema)
    {
        var row = new Row();
        foreach (var (name, type) in Columns(schema))
        {
            if (!element.TryGetProperty(name, out var value) || value.ValueKind == JsonValueKind.Null)
            {
                row[name] = null;
                continue;
            }
            row[name] = type switch
            {
                "int" => value.GetInt32(),
                "bit" => value.GetBoolean(),
                "guid" => Guid.Parse(value.GetString()),
                "datetime" => DateTime.Parse(value.GetString(), CultureInfo.InvariantCulture),
                _ => value.GetString(),
            };
        }
        return row;
    }

    public static (string Name, string Type)[] Columns(string schema)
    {
        return schema.Split(',').Select(column => column.Split(':')).Select(part => (part[0], part[1])).ToArray();
    }

    public ProcResult Execute(string name, Args args)
    {
        // Only a literal dbo. prefix is stripped. A bracketed name such as
        // [dbo].[Proc_BOS_Auth_ValidateToken], which SQL Server accepts, is not found here and
        // fails with 2812.
        string key = name.StartsWith("dbo.", StringComparison.OrdinalIgnoreCase) ? name[4..] : name;
        if (!procedures.TryGetValue(key, out var procedure))
        {
            throw new SqlError(2812, "Could not find stored procedure '" + name + "'.");
        }
        // Every procedure runs one at a time under this single lock and changes the lists in
        // place, so a procedure that throws partway leaves its earlier changes behind. SQL Server
        // instead runs sessions concurrently and can roll back a failed transaction.
        lock (gate)
        {
            return procedure(args);
        }
    }

    private static IEnumerable<XElement> XmlList(string xml, string element)
    {
        return string.IsNullOrWhiteSpace(xml) ? Enumerable.Empty<XElement>() : XDocument.Parse(xml).Descendants(element);
    }

    private static bool Contains(object value, string part)
    {
        return value != null && value.ToString().Contains(part, StringComparison.OrdinalIgnoreCase);
    }

    private ProcResult ValidateToken(Args a)
    {
        var result = new ProcResult();
        var token = tokens.Find(t => Equals(t["TokenID"], a.Id("tokenID")));
        if (token == null)
        {
            return result.Say(false, "Token is Invalid");
        }
        if ((DateTime)token["LastUsed"] < DateTime.Now.AddMinutes(-(a.Int("interval") ?? 0)))
        {
            return result.Say(false, "Token has Expired");
        }
        token["LastUsed"] = DateTime.Now;
        return result.Say(true, "Token is Valid");
    }
}

// Stand-in for SQL Server: the work-order task procedures, over the seeded tasks.
namespace SqlServerStandIn;

public sealed partial class Database
{
    private const string TaskSchema = "TaskID:int,WorkOrderID:guid,WorkOrderIdentity:text,WorkOrderName:text,WorkOrderTitle:text,"
        + "WorkOrderStatus:text,WorkOrderPrice:int,OrderCreatedDate:datetime,BrokerageFirmName:text,ArtistID:guid,ArtistName:text,"
        + "AgentID:guid,AgenName:text,AgentEmailAddress:text,PropertyAliasName:text,ProductTypeID:int,FolderID:guid,"
        + "EditingStatus:text,EditorID:guid,EditorName:text,EditorAssignedBy:text,EditorAssignedDateTime:datetime,"
        + "EditorStartDateTime:datetime,EditorEndDateTime:datetime,QCStatus:text,QCUserID:guid,QCUsername:text,QCAssignedBy:text,"
        + "QCAssignedDateTime:datetime,QCStartDateTime:datetime,QCEndDateTime:datetime,CSNotes:text,EditorNotes:text,"
        + "QCNotes:text,NoteToArtist:text,NoteToEditor:text,GeneralNotes:text,IsPhotoAvailable:text,PathToFetch:text";

    private Row FindTask(Args a, string parameter) => tasks.Find(t => Equals(t["TaskID"], a.Int(parameter)));

    private ProcResult ClaimWorkOrder(Args a)
    {
        var result = new ProcResult();
        var task = FindTask(a, "taskID");
        if (task == null)
        {
            return result.Say(false, "Task not found");
        }
        // Status strings are compared ordinally here, so case and trailing spaces count. SQL
        // Server's = on strings ignores trailing spaces, and under a case-insensitive collation it
        // also ignores case.
        if ((string)task["EditingStatus"] != "Unassigned")
        {
            return result.Say(false, "Task already claimed");
        }
        task["EditorID"] = a.Id("editorID");
        task["EditorName"] = a.Text("editorName");
        task["EditorAssignedDateTime"] = task["EditorStartDateTime"] = DateTime.Now;
        task["EditingStatus"] = "In Progress";
        return result.Say(true, "Task claimed");
    }

    private ProcResult QCClaimWorkOrder(Args a)
    {
        var result = new ProcResult();
        var task = FindTask(a, "taskID");
        if (task == null || (string)task["QCStatus"] != "Pending")
        {
            return result.Say(false, task == null ? "Task not found" : "Task is not pending QC");
        }
        task["QCUserID"] = a.Id("qcID");
        task["QCUsername"] = a.Text("qcUserName");
        task["QCAssignedDateTime"] = task["QCStartDateTime"] = DateTime.Now;
        task["QCStatus"] = "In Progress";
        return result.Say(true, "Task claimed");
    }

    private ProcResult UnClaimWorkOrder(Args a)
    {
        var result = new ProcResult();
        var task = FindTask(a, "taskID");
        if (task == null || (string)task["EditingStatus"] != "In Progress" || (a.Id("editorID") != null && !Equals(task["EditorID"], a.Id("editorID"))))
        {
            return result.Say(false, task == null ? "Task not found" : "Task is not claimed by this editor");
        }
        task["EditorID"] = task["EditorName"] = task["EditorAssignedDateTime"] = task["EditorStartDateTime"] = null;
        task["EditingStatus"] = "Unassigned";
        return result.Say(true, "Task unclaimed");
    }

    private ProcResult UpdateTaskStatus(Args a)
    {
        var result = new ProcResult();
        var task = FindTask(a, "taskId");
        var user = a.Id("userId");
        if (task != null && user != null && Equals(task["EditorID"], user) && (string)task["EditingStatus"] == "In Progress")
        {
            task["EditingStatus"] = "Completed";
            task["EditorEndDateTime"] = DateTime.Now;
            return result.Say(true, "Editing completed");
        }
        if (task != null && user != null && Equals(task["QCUserID"], user) && (string)task["QCStatus"] == "In Progress")
        {
            task["QCStatus"] = "Completed";
            task["QCEndDateTime"] = DateTime.Now;
            return result.Say(true, "QC completed");
        }
        return result.Say(false, task == null ? "Task not found" : "Nothing of this user to complete");
    }

    private ProcResult SubmitToQC(Args a)
    {
        var result = new ProcResult();
        var task = FindTask(a, "taskId");
        if (task == null || !Equals(task["WorkOrderID"], a.Id("workorderId")) || !Equals(task["EditorID"], a.Id("userId"))
            || (string)task["EditingStatus"] != "Completed")
        {
            return result.Say(false, "No completed task of this editor in the work order");
        }
        task["QCStatus"] = "Pending";
        return result.Say(true, "Submitted to QC");
    }

    private ProcResult FetchAllCompletedWorkOrders(Args a)
    {
        string query = a.Text("searchQuery");
        string searchType = a.Text("searchType");
        string searchInput = a.Text("searchInput") ?? "";
        var from = a.Time("startDate");
        var to = a.Time("endDate");
        var user = a.Id("editorID");
        var rows = tasks.Where(t => (string)t["EditingStatus"] == "Completed"
                && (user == null || Equals(t["EditorID"], user) || Equals(t["QCUserID"], user))
                && (string.IsNullOrEmpty(query) || new[] { "WorkOrderTitle", "WorkOrderName", "ArtistName", "PropertyAliasName" }.Any(c => Contains(t[c], query)))
                && (string.IsNullOrEmpty(searchType) || Contains(t[searchType], searchInput))
                && (from == null || (t["EditorEndDateTime"] is DateTime end && end.Date >= from.Value.Date))
                && (to == null || (t["EditorEndDateTime"] is DateTime last && last.Date <= to.Value.Date)))
            .OrderByDescending(t => t["EditorEndDateTime"]);
        int pageSize = a.Int("pageSize") ?? 0;
        int pageNumber = Math.Max(a.Int("pageNumber") ?? 1, 1);
        var result = new ProcResult();
        result.Out["returnMessage"] = "Completed work orders fetched";
        return result.Set(TaskSchema, pageSize > 0 ? rows.Skip((pageNumber - 1) * pageSize).Take(pageSize) : rows);
    }

    private ProcResult FinishUploadForArtist(Args a)
    {
        var workOrder = a.Id("workorderId");
        var found = tasks.Where(t => workOrder != null && Equals(t["WorkOrderID"], workOrder)).ToList();
        foreach (var task in found)
        {
            task["WorkOrderStatus"] = "Upload Finished";
            task["IsPhotoAvailable"] = "1";
        }
        return new ProcResult().Say(found.Count > 0, found.Count > 0 ? "Upload finished" : "Work order not found");
    }
}

// Stand-in for SQL Server: the calendar procedures, over the events of clients in calendar types.
namespace SqlServerStandIn;

public sealed partial class Database
{
    private const string EventSchema = "CalendarEventID:guid,CalendarTypeID:guid,ClientID:guid,UserID:guid,Subject:text,"
        + "Description:text,Location:text,Start:datetime,End:datetime,AllDay:bit,EventColor:text,EventIcon:text,EventType:text,"
        + "Priority:text,Status:text,IsPrivate:bit,IsShared:bit,HasAttachment:bit,IsRecurring:bit,RecurrenceRule:text,"
        + "RecurrenceParentID:guid,Frequency:text,Interval:int,DayInterval:int,DayOfWeek:text,OccurenceCount:int,"
        + "UntilDate:datetime,WeekDay:bit,CreatedBy:text,CreatedOn:datetime,ModifiedBy:text,LastModifiedOn:datetime";

    // The parameters that insert and update send, and the column each one sets.
    private static readonly (string Parameter, string Column)[] EventParameters =
    {
        ("subject", "Subject"), ("description", "Description"), ("location", "Location"), ("start", "Start"), ("end", "End"),
        ("allDay", "AllDay"), ("eventColor", "EventColor"), ("eventIcon", "EventIcon"), ("eventType", "EventType"),
        ("priority", "Priority"), ("status", "Status"), ("isPrivate", "IsPrivate"), ("isRecurring", "IsRecurring"),
        ("recurrenceRule", "RecurrenceRule"), ("frequency", "Frequency"), ("interval", "Interval"),
        ("dayInterval", "DayInterval"), ("dayOfWeek", "DayOfWeek"), ("occurenceCount", "OccurenceCount"),
        ("until", "UntilDate"), ("untilDate", "UntilDate"), ("weekDay", "WeekDay"), ("duedate", "DueDate"),
        ("userID", "UserID"), ("clientId", "ClientID"), ("createdBy", "CreatedBy"), ("modifiedBy", "ModifiedBy"),
    };

    private static void Apply(Row calendarEvent, Args a)
    {
        foreach (var (parameter, column) in EventParameters)
        {
            if (a[parameter] != null)
            {
                // Each value is stored exactly as passed, with no conversion to the column type
                // listed in EventSchema. A SQL Server table column, by contrast, converts the
                // value to its declared type or raises an error.
                calendarEvent[column] = a[parameter];
            }
        }
    }

    private Row FindEvent(Args a)
    {
        return events.Find(e => Equals(e["CalendarEventID"], a.Id("calendarEventID")) && Equals(e["CalendarTypeID"], a.Id("calendarTypeID")));
    }

    private ProcResult InsertCalendarDetails(Args a)
    {
        var result = new ProcResult();
        if (!calendarTypes.Any(t => Equals(t["CalendarTypeID"], a.Id("calendarTypeID"))))
        {
            return result.Say(false, "Calendar type not found");
        }
        var calendarEvent = new Row
        {
            ["CalendarEventID"] = Guid.NewGuid(),
            ["CalendarTypeID"] = a.Id("calendarTypeID"),
            ["CreatedOn"] = DateTime.Now,
            ["AllDay"] = false, ["IsPrivate"] = false, ["IsShared"] = false, ["HasAttachment"] = false, ["WeekDay"] = false,
        };
        Apply(calendarEvent, a);
        calendarEvent["IsRecurring"] = calendarEvent["RecurrenceRule"] != null;
        events.Add(calendarEvent);
        return result.Say(true, "Event created");
    }

    private ProcResult FetchCalendarDetails(Args a)
    {
        DateTime from = a.Time("start") ?? DateTime.MinValue;
        DateTime to = a.Time("end") ?? DateTime.MaxValue;
        string user = a.Text("userID");
        var rows = events.Where(e => Equals(e["ClientID"], a.Id("clientID")) && Equals(e["CalendarTypeID"], a.Id("calendarTypeID"))
                && (string.IsNullOrEmpty(user) || string.Equals(e["UserID"]?.ToString(), user, StringComparison.OrdinalIgnoreCase))
                && e["Start"] is DateTime start && start <= to
                && ((bool)e["IsRecurring"] ? e["UntilDate"] is not DateTime until || until >= from : (e["End"] ?? start) is DateTime end && end >= from))
            .OrderBy(e => e["Start"]);
        return new ProcResult().Set(EventSchema, rows);
    }

    private ProcResult FetchEventByID(Args a)
    {
        var result = new ProcResult();
        var calendarEvent = FindEvent(a);
        if (calendarEvent == null)
        {
            return result.Set(EventSchema + ",CalendarType:text").Say(false, "Event not found");
        }
        var row = new Row(calendarEvent)
        {
            ["CalendarType"] = calendarTypes.Find(t => Equals(t["CalendarTypeID"], calendarEvent["CalendarTypeID"]))["CalendarType"],
        };
        result.Set(EventSchema + ",CalendarType:text", row);
        switch (((string)calendarEvent["EventType"])?.ToLowerInvariant())
        {
            case "task":
                result.Set("DueDate:datetime,TaskNotes:text,Priority:text", calendarEvent);
                break;
            case "meeting":
                result.Set("ActualStart:datetime,ActualEnd:datetime,ImageURL:text,MeetingNotes:text", calendarEvent);
                break;
        }
        return result.Say(true, "Event found");
    }

    private ProcResult UpdateCalendarDetails(Args a)
    {
        var calendarEvent = FindEvent(a);
        if (calendarEvent == null)
        {
            return new ProcResult().Say(false, "Event not found");
        }
        Apply(calendarEvent, a);
        calendarEvent["LastModifiedOn"] = DateTime.Now;
        return new ProcResult().Say(true, "Event updated");
    }

    private ProcResult DeleteCalendarEvents(Args a)
    {
        var calendarEvent = FindEvent(a);
        if (calendarEvent == null)
        {
            return new ProcResult().Say(false, "Event not found");
        }
        events.Remove(calendarEvent);
        if (a.Bit("editSeries") == true)
        {
            events.RemoveAll(e => Equals(e["RecurrenceParentID"], calendarEvent["CalendarEventID"]));
        }
        return new ProcResult().Say(true, "Event deleted");
    }
}

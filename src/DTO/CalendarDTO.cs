/*
 * Carries one calendar event in both directions. The example fills Subject, Start, End, EventType,
 * CreatedBy and the ids to create an event. To list a range it fills Start, End, ClientId, TokenID
 * and CalendarTypeID, then reads back Start, End and Subject. Dates and times are kept as strings,
 * so their format is whatever the caller writes, such as the example's yyyy-MM-dd HH:mm. Only the
 * counts and flags are typed.
 */
namespace Brarolio.Service_DTO
{
    public class CalendarDTO
    {
        public string CalendarEventID { get; set; }
        public string CalendarTypeID { get; set; }
        public string CalendarType { get; set; }
        public string ClientId { get; set; }
        public string UserUniqueID { get; set; }
        public string TokenID { get; set; }
        public string Subject { get; set; }
        public string Description { get; set; }
        public string Start { get; set; }
        public string End { get; set; }
        public string EventColor { get; set; }
        public string EventIcon { get; set; }
        public string EventType { get; set; }
        public string RecurrenceRule { get; set; }
        public string RecurrenceParentID { get; set; }
        public string Frequency { get; set; }
        public string UntilDate { get; set; }
        public string DayOfWeek { get; set; }
        public string Priority { get; set; }
        public string Status { get; set; }
        public string Location { get; set; }
        public string DueDate { get; set; }
        public string TaskNotes { get; set; }
        public string ActualStart { get; set; }
        public string ActualEnd { get; set; }
        public string ImageURL { get; set; }
        public string MeetingNotes { get; set; }
        public string CreatedBy { get; set; }
        public string ModifiedBy { get; set; }
        /// <summary>
        /// When these are left unset, Interval, OccurenceCount and DayInterval hold 0 and the flags
        /// below hold false, so an object built for a one-off event still carries those values.
        /// </summary>
        public int Interval { get; set; }
        public int OccurenceCount { get; set; }
        public int DayInterval { get; set; }
        public bool WeekDay { get; set; }
        public bool IsPrivate { get; set; }
        public bool AllDay { get; set; }
        public bool IsShared { get; set; }
        public bool HasAttachment { get; set; }
        public bool IsRecurring { get; set; }
        public bool EditSeries { get; set; }
        public bool IsDragDrop { get; set; }
    }
}

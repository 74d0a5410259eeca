/*
 * Integration tests drive CalenderDataAccessLayer through insert, range fetch, fetch by ID, update
 * and delete, and check the status and message each call reports. The tests belong to the StandIn
 * collection, and Client and Token come from StandInFixture. Each test inserts events and reads
 * them back with Fetch, which sends the same user, client, token and calendar type as the inserts.
 * Later assertions use the CalendarEventID that Fetch returns, so every test after the first
 * insert depends on Fetch working.
 */
using Brarolio.Service_DTO;
using Xunit;
using static Brarolio.Service_DataAccessLayer.Tests.StandInFixture;

namespace Brarolio.Service_DataAccessLayer.Tests
{
    [Collection("StandIn")]
    public class CalendarTests
    {
        /// <summary>
        /// This calendar type ID is the one the tests expect the database to know;
        /// FetchEventByIDGivesATaskEventsDetails expects its name to come back as "Personal".
        /// </summary>
        private const string Personal = "ca000000-0000-0000-0000-000000000001";

        private readonly CalenderDataAccessLayer calendar = new CalenderDataAccessLayer();
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets a fresh user. Because
        /// every insert and fetch passes this user, the exact lists asserted below hold only if
        /// results from other tests stay out.
        /// </summary>
        private readonly string user = Guid.NewGuid().ToString();

        private CalendarDTO Event(string subject, string start, string end)
        {
            return new CalendarDTO { Subject = subject, Start = start, End = end, ClientId = Client, UserUniqueID = user, TokenID = Token, CalendarTypeID = Personal, EventType = "event", CreatedBy = "Alice" };
        }

        private List<CalendarDTO> Fetch(string start, string end)
        {
            return calendar.FetchCalendarDetails(new CalendarDTO { Start = start, End = end, ClientId = Client, TokenID = Token, CalendarTypeID = Personal, UserUniqueID = user }).RData;
        }

        [Fact]
        public void InsertCalendarDetailsAddsPlainAndRecurringEvents()
        {
            var plain = calendar.InsertCalendarDetails(Event("Viewing", "2027-01-04 09:00", "2027-01-04 10:00"));
            Assert.Equal((1, "Event created"), (plain.Status, plain.RCode));
            var recurring = Event("Stand-up", "2027-01-04 08:00", "2027-01-04 08:15");
            recurring.IsRecurring = true;
            recurring.Frequency = "Daily";
            recurring.Interval = 1;
            recurring.OccurenceCount = 10;
            recurring.WeekDay = true;
            Assert.Equal(1, calendar.InsertCalendarDetails(recurring).Status);

            // The same start and end date cover that whole day. In the next test, an event at
            // 23:00 on 2027-02-02 is returned for the range 2027-02-02..2027-02-02.
            var listed = Fetch("2027-01-04", "2027-01-04");
            // Events come back ordered by start time: Stand-up at 08:00 comes before Viewing at
            // 09:00, although Viewing was inserted first.
            Assert.Equal(new[] { "Stand-up", "Viewing" }, listed.Select(e => e.Subject));
            // The rule begins with Frequency, Interval and OccurenceCount (Daily;1;10), and the
            // WeekDay flag appears as True. The empty and 0 fields come from values this test
            // leaves unset.
            Assert.Equal("Daily;1;10;;0;True;", listed[0].RecurrenceRule);
            // 2027-01-04 is a Monday. With weekdays only and 10 occurrences, the series covers Jan
            // 4–8 and Jan 11–15. Friday Jan 8 holds the fifth occurrence and Saturday Jan 9 holds
            // none, so this range yields exactly one event, and Viewing on Jan 4 stays out.
            Assert.Equal("Stand-up", Assert.Single(Fetch("2027-01-08", "2027-01-09")).Subject);
        }

        [Fact]
        public void FetchCalendarDetailsListsOnlyTheEventsOfTheRange()
        {
            calendar.InsertCalendarDetails(Event("Monday", "2027-02-01 09:00", "2027-02-01 10:00"));
            calendar.InsertCalendarDetails(Event("Tuesday", "2027-02-02 23:00", "2027-02-02 23:30"));
            calendar.InsertCalendarDetails(Event("Wednesday", "2027-02-03 09:00", "2027-02-03 10:00"));
            Assert.Equal(new[] { "Tuesday" }, Fetch("2027-02-02", "2027-02-02").Select(e => e.Subject));
            Assert.Equal(new[] { "Monday", "Tuesday", "Wednesday" }, Fetch("2027-02-01", "2027-02-03").Select(e => e.Subject));
        }

        [Fact]
        public void FetchEventByIDGivesATaskEventsDetails()
        {
            var task = Event("Send photos", "2027-03-01 09:00", "2027-03-01 10:00");
            task.EventType = "Task";
            task.DueDate = "2027-03-05 17:00";
            task.Priority = "High";
            calendar.InsertCalendarDetails(task);

            var response = calendar.FetchEventByID(new CalendarDTO { CalendarEventID = Fetch("2027-03-01", "2027-03-01")[0].CalendarEventID, CalendarTypeID = Personal });
            Assert.Equal((1, "Send photos", "Personal", "High"), (response.Status, response.RData.Subject, response.RData.CalendarType, response.RData.Priority));
            // DueDate comes back as text, so it is parsed and compared as a DateTime rather than
            // matched against the format that was sent.
            Assert.Equal(new DateTime(2027, 3, 5, 17, 0, 0), DateTime.Parse(response.RData.DueDate));
        }

        [Fact]
        public void UpdateCalendarDetailsChangesTheEvent()
        {
            calendar.InsertCalendarDetails(Event("Shoot", "2027-04-01 09:00", "2027-04-01 10:00"));
            var changed = Fetch("2027-04-01", "2027-04-01")[0];
            changed.CalendarTypeID = Personal;
            changed.Subject = "Reshoot";
            changed.Status = "Confirmed";
            changed.Location = "12 Maple Street";
            var response = calendar.UpdateCalendarDetails(changed);
            Assert.Equal((1, "Event updated"), (response.Status, response.RData));

            Assert.Equal("Reshoot", calendar.FetchEventByID(changed).RData.Subject);
            Assert.Equal("Confirmed", Fetch("2027-04-01", "2027-04-01")[0].Status);
        }

        [Fact]
        public void DeleteCalendarEventsRemovesTheEventOnce()
        {
            calendar.InsertCalendarDetails(Event("Cancelled", "2027-05-01 09:00", "2027-05-01 10:00"));
            var listed = Fetch("2027-05-01", "2027-05-01")[0];
            listed.CalendarTypeID = Personal;
            var deleted = calendar.DeleteCalendarEvents(listed);
            Assert.Equal((1, "Event deleted"), (deleted.Status, deleted.RData));
            Assert.Empty(Fetch("2027-05-01", "2027-05-01"));
            // Deleting an event that is already gone is reported as Status 0, not as a second
            // success.
            Assert.Equal(0, calendar.DeleteCalendarEvents(listed).Status);
        }

        [Fact]
        public void AnUnknownCalendarTypeGivesStatusZero()
        {
            var unknown = Event("Lost", "2027-06-01 09:00", "2027-06-01 10:00");
            unknown.CalendarTypeID = Guid.NewGuid().ToString();
            var response = calendar.InsertCalendarDetails(unknown);
            // An unknown calendar type is reported through Status 0 and this RCode text rather
            // than through an exception.
            Assert.Equal((0, "Calendar type not found"), (response.Status, response.RCode));
        }
    }
}

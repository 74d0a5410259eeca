/*
 * Tests TaskDataAccessLayer over the task lifecycle: claim and unclaim, finishing editing,
 * submitting to QC, QC claim and completion. It also tests the completed-work-order listings with
 * date bounds, text and typed search, and paging. The task and work-order ids come from the seeded
 * data, and most tests change a task id that no other test touches. Status, RData and RCode carry
 * different parts of each outcome, so the tests check them together.
 */
using Brarolio.Service_DTO;
using Xunit;
using static Brarolio.Service_DataAccessLayer.Tests.StandInFixture;

namespace Brarolio.Service_DataAccessLayer.Tests
{
    [Collection("StandIn")]
    public class TaskTests
    {
        private const string Alice = "e1000000-0000-0000-0000-000000000001";
        private const string Bob = "e2000000-0000-0000-0000-000000000002";
        private const string Dana = "d1000000-0000-0000-0000-000000000001";

        private readonly TaskDataAccessLayer tasks = new TaskDataAccessLayer();

        private static TaskDetailsDTO AsEditor(string taskId) => new TaskDetailsDTO { TaskID = taskId, EditorID = Alice, EditorName = "Alice Editor" };

        private static TaskSearchDTO Page(int size = 10, int number = 1, string from = null, string to = null)
        {
            return new TaskSearchDTO { Pagesize = size, PageNumber = number, StartDate = from, EndDate = to };
        }

        [Fact]
        public void ClaimTaskClaimsAnUnassignedTaskOnce()
        {
            var first = tasks.ClaimTask(AsEditor("1"), Token);
            // On success RData holds the task id and RCode holds the message.
            Assert.Equal((1, "1", "Task claimed"), (first.Status, first.RData, first.RCode));
            var second = tasks.ClaimTask(new TaskDetailsDTO { TaskID = "1", EditorID = Bob }, Token);
            // A second claim by a different editor is refused with Status 0.
            Assert.Equal((0, "Task already claimed"), (second.Status, second.RCode));
        }

        [Fact]
        public void UnClaimTaskGivesTheTaskBack()
        {
            tasks.ClaimTask(AsEditor("2"), Token);
            // Only the editor who claimed the task can unclaim it, and anyone else is refused by
            // RCode.
            Assert.Equal("Task is not claimed by this editor", tasks.UnClaimTask(new TaskDetailsDTO { TaskID = "2", EditorID = Bob }, Token).RCode);
            Assert.Equal("Task unclaimed", tasks.UnClaimTask(new TaskDetailsDTO { TaskID = "2", EditorID = Alice }, Token).RCode);
            // After the unclaim, the task is free again, so another editor's claim succeeds.
            Assert.Equal(1, tasks.ClaimTask(new TaskDetailsDTO { TaskID = "2", EditorID = Bob }, Token).Status);
        }

        [Fact]
        public void ATaskGoesThroughEditingAndQC()
        {
            const string workOrder = "b0000000-0000-0000-0000-000000000003";
            tasks.ClaimTask(AsEditor("3"), Token);
            // Submitting to QC is refused until editing is marked complete.
            Assert.Equal(0, tasks.SubmitToQC(workOrder, Alice, "3").Status);
            var edited = tasks.UpdateStatus(Alice, "3", Token);
            Assert.Equal((1, "Editing completed"), (edited.Status, edited.RData));
            // A QC claim is refused until the task has been submitted to QC.
            Assert.Equal(0, tasks.ClaimTask(new TaskDetailsDTO { TaskID = "3", QCUserID = Dana, QCUsername = "Dana QC" }, Token).Status);
            Assert.Equal(1, tasks.SubmitToQC(workOrder, Alice, "3").Status);
            Assert.Equal(1, tasks.ClaimTask(new TaskDetailsDTO { TaskID = "3", QCUserID = Dana, QCUsername = "Dana QC" }, Token).Status);
            var done = tasks.UpdateStatus(Dana, "3", Token);
            Assert.Equal((1, "QC completed"), (done.Status, done.RData));

            var listed = tasks.FetchAllCompletedWorkOrdersForEditors(null, Token, Alice, Page()).RData[0];
            Assert.Equal(("3", "Alice Editor", "Completed", "Dana QC"), (listed.TaskID, listed.EditorName, listed.QCStatus, listed.QCUsername));
            // Finishing QC fills QCEndDateTime, so the QC listing shows a non-empty end time for
            // task 3.
            Assert.Contains(tasks.FetchAllCompletedWorkOrdersForQCs(null, Token, Dana, Page()).RData, t => t.TaskID == "3" && t.QCEndDateTime != "");
        }

        [Fact]
        public void TheCompletedListSearchesBoundsAndPages()
        {
            var november = tasks.FetchAllCompletedWorkOrdersForEditors(null, Token, Alice, Page(from: "2026-11-01", to: "2026-11-30"));
            // Listings come in descending order, so the three seeded tasks in range come back as
            // 6, 5, 4.
            Assert.Equal(new[] { "6", "5", "4" }, november.RData.Select(t => t.TaskID));
            // A narrower end bound leaves task 6 out.
            Assert.Equal(new[] { "5", "4" }, tasks.FetchAllCompletedWorkOrdersForEditors(null, Token, Alice, Page(from: "2026-11-01", to: "2026-11-10")).RData.Select(t => t.TaskID));
            // Three results with page size 2 give 6 and 5 on page 1, and only 4 on page 2.
            Assert.Equal(new[] { "4" }, tasks.FetchAllCompletedWorkOrdersForEditors(null, Token, Alice, Page(2, 2, "2026-11-01", "2026-11-30")).RData.Select(t => t.TaskID));
            // The free-text first argument matches only task 5 among this editor's completed
            // tasks.
            Assert.Equal(new[] { "5" }, tasks.FetchAllCompletedWorkOrdersForEditors("harbor", Token, Alice, Page()).RData.Select(t => t.TaskID));
            var byType = Page();
            byType.SearchType = "WorkOrderIdentity";
            byType.SearchInput = "1004";
            // A typed search with a null user id is not limited to one editor and finds task 7 by
            // its identity.
            Assert.Equal(new[] { "7" }, tasks.FetchAllCompletedWorkOrdersForEditors(null, Token, null, byType).RData.Select(t => t.TaskID));
        }

        [Fact]
        public void FinishArtistUploadMarksTheWorkOrder()
        {
            // FinishArtistUpload belongs to DAMSDataAccessLayer, but its effect shows in the task
            // listing for the editor who holds the task.
            var finished = new DAMSDataAccessLayer().FinishArtistUpload("b0000000-0000-0000-0000-000000000004", Client);
            Assert.Equal((1, "Upload finished"), (finished.Status, finished.RData));
            var task = Assert.Single(tasks.FetchAllCompletedWorkOrdersForEditors(null, Token, Bob, Page()).RData);
            // IsPhotoAvailable is the string "1", not a number or a bool.
            Assert.Equal(("Upload Finished", "1"), (task.WorkOrderStatus, task.IsPhotoAvailable));

            var unknown = new DAMSDataAccessLayer().FinishArtistUpload(Guid.NewGuid().ToString(), Client);
            Assert.Equal((0, "Work order not found"), (unknown.Status, unknown.RData));
        }

        [Fact]
        public void AMalformedUserIdGivesTheErrorResponse()
        {
            // A malformed user id returns Status 1 with "Error" in RData. This differs in case
            // from the "error" that DAMSDataAccessLayer returns.
            var response = tasks.UpdateStatus("not-a-guid", "4", Token);
            Assert.Equal((1, "Error"), (response.Status, response.RData));
        }
    }
}

/*
 * Holds one work-order task as a flat set of strings. These cover the work order and the people on
 * it (artist, agent, editor and QC user), the editing and QC statuses with their assigned, start
 * and end times, and several note fields. Every property is a string, including price, ids and
 * times, so callers must format and parse them themselves; nothing here checks them.
 */
namespace Brarolio.Service_DTO
{
    public class TaskDTO
    {
        public string BrokerageFirmName { get; set; }
        public string ArtistName { get; set; }
        public string ArtistID { get; set; }
        public string AgentName { get; set; }
        public string AgentID { get; set; }
        public string AgentEmailAddress { get; set; }
        public string WorkOrderTitle { get; set; }
        public string WorkOrderStatus { get; set; }
        public string WorkOrderPrice { get; set; }
        public string WorkOrderName { get; set; }
        public string WorkOrderIdentity { get; set; }
        public string WorkOrderID { get; set; }
        public string TaskID { get; set; }
        public string QCUsername { get; set; }
        public string QCUserID { get; set; }
        public string QCStatus { get; set; }
        public string QCStartDateTime { get; set; }
        public string QCEndDateTime { get; set; }
        public string QCAssignedDateTime { get; set; }
        public string QCAssignedBy { get; set; }
        public string PropertyAliasName { get; set; }
        public string ProductTypeID { get; set; }
        public string OrderCreatedDate { get; set; }
        public string FolderID { get; set; }
        public string EditorStartDateTime { get; set; }
        public string EditorName { get; set; }
        public string EditorID { get; set; }
        public string EditorEndDateTime { get; set; }
        public string EditorAssignedDateTime { get; set; }
        public string EditorAssignedBy { get; set; }
        public string EditingStatus { get; set; }
        public string CSNotes { get; set; }
        public string EditorNotes { get; set; }
        public string QCNotes { get; set; }
        public string NoteToArtist { get; set; }
        public string NoteToEditor { get; set; }
        public string GeneralNotes { get; set; }
        /// <summary>
        /// IsPhotoAvailable is text rather than a bool, so it holds whatever string the source
        /// supplies.
        /// </summary>
        public string IsPhotoAvailable { get; set; }
        public string PathToFetch { get; set; }
    }
}

/*
 * Holds a task id together with its editor and QC user, each given as an id and a name.
 */
namespace Brarolio.Service_DTO
{
    public class TaskDetailsDTO
    {
        public string TaskID { get; set; }
        public string EditorID { get; set; }
        public string EditorName { get; set; }
        public string QCUserID { get; set; }
        public string QCUsername { get; set; }
    }
}

/*
 * Search type, input text and a string date range, with an integer page size and page number.
 */
namespace Brarolio.Service_DTO
{
    public class TaskSearchDTO
    {
        public string SearchType { get; set; }
        public string SearchInput { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public int Pagesize { get; set; }
        public int PageNumber { get; set; }
    }
}

/*
 * Reply type in another namespace that carries its payload in Data rather than RData.
 */
namespace Grid_API.DTO
{
    public class WorkOrderResponse<T>
    {
        public T Data { get; set; }
        public int Status { get; set; }
        public string Message { get; set; }
        public string RCode { get; set; }
    }
}

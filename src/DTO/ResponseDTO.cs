/*
 * Like CustomResponse, but with a Message string beside the status, code and payload.
 */
namespace Brarolio.Service_DTO
{
    public class ResponseDTO<T>
    {
        public int Status { get; set; }
        public string RCode { get; set; }
        public string Message { get; set; }
        public T RData { get; set; }
    }
}

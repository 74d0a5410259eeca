namespace Brarolio.Service_DTO
{
    /// <summary>
    /// Generic reply holding a numeric status, a code string and a typed payload.
    /// </summary>
    public class CustomResponse<T>
    {
        public int Status { get; set; }
        public string RCode { get; set; }
        public T RData { get; set; }
    }
}

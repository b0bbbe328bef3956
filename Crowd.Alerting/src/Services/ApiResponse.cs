namespace Crowd.Alerting.Services
{
    /// <summary>
    /// Answer of an ApiService call: IsValid is false when the call failed; ErrorCode carries the
    /// server's reason when it gives one.
    /// </summary>
    public class ApiResponse<T>
    {
        public bool IsValid { get; set; }
        public T Data { get; set; }
        public string ErrorCode { get; set; }
    }
}

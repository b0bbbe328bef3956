namespace Crowd.Alerting.Services
{
    /// <summary>
    /// Answer of a RestService call: Error is true when the call failed, and DataObject then holds
    /// the default value of T.
    /// </summary>
    public class BaseResponse<T>
    {
        public bool Error { get; set; }
        public T DataObject { get; set; }
    }
}

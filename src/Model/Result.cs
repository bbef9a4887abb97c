/*
 * Carries the outcome of a server call: its HTTP status, a message and a success flag, all
 * settable only inside this assembly.
 */
using System.Net;

namespace Expert.Kassa.Model
{
    public class Result
    {
        internal Result() { }
        internal Result(HttpStatusCode statusCode, string message)
        {
            StatusCode = statusCode;
            Message = message;
        }

        public HttpStatusCode StatusCode { get; internal set; }
        public string Message { get; internal set; }
        public bool IsSuccess { get; internal set; }
    }
}

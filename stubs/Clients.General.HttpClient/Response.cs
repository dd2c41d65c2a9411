// Replacement for the maker's HTTP client package, which no registry serves.
using System;
using System.Net;
using System.Net.Http;

namespace Clients.General.HttpClient
{
    public class Response<T>
    {
        public Response(HttpStatusCode statusCode, T body, TimeSpan? executeTime)
        {
            StatusCode = statusCode;
            Body = body;
            ExecuteTime = executeTime;
        }

        public HttpStatusCode StatusCode { get; }
        public T Body { get; }
        public TimeSpan? ExecuteTime { get; }

        public void EnsureSuccessStatusCode()
        {
            if ((int)StatusCode < 200 || (int)StatusCode > 299)
            {
                throw new HttpRequestException($"Response status code does not indicate success: {(int)StatusCode} ({StatusCode}).");
            }
        }
    }
}

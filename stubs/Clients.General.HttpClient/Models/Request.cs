// Replacement for the maker's HTTP client package, which no registry serves.
using System.Collections.Generic;
using System.Net.Http;

namespace Clients.General.HttpClient.Models
{
    public class Request
    {
        public string Path { get; set; }
        public HttpMethod Method { get; set; }
        public Dictionary<string, object> Headers { get; set; }
        public ContentType ContentType { get; set; }
        public object Body { get; set; }
    }
}

// Replacement for the maker's HTTP client package, which no registry serves: real HTTP through System.Net.Http.
namespace Clients.General.HttpClient
{
    public class HttpClientFabric
    {
        private static readonly System.Net.Http.HttpClient HttpClient = new System.Net.Http.HttpClient();

        public RestClient Client()
        {
            return new RestClient(HttpClient);
        }
    }
}

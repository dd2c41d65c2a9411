// Replacement for the maker's HTTP client package, which no registry serves.
namespace Clients.General.HttpClient
{
    public enum ContentType
    {
        Json,
        MultipartFormData,
        NoBody
    }
}

// Replacement for the maker's HTTP client package, which no registry serves: real HTTP through System.Net.Http.
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Clients.General.HttpClient.Models;
using Clients.General.HttpClient.Models.Configurations;
using Newtonsoft.Json;

namespace Clients.General.HttpClient
{
    public class RestClient
    {
        private readonly System.Net.Http.HttpClient _httpClient;

        public RestClient(System.Net.Http.HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public async Task<Response<T>> ExecuteAsync<T>(Request request, CancellationToken cancellationToken = default)
        {
            var message = new HttpRequestMessage(request.Method, request.Path);

            foreach (var header in request.Headers ?? new())
            {
                message.Headers.TryAddWithoutValidation(header.Key, header.Value?.ToString());
            }

            if (request.ContentType == ContentType.Json)
            {
                message.Content = new StringContent(JsonConvert.SerializeObject(request.Body), Encoding.UTF8, "application/json");
            }
            else if (request.ContentType == ContentType.MultipartFormData)
            {
                message.Content = (HttpContent)request.Body;
            }

            var stopwatch = Stopwatch.StartNew();

            using var response = await _httpClient.SendAsync(message, cancellationToken);
            var text = await response.Content.ReadAsStringAsync();
            var body = !response.IsSuccessStatusCode ? default
                : typeof(T) == typeof(string) ? (T)(object)text : JsonConvert.DeserializeObject<T>(text);

            return new Response<T>(response.StatusCode, body, stopwatch.Elapsed);
        }

        public async Task<Response<T>> ExecuteWithRetryAsync<T>(Request request, RetryPolicyOptions options,
            CancellationToken cancellationToken = default)
        {
            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    var response = await ExecuteAsync<T>(request, cancellationToken);

                    if ((int)response.StatusCode < 500 || attempt >= options.CountRetry)
                    {
                        return response;
                    }
                }
                catch (Exception) when (attempt < options.CountRetry && !cancellationToken.IsCancellationRequested)
                {
                }

                await Task.Delay(options.Interval, cancellationToken);
            }
        }
    }
}

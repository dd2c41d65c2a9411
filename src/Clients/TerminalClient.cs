/*
 * Talks to the terminal server over HTTP for one device and component. The server address, device
 * GUID, component key and token all come from the injected configuration. Every call to the
 * configured server sends the Component-Token header captured in the constructor. All of them
 * except UpdateAttributesAsync go through ExecuteWithRetryAsync with one shared retry policy and
 * then call EnsureSuccessStatusCode. Connect and config updates log and rethrow failures, while
 * task updates and the coordinate lookup log and swallow them. The file system service supplies
 * the stream for an optional task result file.
 */
using Clients.General.HttpClient;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Clients.General.HttpClient.Models.Configurations;
using TerminalService.Sdk.Interfaces;
using TerminalService.Sdk.Models.Terminals;
using Request = Clients.General.HttpClient.Models.Request;
using TerminalService.Sdk.Enums;
using TerminalService.Sdk.RabbitMQ;

namespace TerminalService.Sdk.Clients
{
    public class TerminalClient : ITerminalClient
    {
        /// <summary>
        /// Built once in the constructor, so the token is read from configuration only then, and
        /// every server request shares this same dictionary.
        /// </summary>
        private readonly Dictionary<string, object> _defaultHeaders;
        private readonly ILogger _logger;
        private readonly ITerminalServiceConfiguration _configuration;
        private readonly HttpClientFabric _httpClientFabric;
        private readonly IFileSystemService _fileSystemService;
        private readonly IDeviceService _deviceService;
        private readonly RabbitMqFabric _rabbitMqFabric;

        /// <summary>
        /// One retry policy shared by all retried calls; with 20 retries at 10-second intervals,
        /// waiting alone can reach about 200 seconds before a call gives up.
        /// </summary>
        private readonly RetryPolicyOptions _policyOptions = new RetryPolicyOptions
        {
            Interval = TimeSpan.FromSeconds(10),
            CountRetry = 20
        };

        public TerminalClient(
            ILogger logger,
            ITerminalServiceConfiguration configuration,
            HttpClientFabric httpClientFabric,
            IFileSystemService fileSystemService,
            IDeviceService deviceService,
            RabbitMqFabric rabbitMqFabric)
        {
            _logger = logger;
            _configuration = configuration;
            _httpClientFabric = httpClientFabric;
            _fileSystemService = fileSystemService;
            _deviceService = deviceService;
            _rabbitMqFabric = rabbitMqFabric;

            _defaultHeaders = new Dictionary<string, object>
                {{"Component-Token", _configuration.ComponentToken}};
        }

        public async Task<ConnectDTO> ConnectAsync(List<KeyValuePair<string, string>> attributes,
            CancellationToken cancellationToken = default)
        {
            // Uses the configured device GUID and component key; the private overload builds and
            // sends the request.
            return await ConnectAsync(_configuration.DeviceGuid, _configuration.ComponentKey, attributes,
                cancellationToken);
        }

        public async Task UpdateAttributesAsync(List<KeyValuePair<string, string>> attributes,
            CancellationToken cancellationToken = default)
        {
            var request = new Request
            {
                Path = $"{_configuration.Server}/api/v1/terminals/{_configuration.DeviceGuid}/attributes",
                Method = HttpMethod.Put,
                Headers = _defaultHeaders,
                ContentType = ContentType.Json,
                Body = attributes
            };

            // Sent once through ExecuteAsync, without the retry policy the other server calls use.
            await _httpClientFabric.Client().ExecuteAsync<string>(request, cancellationToken);
        }

        public async Task UpdateConfigAsync<TConfig>(TConfig config, CancellationToken cancellationToken = default) where TConfig : class
        {
            try
            {
                // The server receives a one-element array that pairs this component's key with the
                // config object.
                var keyValuePairs = new List<UpdateConfig<TConfig>>
                {
                    new UpdateConfig<TConfig>
                    {
                        Key = _configuration.ComponentKey,
                        Data = config
                    }
                };

                var request = new Request
                {
                    Path =
                        $"{_configuration.Server}/api/v1/terminals/{_configuration.DeviceGuid}/configs",
                    Method = HttpMethod.Put,
                    Headers = _defaultHeaders,
                    Body = keyValuePairs,
                    ContentType = ContentType.Json
                };

                var response =
                    await _httpClientFabric.Client().ExecuteWithRetryAsync<string>(request, _policyOptions, cancellationToken);

                response.EnsureSuccessStatusCode();
            }
            catch (Exception ex)
            {
                _logger?.Error(ex, "[{Client}] {ExceptionMessage}", nameof(TerminalClient), ex.Message);
                // Rethrown after logging, so callers still see the failure.
                throw;
            }
        }

        public async Task TryUpdateTaskAsync(Guid taskId, TerminalTaskStatus terminalTaskStatus,
            CancellationToken cancellationToken = default)
        {
            // new object() serializes to "{}", so the result part is an empty JSON object, and the
            // null path means no file is attached.
            await TryUpdateTaskAsync<object>(taskId, terminalTaskStatus, new object(), null, cancellationToken);
        }

        public async Task TryUpdateTaskAsync<TResult>(Guid taskId, TerminalTaskStatus terminalTaskStatus, TResult result, string filePath = null,  CancellationToken cancellationToken = default) where TResult : class
        {
            try
            {
                var multipartContent = new MultipartFormDataContent
                {
                    {new StringContent(terminalTaskStatus.ToString()), "status"},
                    {new StringContent(JsonConvert.SerializeObject(result)), "result"}
                };

                // Whitespace-only paths count as absent; FileInfo.Name drops the directories, so a
                // path ending in \out\report.zip is sent with the file name report.zip.
                if (!string.IsNullOrWhiteSpace(filePath))
                {
                    _fileSystemService.GetFileStream(filePath, out var outputStream);
                    var fileInfo = new System.IO.FileInfo(filePath);
                    multipartContent.Add(new StreamContent(outputStream), "result_file", fileInfo.Name);
                }

                var request = new Request
                {
                    Path = $"{_configuration.Server}/api/v1/tasks/{taskId}",
                    Method = HttpMethod.Put,
                    Headers = _defaultHeaders,
                    ContentType = ContentType.MultipartFormData,
                    Body = multipartContent
                };

                var response =
                    await _httpClientFabric.Client().ExecuteWithRetryAsync<string>(request, _policyOptions, cancellationToken);

                response.EnsureSuccessStatusCode();
            }
            catch (Exception ex)
            {
                // Swallowed after logging, so the caller gets no signal that the status update
                // failed.
                _logger?.Error(ex, "[{Client}] {ExceptionMessage}", nameof(TerminalClient), ex.Message);
            }
        }


        public async Task<(double, double)> GetCoordinatesAsync()
        {
            try
            {
                const string ipApiUrl = "http://ip-api.com/json/";

                var request = new Request
                {
                    Path = ipApiUrl,
                    Method = HttpMethod.Get,
                    ContentType = ContentType.NoBody
                };

                // No cancellation token is passed, so this call and its retries run until they
                // succeed or fail.
                var response =
                    await _httpClientFabric.Client().ExecuteWithRetryAsync<LocationResponse>(request, _policyOptions);

                response.EnsureSuccessStatusCode();

                // The seed is the whole seconds of ExecuteTime, so equal execution times give
                // equal offsets; if ExecuteTime is null, Value throws and the method returns the
                // NaN pair.
                var random = new Random((int)response.ExecuteTime.Value.TotalSeconds);

                // Each coordinate moves by (NextDouble - 0.5) / 10000, which stays within ±0.00005
                // degrees; for example, a NextDouble of 0.8 adds 0.00003.
                response.Body.Lat += (random.NextDouble() - 0.5) / 10000;
                response.Body.Lon += (random.NextDouble() - 0.5) / 10000;

                return (response.Body.Lat, response.Body.Lon);
            }
            catch (Exception ex)
            {
                _logger?.Error(ex, "[{Client}] {ExceptionMessage}", nameof(TerminalClient), ex.Message);
                // NaN marks failure; callers must test with double.IsNaN, since NaN never equals
                // itself.
                return (double.NaN, double.NaN);
            }
        }

        //Private

        private async Task<ConnectDTO> ConnectAsync(Guid deviceGuid, string componentKey,
            List<KeyValuePair<string, string>> attributes, CancellationToken cancellationToken = default)
        {
            try
            {
                var connectBody = new ConnectBody
                {
                    Attributes = attributes
                };

                var request = new Request
                {
                    Path =
                        $"{_configuration.Server}/api/v1/terminals/{deviceGuid}/components/{componentKey}/connect",
                    Method = HttpMethod.Put,
                    Headers = _defaultHeaders,
                    ContentType = ContentType.Json,
                    Body = connectBody
                };

                var response = await _httpClientFabric.Client()
                    .ExecuteWithRetryAsync<ConnectDTO>(request, _policyOptions, cancellationToken);

                response.EnsureSuccessStatusCode();

                // The deserialized ConnectDTO is the caller's only result from connecting.
                return response.Body;
            }
            catch (Exception ex)
            {
                _logger?.Error(ex, "[{Client}] {ExceptionMessage}", nameof(TerminalClient), ex.Message);
                // Rethrown after logging, so a failed connect reaches the caller.
                throw;
            }
        }
    }
}

/*
 * Connects a terminal component to its server, then dispatches the server's RabbitMQ messages to
 * handlers the caller registers. ConnectAsync sends attributes and receives RabbitMQ settings;
 * ConnectWithMqAsync consumes the queue those settings name. Task messages reach the single
 * handler registered for the task's method name, and configuration messages reach every
 * configuration handler. The module registers this class as a single instance, so all resolvers
 * share these handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using RabbitMQ.Client;
using RabbitMQ.Client.Events;
using Serilog;
using TerminalService.Sdk.Enums;
using TerminalService.Sdk.Extensions;
using TerminalService.Sdk.Interfaces;
using TerminalService.Sdk.Models.Terminals;
using TerminalService.Sdk.RabbitMQ;

namespace TerminalService.Sdk.Services
{
    public class TerminalService : ITerminalService
    {
        private readonly ILogger _logger;
        private readonly ITerminalServiceConfiguration _configuration;
        private readonly ITerminalClient _terminalClient;
        private readonly IDeviceService _deviceService;
        private readonly RabbitMqFabric _rabbitMqFabric;
        /// <summary>
        /// Registering the same method name again replaces the earlier handler.
        /// </summary>
        private readonly Dictionary<string, Action<JToken>> _taskHandlers = new Dictionary<string, Action<JToken>>();
        /// <summary>
        /// Each configuration message runs every handler, in the order they were registered.
        /// </summary>
        private readonly List<Action<JToken>> _configHandlers = new List<Action<JToken>>();

        public TerminalService(
            ILogger logger,
            ITerminalServiceConfiguration configuration,
            ITerminalClient terminalClient,
            IDeviceService deviceService,
            RabbitMqFabric rabbitMqFabric)
        {
            _logger = logger;
            _configuration = configuration;
            _terminalClient = terminalClient;
            _deviceService = deviceService;
            _rabbitMqFabric = rabbitMqFabric;
        }

        public async Task UpdateAttributesAsync(List<KeyValuePair<string, string>> request,
            CancellationToken cancellationToken = default)
        {
            await _terminalClient.UpdateAttributesAsync(request, cancellationToken);
        }

        public async Task TaskCompleteAsync<TResult>(Guid taskId, TerminalTaskStatus terminalTaskStatus, TResult result,
            string filePath = null, CancellationToken cancellationToken = default) where TResult : class
        {
            await _terminalClient.TryUpdateTaskAsync(taskId, terminalTaskStatus, result, filePath, cancellationToken);
        }

        public async Task<ConnectDTO> ConnectAsync(CancellationToken cancellationToken = default)
        {
            // Device data comes first when UseDefaultAttributes is set. Configured attributes are
            // then added through TryAdd, each value turned into a string, with null staying null.
            var attributes = _configuration.UseDefaultAttributes
                ? _deviceService.GetAllDeviceInformation().ToKeyValuePairs()
                : new List<KeyValuePair<string, string>>();

            foreach (var attribute in _configuration.Attributes)
            {
                attributes.TryAdd(attribute.Key, attribute.Value?.ToString());
            }

            return await _terminalClient.ConnectAsync(attributes, cancellationToken);
        }

        public async Task ConnectWithMqAsync(CancellationToken cancellationToken = default)
        {
            var connect = await ConnectAsync(cancellationToken);

            var bus = _rabbitMqFabric.Create(connect);

            // autoAck true acknowledges messages on delivery, so a message that no handler takes,
            // or whose handler throws, is not redelivered. Handlers added later still apply,
            // because the lookup happens per message.
            var consumer = new EventingBasicConsumer(bus.Client);
            consumer.Received += OnMessageReceived;
            bus.Client.BasicConsume(connect.ClientName, true, consumer);
        }

        public void SubscribeUpdateConfiguration<TConfig>(Action<TConfig> update) where TConfig : class
        {
            _configHandlers.Add(data => update(data.ToObject<TConfig>()));
        }

        public void SubscribeUpdateConfiguration<TConfig>(Func<TConfig> getConfiguration, Action<TConfig> update)
            where TConfig : class
        {
            // getConfiguration runs per message, so received values are applied onto the
            // configuration current at that moment.
            _configHandlers.Add(data => update(getConfiguration().ApplyDiffValue(data.ToObject<TConfig>())));
        }

        public void SubscribeUpdateConfigurationValue<TConfig>(Func<TConfig> getConfiguration,
            Action<TConfig> newConfigurationCallback) where TConfig : class
        {
            // The data is read as name/value pairs rather than as a TConfig before it is applied.
            _configHandlers.Add(data => newConfigurationCallback(
                getConfiguration().ApplyDiffValue(data.ToObject<Dictionary<string, object>>().ToList())));
        }

        public async Task UpdateConfigAsync<TConfig>(TConfig config, CancellationToken cancellationToken = default)
            where TConfig : class
        {
            await _terminalClient.UpdateConfigAsync(config, cancellationToken);
        }

        public void SubscribeTaskCreated<TPayload>(string methodName, Action<TerminalTask<TPayload>> handler)
            where TPayload : class
        {
            // The whole data token is converted, so id, method and payload all come from that one
            // object.
            _taskHandlers[methodName] = data => handler(data.ToObject<TerminalTask<TPayload>>());
        }

        private void OnMessageReceived(object sender, BasicDeliverEventArgs eventArgs)
        {
            try
            {
                // Expected shape: {"method": ..., "data": {...}}. For a task, the data's own
                // "method" selects the handler; for example "echo" runs the handler registered for
                // "echo". A method that matches neither case is ignored.
                var message = JObject.Parse(Encoding.UTF8.GetString(eventArgs.Body.ToArray()));
                var method = (string)message["method"];
                var data = message["data"];

                if (method == MqMessageMethod.CreateTask.GetValue())
                {
                    if (_taskHandlers.TryGetValue((string)data["method"], out var handler))
                    {
                        handler(data);
                    }
                }
                else if (method == MqMessageMethod.UpdateConfig.GetValue())
                {
                    // A handler that throws stops the remaining handlers for this message.
                    _configHandlers.ForEach(handler => handler(data));
                }
            }
            catch (Exception ex)
            {
                // Malformed JSON, a missing data field and exceptions from synchronous handlers
                // are only logged here, so the consumer keeps receiving.
                _logger?.Error(ex, "[{Client}] {ExceptionMessage}", nameof(TerminalService), ex.Message);
            }
        }
    }
}

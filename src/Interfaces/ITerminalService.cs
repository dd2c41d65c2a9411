using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TerminalService.Sdk.Enums;
using TerminalService.Sdk.Models.Terminals;

namespace TerminalService.Sdk.Interfaces
{
    /// <summary>
    /// Higher-level terminal contract. It covers connecting with or without the message queue,
    /// updating attributes and configs, and completing tasks. It also subscribes callbacks to
    /// configuration updates and to created tasks.
    /// </summary>
    public interface ITerminalService
    {
        Task UpdateAttributesAsync(List<KeyValuePair<string, string>> request,
            CancellationToken cancellationToken = default);
        
        /// <summary>
        /// Its parameters mirror ITerminalClient.TryUpdateTaskAsync, including the optional result
        /// file path.
        /// </summary>
        Task TaskCompleteAsync<TResult>(Guid taskId, TerminalTaskStatus terminalTaskStatus, TResult result,string filePath = null, CancellationToken cancellationToken = default) where TResult : class;

        Task<ConnectDTO> ConnectAsync(CancellationToken cancellationToken = default);
        Task ConnectWithMqAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// The overloads differ in whether a getter for the current configuration is supplied
        /// alongside the update callback.
        /// </summary>
        void SubscribeUpdateConfiguration<TConfig>(Action<TConfig> update) where TConfig : class;

        void SubscribeUpdateConfiguration<TConfig>(Func<TConfig> getConfiguration, Action<TConfig> update)
            where TConfig : class;

        void SubscribeUpdateConfigurationValue<TConfig>(Func<TConfig> getConfiguration, Action<TConfig> newConfigurationCallback)
            where TConfig : class;
        Task UpdateConfigAsync<TConfig>(TConfig config, CancellationToken cancellationToken = default)
            where TConfig : class;
        /// <summary>
        /// The handler receives tasks whose payload is typed as TPayload.
        /// </summary>
        void SubscribeTaskCreated<TPayload>(string methodName, Action<TerminalTask<TPayload>> handler) where TPayload : class;
    }
}

/*
 * HTTP client contract for a terminal device, implemented by TerminalClient. It connects a
 * component, pushes attributes and configs, reports task status with optional files, and
 * approximates location.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TerminalService.Sdk.Enums;
using TerminalService.Sdk.Models.Terminals;

namespace TerminalService.Sdk.Interfaces
{
    public interface ITerminalClient
    {
        Task<ConnectDTO> ConnectAsync(List<KeyValuePair<string, string>> attributes,
            CancellationToken cancellationToken = default);

        Task UpdateAttributesAsync(List<KeyValuePair<string, string>> attributes,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// In TerminalClient, a non-blank filePath is attached as a file part, and failures are
        /// logged rather than thrown.
        /// </summary>
        Task TryUpdateTaskAsync<TResult>(Guid taskId, TerminalTaskStatus terminalTaskStatus, TResult result, string filePath = null,
            CancellationToken cancellationToken = default) where TResult : class;

        Task TryUpdateTaskAsync(Guid taskId, TerminalTaskStatus terminalTaskStatus,
            CancellationToken cancellationToken = default);

        Task UpdateConfigAsync<TConfig>(TConfig config, CancellationToken cancellationToken = default) where TConfig : class;
        /// <summary>
        /// Returns (latitude, longitude); TerminalClient returns NaN for both on failure.
        /// </summary>
        Task<(double, double)> GetCoordinatesAsync();
    }
}

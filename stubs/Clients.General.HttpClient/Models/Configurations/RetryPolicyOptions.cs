// Replacement for the maker's HTTP client package, which no registry serves.
using System;

namespace Clients.General.HttpClient.Models.Configurations
{
    public class RetryPolicyOptions
    {
        public TimeSpan Interval { get; set; }
        public int CountRetry { get; set; }
    }
}

using System.Collections.Generic;

namespace TerminalService.Sdk.Extensions
{
    public static class KeyValuePairExtension
    {
        /// <summary>
        /// Appends a pair only when both key and value are non-null, so optional values can be
        /// added without checks; duplicate keys are kept.
        /// </summary>
        public static void TryAdd<TKey, TValue>(this List<KeyValuePair<TKey, TValue>> keyValuePair,
            TKey key,
            TValue value)
        {
            if (key == null)
            {
                return;
            }

            if (value == null)
            {
                return;
            }

            keyValuePair.Add(new KeyValuePair<TKey, TValue>(key, value));
        }
    }
}

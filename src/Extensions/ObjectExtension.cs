/*
 * Copies values onto configuration objects by reflection and flattens device data into Win32
 * attribute keys. The ApplyDiffValue overloads match properties by case-insensitive name and
 * convert values with Convert.ChangeType. Their failures are logged at information level, and the
 * config is returned as it stood. ToDictionary and ToKeyValuePairs walk each BaseDeviceData
 * property of a DeviceInformation and build keys such as "Win32.Processor.Name".
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TerminalService.Sdk.Models.Devices;

namespace TerminalService.Sdk.Extensions
{
    public static class ObjectExtension
    {
        /// <summary>
        /// {0} is the device class key and {1} the property key, so Processor.Caption becomes
        /// "Win32.Processor.Caption".
        /// </summary>
        private static readonly string AttrKeyTemplate = "Win32.{0}.{1}";

        /// <summary>
        /// Copies each changed, non-null value of newConfig onto the same-named property of config,
        /// modifying config in place; nulls never overwrite.
        /// </summary>
        public static TConf ApplyDiffValue<TConf>(this TConf config, Object newConfig)
        {
            PropertyInfo[] propertyInfos;

            try
            {
                propertyInfos = config?.GetType().GetProperties();
                // A null newConfig throws here and is caught, so config comes back unchanged.
                var configPropertyInfos = newConfig.GetType().GetProperties();

                foreach (var propertyInfoNew in configPropertyInfos)
                {
                    // Name and declared type must both match, so an int? Timeout does not pair
                    // with an int timeout.
                    var propertyInfoConf = propertyInfos?.FirstOrDefault(prop => prop.PropertyType == propertyInfoNew.PropertyType && prop.Name.ToLower().Equals(propertyInfoNew.Name.ToLower()));

                    if (propertyInfoConf == null)
                        continue;

                    // Nullable is unwrapped because Convert.ChangeType cannot target Nullable<T>.
                    var type = Nullable.GetUnderlyingType(propertyInfoNew.PropertyType) ?? propertyInfoNew.PropertyType;
                    var configValue = propertyInfoConf?.GetValue(config);
                    var newValue = propertyInfoNew.GetValue(newConfig);

                    // Equals compares boxed values; for reference types without value equality,
                    // any different instance counts as changed.
                    if (!Equals(configValue, newValue) && newValue != null)
                        propertyInfoConf?.SetValue(config, Convert.ChangeType(newValue, type));
                }

                return config;
            }
            catch (Exception ex)
            {
                Log.Information(ex, "[{Method}] is failed: {ExMessage}", nameof(ApplyDiffValue), ex.Message);
                return config;
            }
        }

        public static TConf ApplyDiffValue<TConf>(this TConf config, List<KeyValuePair<string, object>> newValues)
        {
            try
            {
                // Pairs apply in order, so a later pair with the same key wins; each pair's errors
                // are caught inside the private overload, so one bad value does not stop the rest.
                foreach (var item in newValues)
                {
                    config.ApplyDiffValue(item);
                }

                return config;
            }

            catch
            {
                // Reached when the list itself is null.
                return config;
            }
        }

        private static TConf ApplyDiffValue<TConf>(this TConf config, KeyValuePair<string, object> newValue)
        {
            try
            {
                // The key matches the Win32Value string when present, otherwise the property name,
                // ignoring case; "timeout" sets Timeout.
                var configProperty = config?.GetType().GetProperties().FirstOrDefault(entity => entity.GetAttrValueOrName().ToLower().Equals(newValue.Key.ToLower()));

                if (configProperty != null)
                {
                    var type = Nullable.GetUnderlyingType(configProperty.PropertyType) ?? configProperty.PropertyType;

                    // ChangeType parses strings, so "30" becomes 30 for an int property, while
                    // "abc" throws FormatException, which is logged.
                    configProperty.SetValue(config, Convert.ChangeType(newValue.Value, type));
                }

                return config;
            }
            catch (Exception ex)
            {
                Log.Information(ex, "[{Method}] is failed: {ExMessage}", nameof(ApplyDiffValue), ex.Message);
                return config;
            }
        }

        /// <summary>
        /// Merges the attributes of each device class; Add throws if two properties hold the same
        /// device class, because their keys collide.
        /// </summary>
        public static Dictionary<string, string> ToDictionary(this DeviceInformation obj)
        {
            var attrs = new Dictionary<string, string>();

            obj.GetType().GetProperties().ToList().ForEach(property =>
            {
                var objValue = property.GetValue(obj);

                if (objValue == null) return;
                // Properties that are not BaseDeviceData, such as plain strings, are skipped.
                if (objValue is not BaseDeviceData baseValue) return;

                foreach (var value in ToDictionary(baseValue))
                {
                    attrs.Add(value.Key, value.Value);
                }
            });


            return attrs;
        }

        /// <summary>
        /// Same walk as ToDictionary, but into a list, which keeps duplicate keys instead of
        /// throwing.
        /// </summary>
        public static List<KeyValuePair<string, string>> ToKeyValuePairs(this DeviceInformation obj)
        {
            var attrs = new List<KeyValuePair<string, string>>();

            obj.GetType().GetProperties().ToList().ForEach(property =>
            {
                var objValue = property.GetValue(obj);

                if (objValue == null) return;
                if (objValue is not BaseDeviceData baseValue) return;

                foreach (var value in ToDictionary(baseValue))
                {
                    attrs.Add(value);
                }
            });


            return attrs;
        }

        public static Dictionary<string, string> ToDictionary(this BaseDeviceData data)
        {
            var attrs = new Dictionary<string, string>();

            if (data == null) return attrs;
            // The runtime type is used, so a subclass's own Win32Value name and all of its
            // properties apply.
            var type = data.GetType();

            type.GetProperties().ToList().ForEach(property =>
            {
                var value = property.GetValue(data);
                // Null properties are omitted, so a Processor with only Name set yields the single
                // entry "Win32.Processor.Name".
                if (value == null) return;

                // The indexer overwrites, so a repeated key keeps the last value.
                attrs[string.Format(AttrKeyTemplate, type.GetAttrValueOrName(), property.GetAttrValueOrName())] =
                    value.ToString();
            });

            return attrs;
        }
    }
}

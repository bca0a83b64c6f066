/*
 * Formatting helpers that turn arrays and arbitrary objects into compact strings for log values.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Obrovio;

public static class XLoggerExtensions
{
    public static string ToStringLogger(this object[] source)
    {
        if (source == null)
        {
            return null;
        }
        // Joins element strings with commas, null elements becoming empty, e.g. {1, "a"} gives
        // 1,a; an empty array gives an empty string.
        return source.Aggregate(string.Empty, (string a, object b) => a = a + (b?.ToString()) + ",").TrimEnd(',');
    }

    public static string ToString(object obj)
    {
        // Lists readable public properties as Name=value, skipping indexers, nulls, values equal
        // to the property's default and empty strings; byte arrays show only their length, e.g.
        // {Id=3,Data=16}; null is returned when nothing is listed.
        string text = obj.GetType().GetProperties().Aggregate(string.Empty, delegate (string agg, PropertyInfo propertyInfo)
        {
            if (propertyInfo.GetIndexParameters().Length > 0)
            {
                return agg;
            }
            object value = propertyInfo.GetValue(obj, BindingFlags.Instance, null, null, null);
            if (value == null)
            {
                return agg;
            }
            object defaultValueForProperty = GetDefaultValueForProperty(propertyInfo);
            if (value.Equals(defaultValueForProperty))
            {
                return agg;
            }
            if (value is byte[])
            {
                byte[] array = value as byte[];
                return agg + $"{propertyInfo.Name}={array.Length}," ?? "";
            }
            string text2 = value.ToString();
            return string.IsNullOrEmpty(text2) ? agg : (agg + propertyInfo.Name + "=" + text2 + ",");
        }).TrimEnd(',');
        return string.IsNullOrWhiteSpace(text) ? null : ("{" + text + "}");
    }

    public static object GetDefaultValueForProperty(PropertyInfo property)
    {
        // A DefaultValueAttribute wins; otherwise value types compare against their zero value,
        // e.g. 0 for int, and reference types against null.
        Attribute customAttribute = property.GetCustomAttribute(typeof(DefaultValueAttribute));
        if (customAttribute != null)
        {
            return (customAttribute as DefaultValueAttribute).Value;
        }
        Type propertyType = property.PropertyType;
        if (propertyType.IsValueType)
        {
            return Activator.CreateInstance(propertyType);
        }
        return null;
    }
}

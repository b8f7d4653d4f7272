// Stand-in for the AWS SDK: DynamoDB object persistence (DynamoDBContext and its mapping attributes), on the same tables
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Amazon.DynamoDBv2.DataModel;
using Amazon.DynamoDBv2.Model;
using Amazon.Runtime.Internal;
using Amazon.Runtime.Internal.Transform;
using UnityEngine;

namespace Amazon.DynamoDBv2.DataModel
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DynamoDBTableAttribute : Attribute
    {
        internal readonly string TableName;
        public DynamoDBTableAttribute(string tableName) { TableName = tableName; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class DynamoDBPropertyAttribute : Attribute
    {
        internal readonly string AttributeName;
        public DynamoDBPropertyAttribute() { }
        public DynamoDBPropertyAttribute(string attributeName) { AttributeName = attributeName; }
    }

    public class DynamoDBHashKeyAttribute : DynamoDBPropertyAttribute { }

    public class DynamoDBRangeKeyAttribute : DynamoDBPropertyAttribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class DynamoDBIgnoreAttribute : Attribute { }

    public class DynamoDBContext
    {
        /// <summary>
        /// The client is ignored and every call goes to Tables, unlike the SDK's context, which
        /// sends its requests through that client.
        /// </summary>
        public DynamoDBContext(AmazonDynamoDBClient client) { }

        public void LoadAsync<T>(object hashKey, AmazonDynamoDBCallback<T> callback) { Load(callback, hashKey); }

        public void LoadAsync<T>(object hashKey, object rangeKey, AmazonDynamoDBCallback<T> callback) { Load(callback, hashKey, rangeKey); }

        public void SaveAsync<T>(T value, AmazonDynamoDBCallback callback) { Call(callback, () => Tables.Put(ObjectMarshaller.Table(typeof(T)), ObjectMarshaller.ToItem(value))); }

        public void DeleteAsync<T>(T value, AmazonDynamoDBCallback callback) { Call(callback, () => Tables.Delete(ObjectMarshaller.Table(typeof(T)), ObjectMarshaller.ToItem(value))); }

        // No item with that key: Result stays null.
        static void Load<T>(AmazonDynamoDBCallback<T> callback, params object[] keyValues)
        {
            Engine.Post(() =>
            {
                var result = new AmazonDynamoDBResult<T>();
                result.Exception = ServiceCall.Run(() =>
                {
                    // Each key value is sent as a string (S), whatever the key property's type,
                    // where the SDK maps a numeric key to N.
                    var key = ObjectMarshaller.KeyNames(typeof(T)).Zip(keyValues, (n, v) => new KeyValuePair<string, AttributeValue>(n, new AttributeValue { S = Convert.ToString(v, CultureInfo.InvariantCulture) }))
                        .ToDictionary(p => p.Key, p => p.Value);
                    var item = Tables.Get(ObjectMarshaller.Table(typeof(T)), key);
                    if (item != null) result.Result = ObjectMarshaller.FromItem<T>(item);
                });
                if (callback != null) callback(result);
            });
        }

        static void Call(AmazonDynamoDBCallback callback, Action work)
        {
            Engine.Post(() =>
            {
                var result = new AmazonDynamoDBResult { Exception = ServiceCall.Run(work) };
                if (callback != null) callback(result);
            });
        }
    }
}

namespace Amazon.Runtime.Internal.Transform
{
    // Public read/write properties not marked [DynamoDBIgnore]: string as S, List<string> as a string set (SS, never empty).
    internal static class ObjectMarshaller
    {
        public static string Table(Type t)
        {
            var a = t.GetCustomAttribute<DynamoDBTableAttribute>();
            return a != null ? a.TableName : t.Name;
        }

        static IEnumerable<KeyValuePair<PropertyInfo, string>> Properties(Type t)
        {
            foreach (PropertyInfo p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!p.CanRead || !p.CanWrite || p.IsDefined(typeof(DynamoDBIgnoreAttribute))) continue;
                var a = p.GetCustomAttribute<DynamoDBPropertyAttribute>();
                yield return new KeyValuePair<PropertyInfo, string>(p, a != null && a.AttributeName != null ? a.AttributeName : p.Name);
            }
        }

        public static IEnumerable<string> KeyNames(Type t)
        {
            return new[] { typeof(DynamoDBHashKeyAttribute), typeof(DynamoDBRangeKeyAttribute) }
                .SelectMany(k => Properties(t).Where(p => p.Key.IsDefined(k)).Select(p => p.Value));
        }

        public static Dictionary<string, AttributeValue> ToItem(object value)
        {
            var item = new Dictionary<string, AttributeValue>();
            foreach (var p in Properties(value.GetType()))
            {
                object v = p.Key.GetValue(value);
                var list = v as List<string>;
                if (v is string) item[p.Value] = new AttributeValue { S = (string)v };
                else if (list != null) { if (list.Count > 0) item[p.Value] = new AttributeValue { SS = list.Distinct().ToList() }; }
                else if (v != null) throw new NotSupportedException("Type " + p.Key.PropertyType + " of " + p.Key.Name + " is not supported");
            }
            return item;
        }

        public static T FromItem<T>(Dictionary<string, AttributeValue> item)
        {
            T value = Activator.CreateInstance<T>();
            foreach (var p in Properties(typeof(T)))
            {
                AttributeValue a;
                if (item.TryGetValue(p.Value, out a)) p.Key.SetValue(value, p.Key.PropertyType == typeof(string) ? (object)a.S : new List<string>(a.SS ?? new List<string>()));
            }
            return value;
        }
    }
}

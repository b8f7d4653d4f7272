// Stand-in for the AWS SDK: DynamoDB (client, Scan/Query, tables); the game server's tables are JSON files in the servers' folder
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Amazon.DynamoDBv2.Model;
using Amazon.DynamoDBv2.Util;
using Amazon.Runtime;
using Amazon.Runtime.Internal;
using Amazon.Util;
using UnityEngine;

namespace Amazon.DynamoDBv2
{
    public delegate void AmazonDynamoDBCallback<T>(AmazonDynamoDBResult<T> result);
    public delegate void AmazonDynamoDBCallback(AmazonDynamoDBResult result);

    public class AmazonDynamoDBResult<T>
    {
        public T Result { get; set; }
        public Exception Exception { get; internal set; }
    }

    public class AmazonDynamoDBResult
    {
        public Exception Exception { get; internal set; }
    }

    public class AmazonDynamoDBClient
    {
        public AmazonDynamoDBClient(AWSCredentials credentials, RegionEndpoint region) { }

        public void ScanAsync(ScanRequest request, AmazonServiceCallback<ScanRequest, ScanResponse> callback)
        {
            Call(callback, () =>
            {
                IEnumerable<Dictionary<string, AttributeValue>> items = Tables.Items(request.TableName);
                // Only Count is filled in this stub; the SDK's ScanResponse also carries the
                // matched Items and a paging key, and ProjectionExpression is never read here.
                return new ScanResponse { Count = items.Count(i => Expressions.Matches(i, request.FilterExpression, request.ExpressionAttributeValues)) };
            });
        }

        public void QueryAsync(QueryRequest request, AmazonServiceCallback<QueryRequest, QueryResponse> callback)
        {
            Call(callback, () =>
            {
                string[] keys = Tables.Keys(request.TableName);
                // Failures here are plain Exception objects whose message starts with the
                // service's error name, where the SDK raises typed exceptions such as
                // ResourceNotFoundException.
                if (request.KeyConditions == null || !request.KeyConditions.ContainsKey(keys[0]))
                    throw new Exception("ValidationException: Query condition missed key schema element: " + keys[0]);
                // The stub accepts NE in a key condition and throws on BEGINS_WITH and BETWEEN,
                // the reverse of DynamoDB's key rules, and it compares only string (S) values.
                var items = Tables.Items(request.TableName).Where(i => request.KeyConditions.All(c => Expressions.Holds(i, c.Key, c.Value.ComparisonOperator, c.Value.AttributeValueList[0])));
                if (keys.Length > 1) items = items.OrderBy(i => i[keys[1]].S, StringComparer.Ordinal);
                if (request.Limit > 0) items = items.Take(request.Limit);
                return new QueryResponse { Items = items.ToList() };
            });
        }

        static void Call<TRequest, TResponse>(AmazonServiceCallback<TRequest, TResponse> callback, Func<TResponse> work)
        {
            Engine.Post(() =>
            {
                var result = new AmazonServiceResult<TRequest, TResponse>();
                result.Exception = ServiceCall.Run(() => result.Response = work());
                if (callback != null) callback(result);
            });
        }
    }

    // The tables made on the game's AWS account (name: hash key, range key), one JSON file each.
    internal static class Tables
    {
        static readonly Dictionary<string, string[]> keys = new Dictionary<string, string[]>
        {
            { "UserData", new[] { "UserID", "UserName" } },
            { "FriendInvites", new[] { "UserName" } },
            { "TeamData", new[] { "TeamID" } },
            { "TeamInvites", new[] { "UserName" } },
            { "MessageData", new[] { "MessagePrefix", "MessageID" } },
        };

        public static string[] Keys(string table)
        {
            string[] k;
            if (table == null || !keys.TryGetValue(table, out k)) throw new Exception("ResourceNotFoundException: Requested resource not found: Table: " + table + " not found");
            return k;
        }

        static string File(string table) { return JsonFiles.Server("dynamodb", table + ".json"); }

        public static List<Dictionary<string, AttributeValue>> Items(string table)
        {
            Keys(table);
            return JsonFiles.Load<List<Dictionary<string, AttributeValue>>>(File(table));
        }

        static string[] KeyOf(string table, Dictionary<string, AttributeValue> item)
        {
            string[] k = Keys(table);
            foreach (string n in k)
            {
                AttributeValue v;
                if (!item.TryGetValue(n, out v) || string.IsNullOrEmpty(v.S)) throw new Exception("ValidationException: One or more parameter values were invalid: missing or empty key " + n);
            }
            return k;
        }

        static bool SameKey(string[] k, Dictionary<string, AttributeValue> a, Dictionary<string, AttributeValue> b) { return k.All(n => a[n].S == b[n].S); }

        public static Dictionary<string, AttributeValue> Get(string table, Dictionary<string, AttributeValue> key)
        {
            string[] k = KeyOf(table, key);
            return Items(table).FirstOrDefault(i => SameKey(k, i, key));
        }

        public static void Put(string table, Dictionary<string, AttributeValue> item) { Write(table, item, item); }

        public static void Delete(string table, Dictionary<string, AttributeValue> key) { Write(table, key, null); }

        static void Write(string table, Dictionary<string, AttributeValue> key, Dictionary<string, AttributeValue> item)
        {
            string[] k = KeyOf(table, key);
            var items = Items(table);
            int i = items.FindIndex(x => SameKey(k, x, key));
            if (item == null) { if (i >= 0) items.RemoveAt(i); }
            else if (i >= 0) items[i] = item;
            else items.Add(item);
            JsonFiles.Save(File(table), items);
        }
    }
}

namespace Amazon.DynamoDBv2.Util
{
    internal static class Expressions
    {
        static readonly Dictionary<string, string> operators = new Dictionary<string, string> { { "=", "EQ" }, { "<>", "NE" }, { "<", "LT" }, { "<=", "LE" }, { ">", "GT" }, { ">=", "GE" } };

        // Comparisons of an attribute with a :value, joined by AND ("UserName = :val").
        public static bool Matches(Dictionary<string, AttributeValue> item, string expression, Dictionary<string, AttributeValue> values)
        {
            if (string.IsNullOrEmpty(expression)) return true;
            foreach (string part in Regex.Split(expression.Trim(), @"\s+AND\s+", RegexOptions.IgnoreCase))
            {
                Match m = Regex.Match(part, @"^\s*([\w.]+)\s*(<>|<=|>=|=|<|>)\s*(:\w+)\s*$");
                AttributeValue v;
                if (!m.Success) throw new Exception("ValidationException: Invalid FilterExpression: " + part);
                if (values == null || !values.TryGetValue(m.Groups[3].Value, out v)) throw new Exception("ValidationException: An expression attribute value used in expression is not defined: " + m.Groups[3].Value);
                if (!Holds(item, m.Groups[1].Value, operators[m.Groups[2].Value], v)) return false;
            }
            return true;
        }

        public static bool Holds(Dictionary<string, AttributeValue> item, string name, string op, AttributeValue value)
        {
            AttributeValue a;
            if (!item.TryGetValue(name, out a)) return false;
            int? c = a.S != null && value.S != null ? string.CompareOrdinal(a.S, value.S) : (int?)null;
            switch (op)
            {
                case "EQ": return c == 0;
                case "NE": return c != 0;
                case "LT": return c < 0;
                case "LE": return c <= 0;
                case "GT": return c > 0;
                case "GE": return c >= 0;
                default: throw new Exception("ValidationException: unsupported ComparisonOperator " + op);
            }
        }
    }
}

namespace Amazon.DynamoDBv2.Model
{
    public class AttributeValue
    {
        public string S { get; set; }
        public List<string> SS { get; set; }
    }

    public class Condition
    {
        public string ComparisonOperator { get; set; }
        public List<AttributeValue> AttributeValueList { get; set; }
    }

    public class ScanRequest
    {
        public string TableName { get; set; }
        public Dictionary<string, AttributeValue> ExpressionAttributeValues { get; set; }
        public string FilterExpression { get; set; }
        public string ProjectionExpression { get; set; }
    }

    public class ScanResponse
    {
        public int Count { get; internal set; }
    }

    public class QueryRequest
    {
        public string TableName { get; set; }
        public string ReturnConsumedCapacity { get; set; }
        public Dictionary<string, Condition> KeyConditions { get; set; }
        public int Limit { get; set; }
    }

    public class QueryResponse
    {
        public List<Dictionary<string, AttributeValue>> Items { get; internal set; }
    }
}

namespace Amazon.DynamoDBv2.DocumentModel
{
    public class Table
    {
        Table() { }

        public static void LoadTableAsync(AmazonDynamoDBClient client, string tableName, AmazonDynamoDBCallback<Table> callback)
        {
            Engine.Post(() =>
            {
                var result = new AmazonDynamoDBResult<Table>();
                // The stub only checks that the table name is one it knows and loads no
                // description of the table.
                result.Exception = ServiceCall.Run(() => { Tables.Keys(tableName); result.Result = new Table(); });
                if (callback != null) callback(result);
            });
        }
    }

    // Only named by the app (FeedSearchInfo.SearchItem).
    public class Search
    {
        Search() { }
    }
}

/*
 * Converts a data point, with its timestamps, type name, origin id and list of values, to and from
 * a string-keyed dictionary shaped like JSON. Each entry in Values is converted by Value's own
 * pair of methods. ToJSONComponent writes every field except the modified and computation times,
 * which it writes only when positive. FromJSONComponent sets only fields whose keys are present
 * but always rebuilds Values.
 */
using System;
using System.Collections.Generic;

namespace GoogleFit {

  public class Point {

    private static readonly string START_KEY = "startTimeNanos";
    private static readonly string END_KEY = "endTimeNanos";
    private static readonly string MOD_KEY = "modifiedTimeMillis";
    private static readonly string RAW_KEY = "rawTimestampNanos";
    private static readonly string COMP_KEY = "computationTimeMillis";
    private static readonly string TYPE_KEY = "dataTypeName";
    private static readonly string ORIGIN_KEY = "originDataSourceId";
    private static readonly string VALUE_KEY = "value";


    public long StartTimeNanos;
    public long EndTimeNanos;
    public long ModifiedTimeMillis;
    public long RawTimestampNanos;
    public long ComputationTimeMillis;

    public string DataTypeName;
    public string OriginDataSourceId;

    public List<Value> Values;

    public Point() {
      Values = new List<Value>();
    }

    /// <summary>
    /// Values is created inside FromJSONComponent, so this constructor needs no list of its own.
    /// </summary>
    public Point(Dictionary<string, object> dict) {
      FromJSONComponent(dict);
    }

    /// <summary>
    /// Converts current object to JSON-deserializable Dictionary.
    /// </summary>
    /// <returns>The JSON Component.</returns>
    public Dictionary<string, object> ToJSONComponent() {
      Dictionary<string, object> dict = new Dictionary<string, object>();

      dict.Add(START_KEY, StartTimeNanos);
      dict.Add(END_KEY, EndTimeNanos);

      // Zero or negative times are left out, so reading them back leaves the field at its default
      // of 0 on a new point.
      if (ModifiedTimeMillis > 0) {
        dict.Add(MOD_KEY, ModifiedTimeMillis);
      }

      dict.Add(RAW_KEY, RawTimestampNanos);

      if (ComputationTimeMillis > 0) {
        dict.Add(COMP_KEY, ComputationTimeMillis);
      }

      dict.Add(TYPE_KEY, DataTypeName);
      dict.Add(ORIGIN_KEY, OriginDataSourceId);

      // The nested value dictionaries are gathered as List<object>, the same type
      // FromJSONComponent expects under this key.
      List<object> values = new List<object>();
      for (int i = 0; i < Values.Count; i++) {
        values.Add(Values[i].ToJSONComponent());
      }
      dict.Add(VALUE_KEY, values);

      return dict;
    }

    public void FromJSONComponent(Dictionary<string, object> dict) {

      // An absent key keeps the field's current value, which matters when this is called again on
      // an existing point.
      if (dict.ContainsKey(START_KEY)) {
        StartTimeNanos = Convert.ToInt64(dict[START_KEY]);
      }
      if (dict.ContainsKey(END_KEY)) {
        EndTimeNanos = Convert.ToInt64(dict[END_KEY]);
      }
      if (dict.ContainsKey(MOD_KEY)) {
        ModifiedTimeMillis = Convert.ToInt64(dict[MOD_KEY]);
      }
      if (dict.ContainsKey(RAW_KEY)) {
        RawTimestampNanos = Convert.ToInt64(dict[RAW_KEY]);
      }
      if (dict.ContainsKey(COMP_KEY)) {
        ComputationTimeMillis = Convert.ToInt64(dict[COMP_KEY]);
      }
      if (dict.ContainsKey(TYPE_KEY)) {
        // The cast accepts null but throws if the stored value is not a string.
        DataTypeName = (string)dict[TYPE_KEY];
      }
      if (dict.ContainsKey(ORIGIN_KEY)) {
        OriginDataSourceId = (string)dict[ORIGIN_KEY];
      }

      // Values is replaced even when the key is absent, so earlier values are dropped and the list
      // ends up empty.
      Values = new List<Value>();
      if (dict.ContainsKey(VALUE_KEY)) {
        List<object> values = dict[VALUE_KEY] as List<object>;
        for (int i = 0; i < values.Count; i++) {
          Values.Add(new Value(values[i] as Dictionary<string, object>));
        }
      }

    }

    /// <summary>
    /// Both constructors set Values, so this count is safe to read on either.
    /// </summary>
    public bool HasValues() {
      return Values.Count > 0;
    }


  }
}

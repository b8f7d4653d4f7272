/*
 * Holds one optional integer and one optional double for a point. Each is written to the
 * dictionary only when set and read back only when its key is present.
 */
using System;
using System.Collections.Generic;

namespace GoogleFit {
  public class Value {
    private static readonly string INT_KEY = "intVal";
    private static readonly string FP_KEY = "fpVal";

    public int? IntVal;
    public double? FpVal;

    public Value() { }

    public Value(Dictionary<string, object> dict) {
      FromJSONComponent(dict);
    }

    public Dictionary<string, object> ToJSONComponent() {
      Dictionary<string, object> dict = new Dictionary<string, object>();

      // Unset values are left out, so the dictionary can have zero, one or two keys.
      if (IntVal != null) {
        dict.Add(INT_KEY, IntVal);
      }
      if (FpVal != null) {
        dict.Add(FP_KEY, FpVal);
      }

      return dict;
    }

    public void FromJSONComponent(Dictionary<string, object> dict) {

      if (dict.ContainsKey(INT_KEY)) {
        // Convert.ToInt32 throws OverflowException if the stored number is beyond the int range.
        IntVal = Convert.ToInt32(dict[INT_KEY]);
      }
      if (dict.ContainsKey(FP_KEY)) {
        FpVal = Convert.ToDouble(dict[FP_KEY]);
      }
    }
  }
}

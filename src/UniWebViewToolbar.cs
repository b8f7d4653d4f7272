using UnityEngine;
using System;

/// <summary>
/// Address the orientation when the device being held.
/// </summary>
public enum UniWebViewOrientation {
	Portrait = 0,
	LandScape = 1
}

/// <summary>
/// Insets of a web view from the edges of the screen.
/// </summary>
[Serializable]
public class UniWebViewEdgeInsets {
    /// <summary>
    /// Top y position.
    /// </summary>
    public int top;

    /// <summary>
    /// Left x position.
    /// </summary>
    public int left;

    /// <summary>
    /// Bottom height, this means the view will take (top, left, screen.height - height, screen.width - width).
    /// </summary>
    public int bottom;

    /// <summary>
    /// Right width. This means the view will take (top, left, screen.height - height, screen.width - width).
    /// </summary>
    public int right;

    /// <summary>
    /// Initialize a new UniWebViewEdgeInsets instance.
    /// </summary>
    /// <param name="aTop">Top y position.</param>
    /// <param name="aLeft">Left x position.</param>
    /// <param name="aBottom">Bottom height from bottom. Use this to define the height of the view.</param>
    /// <param name="aRight">Right width from right. Use this to define the width of the view.</param>
    public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight) {
        top = aTop;
        left = aLeft;
        bottom = aBottom;
        right = aRight;
    }

    /// <summary>
    /// Calculate the hash code of this instance.
    /// </summary>
    /// <returns>The hash code.</returns>
    public override int GetHashCode() {
        // A sum of the fields, so (1,2,3,4) and (4,3,2,1) share the hash 10. Equal insets always
        // share a hash.
        return (top + left + bottom + right).GetHashCode();
    }

    /// <summary>
    /// Check whether another object is equal to this instance.
    /// </summary>
    /// <param name="obj">Target object to compare.</param>
    /// <returns>If the value is the same, <c>true</c>. Else, <c>false</c>.</returns>
    public override bool Equals(object obj) {
        // Requires the exact same type, so a subclass instance never compares equal.
        if (obj == null || GetType() != obj.GetType()) {
            return false;
        }
        UniWebViewEdgeInsets o = (UniWebViewEdgeInsets)obj;
        return top == o.top && left == o.left && bottom == o.bottom && right == o.right;
    }

    /// <summary>
    /// Check whether two targets are the same.
    /// </summary>
    /// <param name="inset1">The first target to compare.</param>
    /// <param name="inset2">The second target to compare.</param>
    /// <returns>Returns <c>true</c> if they have the same values, else <c>false</c>.</returns>
    public static bool operator == (UniWebViewEdgeInsets inset1, UniWebViewEdgeInsets inset2) {
        // Calls Equals on the left operand, so a null left side throws NullReferenceException. A
        // null right side gives false.
        return inset1.Equals(inset2);
    }

    /// <summary>
    /// Check whether two targets are the same.
    /// </summary>
    /// <param name="inset1">The first target to compare.</param>
    /// <param name="inset2">The second target to compare.</param>
    /// <returns>Returns <c>true</c> if they have different values, else <c>false</c>.</returns>
    public static bool operator != (UniWebViewEdgeInsets inset1, UniWebViewEdgeInsets inset2) {
        // Has the same null behaviour as ==.
        return !inset1.Equals(inset2);
    }
}

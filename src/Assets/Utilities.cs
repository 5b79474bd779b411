/*
 * DecimalChop truncates numeric text without rounding. "3.14159" becomes "3.14", and zero places
 * drops the point and the fraction.
 */
using UnityEngine;

public class Utils : MonoBehaviour {
    
    public static string DecimalChop (string str, int decimalPlaces) {
        if (decimalPlaces != 0) {
            // The string is only cut when it has enough digits after the point. For example, "3.1"
            // with 2 places needs length 4, so it is returned unchanged.
            if (str.IndexOf(".") != -1 && (str.Length >= str.IndexOf(".") + decimalPlaces + 1)) {
                str = str.Substring(0, str.IndexOf(".") + decimalPlaces + 1);
            }
        } else {
            if (str.IndexOf(".") != -1) {
                str = str.Substring(0, str.IndexOf("."));
            }
        }
        return str;
    }
    
    public static string DecimalChop (string str) {
        return DecimalChop(str, 2);
    }
    
    /// <summary>
    /// The text comes from float.ToString, so the result depends on the default format and culture.
    /// </summary>
    public static string DecimalChop (float f) {
        return DecimalChop(f.ToString(), 2);
    }

}

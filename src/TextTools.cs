/*
 * Extension helpers that wrap text in rich-text tags for bold and color, and turn a count of
 * seconds into an hours:minutes:seconds stamp.
 */
using UnityEngine;
using UnityEngine.UI;

public static class TextTools {

    public static string Bold(this string text) {
        return "<b>" + text + "</b>";
    }

    public static string ApplyColor(this string text, Color color) {
        // ToHtmlStringRGB gives six hex digits with no alpha, so the color's transparency is
        // dropped.
        return "<color=#" + ColorUtility.ToHtmlStringRGB(color) + ">" + text + "</color>";
    }

    public static string FloatToTime(float time) {
        string result = string.Empty;

        //Time stamp
        System.TimeSpan t = System.TimeSpan.FromSeconds(time);
        string seconds = t.Seconds.ToString();
        if (t.Seconds < 10) {
            seconds = "0" + seconds;
        }

        string minutes = t.Minutes.ToString();
        if (t.Minutes < 10) {
            minutes = "0" + minutes;
        }

        string hours = t.Hours.ToString();
        if (t.Hours < 10) {
            hours = "0" + hours;
        }

        // Each part is zero-padded to two digits, so 3725 seconds gives 01:02:05.
        result = string.Format("{0}:{1}:{2}", hours, minutes, seconds);

        return result;
    }
}

using UnityEngine;
using System;

/// <summary>
/// This is a class to help get emoticon strings depending on context
/// </summary>
public static class EmoticonHelper {

    private static BetterList<string> emoticons = new BetterList<string>();

    /// <summary>
    /// Bands run -2 to 2 after halving: below -0.5 very unhappy, below 0 unhappy, within 0.01 of 0
    /// neutral, up to 0.5 happy, up to 1 very happy, above 1 both happy markers.
    /// </summary>
    public static string GetEmoticonForWeightedPostScore(float weightedScore) {
        //This weighted score is calclated by summing the two characters' social attributes
        //and their personality similarity. The sum is then divided by 3.
        //Thus the range is -2 to 2 (though most are either -1, 0 or 1)

        if (weightedScore < -0.5f) {
            //-2 to -0.5
            return VeryUnhappyEmoticon();
        }
        else if (weightedScore < 0f) {
            //-0.5 to -0.01
            return UnhappyEmoticon();
        }
        else if (MathToolbox.Approx(weightedScore, 0f, 0.01f)) {
            //0
            return NeutralEmoticon();
        }
        else if (weightedScore <= 0.5f) {
            //0.01 to 0.5
            return HappyEmoticon();
        }
        else if (weightedScore > 0.5f && weightedScore <= 1f) {
            //0.5 to 1
            return VeryHappyEmoticon();
        }
        else if (weightedScore > 1f) {
            //1 to 2
            return HappyAndVeryEmoticon();
        }
        else {
            return string.Empty;
        }
    }

    public static string HappyAndVeryEmoticon() {
        return "@:)@:]";
    }

    public static string VeryHappyEmoticon() {
        return "@:)";
    }

    public static string HappyEmoticon() {
        return "@:]";
    }

    public static string NeutralEmoticon() {
        return "@:|";
    }

    public static string UnhappyEmoticon() {
        return "@:[";
    }

    public static string VeryUnhappyEmoticon() {
        return "@:(";
    }

    /// <summary>
    /// Every marker is three characters starting with "@:", so each hit takes a fixed
    /// three-character slice. The loop stops after 100 searches, and the returned array comes from
    /// a shared list, so this is not meant for concurrent calls.
    /// </summary>
    public static string[] GetEmoticonsFromString(string text) {
        emoticons.Clear();
        int i = 0;
        for (int count = 0; i >= 0 && count < 100; count++) {
            i = text.IndexOf("@:", i, StringComparison.InvariantCultureIgnoreCase);
            if (i >= 0) {
                // A "@:" in the last two characters of the text is not a full marker and is skipped.
                if (i + 3 <= text.Length) {
                    emoticons.Add(text.Substring(i, 3));
                }
                i++;
            }
        }

        return emoticons.ToArray();
    }

    /// <summary>
    /// All five markers start with "@:", so one Contains check skips the Replace calls when no
    /// marker is present.
    /// </summary>
    public static string ReplaceSymbolsWithSprites(string text) {
        if (text.Contains("@:")) {
            text = text.Replace("@:(", "<sprite name=\"angry_2\">");
            text = text.Replace("@:[", "<sprite name=\"angry_1\">");
            text = text.Replace("@:|", "<sprite name=\"neutral\">");
            text = text.Replace("@:]", "<sprite name=\"happy_1\">");
            text = text.Replace("@:)", "<sprite name=\"happy_2\">");
        }
        return text;
    }
}

using System.Collections.Generic;

/// <summary>
/// Translates text keys (English table).
/// </summary>
public static class LocalizationExtensions
{
    private static readonly Dictionary<string, string> english = new Dictionary<string, string>
    {
        { "sharing", "I scored XXXXXX points! Can you beat me?" },
        { "share", "Share" },
        { "newHighScore", "NEW HIGH SCORE" },
        { "highScore", "HIGH SCORE" },
        { "restoreTitle", "Restore purchases" },
        { "restoreMessageOK", "Your purchases have been restored." },
        { "restoreMessageNotOk", "Purchases could not be restored. Please try again later." }
    };

    /// <summary>
    /// Gets the text for the key, or the key itself when it is unknown.
    /// </summary>
    public static string Translate(this string key)
    {
        string text;
        return english.TryGetValue(key, out text) ? text : key;
    }
}

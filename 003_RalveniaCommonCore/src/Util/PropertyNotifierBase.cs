namespace Ralvenia.Common.Core.Util;

using System;
using Core.Language;
using Core.Logging;

/// <summary>
/// Base class for any property notifier.
/// </summary>
/// <seealso cref="NotifierBase" />
public abstract class PropertyNotifierBase : NotifierBase {
    private readonly ILanguageService languageService;
    private readonly ILogSource logSource;

    public event Action<Exception> ErrorDetected;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="languageService">The language service.</param>
    /// <param name="logService">The log service.</param>
    public PropertyNotifierBase(ILanguageService languageService, ILogService logService) {
        this.languageService = languageService;
        // All subclasses share one log source name, so their entries are not told apart by source.
        logSource = logService.GetLogSource("PropertyNotifierBase");
    }

    /// <summary>
    /// Translate the specified language key into a string.
    /// </summary>
    /// <param name="languageKey">The language key.</param>
    /// <returns>Language specific text or an error message.</returns>
    protected string Translate(string languageKey) {
        return languageService.GetLanguageText(languageKey);
    }

    /// <summary>
    /// Translate the specified enumeration value into a string.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <returns>
    /// Language specific text or an error message.
    /// </returns>
    protected string TranslateEnumeration<T>(T value) where T : Enum {
        return languageService.GetLanguageText(value);
    }

    /// <summary>
    /// Convert to the specified language enumeration value from a String.
    /// Throws an exception if name is not a valid language key for enumeration value.
    /// </summary>
    /// <param name="name">The language text to return the enumeration value for. If this is not
    /// a valid language key nothing is returned.</param>
    /// <returns>Enumeration value or default(T) if name is null.</returns>
    protected T TranslateFromEnumeration<T>(string name) where T : Enum {
        // Per the documented contract, an invalid key throws and a null name gives default(T).
        return languageService.GetEnumFromString<T>(name);
    }

    /// <summary>
    /// Log the specified exception.
    /// </summary>
    /// <param name="ex">The exception.</param>
    protected void LogException(Exception ex) {
        // Logs with an empty message, so the exception itself carries all the detail.
        logSource.Log(ex, "");
    }

    /// <summary>
    /// Called when an error has been detected.
    /// </summary>
    /// <param name="ex">The exception detected.</param>
    protected void OnErrorDetected(Exception ex) {
        // The error is logged before subscribers are notified, so it is recorded even if a handler
        // throws.
        LogException(ex);
        // Null-conditional invoke: with no subscribers the error is only logged.
        ErrorDetected?.Invoke(ex);
    }
}

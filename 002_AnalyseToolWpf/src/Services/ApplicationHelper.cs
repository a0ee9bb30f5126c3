using System;
using System.Reflection;

namespace AnalyseToolWpf.Services;

/// <summary>
/// Version and metadata getters read the executing assembly, meaning this helper's assembly.
/// </summary>
public static class ApplicationHelper
{
    /// <summary>
    /// Main window hide state invoke
    /// true => hide
    /// false => show
    /// </summary>
    public static event EventHandler<bool>? MainWindowHideStateInvoke;

    /// <summary>
    /// Sender is null; subscribers receive true to hide and false to show.
    /// </summary>
    public static void HideMainWindow()
    {
        MainWindowHideStateInvoke?.Invoke(sender: null, e: true);
    }

    public static void ShowMainWindow()
    {
        MainWindowHideStateInvoke?.Invoke(sender: null, e: false);
    }

    /// <summary>
    /// Return with application id
    /// </summary>
    public static string AppId
    {
        // Empty when no AssemblyMetadata attribute has the key "AppId".
        get => GetAssemblyMetadata("AppId");
    }
    /// <summary>
    /// Return with application release type
    /// </summary>
    public static string ReleaseType
    {
        // Upper-cased so comparisons do not depend on how the metadata was written.
        get => GetAssemblyMetadata("ReleaseType").ToUpper();
    }
    
    /// <summary>
    /// Returns the first attribute whose key matches exactly, case-sensitive, or an empty string
    /// when none does.
    /// </summary>
    public static string GetAssemblyMetadata(string key)
    {
        var metadataAttributes = Assembly.GetExecutingAssembly().GetCustomAttributes<AssemblyMetadataAttribute>();
        foreach (var attribute in metadataAttributes)
        {
            if (attribute.Key == key) return attribute.Value;
        }
        return string.Empty;
    }

    /// <summary>
    /// Return with application version
    /// </summary>
    public static string Version
    {
        get => Assembly.GetExecutingAssembly().GetName().Version!.ToString();
    }
    /// <summary>
    /// Return with application major version
    /// </summary>
    public static string MajorVersion
    {
        get => string.Format("{0}.{1}", Assembly.GetExecutingAssembly().GetName().Version!.Major,
                                       Assembly.GetExecutingAssembly().GetName().Version!.Minor);
    }
    /// <summary>
    /// Return with application build version
    /// </summary>
    public static string BuildVersion
    {
        get => string.Format("{0}.{1}", Assembly.GetExecutingAssembly().GetName().Version!.Build,
                                        Assembly.GetExecutingAssembly().GetName().Version!.Revision);
    }
    /// <summary>
    /// Return with application version
    /// </summary>
    public static string AppVersion
        => Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? "1.0.0.0";
}

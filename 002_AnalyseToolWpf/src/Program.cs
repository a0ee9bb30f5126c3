using System;
using AnalyseToolWpf.DebugTooling;

namespace AnalyseToolWpf;

public static class Program
{
    /// <summary>
    /// With -debugtool the debug console runs first (its "start", or -start, opens the UI; "exit"
    /// ends the program); otherwise the UI starts at once. Logging is applied once the
    /// Application exists, so its crash reporter also covers the UI thread.
    /// </summary>
    [STAThread]
    public static void Main(string[] args)
    {
        var app = new App();
        app.InitializeComponent();

        if (DebugToolHost.ShouldRun(args))
        {
            DebugOptions.DebugToolMode = true;
            DebugOptions.DebugToolInitialized = true;
            DebugToolHost.Run(args, () => app.Run());
        }
        else
        {
            LogBootstrap.Apply();
            app.Run();
        }
    }
}

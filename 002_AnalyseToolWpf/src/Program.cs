using System;

namespace AnalyseToolWpf;

public static class Program
{
    [STAThread]
    public static void Main(string[] args)
    {
        var app = new App();
        app.InitializeComponent();
        app.Run(new MainWindow());
    }
}

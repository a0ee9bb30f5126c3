using System.Windows;

namespace AnalyseToolWpf;

public partial class App : Application
{
}

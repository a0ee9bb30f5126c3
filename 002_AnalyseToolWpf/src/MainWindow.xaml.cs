using System.Windows;

namespace AnalyseToolWpf;

public partial class MainWindow : Window
{
    public MainWindow()
    {
        InitializeComponent();
    }
}

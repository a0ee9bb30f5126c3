using AnalyseToolWpf.Services;
using System.Windows;

namespace AnalyseToolWpf.Workers;

/// <summary>
/// Empty placeholder with no members.
/// </summary>
public class UpdateManager
{

}

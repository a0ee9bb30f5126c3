namespace AnalyseToolWpf.PopUps;

/// <summary>
/// Which caption buttons a popup's external window offers.
/// </summary>
public enum PopUpExternalWindowButtons
{
    All,
}

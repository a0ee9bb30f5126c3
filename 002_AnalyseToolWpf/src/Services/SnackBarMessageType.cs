/*
 * Snackbar message categories, with None as the zero default value.
 */
namespace AnalyseToolWpf.Services
{
    public enum SnackBarMessageType
    {
        None,
        Info,
        Success,
        Warning,
        Error
    }
}

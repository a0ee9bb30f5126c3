/*
 * Two popup enums with explicit values, so their numbers stay fixed even if members are reordered.
 */
namespace AnalyseToolWpf.Models
{
    public enum InternalPopUpType
    {
        InternalOnly = 0,
        ExternalOnly = 1,
        Both = 2
    }

    public enum InternalPopUpInitialType
    {
        Internal = 0,
        External = 1,
    }
}

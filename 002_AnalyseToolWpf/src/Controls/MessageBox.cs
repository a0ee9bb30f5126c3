/*
 * Declares the button combinations and message kinds for message boxes, from a single Ok up to
 * YesNoCancel.
 */
using MaterialDesignThemes.Wpf;
using System.Windows;

namespace AnalyseToolWpf.Controls
{
    public enum MsgBoxButtons
    {
        Ok,
        YesCancel,
        YesNo,
        OkCancel,
        YesNoCancel,
        NoCancel
    }
    public enum MsgBoxType
    {
        None,
        Info,
        Warning,
        Error,
        Question
    }
}

/*
 * Holds the pop-up overlay state that PopUpHelper writes: the current pop-up content and whether
 * the overlay takes mouse input. Each setter raises change notification even when the value is
 * unchanged.
 */
using AnalyseToolWpf.DataObjects;

namespace AnalyseToolWpf.Services
{
    public sealed class PopUpHostService : ViewModelBase
    {
        private object _content;
        public object Content
        {
            get => _content;
            set { _content = value; OnPropertyChanged(nameof(Content)); }
        }

        private bool _isHitTestVisible;
        public bool IsHitTestVisible
        {
            get => _isHitTestVisible;
            set { _isHitTestVisible = value; OnPropertyChanged(nameof(IsHitTestVisible)); }
        }
    }
}

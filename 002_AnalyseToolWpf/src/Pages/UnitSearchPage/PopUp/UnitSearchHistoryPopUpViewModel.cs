/*
 * Holds the list of past unit searches and the one the user picks. Setting SelectedUnit raises
 * PropertyChanged, and the handler added in the constructor turns that into OnUnitSelected.
 * Listeners subscribe to OnUnitSelected and get the chosen item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;


namespace AnalyseToolWpf.Pages.UnitSearchPage.PopUp
{
    public class UnitSearchHistoryPopUpViewModel : INotifyPropertyChanged
    {
        List<UnitSearchHistoryItem> _srcUnits = new List<UnitSearchHistoryItem>();
        /// <summary>
        /// A change is raised only when the list is replaced. Adding to or removing from the same
        /// list raises nothing.
        /// </summary>
        public List<UnitSearchHistoryItem> SrcUnits { get => _srcUnits; set { _srcUnits = value; OnPropertyChanged(); } }
        UnitSearchHistoryItem _selectedUnit;
        public UnitSearchHistoryItem SelectedUnit { get => _selectedUnit;
            set
            {
                // There is no equality check, so setting the same item again, or null, still
                // raises PropertyChanged and so OnUnitSelected.
                _selectedUnit = value;
                OnPropertyChanged();

            }
        }

        public event EventHandler<UnitSearchHistoryItem> OnUnitSelected;

        public UnitSearchHistoryPopUpViewModel()
        {
            // The view model listens to its own PropertyChanged. Because this handler is
            // subscribed in the constructor, it runs before any handler added later.
            PropertyChanged += (sender, args) =>
            {
                switch (args.PropertyName)
                {
                    case nameof(SelectedUnit):
                        {
                            OnUnitSelected?.Invoke(this, SelectedUnit);
                            return;
                        }
                }
            };
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// An equal value returns false and raises nothing. Otherwise the field is stored and the
        /// change is raised under the caller's name.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (System.Collections.Generic.EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}

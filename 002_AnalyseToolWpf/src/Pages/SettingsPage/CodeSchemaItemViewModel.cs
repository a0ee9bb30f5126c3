/*
 * Editable, change-notifying copy of a code schema for the settings UI. The constructor that takes
 * a CodeSchema copies its six values in, and ToCodeSchema builds a fresh CodeSchema from the
 * current values. Edits therefore stay in the view model until they are converted back. IsActive
 * is the view-side name for the schema's IsEnabled flag.
 */
using AnalyseToolWpf.DataObjects;
using AnalyseToolWpf.Services;

namespace AnalyseToolWpf.Pages.SettingsPage
{
    public class CodeSchemaItemViewModel : ViewModelBase
    {
        public string Name
        {
            get => _name;
            set
            {
                // This setter and the ones below raise PropertyChanged on every assignment, even
                // when the value is unchanged.
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public string Pattern
        {
            get => _pattern;
            set
            {
                _pattern = value;
                OnPropertyChanged(nameof(Pattern));
            }
        }

        public string ReturnGroup
        {
            get => _returnGroup;
            set
            {
                _returnGroup = value;
                OnPropertyChanged(nameof(ReturnGroup));
            }
        }

        public bool IgnoreCase
        {
            get => _ignoreCase;
            set
            {
                _ignoreCase = value;
                OnPropertyChanged(nameof(IgnoreCase));
            }
        }

        public bool IsActive
        {
            get => _isActive;
            set
            {
                _isActive = value;
                OnPropertyChanged(nameof(IsActive));
            }
        }

        public int Priority
        {
            get => _priority;
            set
            {
                _priority = value;
                OnPropertyChanged(nameof(Priority));
            }
        }

        #region Fields

        private string _name;
        private string _pattern;
        private string _returnGroup;
        private bool _ignoreCase;
        /// <summary>
        /// An item built with the parameterless constructor starts active; every other field starts
        /// as null, false or zero.
        /// </summary>
        private bool _isActive = true;
        private int _priority;

        #endregion

        #region Constructors

        public CodeSchemaItemViewModel()
        {
            
        }
        /// <summary>
        /// The schema must not be null. Each value is copied through its setter, so six change
        /// notifications fire during construction.
        /// </summary>
        public CodeSchemaItemViewModel(Services.CodeSchema schema)
        {
            Name = schema.Name;
            Pattern = schema.Pattern;
            ReturnGroup = schema.ReturnGroup;
            IgnoreCase = schema.IgnoreCase;
            IsActive = schema.IsEnabled;
            Priority = schema.Priority;
        }

        #endregion

        #region Methods

        public CodeSchema ToCodeSchema()
        {
            // Returns a new object on each call, so later edits to this view model do not reach a
            // schema that was already returned.
            return new CodeSchema
            {
                Name = Name,
                Pattern = Pattern,
                ReturnGroup = ReturnGroup,
                IgnoreCase = IgnoreCase,
                IsEnabled = IsActive,
                Priority = Priority
            };
        }

        #endregion
    }
}

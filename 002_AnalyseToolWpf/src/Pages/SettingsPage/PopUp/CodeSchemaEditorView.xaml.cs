/*
 * Popup editor for one code schema: the control sets its DataContext to a view model that holds
 * the item and a save callback. Test parses sample text against a snapshot of the item as
 * currently edited. Save passes the item to the callback, and Cancel closes the popup.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using AnalyseToolWpf.DataObjects;
using AnalyseToolWpf.Services;

namespace AnalyseToolWpf.Pages.SettingsPage.PopUp
{
    public partial class CodeSchemaEditor : UserControl
    {
        public CodeSchemaEditor(CodeSchemaItemViewModel schemaItem, Action<CodeSchemaItemViewModel> saveAction)
        {
            InitializeComponent();
            this.DataContext = new CodeSchemaEditorViewModel(schemaItem, saveAction);
        }
    }

    public class CodeSchemaEditorViewModel : ViewModelBase
    {
        #region Fields
        private CodeSchemaItemViewModel _schemaItem;
        private string _errorMessage;
        private CodeSchemaParseResult _result;
        #endregion

        #region Properties
        public CodeSchemaItemViewModel SchemaItem
        {
            get => _schemaItem;
            set { _schemaItem = value; OnPropertyChanged(nameof(SchemaItem)); }
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            set { _errorMessage = value; OnPropertyChanged(nameof(ErrorMessage)); }
        }

        public CodeSchemaParseResult Result
        {
            get => _result;
            set { _result = value; OnPropertyChanged(nameof(Result)); }
        }
        #endregion

        #region Commands
        public ICommand TestCommand { get; }
        public ICommand SaveCommand { get; }
        public ICommand CancelCommand { get; }
        #endregion

        #region Constructor
        public CodeSchemaEditorViewModel(CodeSchemaItemViewModel schemaItem, Action<CodeSchemaItemViewModel> saveAction)
        {
            // The item is kept by reference, so edits made through this view model change the
            // caller's object directly.
            SchemaItem = schemaItem;

            SaveCommand = new RelayCommand(_ => SaveItem(saveAction));
            CancelCommand = new RelayCommand(_ => CancelItem());
            TestCommand = new RelayCommand(testText =>
            {
                // A non-string parameter becomes null here. ToCodeSchema is called on each test,
                // so the parse uses the current, unsaved values in a one-item list.
                Result = CodeSchemaParser.Parse(testText as string, [SchemaItem.ToCodeSchema()]);
            });
        }

        private void SaveItem(Action<CodeSchemaItemViewModel> act)
        {
            // Only invokes the callback; the popup is not closed here.
            act.Invoke(SchemaItem);
        }

        private void CancelItem()
        {
            // Closing does not restore values already written to SchemaItem.
            PopUpHelper.ClosePopUp();
        }
        #endregion
    }
}

/*
 * Adapts delegates to ICommand: Execute calls the action, and CanExecute calls the optional
 * predicate, returning true when none was given. CanExecuteChanged fires only when
 * RaiseCanExecuteChanged is called.
 */
using System;
using System.Windows.Input;

namespace AnalyseToolWpf.Services
{
    public sealed class RelayCommand : ICommand
    {
        private readonly Action<object?> _execute;
        private readonly Func<object?, bool>? _canExecute;

        public RelayCommand(Action<object?> action, Func<object?, bool>? canExecute = null)
        {
            _execute = action;
            _canExecute = canExecute;
        }

        public bool CanExecute(object? parameter)
            => _canExecute?.Invoke(parameter) ?? true;

        public void Execute(object? parameter)
            => _execute(parameter);

        public event EventHandler? CanExecuteChanged;

        public void RaiseCanExecuteChanged()
            => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}

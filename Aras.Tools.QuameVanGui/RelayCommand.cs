/*
 * Two ICommand adapters that forward Execute to a stored delegate. The non-generic one can be
 * disabled through a predicate, while the generic one is always enabled and casts its parameter.
 * Both fire CanExecuteChanged only when a caller asks.
 */
using System;
using System.Windows.Input;

namespace Aras.Tools.QuameVanGui
{
    /// <summary>
    /// Command over a delegate. CanExecute is queried again only when RaiseCanExecuteChanged is
    /// called, never on the command manager's requery.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public RelayCommand(Action execute) : this(execute, null)
        {
        }

        public RelayCommand(Action execute, Func<bool> canExecute)
        {
            // A null action is rejected at construction, so Execute never meets a null delegate.
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            // Without a predicate the command is always enabled.
            return _canExecute == null || _canExecute();
        }

        public void Execute(object parameter)
        {
            _execute();
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Command over a delegate that takes the command parameter.
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;

        public RelayCommand(Action<T> execute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // A parameter that is null or not a T reaches the action as default(T); for
            // RelayCommand<string>, a boxed number arrives as null.
            _execute(parameter is T value ? value : default);
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}

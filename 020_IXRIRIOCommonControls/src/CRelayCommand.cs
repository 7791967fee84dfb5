/*
 * Wraps delegates as a WPF ICommand: CanExecute asks the optional predicate, or returns true when
 * there is none; Execute calls the stored action; change notification is delegated to
 * CommandManager.RequerySuggested.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;

namespace IXRIRIO.Common.Controls.Mvvm
{
    public class CRelayCommand : ICommand
    {
        readonly Predicate<object> m_canExecutePredicate;
        readonly Action<object>    m_executeAction;

        public CRelayCommand(Action<object> a_commandAction)
            : this(a_commandAction, null)
        {
        }

        /// <summary>
        /// Parameterless delegates are wrapped to ignore the command parameter; a null action stays
        /// null, so the main constructor still throws.
        /// </summary>
        public CRelayCommand(Action a_commandAction, Func<bool> a_canExecute)
            : this(a_commandAction == null ? null : new Action<object>(o => a_commandAction()), a_canExecute == null ? null : new Predicate<object>(o => a_canExecute()))
        {
        }

        public CRelayCommand(Action<object> a_commandAction, Predicate<object> a_canExecutePredicate)
        {
            if (a_commandAction == null)
            {
                throw new ArgumentNullException("The command action may not be null!");
            }

            m_executeAction     = a_commandAction;
            m_canExecutePredicate = a_canExecutePredicate;
        }

        [DebuggerStepThrough]
        public bool CanExecute(object a_param)
        {
            return m_canExecutePredicate == null ? true : m_canExecutePredicate(a_param);
        }

        public event EventHandler CanExecuteChanged
        {
            // Handlers join the static RequerySuggested event, so CanExecute is re-queried
            // whenever WPF's command manager suggests it.
            add    { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        [DebuggerStepThrough]
        public void Execute(object a_param)
        {
            m_executeAction(a_param);
        }
    }
}

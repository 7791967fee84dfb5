using System;
using System.Windows.Input;

namespace IXRIRIO.CommonWPFControls
{
    /// <summary>A command that calls a delegate with the command parameter; without a condition it can always execute.</summary>
    public class CDelegateCommand : ICommand
    {
        private readonly Action<object> m_execute;
        private readonly Func<object, bool> m_canExecute;

        public CDelegateCommand(Action<object> a_execute)
            : this(a_execute, null)
        {
        }

        public CDelegateCommand(Action<object> a_execute, Func<object, bool> a_canExecute)
        {
            m_execute = a_execute ?? throw new ArgumentNullException(nameof(a_execute));
            m_canExecute = a_canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object a_parameter)
        {
            return m_canExecute == null || m_canExecute(a_parameter);
        }

        public void Execute(object a_parameter)
        {
            m_execute(a_parameter);
        }
    }
}

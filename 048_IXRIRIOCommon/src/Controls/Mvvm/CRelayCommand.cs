/*
 * Wraps an action and an optional condition as a WPF ICommand. CanExecuteChanged hands its
 * subscriptions to CommandManager.RequerySuggested, so WPF re-asks CanExecute on its own requery
 * triggers and the command never raises the event itself.
 */
using System;
using System.Windows.Input;

namespace IXRIRIO.Common.Controls.Mvvm
{
	/// A command that calls an action; without a condition it can always execute.
	public class CRelayCommand : ICommand
	{
		private readonly Action m_execute;
		private readonly Func<bool> m_canExecute;

		public CRelayCommand( Action a_execute )
			: this( a_execute, null )
		{
		}

		public CRelayCommand( Action a_execute, Func<bool> a_canExecute )
		{
			m_execute = a_execute ?? throw new ArgumentNullException( nameof( a_execute ) );
			m_canExecute = a_canExecute;
		}

		public event EventHandler CanExecuteChanged
		{
			add { CommandManager.RequerySuggested += value; }
			remove { CommandManager.RequerySuggested -= value; }
		}

		public bool CanExecute( object a_parameter )
		{
			// Both CanExecute and Execute ignore the command parameter.
			return m_canExecute == null || m_canExecute();
		}

		public void Execute( object a_parameter )
		{
			m_execute();
		}
	}
}

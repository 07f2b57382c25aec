using System;
using System.Windows.Input;

namespace BraroLin.TeldeLin.OneEs.OneEsEquipmentDriver.UI
{
	/// <summary>
	/// An <see cref="ICommand"/> whose delegates can be attached for <see cref="Execute"/> and <see cref="CanExecute"/>.
	/// </summary>
	public class DelegateCommand : ICommand
	{
		/// <summary>
		/// Parameterless command: both CanExecute and Execute ignore the command parameter.
		/// </summary>
		private readonly Action _executeMethod;
		private readonly Func<bool> _canExecuteMethod;

		/// <summary>
		/// Initializes a new instance of <see cref="DelegateCommand"/>.
		/// </summary>
		/// <param name="executeMethod">Delegate to execute when Execute is called on the command.</param>
		/// <param name="canExecuteMethod">Delegate to execute when CanExecute is called on the command.</param>
		public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod = null)
		{
			if (executeMethod == null)
				throw new ArgumentNullException("executeMethod");
			_executeMethod = executeMethod;
			_canExecuteMethod = canExecuteMethod;
		}


		/// <summary>
		/// Determines if the command can be executed by executing the _canExecuteMethod delegate.
		/// </summary>
		/// <param name="parameter">Command parameter.</param>
		/// <returns>Returns true if the command can execute. By default returns true if the _canExecuteMethod delegate is null.</returns>
		public bool CanExecute(object parameter)
		{
			// With no predicate the command is always enabled.
			return _canExecuteMethod == null || _canExecuteMethod();
		}

		/// <summary>
		/// Occurs when changes occur that affect whether the command should execute.
		/// </summary>
		public event EventHandler CanExecuteChanged
		{
			// Handlers go straight to CommandManager.RequerySuggested, so WPF re-queries
			// CanExecute after input events and nothing here raises the event. RequerySuggested
			// holds handlers weakly, so a subscriber must keep its own reference to the handler.
			add { CommandManager.RequerySuggested += value; }
			remove { CommandManager.RequerySuggested -= value; }
		}

		/// <summary>
		/// Executes the command.
		/// </summary>
		public void Execute(object parameter)
		{
			if (_executeMethod != null) _executeMethod();
		}
	}
}

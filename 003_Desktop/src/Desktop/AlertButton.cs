using System;

namespace Desktop
{
	/// <summary>
	/// A button for Alerts.ShowChoiceAlert and the sheet choices: its title, and the value a click
	/// answers.
	/// </summary>
	public class AlertButton<T>
	{
		private readonly string title;
		private readonly T value;

		private AlertButton(string title, T value)
		{
			this.title = title;
			this.value = value;
		}

		public static AlertButton<T> Create(string title, T value)
		{
			return new AlertButton<T>(title, value);
		}

		public string GetTitle()
		{
			return title;
		}

		public T GetValue()
		{
			return value;
		}
	}

	/// <summary>
	/// A button for Alerts.ShowButtonsAlert: its title, and the action a click runs.
	/// </summary>
	public class ActionAlertButton
	{
		private readonly string title;
		private readonly Action action;

		public ActionAlertButton(string title, Action action)
		{
			this.title = title;
			this.action = action;
		}

		public string GetTitle()
		{
			return title;
		}

		public Action GetAction()
		{
			return action;
		}
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using CoreGraphics;
using Foundation;
using LiteHtmlSharp;

namespace Controls
{
	/// <summary>The base of a view that hosts an HTML page.</summary>
	public abstract class HtmlViewHostBase
	{
	}

	/// <summary>A native control laid over a form input of a page.</summary>
	public interface IHostedControl
	{
		NSControl View { get; }

		void GainedFocus (Action<IHostedControl> handler);

		void LostFocus (Action<IHostedControl> handler);
	}

	/// <summary>A hosted control that takes the page's text colour.</summary>
	public interface IStyledControl
	{
		void SetFontColor (WebColor color);
	}

	/// <summary>Places and sizes a hosted control as the page lays its input out.</summary>
	public static class HtmlElementLayout
	{
		public static void ApplyPosition (IHostedControl control, double x, double y)
		{
			var frame = control.View.Frame;
			control.View.Frame = new CGRect ((nfloat)x, (nfloat)y, frame.Width, frame.Height);
		}

		public static void ApplySize (IHostedControl control, double width, double height)
		{
			control.View.SetFrameSize (new CGSize ((nfloat)width, (nfloat)height));
		}

		public static void ApplyHeight (IHostedControl control, double height)
		{
			control.View.SetFrameSize (new CGSize (control.View.Frame.Width, (nfloat)height));
		}

		public static void ApplyEnabled (IHostedControl control, bool enabled)
		{
			control.View.Enabled = enabled;
		}

		public static void ApplyTooltip (IHostedControl control, string tooltip)
		{
			control.View.ToolTip = tooltip;
		}
	}

	/// <summary>Focus hooks shared by the hosted controls: the window makes them first responder.</summary>
	internal sealed class FocusHooks
	{
		public Action<IHostedControl> Gained;
		public Action<IHostedControl> Lost;

		public bool Gain (IHostedControl control)
		{
			Gained?.Invoke (control);
			return true;
		}

		public bool Lose (IHostedControl control)
		{
			Lost?.Invoke (control);
			return true;
		}
	}

	public class SingleLineTextField : NSTextField, IHostedControl
	{
		private readonly FocusHooks focus = new FocusHooks ();

		public NSControl View => this;
		public void GainedFocus (Action<IHostedControl> handler) => focus.Gained = handler;
		public void LostFocus (Action<IHostedControl> handler) => focus.Lost = handler;

		public override bool BecomeFirstResponder () => focus.Gain (this);

		public override bool ResignFirstResponder () => focus.Lose (this);

		/// <summary>The user's edit of the text ends.</summary>
		public void OnTextEdited (Action<SingleLineTextField> handler)
		{
			Activated += (sender, e) => handler (this);
		}
	}

	public class MultiLineTextField : NSTextField, IHostedControl
	{
		private readonly FocusHooks focus = new FocusHooks ();

		public MultiLineTextField (bool usesSingleLineMode)
		{
			UsesSingleLineMode = usesSingleLineMode;
		}

		public bool UsesSingleLineMode { get; }
		public NSControl View => this;
		public void GainedFocus (Action<IHostedControl> handler) => focus.Gained = handler;
		public void LostFocus (Action<IHostedControl> handler) => focus.Lost = handler;

		public override bool BecomeFirstResponder () => focus.Gain (this);

		public override bool ResignFirstResponder () => focus.Lose (this);

		public void OnTextEdited (Action<MultiLineTextField> handler)
		{
			Activated += (sender, e) => handler (this);
		}
	}

	/// <summary>A check box or radio button: a click turns it on (a check box also off).</summary>
	public abstract class CheckableButton : NSButton, IHostedControl, IStyledControl
	{
		private readonly FocusHooks focus = new FocusHooks ();
		private Action valueChanged;

		protected CheckableButton ()
		{
			Activated += (sender, e) => {
				Toggle ();
				valueChanged?.Invoke ();
			};
		}

		protected abstract void Toggle ();

		internal void NotifyValueChanged ()
		{
			valueChanged?.Invoke ();
		}

		public NSControl View => this;
		public WebColor FontColor { get; private set; }
		public void GainedFocus (Action<IHostedControl> handler) => focus.Gained = handler;
		public void LostFocus (Action<IHostedControl> handler) => focus.Lost = handler;
		public void SetFontColor (WebColor color) => FontColor = color;

		public void SetChecked (bool isChecked)
		{
			State = isChecked ? NSCellStateValue.On : NSCellStateValue.Off;
		}

		public bool IsChecked ()
		{
			return State == NSCellStateValue.On;
		}

		public void OnValueChanged<T> (Action<T> handler) where T : CheckableButton
		{
			valueChanged += () => handler ((T)this);
		}

		public override bool BecomeFirstResponder () => focus.Gain (this);

		public override bool ResignFirstResponder () => focus.Lose (this);
	}

	public class CheckBoxControl : CheckableButton
	{
		protected override void Toggle () => SetChecked (!IsChecked ());

		public void OnValueChanged (Action<CheckBoxControl> handler) => OnValueChanged<CheckBoxControl> (handler);
	}

	public class RadioButtonControl : CheckableButton
	{
		public RadioButtonControl (string groupName)
		{
			GroupName = groupName;
		}

		protected override void Toggle () => SetChecked (true);

		public string GroupName { get; }

		public void OnValueChanged (Action<RadioButtonControl> handler) => OnValueChanged<RadioButtonControl> (handler);
	}

	/// <summary>Radio buttons of one group name: checking one unchecks the others.</summary>
	public class RadioGroupRegistry
	{
		private readonly List<RadioButtonControl> radios = new List<RadioButtonControl> ();

		public void AddRadio (RadioButtonControl radio)
		{
			radios.Add (radio);
			radio.OnValueChanged (checkedRadio => {
				if (!checkedRadio.IsChecked ()) {
					return;
				}
				foreach (var other in radios.Where (r => r != checkedRadio && r.GroupName == checkedRadio.GroupName && r.IsChecked ()).ToArray ()) {
					other.SetChecked (false);
					other.NotifyValueChanged ();
				}
			});
		}
	}

	public class PushButtonControl : NSButton, IHostedControl
	{
		private readonly FocusHooks focus = new FocusHooks ();

		public NSControl View => this;
		public void GainedFocus (Action<IHostedControl> handler) => focus.Gained = handler;
		public void LostFocus (Action<IHostedControl> handler) => focus.Lost = handler;

		public void OnClick (Action<PushButtonControl> handler)
		{
			Activated += (sender, e) => handler (this);
		}

		public override bool BecomeFirstResponder () => focus.Gain (this);

		public override bool ResignFirstResponder () => focus.Lose (this);
	}

	/// <summary>A pop-up list of options, editable as a combo box where the page allows typing.</summary>
	public class PopupControl : NSControl, IHostedControl
	{
		private readonly FocusHooks focus = new FocusHooks ();
		private readonly List<(string Text, string Value)> options = new List<(string, string)> ();

		public NSControl View => this;
		public bool Editable { get; set; }
		public nint SelectedIndex { get; private set; } = -1;

		public event EventHandler SelectionChanged;

		/// <summary>The pop-up's action, sent when the user picks an option, reports the new choice.</summary>
		public PopupControl ()
		{
			Activated += (sender, e) => SelectionChanged?.Invoke (this, EventArgs.Empty);
		}

		public void GainedFocus (Action<IHostedControl> handler) => focus.Gained = handler;
		public void LostFocus (Action<IHostedControl> handler) => focus.Lost = handler;

		public void AddOption (string text, string value, bool selected)
		{
			options.Add ((text, value));
			if (selected) {
				SelectOption (options.Count - 1);
			}
		}

		/// <summary>Takes every option away, as NSPopUpButton.RemoveAllItems does.</summary>
		public void RemoveAllItems ()
		{
			options.Clear ();
			SelectedIndex = -1;
		}

		/// <summary>Shows the option at the index as chosen, as the page sets it; no change is reported.</summary>
		public void SelectOption (int index)
		{
			SelectedIndex = index >= 0 && index < options.Count ? index : -1;
			if (SelectedIndex >= 0) {
				StringValue = options [index].Text;
			}
		}

		public void OnTextEdited (Action<PopupControl> handler)
		{
			Activated += (sender, e) => handler (this);
		}

		public override bool BecomeFirstResponder () => focus.Gain (this);

		public override bool ResignFirstResponder () => focus.Lose (this);
	}

	public class SliderControl : NSSlider, IHostedControl
	{
		private readonly FocusHooks focus = new FocusHooks ();

		public NSControl View => this;
		public void GainedFocus (Action<IHostedControl> handler) => focus.Gained = handler;
		public void LostFocus (Action<IHostedControl> handler) => focus.Lost = handler;

		public void OnValueChanged (Action<SliderControl> handler)
		{
			Activated += (sender, e) => handler (this);
		}

		public override bool BecomeFirstResponder () => focus.Gain (this);

		public override bool ResignFirstResponder () => focus.Lose (this);
	}
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AngleSharp.Css.Dom;
using AngleSharp.Html.Dom;
using LiteHtmlSharp;

namespace Seldevel.ScriptedDOMPage
{
	public struct ControlElementPosition
	{
		public double X;
		public double Y;
	}

	public struct ControlElementSize
	{
		public double Width;
		public double Height;
	}

	public class SelectOptionItem
	{
		public string Text;
		public string Value;
		public bool Selected;
	}

	/// <summary>
	/// A form input of the page that a native control stands over: the page side of that pair.
	/// Its size comes from the input's inline style (width, height in pixels); zero where unset.
	/// </summary>
	public class ControlHtmlElement
	{
		public ControlHtmlElement (IHtmlElement htmlElement, Container container, int tagIdent)
		{
			HtmlElement = htmlElement;
			LiteHtmlContainer = container;
			LiteHtmlTagIdent = tagIdent;
			var style = htmlElement.GetStyle ();
			Size = new ControlElementSize { Width = Pixels (style.GetWidth ()), Height = Pixels (style.GetHeight ()) };
		}

		public IHtmlElement HtmlElement { get; }
		public Container LiteHtmlContainer { get; }
		public int LiteHtmlTagIdent { get; }
		public ControlElementPosition Position { get; private set; }
		public ControlElementSize Size { get; private set; }

		public bool IsDisabled {
			get {
				switch (HtmlElement) {
				case IHtmlInputElement input: return input.IsDisabled;
				case IHtmlTextAreaElement textArea: return textArea.IsDisabled;
				case IHtmlSelectElement select: return select.IsDisabled;
				case IHtmlButtonElement button: return button.IsDisabled;
				default: return false;
				}
			}
		}

		public event Action<ControlHtmlElement, ControlElementPosition> RenderedPositionChanged;
		public event Action<ControlHtmlElement, ControlElementSize> SizeChanged;
		public event Action<ControlHtmlElement> GainedFocus;
		public event Action<ControlHtmlElement> IsDisabledStateChanged;
		public event Action<ControlHtmlElement> RemovedFromDom;
		public event Action<ControlHtmlElement, IHtmlElement, string> AttributeChanged;

		static double Pixels (string length)
		{
			var digits = new string ((length ?? string.Empty).TakeWhile (c => char.IsDigit (c) || c == '.').ToArray ());
			return double.TryParse (digits, NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : 0d;
		}

		public void Focus ()
		{
			HtmlElement.DoFocus ();
			GainedFocus?.Invoke (this);
		}

		public void Blur ()
		{
			HtmlElement.DoBlur ();
		}

		/// <summary>Reports where the page lays the input out, and its size.</summary>
		internal void Layout (ControlElementPosition position, ControlElementSize size)
		{
			Position = position;
			Size = size;
			RenderedPositionChanged?.Invoke (this, position);
			SizeChanged?.Invoke (this, size);
		}

		internal void Remove ()
		{
			RemovedFromDom?.Invoke (this);
		}

		/// <summary>Sets an attribute of the input, as a page script does, and reports it.</summary>
		public void SetAttribute (string name, string value)
		{
			var wasDisabled = IsDisabled;
			HtmlElement.SetAttribute (name, value);
			AttributeChanged?.Invoke (this, HtmlElement, name);
			if (wasDisabled != IsDisabled) {
				IsDisabledStateChanged?.Invoke (this);
			}
		}

		protected static double Number (string text, double fallback)
		{
			return double.TryParse (text, NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : fallback;
		}
	}

	public class TextBoxControlHtmlElement : ControlHtmlElement
	{
		public TextBoxControlHtmlElement (IHtmlElement htmlElement, Container container, int tagIdent) : base (htmlElement, container, tagIdent)
		{
		}

		public event Action<TextBoxControlHtmlElement, string> TextChanged;
		public event Action<TextBoxControlHtmlElement, string> PlaceHolderChanged;

		public bool IsTextArea => HtmlElement is IHtmlTextAreaElement;
		public string InputType => (HtmlElement as IHtmlInputElement)?.Type;
		public string Placeholder => (HtmlElement as IHtmlInputElement)?.Placeholder ?? (HtmlElement as IHtmlTextAreaElement)?.Placeholder;

		public string Text {
			get { return (HtmlElement as IHtmlInputElement)?.Value ?? (HtmlElement as IHtmlTextAreaElement)?.Value; }
			set {
				if (value == Text) {
					return;
				}
				if (HtmlElement is IHtmlInputElement input) {
					input.Value = value;
				} else if (HtmlElement is IHtmlTextAreaElement textArea) {
					textArea.Value = value;
				}
				TextChanged?.Invoke (this, value);
			}
		}
	}

	public class CheckableControlHtmlElement : ControlHtmlElement
	{
		public CheckableControlHtmlElement (IHtmlElement htmlElement, Container container, int tagIdent) : base (htmlElement, container, tagIdent)
		{
		}

		public event Action<CheckableControlHtmlElement> IsCheckedStateChanged;

		public bool IsChecked {
			get { return ((IHtmlInputElement)HtmlElement).IsChecked; }
			set {
				if (value != IsChecked) {
					((IHtmlInputElement)HtmlElement).IsChecked = value;
					IsCheckedStateChanged?.Invoke (this);
				}
			}
		}
	}

	public class RadioControlHtmlElement : CheckableControlHtmlElement
	{
		public RadioControlHtmlElement (IHtmlElement htmlElement, Container container, int tagIdent) : base (htmlElement, container, tagIdent)
		{
		}

		public string GroupName => ((IHtmlInputElement)HtmlElement).Name;
	}

	public class ButtonControlHtmlElement : ControlHtmlElement
	{
		public ButtonControlHtmlElement (IHtmlElement htmlElement, Container container, int tagIdent) : base (htmlElement, container, tagIdent)
		{
		}

		public event Action<ButtonControlHtmlElement, string> ValueChanged;

		public string Value => (HtmlElement as IHtmlInputElement)?.Value ?? HtmlElement.TextContent;

		public void Click ()
		{
			HtmlElement.DoClick ();
		}
	}

	public class SelectControlHtmlElement : ControlHtmlElement
	{
		string text;

		public SelectControlHtmlElement (IHtmlElement htmlElement, Container container, int tagIdent) : base (htmlElement, container, tagIdent)
		{
		}

		IHtmlSelectElement Select => (IHtmlSelectElement)HtmlElement;

		public event Action<SelectControlHtmlElement> OptionsChanged;
		public event Action<SelectControlHtmlElement> SelectedIndexChanged;
		public event Action<SelectControlHtmlElement, string> TextChanged;

		public bool IsEditable => HtmlElement.IsContentEditable;
		public int OptionCount => Select.Length;

		public IEnumerable<SelectOptionItem> GetOptions ()
		{
			return Select.Options.Select (option => new SelectOptionItem { Text = option.Text, Value = option.Value, Selected = option.IsSelected }).ToArray ();
		}

		public int SelectedOptionIndex {
			get { return Select.SelectedIndex; }
			set {
				if (value != Select.SelectedIndex) {
					Select.Options.SelectedIndex = value;
					SelectedIndexChanged?.Invoke (this);
				}
			}
		}

		/// <summary>What the user typed into an editable list, else the chosen option's text.</summary>
		public string Text {
			get { return text ?? (Select.SelectedIndex >= 0 ? Select.Options [Select.SelectedIndex].Text : null); }
			set {
				if (value != Text) {
					text = value;
					TextChanged?.Invoke (this, value);
				}
			}
		}
	}

	public class RangeControlHtmlElement : ControlHtmlElement
	{
		public RangeControlHtmlElement (IHtmlElement htmlElement, Container container, int tagIdent) : base (htmlElement, container, tagIdent)
		{
		}

		IHtmlInputElement Input => (IHtmlInputElement)HtmlElement;

		public event Action<RangeControlHtmlElement, double> ValueChanged;
		public event Action<RangeControlHtmlElement, double> MinChanged;
		public event Action<RangeControlHtmlElement, double> MaxChanged;
		public event Action<RangeControlHtmlElement, double> StepChanged;

		public double Min => Number (Input.Minimum, 0d);
		public double Max => Number (Input.Maximum, 100d);
		public double Step => Number (Input.Step, 1d);

		public double Value {
			get { return Number (Input.Value, (Min + Max) / 2); }
			set {
				if (value != Value) {
					Input.Value = value.ToString (CultureInfo.InvariantCulture);
					ValueChanged?.Invoke (this, value);
				}
			}
		}
	}
}

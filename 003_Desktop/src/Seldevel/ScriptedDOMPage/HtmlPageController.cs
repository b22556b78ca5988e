using System;
using System.Collections.Generic;
using System.Linq;
using AngleSharp;
using AngleSharp.Dom;
using AngleSharp.Html;
using AngleSharp.Html.Dom;
using AngleSharp.Html.Parser;
using Common;
using Jint;
using Jint.Runtime.Interop;
using LiteHtmlSharp;
using Scripting;
using Sessions;

namespace Seldevel.ScriptedDOMPage
{
	/// <summary>
	/// Keeps the page's DOM: a page set here is parsed, handed to the renderer's container, and
	/// each form input in it becomes a ControlHtmlElement that the control-created handler lays a
	/// native control over (on the main thread). A new page or a refresh removes the old inputs.
	/// The page's scripts run against its DOM first.
	/// </summary>
	public class HtmlPageController
	{
		private readonly Container container;
		private readonly MainThreadInvoker mainThread;
		private readonly Type[] scriptTypes;
		private readonly IBrowsingContext context = BrowsingContext.New (Configuration.Default.WithCss ());
		private readonly List<ControlHtmlElement> elements = new List<ControlHtmlElement> ();
		private Action<ControlHtmlElement> controlCreated;
		private Action reset;
		private Action<string> testMagnetoConfig;
		private Action testSentinelConfig;
		private string html;

		public HtmlPageController (Container container, MainThreadInvoker mainThread, Type[] scriptTypes)
		{
			this.container = container;
			this.mainThread = mainThread;
			this.scriptTypes = scriptTypes;
		}

		public event Action ShowWindowRequested;
		public event Action ShowSettingsRequested;
		public event Action SentinelLinkRequested;

		public ResourceResolver Bridge { get; set; }
		public PageSession Session { get; set; }
		public Container Container => container;
		public IDocument Document { get; private set; }
		public IReadOnlyList<ControlHtmlElement> Elements => elements;

		public void SetControlCreatedHandler (Action<ControlHtmlElement> handler)
		{
			controlCreated = handler;
		}

		public void SetResetHandler (Action handler)
		{
			reset = handler;
		}

		public void SetTestMagnetoConfigHandler (Action<string> handler)
		{
			testMagnetoConfig = handler;
		}

		public void SetTestSentinelConfigHandler (Action handler)
		{
			testSentinelConfig = handler;
		}

		/// <summary>A new page starts from no active context.</summary>
		public void SetHtml (string html)
		{
			this.html = html;
			reset?.Invoke ();
			Refresh ();
		}

		public void Refresh ()
		{
			mainThread.Invoke (() => {
				foreach (var old in elements) {
					old.Remove ();
				}
				elements.Clear ();
				Document = new HtmlParser (new HtmlParserOptions (), context).ParseDocument (html ?? string.Empty);
				RunScripts ();
				Render ();
				var tagIdent = 0;
				foreach (var element in Document.All.OfType<IHtmlElement> ().ToArray ()) {
					var control = CreateControlElement (element, ++tagIdent);
					if (control != null) {
						elements.Add (control);
						controlCreated?.Invoke (control);
					}
				}
			});
		}

		private void Render ()
		{
			container.RenderHtml (Document.DocumentElement.OuterHtml);
		}

		/// <summary>
		/// Runs the page's scripts in one engine that holds the page's document, the script types
		/// given to this controller (by their names) and the host object. DOM members are named as
		/// a page writes them (getElementById).
		/// </summary>
		private void RunScripts ()
		{
			var engine = new Engine (options => options.SetTypeResolver (new TypeResolver { MemberNameComparer = StringComparer.OrdinalIgnoreCase }));
			engine.SetValue ("document", Document);
			engine.SetValue ("host", new ScriptHost (this));
			foreach (var type in scriptTypes) {
				engine.SetValue (type.Name, TypeReference.CreateTypeReference (engine, type));
			}
			foreach (var script in Document.Scripts) {
				engine.Execute (script.Text);
			}
		}

		/// <summary>What a page's script asks of the program, as <c>host.name()</c>.</summary>
		private sealed class ScriptHost
		{
			private readonly HtmlPageController controller;

			public ScriptHost (HtmlPageController controller)
			{
				this.controller = controller;
			}

			public void TestMagnetoConfig (string httpAddress) => controller.testMagnetoConfig?.Invoke (httpAddress);

			public void TestSentinelConfig () => controller.testSentinelConfig?.Invoke ();

			public void RequestSentinelLink () => controller.SentinelLinkRequested?.Invoke ();

			public void ShowSettings () => controller.ShowSettingsRequested?.Invoke ();

			/// <summary>Draws the page again after the script changed it.</summary>
			public void Render () => controller.Render ();
		}

		private ControlHtmlElement CreateControlElement (IHtmlElement element, int tagIdent)
		{
			switch (element) {
			case IHtmlTextAreaElement _:
				return new TextBoxControlHtmlElement (element, container, tagIdent);
			case IHtmlSelectElement _:
				return new SelectControlHtmlElement (element, container, tagIdent);
			case IHtmlButtonElement _:
				return new ButtonControlHtmlElement (element, container, tagIdent);
			case IHtmlInputElement input:
				var type = input.Type;
				if (type == InputTypeNames.Hidden || type == InputTypeNames.Image || type == InputTypeNames.File) {
					return null;
				}
				if (type == InputTypeNames.Radio) {
					return new RadioControlHtmlElement (element, container, tagIdent);
				}
				if (type == InputTypeNames.Checkbox) {
					return new CheckableControlHtmlElement (element, container, tagIdent);
				}
				if (type == InputTypeNames.Button || type == InputTypeNames.Submit || type == InputTypeNames.Reset) {
					return new ButtonControlHtmlElement (element, container, tagIdent);
				}
				if (type == InputTypeNames.Range) {
					return new RangeControlHtmlElement (element, container, tagIdent);
				}
				return new TextBoxControlHtmlElement (element, container, tagIdent);
			default:
				return null;
			}
		}

		/// <summary>Lays every native control out again where its input stands.</summary>
		public void RedisplayViews ()
		{
			foreach (var element in elements.ToArray ()) {
				element.Layout (element.Position, element.Size);
			}
		}
	}
}

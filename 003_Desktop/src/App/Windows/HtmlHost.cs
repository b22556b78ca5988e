/*
 * Shows an HTML page drawn by litehtml inside an AppKit scroll view and lays native AppKit
 * controls over the page's form elements. The constructor connects the litehtml container's
 * callbacks (CSS import, image loading, document size, anchor clicks, script render requests) and
 * the scroll view's notifications to this host, then creates an HtmlPageController. The controller
 * reports each new control element, and the dispatcher picks a native control by element type.
 * bindOperationalControl records the element–control pair in three maps and keeps position, size,
 * focus, enabled state and tooltip in step, while each per-type method syncs its own value in both
 * directions. Dispose detaches the two notification observers.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using CoreGraphics;
using Foundation;
using AppKit;
using LiteHtmlSharp;
using LiteHtmlSharp.CoreGraphics;
using LiteHtmlSharp.Mac;
using AngleSharp.Dom;
using AngleSharp.Css.Dom;
using AngleSharp.Html.Dom;
using Seldevel.ScriptedDOMPage;
using App.Text;
using Common;
using Controls;
using Desktop;
using GridRows;
using Lifecycle;
using Scripting;
using Sessions;

namespace App.Windows
{
    public class HtmlHost : HtmlViewHostBase, IDisposable
    {
        private HtmlPageController baseWebController;
        private LiteHtmlNSView litehtmlNSView;
        private NSScrollView scrollView;
        /// <summary>
        /// Each radio control created by this host is added to this registry, which is passed the
        /// radio's group name at construction.
        /// </summary>
        private RadioGroupRegistry radioButtonControlRecord;
        private HtmlViewController viewController;
        /// <summary>
        /// Both observer tokens are kept only so Dispose can pass them to RemoveObserver.
        /// </summary>
        private NSObject boundsChangedToken;
        private NSObject frameChangedToken;
        /// <summary>
        /// Set on the first Dispose call so later calls do nothing.
        /// </summary>
        private bool disposed;

        public ResourceResolver Bridge {
            get { return baseWebController.Bridge; }
            set { baseWebController.Bridge = value; }
        }

        public HtmlPageController Controller {
            get { return baseWebController; }
        }

        /// <summary>
        /// Reads global application state through AppState, not any state held by this host.
        /// </summary>
        public bool IsReady {
            get { return AppState.IsReady (); }
        }

        /// <summary>
        /// Keyed by the element's LiteHtmlTagIdent; a second bind with the same ident replaces the
        /// earlier control.
        /// </summary>
        private Dictionary<int, IHostedControl> hostBoundElements = new Dictionary<int, IHostedControl>();
        /// <summary>
        /// This map and the next are inverses of each other; bindOperationalControl adds to all
        /// three, and the RemovedFromDom handler removes from all three together.
        /// </summary>
        private Dictionary<IHostedControl, ControlHtmlElement> controlHtmlElementFromOperationalControlView = new Dictionary<IHostedControl, ControlHtmlElement>();
        private Dictionary<ControlHtmlElement, IHostedControl> htmlElementFromOperationalControlContainer = new Dictionary<ControlHtmlElement, IHostedControl>();
        /// <summary>
        /// The litehtml view starts at the scroll view's content size and is loaded with
        /// contentString; the controller created below uses its container, so the view must exist
        /// first.
        /// </summary>
        public HtmlHost (NSScrollView view, HtmlViewController viewController, string contentString)
        {
            this.viewController = viewController;
            this.scrollView = view;
            litehtmlNSView = new LiteHtmlNSView (new CGRect (new CGPoint (0, 0), view.ContentSize), contentString);
            litehtmlNSView.LiteHtmlContainer.ImportCssRequest = this.HtmlElementLinkReference_Callback;
            litehtmlNSView.LiteHtmlContainer.LoadImageCallback = this.HtmlElementImageReference_Callback;
            litehtmlNSView.LiteHtmlContainer.DocumentSizeKnown += this.htmlElementSizeChanged;
            litehtmlNSView.LiteHtmlContainer.AnchorClicked += this.anchorElementClicked;
            litehtmlNSView.LiteHtmlContainer.RenderHtmlRequested += this.renderHtmlFromJs;
            scrollView.DocumentView = litehtmlNSView;
            scrollView.AutohidesScrollers = true;
            scrollView.HasHorizontalScroller = true;
            scrollView.HasVerticalScroller = true;
            // The clip view only posts bounds notifications when this flag is on; without it the
            // scroll observer below would never fire and the viewport would not follow scrolling.
            scrollView.ContentView.PostsBoundsChangedNotifications = true;
            boundsChangedToken = NSNotificationCenter.DefaultCenter.AddObserver (NSView.BoundsChangedNotification, this.ClipView_BoundsChanged, scrollView.ContentView);
            frameChangedToken = NSNotificationCenter.DefaultCenter.AddObserver (NSView.FrameChangedNotification, this.ClipView_FrameChanged, scrollView);
            // UI work requested by the controller is marshalled through the app delegate's
            // main-thread invoker.
            baseWebController = new HtmlPageController (litehtmlNSView.LiteHtmlContainer, new MainThreadInvoker (CloudConnectAppDelegate.Instance.InvokeOnMainThread), new Type[0]);
            baseWebController.Bridge = new ResourceResolver (this.GetResourceCoordinate);
            baseWebController.SetControlCreatedHandler (this.controlHtmlOperationalControlCreated);
            // A reset clears the app's active context by setting it to null.
            baseWebController.SetResetHandler (() => CloudConnectAppDelegate.SetActiveContext (null));
            baseWebController.SetTestMagnetoConfigHandler (this.testMagnetoConfigReturn);
            baseWebController.SetTestSentinelConfigHandler (this.testSentinelConfigReturn);
            baseWebController.ShowWindowRequested += this.forwardShowWindow;
            baseWebController.ShowSettingsRequested += this.forwardShowWindow;
            baseWebController.SentinelLinkRequested += this.sentinelLinkReturn;
            radioButtonControlRecord = new RadioGroupRegistry ();
        }
        private void forwardShowWindow ()
        {
            CloudConnectAppDelegate.Instance.ShowCloudConnectWindow ();
        }
        /// <summary>
        /// As an async void handler nothing awaits it, so every failure, including a failed ping,
        /// is caught and logged here instead of escaping.
        /// </summary>
        private async void testMagnetoConfigReturn (string httpAddress)
        {
            try {
                var testResult = await CloudConnectAppDelegate.PingServer.TestMagnetoConfiguration (httpAddress);
                Alerts.ShowMessage (testResult);
            } catch (Exception ex) {
                ErrorLogger.Instance.LogException (ex);
            }
        }
        private async void testSentinelConfigReturn ()
        {
            try {
                var testResult = await CloudConnectAppDelegate.PingServer.TestSentinelConfiguration ();
                Alerts.ShowMessage (testResult);
            } catch (Exception ex) {
                ErrorLogger.Instance.LogException (ex);
            }
        }
        /// <summary>
        /// Fetches a link, shows it in an alert with a copy button, and copies the link to the
        /// clipboard only when the alert is accepted.
        /// </summary>
        private async void sentinelLinkReturn ()
        {
            try {
                var httpAddress = await CloudConnectAppDelegate.PingServer.GetAutoSentinelConfigLink ();
                var answer = await LinkAlert.ShowAsync (StringTable.SentinelLinkTitle (), StringTable.SentinelLinkMessage (), StringTable.CopyLinkButton (), null, httpAddress);
                if (answer.Accepted) {
                    ClipboardHelper.CopyToClipboard (httpAddress);
                }
            } catch (Exception ex) {
                ErrorLogger.Instance.LogException (ex);
            }
        }
        /// <summary>
        /// Chooses the first subview of the litehtml view that accepts first responder; if there is
        /// none, nothing happens.
        /// </summary>
        public void FocusFirstResponder ()
        {
            var responder = litehtmlNSView.Subviews.FirstOrDefault (subview => subview.AcceptsFirstResponder ());
            if (responder != null) {
                // Focus is set from a 1 ms scheduled timer, so it runs on a later pass of the run
                // loop and not inside the current call.
                NSTimer.CreateScheduledTimer (TimeSpan.FromMilliseconds (1d), timer =>
                {
                    responder.BecomeFirstResponder ();
                });
            }
        }
        public PageSession Session {
            get { return baseWebController.Session; }
            set { baseWebController.Session = value; }
        }
        public Container Container {
            get { return baseWebController.Container; }
        }
        public void Refresh ()
        {
            baseWebController.Refresh ();
        }
        public void SetHtml (string html)
        {
            baseWebController.SetHtml (html);
        }
        /// <summary>
        /// A render request raised from script replaces the whole page in the view with the given
        /// HTML.
        /// </summary>
        private void renderHtmlFromJs (string htmlString)
        {
            litehtmlNSView.LoadHtml (htmlString);
        }
        /// <summary>
        /// The viewport is the clip view's scroll origin plus its visible size; for example,
        /// scrolled 200 points down in a 600-point-high clip view it becomes (0, 200, width, 600).
        /// </summary>
        private void ClipView_BoundsChanged (NSNotification notification)
        {
            litehtmlNSView.SetViewport (new CGRect (scrollView.ContentView.Bounds.Location, scrollView.ContentView.Frame.Size));
        }
        /// <summary>
        /// Uses the same viewport calculation as the bounds handler, so resizing the window updates
        /// the visible area as scrolling does.
        /// </summary>
        private void ClipView_FrameChanged (NSNotification notification)
        {
            litehtmlNSView.SetViewport (new CGRect (scrollView.ContentView.Bounds.Location, scrollView.ContentView.Frame.Size));
        }
        /// <summary>
        /// The view's width follows the clip view and its height follows the document; a
        /// 1500-point-tall document in an 800-point-wide clip view gives an 800 × 1500 frame. The
        /// viewport is then recomputed and the controller redraws its views.
        /// </summary>
        private void htmlElementSizeChanged (LiteHtmlSize size)
        {
            litehtmlNSView.SetFrameSize (new CGSize (scrollView.ContentView.Bounds.Width, size.Height));
            litehtmlNSView.SetViewport (new CGRect (scrollView.ContentView.Bounds.Location, scrollView.ContentView.Frame.Size));
            baseWebController.RedisplayViews ();
        }
        private void anchorElementClicked (string url)
        {
            // Only URLs starting with the external-link prefix, compared case-insensitively, are
            // opened by the workspace; any other anchor click is ignored here.
            if (url.StartsWith (StringTable.ExternalLinkPrefix (), StringComparison.OrdinalIgnoreCase)) {
                NSWorkspace.SharedWorkspace.OpenUrl (new NSUrl (url));
            }
        }
        /// <summary>
        /// baseurl is not used; CSS imports resolve through the view controller in the same way as
        /// GetResourceCoordinate.
        /// </summary>
        private string HtmlElementLinkReference_Callback (string urn, string baseurl)
        {
            return viewController.GetResourceCoordinate (urn);
        }
        private string GetResourceCoordinate (string uri)
        {
            return viewController.GetResourceCoordinate (uri);
        }
        private LiteHtmlSharp.CoreGraphics.ImageHolder HtmlElementImageReference_Callback (string urn)
        {
            // The stream is disposed when the method returns; by then NSData.FromStream has
            // already read it.
            using var imageStream = viewController.GetData (urn);
            var nsImage = new NSImage (NSData.FromStream (imageStream));
            var nsImageRect = new CGRect (new CGPoint (0f, 0f), nsImage.Size);
            // The rectangle covers the full image, so the whole image is converted, and the
            // returned Size is the NSImage size in points.
            var cgImage = nsImage.AsCGImage (ref nsImageRect, null, null);
            return new LiteHtmlSharp.CoreGraphics.ImageHolder () { Image = cgImage, Size = nsImage.Size };
        }
        /// <summary>
        /// Radio is tested before Checkable, so an element matching both gets a radio button. An
        /// element of no listed type gets no native control.
        /// </summary>
        private void controlHtmlOperationalControlCreated (ControlHtmlElement baseElement)
        {
            if (baseElement is TextBoxControlHtmlElement) {
                controlHtmlOperationalControlCreated (baseElement as TextBoxControlHtmlElement);
            } else if (baseElement is RadioControlHtmlElement) {
                controlHtmlOperationalControlCreated (baseElement as RadioControlHtmlElement);
            } else if (baseElement is CheckableControlHtmlElement) {
                controlHtmlOperationalControlCreated (baseElement as CheckableControlHtmlElement);
            } else if (baseElement is ButtonControlHtmlElement) {
                controlHtmlOperationalControlCreated (baseElement as ButtonControlHtmlElement);
            } else if (baseElement is SelectControlHtmlElement) {
                controlHtmlOperationalControlCreated (baseElement as SelectControlHtmlElement);
            } else if (baseElement is RangeControlHtmlElement) {
                controlHtmlOperationalControlCreated (baseElement as RangeControlHtmlElement);
            }
        }
        /// <summary>
        /// Records the pair, adds the native view as a subview of the litehtml view so it scrolls
        /// with the page, and wires element events to the control and control events back to the
        /// element. Each per-type method calls this before its own value wiring.
        /// </summary>
        private void bindOperationalControl (IHostedControl control, ControlHtmlElement element)
        {
            hostBoundElements [element.LiteHtmlTagIdent] = control;
            controlHtmlElementFromOperationalControlView [control] = element;
            htmlElementFromOperationalControlContainer [element] = control;
            litehtmlNSView.AddSubview (control.View);
            element.RenderedPositionChanged += (ControlHtmlElement sender, ControlElementPosition position) =>
            {
                HtmlElementLayout.ApplyPosition (control, position.X, position.Y);
            };
            // A width of zero or less applies only the height and leaves the control's current
            // width as it is.
            element.SizeChanged += (ControlHtmlElement sender, ControlElementSize size) =>
            {
                if (size.Width > 0d) {
                    HtmlElementLayout.ApplySize (control, size.Width, size.Height);
                } else {
                    HtmlElementLayout.ApplyHeight (control, size.Height);
                }
            };
            // Stops a focus loop: native focus calls element.Focus, which raises GainedFocus,
            // which would call MakeFirstResponder again while the control is already taking focus.
            var ignoreGainedFocusForFocusChange = false;
            element.GainedFocus += sender =>
            {
                if (!ignoreGainedFocusForFocusChange) {
                    control.View.Window.MakeFirstResponder (control.View);
                }
            };
            element.IsDisabledStateChanged += sender =>
            {
                control.View.Enabled = !sender.IsDisabled;
            };
            // Removal takes the native view off the page and drops its entries from the three
            // maps. An element never bound here throws.
            element.RemovedFromDom += (sender) =>
            {
                IHostedControl boundControl;
                if (htmlElementFromOperationalControlContainer.TryGetValue (sender, out boundControl)) {
                    boundControl.View.RemoveFromSuperview ();
                    hostBoundElements.Remove (element.LiteHtmlTagIdent);
                    controlHtmlElementFromOperationalControlView.Remove (boundControl);
                    htmlElementFromOperationalControlContainer.Remove (sender);
                } else {
                    throw new Exception (StringTable.HostedControlMissingError ());
                }
            };
            control.GainedFocus (focusedControl =>
            {
                ignoreGainedFocusForFocusChange = true;
                // The finally block clears the flag even if Focus throws, so later element-driven
                // focus changes still reach the native view.
                try {
                    element.Focus ();
                } finally {
                    ignoreGainedFocusForFocusChange = false;
                }
            });
            control.LostFocus (blurredControl =>
            {
                element.Blur ();
            });
            // Initial values are applied once after the handlers are attached; an empty title
            // gives a null tooltip, so no tooltip is shown.
            HtmlElementLayout.ApplySize (control, element.Size.Width, element.Size.Height);
            HtmlElementLayout.ApplyEnabled (control, !element.IsDisabled);
            HtmlElementLayout.ApplyTooltip (control, String.IsNullOrEmpty (element.HtmlElement.Title) ? null : element.HtmlElement.Title);
            // Only a change to the title attribute updates the tooltip; other attribute changes
            // are left to the per-type handlers.
            element.AttributeChanged += (sender, propertyElement, propertyName) =>
            {
                if (propertyName == StringTable.TitleAttribute ()) {
                    HtmlElementLayout.ApplyTooltip (control, String.IsNullOrEmpty (propertyElement.Title) ? null : propertyElement.Title);
                }
            };
        }
        /// <summary>
        /// Gives the control the container's default font name, size and color. The casts to
        /// CGContainer and NSControl throw if the container or target is of another type.
        /// </summary>
        private void applyOperationalControlIntoView (ControlHtmlElement element, IStyledControl target)
        {
            var container = (LiteHtmlSharp.CoreGraphics.CGContainer)element.LiteHtmlContainer;
            var fontSize = container.DefaultFontSize;
            var fontFamily = container.DefaultFontName;
            var fontColor = container.DefaultFontColor;
            var style = element.HtmlElement.GetStyle ();
            ((NSControl)target).Font = NSFont.FromFontName (fontFamily, fontSize);
            target.SetFontColor (fontColor);
        }
        private void controlHtmlOperationalControlCreated (TextBoxControlHtmlElement element)
        {
            // Only the text input type gets a single-line field; every other type goes to the
            // multi-line field below.
            if (element.InputType == StringTable.TextInputType ()) {
                var nsTextField = new SingleLineTextField ();
                bindOperationalControl (nsTextField, element);
                element.TextChanged += (sender, text) =>
                {
                    // Skips the write when the field already holds the text, for example when the
                    // change came from the field's own edit.
                    if (nsTextField.StringValue != text) {
                        nsTextField.StringValue = text ?? string.Empty;
                    }
                };
                nsTextField.OnTextEdited (sender =>
                {
                    element.Text = nsTextField.StringValue;
                });
                // Returning here keeps a single-line input from also getting a multi-line control.
                return;
            }
            // The constructor is passed the negation of IsTextArea.
            var nsTextArea = new MultiLineTextField (!element.IsTextArea);
            bindOperationalControl (nsTextArea, element);
            element.TextChanged += (sender, text) =>
            {
                nsTextArea.StringValue = text ?? string.Empty;
            };
            element.PlaceHolderChanged += (sender, text) =>
            {
                nsTextArea.PlaceholderString = text ?? string.Empty;
            };
            nsTextArea.OnTextEdited (sender =>
            {
                element.Text = nsTextArea.StringValue;
            });
            // Sets the background and text colors explicitly, with full opacity, so the field has
            // its own background over the page.
            nsTextArea.DrawsBackground = true;
            nsTextArea.AlphaValue = 1.0f;
            nsTextArea.BackgroundColor = NSColor.TextBackground;
            nsTextArea.TextColor = NSColor.Text;

            // Null text and placeholder become empty strings, since the field takes only non-null
            // strings here.
            nsTextArea.StringValue = element.Text ?? string.Empty;
            nsTextArea.PlaceholderString = element.Placeholder ?? string.Empty;
        }
        private void controlHtmlOperationalControlCreated (RadioControlHtmlElement element)
        {
            // Checked state flows both ways: element changes set the radio, and user clicks write
            // IsChecked back to the element.
            var nsRadio = new RadioButtonControl (element.GroupName);
            bindOperationalControl (nsRadio, element);
            element.IsCheckedStateChanged += sender =>
            {
                nsRadio.SetChecked (sender.IsChecked);
            };
            nsRadio.OnValueChanged (sender =>
            {
                element.IsChecked = nsRadio.IsChecked ();
            });
            radioButtonControlRecord.AddRadio (nsRadio);
            nsRadio.SetChecked (element.IsChecked);
            // The button's title is taken from the element's value attribute.
            nsRadio.Title = element.HtmlElement.GetAttribute (StringTable.ValueAttribute ());
            element.AttributeChanged += (sender, propertyElement, propertyName) =>
            {
                if (propertyName == StringTable.ValueAttributeKey ()) {
                    nsRadio.Title = propertyElement.GetAttribute (StringTable.ValueAttribute ());
                } else if (propertyName == StringTable.CheckedAttribute ()) {
                    ((RadioControlHtmlElement)sender).IsChecked = ((IHtmlInputElement)propertyElement).IsChecked;
                }
            };
            applyOperationalControlIntoView (element, nsRadio);
        }
        /// <summary>
        /// Works like the radio overload but without group registration, and a missing value
        /// attribute gives an empty title.
        /// </summary>
        private void controlHtmlOperationalControlCreated (CheckableControlHtmlElement element)
        {
            var nsCheckBox = new CheckBoxControl ();
            bindOperationalControl (nsCheckBox, element);
            element.IsCheckedStateChanged += (sender) =>
            {
                nsCheckBox.SetChecked (sender.IsChecked);
            };
            nsCheckBox.OnValueChanged (sender =>
            {
                element.IsChecked = nsCheckBox.IsChecked ();
            });
            nsCheckBox.SetChecked (element.IsChecked);
            var title = element.HtmlElement.GetAttribute (StringTable.ValueAttribute ()) ?? string.Empty;
            nsCheckBox.Title = title;
            element.AttributeChanged += (sender, propertyElement, propertyName) =>
            {
                if (propertyName == StringTable.ValueAttributeKey ()) {
                    nsCheckBox.Title = propertyElement.GetAttribute (StringTable.ValueAttribute ());
                }
            };

            applyOperationalControlIntoView (element, nsCheckBox);
        }
        /// <summary>
        /// Clicking the native button calls element.Click, and a change to the element's value
        /// updates the button title.
        /// </summary>
        private void controlHtmlOperationalControlCreated (ButtonControlHtmlElement element)
        {
            var nsButton = new PushButtonControl ();
            bindOperationalControl (nsButton, element);
            element.ValueChanged += (sender, title) =>
            {
                nsButton.Title = title;
            };
            nsButton.OnClick ((sender) =>
            {
                element.Click ();
            });
            nsButton.Title = element.Value;
        }
        private void controlHtmlOperationalControlCreated (SelectControlHtmlElement element)
        {
            var nsPopup = new PopupControl ();
            bindOperationalControl (nsPopup, element);
            // The popup's options are cleared first, so each OptionsChanged call shows the
            // element's current list once.
            var selectChanged = new Action (() =>
            {
                // For example, an element with options A, B, C and SelectedOptionIndex 1 refills
                // the popup with three items and then selects B.
                var newOptions = element.GetOptions ();
                nsPopup.RemoveAllItems ();
                foreach (var opt in newOptions) {
                    nsPopup.AddOption (opt.Text, opt.Value, opt.Selected);
                }
                nsPopup.SelectOption (element.SelectedOptionIndex);
                nsPopup.Editable = element.IsEditable;
            });
            element.OptionsChanged += (sender) =>
            {
                selectChanged ();
            };
            element.SelectedIndexChanged += (sender) =>
            {
                nsPopup.SelectOption (element.SelectedOptionIndex);
            };
            // The list is filled at creation only when the element already has options; otherwise
            // the first OptionsChanged fills it.
            if (element.OptionCount > 0) {
                selectChanged ();
            }
            // The popup's nint index is cast to int for the element; an editable popup also writes
            // its text back.
            nsPopup.SelectionChanged += (object sender, EventArgs e) =>
            {
                element.SelectedOptionIndex = (int)nsPopup.SelectedIndex;
                if (element.IsEditable) {
                    element.Text = nsPopup.StringValue;
                }
            };
            nsPopup.OnTextEdited ((sender) =>
            {
                element.Text = nsPopup.StringValue;
            });
            element.TextChanged += (sender, text) =>
            {
                nsPopup.StringValue = text ?? string.Empty;
            };
            // These last lines set the initial selection, editability and text after every handler
            // is attached.
            nsPopup.SelectOption (element.SelectedOptionIndex);
            nsPopup.Editable = element.IsEditable;
            nsPopup.StringValue = element.Text ?? string.Empty;
        }
        private void controlHtmlOperationalControlCreated (RangeControlHtmlElement element)
        {
            // Value, min, max and step changes on the element update the slider; the element's
            // step is used as the slider's alt increment.
            var nsSlider = new SliderControl ();
            bindOperationalControl (nsSlider, element);

            element.ValueChanged += (sender, value) =>
            {
                nsSlider.DoubleValue = value;
            };
            element.MinChanged += (sender, min) =>
            {
                nsSlider.MinValue = min;
            };
            element.MaxChanged += (sender, max) =>
            {
                nsSlider.MaxValue = max;
            };
            element.StepChanged += (sender, step) =>
            {
                nsSlider.AltIncrementValue = step;
            };
            // The range is set before DoubleValue, so the starting value is applied only after the
            // slider's range is in place.
            nsSlider.MinValue = element.Min;
            nsSlider.MaxValue = element.Max;
            nsSlider.AltIncrementValue = element.Step;
            nsSlider.DoubleValue = element.Value;
            nsSlider.TickMarkPosition = NSTickMarkPosition.Below;

            // Moving the slider writes its double value back to the element.
            nsSlider.OnValueChanged ((sender) =>
            {
                element.Value = nsSlider.DoubleValue;
            });
        }
        /// <summary>
        /// Only the notification observers are removed here; after this, scrolling and resizing no
        /// longer call into this host.
        /// </summary>
        public void Dispose ()
        {
            if (!disposed) {
                disposed = true;
                NSNotificationCenter.DefaultCenter.RemoveObserver (frameChangedToken);
                NSNotificationCenter.DefaultCenter.RemoveObserver (boundsChangedToken);
            }
        }
    }
}

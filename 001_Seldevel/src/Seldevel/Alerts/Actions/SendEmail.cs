/*
 * Sends alert emails: subject and body templates are rendered with mustache, and inline attach
 * tags in the bodies become email attachments. Each attach tag reports a token through a callback
 * while the template renders, and in HTML mode the graph tags also write a cid reference. The
 * collected tokens are deduplicated and turned into attachments. Graph tokens are drawn onto a
 * canvas from CreatePlatformCanvas and saved as PNG, and the data token is fetched from the ping
 * server over a time window ending at the collector's latest data. Triggering the action only
 * queues it on one shared EmailSender, and sends are throttled through MaxEmailFrequency,
 * LastEmailDateTime and ConditionFailedCount. Reflection over the template data source type builds
 * the list of variables offered to template authors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Net;
using System.Threading.Tasks;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Utils;

using Seldevel.Common;
using Seldevel.Controller;
using Seldevel.Model;
using Seldevel.Settings;
using Seldevel.Settings.Server;
using Seldevel.Licensing;
using Seldevel.Utils;

using Mustache;
using NGraphics;
using MetaUI;

using App.Sessions;
using Core;
using Import;
using Progress;

namespace Seldevel.Alerts.Actions
{
    [Obfuscation(ApplyToMembers = true)]
    public class SendEmail : AlertAction
    {
        /// <summary>
        /// Supplied by the host. CreateFromToken checks it before any graph work, so while it is
        /// null every graph token yields no attachment and no failure note.
        /// </summary>
        public delegate NGraphics.IImageCanvas CreatePlatformCanvasDelegate(NGraphics.Size size);
        /// <summary>
        /// Called for the data tag only. It fills its four out values before the data blob is
        /// requested.
        /// </summary>
        public delegate void PP2ExportPlatformInfoDelegate(out string machineInfo, out AppKind platform, out string os, out string build);

        internal DateTime _nextRetry = DateTime.MinValue;

        /// <summary>
        /// Default window for the data tag when its params have no of_last. Graph tags fall back to
        /// a fixed 60 minutes instead.
        /// </summary>
        const string DEFAULT_OF_LAST = "60 minutes";
        /// <summary>
        /// Default graph width, passed as the canvas width when a graph tag gives no width.
        /// </summary>
        const double DEFAULT_IMAGE_WIDTH = 1400.0;
        /// <summary>
        /// Default height for the time graph canvas. A trace-graph-only image takes its height from
        /// the layout instead.
        /// </summary>
        const double DEFAULT_TIMEGRAPH_HEIGHT = 400.0;

        /// <summary>
        /// A mustache inline tag named "attach_" plus the tag name. Rendering it reports an
        /// AttachToken and writes its cid reference in place of the tag.
        /// </summary>
        class AttachTagDefinition : InlineTagDefinition
        {
            readonly string _tagName;
            /// <summary>
            /// Set by CreateAttachmentFormatCompiler only for graph tags in HTML mode. It stays
            /// null for the data tag and in text mode.
            /// </summary>
            string _contentId;
            readonly Action<AttachToken> _tagProcessed;

            public string TagName { get { return _tagName; } }
            public string ContentId { get { return _contentId; } set { _contentId = value; } }

            /// <summary>
            /// For example, a ContentId of "graph.png" gives "cid:graph.png", and a null ContentId
            /// gives null.
            /// </summary>
            private string ReplacementString => ContentId == null ? null : "cid:" + ContentId;

            public AttachTagDefinition(string tagName, Action<AttachToken> tagProcessed) : base("attach_" + tagName)
            {
                _tagName = tagName;
                _tagProcessed = tagProcessed;
            }

            protected override IEnumerable<TagParameter> GetParameters()
            {
                // The single optional argument is a JSON object string. When it is omitted, "{}"
                // yields an empty parameter dictionary.
                yield return new TagParameter("params") {IsRequired = false, DefaultValue = "{}"};
            }
 
            public override void GetText(System.IO.TextWriter writer, Dictionary<string, object> arguments, Scope context)
            {
               string parms = arguments["params"].ToString();
               // Json.NET accepts the unquoted keys used in the templates, so '{of_last:"60
               // seconds",samples:100}' gives the keys of_last and samples. Malformed JSON throws
               // here, during rendering.
               Dictionary<string, object> jdict = string.IsNullOrWhiteSpace(parms) ? new Dictionary<string, object>() : JObject.Parse(parms).ToObject<Dictionary<string, object>>();

                // The token captures the ContentId in effect at render time. DoSendEmailTask
                // copies it onto the attachment so that the body's cid reference finds it.
                _tagProcessed?.Invoke(new AttachToken()
                {
                    Token = TagName,
                    Params = jdict,
                    ContentId = ContentId
                });

               // The tag writes "cid:" followed by the content id in place of itself, the inline
               // attachment's reference. Without a content id (the "data" tag) it writes nothing.
               writer.Write(ReplacementString ?? string.Empty);
            } 
        }
 
        /// <summary>
        /// Optional logger that takes an event name and arguments. It is called around canvas
        /// creation and PNG saving, and is passed into the combined graph drawing.
        /// </summary>
        public Action<string, object[]> LogEvent;

        /// <summary>
        /// Two tokens are equal when they have the same tag name and the same params written as
        /// "key:value" pairs in enumeration order. ContentId is ignored.
        /// </summary>
        class AttachTokenComparer : IEqualityComparer<AttachToken>
        {
            private string CollapseParams(Dictionary<string, object> dict)
            {
                // For example, {of_last:"60 seconds", samples:100} collapses to "of_last:60
                // seconds,samples:100". The same pairs in a different key order collapse to a
                // different string and count as different.
                return string.Join(",", dict.Select(p => p.Key + ":" + p.Value?.ToString()));
            }

            public bool Equals(AttachToken x, AttachToken y)
            {
                return x.Token == y.Token && CollapseParams(x.Params) == CollapseParams(y.Params);
            }

            public int GetHashCode(AttachToken obj)
            {
                // Every token hashes to 0, so Distinct compares each pair through Equals alone.
                return 0;
            }
        }

        /// <summary>
        /// All four tags share one callback. In HTML mode the three graph tags get the attachment
        /// filename of the current Collector as their content id, so the img src becomes "cid:"
        /// plus that filename. The Collector must therefore be set before this is called.
        /// </summary>
        private Mustache.FormatCompiler CreateAttachmentFormatCompiler(bool isHtml, Action<AttachToken> attachmentTokenFound = null)
        {
            FormatCompiler formatCompiler = new FormatCompiler();
            List<AttachTagDefinition> tags = new List<AttachTagDefinition>(new AttachTagDefinition[]
             {
                new AttachTagDefinition("data", attachmentTokenFound),
                new AttachTagDefinition("timegraph", attachmentTokenFound),
                new AttachTagDefinition("tracegraph", attachmentTokenFound),
                new AttachTagDefinition("ugraph", attachmentTokenFound)
            });

            if (isHtml)
            {
                foreach (var tag in tags.Where(a => a.TagName != "data"))
                {
                    tag.ContentId = GetAttachmentFilename(Collector, tag.TagName);
                }
            }

            tags.ForEach(a => formatCompiler.RegisterTag(a, true));

            return formatCompiler;
        }
    
        /// <summary>
        /// Entry point for rendering a template outside an alert. It resolves the collector through
        /// the session id, then renders with a compiler that has no token callback, so attach tags
        /// only write their replacement text.
        /// </summary>
        public async Task<string> RenderTemplateAsync(string template, string sessionID, int hostID, bool isHtml, bool allowParsingFailure)
        {
            var collectorID = await PingServer.GetCollectorIDBySessionIDAsync(sessionID);
            var collector = await PingServer.GetCollectorByIDAsync(collectorID);
            // Collector and Host are stored on the instance. The format compiler built next reads
            // Collector to name the graph content ids.
            Collector = collector;
            Host = Collector.GetHost(hostID);

            var formatCompiler = CreateAttachmentFormatCompiler(isHtml);
            return await base.RenderTemplateAsync(template, null, formatCompiler);
        }
 
        /// <summary>
        /// Checks the throttle, renders the subject, HTML body and text body, then builds one
        /// attachment per distinct token and sends. A failing attachment is reported inside both
        /// bodies rather than stopping the send.
        /// </summary>
        async Task DoSendEmailTask(IPingServer pingServer, ILicenseService licenseService)
        {
            var attachTokens = new List<AttachToken>();

            // if the minimum interval between emails hasn't passed yet, skip this one
            if (MaxEmailFrequency > 0 && Clock.Now < LastEmailDateTime + TimeSpan.FromSeconds(MaxEmailFrequency))
            {
                // For example, with MaxEmailFrequency at 300, a trigger 120 seconds after the last
                // sent email is skipped and the count becomes 1.
                ++ConditionFailedCount;
                return;
            }
            
            var templateDataSource = CreateDefaultTemplateDataSource();
            // A config set explicitly on the action takes precedence over the alert condition's
            // own config.
            var cfg = AlertConditionConfig ?? Alert.Condition.GetConfig();

            var alertTemplateDataSource = EmailAlertTemplateDataSource.Create(templateDataSource, cfg);
            // add failure count to the data source
            if (ConditionFailedCount > 0)
                alertTemplateDataSource.ConditionFailedCount = ConditionFailedCount;

            // The subject is rendered without the attachment compiler, so attach tags in the
            // subject add nothing to attachTokens.
            var subject = await RenderTemplateAsync(EmailSubjectTemplate, null, null, true);
            // collect attachments while rendering the bodies with mustache
            var attachmentFormatCompiler = CreateAttachmentFormatCompiler(true, (token) => attachTokens.Add(token));
            // Rendered with the HTML compiler, so graph tags in the body write cid references and
            // every attach tag adds a token.
            var body = await RenderTemplateAsync(EmailBodyTemplate, alertTemplateDataSource, attachmentFormatCompiler);

            // The text body reuses the same HTML-mode compiler, so its attach tags also write cid
            // references and report tokens again. The Distinct step below folds these repeats
            // together.
            alertTemplateDataSource.IsHtml = false;
            var textBody = await RenderTemplateAsync(EmailTextBodyTemplate, alertTemplateDataSource, attachmentFormatCompiler);


            // Distinct keeps the first occurrence of each equal token, in rendering order, so the
            // first token's ContentId is the one used.
            attachTokens = attachTokens.Distinct(new AttachTokenComparer()).ToList();
            var smtpAttachments = new List<SmtpAttachment>();
            foreach (var attachToken in attachTokens)
            {
                try
                {
                    var attachment = await CreateFromToken(attachToken, pingServer, licenseService, alertTemplateDataSource);
                    // A null result means the tag was not recognized, or it was a graph tag while
                    // CreatePlatformCanvas was unset. Nothing is attached and no note is added to
                    // the bodies.
                    if (null != attachment)
                    {
                        // Null for the data tag, so that file goes out as a plain attachment.
                        attachment.ContentId = attachToken.ContentId;
                        smtpAttachments.Add(attachment);
                    }
                }
                catch (Exception e)
                {
                    // Unwraps nested AggregateExceptions down to the innermost exception, so the
                    // note appended to both bodies shows the underlying message.
                    while(e is AggregateException && null != e.InnerException)
                    {
                        e = e.InnerException;
                    }

                    textBody += $"\r\nAttachment {attachToken.Token} failed: {e.Message}";
                    body += $"<p>Attachment {attachToken.Token} failed: {e.Message}.</p>";
                }
            }

            // The action's own EmailSettings take precedence over the alert system's shared
            // settings.
            await SmtpUtil.SendEmail(EmailSettings ?? AlertSystem.EmailSettings, SendEmailTo, subject, textBody, body, smtpAttachments);

            // The timestamp is updated and the held-back count cleared only after SendEmail has
            // completed. If sending throws, the throttle window does not start and the next
            // trigger tries again, reporting the count again.
            if (MaxEmailFrequency > 0)
            {
                LastEmailDateTime = Clock.Now;
                ConditionFailedCount = 0;
            }
        }
  
        /// <summary>
        /// Uses the instance's PingServer and LicenseService. It is still subject to the
        /// MaxEmailFrequency throttle.
        /// </summary>
        public System.Threading.Tasks.Task SendEmailAsync()
        {
            return DoSendEmailTask(PingServer, LicenseService);
        }

        async Task<SmtpAttachment> CreateFromToken(AttachToken attachToken, IPingServer pingServer, ILicenseService licenseService, AlertTemplateDataSource templateDataSource)
        {
            // The flags passed below work out as follows. Timegraph draws both graphs, ugraph
            // draws only the time graph, and tracegraph draws only the trace graph.
            if ((attachToken.Token == "timegraph") || (attachToken.Token == "ugraph") || (attachToken.Token == "tracegraph"))
            {
                if (null != CreatePlatformCanvas)
                {
                    var time = TimeSpan.FromMinutes(60);
                    object val;
                    if (attachToken.Params.TryGetValue("of_last", out val))
                        time = TimeSpanParser.TimeSpanFromString(val.ToString());

                    var width = DEFAULT_IMAGE_WIDTH;
                    var height = DEFAULT_TIMEGRAPH_HEIGHT;

                    if (attachToken.Params.TryGetValue("width", out val))
                        width = Convert.ToDouble(val);
                    if (attachToken.Params.TryGetValue("height", out val))
                        height = Convert.ToDouble(val);

                    // The filename comes from the same GetAttachmentFilename call used for the
                    // content id, taken here from the data source's collector.
                    return await GetScreenshotAsync(time, width, height, pingServer, licenseService, templateDataSource, attachToken.Token == "timegraph" || attachToken.Token == "ugraph", attachToken.Token == "timegraph" || attachToken.Token == "tracegraph", GetAttachmentFilename(templateDataSource.Collector, attachToken.Token));
                }
            }
            else if (attachToken.Token == "data")
            {
                PP2ExportPlatformInfo(out var machineInfo, out var platform, out var os, out var build);

                if (!licenseService.GetCurrent().IsFreeMode())
                    machineInfo = string.Empty;

                // -1 is passed on as the sample count when the params have no samples key.
                var numSamples = -1;
                object val;
                if (attachToken.Params.TryGetValue("samples", out val))
                    numSamples = Convert.ToInt32(val);

                if (!attachToken.Params.TryGetValue("of_last", out object offsetTimeObj))
                    offsetTimeObj = DEFAULT_OF_LAST;

                var targetInfo = await templateDataSource.Collector.GetDataTemporalsAsync();
                // The window ends at the collector's latest data, not at the current time. With
                // of_last "60 minutes", it runs from End minus 60 minutes to End.
                var ofLast = TimeSpanParser.TimeSpanFromString(offsetTimeObj.ToString());
                var filename = GetAttachmentFilename(templateDataSource.Collector, attachToken.Token);

                var data = await pingServer.SavePP2Async(templateDataSource.Collector.CollectorID, targetInfo.End - ofLast, targetInfo.End, numSamples, licenseService.GetCurrent().EffectiveMode);
                var memStream = new System.IO.MemoryStream(data);
                memStream.Position = 0;

                return new SmtpAttachment()
                {
                    FileName = filename,
                    DataStream = memStream
                };
            }

            return null;
        }

        /// <summary>
        /// Opens a trace view model on the collector and aims its time window at the last ofLast of
        /// data. It loads the requested graphs, draws them onto a platform canvas, and returns the
        /// image as a PNG attachment.
        /// </summary>
        async Task<SmtpAttachment> GetScreenshotAsync(TimeSpan ofLast, double sizeWidth, double sizeHeight, IPingServer pingServer, ILicenseService licenseService, AlertTemplateDataSource templateDataSource, bool includeTimegraph, bool includeTracegraph, string fileName)
        {
            IHostStatDef[] defs = pingServer.GetAllHostStatDefs();
            bool isMagnetoEnabled = await pingServer.IsMagnetoEnabledAsync();
            var hsSelections = new HostStatDefList(defs);
            var config = ColumnDefsFactory.Build(GridType.SingleTarget, licenseService.GetCurrent().EffectiveMode, isMagnetoEnabled, null);
            // Column config for a single-target grid under the effective license mode, with its
            // stat defs replaced by every host stat def the server reports.
            config.AllStatDefs = hsSelections;

            var displaySettings = DisplaySettings.GetDefaults();
            // The last argument runs each action it receives at once, on the calling thread, and
            // ignores its second argument.
            var traceVM = new TraceImageViewModel(pingServer, licenseService, displaySettings, new GeneralSettings(), config, (a, t) => a());

            ((IExceptionReporting)traceVM).SetExceptionHandler(TriggerContextException);
            await traceVM.OpenAsync(templateDataSource.Collector);
            // The data range is only known after OpenAsync. The focus, graph and slider periods
            // all equal ofLast, and the window ends at the data end.
            var targetInfo = traceVM.GetDataRange();
            traceVM.TimeWindow.SetFocusPeriod(ofLast);
            traceVM.TimeWindow.SetGraphPeriod(ofLast);
            traceVM.TimeWindow.SetSliderPeriod(ofLast);
            traceVM.TimeWindow.SetGraphEnd(targetInfo.End);
            traceVM.TimeWindow.SetFocusEnd(targetInfo.End);
            traceVM.TimeWindow.SetDataStart(targetInfo.Start);

            HostTimeGraph tgraph = null;
            RouteTraceGraph ugraph = null;
            try
            {
                if (includeTimegraph)
                {
                    tgraph = await traceVM.GetTimeGraphAsync(templateDataSource.Host);
                    // The width is truncated to an int, so 900.7 becomes 900.
                    tgraph.SetWidth((int)sizeWidth);
                    await tgraph.LoadAsync(true, false);
                }

                if (includeTracegraph)
                {
                    ugraph = traceVM.GetTraceGraph();
                    // Blocks until loading finishes. GetResult rethrows the original exception
                    // rather than an AggregateException.
                    ugraph.LoadAsync(targetInfo.End).GetAwaiter().GetResult();
                }

                // ugraph is null here when only the time graph was requested.
                var ggraph = new GraphImageLayout(traceVM, ugraph);

                NGraphics.IImageCanvas canvas = null;
                if (includeTimegraph && includeTracegraph)
                {
                    // In combined mode, the layout decides the total size and asks for the canvas
                    // through this callback. With scale 1, the canvas is exactly w by h.
                    await ggraph.DrawAsync(sizeWidth, sizeHeight, config, null, (w, h) => {
                        var scale = 1;
                        LogEvent?.Invoke("CreatePlatformCanvas_w_h", new object[] { traceVM.GetSession().SessionID, w, h });
                        canvas = CreatePlatformCanvas(new NGraphics.Size(w*scale, h*scale));
                        NGraphics.CanvasEx.Scale(canvas, scale);
                        return canvas;
                        },  LogEvent);
                }
                else if (includeTracegraph)
                {
                    // The requested height is ignored for a trace-only image. A width of 1400
                    // gives a 1400-wide canvas as tall as the layout's trace graph.
                    var height = ggraph.GetTraceGraphHeight();
                    var size = new NGraphics.Size(sizeWidth, height);
                    LogEvent?.Invoke("CreatePlatformCanvas_size", new object[] { traceVM.GetSession().SessionID, sizeWidth, height });
                    canvas = CreatePlatformCanvas(size);
                    LogEvent?.Invoke("CreatePlatformCanvas_size_done", new object[] { traceVM.GetSession().SessionID, sizeWidth, height });
                    NGraphics.CanvasEx.Scale(canvas, 1);
                    ggraph.DrawTraceGraph(canvas, size, config, null);
                }
                else if (includeTimegraph)
                {
                    // A time-only image uses the requested size as given, 1400 by 400 with the
                    // defaults.
                    var size = new NGraphics.Size(sizeWidth, sizeHeight);

                    LogEvent?.Invoke("CreatePlatformCanvas_size", new object[] { traceVM.GetSession().SessionID, sizeWidth, sizeHeight });
                    canvas = CreatePlatformCanvas(size);
                    NGraphics.CanvasEx.Scale(canvas, 1);
                    LogEvent?.Invoke("CreatePlatformCanvas_size_done", new object[] { traceVM.GetSession().SessionID, sizeWidth, sizeHeight });
                    await ggraph.DrawTimeGraphAsync(tgraph, canvas, size);
                }

                var memStream = new System.IO.MemoryStream();
                LogEvent?.Invoke("SaveAsPng", new object[] { traceVM.GetSession().SessionID, sizeWidth, sizeHeight });
                canvas.GetImage().SaveAsPng(memStream);
                // Rewound so that the mail sender reads the PNG from its first byte.
                memStream.Position = 0;

                return new SmtpAttachment()
                {
                    FileName = fileName,
                    DataStream = memStream
                };
            }
            finally
            {
                // Runs whether drawing succeeds or throws. Each graph is still null if it was not
                // requested or was never created.
                ugraph?.Clear();
                tgraph?.Dispose();
            }
        }
 
        #region AlertAction methods

        [Setting("20", ProductOS.NotSpecified, persist: true)]
        public double RetrySeconds { get; set; }

        [Setting]
        public string SendEmailTo { get; set; }

        [Setting("{{Host.PreferredName}} Down!", persist: true)]
        public string EmailSubjectTemplate { get; set; }

        /// <summary>
        /// Default body: a data file covering the last 60 seconds with 100 samples, and an inline
        /// 900 by 350 time graph whose src becomes its cid reference.
        /// </summary>
        [Setting("<h2>Alert \"{{AlertName}}\" fired for {{Host.FullDisplayName}}</h2>\n{{#attach_data '{of_last:\"60 seconds\",samples:100}'}}\n<img src=\"{{#attach_timegraph '{of_last:\"60 seconds\",width:900,height:350}'}}\" /> ", persist: true)]
        public string EmailBodyTemplate { get; set; }

       [Setting("Alert \"{{AlertName}}\" fired for {{Host.FullDisplayName}} {{HistoryData}}", persist: true)]
        public string EmailTextBodyTemplate { get; set; }

        /// <summary>
        /// Minimum number of seconds between sent emails. At 0 the throttle is off, and
        /// LastEmailDateTime and ConditionFailedCount are never updated.
        /// </summary>
        [Setting(0, persist: true)]
        public double MaxEmailFrequency { get; set; } = 0;

        [MetaSettingIgnore]
        public CreatePlatformCanvasDelegate CreatePlatformCanvas { get; set; }

        [MetaSettingIgnore]
        public PP2ExportPlatformInfoDelegate PP2ExportPlatformInfo { get; set; }

        private EmailSettings _emailSettings;
        public EmailSettings EmailSettings { get { return _emailSettings; } set { _emailSettings = value; } }

        private AlertConditionConfig _alertConditionConfig;
        public AlertConditionConfig AlertConditionConfig { get { return _alertConditionConfig; } set { _alertConditionConfig = value; } }

        public override string TypeID
        {
            get { return TypeGuid; }
        }

        public override bool CloudAccessible
        {
            get { return true; }
        }

        public override string TypeName
        {
            get { return TypeDisplayName; }
        }

        /// <summary>
        /// Starts at MinValue, so the first email is never held back.
        /// </summary>
        private DateTime LastEmailDateTime { get; set; } = DateTime.MinValue;
        /// <summary>
        /// Counts triggers skipped by the throttle since the last sent email, and is exposed to
        /// templates only when positive.
        /// </summary>
        private int ConditionFailedCount { get; set; } = 0;

        /// <summary>
        /// Sends straight away instead of queueing. If sending throws, the exception propagates and
        /// no result JSON is returned.
        /// </summary>
        public override async Task<string> PerformTestAlertAsync()
        {
            var result = new JObject();
            await SendEmailAsync();
            result[Constants.TEST_RESULT_PROPERTY] = Constants.TEST_RESULT_COMPLETED;
            return result.ToString();
        }

        /// <summary>
        /// One EmailSender is shared by every SendEmail instance and is created on first use.
        /// Lazy's default mode creates it only once across threads.
        /// </summary>
        static readonly Lazy<EmailSender> Servicer = new Lazy<EmailSender>(() => new EmailSender());

        /// <summary>
        /// Only queues the action on the shared sender and returns a completed task, without
        /// waiting for any email to be sent.
        /// </summary>
        public override Task PerformActionAsync(IPingState state, bool didChange, ITraceEventArgs traceEventArgs)
        {
            LastPerformResultDescription = Constants.EMAIL_SEND_EMAIL_TO_PERFORM + SendEmailTo;

            Servicer.Value.QueueAlertAction(this);
            return Task.CompletedTask;
        }

        protected override Task PerformStopAsync()
        {
            // Takes this action out of the shared sender's queue.
            Servicer.Value.RemoveAlertAction(this);
            return Task.CompletedTask;
        }
        
        public string GetTemplateVariables()
        {
            // Maps each variable path to its placeholder. The five-brace interpolation yields
            // double braces, so "Name" maps to "{{Name}}". Duplicate paths make ToDictionary
            // throw.
            var variables = BuildTemplateVariableList(typeof(AlertTemplateDataSource_Platform))
                .ToDictionary(x => x, x => $"{{{{{x}}}}}");

            // These snippets write the parameter as "of_last", the key CreateFromToken looks up.
            // Default values in the snippets are given for display.
            variables.Add("attach_data", "{{#attach_data '{of_last:\"60 minutes\", samples:200}'}}");
            // The example values match DEFAULT_IMAGE_WIDTH and DEFAULT_TIMEGRAPH_HEIGHT.
            variables.Add("attach_timegraph", "{{#attach_timegraph '{of_last:\"60 minutes\", width:1400, height:400}'}}");
            variables.Add("attach_tracegraph", "{{#attach_tracegraph '{of_last:\"60 minutes\", width:1400}'}}");
            variables.Add("attach_ugraph", "{{#attach_ugraph '{of_last:\"60 minutes\", width:1400}'}}");

            return JsonConvert.SerializeObject(variables);
        }

        /// <summary>
        /// One node in the tree of template-visible properties. Collapse flattens the tree into the
        /// dotted paths a template can reference.
        /// </summary>
        public class TemplateVariableNode
        {
            public string Name { get; set; }
            public bool IsDataNode { get; set; }
            public bool IsHelper { get; set; }
            public IEnumerable<TemplateVariableNode> Children { get; set; }

            public IEnumerable<string> Collapse()
            {
                return Collapse(null);
            }

            /// <summary>
            /// Walks the tree depth-first. A non-helper node adds its name to the path, while a
            /// helper node keeps its parent's path. For example, a non-data node "Host" with a data
            /// child "Name" yields "Host.Name", and a helper data node "h" under the path "Host"
            /// yields "h.Host".
            /// </summary>
            protected IEnumerable<string> Collapse(string prefix)
            {
                var path = prefix;

                if (!IsHelper)
                {
                    path += string.IsNullOrEmpty(path) ? "" : ".";
                    path += Name;
                }

                if (IsDataNode)
                    yield return IsHelper ? $"{Name}.{prefix}" : path;

                // Children must not be null. BuildTemplateVariableTree always sets it, to an empty
                // sequence for leaves.
                foreach (var child in Children)
                {
                    var childPaths = child.Collapse(path);
                    if (childPaths.Any())
                    {
                        foreach (var childPath in childPaths)
                        {
                            yield return childPath;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Int, string, Guid, enum and IPAddress become data leaves, and DateTime becomes a data
        /// node with six component children. Any other type becomes a non-data node whose public
        /// instance properties are walked recursively. A double or bool therefore has no properties
        /// and contributes no path, while an int? contributes ".Value".
        /// </summary>
        private TemplateVariableNode BuildTemplateVariableTree(Type objectType, string name)
        {
            TemplateVariableNode node = null;

            if (objectType == typeof(int) || objectType == typeof(string) || objectType == typeof(Guid) || objectType.GetTypeInfo().IsEnum || objectType == typeof(IPAddress))
            {
                node = new TemplateVariableNode()
                {
                    Name = name,
                    IsDataNode = true,
                    Children = Enumerable.Empty<TemplateVariableNode>()
                };
            }
            else if (objectType == typeof(DateTime))
            {
                var parms = new [] { "Month", "Year", "DayOfYear", "Day", "TimeOfDay", "Hour" };
                var children = new List<TemplateVariableNode>();

                node = new TemplateVariableNode()
                {
                    Name = name,
                    IsDataNode = true,
                    Children = children
                };

                foreach (var p in parms)
                {
                    children.Add(new TemplateVariableNode()
                    {
                        Name = p,
                        IsDataNode = true,
                        Children = Enumerable.Empty<TemplateVariableNode>()
                    });
                }
            }
            else
            {
                var children = new List<TemplateVariableNode>();
                node = new TemplateVariableNode()
                {
                    Name = name,
                    IsDataNode = false,
                    Children = children
                };

                // Properties marked with MetaUIVisibleAttribute are left out. Grouping by name
                // keeps the first of several same-named properties, so ToDictionary does not throw
                // here.
                var properties = objectType.GetTypeInfo().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Where(x => !x.IsDefined(typeof(MetaUIVisibleAttribute)))
                    .GroupBy(x => x.Name)
                    .ToDictionary(x => x.First().Name, x => x.First().PropertyType);

                foreach (var p in properties)
                {
                    var pName = p.Key;
                    var pType = p.Value;

                    var attrTree = BuildTemplateVariableTree(pType, pName);
                    if (null != attrTree)
                    {
                        children.Add(attrTree);
                    }
                }
            }

            return node;
        }

        private IEnumerable<string> BuildTemplateVariableList(Type contextType)
        {
            // GetProperties() without flags returns public instance and static properties. They
            // are keyed by name directly, so two properties with the same name would make
            // ToDictionary throw.
            var allProperties = contextType.GetTypeInfo().GetProperties()
                .Where(x => !x.IsDefined(typeof(MetaUIVisibleAttribute)))
                .ToDictionary(x => x.Name, x => x.PropertyType);

            var retVal = new List<string>();

            foreach (var p in allProperties)
            {
                var attrTree = BuildTemplateVariableTree(p.Value, p.Key);
                if (null != attrTree)
                {
                    retVal.AddRange(attrTree.Collapse());
                }
            }

            return retVal;
        }

        #endregion AlertAction methods

        [Obsolete("This is a script-only sync helper. Use the async version!")]
        public string RenderTemplate(string template, string sessionID, int hostID, bool isHtml, bool allowParsingFailure)
        {
            // Blocks the caller until the async render finishes, and rethrows its exception
            // unwrapped.
            return RenderTemplateAsync(template, sessionID, hostID, isHtml, allowParsingFailure).GetAwaiter().GetResult();
        }
    }
}

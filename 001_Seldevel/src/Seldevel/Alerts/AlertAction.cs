using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Mustache;
using Seldevel.Controller;
using Seldevel.Licensing;
using Seldevel.Model;
using Seldevel.Settings;
using Seldevel.Settings.Server;

namespace Seldevel.Alerts
{
    /// <summary>The state of a trace when an alert's condition is checked.</summary>
    public interface IPingState
    {
    }

    /// <summary>The trace event that made an alert fire.</summary>
    public interface ITraceEventArgs
    {
    }

    /// <summary>What the alerts share: the mail server they send through.</summary>
    public interface IAlertSystem
    {
        EmailSettings EmailSettings { get; }
    }

    /// <summary>The alert system over the program's settings: the mail server is a server setting.</summary>
    public class AlertSystem : IAlertSystem
    {
        readonly SettingStorage _storage;

        public AlertSystem(SettingStorage storage)
        {
            _storage = storage;
        }

        public EmailSettings EmailSettings => _storage.GetServerSettings().EmailSettings;
    }

    /// <summary>The settings of an alert's condition, as its templates show them.</summary>
    public class AlertConditionConfig
    {
        public string Description { get; set; }
    }

    public class AlertCondition
    {
        public AlertConditionConfig Config { get; set; } = new AlertConditionConfig();

        public AlertConditionConfig GetConfig() => Config;
    }

    public class Alert
    {
        public string Name { get; set; }
        public AlertCondition Condition { get; set; } = new AlertCondition();
    }

    /// <summary>What an alert does when it fires, on one host of one trace.</summary>
    public abstract class AlertAction
    {
        /// <summary>An action starts with the default values its [Setting] properties name.</summary>
        protected AlertAction()
        {
            foreach (var property in GetType().GetProperties())
            {
                var setting = property.GetCustomAttribute<SettingAttribute>();
                if (setting?.DefaultValue != null && property.CanWrite)
                    property.SetValue(this, Convert.ChangeType(setting.DefaultValue, property.PropertyType, CultureInfo.InvariantCulture));
            }
        }

        public IPingServer PingServer { get; set; }
        public ILicenseService LicenseService { get; set; }
        public IAlertSystem AlertSystem { get; set; }
        public Alert Alert { get; set; }
        public ICollector Collector { get; set; }
        public IHost Host { get; set; }
        public string LastPerformResultDescription { get; protected set; }

        /// <summary>Raised with an exception thrown in the action's background work.</summary>
        public event Action<AlertAction, Exception> ContextException;

        public abstract string TypeID { get; }
        public abstract string TypeName { get; }
        public abstract bool CloudAccessible { get; }

        protected string TypeGuid => GetType().GUID.ToString();
        protected string TypeDisplayName => GetType().Name;

        public abstract Task<string> PerformTestAlertAsync();
        public abstract Task PerformActionAsync(IPingState state, bool didChange, ITraceEventArgs traceEventArgs);
        protected abstract Task PerformStopAsync();

        public Task StopAsync() => PerformStopAsync();

        protected void TriggerContextException(Exception e)
        {
            ContextException?.Invoke(this, e);
        }

        /// <summary>The file name of an attach tag's attachment: a session file for "data", else a PNG image.</summary>
        protected static string GetAttachmentFilename(ICollector collector, string tagName)
        {
            return tagName + "-" + collector?.CollectorID + (tagName == "data" ? ".pp2" : ".png");
        }

        protected AlertTemplateDataSource CreateDefaultTemplateDataSource()
        {
            return new AlertTemplateDataSource_Platform
            {
                AlertName = Alert?.Name,
                Collector = Collector,
                Host = Host,
                IsHtml = true
            };
        }

        /// <summary>The host's statistics over the trace's whole history, as the JSON of their values by name.</summary>
        static async Task<string> GetHistoryDataAsync(ICollector collector, IHost host)
        {
            var range = await collector.GetDataTemporalsAsync();
            var stats = await collector.GetTraceStatsByHostIDsAsync(new[] { host.HostID }, range.Start, range.End, null);
            return Encoding.UTF8.GetString(stats.Stats.Single().StatValues);
        }

        /// <summary>
        /// Renders a template against a data source (the default one when none is given), its
        /// history data filled. With allowParsingFailure, a template that fails to render is
        /// returned as it is.
        /// </summary>
        protected async Task<string> RenderTemplateAsync(string template, AlertTemplateDataSource dataSource, FormatCompiler formatCompiler, bool allowParsingFailure = false)
        {
            var source = dataSource ?? CreateDefaultTemplateDataSource();
            source.HistoryData ??= await GetHistoryDataAsync(source.Collector, source.Host);
            try
            {
                return (formatCompiler ?? new FormatCompiler()).Compile(template).Render(source);
            }
            catch (Exception) when (allowParsingFailure)
            {
                return template;
            }
        }
    }
}

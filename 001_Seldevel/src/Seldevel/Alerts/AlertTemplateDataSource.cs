using MetaUI;
using Seldevel.Controller;
using Seldevel.Model;

namespace Seldevel.Alerts
{
    /// <summary>The values an alert's templates read: the alert, its trace and host.</summary>
    public class AlertTemplateDataSource
    {
        public string AlertName { get; set; }
        public IHost Host { get; set; }
        public string HistoryData { get; set; }

        [MetaUIVisible]
        public ICollector Collector { get; set; }

        [MetaUIVisible]
        public bool IsHtml { get; set; }
    }

    /// <summary>The data source the alerts of this program render with.</summary>
    public class AlertTemplateDataSource_Platform : AlertTemplateDataSource
    {
    }

    /// <summary>An e-mail alert's data source: the condition's settings and the suppressed-send count.</summary>
    public class EmailAlertTemplateDataSource : AlertTemplateDataSource_Platform
    {
        public AlertConditionConfig Condition { get; set; }
        public int ConditionFailedCount { get; set; }

        public static EmailAlertTemplateDataSource Create(AlertTemplateDataSource source, AlertConditionConfig config)
        {
            return new EmailAlertTemplateDataSource
            {
                AlertName = source.AlertName,
                Host = source.Host,
                HistoryData = source.HistoryData,
                Collector = source.Collector,
                IsHtml = source.IsHtml,
                Condition = config
            };
        }
    }

    public static class Constants
    {
        public static string EMAIL_SEND_EMAIL_TO_PERFORM => HubSettings.HubConstants.EmailSendToPerformText();
        public static string TEST_RESULT_PROPERTY => HubSettings.HubConstants.TestResultProperty();
        public static string TEST_RESULT_COMPLETED => HubSettings.HubConstants.TestResultCompleted();
    }
}

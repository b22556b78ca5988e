using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Net.Mime;
using System.Threading.Tasks;
using Seldevel.Settings.Server;

namespace Seldevel.Alerts.Actions
{
    public class SmtpAttachment
    {
        public string FileName { get; set; }
        public Stream DataStream { get; set; }
        /// <summary>Set for an image the HTML body shows inline.</summary>
        public string ContentId { get; set; }
    }

    public static class SmtpUtil
    {
        /// <summary>
        /// Sends a mail with a text and an HTML body. Attachments with a content id go inline with
        /// the HTML body, which refers to them by cid: links; the others are attached.
        /// </summary>
        public static async Task SendEmail(EmailSettings settings, string to, string subject, string textBody, string htmlBody, List<SmtpAttachment> attachments)
        {
            using (var message = new MailMessage())
            {
                message.From = new MailAddress(settings.FromAddress);
                message.To.Add(to);
                message.Subject = subject;
                message.Body = textBody;

                var html = AlternateView.CreateAlternateViewFromString(htmlBody, null, MediaTypeNames.Text.Html);
                foreach (var attachment in attachments)
                {
                    if (string.IsNullOrEmpty(attachment.ContentId))
                        message.Attachments.Add(new Attachment(attachment.DataStream, attachment.FileName));
                    else
                        html.LinkedResources.Add(new LinkedResource(attachment.DataStream, "image/png") { ContentId = attachment.ContentId });
                }
                message.AlternateViews.Add(html);

                using (var client = new SmtpClient(settings.SmtpServer, settings.SmtpPort))
                {
                    client.EnableSsl = settings.EnableSsl;
                    if (!string.IsNullOrEmpty(settings.UserName))
                        client.Credentials = new NetworkCredential(settings.UserName, settings.Password);
                    await client.SendMailAsync(message);
                }
            }
        }
    }
}

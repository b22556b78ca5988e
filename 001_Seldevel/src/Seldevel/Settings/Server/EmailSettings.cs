namespace Seldevel.Settings.Server
{
    /// <summary>The SMTP server alert e-mail goes out through, and its sender.</summary>
    public class EmailSettings
    {
        public string SmtpServer { get; set; }
        public int SmtpPort { get; set; } = 25;
        public bool EnableSsl { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string FromAddress { get; set; }
    }
}

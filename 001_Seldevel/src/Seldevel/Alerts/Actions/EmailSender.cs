using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Utils;

namespace Seldevel.Alerts.Actions
{
    /// <summary>
    /// Sends the queued e-mail actions in the background, one at a time. An action whose send
    /// fails stays queued and is tried again RetrySeconds later; a sent one leaves the queue.
    /// </summary>
    public class EmailSender
    {
        readonly object _sync = new object();
        readonly List<SendEmail> _queue = new List<SendEmail>();
        bool _running;

        public void QueueAlertAction(SendEmail action)
        {
            lock (_sync)
            {
                if (_queue.Contains(action))
                    return;
                action._nextRetry = DateTime.MinValue;
                _queue.Add(action);
                if (!_running)
                {
                    _running = true;
                    Task.Run(RunAsync);
                }
            }
        }

        public void RemoveAlertAction(SendEmail action)
        {
            lock (_sync)
                _queue.Remove(action);
        }

        async Task RunAsync()
        {
            while (true)
            {
                SendEmail next;
                lock (_sync)
                {
                    if (_queue.Count == 0)
                    {
                        _running = false;
                        return;
                    }
                    next = _queue.Where(a => a._nextRetry <= Clock.UtcNow).FirstOrDefault();
                }

                if (next == null)
                {
                    await Task.Delay(TimeSpan.FromMilliseconds(200));
                    continue;
                }

                try
                {
                    await next.SendEmailAsync();
                    RemoveAlertAction(next);
                }
                catch (Exception e)
                {
                    next._nextRetry = Clock.UtcNow + TimeSpan.FromSeconds(next.RetrySeconds);
                    next.LogEvent?.Invoke("SendEmailFailed", new object[] { e.Message });
                }
            }
        }
    }
}

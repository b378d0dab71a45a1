// Stand-in for Slack, which cannot be reached here: it posts to the incoming webhook named by the setting
// SLACK_WEBHOOK_URL and sends nothing when that is unset.
using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;

namespace Slack.Services
{
    public static class SlackNotification
    {
        public static void SendMessageToSlack(string message, string channel)
        {
            var url = Environment.GetEnvironmentVariable("SLACK_WEBHOOK_URL");
            if (String.IsNullOrEmpty(url))
            {
                return;
            }
            try
            {
                using (var client = new HttpClient())
                {
                    var json = JsonSerializer.Serialize(new { channel, text = message });
                    client.PostAsync(url, new StringContent(json, Encoding.UTF8, "application/json")).Wait();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}

/*
 * Reads queue statistics from the RabbitMQ management HTTP API using basic authentication. The
 * constructor sets the base URL, the queue name and credentials on one HttpClient that both
 * methods reuse. GetUnacknowledgedMessageCount reads one queue in the default virtual host and
 * lets every failure propagate. GetQueueNameAndUnAckInfo lists all queues and turns any failure
 * into a Slack message, a log entry and an empty list.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using SMSPanel.Common;
using Slack.Services;
using Newtonsoft.Json;

namespace SMSPanel.RabbitMqService
{
    public class MonitoringService
    {
        private readonly string _queueName;
        private readonly Uri _managementUrl;
        private readonly HttpClient _httpClient;

        public MonitoringService(string managementUrl, string queueName, string username, string password)
        {
            _managementUrl = new Uri(managementUrl);
            _queueName = queueName;
            _httpClient = new HttpClient();
            // The header holds "username:password" encoded as ASCII and then Base64, and is sent
            // with every request.
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.ASCII.GetBytes($"{username}:{password}")));
        }

        public async Task<int> GetUnacknowledgedMessageCount()
        {
            try
            {
                // %2f is the encoded "/" name of the default virtual host. The queue name is
                // inserted without encoding.
                var requestUri = $"{_managementUrl}api/queues/%2f/{_queueName}";

                var response = await _httpClient.GetAsync(requestUri);

                response.EnsureSuccessStatusCode();

                var jsonString = await response.Content.ReadAsStringAsync();

                var jsonResult = JsonConvert.DeserializeObject<MonitorInformationModel>(jsonString);

                // Of the whole queue object, only the unacknowledged message count is returned.
                return jsonResult.messages_unacknowledged;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<List<QueueInfoModel>> GetQueueNameAndUnAckInfo()
        {
            try
            {
                List<QueueInfoModel> queueInfoList = new List<QueueInfoModel>();

                var requestUri = $"{_managementUrl}api/queues";
                HttpResponseMessage response = await _httpClient.GetAsync(requestUri);
                var jsonString = await response.Content.ReadAsStringAsync();
                List<MonitorInformationModel> models =
                    JsonConvert.DeserializeObject<List<MonitorInformationModel>>(jsonString);
                // Adds one QueueInfoModel per queue in response order, copying the queue's name
                // and its ready and unacknowledged counts.
                foreach (var item in models)
                {
                    queueInfoList.Add(new QueueInfoModel()
                    {
                        QueueName = item.name,
                        NumberOfReadyMessage = item.messages_ready,
                        NumberOfUnAckMessage = item.messages_unacknowledged,
                    });
                }
                return queueInfoList;
            }
            catch (Exception e)
            {
                // Callers receive an empty list, which looks the same as a broker with no queues.
                SlackNotification.SendMessageToSlack(e.Message ?? "", "smspanel");
                QuickLog.Log("Error in GetQueueNameAndUnAckInfo", "ErrorMessage is "+e.Message + " , InnerMsg is "+e.InnerException?.Message, "");
                return new List<QueueInfoModel>();
            }

        }
    }
}

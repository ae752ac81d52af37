/*
 * Minimal chapter record mapping Title, CMD and Url to the JSON names name, cmd and url, each
 * starting empty.
 */
using Newtonsoft.Json;

namespace YouData
{
    public class ChapterBasic
    {
        public ChapterBasic()
        {
            Title = "";
            CMD = "";
            Url = "";
        }
        [JsonProperty("name")]
        public string Title { get; set; }
        [JsonProperty("cmd")]
        public string CMD { get; set; }
        [JsonProperty("url")]
        public string Url { get; set; }
    }
}

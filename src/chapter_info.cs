/*
 * DetailList carries a chapter list under the JSON name detail, and HtmlJson pairs an html string
 * with such a list; both constructors avoid nulls.
 */
using System.Collections.Generic;

using Amib.Threading;
using Newtonsoft.Json;

namespace YouData
{
    //章节优化处理
    public class DetailList
    {
        [JsonProperty("detail")]
        public List<ChapterBasic> ChapterList { get; set; }

        public DetailList()
        {
            ChapterList = new List<ChapterBasic>();
        }
    }

    public class HtmlJson
    {
        public string html { get; set; }
        public DetailList list { get; set; }
        public HtmlJson()
        {
            html = "";
            list = new DetailList();
        }
    }
}

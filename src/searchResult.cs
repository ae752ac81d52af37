/*
 * Holds one page of search results, mapping the paging numbers and the book list to their JSON
 * names.
 */
using System.Collections.Generic;

using Amib.Threading;

using YouData.Properties;

using Newtonsoft.Json;

namespace YouData
{
    public class searchResult
    {
        public searchResult()
        {
            PageCount = 0;
            PageSize = 0;
            PageNo = 0;
            TotalCount = 0;
        }

        [JsonProperty("pagetotal")]
        public int PageCount { get; set; }

        [JsonProperty("pagesize")]
        public int PageSize { get; set; }

        [JsonProperty("pagenum")]
        public int PageNo { get; set; }

        [JsonProperty("totalnum")]
        public int TotalCount { get; set; }

        private List<Book> m_list = new List<Book>();
        [JsonProperty("list")]
        public List<Book> ResultList {
            get {
                // Every read drops books without an MD and stores the filtered list back, so
                // callers see only entries that can be keyed.
                if (m_list.Count > 0)
                {
                    m_list = m_list.FindAll(b => !string.IsNullOrEmpty(b.MD));
                }
                else
                {
                    m_list = new List<Book>();
                }
                return m_list;
            }
            set {
                m_list = value;
            }
        }
    }
}

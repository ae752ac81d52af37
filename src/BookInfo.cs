/*
 * Plain container for a book's update, status, type, chapter list and book; the constructor fills
 * every member so that none of them starts null.
 */
using System.Collections.Generic;

using Amib.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

using YouData.Properties;

namespace YouData
{
    public class BookInfo
    {
        public string update { set; get; }
        public string status { set; get; }
        public string type { set; get; }
        public List<Chapter> chapter { set; get; }
        public Book book { set; get; }
        public BookInfo()
        {
            update = "";
            status = "";
            type = "";
            chapter = new List<Chapter>();
            book = new Book();
        }
    }
}

/*
 * Models one library book: its metadata, reading position and chapter list. Json.NET opt-in
 * serialisation puts only the [JsonProperty] members into the shared book index. The chapter list
 * is stored separately, in the book's own folder named by BKey, through SaveChapterList and
 * loadChapterList, which LocalManage calls when saving and loading the library. The book can also
 * remove itself from the shared library, drop chapters before the last read offset, load its cover
 * image and look up chapters by CMD.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Amib.Threading;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

using System.Drawing;
using YouData.Properties;

namespace YouData
{
    //书本类
    [JsonObject(MemberSerialization.OptIn)]
    public class Book
    {
        //构造，初始化
        public Book(){
            // Every string starts empty and the chapter list starts non-null, so a new book never
            // hands callers nulls; Status defaults to 1.
            Author = "";
            ChapterList = new List<Chapter>();
            ChapterNum = 0;
            ChapterTitle = "";
            Desc = "";
            BKey = "";
            MD = "";
            PicUrl = "";
            Status = "1";
            Title = "";
            UpdateTime = "";
            lastReadOffSet = 0;
            lastReadTicks = 0;
        }

        #region 基础属性

        [JsonProperty("md")]
        public string MD { get; set; }
        [JsonProperty("bkey")]
        public string BKey { get { return LocalManage.getMD5(MD); } set {value = ""; } }
        [JsonProperty("book")]
        public string Title { get; set; }
        [JsonProperty("author")]
        public string Author { get; set; }

        string m_type = "";
        [JsonProperty("type")]
        public string TypeName
        {
            get {
                // Strips the two characters in the pattern, trims, keeps at most two characters
                // and writes the result back, e.g. 玄幻小说 becomes 玄幻, the length used when matching
                // genre groups in LocalManage.
                m_type = Regex.Replace(m_type, "\ue40a|\ue40b", "").Trim();
                if (m_type.Length > 2)
                {
                    m_type = m_type.Substring(0, 2);
                }
                return m_type;
            }
            set { m_type = value; }
        }
        [JsonProperty("desc")]
        public string Desc { get; set; }
        [JsonProperty("chapter")]
        public string ChapterTitle { get; set; }
        [JsonProperty("chapterNum")]
        public int ChapterNum { get; set; }
        [JsonProperty("date")]
        public string UpdateTime { get; set; }
        [JsonProperty("status")]
        public string Status { get; set; }
        [JsonProperty("picurl")]
        public string PicUrl { get; set; }
        [JsonProperty("lastRead")]
        public int lastReadOffSet { get; set; }
        [JsonProperty("lastReadTime")]
        public long lastReadTicks { get; set; }

        #region 子类cmd贯穿list部分
        /// <summary>
        /// Has no JsonProperty, so it stays out of the book index and is written only to the
        /// per-book chapter file.
        /// </summary>
        public List<Chapter> ChapterList { get; set; }

        #endregion

        #endregion

        #region 基础变量
        /// <summary>
        /// 是否是重复的书籍
        /// </summary>
        public bool IsReapter { get; set; }

        /// <summary>
        /// 是否被核查
        /// </summary>
        public bool IsChecked { get; set; }
        
        #endregion

        #region 通用函数

        #region 小说章节数据处理

        #region 清理章节
        /// <summary>
        /// 清理掉已读过的章节
        /// </summary>
        public void CleanChapterList()
        {
            // Marks every chapter whose Offset lies before the last read offset, saves the list
            // with those marks, and only then asks each marked chapter to delete its file; marked
            // chapters stay in ChapterList.
            ChapterList.ForEach(delegate(Chapter c) {
                if (c.Offset < lastReadOffSet)
                {
                    c.IsDel = true;
                }
            });
            SaveChapterList();
            //list
            for (int c = ChapterList.Count, i = 0; i < c; i++)
            {
                Chapter tmp = ChapterList[i];
                if (tmp.IsDel)
                {
                    tmp.DeleteFile(BKey);
                }
            }
        }
        #endregion

        #region 删除操作

        public void DelBook()
        {
            // Removes the book from memory first, so the queued index save no longer includes it;
            // both the save and the folder deletion run later on the IO pool.
            LocalManage.Books.Remove(this);
            LocalManage.SaveBooks();
            LocalManage.DeleteDirectoryByKey(BKey);
        }

        #endregion

        #region 数据读写操作(从book文件夹中读取 章节)

        public void SaveChapterList()
        {
            // An empty chapter list is never written, so an existing chapter file is kept rather
            // than overwritten with nothing.
            if (!string.IsNullOrEmpty(BKey) && ChapterList != null && ChapterList.Count > 0)
            {
                //path
                string path = string.Format(LocalManage.Path_book, BKey);
                //create Dir
                if (!System.IO.Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                //path file
                string fp = string.Format(LocalManage.Path_book_db, BKey);
                //lock
                lock (string.Intern(fp))
                {
                    //obj
                    BookChapters bcs = new BookChapters();
                    // Wraps the list in BookChapters so the file holds the same shape that
                    // loadChapterList deserialises.
                    bcs.BookChapterList = ChapterList;
                    //db字符串
                    string txt = JsonConvert.SerializeObject(bcs);
                    //写文件
                    LocalManage.WriteGzipFile(fp, txt);
                }
            }
        }

        /// <summary>
        /// Returns true only when the chapter file exists and yields a non-null chapter list;
        /// LocalManage drops books for which it returns false. During a check, the list goes
        /// through CheckChapterList with this book and is then written back.
        /// </summary>
        public bool loadChapterList(bool isCheck)
        {
            bool ret = false;
            //path
            BookChapters bcs = null;
            if (!string.IsNullOrEmpty(BKey))
            {
                string fp = string.Format(LocalManage.Path_book_db, BKey);
                if (System.IO.File.Exists(fp))
                {
                    string txt = LocalManage.ReadGzipFile(fp);
                    bcs = JsonConvert.DeserializeObject<BookChapters>(txt);
                    if (isCheck && bcs != null)
                    {
                        bcs.CheckChapterList(this);
                    }
                }
            }
            if (bcs != null && bcs.BookChapterList != null)
            {
                ChapterList = bcs.BookChapterList;
                ret = true;
                if (isCheck)
                {
                    SaveChapterList();
                }
            }
            return ret;
        }

        #endregion

        /// <summary>
        /// Falls back to the bundled BookCover when there is no key or no logo.jpg.
        /// </summary>
        public Image LoadCorver()
        {
            Image cover = Resources.BookCover;
            if (!string.IsNullOrEmpty(BKey))
            {
                string pic = string.Format(LocalManage.Path_book_logo, BKey);
                if (System.IO.File.Exists(pic))
                {
                    FileStream fs = System.IO.File.OpenRead(pic);
                    int length = (int)fs.Length;
                    
                    byte[] imgBytes = new byte[length];
                    fs.Read(imgBytes, 0, length);
                    fs.Close();
                    // The image is built from an in-memory copy of the bytes, because
                    // Image.FromStream needs its stream kept open for the image's lifetime; this
                    // lets the file be closed straight away.
                    cover = System.Drawing.Image.FromStream(new MemoryStream(imgBytes)); 
                } 
            }
            return cover;
        }
        #endregion

        #region 数据检索(找一本书籍,是否存在)
        /// <summary>
        /// 通过cmd查找章节
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public Chapter FindChapter(string cmd)
        {
            // Returns the first chapter with a matching CMD, or null for an empty cmd or no match.
            Chapter findChapter = null;
            if (LocalManage.Books.Count > 0 && !string.IsNullOrEmpty(cmd))
            {
                findChapter = this.ChapterList.Find(c => c.CMD == cmd);
                if (findChapter == null || string.IsNullOrEmpty(findChapter.CMD))
                {
                    findChapter = null;
                }
            }
            return findChapter;
        }

        /// <summary>
        /// 检查是否存在
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public bool isExistsChapter(string cmd)
        {
            bool ret = false;
            if (LocalManage.Books.Count > 0 && !string.IsNullOrEmpty(cmd))
            {
                ret = ChapterList.Exists(c => c.CMD == cmd);
            }
            return ret;
        }
        #endregion
        #endregion
    }
}

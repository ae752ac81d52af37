/*
 * Keeps the in-memory book library and its on-disk form: a gzip-compressed, Base64-encoded JSON
 * index of books under Books, plus one folder per book named by its BKey holding the chapter index
 * and cover. Init reads the stored file version and loads the library through InitBooks, which can
 * optionally remove duplicate books and books whose chapter index cannot be loaded. Init then
 * records the new version and reopens the settings. Writes of the book index and folder deletions
 * are queued on the shared IOSTP pool, while chapter lists are written on the calling thread. The
 * static Books list is the shared state that every lookup, genre filter and save works on.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Amib.Threading;
using Newtonsoft.Json;
using System.Collections.Generic;

using System.Diagnostics;

namespace YouData
{
    public class LocalManage
    {
        //系统配置文件/版本
        public static IniCfg Cfg = new IniCfg();

#region 本地文件实现维护相关部分
        /// <summary>
        /// All paths are built once from the working directory at type initialisation; changing the
        /// current directory later does not move them.
        /// </summary>
        public static string Path_base = Environment.CurrentDirectory + "\\";
        internal static string Path_books = Path_base + "Books\\";//base + books
        /// <summary>
        /// {0} is a book's BKey; Path_chapter adds the chapter file name as {1}.
        /// </summary>
        internal static string Path_book = Path_base + "Books\\{0}\\";//base + books + key
        internal static string Path_books_db = Path_base + "Books\\index";//base + books + db
        internal static string Path_book_logo = Path_base + "Books\\{0}\\logo.jpg";//base + books + key + logo
        internal static string Path_book_db = Path_base + "Books\\{0}\\index";//base + books + key + db
        internal static string Path_chapter = Path_base + "Books\\{0}\\{1}";//base + books + key + cmd
        /// <summary>
        /// IO线程池
        /// </summary>
        public static SmartThreadPool IOSTP = ThreadHelp.Init_STP();

        #region 删除书本
        /// <summary>
        /// Does nothing for an empty key or a missing folder; the existence test runs on the
        /// caller's thread, but the recursive delete runs later on the IO pool, with exceptions
        /// caught inside the work item.
        /// </summary>
        internal static void DeleteDirectoryByKey(string bkey)
        {
            if (!string.IsNullOrEmpty(bkey))
            {
                string path = string.Format(Path_book, bkey);
                if (Directory.Exists(path))
                {
                    IOSTP.QueueWorkItem<string>((string _path) =>
                    {
                        try
                        {
                            Directory.Delete(_path, true);
                        }
                        catch (Exception ex)
                        {
                            LocalManage.ErrorMessage(ex);
                        }
                        finally
                        {
                            _path = "";
                        }
                    }, path);
                }
            }
        }
        #endregion

        #region 短小文件读写(子段文件)

        /// <summary>
        /// 读取指定 path 下的压缩文件并返回解压后的字符串
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        internal static string ReadGzipFile(string path)
        {
            string str = "";
            // A missing file leaves str empty, which UnGZip turns into an empty result instead of
            // failing; FileShare.ReadWrite lets the read proceed while another stream has the file
            // open for writing.
            if (File.Exists(path))
            {
                FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                StreamReader reader = new StreamReader(file, Encoding.UTF8);
                str = reader.ReadToEnd();
                reader.Close();
                file.Close();
            }
            str = UnGZip(str);
            return str;
        }

        /// <summary>
        /// 写入文件
        /// </summary>
        /// <param name="path"></param>
        /// <param name="content"></param>
        public static void WriteGzipFile(string path, string content)
        {
            // Content is compressed and Base64-encoded first, so the file on disk holds plain
            // ASCII text written as UTF-8.
            content = GZip(content);
            WriteFile(path, content, Encoding.UTF8);
        }

        /// <summary>
        /// 写一般小型文件
        /// </summary>
        /// <param name="path"></param>
        /// <param name="content"></param>
        /// <param name="encoder"></param>
        public static void WriteFile(string path, string content, Encoding encoder)
        {
            // FileMode.Create truncates an existing file or creates a new one; the parent folder
            // must already exist, which is why callers create Books or the book folder first.
            FileStream file = new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
            StreamWriter writer = new StreamWriter(file, encoder);
            writer.Write(content);
            writer.Close();
            file.Close();
        }

        /// <summary>
        /// 获取指定内容的MD5值,用来区分对比数据
        /// </summary>
        /// <param name="txt"></param>
        /// <returns></returns>
        internal static string getMD5(string txt)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            // Hex-formats only bytes 4 through 11 of the 16-byte hash, 8 bytes in all; with the
            // dashes removed this gives a 16-character lowercase string, the form BKey uses for
            // folder names.
            string tmp_txt = BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(txt)), 4, 8);
            tmp_txt = tmp_txt.Replace("-", "").ToLower();
            return tmp_txt;
        }

        /// <summary>
        /// 压缩存储前
        /// </summary>
        /// <param name="rawString"></param>
        /// <returns></returns>
        internal static string GZip(string rawString)
        {
            // Null and empty input both yield an empty string, so nothing is compressed for them.
            if (string.IsNullOrEmpty(rawString) || rawString.Length == 0)
            {
                return "";
            }
            else
            {
                // IsZip is a static switch; when it is false, text is stored and read as is, and
                // GZip and UnGZip must see the same setting for stored files to round-trip.
                if (IsZip)
                {
                    byte[] rawData = Encoding.UTF8.GetBytes(rawString);
                    MemoryStream ms = new MemoryStream();
                    // leaveOpen true keeps ms usable after the gzip stream is closed, and closing
                    // the gzip stream is needed to flush the final compressed block before
                    // ToArray.
                    GZipStream compressedzipStream = new GZipStream(ms, CompressionMode.Compress, true);
                    compressedzipStream.Write(rawData, 0, rawData.Length);
                    compressedzipStream.Close();
                    var zippedData = ms.ToArray();
                    return Convert.ToBase64String(zippedData);
                }
                else
                {
                    return rawString;
                }
            }
        }

        /// <summary>
        /// 读取后解压
        /// </summary>
        /// <param name="zippedString"></param>
        /// <returns></returns>
        internal static string UnGZip(string zippedString)
        {
            if (string.IsNullOrEmpty(zippedString) || zippedString.Length == 0)
            {
                return "";
            }
            else
            {
                if (IsZip)
                {
                    // Expects the Base64 text produced by GZip; other content makes
                    // FromBase64String or the gzip reader throw.
                    byte[] zippedData = Convert.FromBase64String(zippedString);
                    MemoryStream ms = new MemoryStream(zippedData);
                    GZipStream compressedzipStream = new GZipStream(ms, CompressionMode.Decompress);
                    MemoryStream outBuffer = new MemoryStream();
                    byte[] block = new byte[1024];
                    // Reads the decompressed data in 1 KB blocks until Read returns 0, since the
                    // uncompressed length is not stored.
                    while (true)
                    {
                        int bytesRead = compressedzipStream.Read(block, 0, block.Length);
                        if (bytesRead <= 0)
                        {
                            break;
                        }
                        else
                        {
                            outBuffer.Write(block, 0, bytesRead);
                        }
                    }
                    compressedzipStream.Close();
                    return Encoding.UTF8.GetString(outBuffer.ToArray());
                }
                else
                {
                    return zippedString;
                }
            }
        }
        #endregion

#endregion

#region 数据接口
        /// <summary>
        /// 全局 初始化 方法
        /// </summary>
        /// <param name="fileVersion"></param>
        /// <param name="version"></param>
        public static void Init(FileVersionInfo fileVersion, Version version)
        {
            // Stays false unless a four-part version string is found whose second part is below 4.
            bool isCheck = false;
            int[] cfg_version = new int[] { 0, 1, 0, 0 };
            if (!string.IsNullOrEmpty(Cfg.MyFileVersion))
            {
                string[] cfg_versions = Cfg.MyFileVersion.Split(new char[] { '.' });
                if (cfg_versions.Length == 4)
                {
                    try
                    {
                        for (int i = 0; i < cfg_versions.Length; i++)
                        {
                            cfg_version[i] = int.Parse(cfg_versions[i]);
                        }
                    }
                    catch (Exception){
                        cfg_version = new int[] { 0, 1, 0, 0 };
                    }
                    finally
                    {
                        if (cfg_version[0] <= cfg_version[0] && cfg_version[1] < 4)
                        {
                            isCheck = true;
                        }
                    }
                }
            }
            //加载书籍
            InitBooks(isCheck);
            // The old version has to be read before it is overwritten here with the running file
            // version.
            Cfg.MyFileVersion = fileVersion.FileVersion;
            saveCfg();
        }

        /// <summary>
        /// 全局 带有书箱的异常抛出 (debug)
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static string ErrorMessage(System.Exception e)
        {
            // Builds a multi-line description of the exception and returns it as text without
            // writing it anywhere.
            string Message = "\r\n msg:" + e.Message;
            Message += "\r\n Source:" + e.Source;
            Message += "\r\n StackTrace:" + e.StackTrace;
            Message += "\r\n TargetSite:" + e.TargetSite;
            return Message;
        }

        /// <summary>
        /// 可使用的书类型总枚举
        /// </summary>
        public static List<string> BookTypes { get { return types_str; } }
        /// <summary>
        /// 本地化书类型
        /// </summary>
        static List<string> types_str = new List<string>(new string[] { "玄幻.奇幻", "仙侠.武侠", "军事.历史", "都市.言情.娱乐", "游戏.竞技.同人", "科幻.灵异.悬疑", "校园.职场.耽美", "其他" });

        /// <summary>
        /// 通过书籍的标记获取书类型
        /// </summary>
        /// <param name="md"></param>
        /// <returns></returns>
        public static string getTypeNameByMD(string md)
        {
            // Walks the genre groups in order and stops at the first one containing the book's
            // two-character TypeName, e.g. 武侠 stops at 仙侠.武侠; if no group matches, the loop ends
            // on the last group, 其他, and an empty md or unknown book returns an empty string.
            string new_type = "";
            if (!string.IsNullOrEmpty(md))
            {
                Book findBook = getByMd(md);
                if (findBook != null)
                {
                    for (int i = 0; i < BookTypes.Count; i++)
                    {
                        new_type = BookTypes[i];
                        if (new_type.IndexOf(findBook.TypeName) >= 0)
                        {
                            break;
                        }
                    }
                }
            }
            return new_type;
        }

        /// <summary>
        /// 通过type获取书列表
        /// </summary>
        /// <param name="type"></param>
        public static List<Book> getByType(string type)
        {
            List<Book> tmp_list = new List<Book>();
            if(!string.IsNullOrEmpty(type)){
                //包含一级
                string lastBookType = BookTypes[BookTypes.Count - 1];//find [type exists other one]
                if (type == lastBookType)
                {
                    // Joins every named group into one string, 玄幻.奇幻.仙侠.武侠 and so on, so a single
                    // Contains test checks all of them.
                    string _type = string.Join(".", BookTypes.FindAll((string s) => s != "其他").ToArray());
                    tmp_list = LocalManage.Books.FindAll((Book b) => !_type.Contains(b.TypeName));
                }
                else
                {
                    // A book matches when its type is a substring of the group string, so 奇幻
                    // matches 玄幻.奇幻.
                    tmp_list = LocalManage.Books.FindAll((Book b) => type.Contains(b.TypeName));
                }
            }
            return tmp_list;
        }
        /// <summary>
        /// 通过type换序后List
        /// </summary>
        /// <returns></returns>
        public static List<Book> getByTypeOrder()
        {
            List<Book> tmp_list = new List<Book>();
            // Concatenates each group's books in the order of BookTypes, ending with the catch-all
            // group.
            for (int i = 0; i < BookTypes.Count; i++)
            {
                string type = BookTypes[i];
                tmp_list.AddRange(getByType(type));
            }
            return tmp_list;
        }
#endregion

#region 数据交互操作

        #region  主 list
        /// <summary>
        /// 缓存 书库列表
        /// </summary>
        public static List<Book> Books = new List<Book>();
        /// <summary>
        /// Only queues the index write; chapter lists are left untouched.
        /// </summary>
        public static void SaveBooks()
        {
            saveBookList(Books);
        }
        /// <summary>
        /// Queues the index write, then writes every book's chapter list synchronously on this
        /// thread.
        /// </summary>
        public static void SaveAllBooks()
        {
            saveBookList(Books);
            for (int i = 0; i < Books.Count; i++)
            {
                Books[i].SaveChapterList();
            }
        }
        
#endregion

        #region check books

        static bool IsZip = true;
        #region 内部操作

        private static List<Book> loadBookList(bool isCheck)
        {
            //path
            string path = Path_books_db;
            //list
            List<Book> bookList = new List<Book>();
            // A missing or empty index leaves the empty list, so a first run starts with no books.
            if (File.Exists(path))
            {
                string txt = ReadGzipFile(LocalManage.Path_books_db);
                bookList = JsonConvert.DeserializeObject<List<Book>>(txt) ?? new List<Book>();
                if (bookList != null && bookList.Count > 0)
                {
                    //check
                    if (isCheck)
                    {
                        // Runs only when Init decided a check is needed, and removes duplicate
                        // entries from bookList in place.
                        CheckBookList(bookList);
                    }
                    int count = bookList.Count;

                    // Books whose chapter index is missing or unreadable are collected here and
                    // removed after the loop, so the loop never shifts the list it is indexing.
                    List<Book> errorBooks = new List<Book>();

                    for (int i = 0; i < count; i++)
                    {
                        Book b = bookList[i];
                        if (!b.loadChapterList(isCheck))
                        {
                            errorBooks.Add(b);
                        }
                    }

                    for (int i = 0; i < errorBooks.Count; i++)
                    {
                        bookList.Remove(errorBooks[i]);
                    }
                    //save
                    if (isCheck)
                    {
                        saveBookList(bookList);
                    }
                }

            }
            return bookList;
        }

        private static void saveBookList(List<Book> bookList)
        {
            if (bookList != null)
            {
                // Serialisation happens when the work item runs, not when it is queued, so it
                // captures whatever the passed list holds at that moment.
                IOSTP.QueueWorkItem<List<Book>>((List<Book> bs) =>
                {
                    if (!System.IO.Directory.Exists(LocalManage.Path_books))
                    {
                        Directory.CreateDirectory(LocalManage.Path_books);
                    }
                    // Locking the shared Path_books string keeps two queued saves from writing the
                    // index file at the same time.
                    lock (Path_books)
                    {
                        LocalManage.WriteGzipFile(LocalManage.Path_books_db, JsonConvert.SerializeObject(bs));
                    }
                }, bookList);
            }
        }

        private static void CheckBookList(List<Book> bs)
        {
            // The first unchecked book with a given MD claims all unchecked books with that MD in
            // list order, and every one after the first is flagged as a repeat. Example: MDs a, b,
            // a, a mark entries 0, 2 and 3 as checked and flag 2 and 3.
            foreach (var book in bs)
            {
                if (!book.IsChecked)
                {
                    List<Book> findList = bs.FindAll(b => b.MD == book.MD && !b.IsChecked);
                    for (int c = findList.Count, i = 0; i < c; i++)
                    {
                        Book tmp = findList[i];
                        tmp.IsChecked = true;
                        if (i > 0)
                        {
                            tmp.IsReapter = true;
                        }
                    }
                }
            }

            // Repeats are removed by reference after the scan, because removing inside the foreach
            // would invalidate its enumerator; each one's BKey is passed to DeleteDirectoryByKey
            // unless a kept book shares it.
            List<Book> check_books = bs.FindAll(b => b.IsReapter);
            int check_books_count = check_books.Count;
            if (check_books_count > 0)
            {
                for (int o = 0; o < check_books_count; o++)
                {
                    Book tmp_b = check_books[o];
                    //remove
                    bs.Remove(tmp_b);
                    //clean: a kept book with the same BKey still uses that folder
                    if (!bs.Exists(b => b.BKey == tmp_b.BKey))
                    {
                        LocalManage.DeleteDirectoryByKey(tmp_b.BKey);
                    }
                }
            }
        }

        #endregion
        #endregion

#region 获取方法

        #region 用于contents加载读取书架中的书

        /// <summary>
        /// 获取一个书架页面独有的队列
        /// </summary>
        /// <returns></returns>
        public static List<string> getBooksMd(List<Book> bs)
        {
            // Returns the MDs in the same order as the given list; null gives an empty list.
            List<string> planList = new List<string>();
            if (bs != null)
            {
                for (int c = bs.Count, i = 0; i < c; i++)
                {
                    planList.Add(bs[i].MD);
                }
            }
            return planList;
        }
        #endregion

        #region 用于检索书本

        /// <summary>
        /// 通过 md 检查该书籍是否已存在Books
        /// </summary>
        /// <param name="md"></param>
        /// <returns></returns>
        public static bool isExistsByMd(string md)
        {
            bool ret = false;
            // An empty library or an empty md returns false without scanning.
            if (LocalManage.Books.Count > 0 && !string.IsNullOrEmpty(md))
            {
                ret = LocalManage.Books.Exists(b => b.MD == md);
            }
            return ret;
        }
        /// <summary>
        /// 通过Books查找一本书
        /// </summary>
        /// <param name="md"></param>
        /// <returns></returns>
        public static Book getByMd(string md)
        {
            Book findBook = null;
            // Returns the first book with that MD, or null for an empty library, an empty md or no
            // match.
            if (LocalManage.Books.Count > 0 && !string.IsNullOrEmpty(md))
            {
                findBook = LocalManage.Books.Find(b => b.MD == md);
                if (findBook == null || string.IsNullOrEmpty(findBook.MD))
                {
                    findBook = null;
                }
            }
            return findBook;
        }
        /// <summary>
        /// 通过Books查找一本书
        /// </summary>
        /// <param name="bkey"></param>
        /// <returns></returns>
        public static Book getByKey(string bkey)
        {
            Book findBook = null;
            if (LocalManage.Books.Count > 0 && !string.IsNullOrEmpty(bkey))
            {
                // BKey is recomputed from MD for every book compared, so this lookup hashes each
                // entry until it finds a match.
                findBook = LocalManage.Books.Find(b => b.BKey == bkey);
                if (findBook == null || string.IsNullOrEmpty(findBook.MD))
                {
                    findBook = null;
                }
            }
            return findBook;
        }
        #endregion

#endregion

#endregion

#region 其它
        public static string FilterText(string v)
        {
            Regex reg = new Regex(@"()", RegexOptions.IgnoreCase | RegexOptions.Multiline);
            // Two or more consecutive semicolon-space pairs become a line break followed by an
            // indent of spaces.
            Regex reg2 = new Regex(@"(; ){2,}", RegexOptions.IgnoreCase | RegexOptions.Multiline);
            // br tags are turned into line breaks before the general tag pattern runs, because
            // that pattern would otherwise delete them.
            Regex reg3 = new Regex(@"<br[^>]*>", RegexOptions.IgnoreCase | RegexOptions.Multiline);
            // Removes non-breaking spaces and any remaining tag, e.g. <b>x</b> becomes x.
            Regex reg4 = new Regex(@"(\xa0)|(<[^>]+>)", RegexOptions.IgnoreCase | RegexOptions.Multiline);
            Regex reg5 = new Regex(@"(?<!\r)\n", RegexOptions.IgnoreCase | RegexOptions.Multiline);

            v = reg.Replace(v, "");
            v = reg2.Replace(v, "\r\n         ");
            v = reg3.Replace(v, "\r\n");
            v = reg4.Replace(v, "");
            v = reg5.Replace(v, "\r\n");
            return v;
        }
        /// <summary>
        /// 获取书计时字串
        /// </summary>
        /// <param name="ts"></param>
        /// <returns></returns>
        public static string getWatchString(System.TimeSpan ts)
        {
            // Seconds are rounded up when any milliseconds remain, e.g. 1 hour 2 minutes 3.5
            // seconds gives 1小时2分4秒, and 2 minutes 0.2 seconds gives 2分1秒; 59.5 seconds
            // carries into the next minute.
            if (ts.Milliseconds > 0)
            {
                ts = ts.Add(TimeSpan.FromMilliseconds(1000 - ts.Milliseconds));
            }
            int s = ts.Seconds;
            // Larger units are left out when they are zero, so 45 seconds shows only 45秒.
            if (ts.Hours > 0)
            {
                return string.Format("{0}小时{1}分{2}秒", ts.Hours, ts.Minutes, s);
            }
            else if (ts.Minutes > 0)
            {
                return string.Format("{0}分{1}秒", ts.Minutes, s);
            }
            return string.Format("{0}秒", s);
        }
        public static void loadCfg()
        {
            // Points the settings at YouBook.ini under the base path, replacing the relative name
            // given in the IniCfg constructor, before opening it.
            Cfg.FileName = LocalManage.Path_base + "YouBook.ini";
            Cfg.Open();
        }
        public static void saveCfg()
        {
            // Reopening straight after Close keeps Cfg usable for later reads and writes.
            Cfg.Close();
            loadCfg();
        }
        public static void InitBooks(bool isCheck){
            // Replaces the shared list outright; books held only in the old list are no longer in
            // memory.
            Books = loadBookList(isCheck);
        }
#endregion
    }
}

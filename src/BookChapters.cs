/*
 * The content of a book's chapter file: its chapter list, which the library check cleans of
 * repeated chapters and whose read chapters get their files deleted.
 */
using System.Collections.Generic;

namespace YouData
{
    public class BookChapters
    {
        public BookChapters()
        {
            BookChapterList = new List<Chapter>();
        }

        public List<Chapter> BookChapterList { get; set; }

        /// <summary>
        /// 核查章节: 去掉重复的cmd(保留第一个), 删除已清理章节的文件
        /// </summary>
        /// <param name="book"></param>
        public void CheckChapterList(Book book)
        {
            HashSet<string> cmds = new HashSet<string>();
            BookChapterList.RemoveAll((Chapter c) => !cmds.Add(c.CMD));
            BookChapterList.ForEach(delegate(Chapter c) {
                if (c.IsDel)
                {
                    c.DeleteFile(book.BKey);
                }
            });
        }
    }
}

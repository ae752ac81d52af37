/*
 * One chapter of a book: the ChapterBasic fields plus its place in the book and the mark that
 * Book.CleanChapterList sets on chapters already read, whose file is then deleted.
 */
using System.IO;

namespace YouData
{
    public class Chapter : ChapterBasic
    {
        /// <summary>
        /// 章节在书中的位置
        /// </summary>
        public int Offset { get; set; }

        /// <summary>
        /// 是否已清理(文件待删除)
        /// </summary>
        public bool IsDel { get; set; }

        /// <summary>
        /// 删除本章节的文件
        /// </summary>
        /// <param name="bkey"></param>
        public void DeleteFile(string bkey)
        {
            string path = string.Format(LocalManage.Path_chapter, bkey, CMD);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }
}

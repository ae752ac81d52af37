using System;
using System.Collections.Generic;
using System.IO;
using Xunit;
using YouData;

// LocalManage keeps static state (paths, Books, the IO pool): the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace YouData.Tests
{
    /// <summary>
    /// Makes one temporary data folder the current directory before LocalManage is first touched,
    /// as the reader program does at start.
    /// </summary>
    public abstract class LibraryTest
    {
        static readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        protected LibraryTest()
        {
            Environment.CurrentDirectory = Folder;
        }

        protected static Book NewBook(string md, string type, params string[] cmds)
        {
            Book book = new Book { MD = md, Title = "书" + md, Author = "作者", TypeName = type };
            for (int i = 0; i < cmds.Length; i++)
            {
                book.ChapterList.Add(new Chapter { CMD = cmds[i], Title = "第" + (i + 1) + "章", Offset = i + 1 });
            }
            return book;
        }

        protected static string ChapterFile(Book book, string cmd)
        {
            string path = string.Format(LocalManage.Path_chapter, book.BKey, cmd);
            File.WriteAllText(path, "正文");
            return path;
        }

        protected static void Save(params Book[] books)
        {
            LocalManage.Books = new List<Book>(books);
            LocalManage.SaveAllBooks();
            LocalManage.IOSTP.WaitForIdle();
        }
    }
}

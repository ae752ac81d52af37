/*
 * Does the reader program's part at start: picks the data folder, loads the settings, starts the
 * library, optionally adds books from a JSON list of BookInfo, and prints the shelf by genre.
 * Usage: Example.exe DATA_FOLDER [BOOKS.json]
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using YouData;

class Program
{
    static void Main(string[] args)
    {
        string books = args.Length > 1 ? Path.GetFullPath(args[1]) : null;
        // LocalManage takes its paths from the current directory when it is first touched, which
        // may be as soon as a method that uses it is compiled: Start is compiled after this.
        Directory.CreateDirectory(args[0]);
        Environment.CurrentDirectory = Path.GetFullPath(args[0]);
        Start(books);
    }

    static void Start(string books)
    {
        Assembly exe = Assembly.GetExecutingAssembly();
        LocalManage.loadCfg();
        LocalManage.Init(FileVersionInfo.GetVersionInfo(exe.Location), exe.GetName().Version);

        if (books != null)
        {
            foreach (BookInfo info in JsonConvert.DeserializeObject<List<BookInfo>>(File.ReadAllText(books)))
            {
                if (!LocalManage.isExistsByMd(info.book.MD))
                {
                    info.book.ChapterList = info.chapter;
                    LocalManage.Books.Add(info.book);
                }
            }
            LocalManage.SaveAllBooks();
        }

        LocalManage.IOSTP.WaitForIdle();
        foreach (Book book in LocalManage.getByTypeOrder())
        {
            Console.WriteLine("{0}\t{1}\t{2}\t{3}", LocalManage.getTypeNameByMD(book.MD), book.Title, book.Author, book.ChapterList.Count);
        }
    }
}

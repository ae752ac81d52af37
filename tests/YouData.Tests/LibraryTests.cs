/*
 * Exercises the library's storage in the shared temporary folder. Books written by Save are read
 * back by InitBooks, and an emptied index gives an empty library. CleanChapterList marks read
 * chapters and deletes their files, DelBook removes a book from memory, index and disk, and
 * LoadCorver prefers a logo file over the bundled cover. Each test first replaces
 * LocalManage.Books through Save and waits for the IO pool.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Xunit;
using YouData;

namespace YouData.Tests
{
    public class LibraryTests : LibraryTest
    {
        [Fact]
        public void Saved_books_load_back_with_their_chapter_lists()
        {
            Save(NewBook("l-a", "玄幻", "c1", "c2"), NewBook("l-b", "武侠", "c1"));

            // InitBooks(false) reloads Books from the index that Save wrote, so the asserts check
            // what came back from disk, including the offsets 1 and 2 that NewBook assigned.
            LocalManage.InitBooks(false);

            Assert.Equal(new[] { "l-a", "l-b" }, LocalManage.getBooksMd(LocalManage.Books));
            Book a = LocalManage.getByMd("l-a");
            Assert.Equal("书l-a", a.Title);
            Assert.Equal("玄幻", a.TypeName);
            Assert.Equal(new[] { "c1", "c2" }, a.ChapterList.Select(c => c.CMD));
            Assert.Equal(new[] { 1, 2 }, a.ChapterList.Select(c => c.Offset));
        }

        [Fact]
        public void An_empty_index_loads_as_an_empty_library()
        {
            Save(NewBook("l-empty", "玄幻", "c1"));
            // Only the index is emptied; the book's own files stay on disk. An empty index must
            // still load as no books, without an exception.
            File.WriteAllText(LocalManage.Path_books_db, "");

            LocalManage.InitBooks(false);

            Assert.Empty(LocalManage.Books);
        }

        [Fact]
        public void CleanChapterList_deletes_only_chapters_before_the_last_read()
        {
            Book book = NewBook("l-clean", "玄幻", "c1", "c2", "c3");
            Save(book);
            string[] files = book.ChapterList.Select(c => ChapterFile(book, c.CMD)).ToArray();
            // With the last read offset at 3, the chapters at offsets 1 and 2 count as read. Their
            // files go and their IsDel marks are saved, while the chapter at offset 3 keeps its
            // file.
            book.lastReadOffSet = 3;

            book.CleanChapterList();

            Assert.Equal(new[] { false, false, true }, files.Select(File.Exists));
            // A fresh Book with only the MD reloads the chapter list from disk, which shows the
            // IsDel marks were saved and not only set in memory.
            Book reloaded = new Book { MD = "l-clean" };
            Assert.True(reloaded.loadChapterList(false));
            Assert.Equal(new[] { true, true, false }, reloaded.ChapterList.Select(c => c.IsDel));
        }

        [Fact]
        public void DelBook_removes_the_book_from_the_library_the_index_and_the_disk()
        {
            Book gone = NewBook("l-gone", "玄幻", "c1");
            Save(gone, NewBook("l-stays", "玄幻", "c1"));

            gone.DelBook();
            // The wait lets any work that DelBook queued on the IO pool finish before the folder
            // is checked.
            LocalManage.IOSTP.WaitForIdle();

            Assert.False(LocalManage.isExistsByMd("l-gone"));
            Assert.False(Directory.Exists(string.Format(LocalManage.Path_book, gone.BKey)));
            LocalManage.InitBooks(false);
            Assert.Equal(new[] { "l-stays" }, LocalManage.getBooksMd(LocalManage.Books));
        }

        [Fact]
        public void LoadCorver_uses_the_logo_else_the_bundled_cover()
        {
            Book book = NewBook("l-cover", "玄幻", "c1");
            Save(book);
            // With no logo file the bundled 120 by 160 cover comes back. After a 3 by 2 JPEG is
            // written as the logo, that size shows the logo was loaded instead.
            Assert.Equal(new Size(120, 160), book.LoadCorver().Size);

            using (MemoryStream jpg = new MemoryStream())
            {
                new Bitmap(3, 2).Save(jpg, ImageFormat.Jpeg);
                File.WriteAllBytes(string.Format(LocalManage.Path_book_logo, book.BKey), jpg.ToArray());
            }
            Assert.Equal(new Size(3, 2), book.LoadCorver().Size);
        }
    }
}

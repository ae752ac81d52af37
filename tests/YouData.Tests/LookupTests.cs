/*
 * Checks the in-memory lookups on LocalManage.Books and on a book's chapter list: finding by MD,
 * key and CMD, the empty, null and unknown cases, and how genre names are cleaned and grouped.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;
using YouData;

namespace YouData.Tests
{
    public class LookupTests : LibraryTest
    {
        [Fact]
        public void Books_and_chapters_are_found_by_md_key_and_cmd()
        {
            Book a = NewBook("k-a", "玄幻", "c1", "c2");
            // Books is set directly, without a save, and the lookups below work on that list.
            LocalManage.Books = new List<Book> { a, NewBook("k-b", "武侠") };

            Assert.Same(a.ChapterList[1], a.FindChapter("c2"));
            Assert.True(a.isExistsChapter("c1"));
            Assert.Same(a, LocalManage.getByMd("k-a"));
            Assert.Same(a, LocalManage.getByKey(a.BKey));
            Assert.True(LocalManage.isExistsByMd("k-b"));
            Assert.Equal(new[] { "k-a", "k-b" }, LocalManage.getBooksMd(LocalManage.Books));
        }

        [Fact]
        public void Empty_or_unknown_md_and_cmd_find_nothing()
        {
            Book a = NewBook("k-a", "玄幻", "c1");
            LocalManage.Books = new List<Book> { a };

            // Empty, null and unknown inputs give null, false or an empty result rather than an
            // exception, and an unknown MD's type name is the empty string.
            Assert.Null(a.FindChapter(""));
            Assert.Null(a.FindChapter("c9"));
            Assert.False(a.isExistsChapter(null));
            Assert.Null(LocalManage.getByMd(""));
            Assert.Null(LocalManage.getByMd("k-none"));
            Assert.Null(LocalManage.getByKey("0000"));
            Assert.False(LocalManage.isExistsByMd(null));
            Assert.Empty(LocalManage.getBooksMd(null));
            Assert.Equal("", LocalManage.getTypeNameByMD("k-none"));
        }

        [Fact]
        public void Books_are_grouped_by_genre_with_a_catch_all_group_last()
        {
            // TypeName is expected to read back cleaned: 武侠小说 as 武侠, and 玄幻 without the marks
            // around it.
            LocalManage.Books = new List<Book> { NewBook("g-prose", "散文"), NewBook("g-wx", "武侠小说"), NewBook("g-xh", "\ue40a玄幻\ue40b"), NewBook("g-qh", " 奇幻 ") };

            Assert.Equal("玄幻", LocalManage.getByMd("g-xh").TypeName);
            Assert.Equal("武侠", LocalManage.getByMd("g-wx").TypeName);
            // A genre maps to a group named by its members joined with dots, such as 仙侠.武侠, and a
            // genre in no group falls to 其他.
            Assert.Equal("仙侠.武侠", LocalManage.getTypeNameByMD("g-wx"));
            Assert.Equal("其他", LocalManage.getTypeNameByMD("g-prose"));
            // getByType takes a group name and keeps the order of Books, and the empty name
            // matches nothing.
            Assert.Equal(new[] { "g-xh", "g-qh" }, LocalManage.getBooksMd(LocalManage.getByType("玄幻.奇幻")));
            Assert.Equal(new[] { "g-prose" }, LocalManage.getBooksMd(LocalManage.getByType("其他")));
            Assert.Empty(LocalManage.getByType(""));
            // getByTypeOrder lists books group by group: 玄幻.奇幻 before 仙侠.武侠, and 其他 last, whatever
            // their order in Books.
            Assert.Equal(new[] { "g-xh", "g-qh", "g-wx", "g-prose" }, LocalManage.getBooksMd(LocalManage.getByTypeOrder()));
        }
    }
}

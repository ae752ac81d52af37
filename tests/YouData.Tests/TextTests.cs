/*
 * Checks LocalManage's text helpers: turning chapter HTML into plain lines, formatting elapsed
 * time, describing exceptions, and the gzip round trip for stored text.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using YouData;

namespace YouData.Tests
{
    public class TextTests : LibraryTest
    {
        [Fact]
        public void FilterText_turns_breaks_into_lines_and_drops_tags()
        {
            // The expected lines show </p>, <br/> and \n ending lines, and other tags and the
            // non-breaking space removed. Spaces stand before 第二段 where '; ; ' was, and lines end
            // in \r\n.
            string text = LocalManage.FilterText("<p>第一段</p>; ; 第二段<br/>第\xa0三<b>段</b>\n第四段");

            Assert.Equal(new[] { "第一段", "         第二段", "第三段", "第四段" }, text.Split('\n').Select(l => l.TrimEnd('\r')));
            Assert.Equal("甲\r\n乙", LocalManage.FilterText("甲\n乙"));
        }

        [Theory]
        [InlineData(1, 2, 3, 500, "1小时2分4秒")]
        [InlineData(0, 2, 0, 200, "2分1秒")]
        [InlineData(0, 0, 45, 0, "45秒")]
        public void getWatchString_leaves_out_empty_units_and_rounds_seconds_up(int h, int m, int s, int ms, string expected)
        {
            // Zero units are left out and leftover milliseconds round the seconds up: 1:02:03.500
            // gives 1小时2分4秒, and 0:02:00.200 gives 2分1秒.
            Assert.Equal(expected, LocalManage.getWatchString(new TimeSpan(0, h, m, s, ms)));
        }

        [Fact]
        public void ErrorMessage_describes_the_exception()
        {
            Assert.Contains("msg:坏了", LocalManage.ErrorMessage(new InvalidOperationException("坏了")));
        }

        [Fact]
        public void Stored_text_round_trips_and_empty_text_stays_empty()
        {
            string path = Path.Combine(Environment.CurrentDirectory, "gzip-test");
            // Empty or null input and a missing file each give the empty string, not an error.
            LocalManage.WriteGzipFile(path, "{\"book\":\"书名\"}");

            Assert.Equal("{\"book\":\"书名\"}", LocalManage.ReadGzipFile(path));
            Assert.Equal("", LocalManage.GZip(""));
            Assert.Equal("", LocalManage.UnGZip(null));
            Assert.Equal("", LocalManage.ReadGzipFile(path + "-missing"));
        }
    }
}

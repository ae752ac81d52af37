using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;
using YouData;

namespace YouData.Tests
{
    public class StartTests : LibraryTest
    {
        /// <summary>
        /// Saves the given version through the settings before Init runs, and waits for the IO pool
        /// so that any work Init queued is done before the asserts.
        /// </summary>
        static void Init(string storedVersion)
        {
            LocalManage.loadCfg();
            LocalManage.Cfg.MyFileVersion = storedVersion;
            LocalManage.saveCfg();
            FileVersionInfo fileVersion = FileVersionInfo.GetVersionInfo(typeof(StartTests).Assembly.Location);
            LocalManage.Init(fileVersion, typeof(StartTests).Assembly.GetName().Version);
            LocalManage.IOSTP.WaitForIdle();
        }

        [Fact]
        public void Init_below_version_4_checks_the_library_and_stores_the_running_version()
        {
            // The kept book has c1 twice plus a read c2 whose file exists. s-twice is saved twice,
            // and s-nochapters has no chapters.
            Book kept = NewBook("s-kept", "玄幻", "c1", "c1", "c2");
            kept.ChapterList[2].IsDel = true;
            Save(kept, NewBook("s-twice", "武侠", "c1"), NewBook("s-twice", "武侠", "c1"), NewBook("s-nochapters", "武侠"));
            string read = ChapterFile(kept, "c2");

            Init("1.3.0.0");

            // After the check the repeated c1 is gone, and the read c2 stays in the list with only
            // its file deleted.
            Assert.Equal(new[] { "c1", "c2" }, LocalManage.getByMd("s-kept").ChapterList.Select(c => c.CMD));
            Assert.False(File.Exists(read));
            Assert.Equal(1, LocalManage.Books.Count(b => b.MD == "s-twice"));
            Assert.True(File.Exists(string.Format(LocalManage.Path_book_db, LocalManage.getByMd("s-twice").BKey)));
            Assert.False(LocalManage.isExistsByMd("s-nochapters"));
            // The running file version replaces the stored one both in Cfg and in the INI file
            // that Configuration.Close writes.
            string running = FileVersionInfo.GetVersionInfo(typeof(StartTests).Assembly.Location).FileVersion;
            Assert.Equal(running, LocalManage.Cfg.MyFileVersion);
            Assert.Contains("FileVersion = " + running, File.ReadAllText(LocalManage.Cfg.FileName));
        }

        [Theory]
        [InlineData("0.3.9.9", true)]
        [InlineData("2.4.0.0", false)]
        [InlineData("x.y.z.w", true)]
        [InlineData("1.3", false)]
        public void Init_checks_only_for_four_part_versions_below_x_4(string storedVersion, bool checks)
        {
            Save(NewBook("v-book", "玄幻", "c1", "c1"));

            Init(storedVersion);

            // The saved book has c1 twice, so one chapter left shows the check ran and two show it
            // was skipped.
            Assert.Equal(checks ? 1 : 2, LocalManage.getByMd("v-book").ChapterList.Count);
        }

        [Fact]
        public void Settings_come_back_from_the_file_with_numbers_clamped()
        {
            // Out-of-range numbers are expected back clamped: Times 500 as 360, Speed 0 as 1 and
            // CodeTxt 9 as 3, while Key 70 is kept.
            LocalManage.loadCfg();
            LocalManage.Cfg.Fontfamily = "宋体";
            LocalManage.Cfg.EnableKeys = true;
            LocalManage.Cfg.Key = 70;
            LocalManage.Cfg.Times = 500;
            LocalManage.Cfg.Speed = 0;
            LocalManage.Cfg.CodeTxt = 9;
            LocalManage.saveCfg();

            // A new IniCfg makes the values come from the file, not from the object just saved.
            // AutoUpdate, never set here, reads back false.
            LocalManage.Cfg = new IniCfg();
            LocalManage.loadCfg();

            Assert.Equal("宋体", LocalManage.Cfg.Fontfamily);
            Assert.True(LocalManage.Cfg.EnableKeys);
            Assert.False(LocalManage.Cfg.AutoUpdate);
            Assert.Equal(70, LocalManage.Cfg.Key);
            Assert.Equal(360, LocalManage.Cfg.Times);
            Assert.Equal(1, LocalManage.Cfg.Speed);
            Assert.Equal(3, LocalManage.Cfg.CodeTxt);
        }
    }
}

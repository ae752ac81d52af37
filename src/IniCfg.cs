/*
 * Holds the reader's user settings as typed properties that the ConfigurationPattern base class
 * binds to an INI file. Each property carries its section, key and default in an attribute, and
 * the properties are grouped into themes, hot key, auto update, closing, auto scroll, auto paging,
 * text import and the stored file version. Several getters clamp their field into a fixed range
 * and write the clamped value back, so an out-of-range number from the file is corrected the first
 * time it is read. LocalManage keeps one shared instance and sets its file name before opening it.
 */
using ConfigurationPattern;
using ConfigurationPattern.Patterns.Ini;

namespace YouData
{
    [ConfigurationPattern.ConfigurationPattern(TPattern.Ini, "Setting")]
    public class IniCfg : Configuration
    {
        /// <summary>
        /// Passes only the relative file name; LocalManage.loadCfg later replaces it with a path
        /// under the working directory before Open is called.
        /// </summary>
        public IniCfg()
            : base(MY_INI_CFG_PATH)
        {
        }

        #region 配置项
        private const string MY_INI_CFG_PATH = "YouBook.ini";

        /// <summary>
        /// Theme settings are kept as strings, including numeric-looking ones such as Fontsize and
        /// Lineheight, so callers must parse them.
        /// </summary>
        string theme = "0";
        [Key("Theme", "0"), Section("Themes")]
        public string Theme
        {
            get { return theme; }
            set { theme = value; }
        }

        string fontfamily = "微软雅黑";
        [Key("Fontfamily", "微软雅黑"), Section("Themes")]
        public string Fontfamily
        {
            get { return fontfamily; }
            set { fontfamily = value; }
        }

        string fontsize = "18";
        [Key("Fontsize", "18"), Section("Themes")]
        public string Fontsize
        {
            get { return fontsize; }
            set { fontsize = value; }
        }

        string lineheight = "180";
        [Key("Lineheight", "180"), Section("Themes")]
        public string Lineheight
        {
            get { return lineheight; }
            set { lineheight = value; }
        }

        bool enableKeys = false;
        /// <summary>
        /// Enable is also the key name under AutoUpdate; the two entries are told apart only by
        /// their sections.
        /// </summary>
        [Key("Enable", false), Section("HotKey")]
        public bool EnableKeys
        {
            get { return enableKeys; }
            set { enableKeys = value; }
        }

        /// <summary>
        /// Key and Modifier are stored as raw integers with no range check.
        /// </summary>
        int key = 65;
        [Key("Key", 65), Section("HotKey")]
        public int Key
        {
            get { return key; }
            set { key = value; }
        }

        int modifier = 0;
        [Key("Modifier", 0), Section("HotKey")]
        public int Modifier
        {
            get { return modifier; }
            set { modifier = value; }
        }

        bool autoUpdate = false;
        [Key("Enable", false), Section("AutoUpdate")]
        public bool AutoUpdate
        {
            get { return autoUpdate; }
            set { autoUpdate = value; }
        }

        int times = 120;
        [Key("Interval", 120), Section("AutoUpdate")]
        public int Times
        {
            // Clamps the update interval to 30 through 360 on every read and keeps the result,
            // e.g. a file value of 500 is returned and stored as 360, and 10 becomes 30.
            get
            {
                if (times > 360)
                {
                    times = 360;
                }
                else if (times < 30)
                {
                    times = 30;
                }
                return times;
            }
            set { times = value; }
        }

        bool dohide = false;
        /// <summary>
        /// The section is named Closee exactly as written here; renaming it changes which INI
        /// section the value is read from.
        /// </summary>
        [Key("Hide", false), Section("Closee")]
        public bool DoHide
        {
            get { return dohide; }
            set { dohide = value; }
        }

        int speed = 40;
        [Key("Speed", 40), Section("AutoScroll")]
        public int Speed
        {
            // Clamps the scroll speed into 1 to 100 and stores it back, so 0 reads as 1 and 250 as
            // 100.
            get
            {
                int min = 1;
                int max = 100;
                if (speed > max)
                {
                    speed = max;
                }
                else if (speed < min)
                {
                    speed = min;
                }
                return speed;
            }
            set { speed = value; }
        }

        bool autoScroll = true;
        [Key("AutoScroll", true), Section("AutoPage")]
        public bool AutoScroll
        {
            get { return autoScroll; }
            set { autoScroll = value; }
        }

        bool keyPress = true;
        [Key("KeyPress", true), Section("AutoPage")]
        public bool KeyPress
        {
            get { return keyPress; }
            set { keyPress = value; }
        }

        int filter_txt = 2;
        [Key("Filter", 2), Section("TxtFile")]
        public int FilterTxt
        {
            // Only 1 and 2 are allowed; anything larger reads as 2 and anything smaller as 1.
            get
            {
                if (filter_txt > 2)
                {
                    filter_txt = 2;
                }
                else if (filter_txt < 1)
                {
                    filter_txt = 1;
                }
                return filter_txt;
            }
            set { filter_txt = value; }
        }

        int code_txt = 1;
        [Key("Code", 1), Section("TxtFile")]
        public int CodeTxt
        {
            // Limited to 1 through 3 on read, with the clamped value kept in the field.
            get
            {
                if (code_txt > 3)
                {
                    code_txt = 3;
                }
                else if (code_txt < 1)
                {
                    code_txt = 1;
                }
                return code_txt;
            }
            set { code_txt = value; }
        }

        int allinone_txt = 1;
        [Key("InOne", 1), Section("TxtFile")]
        public int AllInOneTxt
        {
            // Same 1 to 2 clamp as FilterTxt.
            get
            {
                if (allinone_txt > 2)
                {
                    allinone_txt = 2;
                }
                else if (allinone_txt < 1)
                {
                    allinone_txt = 1;
                }
                return allinone_txt;
            }
            set { allinone_txt = value; }
        }

        string m_txtpath = "";
        /// <summary>
        /// The key name is lowercase path, unlike the capitalised keys around it.
        /// </summary>
        [Key("path", ""), Section("TxtFile")]
        public string PathTxt
        {
            get { return m_txtpath; }
            set { m_txtpath = value; }
        }

        string m_fileversion = "0.1.0.0";
        /// <summary>
        /// LocalManage.Init parses this as four dot-separated integers to decide whether to run the
        /// library check, then overwrites it with the running program's file version.
        /// </summary>
        [Key("FileVersion", "0.1.0.0"), Section("Version")]
        public string MyFileVersion
        {
            get { return m_fileversion; }
            set { m_fileversion = value; }
        }
        #endregion
    }
}

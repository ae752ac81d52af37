/*
 * Stand-in for the ConfigurationPattern library, which no registry serves. Only the members that
 * YouData.IniCfg uses: the class and property attributes, and a Configuration base class whose
 * Open and Close bind the properties that carry a Key and a Section to an INI file. Reading and
 * writing the file is handed on to ini-parser-netstandard.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using IniParser;
using IniParser.Model;

namespace ConfigurationPattern
{
    public enum TPattern
    {
        Ini
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ConfigurationPatternAttribute : Attribute
    {
        public ConfigurationPatternAttribute(TPattern pattern, string name)
        {
        }
    }
}

namespace ConfigurationPattern.Patterns.Ini
{
    [AttributeUsage(AttributeTargets.Property)]
    public class KeyAttribute : Attribute
    {
        public KeyAttribute(string key, object defaultValue)
        {
            Key = key;
            DefaultValue = defaultValue;
        }

        public string Key { get; private set; }
        public object DefaultValue { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class SectionAttribute : Attribute
    {
        public SectionAttribute(string section)
        {
            Section = section;
        }

        public string Section { get; private set; }
    }

    public abstract class Configuration
    {
        protected Configuration(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; set; }

        /// <summary>
        /// Reads FileName when it exists; a key that the file lacks takes the attribute's default.
        /// </summary>
        public void Open()
        {
            IniData data = File.Exists(FileName) ? new FileIniDataParser().ReadFile(FileName, Encoding.UTF8) : new IniData();
            ForEachKey((property, section, key) =>
            {
                object value = data[section.Section][key.Key] ?? key.DefaultValue;
                property.SetValue(this, Convert.ChangeType(value, property.PropertyType, CultureInfo.InvariantCulture), null);
            });
        }

        /// <summary>
        /// Writes every bound property, read through its getter, to FileName in UTF-8.
        /// </summary>
        public void Close()
        {
            IniData data = new IniData();
            ForEachKey((property, section, key) =>
            {
                data[section.Section][key.Key] = Convert.ToString(property.GetValue(this, null), CultureInfo.InvariantCulture);
            });
            new FileIniDataParser().WriteFile(FileName, data, Encoding.UTF8);
        }

        void ForEachKey(Action<PropertyInfo, SectionAttribute, KeyAttribute> action)
        {
            foreach (PropertyInfo property in GetType().GetProperties())
            {
                SectionAttribute section = (SectionAttribute)Attribute.GetCustomAttribute(property, typeof(SectionAttribute));
                KeyAttribute key = (KeyAttribute)Attribute.GetCustomAttribute(property, typeof(KeyAttribute));
                if (section != null && key != null)
                {
                    action(property, section, key);
                }
            }
        }
    }
}

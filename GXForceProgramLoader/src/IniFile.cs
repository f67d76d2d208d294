using System;
using System.Collections.Generic;
using System.IO;

namespace GX_Force_Program_Loader
{
    /// <summary>
    /// Settings file of "[SECTION]" lines followed by "KEY=VALUE" lines, read at every get and
    /// written at every set, so a value set is in the file at once. Section and key names compare
    /// case-insensitively.
    /// </summary>
    public class IniFile
    {
        private string m_Path;

        public IniFile(string path)
        {
            m_Path = path;
        }

        /// <summary>
        /// A missing key reads as "".
        /// </summary>
        public string this[string section, string key]
        {
            get { return GetValue(section, key, ""); }
            set
            {
                List<string> _lines = ReadLines();
                int _sectionEnd;
                int _keyIndex = FindKey(_lines, section, key, out _sectionEnd);
                string _line = key + "=" + value;

                if (_keyIndex >= 0)
                {
                    _lines[_keyIndex] = _line;
                }
                else if (_sectionEnd >= 0)
                {
                    _lines.Insert(_sectionEnd, _line);
                }
                else
                {
                    _lines.Add("[" + section + "]");
                    _lines.Add(_line);
                }
                File.WriteAllLines(m_Path, _lines);
            }
        }

        public string GetValue(string section, string key, string defaultValue)
        {
            List<string> _lines = ReadLines();
            int _sectionEnd;
            int _keyIndex = FindKey(_lines, section, key, out _sectionEnd);
            if (_keyIndex < 0)
            {
                return defaultValue;
            }
            return _lines[_keyIndex].Substring(_lines[_keyIndex].IndexOf('=') + 1).Trim();
        }

        private List<string> ReadLines()
        {
            return File.Exists(m_Path) ? new List<string>(File.ReadAllLines(m_Path)) : new List<string>();
        }

        /// <summary>
        /// Index of the key's line, or -1; sectionEnd is the index after the section's last
        /// key line, or -1 when the section is missing.
        /// </summary>
        private static int FindKey(List<string> lines, string section, string key, out int sectionEnd)
        {
            bool _inSection = false;
            sectionEnd = -1;
            for (int i = 0; i < lines.Count; i++)
            {
                string _line = lines[i].Trim();
                if (_line.StartsWith("[") && _line.EndsWith("]"))
                {
                    _inSection = string.Equals(_line.Substring(1, _line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                    if (_inSection)
                    {
                        sectionEnd = i + 1;
                    }
                }
                else if (_inSection && _line.Contains("="))
                {
                    sectionEnd = i + 1;
                    if (string.Equals(_line.Substring(0, _line.IndexOf('=')).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    {
                        return i;
                    }
                }
            }
            return -1;
        }
    }
}

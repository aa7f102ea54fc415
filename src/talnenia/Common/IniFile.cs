/*
 * Reads a whole INI text file once, at construction, into a list of named sections, each a
 * dictionary from key to value, and answers lookups from that list. Reader.Read does the parsing,
 * and every getter goes through GetSection, which compares section names ignoring case and returns
 * the first match. Key lookup inside a section uses the dictionary's default comparer, so keys are
 * case-sensitive. A missing file gives no sections, so lookups return their defaults or empty
 * arrays.
 */
using System.Collections.Generic;
using System.Linq;

namespace talnenia.Common
{
    /// <summary>
    /// Simple implementation of Ini-file. 
    /// You can read sections and values, but it's not able to write it.
    /// </summary>
    public class IniFile
    {
        private readonly List<Section> _sections;
        public IniFile(string file)
        {
            _sections = Reader.Read(file);
        }

        #region Properties
        public List<Section> Sections { get { return _sections; } }
        public Section this[string section] { get { return GetSection(section); } }

        #endregion

        #region Get values
        public string GetValue(string section, string key, string @default = null)
        {
            Section s = this.GetSection(section);
            if (s != null)
            {
                if (s.ContainsKey(key))
                {
                    return s[key];
                }
            }
            // The default is returned both when the section is absent and when the section lacks
            // the key.
            return @default;
        }
        public string[] GetKeys(string section)
        {
            Section s = this.GetSection(section);

            if (s == null) return new string[] { };
            return s.Keys.ToArray();
        }
        #endregion

        public bool ContainsSection(string section)
        {
            return GetSection(section) != null;
        }

        public Section GetSection(string section)
        {
            foreach (var s in Sections)
            {
                // Because case is ignored, a file header "[General]" is found by
                // GetSection("general"). If two sections share a name, only the first one is ever
                // returned.
                if (string.Compare(s.Name, section, true) == 0)
                {
                    return s;
                }
            }

            return null;
        }

        public string[] GetSectionNames()
        {
            var result = new List<string>();
            foreach (var s in Sections)
            {
                result.Add(s.Name);
            }
            return result.ToArray();
        }

        #region INI Reader

        public class Reader
        {
            public static List<Section> Read(string file)
            {
                var sections = new List<Section>();
                try
                {
                    Section section = null;
                    if (!System.IO.File.Exists(file)) return sections;
                    var tx = System.IO.File.ReadAllText(file);
                    // Both CRLF and LF-only files split into lines.
                    var all = tx.Split(new string[] { "\r\n", "\n" },
                        System.StringSplitOptions.RemoveEmptyEntries);
                    // Each line is trimmed and blank lines are skipped before any test, so
                    // indented headers and keys are still recognized.
                    foreach (var line in all.Where(x => !string.IsNullOrWhiteSpace(x)).Select(x => x.Trim()))
                    {
                        // Lines starting with ';' are comments and are ignored.
                        if (line.StartsWith(";", System.StringComparison.InvariantCultureIgnoreCase)) continue;
                        if (line.StartsWith("[", System.StringComparison.InvariantCultureIgnoreCase) &&
                            line.EndsWith("]", System.StringComparison.InvariantCultureIgnoreCase))
                        {
                            // The name is the text between the first character and the last ']'.
                            // For "[Main]", LastIndexOf gives 5, and Substring(1, 4) yields
                            // "Main".
                            section = new Section(line.Substring(1, line.LastIndexOf("]") - 1));
                            sections.Add(section);
                            continue;
                        }

                        // The line is split at the first '=' only, and neither part is trimmed.
                        // For "x = a=b" the key is "x " and the value is " a=b".
                        var m = line.IndexOf("=");
                        if (m == -1) continue;

                        // Setting through the indexer means a key repeated in the same section
                        // keeps only its last value.
                        section[line.Substring(0, m)] = line.Substring(m + 1);
                    }
                }
                catch { }
                return sections;
            }
        }
        #endregion

        public class Section : Dictionary<string, string>
        {
            private string _name = null;
            public Section(string name)
            {
                Name = name;
            }

            public string Name
            {
                get { return _name; }
                set { _name = value; }
            }
        }
    }
}

// Stand-in for the Crosstales Bad Word Filter (Crosstales.BWF.Manager.BadWordManager): the words are
// read once from the word list file Crosstales/badwords.txt beside the program (one a line), and a
// text is searched for each of them, ignoring case.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Crosstales.BWF.Manager
{
    public static class BadWordManager
    {
        private static string[] _words;

        private static readonly string WordListPath = Path.Combine(AppContext.BaseDirectory, "Crosstales", "badwords.txt");

        /// <summary>Every bad word found in the text, as it is written there.</summary>
        public static List<string> GetAll(string text)
        {
            if (_words == null)
                _words = File.ReadAllLines(WordListPath).Select(w => w.Trim()).Where(w => w.Length > 0 && !w.StartsWith("#")).ToArray();
            var found = new List<string>();
            if (string.IsNullOrEmpty(text)) return found;
            foreach (string word in _words)
            {
                int at = text.IndexOf(word, StringComparison.OrdinalIgnoreCase);
                if (at >= 0) found.Add(text.Substring(at, word.Length));
            }
            return found;
        }
    }
}

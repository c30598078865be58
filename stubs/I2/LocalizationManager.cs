// Stand-in for I2 Localization (I2.Loc): the current language, and the terms of the project's table
// Resources/I2Languages.csv (Key,English,French), shipped with the main code.
using System;
using System.IO;
using System.Linq;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static string[][] terms;

        public static string CurrentLanguage { get; set; } = "English";

        // The term in the current language; null when the table does not hold it.
        public static string GetTranslation(string term)
        {
            terms ??= File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "I2Languages.csv")).Select(line => line.Split(',')).ToArray();
            int column = Array.IndexOf(terms[0], CurrentLanguage);
            string[] row = terms.FirstOrDefault(r => r[0] == term);
            return row == null || column < 1 ? null : row[column];
        }
    }
}

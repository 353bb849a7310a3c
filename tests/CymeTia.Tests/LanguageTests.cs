using CymeTia.Langs.Localization;
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace CymeTia.Tests
{
    public class LanguageTests
    {
        /// <summary>
        /// Every text key the program asks for (GetTextValue("...") in code, LanguageConverter's
        /// ConverterParameter in XAML) has its own text in both language files.
        /// </summary>
        [Theory]
        [InlineData("zh_cn")]
        [InlineData("en_us")]
        public void LanguageFileAnswersEveryKeyTheCodeAsks(string language)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "001_CymeTia", "src")))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            }
            var pattern = new Regex(@"GetTextValue\(""(\w+)""\)|LanguageConverter\}, ConverterParameter=(\w+)");
            var keys = Directory.EnumerateFiles(Path.Combine(dir, "001_CymeTia", "src"), "*.*", SearchOption.AllDirectories)
                .Where(f => f.EndsWith(".cs") || f.EndsWith(".xaml"))
                .SelectMany(f => pattern.Matches(File.ReadAllText(f)).Cast<Match>())
                .Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value)
                .Distinct().ToList();
            Assert.NotEmpty(keys);

            var defn = new UILanguageDefn(language);
            // A missing key comes back as the key itself.
            Assert.Empty(keys.Where(k => defn.GetTextValue(k) == k || string.IsNullOrWhiteSpace(defn.GetTextValue(k))));
        }
    }
}

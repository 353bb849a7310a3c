/*
 * Loads one UI language as a flat key-to-text map from a JSON file next to the executable and
 * looks up text by key, falling back to the key itself.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace CymeTia.Langs.Localization
{
    /// <summary>
    /// 界面语言：读取程序目录 Langs\{语言}.json（键 → 文字）
    /// </summary>
    public class UILanguageDefn
    {
        private readonly Dictionary<string, string> texts;

        /// <summary>
        /// 语言名，如 zh_cn、en_us
        /// </summary>
        public string Language { get; private set; }

        public UILanguageDefn(string language)
        {
            Language = language;
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Langs", language + ".json");
            // The file is read once in the constructor, so a missing or malformed file throws here
            // rather than at lookup.
            texts = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path));
        }

        /// <summary>
        /// 取键对应的文字，没有该键时返回键本身
        /// </summary>
        public string GetTextValue(string key)
        {
            // A null key returns null and an unknown key comes back unchanged, so a missing entry
            // shows its key on screen.
            return key != null && texts.TryGetValue(key, out string value) ? value : key;
        }
    }
}

using System.Text.RegularExpressions;

namespace CymeTia.Helper
{
    /// <summary>
    /// HTML 解析
    /// </summary>
    public static class HtmlHelper
    {
        /// <summary>
        /// 取得 HTML 中所有图片的 src，按出现顺序
        /// </summary>
        public static string[] GetHtmlImageUrlList(string html)
        {
            Regex regImg = new Regex(@"<img\b[^<>]*?\bsrc\s*=\s*[""']?\s*(?<imgUrl>[^\s""'<>]*)[^<>]*?/?\s*>", RegexOptions.IgnoreCase);
            MatchCollection matches = regImg.Matches(html ?? string.Empty);
            string[] urls = new string[matches.Count];
            for (int i = 0; i < matches.Count; i++)
                urls[i] = matches[i].Groups["imgUrl"].Value;
            return urls;
        }
    }
}

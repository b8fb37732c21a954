using System.Globalization;
using System.Linq;
using System.Text;

namespace CustomExtensions
{
    public static class StringExtensions
    {
        /// <summary>The text with accents taken off its letters (é -> e), so searches match either spelling.</summary>
        public static string RemoveDiacritics(this string text)
        {
            return new string(text.Normalize(NormalizationForm.FormD).Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark).ToArray())
                .Normalize(NormalizationForm.FormC);
        }
    }
}

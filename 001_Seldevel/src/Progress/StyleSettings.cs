/*
 * Holds two stylesheet strings exposed as settings properties, plus a check that both are filled
 * in.
 */
using Seldevel.Common;
using Seldevel.Settings;

namespace Progress
{
    public class StyleSettings
    {
        private string css;
        private string secondaryStylesheet;

        [Setting("", ProductOS.NotSpecified, true)]
        public string Css
        {
            get
            {
                return this.css;
            }
            set
            {
                this.css = value;
            }
        }

        [Setting("", ProductOS.NotSpecified, true)]
        public string SecondaryStylesheet
        {
            get
            {
                return this.secondaryStylesheet;
            }
            set
            {
                this.secondaryStylesheet = value;
            }
        }

        /// <summary>
        /// Returns true when both stylesheets hold non-blank text.
        /// </summary>
        public bool HasBothStylesheets()
        {
            // Null, empty and whitespace-only text all count as blank, so a stylesheet of only
            // spaces or newlines makes this false; the second check is skipped when the first
            // already fails.
            return !string.IsNullOrWhiteSpace(Css) && !string.IsNullOrWhiteSpace(SecondaryStylesheet);
        }
    }
}

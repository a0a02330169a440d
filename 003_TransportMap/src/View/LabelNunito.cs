/*
 * Label whose NunitoStyle picks a Nunito font by suffix; for example, NUNITO_BOLD gives FontFamily
 * "Nunito-Bold".
 */
using Xamarin.Forms;

namespace TransportMap.View
{
    public class LabelNunito : Label
    {
        public const string NUNITO_BLACK = "Black";
        public const string NUNITO_BOLD = "Bold";
        public const string NUNITO_EXTRA_BOLD = "ExtraBold";
        public const string NUNITO_EXTRA_LIGHT = "ExtraLight";
        public const string NUNITO_LIGHT = "Light";
        public const string NUNITO_REGULAR = "Regular";
        public const string NUNITO_SEMI_BOLD = "SemiBold";

        private string nunitoStyle = NUNITO_REGULAR;

        public LabelNunito()
        {
            // Runs the setter so FontFamily is Nunito-Regular even if NunitoStyle is never set.
            NunitoStyle = NUNITO_REGULAR;
        }

        public string NunitoStyle
        {
            get => nunitoStyle;
            set
            {
                // Any string is accepted, not just the constants.
                nunitoStyle = value;
                FontFamily = $"Nunito-{nunitoStyle}";
            }
        }
    }
}

/*
 * Holds the shared current language code, initially the default "en".
 */
namespace Resources
{

public class Language
{
    public const string DEFAULT_LANG = "en";
    public static string Current {get; set;} = Language.DEFAULT_LANG;
}

}

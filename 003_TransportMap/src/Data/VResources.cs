/*
 * Static wrappers that look up a string resource by tag, and set the current language and return
 * it.
 */
namespace TransportMap.Data
{
    public class VResources
    {
        static public string Get(string tag)
        {
            return Resources.StringResources.Get(tag);
        }

        static public string SetLang(string lang)
        {
            Resources.Language.Current = lang;
            return lang;
        }
    }
}

/*
 * Resolves string tags by handing each one straight to StringResources.Get.
 */
using Resources;

namespace Dialogs.Data
{
    class VResources
    {
        public static string Get (string tag)
        {
            return StringResources.Get (tag);
        }
    }
}

/*
 * Platform hook that hides the on-screen keyboard.
 */
namespace TransportMap
{
    public interface IKeyboardHelper
    {
        void HideKeyboard();
    }
}

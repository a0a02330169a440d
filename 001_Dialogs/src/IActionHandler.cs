/*
 * Contract for objects exposing one parameterless action, run through DoAction.
 */
namespace Dialogs
{
    public interface IActionHandler
    {
        void DoAction();
    }
}

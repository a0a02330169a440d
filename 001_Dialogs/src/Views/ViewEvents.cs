/*
 * Declares view callbacks: one for closing, one taking a Message to show.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dialogs.Model;

namespace Dialogs.Views
{
    public delegate void CloseHandle ();
    public delegate void Show (Message m);
}

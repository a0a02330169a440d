// Stands in for Mono.Android's Android.App.AlertDialog: the dialog is asked on the device's screen
// and its button's handler runs on the main thread when the user answers.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Host;

namespace Android.App
{
    public class AlertDialog : Java.Lang.Object
    {
        public const int ButtonPositive = -1;
        public const int ButtonNegative = -2;

        readonly string message;
        readonly List<(int which, string text, EventHandler<DialogClickEventArgs> handler)> buttons;

        AlertDialog(string message, List<(int, string, EventHandler<DialogClickEventArgs>)> buttons)
        {
            this.message = message;
            this.buttons = buttons;
        }

        public void Show()
        {
            var choices = buttons.ConvertAll(b => b.text).ToArray();
            Screen.Ask(null, message, choices, choice =>
            {
                buttons[choice].handler?.Invoke(this, new DialogClickEventArgs(buttons[choice].which));
            });
        }

        public class Builder : Java.Lang.Object
        {
            readonly List<(int, string, EventHandler<DialogClickEventArgs>)> buttons = new List<(int, string, EventHandler<DialogClickEventArgs>)>();
            string message;

            /// <summary>
            /// The context is ignored in this stub. Android's builder uses it for the dialog's
            /// theme and for the window the dialog is shown in.
            /// </summary>
            public Builder(Context context)
            {
            }

            public Builder SetMessage(string message)
            {
                this.message = message;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                return SetButton(ButtonPositive, text, handler);
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                return SetButton(ButtonNegative, text, handler);
            }

            Builder SetButton(int which, string text, EventHandler<DialogClickEventArgs> handler)
            {
                buttons.RemoveAll(b => b.Item1 == which);
                buttons.Add((which, text, handler));
                // Shown in Android's order: positive, negative.
                buttons.Sort((a, b) => b.Item1.CompareTo(a.Item1));
                return this;
            }

            public AlertDialog Create()
            {
                return new AlertDialog(message, new List<(int, string, EventHandler<DialogClickEventArgs>)>(buttons));
            }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }
}

// Stand-in only (no Android counterpart): the device's screen as a text stream. What the app
// shows (intents, toasts, snackbars, notifications) is written as a line; what needs the user's
// answer (alert dialogs, permission requests, snackbar actions, action sheets) is asked and
// waits until the user answers it.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;

namespace Android.Host
{
    public static class Screen
    {
        static readonly object gate = new object();
        static readonly List<Question> pending = new List<Question>();

        public static void Show(string line)
        {
            lock (gate)
            {
                Console.Out.WriteLine(line);
            }
        }

        /// <summary>Shows the question with its numbered choices and keeps it until answered.</summary>
        public static Question Ask(string title, string message, string[] choices, Action<int> onAnswer)
        {
            var question = new Question(title, message, choices ?? new string[0], onAnswer);
            lock (gate)
            {
                pending.Add(question);
            }
            Show("? " + string.Join(": ", new[] { title, message }.Where(s => !string.IsNullOrEmpty(s))));
            for (int i = 0; i < question.Choices.Count; i++)
            {
                Show($"  {i + 1}) {question.Choices[i]}");
            }
            return question;
        }

        public static IReadOnlyList<Question> Pending
        {
            get
            {
                lock (gate)
                {
                    return pending.ToArray();
                }
            }
        }

        /// <summary>
        /// Answers the oldest pending question with a choice given by its number (from 1) or its
        /// text (the oldest that offers it); false when nothing is asked or no choice matches.
        /// </summary>
        public static bool Answer(string choiceTextOrNumber)
        {
            Question question;
            int choice;
            lock (gate)
            {
                string text = (choiceTextOrNumber ?? "").Trim();
                question = pending.FirstOrDefault(q => q.Choices.Contains(text, StringComparer.OrdinalIgnoreCase)) ?? pending.FirstOrDefault();
                if (question == null)
                {
                    return false;
                }
                choice = -1;
                for (int i = 0; i < question.Choices.Count && choice < 0; i++)
                {
                    if (string.Equals(question.Choices[i], text, StringComparison.OrdinalIgnoreCase))
                    {
                        choice = i;
                    }
                }
                if (choice < 0 && int.TryParse(text, out int number) && number >= 1 && number <= question.Choices.Count)
                {
                    choice = number - 1;
                }
                if (choice < 0)
                {
                    return false;
                }
                pending.Remove(question);
            }
            Show("> " + question.Choices[choice]);
            Looper.MainLooper.Post(() => question.OnAnswer?.Invoke(choice));
            return true;
        }

        /// <summary>Takes a question off the screen without an answer (the app dismissed it).</summary>
        public static void Dismiss(Question question)
        {
            lock (gate)
            {
                pending.Remove(question);
            }
        }
    }

    public sealed class Question
    {
        internal Question(string title, string message, string[] choices, Action<int> onAnswer)
        {
            Title = title;
            Message = message;
            Choices = choices;
            OnAnswer = onAnswer;
        }

        public string Title { get; }

        public string Message { get; }

        public IReadOnlyList<string> Choices { get; }

        internal Action<int> OnAnswer { get; }
    }
}

/*
 * Collects text messages in a list held by one shared static Instance: Write appends each message
 * in call order, and GetMessages joins all recorded messages with newline characters.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace TransportMap.Logger
{
	public class Logger
	{
		public static Logger Instance { get; } = new Logger();

		private readonly List<string> messages = new List<string>();

		public static bool LogMemory { get; set; } = true;

		public static void Log(string message, [CallerMemberName] string caller = null)
		{

		}

		public static void Write(string message)
		{
			Instance.messages.Add(message);
		}

		public static string GetMessages()
		{
			return string.Join("\n", Instance.messages.ToArray());
		}
	}
}

/*
 * Builds a timing report as one string: StartLog stamps the start and last-step times in Unix
 * milliseconds, each Add appends the milliseconds since the previous step, and EndLog appends the
 * total since start.
 */
using System;
using System.Runtime.CompilerServices;

namespace TransportMap.Logger
{
	public class TimeLogger
	{
		private long lastTime;
		private long startTime;
		private string message;

		private TimeLogger()
		{
		}

		public static TimeLogger StartLog([CallerMemberName] string name = null) => new TimeLogger {message = $"TimeLogger:{name}: ", lastTime = CurrentTime(), startTime = CurrentTime()};

		public static long CurrentTime() => DateTimeOffset.Now.ToUnixTimeMilliseconds();

		public void EndLog()
		{
			message += $"Total: {CurrentTime() - startTime} ms ";
		}

		public void Add(string message)
		{
			var nowTime = CurrentTime();
			this.message += $"{message}: {nowTime - lastTime} ms ";
			lastTime = nowTime;
		}

		public void WriteAndAdd(string message)
		{
			Add(message);
		}
	}
}

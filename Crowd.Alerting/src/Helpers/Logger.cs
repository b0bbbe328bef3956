using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Crowd.Alerting.Helpers
{
    /// <summary>
    /// Both methods discard the message.
    /// </summary>
    public class Logger
    {
		public static void Debug(string message)
		{
		}

		public static void Error(string message)
		{
		}
    }
}

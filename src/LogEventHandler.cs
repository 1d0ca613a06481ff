/*
 * Abstract logging contract for reporting errors, warnings and info, with queries for error and
 * warning counts and the collected error text.
 */
namespace MainProg
{
	public abstract class LogEventHandler
	{
		public abstract void LogError(string logText);
		public abstract void LogWarning(string logText);
		public abstract void LogInfo(string logText);
		public abstract int GetNoOfErrors();
		public abstract int GetNoOfWarnings();
		public abstract string GetErrors();
	}
}

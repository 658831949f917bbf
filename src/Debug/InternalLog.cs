namespace GallaVia.Debug
{
	public abstract class InternalLog
	{
		protected InternalLog() { }

		/// <summary>
		/// A <see cref="ConsoleLog"/> unless a subclass assigns itself or another log in its place;
		/// set to null, WriteLine does nothing.
		/// </summary>
		public static InternalLog Instance { get; protected set; } = new ConsoleLog();

		public static void WriteLine(string line)
		{
			Instance?._WriteLine(line);
		}

		public abstract void _WriteLine(string line);
	}
}

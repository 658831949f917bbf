namespace GallaVia.Debug
{
	public abstract class InternalLog
	{
		protected InternalLog() { }

		/// <summary>
		/// Left null until a subclass assigns it, in which case WriteLine does nothing.
		/// </summary>
		public static InternalLog Instance { get; protected set; }

		public static void WriteLine(string line)
		{
			Instance?._WriteLine(line);
		}

		public abstract void _WriteLine(string line);
	}
}

namespace GallaVia.Debug
{
	/// <summary>
	/// The default <see cref="InternalLog"/>: writes each line to the console.
	/// </summary>
	public class ConsoleLog : InternalLog
	{
		public override void _WriteLine(string line) => System.Console.WriteLine(line);
	}
}

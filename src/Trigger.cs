/*
 * A one-shot flag: reading Triggered or calling Get returns true once and clears the flag, while
 * GetSilently reads it without clearing.
 */
namespace GallaVia
{
	public class Trigger
	{
		private bool triggered;

		public bool Triggered {
			get {
				if (triggered)
				{
					triggered = false;
					return true;
				}

				return false;
			}
			set => triggered = value;
		}

		public bool Get() => Triggered;
		public bool GetSilently() => triggered;

		public void Set() => triggered = true;
		public void Set(bool value) => triggered = value;

		public void Reset() => triggered = false;

		public Trigger(bool startTriggered = false) => triggered = startTriggered;
	}
}

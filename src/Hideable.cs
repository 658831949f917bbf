/*
 * Wraps a value behind a visibility switch: while hidden, normal reads return a separate Default
 * and normal writes are ignored, while ForceGetValue, ForceSetValue and the force flags reach the
 * stored value regardless.
 */
using System.Diagnostics;

namespace GallaVia {

	public class Hideable<T> {
		private T value = default;

		public bool IsHidden { get; set; }

		public bool IsVisible {
			get => !IsHidden;
			set => IsHidden = !value;
		}

		public T Value {
			get => IsHidden ? Default : value;
			set {
				if (IsVisible)
					this.value = value;
			}
		}

		public T Default { get => defaultValue; set => defaultValue = value; }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private T defaultValue = default;

		public Hideable() { }

		/// <summary>
		/// Value is assigned while IsHidden is still false, so the setter stores it; hiding
		/// afterwards keeps it.
		/// </summary>
		public Hideable(T value, bool isHidden = true) {
			Value = value;
			IsHidden = isHidden;
		}

		public Hideable(T value, T Default, bool isHidden = true) {
			Value = value;
			this.Default = Default;
			IsHidden = isHidden;
		}

		public bool TryGetValue(out T t) {
			if (IsHidden) {
				t = Default;
				return false;
			}
			t = Value;
			return true;
		}

		public T GetValue(bool force = false) {
			if (force || IsVisible)
				return value;
			return Default;
		}

		public void SetValue(T newValue, bool force = false) {
			if (force || IsVisible)
				value = newValue;
		}

		/// <summary>
		/// Force access to the value whether visible or hidden
		/// </summary>
		public T ForceGetValue() => value;
		
		/// <summary>
		/// Force set value without changing visibility 
		/// </summary>
		public void ForceSetValue(T newValue) => value = newValue;

		/// <summary>
		/// A plain T converts into a hidden wrapper, so it reads as Default until made visible.
		/// </summary>
		public static implicit operator Hideable<T>(T value) => new Hideable<T>(value, true);

		public static implicit operator T(Hideable<T> hideable) => hideable.IsHidden switch {
			true => hideable.Default,
			false => hideable.Value
		};

		/// <summary>
		/// Hidden values print as a fixed mask instead of revealing the stored value.
		/// </summary>
		public override string ToString() => IsHidden switch {
			true => "?????",
			false => Value.ToString()
		};
	}
}

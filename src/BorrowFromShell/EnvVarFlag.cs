/*
 * A Boolean flag read lazily from an environment variable and cached in an int: 0 means not yet
 * read, 1 means true and -1 means false. The manualOverride constructor fixes the value, so the
 * environment is never consulted.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace JetBrains.Launcher.Msil.BorrowFromShell
{
	internal class EnvVarFlag
	{
		private readonly string _name;
		private          int    _value;

		public EnvVarFlag(string name)
		{
			_name = name;
		}

		public EnvVarFlag(string name, bool manualOverride) : this(name)
		{
			_value = manualOverride ? 1 : -1;
		}

		public bool IsSet
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get
			{
				switch (_value)
				{
					case 1:
						return true;

					case 0:
						return ReadValueCold();

					default:
						return false;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ReadValueCold()
		{
			// Must be idempotent
			var value = string.IsNullOrWhiteSpace(_name) ? null : Environment.GetEnvironmentVariable(_name);
			int newCachedValue;
			if (value == null || value.Trim().Length == 0)
				newCachedValue = -1;
			else
			{
				// Accepts "true" or "false" in any letter case, or an unsigned integer where any
				// nonzero value counts as set. For example, "2" sets the flag, while "0", "yes" or
				// blank text clear it.
				if (bool.TryParse(value, out var flag))
					newCachedValue = flag ? 1 : -1;
				else if (uint.TryParse(value, out var uflag))
					newCachedValue = uflag != 0 ? 1 : -1;
				else
					newCachedValue = -1;
			}

			Thread.MemoryBarrier();
			_value = newCachedValue;

			return newCachedValue > 0;
		}

		public static implicit operator bool(EnvVarFlag flag)
		{
			// A null flag converts to false.
			return flag?.IsSet ?? false;
		}
	}
}

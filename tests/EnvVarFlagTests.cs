/*
 * Checks how EnvVarFlag reads a boolean from an environment variable, and that it keeps the first
 * value it reads unless a fixed value is passed to the constructor.
 */
using System;
using JetBrains.Launcher.Msil.BorrowFromShell;
using Xunit;

namespace JetBrains.Launcher.Msil.Tests
{
	/// <summary>
	/// The cached boolean environment flag.
	/// </summary>
	public class EnvVarFlagTests
	{
		/// <summary>
		/// Case is ignored for true and false, a number counts as true unless it is 0, and other
		/// text, blank or unset reads as false.
		/// </summary>
		[Theory]
		[InlineData("TRUE", true)]
		[InlineData("False", false)]
		[InlineData("42", true)]
		[InlineData("0", false)]
		[InlineData("yes", false)]
		[InlineData(" ", false)]
		[InlineData(null, false)]
		public void ValueIsReadAsABoolean(string value, bool expected)
		{
			var name = "LAUNCHER_TEST_FLAG_" + Guid.NewGuid().ToString("N");
			Environment.SetEnvironmentVariable(name, value);

			Assert.Equal(expected, (bool) new EnvVarFlag(name));
			Environment.SetEnvironmentVariable(name, null);
		}

		[Fact]
		public void FirstReadIsKeptAndOverrideFixesTheValue()
		{
			var name = "LAUNCHER_TEST_FLAG_" + Guid.NewGuid().ToString("N");
			Environment.SetEnvironmentVariable(name, "true");
			var flag = new EnvVarFlag(name);
			var overridden = new EnvVarFlag(name, false);

			Assert.True(flag.IsSet);
			// Changing the variable after the first read leaves that flag's value as it was, while
			// the fixed values ignore the variable.
			Environment.SetEnvironmentVariable(name, "false");
			Assert.True(flag.IsSet);
			Assert.False(overridden.IsSet);
			Assert.True(new EnvVarFlag(name, true).IsSet);
			Environment.SetEnvironmentVariable(name, null);
		}
	}
}

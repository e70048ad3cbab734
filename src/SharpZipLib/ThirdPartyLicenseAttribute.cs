/*
 * An assembly-level attribute that takes a product name and license text; its constructor stores
 * neither.
 */
using System;

namespace JetBrains.Launcher.Msil.SharpZipLib
{
	[AttributeUsage(AttributeTargets.Assembly)]
	internal class ThirdPartyLicenseAttribute : Attribute
	{
		public ThirdPartyLicenseAttribute(string product, string text)
		{
		}
	}
}

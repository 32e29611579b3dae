/*
 * Sets the assembly's metadata attributes from the constants in ThisAssembly, and marks
 * Quabenor.InstallerBootstrapper as the assembly's WiX bootstrapper application type.
 */
using System.Reflection;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

[assembly: AssemblyCompany(ThisAssembly.AssemblyCompany)]
[assembly: AssemblyConfiguration(ThisAssembly.AssemblyConfiguration)]
[assembly: AssemblyCopyright(ThisAssembly.AssemblyCopyright)]
[assembly: AssemblyDescription(ThisAssembly.AssemblyDescription)]
[assembly: AssemblyProduct(ThisAssembly.AssemblyProduct)]
[assembly: AssemblyTitle(ThisAssembly.AssemblyTitle)]
[assembly: AssemblyVersion(ThisAssembly.AssemblyVersion)]
[assembly: AssemblyFileVersion(ThisAssembly.AssemblyFileVersion)]
[assembly: AssemblyInformationalVersion(ThisAssembly.AssemblyInformationalVersion)]
[assembly: BootstrapperApplication(typeof(Quabenor.InstallerBootstrapper))]

/// <summary>
/// The values are const strings because attribute arguments must be compile-time constants.
/// </summary>
internal sealed class ThisAssembly
{
	internal const string AllowPartiallyTrustedCallers = "False";
	internal const string AssemblyCompany = "SoldaTia";
	internal const string AssemblyConfiguration = "Release";
	internal const string AssemblyCopyright = "Copyright © 2014 SoldaTia. All rights reserved.";
	internal const string AssemblyDescription = "Quabenor 14.07.18641";
	internal const string AssemblyVersion = "14.07.18641.0";
	internal const string AssemblyFileVersion = "14.07.18641.0";
	internal const string AssemblyInformationalVersion = "14.07.18641.0";
	internal const string AssemblyProduct = "Quabenor";
	internal const string AssemblyTitle = "GalreMex";

	/// <summary>
	/// The private constructor stops instances from being created outside the class, leaving the
	/// type as a holder of constants.
	/// </summary>
	private ThisAssembly()
	{
	}
}

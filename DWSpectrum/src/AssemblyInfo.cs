using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("NX Witness SDK")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyProduct("Integriti.Integration.DWSpectrumPlugin")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

[assembly: ComVisible(false)]

[assembly: Guid("f710c144-9d57-4671-bc22-327aafa1beea")]

[assembly: AssemblyVersion("1.1.0.4793")]
[assembly: AssemblyFileVersion("1.1.0.4793")]

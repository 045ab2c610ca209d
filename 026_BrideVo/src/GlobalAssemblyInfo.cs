using System.Security;
using System.Runtime.InteropServices;
using System.Reflection;

// 其他組件資訊
[assembly: ComVisible(false)]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]
[assembly: AssemblyDelaySign(false)]
[assembly: AssemblyKeyFile("")]
[assembly: AssemblyKeyName("")]
[assembly: SecurityTransparent]

[assembly: AssemblyProduct("XS-Script v7")]
[assembly: AssemblyCopyright("Copyright © Contoso Group 2018-2025")]
[assembly: AssemblyCompany("Contoso Group")]
[assembly: AssemblyConfiguration("Debug")]
[assembly: AssemblyInformationalVersion("7.0.9484.16015")]
[assembly: AssemblyDescription("XSLynxCommonObj Library for XS-Script v7")]
[assembly: AssemblyTitle("XSLynxCommonObj")]
[assembly: AssemblyVersion("7.0.9484.16015")]
[assembly: AssemblyFileVersion("7.0.9484.16015")]

using System.Reflection;

[assembly: AssemblyVersion("3.0.2.0")]

using System.Reflection;

// The program's version, 8.4.8, as the code names it (ZaldeViaConstants.APACHE_SERVICE_NAME, the update check):
// the file version's major, minor and private parts name the Samples folder and the version written to study files.
[assembly: AssemblyVersion("8.4.8.0")]
[assembly: AssemblyFileVersion("8.4.8.8")]
[assembly: AssemblyInformationalVersion("8.4.8")]

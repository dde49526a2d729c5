// Stands in for Actipro's ActiproSoftware.Products.ActiproLicenseProvider: the assemblies named as
// hints where Actipro's licence is looked for. The stand-in needs no licence; it keeps the names.
using System.Collections.Generic;

namespace ActiproSoftware.Products
{
    public static class ActiproLicenseProvider
    {
        private static readonly List<string> HintAssemblyNames = new List<string>();

        public static void AddHintAssemblyName(string name)
        {
            HintAssemblyNames.Add(name);
        }
    }
}

using System.IO;
using System.Linq;
using System.Reflection;

namespace STAmina.Core4.Infrastructure.Sharing
{
    public class ResourceLoader
    {
        // The embedded resource whose name ends with fileName, or null when there is none.
        public Stream GetEmbeddedResourceStream(Assembly assembly, string fileName)
        {
            // Manifest names carry a namespace prefix, so a suffix match is used; if several
            // match, the first listed wins.
            var name = assembly.GetManifestResourceNames().FirstOrDefault(o => o.EndsWith(fileName));
            return name == null ? null : assembly.GetManifestResourceStream(name);
        }
    }
}

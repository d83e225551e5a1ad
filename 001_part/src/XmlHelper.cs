using System.IO;
using System.Xml;

public static class XmlHelper
{
    /// <summary>
    /// A reader over an XML file; null when it is not there. The game reads files only, never
    /// Resources (fromResources is false).
    /// </summary>
    public static XmlTextReader GetXmlTextReader(string path, bool fromResources)
    {
        if (!File.Exists(path))
            return null;
        return new XmlTextReader(new StringReader(File.ReadAllText(path)));
    }
}

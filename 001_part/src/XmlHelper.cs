using System.IO;
using System.Xml;
using UnityEngine;

public static class XmlHelper
{
    /// <summary>
    /// A reader over an XML file, or over the text asset at that path under Resources; null when
    /// neither is there.
    /// </summary>
    public static XmlTextReader GetXmlTextReader(string path, bool fromResources)
    {
        if (fromResources)
        {
            TextAsset asset = Resources.Load(path) as TextAsset;
            return asset == null ? null : new XmlTextReader(new StringReader(asset.text));
        }
        if (!File.Exists(path))
            return null;
        return new XmlTextReader(new StringReader(File.ReadAllText(path)));
    }
}

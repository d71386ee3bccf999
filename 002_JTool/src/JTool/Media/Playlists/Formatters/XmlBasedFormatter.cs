/*
 * Reads and writes XML playlists whose subclasses supply only XPath, namespaces and text
 * templates. Export writes the header, one formatted item per path and the footer as raw text,
 * without building a DOM. Import loads the whole document and takes the text of every node the
 * XPath selects.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml;


namespace JTool.Media.Playlists.Formatters;


//    XmlBasedFormatter Class
// ~~~~~~~~~~~~~~~~~~~~~~~~~~~~
public abstract class XmlBasedFormatter : IFormatter
{
    protected abstract Dictionary<string, string> ImportNameSpace { get; }
    protected abstract string                     ImportXPath     { get; }
    protected abstract string                     ExportHeaderXml { get; }
    protected abstract string                     ExportItemXml   { get; }
    protected abstract string                     ExportFooterXml { get; }
    public abstract    string                     FormatName      { get; }


    public bool Export(string path, IEnumerable<string> list, bool overwrite = false)
    {
        if (File.Exists(path) && !overwrite)
        {
            return false;
        }

        using StreamWriter writer = new(path);

        writer.WriteLine(ExportHeaderXml);

        foreach (string file in list)
        {
            // ExportItemXml is a composite format string with the path as {0}; HtmlEncode turns a
            // path such as "a&b.mp3" into "a&amp;b.mp3" so the output parses as XML.
            writer.WriteLine(ExportItemXml, WebUtility.HtmlEncode(file));
        }

        writer.WriteLine(ExportFooterXml);

        return true;
    }


    public IEnumerable<string> Import(string path)
    {
        XmlDocument document = new();
        document.Load(path);
        XmlNodeList? nodeList;

        if (ImportNameSpace is null)
        {
            nodeList = document.SelectNodes(ImportXPath);
        }
        else
        {
            // Each prefix is registered so prefixed XPath steps resolve; with an empty dictionary,
            // unprefixed steps match only elements in no namespace.
            XmlNamespaceManager manager = new(document.NameTable);

            foreach (KeyValuePair<string, string> pair in ImportNameSpace)
            {
                manager.AddNamespace(pair.Key, pair.Value);
            }

            nodeList = document.SelectNodes(ImportXPath, manager);
        }

        // The XML parser has already unescaped InnerText, and HtmlDecode is then applied to that
        // text. Paths are produced lazily from the loaded document, and a null result from
        // SelectNodes gives an empty sequence.
        return nodeList?.OfType<XmlNode>().Select(n => WebUtility.HtmlDecode(n.InnerText)) ?? [];
    }
}

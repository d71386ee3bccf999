/*
 * Describes the ASX playlist for the XML-based reader and writer: Import reads the href attribute
 * of each entry/ref, and Export wraps each path in an entry element under an asx root.
 */
using System.Collections.Generic;


namespace JTool.Media.Playlists.Formatters;


//    AsxFormatter Class
// ~~~~~~~~~~~~~~~~~~~~~~~
public class AsxFormatter : XmlBasedFormatter
{
    protected override Dictionary<string, string> ImportNameSpace => [];
    public override    string                     FormatName      => "Advanced Stream Redirector";
    protected override string                     ImportXPath     => "/asx/entry/ref/@href";
    protected override string                     ExportHeaderXml => "<asx version=\"3.0\">";
    /// <summary>
    /// {0} receives the HTML-encoded path when the base class formats each item.
    /// </summary>
    protected override string                     ExportItemXml   => "\t<entry>\n\t\t<ref href=\"{0}\" />\n\t</entry>";
    protected override string                     ExportFooterXml => "</asx>";
}

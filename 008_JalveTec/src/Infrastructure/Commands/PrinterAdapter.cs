/*
 * Converts between the selection XML and lists of PrinterModel in both directions. Reading filters
 * the text, parses it and maps each Printer child of the root, with its GroupList, to a model.
 * Writing emits the same elements in a fixed order into an indented document. Flags are stored as
 * 1 and 0, and EntryMode and Profile are stored as decimal numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using JalveTec.Backend;
using JalveTec.Backend.Interfaces;
using JalveTec.Extensions;
using JalveTec.Model;

namespace JalveTec.Infrastructure.Commands
{
    /// <summary>
    /// The selection tool's XML: &lt;SelfServicePrinterSelection&gt; with one &lt;Printer&gt; per
    /// printer, an element per property, and &lt;GroupList&gt; of &lt;GroupItem&gt;.
    /// </summary>
    public class PrinterAdapter : IPrinterAdapter
    {
        private readonly IStringFilter filter;

        public PrinterAdapter(IStringFilter filter)
        {
            this.filter = filter;
        }

        public ICollection<PrinterModel> Convert(string printers)
        {
            var document = new XmlDocument();
            // The filter runs before parsing; if its result is not well-formed XML, LoadXml throws
            // XmlException.
            document.LoadXml(filter.Filter(printers));
            // The path is relative to the root element, so only its direct Printer children are
            // read; a root with none yields an empty list.
            return document.DocumentElement.SelectNodes("Printer").Cast<XmlNode>().Select(p => new PrinterModel
            {
                SessionPrinterName = p.GetNodesInnerText("SessionPrinterName"),
                TargetPrinterName = p.GetNodesInnerText("TargetPrinterName"),
                Group = p.GetNodesInnerText("Group"),
                Location = p.GetNodesInnerText("Location"),
                Comment = p.GetNodesInnerText("Comment"),
                TableComment = p.GetNodesInnerText("TableComment"),
                IsSelected = Flag(p, "IsSelected"),
                IsDefault = Flag(p, "IsDefault"),
                IsNew = Flag(p, "IsNew"),
                IsExisting = Flag(p, "IsExisting"),
                IsColor = Flag(p, "IsColor"),
                IsDuplex = Flag(p, "IsDuplex"),
                EntryMode = (EntryMode)ushort.Parse(p.GetNodesInnerText("EntryMode") ?? "0"),
                Profile = uint.Parse(p.GetNodesInnerText("Profile") ?? "0"),
                GroupList = p.SelectNodes("GroupList/GroupItem").Cast<XmlNode>().Select(g => new GroupItem
                {
                    Group = g.GetNodesInnerText("Group"),
                    Location = g.GetNodesInnerText("Location"),
                    Comment = g.GetNodesInnerText("Comment"),
                    IsColor = Flag(g, "IsColor"),
                    IsDuplex = Flag(g, "IsDuplex")
                }).ToList()
            }).ToList();
        }

        public string Convert(ICollection<PrinterModel> printers)
        {
            using (var text = new Utf8StringWriter())
            {
                using (var writer = XmlWriter.Create(text, new XmlWriterSettings { Indent = true }))
                {
                    writer.WriteStartElement("SelfServicePrinterSelection");
                    foreach (var p in printers)
                    {
                        writer.WriteStartElement("Printer");
                        Write(writer, "SessionPrinterName", p.SessionPrinterName, "TargetPrinterName", p.TargetPrinterName, "Group", p.Group,
                            "Location", p.Location, "Comment", p.Comment, "TableComment", p.TableComment, "IsSelected", p.IsSelected,
                            "IsDefault", p.IsDefault, "IsNew", p.IsNew, "IsExisting", p.IsExisting, "IsColor", p.IsColor, "IsDuplex", p.IsDuplex,
                            "EntryMode", (ushort)p.EntryMode, "Profile", p.Profile);
                        // GroupList is written even when it is empty, and a null GroupList counts
                        // as empty, so reading the printer back gives an empty list.
                        writer.WriteStartElement("GroupList");
                        foreach (var g in p.GroupList ?? new List<GroupItem>())
                        {
                            writer.WriteStartElement("GroupItem");
                            Write(writer, "Group", g.Group, "Location", g.Location, "Comment", g.Comment, "IsColor", g.IsColor, "IsDuplex", g.IsDuplex);
                            writer.WriteEndElement();
                        }
                        // These two end calls close GroupList and then Printer, mirroring the
                        // start calls above.
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
                // The text is read only after the inner using has disposed the XmlWriter, which
                // flushes its buffered output into the string writer.
                return text.ToString();
            }
        }

        /// <summary>
        /// Only the exact text "1" counts as true; "0" or "true" give false.
        /// </summary>
        private static bool Flag(XmlNode node, string name) => node.GetNodesInnerText(name) == "1";

        /// <summary>Writes name/value pairs; flags as 1/0, absent texts not at all.</summary>
        private static void Write(XmlWriter writer, params object[] pairs)
        {
            // pairs alternate name and value and must have an even count, else pairs[i + 1] throws
            // IndexOutOfRangeException; e.g. ("IsColor", true, "Profile", 3u) writes
            // <IsColor>1</IsColor><Profile>3</Profile>.
            for (int i = 0; i < pairs.Length; i += 2)
            {
                var value = pairs[i + 1] is bool flag ? (flag ? "1" : "0") : System.Convert.ToString(pairs[i + 1]);
                if (value != null)
                    writer.WriteElementString((string)pairs[i], value);
            }
        }
    }
}

// Stand-in for the Welbeza platform's record and file store: plain files under the DataRoot setting,
// laid out as ../shared/platform.md says.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Security;
using System.Xml;

namespace Welbeza
{
    internal static class Store
    {
        private static readonly object s_IdLock = new object();

        /// <summary>
        /// Read once, as the platform reads its settings at start: under Mono, System.Web swaps in its own
        /// configuration system, without the program's appSettings, once a control encodes outside a host.
        /// </summary>
        internal static readonly string DataRoot = ReadDataRoot();

        private static string ReadDataRoot()
        {
            string root = ConfigurationManager.AppSettings.Get("DataRoot");
            if (!Path.IsPathRooted(root))
                root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, root);
            return root.TrimEnd('\\', '/');
        }

        internal static string TenantPath(string tenant, string folder)
        {
            return string.Format(@"{0}\{1}\{2}\", DataRoot, tenant, folder);
        }

        internal static string RecordPath(string tenant, string schemaId, string objectId)
        {
            return string.Format(@"{0}{1}.xml", TenantPath(tenant, @"Records\" + schemaId), objectId.Trim());
        }

        /// <summary>The record as it is stored, or null when there is none.</summary>
        internal static XmlDocument LoadRecord(string tenant, string schemaId, string objectId)
        {
            string path = RecordPath(tenant, schemaId, objectId);
            if (!File.Exists(path))
                return null;
            XmlDocument record = new XmlDocument();
            record.Load(path);
            return record;
        }

        /// <summary>Hands out each POSTOWNER and TOPICOWNER relation as the owner's USER element.</summary>
        internal static void ExpandOwners(XmlDocument record, string tenant)
        {
            foreach (XmlElement owner in Nodes(record, "//POSTOWNER[@TYPE='RELATION'] | //TOPICOWNER[@TYPE='RELATION']"))
            {
                XmlDocument user = new XmlDocument();
                user.Load(TenantPath(tenant, "Users") + owner.InnerText.Trim() + ".xml");
                owner.RemoveAttribute("TYPE");
                owner.InnerXml = user.DocumentElement.OuterXml;
            }
        }

        internal static List<XmlNode> Nodes(XmlNode node, string xpath)
        {
            return node.SelectNodes(xpath).Cast<XmlNode>().ToList();
        }

        internal static void AddChild(XmlNode parent, string name, string value)
        {
            XmlElement child = parent.OwnerDocument.CreateElement(name);
            child.InnerText = value;
            parent.AppendChild(child);
        }

        internal static void DeleteFiles(XmlDocument record, string tenant)
        {
            foreach (XmlNode fileId in Nodes(record, "//FILESYSTEM/BINDER/FILE/FILEID"))
                File.Delete(TenantPath(tenant, "Files") + fileId.InnerText.Trim());
        }

        /// <summary>
        /// The next id of a folder's records or files, counted up like an identity column: the last
        /// one is kept in "folder.id", and starts from the highest name already in the folder.
        /// </summary>
        internal static string NextId(string folder)
        {
            lock (s_IdLock)
            {
                Directory.CreateDirectory(folder);
                string counterPath = folder.TrimEnd('\\') + ".id";
                ulong last = 0, id;
                if (File.Exists(counterPath))
                    last = ulong.Parse(File.ReadAllText(counterPath));
                else
                    foreach (string path in Directory.GetFiles(folder))
                        if (ulong.TryParse(Path.GetFileNameWithoutExtension(path.Substring(path.LastIndexOfAny(new char[] { '\\', '/' }) + 1)), out id) && id > last)
                            last = id;
                last = last + 1;
                File.WriteAllText(counterPath, last.ToString());
                return last.ToString();
            }
        }

        internal static string Escape(string value)
        {
            return SecurityElement.Escape(value);
        }
    }
}

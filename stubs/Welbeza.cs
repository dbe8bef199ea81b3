// Stand-in for the Welbeza platform's localization and common helpers (see ../shared/platform.md).
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml;

namespace Welbeza
{
    public static class Localization
    {
        public static string GetString(string resourceFile, string tenantName, string key)
        {
            return GetString(resourceFile, tenantName, key, key);
        }

        /// <summary>The value of data[@name=key] in DataRoot\Resources\resourceFile.resx, else the default.</summary>
        public static string GetString(string resourceFile, string tenantName, string key, string defaultValue)
        {
            string path = string.Format(@"{0}\Resources\{1}.resx", Store.DataRoot, resourceFile);
            if (File.Exists(path))
            {
                XmlDocument resources = new XmlDocument();
                resources.Load(path);
                foreach (XmlNode data in resources.SelectNodes("//data"))
                    if (data.Attributes["name"] != null && data.Attributes["name"].Value == key && data["value"] != null)
                        return data["value"].InnerText;
            }
            return defaultValue;
        }

        public static void SetCultureForPage(string language, string tenantName)
        {
            if (!string.IsNullOrEmpty(language))
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo(language);
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(language);
            }
        }
    }

    public static class ALCommon
    {
        private static long s_LastID = DateTime.UtcNow.Ticks;

        /// <summary>"FIRSTNAME LASTNAME" of the USER element, or its LOGINNAME when both are empty.</summary>
        public static string FormatUserName(string userXml, string tenantName, string language)
        {
            XmlDocument user = new XmlDocument();
            user.LoadXml(userXml);
            string name = (Text(user, "USER/FIRSTNAME") + " " + Text(user, "USER/LASTNAME")).Trim();
            return name.Length > 0 ? name : Text(user, "USER/LOGINNAME");
        }

        public static void GenerateUniqueID(ref ulong uniqueID)
        {
            uniqueID = (ulong)Interlocked.Increment(ref s_LastID);
        }

        private static string Text(XmlDocument document, string xpath)
        {
            XmlNode node = document.SelectSingleNode(xpath);
            return node == null ? "" : node.InnerText;
        }
    }
}

namespace Welbeza.BusinessEntity
{
    public static class ALSpecialCharHandling
    {
        /// <summary>Percent-encodes the value for a FlashVars value; null gives "".</summary>
        public static void EncodeSpecialCharacters(ref string value)
        {
            value = Uri.EscapeDataString(value ?? "");
        }
    }
}

namespace Welbeza.IOProxy
{
    /// <summary>The caller's identity that the platform's file proxy logs with each operation.</summary>
    public class Context
    {
        public Context(ulong userID, ulong sessionID, string tenantName, string application, string additionalInfo)
        {
        }
    }

    public static class SASMOMDirectory
    {
        public static void DeleteFolder(string path, Context context)
        {
            Directory.Delete(path, true);
        }
    }
}

// Stand-in for the Welbeza platform's paths and text helpers (see ../shared/platform.md).
using System.IO;

namespace Welbeza.Solutions
{
    public static class ALSolutionCommon
    {
        public static string GetDownloadFilePath(string tenantName)
        {
            string path = Store.TenantPath(tenantName, "Download");
            Directory.CreateDirectory(path);
            return path;
        }

        public static string GetHTTPDownloadFilePath(string tenantName)
        {
            return "/" + tenantName + "/Download/";
        }

        public static string GetTempPath(string sessionID)
        {
            return string.Format(@"{0}\Temp\{1}", Store.DataRoot, sessionID);
        }

        public static string GetDataFolderPath(string tenantName, string userID)
        {
            return Store.TenantPath(tenantName, "Users");
        }

        /// <summary>Escapes the value for XML text.</summary>
        public static void EncodeSpecialCharacters(ref string value)
        {
            value = Store.Escape(value);
        }

        public static string TrimAndReplaceSpecialChars(string value)
        {
            return Store.Escape(value.Trim());
        }

        /// <summary>The url with "?ticks" of the file's last write time, as it is when there is no such file.</summary>
        public static string AppendLastModifiedOn(string url)
        {
            string path = Store.DataRoot + url;
            return File.Exists(path) ? url + "?" + File.GetLastWriteTime(path).Ticks : url;
        }
    }
}

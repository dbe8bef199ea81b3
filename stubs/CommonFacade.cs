// Stand-in for the Welbeza platform's file store (see ../shared/platform.md): stored files live at
// DataRoot\tenant\Files\FILEID. Each call returns null when it succeeds and an error message when not.
using System.IO;
using System.Xml;

namespace Welbeza.Solutions.Facade.CommonFacade
{
    public class FileFacade
    {
        private readonly string m_TenantName;

        public FileFacade(string sessionID, string userID, string tenantName, string language)
        {
            m_TenantName = tenantName;
        }

        /// <summary>Finds the FILE asked for in its record and hands back the stored file's PATH.</summary>
        public string GetFile(ref string fileXml)
        {
            XmlDocument request = new XmlDocument();
            request.LoadXml(fileXml);
            XmlNode file = request.SelectSingleNode("FILESYSTEM/FILE");
            string fieldName = file["FIELDNAME"].InnerText, fileName = file["NAME"].InnerText;
            XmlDocument record = Store.LoadRecord(m_TenantName, file["SCHEMAID"].InnerText, file["OBJECTID"].InnerText);
            if (record == null)
                return "No record " + file["SCHEMAID"].InnerText + " " + file["OBJECTID"].InnerText;
            foreach (XmlNode stored in record.SelectNodes("//FILESYSTEM/BINDER/FILE"))
            {
                if (stored["FIELDNAME"].InnerText == fieldName && stored["NAME"].InnerText == fileName)
                {
                    string path = Store.TenantPath(m_TenantName, "Files") + stored["FILEID"].InnerText.Trim();
                    if (!File.Exists(path))
                        break;
                    fileXml = string.Format("<FILESYSTEM><FILE><PATH>{0}</PATH></FILE></FILESYSTEM>", Store.Escape(path));
                    return null;
                }
            }
            return "No file " + fileName;
        }
    }

    public class FileTransfer
    {
        private readonly string m_TenantName;

        public FileTransfer(string sessionID, string userID, string tenantName, string language)
        {
            m_TenantName = tenantName;
        }

        public string GetFilePath { get; set; }

        public string DownloadFileName { get; set; }

        /// <summary>Copies SOURCEPATH to GetFilePath + DownloadFileName, overwriting.</summary>
        public string GetFile(ref string fileXml)
        {
            XmlDocument request = new XmlDocument();
            request.LoadXml(fileXml);
            string sourcePath = request.SelectSingleNode("FILESYSTEM/FILE/SOURCEPATH").InnerText;
            if (!File.Exists(sourcePath))
                return "No file " + sourcePath;
            File.Copy(sourcePath, GetFilePath + DownloadFileName, true);
            return null;
        }

        /// <summary>Stores each FILE's PATH under a new FILEID and hands the collection back with it.</summary>
        public string SaveFile(ref string fileCollectionXml)
        {
            XmlDocument files = new XmlDocument();
            files.LoadXml(fileCollectionXml);
            string fileFolder = Store.TenantPath(m_TenantName, "Files");
            foreach (XmlNode file in files.SelectNodes("FILECOLLECTION/FILE"))
            {
                string fileID = Store.NextId(fileFolder);
                File.Copy(file["PATH"].InnerText, fileFolder + fileID);
                Store.AddChild(file, "FILEID", fileID);
            }
            fileCollectionXml = files.OuterXml;
            return null;
        }
    }
}

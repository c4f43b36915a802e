/*
 * Writes UnInstall.config into the install folder, recording the target folder, the installed
 * folders and files, the shortcuts, the programs folder and the registry keys to undo later. Each
 * list becomes an element of Item children, and each registry key becomes one empty RegistryKey
 * element with three attributes.
 */
namespace Setup
{
    using System.Collections.Generic;
    using System.Xml;

    /// <summary>
    /// 保存卸载程序要撤销的内容
    /// </summary>
    internal class UnInstallData
    {
        /// <summary>写入 UnInstall.config</summary>
        public static void Save()
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            // The install folder must already exist; an existing file is replaced.
            using (XmlWriter w = XmlWriter.Create(Run.TargetPath + "UnInstall.config", settings))
            {
                w.WriteStartElement("UnInstall");
                w.WriteElementString("TargetPath", Run.TargetPath);
                WriteList(w, "InstallDirs", Run.InstallDirs);
                WriteList(w, "InstallFiles", Run.InstallFiles);
                WriteList(w, "DesktopShortcuts", Run.DesktopShortcuts);
                WriteList(w, "ProgramsShortcuts", Run.ProgramsShortcuts);
                w.WriteElementString("ProgramsPath", Run.ProgramsPath);
                w.WriteStartElement("RegistryKeys");
                foreach (RegistryKeyInfo key in Run.RegistryKeys)
                {
                    w.WriteStartElement("RegistryKey");
                    // The enum's number, not its name; the test expects 2 for HKEY_LOCAL_MACHINE.
                    w.WriteAttributeString("Type", ((int)key.Type).ToString());
                    w.WriteAttributeString("ParentPath", key.ParentPath);
                    w.WriteAttributeString("Key", key.Key);
                    w.WriteEndElement();
                }
                w.WriteEndElement();
                w.WriteEndElement();
            }
        }

        private static void WriteList(XmlWriter w, string name, List<string> items)
        {
            w.WriteStartElement(name);
            foreach (string item in items)
                w.WriteElementString("Item", item);
            w.WriteEndElement();
        }
    }
}

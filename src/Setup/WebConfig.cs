/*
 * Edits the connectionStrings section of a web.config held in memory. Entries are add elements
 * matched by their name attribute and are looked up or created by GetAddNode. Nothing reaches disk
 * until Save writes back to the path given at construction.
 */
namespace Setup
{
    using System.IO;
    using System.Xml;

    /// <summary>
    /// 读写 web.config 的连接字符串
    /// </summary>
    internal class WebConfig
    {
        private string _Path;
        private XmlDocument _Document = new XmlDocument();

        /// <summary>载入文件,没有文件时从空的 configuration 开始</summary>
        public WebConfig(string path)
        {
            _Path = path;
            // A missing file gives an in-memory root only; Save later creates the file, though its
            // folder must exist.
            if (File.Exists(path))
                _Document.Load(path);
            else
                _Document.AppendChild(_Document.CreateElement("configuration"));
        }

        /// <summary>取连接字符串,没有时为 null</summary>
        public string GetConnectionStrings(string name)
        {
            XmlElement add = GetAddNode(name, false);
            // An add element without the attribute yields an empty string, not null.
            return add == null ? null : add.GetAttribute("connectionString");
        }

        /// <summary>设置连接字符串,缺少的节点一并加上</summary>
        public void SetConnectionStringsNode(string name, string value)
        {
            GetAddNode(name, true).SetAttribute("connectionString", value);
        }

        public void Save()
        {
            _Document.Save(_Path);
        }

        private XmlElement GetAddNode(string name, bool create)
        {
            XmlElement root = _Document.DocumentElement;
            // Only the first connectionStrings child of the root is searched.
            XmlElement strings = root["connectionStrings"];
            if (strings == null)
            {
                if (!create)
                    return null;
                strings = (XmlElement)root.AppendChild(_Document.CreateElement("connectionStrings"));
            }
            foreach (XmlNode node in strings.ChildNodes)
            {
                // The first add with a matching name wins; comments and other nodes are skipped.
                if (node is XmlElement && node.Name == "add" && ((XmlElement)node).GetAttribute("name") == name)
                    return (XmlElement)node;
            }
            if (!create)
                return null;
            XmlElement add = (XmlElement)strings.AppendChild(_Document.CreateElement("add"));
            add.SetAttribute("name", name);
            return add;
        }
    }
}

/*
 * Keeps license settings as child elements of a Settings root in LicenseSettings.xml, in the
 * application data folder. Load reads that file, or falls back to an empty document with that
 * root. The property methods read and write elements by name. Save and Delete show errors in a
 * message box instead of throwing. PromptUserFile picks another file that Load(string) can read.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.IO;

namespace MiteVex
{
    class XmlLicenseKey
    {
        private XmlDocument settings;
        private readonly string settingsFileFullPath;
        private readonly OpenFileDialog ofd = new OpenFileDialog();
        private const string SettingsFileName = "LicenseSettings.xml";
        private const string XmlNodeName = "Settings";

        public XmlLicenseKey()
        {
            settingsFileFullPath = Preferences.GetAppDataFolderFullPath() + "\\" + SettingsFileName;
            ofd.InitialDirectory = Path.GetFullPath(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal));
        }

        /// <summary>
        /// After a failed read, settings is the fresh empty document from Load(string), so the root
        /// is added here to give SetProperty a parent.
        /// </summary>
        public void Load()
        {
            string error;
            if (Load(settingsFileFullPath, out error))
                return;


            if (settings.SelectSingleNode("/" + XmlNodeName) == null)
                settings.AppendChild(settings.CreateElement(XmlNodeName));
        }

        /// <summary>
        /// The new document replaces the old one even when reading fails, so a failure leaves
        /// settings empty rather than keeping the previous content.
        /// </summary>
        public bool Load(string s, out string error)
        {
            try
            {
                settings = new XmlDocument();
                settings.Load(s);
                error = null;
                return true;
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            return false;
        }

        /// <summary>
        /// The initial directory set in the constructor is cleared on every call. A cancel returns
        /// false with an empty filename.
        /// </summary>
        public bool PromptUserFile(out string filename)
        {
            filename = "";
            ofd.Title = "Please select XML file containing License Key";
            ofd.Filter = "License files|*.xml|All|*.*";
            ofd.InitialDirectory = "";
            if (ofd.ShowDialog() == DialogResult.Cancel) return false;

            filename = ofd.FileName;
            return true;
        }

        public void Save()
        {
            try
            {
                string saveDirectory = Path.GetDirectoryName(settingsFileFullPath);
                if (Directory.Exists(saveDirectory) == false)
                    Directory.CreateDirectory(saveDirectory);
                settings.Save(settingsFileFullPath);
            }
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show("Error:\r\n\r\n" + err.Message + "\r\n\r\nwhile saving licensing information. Please contact admin@licensing.example");
            }
        }

        /// <summary>
        /// A missing folder ends quietly, and File.Delete does not throw for a missing file.
        /// </summary>
        public void Delete()
        {
            try
            {
                if (Directory.Exists(Path.GetDirectoryName(settingsFileFullPath)) == false)
                    return;
                File.Delete(settingsFileFullPath);
            }
            catch (Exception err)
            {
                MessageBox.Show("Error:\r\n\r\n" + err.Message + "\r\n\r\nwhile deleting licensing information. Please contact admin@licensing.example");
            }
        }

        /// <summary>
        /// Load must run first, since settings is created there. name goes into an XPath
        /// expression, so it must be a valid element name.
        /// </summary>
        public string GetProperty(string name)
        {

            XmlNode node = settings.SelectSingleNode("/" + XmlNodeName + "/" + name);
            if (node == null)
                return null;
            return node.InnerText;
        }

        /// <summary>
        /// The new element is appended under the root found by an absolute path, so the document's
        /// root must be Settings.
        /// </summary>
        public void SetProperty(string name, string value)
        {
            XmlNode node = settings.SelectSingleNode("/" + XmlNodeName + "/" + name);

            // ensure to create a node if not exists
            if (node == null)
            {
                node = settings.CreateNode(XmlNodeType.Element, name, null);
                settings.DocumentElement.SelectSingleNode("/" + XmlNodeName).AppendChild(node);
            }
            node.InnerText = value;
        }

        /// <summary>
        /// "42" gives 42 and true. "abc" sets value to 0 and returns false. A missing element
        /// returns false and leaves value untouched.
        /// </summary>
        public bool GetPropertyInt(string name, ref int value)
        {
            var strValue = GetProperty(name);
            if (strValue == null) return false;

            return int.TryParse(strValue, out value);
        }

    }
}

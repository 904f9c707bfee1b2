using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Cleaner.Framework
{
    /// <summary>
    /// The store of file records: each record is kept as &lt;ID&gt;.xml in the program's folder, so
    /// every Instance finds what another one saved.
    /// </summary>
    public class Instance
    {
        public void UpdateFile(CleanerFile file)
        {
            using (FileStream stream = File.Create(Application.StartupPath + @"\" + file.ID + ".xml"))
            {
                new XmlSerializer(typeof(CleanerFile)).Serialize(stream, file);
            }
        }
    }
}

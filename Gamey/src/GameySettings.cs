using System.IO;
using System.Xml.Serialization;

namespace Gamey.Settings
{
    /// <summary>
    /// Where the MAME executable and its ROM archives are; kept as an XML file by Env.
    /// </summary>
    public class GameySettings
    {
        public string MamePath { get; set; }

        public string RomsPath { get; set; }

        /// <summary>
        /// True while either path is unset, since loading the games needs both.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return string.IsNullOrEmpty(MamePath) || string.IsNullOrEmpty(RomsPath);
            }
        }

        public static GameySettings Load(string path)
        {
            using (var file = File.OpenRead(path))
            {
                return (GameySettings)new XmlSerializer(typeof(GameySettings)).Deserialize(file);
            }
        }

        public void Save(string path)
        {
            using (var file = File.Create(path))
            {
                new XmlSerializer(typeof(GameySettings)).Serialize(file, this);
            }
        }
    }
}

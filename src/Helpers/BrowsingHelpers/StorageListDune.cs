/*
 * Maps the XML storage list file: a storage_list root whose storages element holds storage entries
 * with id, label, name and secondary mount path, read by XmlSerializer.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Assets.Scripts.Helpers.BrowsingHelpers
{
    [XmlRoot("storage_list")]
    public class StorageListDune
    {
        [XmlArray("storages")]
        [XmlArrayItem("storage")]
        public List<Storage> Storages  { get; set; }
    }

    public class Storage
    {
        [XmlElement("id")]
        public string Id { get; set; }

        [XmlElement("label")]
        public string Label { get; set; }

        [XmlElement("name")]
        public string Name { get; set; }

        [XmlElement("secondary_mount_path")]
        public string SecondaryMountPath { get; set; }
    }
}

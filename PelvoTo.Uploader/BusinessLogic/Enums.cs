/*
 * Declares the link kinds, copy kinds and upload states used by the uploader; each XmlEnum
 * attribute fixes the lowercase name that XML serialization writes and reads.
 */
using System;
using System.Xml.Serialization;

namespace PelvoTo.Uploader.BusinessLogic
{
    [Serializable]
    public enum LinkTypes
    {
        [XmlEnum(Name = "directLink")]
        DirectLink,
        [XmlEnum(Name = "blogLink")]
        BlogLink,
        [XmlEnum(Name = "boardLink")]
        BoardLink,
        [XmlEnum(Name = "friendLink")]
        FriendLink
    }

    [Serializable]
    public enum CopyTypes
    {
        [XmlEnum("resized")]
        Resized,
        [XmlEnum("original")]
        Original
    }

    /// <summary>
    /// Uploader.Upload sets Uploaded on success and Error once every attempt has failed.
    /// </summary>
    [Serializable]
    public enum DescriptorState
    {
        Uploading,
        Uploaded,
        Error
    }
}

/*
 * Wraps XmlSerializer for any type; only reading converts failures, so a corrupt file reaches
 * callers as UploaderException while write errors pass through unchanged.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace PelvoTo.Uploader.Helpers
{
    internal static class SerializationHelper
    {
        /// <summary>
        /// Reads an object with XmlSerializer; any failure comes out as UploaderException.
        /// </summary>
        public static T Deserialize<T>(Stream stream)
        {
            try
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
            catch (Exception ex)
            {
                // The inner exception keeps the original error and its stack.
                throw new UploaderException(ex.Message, ex);
            }
        }

        public static void Serialize<T>(T value, Stream stream)
        {
            new XmlSerializer(typeof(T)).Serialize(stream, value);
        }
    }
}

/*
 * Helpers that turn objects into XML text and back with XmlSerializer, copy objects through that
 * round trip, convert XML to and from a DataSet, and write or read XML files. The conversion
 * helpers return null or an empty string on failure; the file helpers let exceptions through.
 */
using System;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Data.SqlClient;
using System.Data;
using System.Xml;


namespace CytaLio.XDb
{
	/// <summary>
	/// Provides methods for serialization/deserialization of objects into/from XML.
	/// </summary>
	public class XMLSerializer
	{
		public XMLSerializer()
		{

		}
		/// <summary>
		/// Serialize an object into an XML string
		/// </summary>
		/// <param name="pObject"></param>
		/// <returns></returns>
		public static string SerializeObject(object pObject)
		{
			try
			{
				// Produces indented UTF-8 text. Any failure, a null object included, returns null.
				MemoryStream memoryStream = new MemoryStream();
				Type t = pObject.GetType();
				XmlSerializer xs = new XmlSerializer(t);
				using (XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8))
				{
					xmlTextWriter.Formatting = Formatting.Indented;
					xs.Serialize(xmlTextWriter, pObject);
					memoryStream = (MemoryStream) xmlTextWriter.BaseStream;
					return UTF8ByteArrayToString(memoryStream.ToArray());
				}
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Reconstruct an object from an XML string
		/// </summary>
		/// <param name="pXmlizedString"></param>
		/// <returns></returns>
		public static object DeserializeObject(string pXmlizedString, Type objectType)
		{
			try
			{
				
				// Returns null on any failure, including a null string or XML that does not match
				// objectType.
				XmlSerializer xs = new XmlSerializer(objectType);

				using (MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(pXmlizedString)))
				{
					return xs.Deserialize(memoryStream);
				}
				
			}
			catch (ArgumentNullException)
			{
				return null;
			}
			catch (Exception)
			{
				return null;
			}
		}
		
		/// <summary>
		/// Convert a UTF8 byte array to string
		/// </summary>
		/// <param name="characters"></param>
		/// <returns></returns>
		private static string UTF8ByteArrayToString(byte[] characters)
		{
			
			UTF8Encoding encoding = new UTF8Encoding();
			return encoding.GetString(characters);
		}
		
		/// <summary>
		/// Convert a string to utf8 byte array
		/// </summary>
		/// <param name="pXmlString"></param>
		/// <returns></returns>
		private static byte[] StringToUTF8ByteArray(string pXmlString)
		{
			UTF8Encoding encoding = new UTF8Encoding();
			return encoding.GetBytes(pXmlString);
		}

        /// <summary>
        /// Copies only what XmlSerializer writes and reads back, such as public read/write
        /// properties. objToCopy must not be null, and a failed round trip yields null, which the
        /// cast turns into an exception when T is a value type.
        /// </summary>
        public static T CreateObjectDeepCopy<T>(T objToCopy)
        {
            string objInXmlString = XMLSerializer.SerializeObject(objToCopy);
            return (T)XMLSerializer.DeserializeObject(objInXmlString, objToCopy.GetType());
        }

        /// <summary>
        /// Convet the given xmlData to a DatSet
        /// </summary>
        /// <param name="xmlData"></param>
        /// <returns></returns>
        public DataSet ConvertXMLToDataSet(string xmlData)
        {
            StringReader stream = null;
            XmlTextReader reader = null;
            try
            {
                DataSet xmlDS = new DataSet();
                stream = new StringReader(xmlData);
                // Load the XmlTextReader from the stream
                reader = new XmlTextReader(stream);
                reader.XmlResolver = null;
                xmlDS.ReadXml(reader);
                return xmlDS;
            }
            catch
            {
                return null;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        public static string ConvertDataSetToXML(DataSet xmlDS)
        {
            MemoryStream stream = null;
            XmlTextWriter writer = null;
            try
            {
                stream = new MemoryStream();
                // Load the XmlTextWriter from the stream
                writer = new XmlTextWriter(stream, Encoding.Unicode);

                // Write to the stream with the WriteXML() method
                xmlDS.WriteXml(writer);
                // Reads the bytes back from the start as UTF-16, matching the writer's encoding,
                // and trims surrounding whitespace. Any failure returns an empty string.
                int count = (int)stream.Length;
                byte[] arr = new byte[count];
                stream.Seek(0, SeekOrigin.Begin);
                stream.Read(arr, 0, count);
                UnicodeEncoding utf = new UnicodeEncoding();
                return utf.GetString(arr).Trim();
            }
            catch
            {
                return String.Empty;
            }
            finally
            {
                if (writer != null) writer.Close();
            }
        }

        public static void SaveXMLDocumentToFile(string XMLString, string filePath)
        {
            try
            {
                // Overwrites any existing file. File.WriteAllText writes UTF-8 without a byte
                // order mark.
                File.WriteAllText(filePath, XMLString);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static object LoadXMLDocumentfromFile(Type objectType, string filePath)
        {
            object obj = null;
            try
            {
                // File errors are passed on, but content that does not deserialize to objectType
                // gives null.
                StreamReader reader = new StreamReader(filePath);
                string xmlData = reader.ReadToEnd();
                reader.Close();
                if (xmlData != null)
                {
                    obj = DeserializeObject(xmlData, objectType);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            
            return obj;
        }

	}
}

/*
 * Base class for objects stored in one shared XML database file. The file's state lives in the
 * static XDbState, so OpenDb must run before any search, save or delete, and every instance uses
 * the same open file. Each object is matched to its stored copy by its Guid. A new instance gets a
 * fresh Guid, and an object read back from the file takes the stored value through the setter.
 */
using System.Xml.Serialization;
using System.Xml;
using System;
using System.Collections.Generic;

namespace CytaLio.XDb
{
    public class XDbBase : IXDbSerializable
    {
        public XDbBase() 
        { 
        
        }

       
        public static bool DbIsEmpty
        {
            get
            {
                return XDbState.IsEmpty;
            }
        }

        private Guid guid = Guid.NewGuid();
        public Guid Guid
        {
            get { return this.guid; }
            set { this.guid = value; }
        }

        /// <summary>
        /// Points at this object's element in the loaded document. XmlIgnore keeps it out of the
        /// serialized data, and XDbState uses it to find the copy to replace or remove.
        /// </summary>
        [XmlIgnore]
        public XmlNode XmlNode
        {
            get;
            set;
        }

        /// <summary>
        /// The file name after the last backslash, extension included, becomes the root element
        /// name, e.g. "C:\\data\\db.xml" gives root "db.xml". A character that an element name
        /// cannot hold is encoded, so "1 db.xml" gives "_x0031__x0020_db.xml".
        /// </summary>
        public static void OpenDb(string fileName)
        {
            string[] words = fileName.Split('\\');
            XDbState.OpenXDb(fileName, XmlConvert.EncodeLocalName(words[words.Length - 1]));
        }

        public static void CloseDb()
        {
            XDbState.CloseXDb();
        }


        public static List<DynamicType> Search<DynamicType>(Predicate<DynamicType> searchFunction) where DynamicType : IXDbSerializable
        {
            return XDbState.Search(searchFunction);
        }

        public static List<DynamicType> Search<DynamicType>(string query) where DynamicType : IXDbSerializable
        {
            return XDbState.Search<DynamicType>(query);
        }

        public static DynamicType GetSingle<DynamicType>(Predicate<DynamicType> searchFunction) where DynamicType : IXDbSerializable
        {
            List<DynamicType> result = XDbState.Search(searchFunction);
            // Returns the first match in document order, or default (null for a class) when
            // nothing matches.
            return result.Count == 0 ? default(DynamicType) : result[0];
        }

        public static DynamicType GetSingle<DynamicType>(string query) where DynamicType : IXDbSerializable
        {
            List<DynamicType> result = XDbState.Search<DynamicType>(query);
            return result.Count == 0 ? default(DynamicType) : result[0];
        }

        /// <summary>
        /// Removes only this object; Delete(true) also removes the stored objects held in its
        /// properties and lists.
        /// </summary>
        public void Delete()
        {
            Delete(false);
        }

        public void Delete(bool deep)
        {
            XDbState.Delete(this, deep);
        }

        /// <summary>
        /// Writes the whole file. Save(false) only changes the loaded document; the change reaches
        /// the file at a later save or delete.
        /// </summary>
        public void Save()
        {
            Save(true);
        }

        public void Save(bool persistData)
        {
            XDbState.SaveObject(this, persistData);
        }

    }
}

/*
 * Keeps one XML document in static fields and stores objects in it grouped by type. Under the root
 * element there is one container per type, named by the full type name, and it holds one
 * serialized element per object. SaveObject removes the object's old element, saves nested stored
 * objects into their own containers, then appends a newly serialized element. Delete removes
 * elements the same way. Both searches deserialize the matching elements and attach each live node
 * to its object. OpenXDb must run first, because every other member uses the document it loads.
 */
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System;
using System.Reflection;
using System.IO;
using System.Collections;
using System.Text;

namespace CytaLio.XDb
{
    public static class XDbState
    {
        private static XmlDocument xmlDocument;
        private static XmlNode rootNode;
        private static string filePath;
        private static string rootNodeName;

       
        /// <summary>
        /// Loads filePath, first creating it with an XML declaration and an empty root named
        /// rootNodeName if it does not exist. The null XmlResolver stops loading from fetching
        /// external resources such as a DTD.
        /// </summary>
        public static void OpenXDb(string filePath, string rootNodeName)
        {
            XDbState.filePath = filePath;
            XDbState.rootNodeName = rootNodeName;

            xmlDocument = new XmlDocument();
            xmlDocument.XmlResolver = null;
            if (File.Exists(filePath))
            {
                xmlDocument.Load(filePath);
            }
            else
            {
                XmlTextWriter writer = new XmlTextWriter(filePath, Encoding.UTF8);
                writer.Formatting = Formatting.None;
                writer.WriteProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");
                writer.WriteStartElement(rootNodeName);
                writer.Close();
                xmlDocument.Load(filePath); 
            }

            // A file renamed since it was written keeps its old root element: that root is used.
            if (xmlDocument.DocumentElement != null)
                rootNodeName = XDbState.rootNodeName = xmlDocument.DocumentElement.Name;
            // The root is looked up by name under the document, and it is created and appended
            // only when no such element exists.
            rootNode = xmlDocument.ChildNodes.Count > 0 ? xmlDocument.SelectSingleNode(rootNodeName) : xmlDocument.CreateElement(rootNodeName);
            if (xmlDocument.SelectSingleNode(rootNodeName) == null)
            {
                xmlDocument.AppendChild(rootNode);
            }
        }


        public static void SaveObject(IXDbSerializable iXDbSerializable, bool persistData)
        {
            Type type = iXDbSerializable.GetType();
            string typeString = type.ToString();

            PropertyInfo[] properties = type.GetProperties();
            // Removal happens before the nested saves. The container returned here is reused
            // below, so the new element is appended at the end of the same container.
            XmlNode parentTypeNode = XDbState.RemoveCurrentObject(iXDbSerializable.GetType().ToString(), iXDbSerializable);

            foreach (PropertyInfo propertyInfo in properties)
            {
                object obj = propertyInfo.GetValue(iXDbSerializable, null);

                // Nested objects are saved with the same persistData, so with true the file is
                // written once per nested object and once more for this one. A list counts as
                // holding stored objects only when its first item is one.
                if (obj is IXDbSerializable)
                {
                    (obj as IXDbSerializable).Save(persistData);
                }
                else if (obj is ICollection)
                {
                    IList collection = obj as IList;
                    if (collection != null && collection.Count > 0 && collection[0] is IXDbSerializable)
                    {
                        foreach (object oCollectionObj in collection)
                        {
                            (oCollectionObj as IXDbSerializable).Save(persistData);
                        }
                    }
                }
            }

            if (parentTypeNode == null)
            {
                parentTypeNode = xmlDocument.CreateElement(typeString);
                rootNode.AppendChild(parentTypeNode);
            }
            
            XmlSerializer serializer = new XmlSerializer(type);
            StringWriter stringTempWriter = new StringWriter();

            XmlDocument newDoc = new XmlDocument();

            serializer.Serialize(stringTempWriter, iXDbSerializable);
            newDoc.InnerXml = stringTempWriter.ToString();

            if (newDoc.ChildNodes.Count > 0)
            {
                // Child 0 is the XML declaration the serializer writes and child 1 is the object's
                // element. That element is imported into the database document before it is
                // appended.
                iXDbSerializable.XmlNode = xmlDocument.ImportNode(newDoc.ChildNodes[1], true);
                parentTypeNode.AppendChild(iXDbSerializable.XmlNode);
            }

            if (persistData)
            {
                xmlDocument.Save(filePath);
            }
        }


        /// <summary>
        /// A deep delete first recurses into nested stored objects and then removes this one. The
        /// file is written in every case, whatever the deep flag.
        /// </summary>
        public static void Delete(IXDbSerializable iXDbSerializable, bool deep)
        {
            if (deep)
            {
                PropertyInfo[] properties = iXDbSerializable.GetType().GetProperties();

                foreach (PropertyInfo propertyInfo in properties)
                {
                    object obj = propertyInfo.GetValue(iXDbSerializable, null);
                    if (obj is IXDbSerializable)
                    {
                        Delete(obj as IXDbSerializable, true);
                    }
                    else if (obj is ICollection)
                    {
                        IList collection = obj as IList;
                        if (collection != null && collection.Count > 0 && collection[0] is IXDbSerializable)
                        {
                            foreach (object collectionObj in collection)
                            {
                                Delete(collectionObj as IXDbSerializable, true);
                            }
                        }
                    }
                }
            }

            XDbState.RemoveCurrentObject(iXDbSerializable.GetType().ToString(), iXDbSerializable);
            xmlDocument.Save(filePath);
        }


        /// <summary>
        /// Returns the type's container node even when nothing was removed, so SaveObject can reuse
        /// it. An object that came back inline in its parent has no node of its own: its stored
        /// copy is found by its Guid.
        /// </summary>
        public static XmlNode RemoveCurrentObject(string typeString, IXDbSerializable iXDbSerializable)
        {
            XmlNode oldParentTypeNode = rootNode.SelectSingleNode(typeString);
            if (iXDbSerializable.XmlNode == null && oldParentTypeNode != null)
                iXDbSerializable.XmlNode = oldParentTypeNode.SelectSingleNode("*[Guid='" + iXDbSerializable.Guid + "']");
            if (iXDbSerializable.XmlNode != null && oldParentTypeNode != null)
            {
                try
                {
                    // RemoveChild throws when the node is not a direct child of this container,
                    // and that exception is passed on. The object keeps its now detached XmlNode.
                    oldParentTypeNode.RemoveChild(iXDbSerializable.XmlNode);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            return oldParentTypeNode;
        }


        public static List<DynamicType> Search<DynamicType>(Predicate<DynamicType> searchFunction) where DynamicType : IXDbSerializable
        {
            Type type = typeof(DynamicType);
            // The path is root/full type name/type name; the last step is the class name, which
            // XmlSerializer uses as the default element name. Every stored object of the type is
            // deserialized before the predicate filters them.
            XmlNodeList xmlNodeList = xmlDocument.SelectNodes(String.Format("/" + XDbState.rootNodeName + "/{0}/{1}", type.FullName, type.Name));
            List<DynamicType> list = ExtractObjectsFromNodes<DynamicType>(xmlNodeList);

            return list.FindAll(searchFunction);
        }


        private static List<DynamicType> ExtractObjectsFromNodes<DynamicType>(XmlNodeList xmlNodeList)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(DynamicType));
            List<DynamicType> list = new List<DynamicType>();
            foreach (XmlNode n in xmlNodeList)
            {
                StringReader sr = new StringReader(n.OuterXml);
                DynamicType insertContent = (DynamicType)serializer.Deserialize(sr);
                ((IXDbSerializable)(object)insertContent).XmlNode = n;
                list.Add(insertContent);
            }
            return list;
        }


        public static List<DynamicType> Search<DynamicType>(string queryString) where DynamicType : IXDbSerializable
        {
            Type type = typeof(DynamicType);
            List<DynamicType> list = new List<DynamicType>();

            // The query is an XPath predicate. For type Ns.Item and query "Name='A'", the path
            // becomes root/Ns.Item/Item[Name="A"].
            queryString = queryString.Replace("'", "\"");
            string wholeQuery = rootNodeName + "/" + type.FullName + "/" + type.Name + "[" + queryString + "]";

            try
            {
                XmlNodeList xmlNodeList = xmlDocument.SelectNodes(wholeQuery);
                if (xmlNodeList != null)
                {
                    list = ExtractObjectsFromNodes<DynamicType>(xmlNodeList);
                }
            }
            catch (Exception e)
            {
                // Any failure, including bad XPath syntax, surfaces as this wrapper with the
                // original exception inside.
                throw new Exception("Could not search. Possible bad query syntax?", e);
            }
            return list;
        }


        public static void CloseXDb()
        {
            // The body runs at most once. Only the document reference is dropped; the root node,
            // path and name stay set, and members that reach the document throw until OpenXDb runs
            // again.
            while (xmlDocument != null)
            {
                xmlDocument = null;
            }
        }


        public static bool IsEmpty
        {
            get
            {
                // Looks for any element two levels below the root, meaning any stored object. Type
                // containers left empty still count as empty.
                return xmlDocument.DocumentElement.SelectSingleNode("*/*") == null;
            }
        }


    }
}

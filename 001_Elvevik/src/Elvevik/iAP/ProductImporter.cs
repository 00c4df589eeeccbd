using System;
using System.IO;
using System.Xml.XPath;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;

using Product = Elvevik.iAP.Store.Product;

namespace Elvevik.iAP
{
    /// <summary>
    /// One T is created per Product element. Subclasses override HandleGameSpecificXML to read
    /// their own fields.
    /// </summary>
    public class ProductImporter<T>
        where T : Elvevik.iAP.Store.Product, new()
    {
        public ProductImporter() { }

        /// <summary>
        /// Imports an xml file with Products from a path relative to the
        /// application's data folder.
        /// </summary>
        /// <param name="xmlPath"></param>
        /// <returns></returns>
        public List<T> Import(string xmlPath)
        {
            // Every "Assets/" is replaced before dataPath is prefixed. For example,
            // "Assets/Data/p.xml" becomes dataPath + "/Data/p.xml". FileMode.Open throws if the
            // file is missing.
            xmlPath = xmlPath.Replace("Assets/", "/");
            xmlPath = Application.dataPath + xmlPath;
            using (FileStream strm = new FileStream(xmlPath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                if (strm.CanRead)
                {
                    return Import(strm);
                }
            }
            return null;
        }

        /// <summary>
        /// Imports Products from a byte array holding the product xml.
        /// </summary>
        /// <param name="data">Byte array with embedded product xml file contents</param>
        /// <returns>The imported products, or null if the data cannot be read</returns>
        public List<T> Import(byte[] data)
        {
            System.IO.MemoryStream strm = new MemoryStream(data);
            if (strm.CanRead)
            {
                return Import(strm);
            }
            return null;
        }

        public List<T> Import(Stream strm)
        {
            List<T> productList = new List<T>();

            XmlReaderSettings settings = new XmlReaderSettings();
            // With no resolver, external entities and DTDs referenced by the XML are not fetched.
            settings.XmlResolver = null;
            XPathDocument doc = new XPathDocument(XmlReader.Create(strm, settings));

            if (doc != null)
            {
                XPathNavigator nav = doc.CreateNavigator();

                //Get all product ITEMS
                XPathExpression exp = XPathExpression.Compile("//Product");
                // "//Product" matches Product elements at any depth, in document order.
                XPathNodeIterator iter = nav.Select(exp);

                foreach (XPathNavigator prodItem in iter)
                {
                    T product = new T();
                    Product temp_product = product;


                    temp_product.ProductIdentifier = GetAttributeValue(prodItem, "@ProductId");
                    // A product without a ProductId, or with an empty one, is still added with a
                    // null identifier.
                    if (temp_product.ProductIdentifier == null)
                    {
                        Debug.LogWarning("ProductID is missing!");
                    }

                    // This runs after ProductIdentifier is set, so overrides can read it.
                    HandleGameSpecificXML(product, prodItem);

                    productList.Add(product);
                }
            }

            return productList;
        }


        //Get Values from XML
        protected string GetAttributeValue(XPathNavigator nav, string attributeName)
        {
            // attributeName is an XPath relative to the element, such as "@ProductId". An empty
            // value returns null, the same as an absent one.
            XPathNavigator node = nav.SelectSingleNode(attributeName);
            string ret = null;
            if (node != null && string.IsNullOrEmpty(node.Value) == false)
            {
                ret = node.Value;
            }
            return ret;
        }

        protected virtual void HandleGameSpecificXML(T product, XPathNavigator navigator)
        {

        }
    }
}

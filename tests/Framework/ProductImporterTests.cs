/*
 * Reads store catalogue XML into product objects, either from bytes or from an Assets path.
 * PackImporter shows how a game adds its own attribute, Amount, on top of the base importer's
 * handling of ProductId. The catalogue holds two products inside a category and one outside it
 * with an empty ProductId, to check that both levels are read in document order.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.XPath;
using Elvevik.iAP;
using UnityEngine;
using Xunit;

namespace Tests.Framework
{
    public class PackProduct : Store.Product
    {
        public int Amount;
    }

    // A game's importer reads its own fields, as StoreProductImporter does for StoreProduct.
    public class PackImporter : ProductImporter<PackProduct>
    {
        protected override void HandleGameSpecificXML(PackProduct product, XPathNavigator navigator)
        {
            string amount = GetAttributeValue(navigator, "@Amount");
            // A product without an Amount attribute gets 0. A value that is not a number makes
            // int.Parse throw FormatException.
            product.Amount = amount == null ? 0 : int.Parse(amount);
        }
    }

    public class ProductImporterTests
    {
        const string c_catalogue =
            "<Store><Category Name=\"Gold\">" +
            "<Product ProductId=\"btgold_1_en\" Amount=\"50\"/>" +
            "<Product ProductId=\"btgold_2_en\" Amount=\"120\"/>" +
            "</Category><Product ProductId=\"\" Amount=\"5\"/></Store>";

        [Fact]
        public void ProductsAreReadFromTheCatalogueXmlInDocumentOrder()
        {
            // Import takes the raw UTF-8 bytes of the XML.
            List<PackProduct> products = new PackImporter().Import(Encoding.UTF8.GetBytes(c_catalogue));

            Assert.Equal(3, products.Count);
            Assert.Equal("btgold_1_en", products[0].ProductIdentifier);
            // The second product's own attribute is read through the game's importer hook.
            Assert.Equal(120, products[1].Amount);
            // An empty ProductId is kept, with no identifier.
            Assert.Null(products[2].ProductIdentifier);
            Assert.Equal(5, products[2].Amount);
        }

        [Fact]
        public void AnAssetsPathIsReadFromTheDataFolder()
        {
            // The Assets path used below is looked up under Application.dataPath, so the file is
            // written into Data there.
            string folder = Path.Combine(Application.dataPath, "Data");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "products_test.xml"), c_catalogue);

            Assert.Equal(3, new PackImporter().Import("Assets/Data/products_test.xml").Count);
            // A path with no file behind it throws FileNotFoundException.
            Assert.Throws<FileNotFoundException>(() => new PackImporter().Import("Assets/Data/missing.xml"));
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using QuabeTix.Backup.Schema;
using QuabeTix.DynamicUtils;

namespace Backup.Tests
{
    public class SchemaAndDynamicUtilsTests
    {
        const string Config = "<?xml version=\"1.0\"?><configuration><appSettings>" +
            "<add key=\"Servidor\" value=\"PC01\" /><add key=\"Instancia\" value=\"COMPAC\" />" +
            "</appSettings></configuration>";

        [Fact]
        public void XmlSettingsReadByIndexedAndPlainKeys()
        {
            // The dynamic tree built from the XML is read below by dotted paths.
            dynamic settings = Config.ConvertXMLToDynamic();

            // The "add" entries are grouped into one record each, with attributes as plain names.
            var records = (DynamicUtil.GetDynamicValues(settings, "configuration.appSettings.add") as DictionaryA<string, object>)
                .Items.Select(p => p.Value as DictionaryA<string, object>).ToArray();
            Assert.Equal(2, records.Length);
            Assert.Equal("COMPAC", records[1].Items.First(p => p.Key.Contains(".value")).Value);

            // A path can start below the root, since "configuration." is left off here. With two
            // "add" entries the first one's key comes back.
            Assert.Equal("Servidor", DynamicUtil.GetDynamicValues<string>(settings, "appSettings.add.key"));
            // A path that matches nothing gives null rather than throwing.
            Assert.Null(DynamicUtil.GetDynamicValues<string>(settings, "appSettings.missing"));
        }

        [Fact]
        public void BadXmlIsRejected()
        {
            // Empty input and malformed XML fail with different exception types, so a caller
            // catching one does not catch the other.
            Assert.Throws<System.IO.InvalidDataException>(() => "".ConvertXMLToDynamic());
            Assert.Throws<InvalidCastException>(() => "<a><b></a>".ConvertXMLToDynamic());
        }

        [Fact]
        public void JsonListsFlattenUnderTheirParentAndRegroup()
        {
            var flat = DynamicUtil.ConvertToDictionary("{\"a\":[{\"x\":1,\"y\":2},{\"x\":3,\"y\":4}],\"b\":{\"z\":\"$5\"}}");
            // List items flatten under their parent's name with no index, so keys repeat in item
            // order. The "$" of "$5" is dropped from the value.
            Assert.Equal(new[] { "a.x", "a.y", "a.x", "a.y", "b.z" }, flat.Items.Select(p => p.Key));
            Assert.Equal("5", flat.Items.Last().Value);

            var grouped = DynamicUtil.GetDynamicValues(flat, "a.");
            // Regrouping by "a." gives one record per list item, numbered from 1.
            Assert.Equal(new[] { "a.1", "a.2" }, grouped.Items.Select(p => p.Key));
            // JSON integers come back as long, so the second item's x is 3L, not 3.
            Assert.Equal(3L, DynamicUtil.GetDynamicValues<long>(grouped.Items[1], "a.x"));
        }

        [Theory]
        [InlineData("LORLEREL i® COMERCIAL START PRO", ProductsID.ComercialSPID)]
        [InlineData("BriteVex Comercial Premium", ProductsID.ComercialID)]
        [InlineData("Nóminas", ProductsID.NominasID)]
        [InlineData("AdminPAQ", ProductsID.AdminPAQID)]
        public void ProductIsRecognisedByName(string name, string id)
        {
            var product = new Product(name);
            // The id comes from the free-text name, whatever its marks and accents. The name shown
            // comes from the id, not from the text given.
            Assert.Equal(Guid.Parse(id), product.ID);
            Assert.Equal(ProductsID.GetProductName(id), product.Name);
            Assert.NotEmpty(product.Picture);
            Assert.Empty(product.Companies);
        }

        [Theory]
        [InlineData("Factura", ProductsID.FacturacionID)]
        [InlineData("AdminPAQ", ProductsID.AdminPAQID)]
        public void CloudBackupGroupIsRecognisedByName(string name, string id)
        {
            var group = new CloudBackupCompany(name);
            Assert.Equal((Guid.Parse(id), ProductsID.GetProductName(id)), (group.ProductID, group.ProductName));
        }

        [Fact]
        public void UnknownProductIsRejected()
        {
            // An unmatched name throws the base Exception type itself, which Assert.Throws matches
            // exactly.
            Assert.Throws<Exception>(() => new Product("Hoja de cálculo"));
        }
    }
}

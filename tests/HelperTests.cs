/*
 * Checks three helper-library behaviours, each through temporary files. Card data saved to a file
 * and loaded into a fresh object must keep every name, organisation, address and phone field.
 * Compressing text must produce gzip, and decompressing it must restore the same UTF-8 text.
 * PhoneNumber's text form must list its set flags in parentheses, or show nothing after the
 * number.
 */
using System.IO;
using System.Text;
using BusinessCardReaderHelper;
using Xunit;

namespace BusinessCardReader.Tests
{
    public class HelperTests
    {
        [Fact]
        public void VCardRdfDataSavedAndLoadedKeepsEveryField()
        {
            var card = new VCardRdfData
            {
                FormattedName = "Dr. Jane Q. Doe Jr.",
                NameHonorificPrefix = "Dr.",
                NameGivenName = "Jane",
                NameAdditionalName = "Q.",
                NameFamilyName = "Doe",
                NameHonorificSuffix = "Jr.",
                OrganisationOrganisationName = "Acme",
                OrganisationOrganisationUnit = "Research",
                Role = "Engineer",
                Url = "http://example.org",
                Email = "jane@example.org",
                UniqueId = "card42"
            };
            card.Addresses.Add(new Address { StreetAddress = "1 Main St", Locality = "Springfield", PostalCode = "12345", CountryName = "Utopia" });
            // Going by the asserts below, setting the first and fourth flags gives Work/Cell, and
            // setting the second and third gives Home/Fax.
            card.PhoneNumbers.Add(new PhoneNumber("555-1", true, false, false, true));
            card.PhoneNumbers.Add(new PhoneNumber("555-2", false, true, true, false));
            string file = Path.GetTempFileName();
            card.SaveDataToFile(file);

            // A fresh instance is used, so every asserted value must have come through the file,
            // not from leftover state.
            var loaded = new VCardRdfData();
            loaded.LoadDataFromFile(file);

            Assert.Equal("Dr. Jane Q. Doe Jr.", loaded.FormattedName);
            Assert.Equal(new[] { "Dr.", "Jane", "Q.", "Doe", "Jr." }, new[] { loaded.NameHonorificPrefix, loaded.NameGivenName, loaded.NameAdditionalName, loaded.NameFamilyName, loaded.NameHonorificSuffix });
            Assert.Equal(new[] { "Acme", "Research", "Engineer", "http://example.org", "jane@example.org", "card42" }, new[] { loaded.OrganisationOrganisationName, loaded.OrganisationOrganisationUnit, loaded.Role, loaded.Url, loaded.Email, loaded.UniqueId });
            // Assert.Single fails unless exactly one address was loaded, so a duplicated or lost
            // address is caught.
            Address address = Assert.Single(loaded.Addresses);
            Assert.Equal(new[] { "1 Main St", "Springfield", "12345", "Utopia" }, new[] { address.StreetAddress, address.Locality, address.PostalCode, address.CountryName });
            Assert.Equal(2, loaded.PhoneNumbers.Count);
            Assert.Equal("555-1 (Work/Cell)", loaded.PhoneNumbers[0].ToString());
            Assert.Equal("555-2 (Home/Fax)", loaded.PhoneNumbers[1].ToString());
        }

        [Fact]
        public void CompressorRoundTripKeepsNonAsciiText()
        {
            // Non-ASCII letters and tag-like markup are written as UTF-8. A round trip that lost
            // the encoding or changed those characters would fail the final assert.
            string text = "Müller; Ærøskøbing – Ĳssel\n<v:fn>Zoë</v:fn>";
            string source = Path.GetTempFileName(), packed = Path.GetTempFileName(), unpacked = Path.GetTempFileName();
            File.WriteAllText(source, text, Encoding.UTF8);

            Compressor.Compress(source, packed);
            Compressor.Decompress(packed, unpacked);

            byte[] gzip = File.ReadAllBytes(packed);
            // The packed file must start with the gzip magic bytes 0x1F 0x8B.
            Assert.Equal(new byte[] { 0x1F, 0x8B }, new[] { gzip[0], gzip[1] });
            Assert.Equal(text, File.ReadAllText(unpacked, Encoding.UTF8));
        }

        [Fact]
        public void PhoneNumberToStringListsFlagsOrNothing()
        {
            Assert.Equal("555 (Work/Cell)", new PhoneNumber("555", true, false, false, true).ToString());
            // With no flags set, only the bare number is printed, with no empty parentheses.
            Assert.Equal("555", new PhoneNumber("555", false, false, false, false).ToString());
        }
    }
}

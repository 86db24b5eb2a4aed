/*
 * Maps a business card between the properties of VCardRdfData and an RDF/XML document that uses
 * the W3C vCard vocabulary. LoadDataFromFile runs XPath queries with the rdf and v prefixes
 * against a file and turns absent elements into empty strings. SaveDataToFile builds a new
 * document from the same properties and skips most empty values. Phone numbers travel as
 * PhoneNumber objects whose flags map to rdf:type resource URIs, and addresses travel as Address
 * objects. A load followed by a save keeps most fields but only the first address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace BusinessCardReaderHelper
{
    /// <summary>
    /// One postal address. LoadDataFromFile sets each of its four fields to "" when the matching
    /// element is absent, and SaveDataToFile writes only the fields that are not "".
    /// </summary>
    public class Address
    {
        public string StreetAddress { get; set; }
        public string Locality { get; set; }
        public string PostalCode { get; set; }
        public string CountryName { get; set; }
    }

    public class VCardRdfData
    {
        /// <summary>
        /// Phone type URIs. They are compared exactly when loading rdf:type resources and written
        /// as those resources when saving.
        /// </summary>
        private const string RdfResourceWork = "http://www.w3.org/2006/vcard/ns#Work";
        private const string RdfResourceHome = "http://www.w3.org/2006/vcard/ns#Home";
        private const string RdfResourceCell = "http://www.w3.org/2006/vcard/ns#Cell";
        private const string RdfResourceFax = "http://www.w3.org/2006/vcard/ns#Fax";


        /// <summary>
        /// Namespace URIs bound to the rdf and v prefixes, both for XPath queries and for creating
        /// elements.
        /// </summary>
        private const string nsrdf = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
        private const string nsv = "http://www.w3.org/2006/vcard/ns#";

        public string FormattedName { get; set; }
        public string NameHonorificPrefix { get; set; }
        public string NameGivenName { get; set; }
        public string NameAdditionalName { get; set; }
        public string NameFamilyName { get; set; }
        public string NameHonorificSuffix { get; set; }
        public string OrganisationOrganisationName { get; set; }
        public string OrganisationOrganisationUnit { get; set; }
        public string Role { get; set; }
        public string Url { get; set; }
        public string Email { get; set; }
        
        public string AddressStreetAddress { get; set; }
        public string AddressLocality { get; set; }
        public string AddressPostalCode { get; set; }
        /// <summary>
        /// Filled by LoadDataFromFile with one entry per v:adr element. SaveDataToFile writes only
        /// the entry at index 0.
        /// </summary>
        public List<Address> Addresses { get; set; }
        public List<PhoneNumber> PhoneNumbers { get; set; }
        public string UniqueId { get; set; }

        /// <summary>
        /// Creating the lists here lets loading append and saving iterate without null checks. The
        /// string properties stay null until they are loaded or assigned.
        /// </summary>
        public VCardRdfData()
        {
            PhoneNumbers = new List<PhoneNumber>();
            Addresses = new List<Address>();
        }

        /// <summary>
        /// Reads the first matching value of each scalar field and every address and phone entry.
        /// Addresses and PhoneNumbers are appended to, not cleared, so loading twice into one
        /// instance accumulates entries.
        /// </summary>
        public void LoadDataFromFile(string filename)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, Load does not fetch external resources such as DTDs referenced by
            // the file.
            doc.XmlResolver = null;
            doc.Load(filename);

            // The prefixes in the XPath strings below resolve through this manager, not through
            // the prefixes used in the file.
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace("rdf", nsrdf);
            nsmgr.AddNamespace("v", nsv);

            XmlNode node;

            // SelectSingleNode returns the first match in document order, so with several VCard
            // elements only the first value of each field is read. A missing element becomes "",
            // which the save checks treat as absent.
            node = doc.SelectSingleNode("//rdf:RDF/v:VCard/v:fn", nsmgr);
            FormattedName = node != null ? node.InnerText : "";

            // The attribute is looked up by its literal qualified name "rdf:ID", so the file must
            // use that prefix. Without the attribute, UniqueId keeps its previous value.
            node = doc.SelectSingleNode("//rdf:RDF/v:VCard/v:n", nsmgr);
            if(node != null && node.Attributes != null && node.Attributes["rdf:ID"] != null)
            {
                UniqueId = node.Attributes["rdf:ID"].Value;
            }
            
            node = doc.SelectSingleNode("//rdf:RDF/v:VCard/v:n/rdf:Description/v:family-name", nsmgr);
            NameFamilyName = node != null ? node.InnerText : "";

            node = doc.SelectSingleNode("//rdf:RDF/v:VCard/v:n/rdf:Description/v:given-name", nsmgr);
            NameGivenName = node != null ? node.InnerText : "";

            node = doc.SelectSingleNode("//rdf:RDF/v:VCard/v:n/rdf:Description/v:additional-name", nsmgr);
            NameAdditionalName = node != null ? node.InnerText : "";

            node = doc.SelectSingleNode("//rdf:RDF/v:VCard/v:n/rdf:Description/v:honorific-prefix", nsmgr);
            NameHonorificPrefix = node != null ? node.InnerText : "";

            node = doc.SelectSingleNode("//rdf:RDF/v:VCard/v:n/rdf:Description/v:honorific-suffix", nsmgr);
            NameHonorificSuffix = node != null ? node.InnerText : "";


            node = doc.SelectSingleNode("//rdf:RDF/v:VCard/v:email", nsmgr);
            Email = node != null ? node.InnerText : "";

            node = doc.SelectSingleNode("//rdf:RDF/v:VCard/v:role", nsmgr);
            Role = node != null ? node.InnerText : "";

            node = doc.SelectSingleNode("//rdf:RDF/v:VCard/v:url", nsmgr);
            Url = node != null ? node.InnerText : "";

            node = doc.SelectSingleNode("//rdf:RDF/v:VCard/v:org/rdf:Description/v:organisation-name", nsmgr);
            OrganisationOrganisationName = node != null ? node.InnerText : "";

            node = doc.SelectSingleNode("//rdf:RDF/v:VCard/v:org/rdf:Description/v:organisation-unit", nsmgr);
            OrganisationOrganisationUnit = node != null ? node.InnerText : "";

            // Each v:adr produces one Address in document order, with its four fields read
            // relative to that element.
            XmlNodeList adrnodelist = doc.SelectNodes("//rdf:RDF/v:VCard/v:adr", nsmgr);
            if(adrnodelist != null)
            {
                foreach(XmlNode adrnode in adrnodelist)
                {
                    Address ad = new Address();
                    Addresses.Add(ad);

                    node = adrnode.SelectSingleNode("rdf:Description/v:street-address", nsmgr);
                    ad.StreetAddress = node != null ? node.InnerText : "";

                    node = adrnode.SelectSingleNode("rdf:Description/v:locality", nsmgr);
                    ad.Locality = node != null ? node.InnerText : "";

                    node = adrnode.SelectSingleNode("rdf:Description/v:postal-code", nsmgr);
                    ad.PostalCode = node != null ? node.InnerText : "";

                    node = adrnode.SelectSingleNode("rdf:Description/v:country-name", nsmgr);
                    ad.CountryName = node != null ? node.InnerText : "";
                }
            }

            // Each v:tel produces one PhoneNumber, and its rdf:type children set the flags.
            XmlNodeList telnodelist = doc.SelectNodes("//rdf:RDF/v:VCard/v:tel", nsmgr);
            if(telnodelist != null)
            {
                foreach(XmlNode telnode in telnodelist)
                {
                    // The number's text comes from rdf:Description/rdf:value, so each v:tel is
                    // expected to contain one.
                    XmlNode valuenode = telnode.SelectSingleNode("rdf:Description/rdf:value", nsmgr);
                    string phoneNr = valuenode.InnerText;

                    bool isWork = false;
                    bool isHome = false;
                    bool isFax = false;
                    bool isCell = false;

                    // Every rdf:type child is checked, so one number can carry several flags. The
                    // rdf:resource attribute is looked up by that literal qualified name.
                    foreach (XmlNode rdfresourcenode in telnode.SelectNodes("rdf:Description/rdf:type", nsmgr))
                    {
                        XmlAttribute rdfattribute = rdfresourcenode.Attributes["rdf:resource"];
                        string rdfvalue = rdfattribute.InnerText;
                        // Exact string comparisons: a URI that matches none of the four constants
                        // leaves every flag unchanged.
                        if (rdfvalue == VCardRdfData.RdfResourceWork) { isWork = true; }
                        if (rdfvalue == VCardRdfData.RdfResourceHome) { isHome = true; }
                        if (rdfvalue == VCardRdfData.RdfResourceCell) { isCell = true; }
                        if (rdfvalue == VCardRdfData.RdfResourceFax) { isFax = true; }
                    }

                    PhoneNumber ph = new PhoneNumber(phoneNr, isWork, isHome, isFax, isCell);
                    PhoneNumbers.Add(ph);
                }
            }
        }

        /// <summary>
        /// Builds the document from scratch and overwrites the file. The element order is fn, n,
        /// org, role, url, email, the first address, then one v:tel per phone.
        /// </summary>
        public void SaveDataToFile(string filename)
        {
            XmlDocument doc = new XmlDocument();
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace("v", nsv);


            // The XML declaration is appended first so it precedes the root element.
            XmlNode docNode = doc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
            doc.AppendChild(docNode);

            // The root gets the rdf prefix bound to the RDF namespace. The v prefix is declared
            // where the first v element is written.
            XmlElement rdferoot = doc.CreateElement("rdf","RDF",VCardRdfData.nsrdf);
            doc.AppendChild(rdferoot);

            XmlElement vcardelement = doc.CreateElement("v:VCard", VCardRdfData.nsv);
            rdferoot.AppendChild(vcardelement);

            // The formatted name is written trimmed and omitted when blank. The other fields below
            // are compared with "" untrimmed, so values made only of spaces are still written.
            if (FormattedName.Trim() != "")
            {
                XmlElement fn = doc.CreateElement("v:fn", VCardRdfData.nsv);
                fn.InnerText = FormattedName.Trim();
                vcardelement.AppendChild(fn);
            }

            // v:n and its rdf:ID attribute are always written, even when every name part is empty,
            // with UniqueId used as is.
            XmlElement nelement = doc.CreateElement("v:n", VCardRdfData.nsv);
            vcardelement.AppendChild(nelement);

            XmlAttribute idatt = doc.CreateAttribute("rdf:ID", VCardRdfData.nsrdf);
            idatt.Value = UniqueId;
            nelement.Attributes.Append(idatt);

            XmlElement nelementDescription = doc.CreateElement("rdf:Description", VCardRdfData.nsrdf);
            nelement.AppendChild(nelementDescription);

            // Name parts are written in the order prefix, given, additional, family, suffix.
            // Loading finds them by name, so order does not matter on the way back.
            if (NameHonorificPrefix != "")
            {
                XmlElement nameHonorificPrefix = doc.CreateElement("v:honorific-prefix", VCardRdfData.nsv);
                nameHonorificPrefix.InnerText = NameHonorificPrefix;
                nelementDescription.AppendChild(nameHonorificPrefix);
            }

            if (NameGivenName != "")
            {
                XmlElement nameGivenName = doc.CreateElement("v:given-name", VCardRdfData.nsv);
                nameGivenName.InnerText = NameGivenName;
                nelementDescription.AppendChild(nameGivenName);
            }

            if (NameAdditionalName != "")
            {
                XmlElement nameAdditionalName = doc.CreateElement("v:additional-name", VCardRdfData.nsv);
                nameAdditionalName.InnerText = NameAdditionalName;
                nelementDescription.AppendChild(nameAdditionalName);
            }

            if (NameFamilyName != "")
            {
                XmlElement nameFamilyName = doc.CreateElement("v:family-name", VCardRdfData.nsv);
                nameFamilyName.InnerText = NameFamilyName;
                nelementDescription.AppendChild(nameFamilyName);
            }

            if (NameHonorificSuffix != "")
            {
                XmlElement nameHonorificSuffix = doc.CreateElement("v:honorific-suffix", VCardRdfData.nsv);
                nameHonorificSuffix.InnerText = NameHonorificSuffix;
                nelementDescription.AppendChild(nameHonorificSuffix);
            }


            // When either value is set, both child elements are written, so an empty name or unit
            // appears as an empty element.
            if (OrganisationOrganisationName != "" || OrganisationOrganisationUnit != "")
            {
                XmlElement orgelement = doc.CreateElement("v:org", VCardRdfData.nsv);
                vcardelement.AppendChild(orgelement);

                XmlElement orgelementDescription = doc.CreateElement("rdf:Description", VCardRdfData.nsrdf);
                orgelement.AppendChild(orgelementDescription);

                XmlElement organisationOrganisationName = doc.CreateElement("v:organisation-name", VCardRdfData.nsv);
                organisationOrganisationName.InnerText = OrganisationOrganisationName;
                orgelementDescription.AppendChild(organisationOrganisationName);

                XmlElement organisationOrganisationUnit = doc.CreateElement("v:organisation-unit", VCardRdfData.nsv);
                organisationOrganisationUnit.InnerText = OrganisationOrganisationUnit;
                orgelementDescription.AppendChild(organisationOrganisationUnit);

            }

            if (Role != "")
            {
                XmlElement role = doc.CreateElement("v:role", VCardRdfData.nsv);
                role.InnerText = Role;
                vcardelement.AppendChild(role);
            }

            if (Url != "")
            {
                XmlElement url = doc.CreateElement("v:url", VCardRdfData.nsv);
                url.InnerText = Url;
                vcardelement.AppendChild(url);
            }

            if (Email != "")
            {
                XmlElement email = doc.CreateElement("v:email", VCardRdfData.nsv);
                email.InnerText = Email;
                vcardelement.AppendChild(email);
            }
            // Only Addresses[0] is written, so a card loaded with three v:adr elements saves just
            // the first one.
            if(Addresses.Count > 0)
            {
                XmlElement adr = doc.CreateElement("v:adr", nsv);
                vcardelement.AppendChild(adr);
                XmlElement adrDescription = doc.CreateElement("rdf:Description", nsrdf);
                adr.AppendChild(adrDescription);

                if(Addresses[0].StreetAddress != "")
                {
                    XmlElement streetAddress = doc.CreateElement("v:street-address", VCardRdfData.nsv);
                    streetAddress.InnerText = Addresses[0].StreetAddress;
                    adrDescription.AppendChild(streetAddress);
                }

                if (Addresses[0].Locality != "")
                {
                    XmlElement locality = doc.CreateElement("v:locality", VCardRdfData.nsv);
                    locality.InnerText = Addresses[0].Locality;
                    adrDescription.AppendChild(locality);
                }

                if (Addresses[0].PostalCode != "")
                {
                    XmlElement postalCode = doc.CreateElement("v:postal-code", VCardRdfData.nsv);
                    postalCode.InnerText = Addresses[0].PostalCode;
                    adrDescription.AppendChild(postalCode);
                }

                if (Addresses[0].CountryName != "")
                {
                    XmlElement countryName = doc.CreateElement("v:country-name", VCardRdfData.nsv);
                    countryName.InnerText = Addresses[0].CountryName;
                    adrDescription.AppendChild(countryName);
                }
            }
            
            // Each phone gets its own v:tel with the number as rdf:value. A number whose flags are
            // all false is saved with no rdf:type.
            foreach(PhoneNumber pn in PhoneNumbers)
            {
                XmlElement tel = doc.CreateElement("v:tel", VCardRdfData.nsv);

                vcardelement.AppendChild(tel);

                XmlElement description = doc.CreateElement("rdf:Description", VCardRdfData.nsrdf);
                tel.AppendChild(description);

                XmlElement telvalue = doc.CreateElement("rdf:value", VCardRdfData.nsrdf);
                telvalue.InnerText = pn.PhoneNr;
                description.AppendChild(telvalue);

                // Types are written as cell, fax, home, work, one rdf:type per set flag. Loading
                // ORs the flags, so this order is not significant.
                if (pn.IsCell)
                {
                    XmlElement rdftype = doc.CreateElement("rdf:type", VCardRdfData.nsrdf);
                    XmlAttribute rdfattribute = doc.CreateAttribute("rdf:resource", VCardRdfData.nsrdf);
                    rdfattribute.Value = VCardRdfData.RdfResourceCell;
                    rdftype.Attributes.Append(rdfattribute);
                    description.AppendChild(rdftype);
                }

                if (pn.IsFax)
                {
                    XmlElement rdftype = doc.CreateElement("rdf:type", VCardRdfData.nsrdf);
                    XmlAttribute rdfattribute = doc.CreateAttribute("rdf:resource", VCardRdfData.nsrdf);
                    rdfattribute.Value = VCardRdfData.RdfResourceFax;
                    rdftype.Attributes.Append(rdfattribute);
                    description.AppendChild(rdftype);
                }
                if (pn.IsHome)
                {
                    XmlElement rdftype = doc.CreateElement("rdf:type", VCardRdfData.nsrdf);
                    XmlAttribute rdfattribute = doc.CreateAttribute("rdf:resource", VCardRdfData.nsrdf);
                    rdfattribute.Value = VCardRdfData.RdfResourceHome;
                    rdftype.Attributes.Append(rdfattribute);
                    description.AppendChild(rdftype);
                }
                if (pn.IsWork)
                {
                    XmlElement rdftype = doc.CreateElement("rdf:type", VCardRdfData.nsrdf);
                    XmlAttribute rdfattribute = doc.CreateAttribute("rdf:resource", VCardRdfData.nsrdf);
                    rdfattribute.Value = VCardRdfData.RdfResourceWork;
                    rdftype.Attributes.Append(rdfattribute);
                    description.AppendChild(rdftype);
                }
            }

            // Saving resolves the namespace prefixes into xmlns declarations in the written file.
            doc.Save(filename);
        }
    }
}

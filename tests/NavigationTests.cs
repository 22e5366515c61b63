/*
 * Deserializes a CCF Navigation fragment with XmlSerializerHelper and checks the first entity's
 * identifier. A RIC taken from host navigation must come through with the value and namespace that
 * SetContext reads.
 */
using CyvaVio.Aphrodite.Common.ManagedCCF.Tools;
using CyvaVio.Toolkit.Utah.EikonBox.Entities;
using Xunit;

namespace CyvaVio.Toolkit.Utah.EikonBox.Tests
{
    public class NavigationTests
    {
        [Fact]
        public void HostNavigationGivesTheRicThatSetContextReads()
        {
            const string context = "<Navigation xmlns=\"http://www.reuters.com/ns/2005/06/21/ccf\"><Entities><Entity><Identifier namespace=\"RIC\">IBM.N</Identifier></Entity></Entities></Navigation>";

            Navigation navigation = XmlSerializerHelper.Instance.Deserialize<Navigation>(context);

            Identifier identifier = navigation.Entities[0].Entities[0].Identifier;
            Assert.Equal("IBM.N", identifier.Value);
            // The "RIC" namespace attribute must map to IdentifierNamespace.RIC, while the element
            // text becomes Value.
            Assert.Equal(IdentifierNamespace.RIC, identifier.Namespace);
        }
    }
}

using System;
using System.IO;
using OccUtil;
using Xunit;

namespace OccUtil.Tests
{
    public class OccFileTests
    {
        internal const string EventXml =
            "<Event><Elements>JPL,12.5,2024,3,14,19.5,0.1,-0.2,0.5,0.3,0.001,0.002,0,0</Elements>" +
            "<Earth>10.5,20.25,-30.5,-5.75</Earth>" +
            "<Star>UCAC4 123-456789,6.5,-23.25,12.1,11.5,,0.5,,</Star>" +
            "<Object>1234,Xyz,14.5,25.5,1.8,0,1,0.01,-0.002</Object>" +
            "<Errors>0.5,0.01,0.005,35,1,M</Errors>" +
            "<ID>A240314,60383.5</ID></Event>";

        internal static string WriteTemp(string text, string ext = ".xml")
        {
            string fp = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ext);
            File.WriteAllText(fp, text);
            return fp;
        }

        [Fact]
        public void ReadsXmlElementFile()
        {
            var occ = new OccFile(WriteTemp("<Occultations>" + EventXml + "</Occultations>"));
            Assert.Equal(OccFile.FileTypes.XML, occ.FileType);
            var r = occ.lstEvents[0];
            Assert.Equal(new DateTime(2024, 3, 14), r.dteEventDay);
            Assert.Equal(19.5, r.dblMidTime);
            Assert.Equal(6.5 * 15 * Math.PI / 180, r.dblRA, 12);
            Assert.Equal("UCAC4 123-456789", r.strStarName);
            Assert.Equal(1234, r.lngAsteroidNumber);
            Assert.Equal("Xyz", r.strAsteroidName);
            Assert.Equal(11.5, r.dblStarMagV);
            Assert.Equal("A240314", r.strFilePrefix);
        }
    }
}

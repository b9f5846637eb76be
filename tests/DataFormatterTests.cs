/*
 * Checks how DataFormatter reads the depth lines of each output format. Each line is turned into
 * ASCII bytes and passed to TryParse with the format under test. A non-null result then goes
 * through ToDepthData, which gives up to three depths in millimetres. One theory checks which of
 * the three depth fields a valid line of each format fills, and another checks that TryParse gives
 * null for lines of the wrong shape, checksum or sentence.
 */
using System.Text;
using GALLAREN.Communication;
using static GALLAREN.Communication.Protocol;

namespace GALLAREN.Tests
{
    public class DataFormatterTests
    {
        /// <summary>
        /// A refused line gives null here, so tests that use .Value on the result fail instead of
        /// reading a missing depth.
        /// </summary>
        static DataFormatter.Depths? Parse(string line, OutputFormatCode format)
        {
            object? message = DataFormatter.TryParse(Encoding.ASCII.GetBytes(line), format);
            return message == null ? null : DataFormatter.ToDepthData(message, format);
        }

        /// <summary>
        /// Worked numbers: in ODOM, 01234 is expected as 12340 mm (ten per unit), and 00100 after
        /// uppercase ET as 3048 mm; a blank channel letter fills XXDepth_mm. In the NMEA cases only
        /// the metres field, 12.34, sets the depth.
        /// </summary>
        [Theory]
        [InlineData(OutputFormatCode.ODOM, " et B 01234 01250", null, 12340, 12500)]
        [InlineData(OutputFormatCode.ODOM, " ET H 00100", null, 3048, null)]
        [InlineData(OutputFormatCode.ODOM, " et   02000", 20000, null, null)]
        [InlineData(OutputFormatCode.NMEA_DBT, "$SDDBT,40.5,f,12.34,M,6.7,F*32", 12340, null, null)]
        [InlineData(OutputFormatCode.NMEA_DBS, "$SDDBS,40.5,f,12.34,M,6.7,F*35", 12340, null, null)]
        [InlineData(OutputFormatCode.CEESTAR, "H 12.34 L 12.56", null, 12340, 12560)]
        [InlineData(OutputFormatCode.CEESTAR, "L 7.5", null, null, 7500)]
        [InlineData(OutputFormatCode.DESO_25, "DA 0012.34 m", null, 12340, null)]
        [InlineData(OutputFormatCode.DESO_25, "DB 0012.56 m", null, null, 12560)]
        [InlineData(OutputFormatCode.CEEDUCER, "12.34", 12340, null, null)]
        [InlineData(OutputFormatCode.SONARMITE_OLD, "1 12.34 0 0 0.0 12.7 128 20", 12340, null, null)]
        [InlineData(OutputFormatCode.SONARMITE_NEW, "1,12.34,0,0,0.0,12.7,128,20", 12340, null, null)]
        [InlineData(OutputFormatCode.SONARMITE_DFX, "1 12.34 12.56 0 0 0.0 12.7 128 20", null, 12340, 12560)]
        public void EachFormatGivesItsDepthsInMillimetres(OutputFormatCode format, string line, int? xx, int? hf, int? lf)
        {
            DataFormatter.Depths depths = Parse(line, format)!.Value;
            Assert.Equal(xx, depths.XXDepth_mm);
            Assert.Equal(hf, depths.HFDepth_mm);
            Assert.Equal(lf, depths.LFDepth_mm);
        }

        [Fact]
        public void AChannelFlaggedInErrorGivesNoDepth()
        {
            // A flag letter right after "et" drops one channel: E clears the HF depth but keeps
            // LF, and D clears the LF depth.
            DataFormatter.Depths depths = Parse(" etEB 01234 01250", OutputFormatCode.ODOM)!.Value;
            Assert.Null(depths.HFDepth_mm);
            Assert.Equal(12500, depths.LFDepth_mm);
            Assert.Null(Parse(" etDB 01234 01250", OutputFormatCode.ODOM)!.Value.LFDepth_mm);
        }

        /// <summary>
        /// Each line here is close to a valid one: the checksum is one off the accepted *32, a DBS
        /// sentence is read as DBT, the comma layout is read as SONARMITE_OLD, a DFX line has one
        /// depth, and INVALID refuses even a valid CEEDUCER line.
        /// </summary>
        [Theory]
        [InlineData(OutputFormatCode.NMEA_DBT, "$SDDBT,40.5,f,12.34,M,6.7,F*33")] // bad checksum
        [InlineData(OutputFormatCode.NMEA_DBT, "$SDDBS,40.5,f,12.34,M,6.7,F*35")] // another sentence
        [InlineData(OutputFormatCode.ODOM, " et B 01234")] // truncated
        [InlineData(OutputFormatCode.ODOM, " et X 01234")]
        [InlineData(OutputFormatCode.CEESTAR, "H 12.34 H 12.56")]
        [InlineData(OutputFormatCode.DESO_25, "DA 0012.34")]
        [InlineData(OutputFormatCode.CEEDUCER, "H 12.34")]
        [InlineData(OutputFormatCode.SONARMITE_OLD, "1,12.34,0,0,0.0,12.7,128,20")] // the new layout
        [InlineData(OutputFormatCode.SONARMITE_DFX, "1 12.34 0 0 0.0 12.7 128 20")]
        [InlineData(OutputFormatCode.INVALID, "12.34")]
        public void LinesNotOfTheFormatAreRefused(OutputFormatCode format, string line)
        {
            Assert.Null(DataFormatter.TryParse(Encoding.ASCII.GetBytes(line), format));
        }
    }
}

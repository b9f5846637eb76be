/*
 * Checks the Protocol helpers on their own, with no port. Covered are the fixed-size command
 * frames for each setting, the search for the device's greeting in received bytes, and the
 * one-line identification and reading replies. Settings replies are parsed both with and without
 * ranges and option lists. Dataset checks decide whether a set of parsed replies is complete and
 * in order. B builds byte arrays from ASCII text, and S turns them back.
 */
using System.Collections.Generic;
using System.Text;
using GALLAREN.Communication;
using static GALLAREN.Communication.Protocol;

namespace GALLAREN.Tests
{
    public class ProtocolTests
    {
        static byte[] B(string s) => Encoding.ASCII.GetBytes(s);
        static string S(byte[] b) => Encoding.ASCII.GetString(b);

        [Fact]
        public void CommandFramesAreEightBytesWithTheChannelAtIndexSeven()
        {
            // Every frame is eight bytes: '*', a command letter, and the value padded with dots. A
            // channel command puts the channel letter at index 7.
            Assert.Equal("*n......", S(HBCommand));
            Assert.Equal("*G?.....", S(GetSettingsOptions_Command()));
            Assert.Equal("*UAb....", S(GetBoardTemp_Command()));
            Assert.Equal("*s070000", S(SetESMaxDepth_Command(70000)));
            Assert.Equal("*i05....", S(SetESPingRate_Command(5)));
            // The velocity travels modulo 1,000,000 in six digits.
            Assert.Equal("*v500000", S(SetESSoundVelocity_Command(1500000)));
            Assert.Equal("*X1.....", S(RS232Echogram_Command(true)));
            Assert.Equal("*g050..H", S(SetESSGain_Command('H', 50)));
            Assert.Equal("*m01500L", S(SetESSBlanking_Command('L', 1500)));
            Assert.Equal("*h.....L", S(SetESSEnabled_Command('L', false)));
            Assert.Equal("*cm....H", S(SetESSMode_Command('H', 'm')));
        }

        [Fact]
        public void HeartbeatMatchIsFoundAnywhereInTheBuffer()
        {
            // The greeting follows two junk bytes, and the reported index is 5.
            byte[] buffer = B("xxCeeRensavia Dual 3.1.2\r\n");
            Assert.True(FindHBMatch(buffer, buffer.Length, out int idx));
            Assert.Equal(5, idx);
            // Eight bytes hold only part of the greeting, so no match is found.
            Assert.False(FindHBMatch(B("CeeRensa"), 8, out _));
        }

        [Fact]
        public void InformationResponsesParseGoodLinesAndRefuseOthers()
        {
            // A version line needs three words: the device name, the channel word and the number.
            // "LF" gives LF_ONLY, and a line missing either of the first two words gives null.
            var version = Assert.IsType<VersionInfo>(VersionNo_Response(B("CeeRensavia LF 3.0.4")));
            Assert.Equal("3.0.4", version.Version);
            Assert.Equal(ActivationCode.LF_ONLY, version.Activation);
            Assert.Equal("CeeRENSAVIA", version.DeviceType);
            Assert.Null(VersionNo_Response(B("CeeRensavia 3.0.4")));
            Assert.Null(VersionNo_Response(B("Rensavia Dual 3.0.4")));

            // The id becomes "CL" followed by its first eight hex digits; the last two are
            // dropped.
            Assert.Equal("CL5A17C3E9", UID_Response(B("UID: 5A17C3E9FF")));
            // The status word is read as hex, so "01000007" is 0x01000007, and text that isn't hex
            // gives null.
            Assert.Equal(0x01000007u, PowerStatus_Response(B("Status: 01000007")));
            Assert.Null(PowerStatus_Response(B("Status: XYZ")));
            Assert.Equal(306.15, BoardTemp_Response(B("BoardTemp: 306.15")));
            // Each reading parser checks its own prefix, so a supply line given to the temperature
            // parser gives null.
            Assert.Null(BoardTemp_Response(B("VSupply: 12.1")));
            Assert.Equal(12.1, VSupply_Response(B("VSupply: 12.1")));
            Assert.Equal(3600, RunTime_Response(B("Runtime: 3600")));
            Assert.Equal(9.8, ActualPingRate_Response(B("Ping Rate: 9.8")));

            Assert.Equal(true, Ack_Response(B("OK")));
            Assert.Equal(false, Ack_Response(B("ERR")));
            // Only OK and ERR count; anything else is null rather than false.
            Assert.Null(Ack_Response(B("O")));
        }

        [Fact]
        public void PowerStatusBitsGiveFlagsAndPort()
        {
            // Bit 0 is power OK, bit 1 power unlimited and bit 2 the surge stopper, so 0b101 sets
            // the first and third flags.
            PowerFlags flags = GetPowerFlags(0b101);
            Assert.True(flags.PowerOK);
            Assert.False(flags.PowerUnlimited);
            Assert.True(flags.SurgeStopperOK);
            // The port comes from bits 24 and 25; a word with neither set gives UNKNOWN.
            Assert.Equal(COMPortIDs.USB_1, GetCOMPortID(1u << 24));
            Assert.Equal(COMPortIDs.USB_2, GetCOMPortID(1u << 25));
            Assert.Equal(COMPortIDs.UNKNOWN, GetCOMPortID(0b111));
        }

        [Fact]
        public void SettingsWithOptionsParseRangesAndDictionaries()
        {
            // A "?" reply gives each field as its letter and value, then in brackets either a
            // min|max range or code:name options. H and L with empty brackets carry only the
            // channel enable flags.
            var common = Assert.IsType<ESCommonValuesAndOptions>(ESSettingsOptions_Response(B(
                "?i10[1|20],s70000[2000|100000],v1500000[1350000|1750000],a2[1:ODOM|2:NMEA DBT],I1[0:4800|1:9600],x0[0:Disabled|1:Enabled],H1[],L0[]")));
            Assert.Equal(10, common.PingRate_Hz);
            Assert.Equal(20, common.PingRate_Hz_Max);
            Assert.Equal(2000, common.MaxDepth_mm_Min);
            Assert.Equal(1350000, common.SoundVelocity_mm_s_Min);
            Assert.Equal(2, common.OutputFormat_Dict["NMEA DBT"]);
            Assert.Equal(1, common.BaudRateCode);
            Assert.Equal(1, common.RS232EchogramMode_Dict["Enabled"]);
            Assert.True(common.HFEnabled);
            Assert.False(common.LFEnabled);

            var lf = Assert.IsType<ESSingleValuesAndOptions>(ESSettingsOptions_Response(B(
                "?Lca[a:Auto|m:Manual],LlT[N:Off|T:Log 10],Lp5[1|34],Lw33[30|36],Lm1500[500|10000]")));
            Assert.Equal(ESID.LOW, lf.ID);
            Assert.Equal('a', lf.ModeCode);
            Assert.Equal('m', lf.ModeCode_Dict["Manual"]);
            Assert.Equal('T', lf.TVGCode);
            Assert.Equal(30, lf.Frequency_kHz_Min);
            Assert.Equal(500, lf.Blanking_mm_Min);

            // A values-only line is passed on to the values parser.
            Assert.IsType<ESCommonValues>(ESSettingsOptions_Response(B("*i10,s70000")));
            // A range with one bound makes the whole reply null, and a reply with neither "?" nor
            // "*" is refused.
            Assert.Null(ESSettingsOptions_Response(B("?i10[1|20],s70000[2000]")));
            Assert.Null(ESSettingsOptions_Response(B("OK")));
        }

        [Fact]
        public void SettingsValuesParseAndConvertTheBaudRateToItsCode()
        {
            // The baud field comes as a rate, 19200, and is stored as its code, 2, in the order
            // 4800, 9600, 19200.
            var common = Assert.IsType<ESCommonValues>(ESSettings_Response(B("*i10,s70000,v1500000,a2,I19200,x1,H1,L1")));
            Assert.Equal(70000, common.MaxDepth_mm);
            Assert.Equal(1500000, common.SoundVelocity_mm_s);
            Assert.Equal(2, common.BaudRateCode);
            Assert.Equal(1, common.RS232EchogramMode);
            Assert.True(common.LFEnabled);

            var hf = Assert.IsType<ESSingleValues>(ESSettings_Response(B("*Hcs,HlW,Hp05,Ht025,Hg050,Hm00350,Hw0200,Ho00100,Hq00020")));
            Assert.Equal('s', hf.ModeCode);
            Assert.Equal('W', hf.TVGCode);
            Assert.Equal(350, hf.Blanking_mm);
            Assert.Equal(100, hf.Draft_mm);
            Assert.Equal(20, hf.Index_mm);

            // A value that isn't a number refuses the line, and the values parser refuses "?"
            // lines.
            Assert.Null(ESSettings_Response(B("*i1x,s70000")));
            Assert.Null(ESSettings_Response(B("?i10")));
        }

        [Fact]
        public void DatasetChecksNeedCommonThenHighThenLow()
        {
            var common = new ESCommonValues();
            var high = new ESSingleValues { ID = ESID.HIGH };
            var low = new ESSingleValues { ID = ESID.LOW };
            // A settings set must be common, high, low in that order; a swapped or short list
            // fails.
            Assert.True(ESSettings_DatasetCheck(new List<object> { common, high, low }));
            Assert.False(ESSettings_DatasetCheck(new List<object> { common, low, high }));
            Assert.False(ESSettings_DatasetCheck(new List<object> { common, high }));
            // The options request accepts either form, but not a mix.
            Assert.True(ESSettingsOptions_DatasetCheck(new List<object> { common, high, low }));
            Assert.True(ESSettingsOptions_DatasetCheck(new List<object> {
                new ESCommonValuesAndOptions(), new ESSingleValuesAndOptions { ID = ESID.HIGH }, new ESSingleValuesAndOptions { ID = ESID.LOW } }));
            // The options check accepts all three parts in one form or the other. Options for the
            // common part mixed with plain channel values fail.
            Assert.False(ESSettingsOptions_DatasetCheck(new List<object> { new ESCommonValuesAndOptions(), high, low }));
        }

        [Fact]
        public void AutoValuesTakeOnlyTheirOwnChannelsTokens()
        {
            // Each token starts with the channel letter; p, g and t give pulse cycles, gain and
            // threshold. An unknown field letter refuses the line.
            var hf = Assert.IsType<ESAutoValues>(ESAutoSettings_Response(B("*Hp07,Hg060,Ht030")));
            Assert.Equal(ESID.HIGH, hf.ID);
            Assert.Equal(7, hf.PulseCycles);
            Assert.Equal(60, hf.Gain);
            Assert.Equal(30, hf.Threshold);
            Assert.Null(ESAutoSettings_Response(B("*Hx07")));
            Assert.True(ESAutoSettings_DatasetCheck(new List<object> { hf, ESAutoSettings_Response(B("*Lp05"))! }));
            // The auto set needs one reply per channel, so the same channel twice fails.
            Assert.False(ESAutoSettings_DatasetCheck(new List<object> { hf, hf }));
        }
    }
}

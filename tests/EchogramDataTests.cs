/*
 * Checks the echogram path from raw serial bytes to drawable lines. Sentences are built with a
 * test helper and parsed into a header plus one byte per sample. The tests also cover the queue
 * that hands lines to readers in bulk, the generic ring buffer's wrapping and resizing, and the
 * resampler that fits a line to a width. Each test stands alone and shares no state.
 */
using System.Linq;
using System.Text;
using GALLAREN.Communication;
using GALLAREN.Utils;

namespace GALLAREN.Tests
{
    public class EchogramDataTests
    {
        /// <summary>
        /// Builds a framed sentence: '$', the ASCII fields, the raw sample bytes, then '*' and two
        /// hex digits of the XOR of every byte between them. A nonzero checksumDelta is XORed in to
        /// give a sentence whose checksum is wrong.
        /// </summary>
        static byte[] Sentence(string fields, byte[] samples, int checksumDelta = 0)
        {
            byte[] body = Encoding.ASCII.GetBytes(fields).Concat(samples).ToArray();
            int checksum = body.Aggregate(0, (x, b) => x ^ b) ^ checksumDelta;
            return new[] { (byte)'$' }.Concat(body).Concat(Encoding.ASCII.GetBytes($"*{checksum:X2}")).ToArray();
        }

        [Fact]
        public void EchogramSentenceWithOneByteSamplesIsParsedAndScaled()
        {
            // The fields after the tag are channel, ping number, scale start, scale width, depth,
            // sound velocity, sample count and bytes per sample, as the header asserts below map
            // them. The sample 44 is the ASCII comma.
            byte[] packet = Sentence("PCEEE,H,12,500,70000,25000,1500000,4,1,", new byte[] { 1, 2, 44, 127 });

            EchogramHeader? header = EchogramParser.TryParse(packet, out byte[]? echogram);

            Assert.NotNull(header);
            Assert.Equal('H', header!.Value.Channel);
            Assert.Equal(12, header.Value.PingNo);
            Assert.Equal(500, header.Value.StartOfScale_mm);
            Assert.Equal(70000, header.Value.WidthOfScale_mm);
            Assert.Equal(25000, header.Value.Depth_mm);
            Assert.Equal(1500000, header.Value.SoundVelocity_mm_s);
            Assert.Equal(4, header.Value.NumSamples);
            // 7-bit samples are shifted up to 8 bits; a comma among the samples is data.
            Assert.Equal(new byte[] { 2, 4, 88, 254 }, echogram);
        }

        [Fact]
        public void EchogramSentenceWithTwoByteSamplesIsReducedToOneBytePerSample()
        {
            // With two bytes per sample, the expected output matches joining each pair as two
            // 7-bit halves and keeping the top eight of the 14 bits. So 0x40,0x00 gives 8192, and
            // 8192 >> 6 = 128; 0x7F,0x7F gives 16383, and 16383 >> 6 = 255.
            byte[] packet = Sentence("PCEEE,L,1,0,70000,25000,1500000,2,2,", new byte[] { 0x40, 0x00, 0x7F, 0x7F });

            EchogramHeader? header = EchogramParser.TryParse(packet, out byte[]? echogram);

            Assert.Equal('L', header!.Value.Channel);
            Assert.Equal(new byte[] { 128, 255 }, echogram!.Take(2).ToArray());
        }

        [Fact]
        public void EchogramSentencesThatDoNotCheckOutAreRefused()
        {
            // A delta of 1 flips the low bit of the checksum, so an otherwise valid sentence is
            // refused and the out array is left null.
            Assert.Null(EchogramParser.TryParse(Sentence("PCEEE,H,1,0,70000,25000,1500000,4,1,", new byte[] { 1, 2, 3, 4 }, 1), out byte[]? echogram));
            Assert.Null(echogram);
            // Sample count and payload disagree.
            Assert.Null(EchogramParser.TryParse(Sentence("PCEEE,H,1,0,70000,25000,1500000,5,1,", new byte[] { 1, 2, 3, 4 }), out _));
            // Twelve bytes do make four three-byte samples, so this refusal rests on the width of
            // 3 itself; only widths 1 and 2 are accepted above.
            Assert.Null(EchogramParser.TryParse(Sentence("PCEEE,H,1,0,70000,25000,1500000,4,3,", new byte[12]), out _));
            // A well-formed sentence of another type is not an echogram and gives null.
            Assert.Null(EchogramParser.TryParse(Encoding.ASCII.GetBytes("$SDDBT,1,f,2,M,3,F*00"), out _));
        }

        [Fact]
        public void CircularBufferWrapsAndKeepsRingOrderWhenResized()
        {
            // Capacity 4: adding six values overwrites the two oldest. Tail, the next slot to
            // write and so the oldest value, ends at 2, and HeadIndex points at the newest value,
            // 6, in slot 1.
            CBuffer<int> buffer = new(4);
            buffer.Add(new[] { 1, 2, 3, 4, 5, 6 }, source_start_index: 0, 6);
            Assert.Equal(new[] { 5, 6, 3, 4 }, buffer.Data);
            Assert.Equal(2, buffer.Tail);
            Assert.Equal(4, buffer.Count);
            Assert.Equal(6, buffer.Data[buffer.HeadIndex()]);

            // Growing a wrapped buffer keeps ring order: the front part 5,6 stays, the older run
            // 3,4 moves to the end, and the new slots sit zeroed between them.
            buffer.Resize(6);
            Assert.Equal(new[] { 5, 6, 0, 0, 3, 4 }, buffer.Data);
            Assert.Equal(6, buffer.Data[buffer.HeadIndex()]);

            CBuffer<int> unwrapped = new(4);
            // Adds the value 7 three times. Shrinking to 2 keeps two of them, with Tail back at 0
            // and Count capped at the new size.
            unwrapped.Add(7, 3);
            unwrapped.Resize(2);
            Assert.Equal(new[] { 7, 7 }, unwrapped.Data);
            Assert.Equal(0, unwrapped.Tail);
            Assert.Equal(2, unwrapped.Count);
        }

        [Fact]
        public void EchoQueueHandsLinesBackInOrderAndRestartsOnANewWidth()
        {
            EchosQueue queue = new();
            EchogramHeader[] headers = new EchogramHeader[EchosQueue.MAX_BULK_ECHOS];
            byte[] echos = new byte[EchosQueue.MAX_ECHO_BYTES * EchosQueue.MAX_BULK_ECHOS];

            // Each write passes the header, the sample bytes and a timeout of 5. Both lines have
            // three samples, so they share one width.
            Assert.True(queue.WriteEchosAsync(new EchogramHeader { PingNo = 1, NumSamples = 3 }, new byte[] { 1, 2, 3 }, 5));
            Assert.True(queue.WriteEchosAsync(new EchogramHeader { PingNo = 2, NumSamples = 3 }, new byte[] { 4, 5, 6 }, 5));
            Assert.Equal(2, queue.AvailableEchos());

            // One read hands back the queued lines up to MAX_BULK_ECHOS: headers in write order,
            // and samples packed back to back at echoLen bytes per line.
            Assert.True(queue.ReadEchosAsync(ref headers, ref echos, out int nEchos, out int echoLen, 5));
            Assert.Equal(2, nEchos);
            Assert.Equal(3, echoLen);
            Assert.Equal(new[] { 1, 2 }, headers.Take(2).Select(h => h.PingNo));
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6 }, echos.Take(6).ToArray());
            Assert.False(queue.ReadEchosAsync(ref headers, ref echos, out nEchos, out _, 5));

            // A full queue refuses more lines until one is read.
            for (int i = 0; i < EchosQueue.MAX_BUFF_ECHOS; i++)
                Assert.True(queue.WriteEchosAsync(new EchogramHeader { NumSamples = 2 }, new byte[] { 9, 9 }, 5));
            Assert.False(queue.WriteEchosAsync(new EchogramHeader { NumSamples = 2 }, new byte[] { 9, 9 }, 5));
            // This read takes at most MAX_BULK_ECHOS lines, so MAX_BUFF_ECHOS minus MAX_BULK_ECHOS
            // lines stay unread.
            Assert.True(queue.ReadEchosAsync(ref headers, ref echos, out nEchos, out echoLen, 5));
            Assert.Equal(EchosQueue.MAX_BULK_ECHOS, nEchos);
            Assert.Equal(2, echoLen);

            // a new width drops the unread lines: only the new line is read
            Assert.True(queue.WriteEchosAsync(new EchogramHeader { PingNo = 7, NumSamples = 4 }, new byte[] { 1, 2, 3, 4 }, 5));
            Assert.True(queue.ReadEchosAsync(ref headers, ref echos, out nEchos, out echoLen, 5));
            Assert.Equal((1, 4, 7), (nEchos, echoLen, headers[0].PingNo));

            // lines that can't be written leave their slots free
            for (int i = 0; i <= EchosQueue.MAX_BUFF_ECHOS; i++)
                Assert.False(queue.WriteEchosAsync(new EchogramHeader { NumSamples = 4 }, new byte[2], 5));
            // Data shorter than the header's sample count is refused each time, yet the queue
            // still has room afterwards.
            Assert.True(queue.WriteEchosAsync(new EchogramHeader { NumSamples = 4 }, new byte[4], 5));
        }

        [Fact]
        public void ResamplingAveragesOrCopies()
        {
            byte[] output = new byte[2];
            // Reducing four samples to two returns 0. Copying equal lengths returns 1 and leaves
            // the data as it was.
            Assert.Equal(0, StrMidle.Str_midle(new byte[] { 10, 20, 30, 50 }, output, 4, 2));
            Assert.Equal(new byte[] { 15, 15 }, output);

            byte[] copy = new byte[3];
            Assert.Equal(1, StrMidle.Str_midle(new byte[] { 1, 2, 3 }, copy, 3, 3));
            Assert.Equal(new byte[] { 1, 2, 3 }, copy);

            byte[] stretched = new byte[4];
            // Stretching repeats each input sample to fill the wider output.
            StrMidle.Str_midle(new byte[] { 10, 30 }, stretched, 2, 4);
            Assert.Equal(new byte[] { 10, 10, 30, 30 }, stretched);
        }
    }
}

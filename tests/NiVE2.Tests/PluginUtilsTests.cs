/*
 * Checks the byte layout that PluginUtils.GetFormatData builds from the reference wave format for
 * 1000 bytes of sample data.
 */
using System;
using System.Text;
using NiVE2.Plugin.Utils;
using NiVE2.Utils;
using Xunit;

namespace NiVE2.Tests
{
    public class PluginUtilsTests
    {
        [Fact]
        public void TheWaveHeaderDescribesTheFormatAndTheDataLength()
        {
            byte[] head = PluginUtils.GetFormatData(ReferenceData.WaveFormat, IntPtr.Zero, 1000, false);

            Assert.Equal(44, head.Length);
            Assert.Equal("RIFF", Encoding.ASCII.GetString(head, 0, 4));
            // The RIFF size counts everything after its own 8-byte id and size field: 44 - 8 = 36
            // header bytes plus the 1000 data bytes.
            Assert.Equal(36 + 1000, BitConverter.ToInt32(head, 4));
            Assert.Equal("WAVEfmt ", Encoding.ASCII.GetString(head, 8, 8));
            Assert.Equal(16, BitConverter.ToInt32(head, 16));
            Assert.Equal(2, BitConverter.ToInt16(head, 22));
            Assert.Equal(44100, BitConverter.ToInt32(head, 24));
            Assert.Equal(4, BitConverter.ToInt16(head, 32));
            Assert.Equal("data", Encoding.ASCII.GetString(head, 36, 4));
            Assert.Equal(1000, BitConverter.ToInt32(head, 40));

            // With the last argument true, the result is only 18 bytes long instead of the 44-byte
            // header.
            Assert.Equal(18, PluginUtils.GetFormatData(ReferenceData.WaveFormat, IntPtr.Zero, 1000, true).Length);
        }
    }
}

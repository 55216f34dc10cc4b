// Plain stand-in for the NSpeex voice codec: not Speex, each 16-bit sample packed as 2 little-endian bytes.
using System;

namespace NSpeex
{
    public enum BandMode
    {
        Narrow,
        Wide,
        UltraWide
    }

    public class SpeexEncoder
    {
        public SpeexEncoder(BandMode mode)
        {
            FrameSize = mode == BandMode.Narrow ? 160 : mode == BandMode.Wide ? 320 : 640;
        }

        public int FrameSize { get; private set; }

        public int Encode(short[] inData, int inOffset, int inCount, byte[] outData, int outOffset, int outCount)
        {
            if (outCount < inCount * 2)
            {
                throw new ArgumentException("output too small");
            }
            for (int i = 0; i < inCount; i++)
            {
                short s = inData[inOffset + i];
                outData[outOffset + i * 2] = (byte)s;
                outData[outOffset + i * 2 + 1] = (byte)(s >> 8);
            }
            return inCount * 2;
        }
    }

    public class SpeexDecoder
    {
        public SpeexDecoder(BandMode mode, bool enhanced)
        {
        }

        /// <summary>
        /// Unlike NSpeex, lostFrame does nothing here, and neither do the constructor's mode and
        /// enhanced, so each byte pair simply becomes one sample.
        /// </summary>
        public int Decode(byte[] inData, int inOffset, int inCount, short[] outData, int outOffset, bool lostFrame)
        {
            int count = inCount / 2;
            for (int i = 0; i < count; i++)
            {
                outData[outOffset + i] = (short)(inData[inOffset + i * 2] | inData[inOffset + i * 2 + 1] << 8);
            }
            return count;
        }
    }
}

// Stand-in for Unity.IO.Compression's OutputBuffer: writes bits and bytes (LSB first, as deflate) into a byte array.
using System;

namespace Unity.IO.Compression
{
    public class OutputBuffer
    {
        readonly byte[] byteBuffer;
        int pos;
        uint bitBuf;
        int bitCount;

        public OutputBuffer(byte[] output)
        {
            byteBuffer = output;
        }

        public int FreeBytes { get { return byteBuffer.Length - pos; } }

        // Bytes the pending bits may still take.
        public int BitsInBuffer { get { return bitCount / 8 + 1; } }

        public void WriteUInt16(ushort value)
        {
            byteBuffer[pos++] = (byte)value;
            byteBuffer[pos++] = (byte)(value >> 8);
        }

        public void WriteBits(int n, uint bits)
        {
            bitBuf |= bits << bitCount;
            bitCount += n;
            if (bitCount >= 16)
            {
                byteBuffer[pos++] = unchecked((byte)bitBuf);
                byteBuffer[pos++] = unchecked((byte)(bitBuf >> 8));
                bitCount -= 16;
                bitBuf >>= 16;
            }
        }

        // Pads the pending bits with zeros up to a byte boundary and writes them.
        public void FlushBits()
        {
            while (bitCount >= 8)
            {
                byteBuffer[pos++] = unchecked((byte)bitBuf);
                bitCount -= 8;
                bitBuf >>= 8;
            }
            if (bitCount > 0)
            {
                byteBuffer[pos++] = unchecked((byte)bitBuf);
                bitBuf = 0;
                bitCount = 0;
            }
        }

        public void WriteBytes(byte[] byteArray, int offset, int count)
        {
            if (bitCount == 0)
            {
                Array.Copy(byteArray, offset, byteBuffer, pos, count);
                pos += count;
            }
            else
            {
                for (int i = 0; i < count; i++)
                    WriteBits(8, byteArray[offset + i]);
            }
        }
    }
}

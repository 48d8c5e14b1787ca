using System;

namespace Unity.IO.Compression
{
    internal class CopyEncoder
    {
        private const int PaddingSize = 5;
        private const int MaxUncompressedBlockSize = 65536;

        public void GetBlock(DeflateInput input, OutputBuffer output, bool isFinal)
        {
            int size = 0;
            if (input != null)
            {
                // Keep room for the 3 header bits (flushed to a whole byte) plus the four LEN/NLEN
                // bytes.
                size = Math.Min(input.Count, output.FreeBytes - PaddingSize - output.BitsInBuffer);
                // LEN is 16 bits, so the payload is capped at 65536 - 5 = 65531 bytes.
                if (size > MaxUncompressedBlockSize - PaddingSize)
                    size = MaxUncompressedBlockSize - PaddingSize;
            }

            // Output block header - 1 bit the isFinal flag and 2 bits for the (uncompressed) encoder mode
            if (isFinal)
                output.WriteBits(3, 1u); // 001
            else
                output.WriteBits(3, 0u); // 000

            // pad out to a byte boundary
            // insert 0 - 7 zero bits
            output.FlushBits();

            // With no input, size stays 0 and an empty stored block is still written (LEN 0, NLEN
            // 0xFFFF).
            WriteLenNLen((ushort)size, output);
            if (input != null && size > 0)
            {
                output.WriteBytes(input.Buffer, input.StartIndex, size);
                input.ConsumeBytes(size);
            }
        }

        /// <summary>
        /// The decoder checks NLEN against LEN. For example, len 5 gives NLEN 0xFFFA.
        /// </summary>
        private void WriteLenNLen(ushort len, OutputBuffer output)
        {
            // Output 16 bits for the len
            output.WriteUInt16(len);
            // Output 16 bits for the ones complement of len
            var complement = (ushort)~len;
            output.WriteUInt16(complement);
        }
    } // class CopyEncoder
} // namespace

// Stand-in for Unity.IO.Compression's DeflateInput: the window of input bytes an encoder takes from.
namespace Unity.IO.Compression
{
    public class DeflateInput
    {
        public byte[] Buffer { get; set; }
        public int StartIndex { get; set; }
        public int Count { get; set; }

        public void ConsumeBytes(int n)
        {
            StartIndex += n;
            Count -= n;
        }
    }
}

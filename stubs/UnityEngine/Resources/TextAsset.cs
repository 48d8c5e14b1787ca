// Stand-in for UnityEngine.TextAsset: a text file of the Resources folder (.txt, .csv, .json).
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        string content;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            content = text;
        }

        public string text
        {
            get { return content; }
        }

        public override string ToString()
        {
            return content;
        }

        internal static Object Read(string file)
        {
            TextAsset t = new TextAsset();
            using (StreamReader reader = new StreamReader(file, Encoding.UTF8, true))
            {
                t.content = reader.ReadToEnd();
            }
            t.name = Path.GetFileNameWithoutExtension(file);
            return t;
        }
    }
}

// Stands in for UnityEngine.TextAsset: a file that Resources.Load hands back, read as UTF-8 text.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] mBytes;

        public TextAsset(byte[] bytes)
        {
            mBytes = bytes ?? new byte[0];
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(mBytes); }
        }

        public override string ToString()
        {
            return text;
        }
    }
}

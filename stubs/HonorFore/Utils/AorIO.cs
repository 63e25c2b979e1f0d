// Stand-in for HonorFore's AorIO (HonorFore.Utils): reads whole files (null when there is none).
using System.IO;

namespace HonorFore.Utils
{
    public static partial class AorIO
    {
        public static string ReadStringFormFile(string path)
        {
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        public static byte[] ReadBytesFormFile(string path)
        {
            return File.Exists(path) ? File.ReadAllBytes(path) : null;
        }
    }
}

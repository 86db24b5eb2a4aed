/*
 * Gzips a whole text file into another file and restores it; each method reads its input into one
 * string before writing the output.
 */
using System.IO;
using System.IO.Compression;
namespace BusinessCardReaderHelper
{
    public class Compressor
    {
        public static void Compress(string inFile, string outFile)
        {
            string contents = File.ReadAllText(inFile);
            GZipStream cmp = new GZipStream(File.Create(outFile), CompressionMode.Compress);
            StreamWriter sw = new StreamWriter(cmp);
            sw.Write(contents);
            // Closing the writer flushes it and closes the GZip and file streams under it, which
            // completes the compressed output.
            sw.Close();
        }

        public static void Decompress(string inFile, string outFile)
        {
            GZipStream cmp = new GZipStream(File.OpenRead(inFile), CompressionMode.Decompress);
            string contents;
            using (StreamReader sr = new StreamReader(cmp))
                contents = sr.ReadToEnd();

            File.WriteAllText(outFile, contents);
        }
    }
}

// Stand-in for METALIBLib.MLReaderClass, the data reader of the COM interop library METALIBLib
// (a charting program's data folder reader), which can't be had here. Only the members the
// program calls: the securities of a data directory that MLWriterClass keeps (see there), read
// from its securities.txt when the directory is opened. Failures throw COMException.
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace METALIBLib
{
    public class MLReaderClass
    {
        private string[][] list;

        public virtual void OpenDirectory(string path)
        {
            string file = Path.Combine(path, "securities.txt");
            if (!File.Exists(file))
            {
                throw new COMException("Not a data directory: " + path);
            }
            list = File.ReadAllLines(file).Where(l => l.Length > 0).Select(l => l.Split('\t')).ToArray();
        }

        public virtual void CloseDirectory()
        {
            list = null;
        }

        /// <summary>
        /// The number of securities in the open directory.
        /// </summary>
        public virtual int iSymbolCount
        {
            get { return RequireList().Length; }
        }

        /// <summary>
        /// The symbol of the security at index (from 0) in the directory's list.
        /// </summary>
        public virtual string get_sSymbol(int index)
        {
            return RequireList()[index][1];
        }

        private string[][] RequireList()
        {
            if (list == null)
            {
                throw new COMException("No directory open");
            }
            return list;
        }
    }
}

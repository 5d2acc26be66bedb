/*
 * Plain value type grouping a file's name, size, attribute character, content and temporary file
 * name.
 */
using System.Windows.Forms;

namespace DalmeTo
{
    public struct File_container
    {
        public string fname;
        public int fsize;
        public char fattr;
        public string content;
        public string tempfilename;
    }
}

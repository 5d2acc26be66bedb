/*
 * Five dialog results: yes, yes to all, no, no to all, cancel.
 */
using System.Windows.Forms;


namespace SelriLix
{
    public enum MemoryBoxResult { Yes, YesToAll, No, NoToAll, Cancel };
}

namespace DalmeTo
{
    /// <summary>
    /// Bits of the attribute number in the terminal's directory lines.
    /// </summary>
    public static class Attributes
    {
        public const short AM_RDO = 0x01;   // system file: the PC never replaces or deletes it
        public const short AM_WRO = 0x02;   // read-protected file: its content is never read back
    }
}

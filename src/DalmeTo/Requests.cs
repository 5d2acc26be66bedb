namespace DalmeTo
{
    /// <summary>
    /// The terminal protocol. PCKR_ are the requests the terminal receives, PCKS_ the replies it
    /// sends. Every request is a lower-case word ending in CRLF.
    /// </summary>
    public static class Requests
    {
        public const string PCKR_HELLO = "hello\r\n";
        public const string PCKS_HELLO = "HELLO\r\n";

        // Reply: "used,total\r\n" in kb.
        public const string PCKR_FREE = "free\r\n";

        // Reply: STR_FILES, the count and CRLF, then one "name",size,attr line per file.
        public const string PCKR_DIR = "dir\r\n";
        public const string STR_FILES = "FILES:";

        // A read reply is PCKS_BEGIN, exactly fsize chars of content, then PCKS_END.
        public const string PCKS_BEGIN = "BEGIN\r\n";
        public const string PCKS_END = "\r\nEND\r\n";

        public const string PCKS_OK = "OK\r\n";
        public const string PCKS_ZENVIRIX_EXIT = "EXIT\r\n";

        public const int CMD_CHECKOUT = 100;    // interval of the wait timers, ms
        public const int CMD_TIMEOUT = 5000;    // silence after which a request fails, ms

        public const int USB_WRITE_BLOCK_SIZE = 512;
    }
}

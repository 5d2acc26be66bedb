namespace DalmeTo
{
    /// <summary>
    /// States of a terminal request. A negative value means the request is pending: NONE is
    /// waiting to be sent, and BUSY | NONE is on the wire.
    /// </summary>
    public static class Status
    {
        public const short NONE = -0x8000;
        public const short BUSY = 0x0001;
        public const short DONE = 0x0002;
        public const short FAILED = 0x0004;
    }
}

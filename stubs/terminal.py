#!/usr/bin/env python3
"""Stand-in for the payment terminal on its USB serial port.

The real terminal can't be had here. This program opens a pseudo-terminal and links its slave
under a COM name (such as COM5) in the working folder, where Mono opens the port name. With
--registry DIR it also records that name as \\Device\\USBSER000 under
HKLM\\HARDWARE\\DEVICEMAP\\SERIALCOMM in Mono's registry at DIR (MONO_REGISTRY_PATH=DIR), the way
the USB-serial driver does on Windows, so the key loader's automatic port choice finds it.

The terminal's files are kept in a folder, one file each; their attribute numbers are kept in
the file .attrs there, a line "name=attr" each. It answers the requests of src/DalmeTo/Requests.cs:
hello, free, dir, read, write, del, attr and exit, and ERROR to what it can't do. Every request
and reply is printed.
"""
import argparse
import os
import select
import signal
import sys
import tty
from xml.sax.saxutils import escape

BLOCK_SIZE = 512          # Requests.USB_WRITE_BLOCK_SIZE
AM_RDO = 0x01             # Attributes.AM_RDO: a system file, never replaced or deleted
ATTRS = ".attrs"


class Terminal:
    def __init__(self, folder, total_kb):
        self.folder = folder
        self.total_kb = total_kb
        self.upload = None    # [name, announced length, bytes so far] while a write is running
        os.makedirs(folder, exist_ok=True)

    def attrs(self):
        result = {}
        path = os.path.join(self.folder, ATTRS)
        if os.path.exists(path):
            with open(path, encoding="latin-1") as f:
                for line in f:
                    name, _, value = line.rstrip("\n").rpartition("=")
                    if name:
                        result[name] = int(value)
        return result

    def save_attrs(self, attrs):
        with open(os.path.join(self.folder, ATTRS), "w", encoding="latin-1") as f:
            for name in sorted(attrs):
                f.write("%s=%d\n" % (name, attrs[name]))

    def files(self):
        return sorted(n for n in os.listdir(self.folder)
                      if not n.startswith(".") and os.path.isfile(os.path.join(self.folder, n)))

    def path(self, name):
        # Only plain names inside the folder are the terminal's files.
        if name in self.files():
            return os.path.join(self.folder, name)
        return None

    def request(self, line):
        word, _, arg = line.partition(" ")
        if word == "hello":
            return b"HELLO\r\n"
        if word == "free":
            used = sum((os.path.getsize(os.path.join(self.folder, n)) + 1023) // 1024 for n in self.files())
            return b"%d,%d\r\n" % (used, self.total_kb)
        if word == "dir":
            attrs = self.attrs()
            names = self.files()
            reply = b"FILES:%d\r\n" % len(names)
            for n in names:
                reply += b'"%s",%d,%d\r\n' % (n.encode("latin-1"), os.path.getsize(os.path.join(self.folder, n)), attrs.get(n, 0))
            return reply
        if word == "read" and self.path(arg):
            with open(self.path(arg), "rb") as f:
                return b"BEGIN\r\n" + f.read() + b"\r\nEND\r\n"
        if word == "del" and self.path(arg):
            attrs = self.attrs()
            if not attrs.get(arg, 0) & AM_RDO:
                os.remove(self.path(arg))
                attrs.pop(arg, None)
                self.save_attrs(attrs)
                return b"OK\r\n"
        if word == "attr" and "," in arg:
            name, _, value = arg.rpartition(",")
            if self.path(name) and value.isdigit():
                attrs = self.attrs()
                attrs[name] = int(value)
                self.save_attrs(attrs)
                return b"OK\r\n"
        if word == "write" and arg.count(",") == 2:
            name, length, _ = arg.split(",")
            if name and "/" not in name and not name.startswith(".") and length.isdigit() \
                    and not (self.path(name) and self.attrs().get(name, 0) & AM_RDO):
                self.upload = [name, int(length), b""]
                self.store_if_complete()
                return b"OK\r\n"
        if word == "exit":
            return b"EXIT\r\n"
        return b"ERROR\r\n"

    def block(self, data):
        """Takes upload bytes; returns the bytes left over, and the reply once a block is complete."""
        got = self.upload[2]
        want = min(BLOCK_SIZE - len(got) % BLOCK_SIZE, self.upload[1] - len(got))
        self.upload[2] = got + data[:want]
        if len(data) < want:
            return b"", None
        print("<- %s: %d of %d bytes" % (self.upload[0], len(self.upload[2]), self.upload[1]), flush=True)
        self.store_if_complete()
        return data[want:], b"OK\r\n"

    def store_if_complete(self):
        name, length, got = self.upload
        if len(got) < length:
            return
        with open(os.path.join(self.folder, name), "wb") as f:
            f.write(got)
        attrs = self.attrs()
        attrs.pop(name, None)     # a new upload starts with no attributes set
        self.save_attrs(attrs)
        self.upload = None
        print("stored %s, %d bytes" % (name, length), flush=True)


def register(registry, port):
    key = os.path.join(registry, "LocalMachine", "hardware", "devicemap", "serialcomm")
    os.makedirs(key, exist_ok=True)
    with open(os.path.join(key, "values.xml"), "w") as f:
        f.write('<values><value name="\\Device\\USBSER000" type="string">%s</value></values>' % escape(port))


def main():
    parser = argparse.ArgumentParser(description="Payment terminal stand-in on a pseudo-terminal.")
    parser.add_argument("--port", default="COM5", help="COM name linked in the working folder")
    parser.add_argument("--dir", default="terminal", help="folder of the terminal's files")
    parser.add_argument("--total-kb", type=int, default=2048, help="size of the terminal's disk in kb")
    parser.add_argument("--registry", help="record the port as \\Device\\USBSER000 in Mono's registry at this folder")
    args = parser.parse_args()

    terminal = Terminal(args.dir, args.total_kb)
    master, slave = os.openpty()
    tty.setraw(slave)     # the slave stays open here, so the master never sees a hang-up
    link = os.path.abspath(args.port)
    if os.path.lexists(link):
        os.remove(link)
    os.symlink(os.ttyname(slave), link)
    if args.registry:
        register(args.registry, args.port)
    signal.signal(signal.SIGTERM, lambda *_: sys.exit(0))
    print("terminal on %s (%s), files in %s" % (args.port, os.ttyname(slave), args.dir), flush=True)

    pending = b""
    try:
        while True:
            select.select([master], [], [])
            pending += os.read(master, 4096)
            while pending:
                if terminal.upload:
                    pending, reply = terminal.block(pending)
                    if reply is None:
                        break
                elif b"\r\n" in pending:
                    line, pending = pending.split(b"\r\n", 1)
                    line = line.decode("latin-1")
                    print("<- %r" % line, flush=True)
                    reply = terminal.request(line)
                else:
                    break
                print("-> %r" % reply, flush=True)
                os.write(master, reply)
    finally:
        os.remove(link)


if __name__ == "__main__":
    main()

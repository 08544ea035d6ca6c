#!/usr/bin/env python3
"""Stand-in for the USB stimulator (ImplantHub V1 or Multichannel V2) on a serial port.

Usage: serial_device.py PORT [v,uA,hundredths,ohms ...]

Opens a pty, links PORT (e.g. /dev/ttyUSB9, which Mono lists among the serial ports) to it and
prints a line when ready. Each record given is one channel. Frames end with FF:
  00 FF      -> 00 N        (hub init, N = number of records)
  00 00 FF   -> 00 N FF     (multichannel init)
  04 FF      -> 04, three 9-byte records (int16 voltage, int16 uA, byte hundredths,
                int32 ohms, little-endian; missing ones zero), FF
  01 ch lo hi focus state FF and text lines are printed.
Run the program with LD_PRELOAD=stubs/ptyshim.so so that Mono can open the pty.
"""
import os
import struct
import sys
import tty


def main():
    port = sys.argv[1]
    records = [tuple(int(x) for x in r.split(",")) for r in sys.argv[2:]]
    master, slave = os.openpty()
    tty.setraw(slave)
    if os.path.lexists(port):
        os.remove(port)
    os.symlink(os.ttyname(slave), port)
    print(f"ready {port} -> {os.ttyname(slave)}, {len(records)} channels", flush=True)
    buf = b""
    try:
        while True:
            buf += os.read(master, 1024)
            buf = handle(master, buf, records)
    finally:
        os.remove(port)


def handle(master, buf, records):
    """Answers every whole frame at the front of buf and gives back the rest."""
    while buf:
        if buf[0] == 0x01:
            if len(buf) < 7:
                return buf
            ch, value, focus, state = struct.unpack("<BhBB", buf[1:6])
            print(f"level channel {ch} value {value} focus {focus} state {state}", flush=True)
            buf = buf[7:]
        elif buf[0] in (0x00, 0x04):
            end = buf.find(b"\xff")
            if end < 0:
                return buf
            frame, buf = buf[:end], buf[end + 1:]
            if frame == b"\x04":
                body = b"".join(struct.pack("<hhBi", *(records[i] if i < len(records) else (0, 0, 0, 0)))
                                for i in range(3))
                os.write(master, b"\x04" + body + b"\xff")
            elif frame == b"\x00":
                os.write(master, bytes([0, len(records)]))
            else:
                os.write(master, bytes([0, len(records), 0xFF]))
        else:
            end = buf.find(b"\n")
            if end < 0:
                return buf
            line, buf = buf[:end].strip(), buf[end + 1:]
            if line:
                print("text " + line.decode(errors="replace"), flush=True)
    return buf


if __name__ == "__main__":
    main()

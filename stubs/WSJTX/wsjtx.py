#!/usr/bin/env python3
"""Stand-in for WSJT-X (the digital-mode program), for the program's WSJT-X link.

Sends to the program's UDP port (default 127.0.0.1:2237) what WSJT-X sends there, in WSJT-X's
binary message form (Qt data stream: big-endian numbers, text as a 32-bit byte count and UTF-8):
a Status message (1) with the dial frequency and mode, one Decode message (2) per line of the
decodes file, and, when --log is given, a QSO Logged message (5) for that contact.

Decodes file: one decode a line, "SNR DT DF MESSAGE", e.g. "-12 0.3 1234 CQ K1ABC FN42".

  python3 wsjtx.py decodes.txt
  python3 wsjtx.py decodes.txt --log K1ABC FN42 -10 -12 --dial 14.074 --mode FT8
"""
import argparse
import datetime
import socket
import struct
import time

MAGIC = 0xADBCCBDA
SCHEMA = 2


def text(s):
    b = s.encode("utf-8")
    return struct.pack(">I", len(b)) + b


def header(kind):
    return struct.pack(">III", MAGIC, SCHEMA, kind) + text("WSJT-X")


def qdatetime(t):
    # Julian day, milliseconds since midnight, time spec 1 (UTC)
    jd = t.date().toordinal() + 1721425
    ms = ((t.hour * 60 + t.minute) * 60 + t.second) * 1000
    return struct.pack(">qIB", jd, ms, 1)


def status(dial_hz, mode):
    return header(1) + struct.pack(">Q", dial_hz) + text(mode) + text("") + text("") + text(mode) \
        + struct.pack(">???II", False, False, False, 1500, 1500)


def decode(now, snr, dt, df, message):
    ms = ((now.hour * 60 + now.minute) * 60 + now.second) * 1000
    return header(2) + struct.pack(">?IidI", True, ms, snr, dt, df) + text("~") + text(message) \
        + struct.pack(">??", False, False)


def logged(now, call, grid, dial_hz, mode, sent, rcvd):
    return header(5) + qdatetime(now) + text(call) + text(grid) + struct.pack(">Q", dial_hz + 1500) + text(mode) \
        + text(sent) + text(rcvd) + text("100") + text("") + text("") + qdatetime(now)


def main():
    p = argparse.ArgumentParser(description="WSJT-X stand-in: sends status, decodes and a logged contact by UDP")
    p.add_argument("decodes")
    p.add_argument("--host", default="127.0.0.1")
    p.add_argument("--port", type=int, default=2237)
    p.add_argument("--dial", type=float, default=14.074, help="dial frequency in MHz")
    p.add_argument("--mode", default="FT8")
    p.add_argument("--log", nargs=4, metavar=("CALL", "GRID", "SENT", "RCVD"))
    a = p.parse_args()
    dial_hz = int(round(a.dial * 1000000))
    now = datetime.datetime.utcnow().replace(microsecond=0)
    s = socket.socket(socket.AF_INET, socket.SOCK_DGRAM)
    target = (a.host, a.port)
    s.sendto(status(dial_hz, a.mode), target)
    with open(a.decodes, encoding="utf-8") as f:
        for line in f:
            parts = line.split(None, 3)
            if len(parts) == 4:
                s.sendto(decode(now, int(parts[0]), float(parts[1]), int(parts[2]), parts[3].strip()), target)
                time.sleep(0.05)
    if a.log:
        s.sendto(logged(now, a.log[0], a.log[1], dial_hz, a.mode, a.log[2], a.log[3]), target)
    print("sent to %s:%d" % target)


if __name__ == "__main__":
    main()

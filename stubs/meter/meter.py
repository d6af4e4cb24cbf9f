#!/usr/bin/env python3
"""Stand-in for the optical power meter (no device here): a pseudo-terminal linked as a serial
port that answers "n" with its name and "u" with the readings stored in a memory file.

Usage: meter.py MEMORY_FILE [LINK]   (LINK defaults to /dev/ttyUSB0)
Each command line received is echoed back first, as the meter does; lines end in CR LF."""
import os
import pty
import sys
import tty

NAME = "POWER METER STAND-IN"


def main():
    memory_file = sys.argv[1]
    link = sys.argv[2] if len(sys.argv) > 2 else "/dev/ttyUSB0"
    master, slave = pty.openpty()
    tty.setraw(slave)
    if os.path.lexists(link):
        os.remove(link)
    os.symlink(os.ttyname(slave), link)
    print(f"meter stand-in on {link}", flush=True)
    buffer = b""
    while True:
        buffer += os.read(master, 1024)
        while b"\n" in buffer:
            line, buffer = buffer.split(b"\n", 1)
            command = line.strip().decode("ascii", "replace")
            answer = [command]
            if command == "n":
                answer.append(NAME)
            elif command == "u":
                with open(memory_file) as f:
                    answer += [l.rstrip("\r\n") for l in f if l.strip()]
            os.write(master, "".join(a + "\r\n" for a in answer).encode("ascii"))


if __name__ == "__main__":
    main()

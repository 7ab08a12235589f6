#!/usr/bin/env python3
# Stand-in for the driver on the COM tab's serial port: a pseudo-terminal pair whose far end answers COMDevice's frames.
"""Opens a pseudo-terminal, prints its port name ("port: /dev/pts/N") and answers on it like a driver.

Request: [n, opcode, data...] with n the count of bytes after it. Reply: [total length + 1, opcode, data...]
(COMDevice takes a reply once it holds buffer[0] - 1 bytes). Opcodes (COMOpCodes): INIT 0x03 opens the
session and answers the firmware version; READ_DRIVER_PARAMETER 0x42 <id> answers the parameter's value
(two bytes, big-endian) once a session is open: 0x15 is the AOC output current in mA. Anything else gets
no answer."""
import argparse
import os
import tty

OP_INIT, OP_READ_DRIVER_PARAMETER = 0x03, 0x42
PARAM_AOC = 0x15


class Driver:
    def __init__(self, aoc, firmware):
        self.firmware = firmware
        self.params = {PARAM_AOC: aoc}
        self.session = False

    def answer(self, frame):
        op = frame[1]
        if op == OP_INIT:
            self.session = True
            body = [op, *self.firmware]
        elif op == OP_READ_DRIVER_PARAMETER and self.session and len(frame) > 2 and frame[2] in self.params:
            value = self.params[frame[2]]
            body = [op, frame[2], value >> 8, value & 0xFF]
        else:
            return b""
        return bytes([len(body) + 2] + body)


def main():
    ap = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    ap.add_argument("--aoc", type=int, default=700, help="the driver's AOC output current in mA")
    args = ap.parse_args()
    driver = Driver(args.aoc, (1, 2))
    master, slave = os.openpty()  # the slave stays open here, so the port outlives the program's closes
    tty.setraw(slave)
    port = os.ttyname(slave)
    print("port:", port, flush=True)
    buf = b""
    while True:
        buf += os.read(master, 256)
        while buf and len(buf) > buf[0]:
            frame, buf = buf[:buf[0] + 1], buf[buf[0] + 1:]
            if len(frame) > 1:
                os.write(master, driver.answer(frame))


if __name__ == "__main__":
    main()

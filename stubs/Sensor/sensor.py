#!/usr/bin/env python3
# STAND-IN for a LanleDor lightning sensor on the network. It sends the data strings it is given,
# each as one UDP datagram ending in CR LF, to the service's UDP address (setting UdpAddress).
#
#   python3 stubs/Sensor/sensor.py 127.0.0.1:5000 ';201F431137710A012304240031AB123400' ...
#   python3 stubs/Sensor/sensor.py 127.0.0.1:5000 -f strings.txt      (one string a line)
#   option: -i SECONDS between strings (default 1)
import argparse
import socket
import time

parser = argparse.ArgumentParser(description="Sends sensor data strings by UDP.")
parser.add_argument("address", help="host:port of the service's UDP receiver")
parser.add_argument("strings", nargs="*", help="data strings to send, in order")
parser.add_argument("-f", "--file", help="a file with one data string a line")
parser.add_argument("-i", "--interval", type=float, default=1.0, help="seconds between strings")
args = parser.parse_intermixed_args()

strings = list(args.strings)
if args.file:
    with open(args.file) as lines:
        strings += [line.strip() for line in lines if line.strip()]

host, port = args.address.rsplit(":", 1)
with socket.socket(socket.AF_INET, socket.SOCK_DGRAM) as sock:
    for i, value in enumerate(strings):
        if i:
            time.sleep(args.interval)
        sock.sendto((value + "\r\n").encode("ascii"), (host, int(port)))
        print(value, flush=True)

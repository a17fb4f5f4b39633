#!/usr/bin/env python3
# STAND-IN for the console's configuration and sensor windows, which need WPF and do not run here.
# Writes the shared settings (beltabex.ini: obfuscated "[Name]=value" lines, the form the console
# saves) and, when the database exists (the service creates it at start), adds one enabled sensor
# with an XML folder and, with --email, its warning / all clear e-mails to that address.
#
#   python3 stubs/Console/configure.py --udp 127.0.0.1:5000 --smtp 127.0.0.1:2525 \
#       --sensor AB1234 --xml-folder /var/tmp/beltabex-xml --email crew@localhost
import argparse
import base64
import os
import sqlite3

parser = argparse.ArgumentParser(description="Writes BeltaBex settings and adds a sensor.")
parser.add_argument("--folder", default="/usr/share/LanleDor/BeltaBex", help="the program data folder")
parser.add_argument("--udp", default="127.0.0.1", help="UdpAddress: address or address:port")
parser.add_argument("--smtp", help="host:port of the mail server; turns alert e-mails on")
parser.add_argument("--sensor", help="unique ID of the sensor to add")
parser.add_argument("--xml-folder", help="the sensor's XML folder (also its storm log folder)")
parser.add_argument("--email", help="address of the sensor's warning e-mails")
args = parser.parse_args()

settings = {"DataReceiveMethod": "UdpPacket", "UdpAddress": args.udp}
if args.smtp:
    host, port = args.smtp.rsplit(":", 1)
    settings.update(IsUsingEmailNotification="True", MailServerAddress=host, MailServerPort=port,
                    MailServerSendAs="beltabex@localhost")
os.makedirs(args.folder, exist_ok=True)
text = "\n".join("[%s]=%s" % item for item in settings.items())
with open(os.path.join(args.folder, "beltabex.ini"), "w") as ini:
    ini.write(base64.b64encode(text.encode("utf-16-le")).decode("ascii"))
print("settings:", os.path.join(args.folder, "beltabex.ini"))

database = os.path.join(args.folder, "beltabex.db")
if args.sensor and os.path.exists(database):
    db = sqlite3.connect(database)
    db.execute("INSERT INTO Sensors (UniqueID, DisplayName, IsEnabled, IsPrimary, Latitude, Longitude, IsArchivingEnabled, "
               "XmlFolderPath, UseLiveDataFolderForStormLogging) VALUES (?, ?, 1, 0, 0, 0, 0, ?, 1)",
               (args.sensor, "Sensor " + args.sensor, args.xml_folder))
    if args.email:
        db.execute("INSERT INTO EmailAddresses (AddressString) VALUES (?)", (args.email,))
        db.execute("INSERT INTO EmailAddressGroups (GroupName) VALUES (?)", (args.email,))
        db.execute("INSERT INTO EmailAddressGroupAddresses SELECT g.EmailAddressGroupID, a.EmailAddressID FROM EmailAddressGroups g, "
                   "EmailAddresses a WHERE g.GroupName = ? AND a.AddressString = ?", (args.email, args.email))
        for name, body in (("Warning", "Lightning near the sensor."), ("All Clear", "The storm has passed.")):
            db.execute("INSERT OR IGNORE INTO EmailMessages (MessageName, UseCustomSubject, MessageBody) VALUES (?, 0, ?)", (name, body))
        db.execute("INSERT INTO SensorEmailOptions SELECT s.SensorID, 'Warning', 1, g.EmailAddressGroupID, m1.EmailMessageID, m2.EmailMessageID "
                   "FROM Sensors s, EmailAddressGroups g, EmailMessages m1, EmailMessages m2 WHERE s.UniqueID = ? AND g.GroupName = ? "
                   "AND m1.MessageName = 'Warning' AND m2.MessageName = 'All Clear'", (args.sensor, args.email))
    db.commit()
    print("sensor:", args.sensor, "in", database)
elif args.sensor:
    print("no database yet: start the service once, then run this again")

#!/usr/bin/env python3
# Stand-in for the site's mail delivery: Mono's SmtpClient does not read the pickup directory
# setting of web.config, only its network host, so this SMTP server (127.0.0.1:2525) writes every
# message it is sent as a .eml file into the pickup folder, as the pickup delivery would.
#   smtp-pickup.py FOLDER
import os
import socketserver
import sys
import uuid

folder = sys.argv[1]


class Session(socketserver.StreamRequestHandler):
    def reply(self, text):
        self.wfile.write(text.encode() + b"\r\n")

    def handle(self):
        self.reply("220 localhost SMTP")
        data = None
        for line in self.rfile:
            if data is not None:
                if line.rstrip(b"\r\n") == b".":
                    name = os.path.join(folder, uuid.uuid4().hex + ".eml")
                    with open(name + ".tmp", "wb") as f:
                        f.write(b"".join(data))
                    os.rename(name + ".tmp", name)
                    data = None
                    self.reply("250 OK")
                else:
                    data.append(line[1:] if line.startswith(b"..") else line)
                continue
            command = line[:4].upper()
            if command == b"DATA":
                data = []
                self.reply("354 End data with <CR><LF>.<CR><LF>")
            elif command == b"QUIT":
                self.reply("221 Bye")
                return
            else:
                self.reply("250 OK")


socketserver.ThreadingTCPServer.allow_reuse_address = True
socketserver.ThreadingTCPServer(("127.0.0.1", 2525), Session).serve_forever()

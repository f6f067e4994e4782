#!/usr/bin/env python3
"""Stand-in for the licence server that OnlineProtect.Activate asks, reached as an HTTP proxy on
127.0.0.1 (Mono's http_proxy setting, or a WebProxy a test sets). It answers every request with a
result that is never the expected checksum, so every activation fails.

Usage: licence_server.py PORT
"""
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer


class Refuse(BaseHTTPRequestHandler):
    def do_GET(self):
        body = b"<response><result>Licence refused</result></response>"
        self.send_response(200)
        self.send_header("Content-Type", "text/xml")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, *args):
        pass


if __name__ == "__main__":
    HTTPServer(("127.0.0.1", int(sys.argv[1])), Refuse).serve_forever()

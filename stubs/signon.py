# Stand-in for the campus sign-on service https://login.landenor.edu/authdotnet.php: sign-in
# services are not rebuilt. Answers the SOAP RPC call verifyAuthToken over TLS on 127.0.0.1:443
# for the tokens of tokens.txt ("token user" a line); any other token gets ERROR true.
# Usage: signon.py CERT KEY
import os, re, ssl, sys, time
from http.server import BaseHTTPRequestHandler, HTTPServer
from xml.sax.saxutils import escape

TOKENS = dict(line.split() for line in open(os.path.join(os.path.dirname(__file__), 'tokens.txt')))
REPLY = '''<?xml version="1.0" encoding="UTF-8"?>
<SOAP-ENV:Envelope xmlns:SOAP-ENV="http://schemas.xmlsoap.org/soap/envelope/" xmlns:ns1="http://dcit.landenor.edu/xsd/" xmlns:xsd="http://www.w3.org/2001/XMLSchema" xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance" SOAP-ENV:encodingStyle="http://schemas.xmlsoap.org/soap/encoding/">
<SOAP-ENV:Body><ns1:verifyAuthTokenResponse><return xsi:type="ns1:authRecord">
<USERID xsi:type="xsd:string">%s</USERID><TIMESTAMP xsi:type="xsd:double">%d</TIMESTAMP>
<AUTHAGE_SECS xsi:type="xsd:double">0</AUTHAGE_SECS><ERROR xsi:type="xsd:boolean">%s</ERROR>
<ERRORMSG xsi:type="xsd:string">%s</ERRORMSG></return></ns1:verifyAuthTokenResponse></SOAP-ENV:Body></SOAP-ENV:Envelope>'''


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        request = self.rfile.read(int(self.headers['Content-Length'])).decode()
        token = re.search(r'<inputString[^>]*>([^<]*)<', request)
        user = TOKENS.get(token.group(1) if token else '')
        if user:
            body = REPLY % (escape(user), time.time(), 'false', '')
        else:
            body = REPLY % ('', time.time(), 'true', 'Invalid or expired token')
        self.send_response(200)
        self.send_header('Content-Type', 'text/xml; charset=utf-8')
        self.send_header('Content-Length', str(len(body.encode())))
        self.end_headers()
        self.wfile.write(body.encode())


server = HTTPServer(('127.0.0.1', 443), Handler)
context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
context.load_cert_chain(sys.argv[1], sys.argv[2])
server.socket = context.wrap_socket(server.socket, server_side=True)
server.serve_forever()

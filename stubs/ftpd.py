# Stand-in for the campus FTP server ftp.campus.example: pyftpdlib on 127.0.0.1:21 with the
# accounts of ftp-accounts.txt ("name password" a line, names as ftpLogin builds them).
import os, sys
from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer

authorizer = DummyAuthorizer()
for line in open(os.path.join(os.path.dirname(__file__), 'ftp-accounts.txt')):
    name, password = line.split()
    authorizer.add_user(name, password, sys.argv[1])
FTPHandler.authorizer = authorizer
FTPServer(('127.0.0.1', 21), FTPHandler).serve_forever()

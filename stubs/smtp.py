"""Stand-in for Gmail's SMTP server, used by Sending: accepts any AUTH without TLS and writes each message
it receives, as sent, to a file in the given folder. Usage: smtp.py PORT FOLDER (run with Debian's /usr/bin/python3)."""
import os
import sys
import threading
import time

from aiosmtpd.controller import Controller
from aiosmtpd.smtp import AuthResult


class SaveMessage:
    async def handle_DATA(self, server, session, envelope):
        with open(os.path.join(sys.argv[2], '%d.eml' % time.time_ns()), 'wb') as f:
            f.write(envelope.original_content)
        return '250 OK'


Controller(SaveMessage(), hostname='127.0.0.1', port=int(sys.argv[1]), auth_require_tls=False,
           authenticator=lambda *args: AuthResult(success=True)).start()
threading.Event().wait()

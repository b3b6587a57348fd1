#!/usr/bin/python3
"""Stand-in for the mail server MailSender (006) sends problem reports through (smtp.gmail.com:587,
STARTTLS, AUTH LOGIN). Built on Debian's python3-aiosmtpd: STARTTLS with a self-signed certificate
for smtp.gmail.com made by openssl at first start, AUTH accepting only the code's placeholder account
(logs@support-mail.example / <SMTP_PASSWORD>). Keeps every message in --dir as <n>.eml and prints
"<port> <certificate SHA-1> <certificate file>" first, then one line per message: sender, recipients, subject.
--delay holds each RCPT reply that many seconds (a slow server, to try 取消 while sending).
Reach it as smtp.gmail.com by an /etc/hosts line "127.0.0.1 smtp.gmail.com" (README).
"""
import argparse, email, email.header, hashlib, os, ssl, subprocess, tempfile, time, asyncio
from aiosmtpd.controller import Controller
from aiosmtpd.smtp import AuthResult, LoginPassword

ap = argparse.ArgumentParser()
ap.add_argument("--port", type=int, default=587)
ap.add_argument("--dir", default=tempfile.mkdtemp(prefix="smtp_sink_"))
ap.add_argument("--delay", type=float, default=0)
args = ap.parse_args()
os.makedirs(args.dir, exist_ok=True)

# One certificate kept across starts, so Mono's store needs it added only once (README).
tmp = os.path.join(tempfile.gettempdir(), "smtp_sink_cert")
os.makedirs(tmp, exist_ok=True)
crt, key = os.path.join(tmp, "smtp.crt"), os.path.join(tmp, "smtp.key")
os.path.exists(crt) or subprocess.run(["openssl", "req", "-x509", "-newkey", "rsa:2048", "-nodes", "-days", "2", "-subj", "/CN=smtp.gmail.com",
                "-addext", "subjectAltName=DNS:smtp.gmail.com", "-keyout", key, "-out", crt], check=True, capture_output=True)
ctx = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
ctx.load_cert_chain(crt, key)
# Mono's SmtpClient starts TLS with SslProtocols.Default (TLS 1.0, SHA-1 signatures): allow them.
ctx.minimum_version = ssl.TLSVersion.TLSv1
ctx.set_ciphers("DEFAULT:@SECLEVEL=0")


def authenticator(server, session, envelope, mechanism, auth_data):
    ok = isinstance(auth_data, LoginPassword) and auth_data.login == b"logs@support-mail.example" and auth_data.password == b"<SMTP_PASSWORD>"
    return AuthResult(success=ok)


class Handler:
    count = 0

    async def handle_RCPT(self, server, session, envelope, address, rcpt_options):
        await asyncio.sleep(args.delay)
        envelope.rcpt_tos.append(address)
        return "250 OK"

    async def handle_DATA(self, server, session, envelope):
        Handler.count += 1
        path = os.path.join(args.dir, "%d.eml" % Handler.count)
        with open(path, "wb") as f:
            f.write(envelope.original_content)
        msg = email.message_from_bytes(envelope.original_content)
        subject = str(email.header.make_header(email.header.decode_header(msg.get("Subject", ""))))
        print("MAIL", envelope.mail_from, "RCPT", ",".join(envelope.rcpt_tos), "SUBJECT", subject, "->", path, flush=True)
        return "250 OK"


ctl = Controller(Handler(), hostname="127.0.0.1", port=args.port, tls_context=ctx, require_starttls=True,
                 authenticator=authenticator, auth_require_tls=True)
ctl.start()
with open(crt) as f:
    print(args.port, hashlib.sha1(ssl.PEM_cert_to_DER_cert(f.read())).hexdigest().upper(), crt, flush=True)
while True:
    time.sleep(3600)

#!/usr/bin/env python3
"""Stand-in for the broker's licence (DRM) server that 007's TallaLioBrokerLogin asks
(https://<TallaLioDomainName_>/DC_MCCheck/DRMCheck.aspx and DRMSet.aspx). It listens on loopback
only, with a self-signed certificate made by openssl at start, and ALWAYS REFUSES: a licence
check answers "FAIL|<reason>", encoded the way the login decodes it (Base64 of the UTF-8 text
XORed with the user name), and a password-alert setting answers "error".

The user name comes from the request's idno (Base64 of the name XORed with the login's DRM key;
give the same key with --key). Prints "<host:port> <certificate SHA-1>" first, then one line per
request, so a caller can point TallaLioDomainName_ at it and trust that one certificate.
"""
import argparse, base64, hashlib, http.server, os, ssl, subprocess, sys, tempfile

REASON = "授權伺服器拒絕登入"


def xor(key, data):
    return bytes(b ^ key[i % len(key)] for i, b in enumerate(data))


def main():
    ap = argparse.ArgumentParser()
    ap.add_argument("--port", type=int, default=0)
    ap.add_argument("--key", default="<DRM_PWD>", help="the login's DRM key (DRM_PWD)")
    args = ap.parse_args()

    tmp = tempfile.mkdtemp(prefix="drm_")
    crt, key = os.path.join(tmp, "drm.crt"), os.path.join(tmp, "drm.key")
    subprocess.run(["openssl", "req", "-x509", "-newkey", "rsa:2048", "-nodes", "-days", "2",
                    "-subj", "/CN=127.0.0.1", "-addext", "subjectAltName=IP:127.0.0.1",
                    "-keyout", key, "-out", crt], check=True, capture_output=True)

    class Handler(http.server.BaseHTTPRequestHandler):
        def do_POST(self):
            body = self.rfile.read(int(self.headers.get("Content-Length", 0))).decode("utf-8")
            # The login sends its Base64 values without URL-encoding them.
            form = dict(p.split("=", 1) for p in body.split("&") if "=" in p)
            if self.path.endswith("/DRMCheck.aspx") and "idno" in form:
                name = xor(args.key.encode("utf-8"), base64.b64decode(form["idno"]))
                reply = base64.b64encode(xor(name, ("FAIL|" + REASON).encode("utf-8"))).decode() + "\r\n"
                print("DRMCheck", name.decode("utf-8", "replace"), "refused", flush=True)
            else:
                reply = "error"
                print("refused", self.path, flush=True)
            data = reply.encode("utf-8")
            self.send_response(200)
            self.send_header("Content-Type", "text/plain; charset=utf-8")
            self.send_header("Content-Length", str(len(data)))
            self.end_headers()
            self.wfile.write(data)

        def log_message(self, *a):
            pass

    srv = http.server.HTTPServer(("127.0.0.1", args.port), Handler)
    ctx = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    ctx.load_cert_chain(crt, key)
    srv.socket = ctx.wrap_socket(srv.socket, server_side=True)
    with open(crt) as f:
        sha1 = hashlib.sha1(ssl.PEM_cert_to_DER_cert(f.read())).hexdigest().upper()
    print("127.0.0.1:%d %s" % (srv.server_address[1], sha1), flush=True)
    srv.serve_forever()


if __name__ == "__main__":
    main()

#!/usr/bin/python3
"""Stand-in for the two HTTP servers 006 sends to: the app-message server (AppMsgSender posts order,
inventory and user JSON to http://<AppServer>/api/syncorderdata, api/syncinventory, api/usersync)
and the MSN notify gateway (NotifySender.SendMSN: GET http://msn-gateway.example/msn/msn_send.php
?from=..&tdb5=<hex>; SendSMS: GET http://www.smsgo.com.tw/sms_gw/sendsms.asp?...). Loopback only.
Prints one line per request: method, path, then the JSON body, or for the MSN gateway the tdb5
text decoded (hex of UTF-8 bytes XORed with each byte of "957", as NotifySender encodes it).
Answers a JSON post with {"code":0}, a gateway request with "傳送成功" (the word NotifySender looks for).
Reach it by the AppServer registry value ("127.0.0.1:<port>,0") or /etc/hosts lines (README).
"""
import argparse, http.server, json, sys, urllib.parse

ap = argparse.ArgumentParser()
ap.add_argument("--port", type=int, default=80)
args = ap.parse_args()


class Handler(http.server.BaseHTTPRequestHandler):
    def reply(self, text, ctype):
        data = text.encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", ctype + "; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0))).decode("utf-8")
        print("POST", self.headers.get("Host"), self.path, json.dumps(json.loads(body), ensure_ascii=False), flush=True)
        self.reply('{"code":0}', "application/json")

    def do_GET(self):
        url = urllib.parse.urlsplit(self.path)
        q = urllib.parse.parse_qs(url.query, encoding="big5" if "smsgo" in (self.headers.get("Host") or "") else "utf-8")
        shown = {k: v[0] for k, v in q.items()}
        if "tdb5" in shown:
            key = 0
            for c in b"957":
                key ^= c
            shown["tdb5"] = bytes(int(shown["tdb5"][i:i + 2], 16) ^ key for i in range(0, len(shown["tdb5"]), 2)).decode("utf-8", "replace")
        print("GET", self.headers.get("Host"), url.path, json.dumps(shown, ensure_ascii=False), flush=True)
        self.reply("傳送成功", "text/plain")

    def log_message(self, *a):
        pass


srv = http.server.ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
print(srv.server_address[1], flush=True)
srv.serve_forever()

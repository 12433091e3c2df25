#!/usr/bin/env python3
"""Stand-in for the two outside services the back end calls: the SMS gateway (its
'sendmessage' call, GET /api) and the mobile push service's HTTP send endpoint (POST /send).

Bound to 127.0.0.1. A call that lacks what the real service needs (the recipient and text of
an SMS; the server key or device token of a push) is refused; every accepted message is
appended as one JSON line to the outbox file, for a person or a test to read.
Usage: outside_services.py [--port 8091] [--outbox run/outbox.jsonl]
"""
import argparse
import json
import uuid
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlparse


class Handler(BaseHTTPRequestHandler):
    outbox = None

    def answer(self, status, body, content_type="text/plain; charset=utf-8"):
        data = body.encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def keep(self, message):
        with open(self.outbox, "a", encoding="utf-8") as f:
            f.write(json.dumps(message, ensure_ascii=False) + "\n")

    def do_GET(self):
        url = urlparse(self.path)
        query = {k: v[0] for k, v in parse_qs(url.query).items()}
        if url.path != "/api" or query.get("action") != "sendmessage":
            return self.answer(404, "Unknown action")
        if not query.get("recipient") or not query.get("messagedata") or not query.get("username"):
            return self.answer(400, "Message not accepted: recipient, messagedata and username are required")
        message_id = uuid.uuid4().hex
        self.keep({"service": "sms", "id": message_id, "recipient": query["recipient"],
                   "text": query["messagedata"], "type": query.get("messagetype", "")})
        self.answer(200, "Message accepted for delivery. messageid=" + message_id)

    def do_POST(self):
        if urlparse(self.path).path != "/send":
            return self.answer(404, "Not found")
        key = self.headers.get("Authorization", "")
        if not key.startswith("key=") or len(key) == len("key="):
            return self.answer(401, "Unauthorized: the server key is missing")
        try:
            message = json.loads(self.rfile.read(int(self.headers.get("Content-Length", 0))) or b"{}")
        except ValueError:
            return self.answer(400, "JSON_PARSING_ERROR")
        if not message.get("to"):
            return self.answer(400, "MissingRegistration")
        notification = message.get("notification") or {}
        message_id = uuid.uuid4().hex
        self.keep({"service": "push", "id": message_id, "to": message["to"], "key": key[len("key="):],
                   "sender": self.headers.get("Sender", ""), "title": notification.get("title"),
                   "body": notification.get("body")})
        self.answer(200, json.dumps({"success": 1, "failure": 0, "results": [{"message_id": message_id}]}),
                    "application/json; charset=utf-8")


def main():
    parser = argparse.ArgumentParser()
    parser.add_argument("--port", type=int, default=8091)
    parser.add_argument("--outbox", default="run/outbox.jsonl")
    args = parser.parse_args()
    Handler.outbox = args.outbox
    ThreadingHTTPServer(("127.0.0.1", args.port), Handler).serve_forever()


if __name__ == "__main__":
    main()

#!/usr/bin/env python3
"""Stand-in for the game's server (http://evbebex.example/System/<SystemName>/...), reached as an HTTP proxy:
python3 stubs/server.py PORT. It answers SimData.php, GameRetrieve.php and friends.php from its own state, in memory."""
import datetime, sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, quote_plus, urlsplit

matches = []  # reported matches, oldest first
friends = set()  # (tag, code)


def fields(text):
    return {key: values[0] for key, values in parse_qs(text, keep_blank_values=True).items()}


def entry(match):
    return "{mode},{id},{name},{seed},,,,{prefix},,,,{actions}".format(**dict(match, name=quote_plus(match["name"])))


class Handler(BaseHTTPRequestHandler):
    def answer(self, text):
        self.send_response(200)
        self.end_headers()
        self.wfile.write(text.encode())

    def do_GET(self):
        query = fields(urlsplit(self.path).query)  # friends.php
        tag, code = query.get("tag", ""), query.get("code", "")
        v = sum(map(ord, code))
        if query.get("vcode") != str((len(tag) + 2) * 3 + (v + 3) * (v + 5) + 1):
            return self.answer("4")
        if not any(match["code"] == code for match in matches):
            return self.answer("2")
        if (tag, code) in friends:
            return self.answer("3")
        friends.add((tag, code))
        self.answer("1," + quote_plus(str(datetime.datetime.now())))

    def do_POST(self):
        form = fields(self.rfile.read(int(self.headers.get("Content-Length", 0))).decode())
        if self.path.endswith("/SimData.php"):
            parts = form["Message"].split("___")
            keys = ("code", "opponent", "elo", "name", "mode", "prefix", "actions", "seed")
            matches.append(dict(zip(keys, parts), id=len(matches) + 1))
            return self.answer("1")
        # GameRetrieve.php
        wanted = int(form.get("OpponentDatabaseID", "0"))
        if wanted == 0:
            found = [match for match in matches if match["mode"] == form.get("GameMode")]
            return self.answer(entry(found[-1]) if found else "")
        player = next((match["code"] for match in matches if match["id"] == wanted), None)
        others = [entry(match) for match in matches if match["code"] == player and match["id"] != wanted]
        self.answer(",,,,,,,,".join(others))

    def log_message(self, *args):
        pass


ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()

#!/usr/bin/env python3
# Stand-in for the firmware / announcement web service that NORMEMEX/src/Helpers/HttpHelper.cs calls.
"""Answers HttpHelper's routes from the files in files/:

  GET /api/firmware/version, /api/firmware/testVersion  -> the version text from firmware.json
  GET /api/firmware/file, /api/firmware/testFile        -> the Intel-HEX file firmware.json names
  GET /api/announcement/info?currentVersion=X           -> announcement.json, with hasUpdate set
                                                           when its latestVersion is above X

Start: python3 stubs/server/server.py [port]   (127.0.0.1, port 5000 unless given)
"""
import json
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from pathlib import Path
from urllib.parse import parse_qs, urlparse

FILES = Path(__file__).resolve().parent / "files"


def version_key(text):
    try:
        return tuple(int(part) for part in text.split("."))
    except ValueError:
        return None


def announcement(current_version):
    info = json.loads((FILES / "announcement.json").read_text(encoding="utf-8"))
    info.pop("_comment", None)
    latest, current = version_key(info["latestVersion"]), version_key(current_version)
    info["hasUpdate"] = latest is not None and current is not None and latest > current
    return json.dumps(info).encode(), "application/json"


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlparse(self.path)
        firmware = json.loads((FILES / "firmware.json").read_text(encoding="utf-8"))
        routes = {
            "/api/firmware/version": lambda: (firmware["version"].encode(), "text/plain"),
            "/api/firmware/testVersion": lambda: (firmware["testVersion"].encode(), "text/plain"),
            "/api/firmware/file": lambda: ((FILES / firmware["file"]).read_bytes(), "text/plain"),
            "/api/firmware/testFile": lambda: ((FILES / firmware["testFile"]).read_bytes(), "text/plain"),
            "/api/announcement/info": lambda: announcement(parse_qs(url.query).get("currentVersion", [""])[0]),
        }
        if url.path not in routes:
            self.send_error(404)
            return
        body, content_type = routes[url.path]()
        self.send_response(200)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 5000
    ThreadingHTTPServer(("127.0.0.1", port), Handler).serve_forever()

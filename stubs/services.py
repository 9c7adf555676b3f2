#!/usr/bin/env python3
"""Stand-in for the outside services that the API calls, which can't be had here; it is not the real
service. POST /ask stands in for the AI answer service: it answers the question it is sent, in the
context sent with it. POST /sms stands in for the SMS gateway: it prints each text message with
its mobile, so that the sign-in code is read off its output. Listens on localhost:8000."""
import json
from datetime import datetime
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer


def ask(request):
    question = request.get("question") or ""
    context = ", ".join(request[name] for name in ("entity", "course", "subject", "chapter") if request.get(name))
    answer = f"On '{question}'" + (f" in {context}" if context else "") + ": look for it in your chapter notes."
    return {"status": "success", "comments": f"answered in the context: {context or 'none'}",
            "question": question, "answer": answer, "executionTime": datetime.now().isoformat()}


def sms(request):
    print(f"SMS to {request['mobile']}: {request['message']}", flush=True)
    return {"status": "sent"}


ROUTES = {"/ask": ask, "/sms": sms}


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        route = ROUTES.get(self.path)
        if route is None:
            self.send_error(404)
            return
        body = self.rfile.read(int(self.headers.get("Content-Length") or 0))
        data = json.dumps(route(json.loads(body or b"{}"))).encode()
        self.send_response(200)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)


if __name__ == "__main__":
    ThreadingHTTPServer(("localhost", 8000), Handler).serve_forever()

#!/usr/bin/env python3
"""Stand-in for the class-list web service that CLWSLibrary calls (SOAP 1.1, document/literal).
It answers every operation from a directory file, directory.json beside it or the DATAFILE
given, and listens on 127.0.0.1 at the port of the service URL in src/App.config.
Start: python3 stubs/clws/server.py [DATAFILE]"""
import json, os, re, sys
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, HTTPServer
from xml.sax.saxutils import escape

HERE = os.path.dirname(os.path.abspath(__file__))
SOAP = "http://schemas.xmlsoap.org/soap/envelope/"
NS = "http://tempuri.org/"
with open(os.path.join(HERE, "..", "..", "src", "App.config")) as f:
    PORT = int(re.search(r"<value>http://[^:/<]+:(\d+)/", f.read()).group(1))
with open(sys.argv[1] if len(sys.argv) > 1 else os.path.join(HERE, "directory.json")) as f:
    data = json.load(f)
INFO = ("_lastaddress", "_lastChannel", "_lastPort", "_lastloadtime")


def find(kind, field, value):
    for entry in data[kind]:
        if entry[field] == value:
            return entry
    raise LookupError(f"{kind[:-1].capitalize()} {value} not found")


def classes(field):
    """The classes of the teacher whose field has the name given, in the data's order."""
    def lookup(name):
        teachers = [t["login"] for t in data["teachers"] if t[field] == name]
        return [c for c in data["classes"] if c["teacher"] in teachers]
    return lookup


def students(class_field, field):
    """That field of the students of the class whose class_field is the key given."""
    return lambda key: [find("students", "login", login)[field]
                        for c in data["classes"] if c.get(class_field) == key for login in c["students"]]


OPS = {"GetTeacherChannel": lambda login: find("teachers", "login", login)["channel"],
       "GetHomeFolder": lambda login: find("students", "login", login)["home"]}
for suffix, field in (("LoginName", "login"), ("MachineName", "machine"), ("ADName", "adname")):
    OPS["GetClassListsBy" + suffix] = lambda name, f=classes(field): [c["name"] for c in f(name)]
    OPS["GetClassListsBy" + suffix + "Ex"] = lambda name, f=classes(field): [
        {"classname": c["name"], "classid": c.get("id")} for c in f(name)]
    OPS[f"GetStudent{suffix}sForClassId"] = students("id", field)
    OPS[f"GetStudent{suffix}sForClass"] = students("name", field)
    OPS["GetStudentInfoBy" + suffix] = lambda name, field=field: {
        k: v for k, v in find("students", field, name).items() if k in INFO}


def to_xml(value, name):
    """An element for the value; None gives none, lists repeat <ClassInfo> or <string>."""
    if value is None:
        return ""
    if isinstance(value, list):
        inner = "".join(to_xml(v, "ClassInfo" if isinstance(v, dict) else "string") for v in value)
    elif isinstance(value, dict):
        inner = "".join(to_xml(v, k) for k, v in value.items())
    else:
        inner = escape(str(value))
    return f"<{name}>{inner}</{name}>"


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def do_POST(self):
        call = ET.fromstring(self.rfile.read(int(self.headers["Content-Length"])))[-1][0]
        op = call.tag.split("}")[-1]
        try:
            status, body = 200, (f'<{op}Response xmlns="{NS}">'
                                 f'{to_xml(OPS[op](call.findtext("*") or ""), op + "Result")}</{op}Response>')
        except LookupError as e:
            status, body = 500, ("<soap:Fault><faultcode>soap:Server</faultcode>"
                                 f"<faultstring>{escape(str(e))}</faultstring></soap:Fault>")
        reply = (f'<?xml version="1.0" encoding="utf-8"?><soap:Envelope xmlns:soap="{SOAP}">'
                 f"<soap:Body>{body}</soap:Body></soap:Envelope>").encode()
        self.send_response(status)
        self.send_header("Content-Type", "text/xml; charset=utf-8")
        self.send_header("Content-Length", str(len(reply)))
        self.end_headers()
        self.wfile.write(reply)


if __name__ == "__main__":
    HTTPServer(("127.0.0.1", PORT), Handler).serve_forever()

#!/usr/bin/env python3
"""Stand-in for the three listing services the readers in src/Core/Radio download from, which no
longer answer: Mufi on-air songs (QST_<id>_<yyyyMMdd>.xml), Mufi programs (PROGRAM_<id>.js) and
Nikkan Sports programs (tv.php, iCalendar).

Usage: feeds.py PORT DATA.json
Serves on 127.0.0.1:PORT. Programs reach it as their HTTP proxy (http_proxy=http://127.0.0.1:PORT),
so each request line holds the service's absolute URL. DATA.json is read afresh on every request:
  {"onair":    {"<id>":   [{"title", "artist", "url", "begin": "yyyy-MM-dd HH:mm:ss", "end"}]},
   "programs": {"<id>":   [{"title", "comment", "url", "dow", "begin": "HHMM", "end": "HHMM", "ymd"?}]},
   "nikkan":   {"<code>": [{"title", "url", "begin": "yyyy-MM-dd HH:mm:ss", "end", "utc"?}]}}
Times are Japan time; a Nikkan Sports program with "utc": true is sent in UTC form (a trailing Z).
A station the data does not hold answers 404.
"""
import html
import json
import re
import sys
from datetime import datetime, timedelta, timezone
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit
from xml.sax.saxutils import escape, quoteattr

JST = timezone(timedelta(hours=9))


def parse_time(text):
    return datetime.strptime(text, "%Y-%m-%d %H:%M:%S")


def onair_xml(songs, day):
    """One qe element per song beginning on day; t is Unix seconds. Title and artist are
    HTML-escaped inside the XML, as the reader HTML-decodes the text it reads."""
    out = ['<?xml version="1.0" encoding="UTF-8"?>', "<qs>"]
    for song in songs:
        begin, end = parse_time(song["begin"]), parse_time(song["end"])
        if begin.strftime("%Y%m%d") != day:
            continue
        out.append("<qe>")
        out.append("<title>%s</title>" % escape(html.escape(song["title"])))
        out.append("<artist>%s</artist>" % escape(html.escape(song["artist"])))
        out.append('<ec_info type="location">%s</ec_info>' % escape(song["url"]))
        out.append("<t_begin t=%s/>" % quoteattr(str(int(begin.replace(tzinfo=JST).timestamp()))))
        out.append("<t_end t=%s/>" % quoteattr(str(int(end.replace(tzinfo=JST).timestamp()))))
        out.append("</qe>")
    out.append("</qs>")
    return "\n".join(out)


def js_string(text):
    return json.dumps(text, ensure_ascii=False).replace("/", "\\/")


def programs_js(programs):
    """The weekly table: keys in the order the reader needs (programId opens an entry, ymd comes
    before the times it dates, isRecorded closes it)."""
    entries = []
    for number, program in enumerate(programs, 1):
        pairs = [("programId", str(number)),
                 ("title", js_string(program["title"])),
                 ("url", js_string(program["url"])),
                 ("comment", js_string(program["comment"])),
                 ("dow", str(program["dow"]))]
        if "ymd" in program:
            pairs.append(("ymd", js_string(program["ymd"])))
        pairs += [("beginHHMM", js_string(program["begin"])),
                  ("endHHMM", js_string(program["end"])),
                  ("isRecorded", "false")]
        entries.append("{" + ", ".join('"%s": %s' % pair for pair in pairs) + "}")
    return "var programs = [\n" + ",\n".join(entries) + "\n];\n"


def nikkan_ical(programs, day):
    lines = ["BEGIN:VCALENDAR", "VERSION:2.0",
             "BEGIN:VTIMEZONE", "TZID:Asia/Tokyo",
             "BEGIN:STANDARD", "DTSTART:19700101T000000",
             "TZOFFSETFROM:+0900", "TZOFFSETTO:+0900",
             "END:STANDARD", "END:VTIMEZONE"]
    for program in programs:
        begin, end = parse_time(program["begin"]), parse_time(program["end"])
        if begin.strftime("%Y%m%d") != day:
            continue
        if program.get("utc"):
            stamp = lambda t: (t - timedelta(hours=9)).strftime(":%Y%m%dT%H%M%SZ")
        else:
            stamp = lambda t: t.strftime(";TZID=Asia/Tokyo:%Y%m%dT%H%M%S")
        lines += ["BEGIN:VEVENT",
                  "SUMMARY:" + program["title"],
                  "DESCRIPTION:" + program["url"],
                  "DTSTART" + stamp(begin),
                  "DTEND" + stamp(end),
                  "END:VEVENT"]
    lines.append("END:VCALENDAR")
    return "\r\n".join(lines) + "\r\n"


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        with open(self.server.data_path, encoding="utf-8") as f:
            data = json.load(f)
        url = urlsplit(self.path)
        body = None
        match = re.search(r"/QST_(.+)_(\d{8})\.xml$", url.path)
        if match and match.group(1) in data.get("onair", {}):
            body, kind = onair_xml(data["onair"][match.group(1)], match.group(2)), "text/xml"
        match = re.search(r"/PROGRAM_(.+)\.js$", url.path)
        if match and match.group(1) in data.get("programs", {}):
            body, kind = programs_js(data["programs"][match.group(1)]), "text/javascript"
        if url.path.endswith("/tv.php"):
            query = parse_qs(url.query)
            code, day = query.get("station", [""])[0], query.get("sdate", [""])[0]
            if code in data.get("nikkan", {}):
                body, kind = nikkan_ical(data["nikkan"][code], day), "text/calendar"
        if body is None:
            self.send_error(404)
            return
        payload = body.encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", kind + "; charset=utf-8")
        self.send_header("Content-Length", str(len(payload)))
        self.end_headers()
        self.wfile.write(payload)


def main():
    server = ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler)
    server.data_path = sys.argv[2]
    server.serve_forever()


if __name__ == "__main__":
    main()

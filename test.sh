#!/bin/sh
# Builds the solution and runs every test under a virtual display (Windows Forms under Mono
# needs one), with the listing stub (stubs/feeds.py) as the HTTP proxy; ends with a line
# "N passed, N failed".
set -e
cd "$(dirname "$0")"
dotnet build DorteRa.slnx -nologo -v q
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
work=$(mktemp -d)
cp tests/DorteRa.Tests/feeds.json "$work/feeds.json"
port=$(python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
python3 stubs/feeds.py "$port" "$work/feeds.json" 2>"$work/feeds.log" &
stub=$!
trap 'kill $stub; rm -rf "$work"' EXIT
python3 -c 'import socket, sys, time
for _ in range(50):
    try: socket.create_connection(("127.0.0.1", int(sys.argv[1]))); break
    except OSError: time.sleep(0.1)' "$port"
export http_proxy="http://127.0.0.1:$port" FEEDS_DATA="$work/feeds.json" TZ=Asia/Tokyo LANG=C.UTF-8
status=0
xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    tests/DorteRa.Tests/bin/Debug/net48/DorteRa.Tests.dll -noappdomain -xml "$work/results.xml" || status=$?
python3 -c "import sys, xml.etree.ElementTree as t; a = t.parse(sys.argv[1]).getroot().find('assembly'); print('%d passed, %d failed' % (int(a.get('passed')), int(a.get('failed')) + int(a.get('errors'))))" "$work/results.xml"
exit $status

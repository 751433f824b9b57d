#!/bin/sh
# Builds the solution and runs every test under a virtual display (Windows Forms under Mono
# needs one); ends with a line "N passed, N failed".
set -e
cd "$(dirname "$0")"
dotnet build DorteRa.slnx -nologo -v q
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
results=$(mktemp)
status=0
xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    tests/DorteRa.Tests/bin/Debug/net48/DorteRa.Tests.dll -noappdomain -xml "$results" || status=$?
python3 -c "import sys, xml.etree.ElementTree as t; a = t.parse(sys.argv[1]).getroot().find('assembly'); print('%d passed, %d failed' % (int(a.get('passed')), int(a.get('failed')) + int(a.get('errors'))))" "$results"
rm -f "$results"
exit $status

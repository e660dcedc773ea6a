#!/usr/bin/env bash
# Installs what is missing (Mono, to run the tests), builds the program, its stand-ins in stubs/
# and the tests, then runs the tests and prints their totals as "N passed, N failed".
set -euo pipefail
cd "$(dirname "$0")"

if ! command -v mono >/dev/null; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete >/dev/null
fi

dotnet build tests/WpfMeltalorNew.Tests/WpfMeltalorNew.Tests.csproj -c Release -nologo -v q

runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
out=tests/WpfMeltalorNew.Tests/bin/Release/net48
set +e
mono "$runner" "$out/WpfMeltalorNew.Tests.dll" -noshadow -xml "$out/results.xml"
rc=$?
set -e
python3 - "$out/results.xml" <<'PY'
import sys, xml.etree.ElementTree as ET
a = ET.parse(sys.argv[1]).getroot().find('assembly')
print(f"{int(a.get('passed'))} passed, {int(a.get('failed')) + int(a.get('errors', 0))} failed, {int(a.get('skipped'))} skipped")
PY
exit $rc

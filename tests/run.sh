#!/usr/bin/env bash
# Compila il programma, il sostituto di ConfigAdmin e le prove, poi esegue le prove (xunit sotto Mono, finestra su Xvfb).
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build SetupDatabase.csproj -nologo -v q
dotnet build stubs/ConfigAdmin/ConfigAdmin.csproj -nologo -v q -o tests/bin/Debug/ConfigAdmin
dotnet build tests/SetupDatabase.Tests.csproj -nologo -v q
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
rm -rf tests/bin/Debug/net48/prove
status=0
MONO_IOMAP=all MONO_REGISTRY_PATH="$PWD/tests/bin/registro" xvfb-run -a -s "-screen 0 1280x1024x24" mono "$runner" tests/bin/Debug/net48/SetupDatabase.Tests.exe \
  -noshadow -parallel none -xml tests/bin/risultati.xml "$@" || status=$?
python3 - <<'PY'
import xml.etree.ElementTree as ET
a = ET.parse("tests/bin/risultati.xml").getroot().find("assembly")
print(f"{int(a.get('passed'))} passed, {int(a.get('failed')) + int(a.get('errors', 0))} failed, {a.get('skipped')} skipped")
PY
exit $status

#!/usr/bin/env bash
# Builds the solution and runs every test under Xvfb; prints "N passed, N failed".
set -eu
cd "$(dirname "$0")/.."
dotnet build NavigatorShell.slnx -nologo -v q
runner="$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')/xunit.runner.console/2.9.3/tools/net452/xunit.console.exe"
# Mono opens a pty as a serial port (DeviceTests) only with the device stand-in's preload library.
preload="$PWD/stubs/device/tiocm_preload.so"
[ -f "$preload" ] || gcc -shared -fPIC -o "$preload" stubs/device/tiocm_preload.c -ldl
rm -f tests/bin/results.xml
set +e
(cd tests/bin && LD_PRELOAD="$preload" MONO_IOMAP=all timeout 900 xvfb-run -a -s "-screen 0 1280x1024x24" mono "$runner" Tests.dll -parallel none -noshadow -xml results.xml "$@")
set -e
[ -f tests/bin/results.xml ] || { echo "0 passed, 0 failed"; exit 1; }
python3 - tests/bin/results.xml <<'PY'
import sys, xml.etree.ElementTree as ET
p = f = 0
for a in ET.parse(sys.argv[1]).getroot().iter("assembly"):
    p += int(a.get("passed", 0)); f += int(a.get("failed", 0)) + int(a.get("errors", 0))
print(f"{p} passed, {f} failed")
sys.exit(1 if f or p == 0 else 0)
PY

#!/usr/bin/env bash
# Device stand-in, not part of the program: builds the LD_PRELOAD library that lets Mono open a pty as a
# serial port (if missing), then plays the vehicle terminal on /dev/ttyUSB9 until stopped.
# Usage: device.sh [track ("lat lon" lines)] [messages ("<second> <type_part_total_body>" lines)]
# The program then needs the library: cd bin && LD_PRELOAD=../stubs/device/tiocm_preload.so mono NavigatorShell.exe
set -eu
here="$(cd "$(dirname "$0")" && pwd)"
[ -f "$here/tiocm_preload.so" ] || gcc -shared -fPIC -o "$here/tiocm_preload.so" "$here/tiocm_preload.c" -ldl
exec python3 "$here/feeder.py" /dev/ttyUSB9 "${1:-$here/track.txt}" "${2:-$here/messages.txt}"

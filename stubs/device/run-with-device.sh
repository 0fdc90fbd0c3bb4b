#!/usr/bin/env bash
# Device stand-in, not part of the program: starts the stand-in (device.sh, same arguments) and the program
# from bin/ with the preload library; the stand-in stops when the program exits.
set -eu
here="$(cd "$(dirname "$0")" && pwd)"
[ ! -L /dev/ttyUSB9 ] || rm /dev/ttyUSB9
bash "$here/device.sh" "$@" &
device=$!
trap 'kill $device 2>/dev/null' EXIT
while [ ! -e /dev/ttyUSB9 ]; do kill -0 $device; sleep 0.1; done
cd "$here/../../bin"
LD_PRELOAD="$here/tiocm_preload.so" mono NavigatorShell.exe

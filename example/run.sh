#!/usr/bin/env bash
# Builds the example and starts it against the virtual panel (stubs/panel) on a socat pty pair,
# with the ioctl stand-in preloaded. The panel's picture is written to example/bin/panel.png.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build example -nologo -v q
ports=$(mktemp -d)
socat pty,raw,echo=0,link="$ports/com" pty,raw,echo=0,link="$ports/panel" &
socat=$!
trap 'kill "$socat" 2>/dev/null || true; rm -rf "$ports"' EXIT
while [ ! -e "$ports/com" ] || [ ! -e "$ports/panel" ]; do sleep 0.1; done
mono stubs/panel/bin/Debug/net48/Panel.exe "$ports/panel" example/bin/panel.png &
panel=$!
LD_PRELOAD="$PWD/stubs/bin/libptyserial.so" mono example/bin/Debug/net48/Example.exe "$ports/com"
# socat stays when the example closes its end: give the panel a second for the last packet, then
# end socat, and the panel with it.
sleep 1
kill "$socat"
wait "$panel"

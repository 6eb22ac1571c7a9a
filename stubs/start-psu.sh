#!/usr/bin/env bash
# Starts the PSU stand-in (stubs/PsuStandIn, a device stand-in, not project code) behind socat.
# Usage: stubs/start-psu.sh PORT ADDRESS[,ADDRESS...] [IMAGE] [LOG]
#   PORT      a path: a pty is made there that the project opens as its serial port;
#             tcp:N:  the stand-in listens on 127.0.0.1:N, a fresh copy for each connection.
#   ADDRESS   slave address(es) in hex, e.g. C0 or C0,C1.
#   IMAGE     register image (default stubs/psu-registers.txt); LOG gets every frame received.
# Runs in the foreground until stopped.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
port=$1; addresses=$2; image=$(readlink -f "${3:-$here/psu-registers.txt}"); log=${4:-}
exe=$here/PsuStandIn/bin/Debug/net48/PsuStandIn.exe
[ -f "$exe" ] || dotnet build "$here/PsuStandIn/PsuStandIn.csproj" -v q >&2
cmd="mono $exe --image $image --address $addresses${log:+ --log $(readlink -f "$log")}"
cmd=${cmd//,/\\,}   # a comma separates socat options: escape it
case "$port" in
  tcp:*) exec socat TCP-LISTEN:${port#tcp:},bind=127.0.0.1,reuseaddr,fork EXEC:"$cmd" ;;
  *)     exec socat pty,raw,echo=0,link="$port" EXEC:"$cmd" ;;
esac

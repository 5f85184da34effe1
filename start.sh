#!/usr/bin/env bash
# Builds and starts PanoramaApp2 in the phone host (typed commands on standard input), with the server
# stand-in in the background as its HTTP proxy; the server's lines are shown prefixed with [server].
set -euo pipefail
cd "$(dirname "$0")"
dotnet build PanoramaApp2.slnx --nologo -v q -clp:ErrorsOnly >&2
log=$(mktemp)
dotnet stubs/Server/bin/Debug/net10.0/Server.dll 0 > "$log" &
server=$!
trap 'kill $server $tailer 2>/dev/null; rm -f "$log"' EXIT
tailer=
until grep -q '^listening on' "$log"; do sleep 0.2; done
export http_proxy=http://127.0.0.1:$(sed -n 's/^listening on //p' "$log")
tail -n +2 -f "$log" | sed -u 's/^/[server] /' &
tailer=$!
dotnet stubs/Phone/bin/Debug/net10.0/Phone.dll "$@"

#!/usr/bin/env bash
# Starts or stops Azurite's blob service (the npm devDependency in package.json), which stands in for
# Azure Blob Storage for the file storage library's Azure provider (connection string UseDevelopmentStorage=true).
# Usage: bash .ci/azurite.sh start|stop   (AZURITE_DIR: where its data, log and pid file go)
set -euo pipefail
cd "$(dirname "$0")/.."
dir="${AZURITE_DIR:-${TMPDIR:-/tmp}/peldania-azurite}"

case "${1:-}" in
  start)
    [ -x node_modules/.bin/azurite-blob ] || npm ci --no-audit --no-fund
    mkdir -p "$dir/data"
    node_modules/.bin/azurite-blob --silent --disableTelemetry --skipApiVersionCheck \
      --blobHost 127.0.0.1 --blobPort 10000 --location "$dir/data" > "$dir/azurite.log" 2>&1 &
    echo $! > "$dir/azurite.pid"
    for _ in $(seq 1 60); do
      if (exec 3<>/dev/tcp/127.0.0.1/10000) 2>/dev/null; then echo "Azurite blob service on 127.0.0.1:10000"; exit 0; fi
      kill -0 "$(cat "$dir/azurite.pid")" 2>/dev/null || break
      sleep 0.5
    done
    echo "Azurite did not start:" >&2; cat "$dir/azurite.log" >&2; exit 1
    ;;
  stop)
    if [ -f "$dir/azurite.pid" ]; then
      kill "$(cat "$dir/azurite.pid")" 2>/dev/null || true
      rm -f "$dir/azurite.pid"
    fi
    ;;
  *)
    echo "usage: $0 start|stop" >&2; exit 2
    ;;
esac

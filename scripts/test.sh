#!/usr/bin/env bash
# Builds and starts the site as start.sh does, runs the xunit tests under mono against it,
# stops what it started and exits with the tests' status.
set -e
cd "$(dirname "$0")/.."
mkdir -p .run
dotnet build tests/Calleria.Tests.csproj -nologo -v q
bash scripts/start.sh > .run/site.log 2>&1 &
site=$!
trap 'kill $site 2>/dev/null; wait $site 2>/dev/null' EXIT
for i in $(seq 120); do
    curl -s -o /dev/null -m 60 http://127.0.0.1:${PORT:-8090}/ObsaRen/ItemPicking/ItemPicking.aspx && break
    kill -0 $site 2>/dev/null || { cat .run/site.log; exit 1; }
    sleep 1
done
set +e
MONO_IOMAP=all mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Calleria.Tests.dll 2>&1 | tee .run/tests.log
status=${PIPESTATUS[0]}
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' .run/tests.log |
    awk '{ print "xunit: " $1 - $2 - $3 - $4 " passed, " $2 + $3 " failed, " $4 " skipped" }'
exit $status

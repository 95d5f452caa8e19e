#!/usr/bin/env bash
# Builds the site and starts it on 127.0.0.1: the stand-ins of stubs/, mono-fastcgi-server4 and nginx in front of it.
# Runs until stopped (Ctrl-C or a TERM signal); stopping it stops all it started.
set -e
cd "$(dirname "$0")/.."
ROOT=$PWD
PORT=${PORT:-8090}
FCGIPORT=${FCGIPORT:-9090}
RUN=$ROOT/.run
mkdir -p "$RUN" src/ProductDownload
dotnet build src/Calleria.Web.csproj -nologo -v q

pids=()
stop() { kill "${pids[@]}" 2>/dev/null; wait; }
trap stop EXIT
trap exit INT TERM

python3 stubs/sqlserver.py 14333 "$RUN/calleria.db" &
pids+=($!)
python3 stubs/crm.py 8089 &
pids+=($!)
http_proxy=http://127.0.0.1:8089 no_proxy=127.0.0.1,localhost MONO_IOMAP=all fastcgi-mono-server4 /applications=/:"$ROOT/src/" /socket=tcp:127.0.0.1:$FCGIPORT /logfile="$RUN/fastcgi.log" &
pids+=($!)
sed -e "s#__RUN__#$RUN#g" -e "s#__ROOT__#$ROOT/src#g" -e "s#__PORT__#$PORT#g" -e "s#__FCGIPORT__#$FCGIPORT#g" -e "s#__USER__#$(id -un)#g" scripts/nginx.conf > "$RUN/nginx.conf"
nginx -c "$RUN/nginx.conf" -p "$RUN" &
pids+=($!)
echo "Site: http://127.0.0.1:$PORT/"
wait

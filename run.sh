#!/usr/bin/env bash
# Builds and serves the site on 127.0.0.1:8080 with its PostgreSQL database.
#   ./run.sh start   start the database (schema and seed loaded anew), build, serve; Ctrl-C stops all
#   ./run.sh test    build, start what the tests need, run all tests, stop what it started
#   ./run.sh stop    stop what a start left running
set -u
ROOT="$(cd "$(dirname "$0")" && pwd)"
DATA="$ROOT/.data"
PGBIN="$(ls -d /usr/lib/postgresql/*/bin 2>/dev/null | sort -V | tail -1)"
# the database port is the one the site's connection string names (web/web.config)
DB_PORT="$(sed -n 's/.*Port=\([0-9]*\).*/\1/p' "$ROOT/web/web.config" | head -1)"
SITE_PORT="${SITE_PORT:-8080}"
FCGI_PORT="${FCGI_PORT:-9000}"
export MONO_IOMAP=all

pg() { runuser -u postgres -- "$@"; }

start_db() {
  mkdir -p "$DATA"
  if [ ! -f "$DATA/pg/PG_VERSION" ]; then
    mkdir -p "$DATA/pg" && chown postgres "$DATA/pg"
    pg "$PGBIN/initdb" -D "$DATA/pg" -U postgres --auth=trust >"$DATA/initdb.log" 2>&1 || { cat "$DATA/initdb.log"; return 1; }
  fi
  pg "$PGBIN/pg_ctl" -D "$DATA/pg" -l "$DATA/pg/server.log" -w \
     -o "-p $DB_PORT -k $DATA/pg -c listen_addresses=127.0.0.1" start >/dev/null || { cat "$DATA/pg/server.log"; return 1; }
  psql -h 127.0.0.1 -p "$DB_PORT" -U postgres -q -c "DROP DATABASE IF EXISTS surfaces WITH (FORCE)" -c "CREATE DATABASE surfaces" >/dev/null
  for f in "$ROOT"/db/schema*.sql "$ROOT"/db/seed*.sql; do
    psql -h 127.0.0.1 -p "$DB_PORT" -U postgres -d surfaces -q -v ON_ERROR_STOP=1 -f "$f" >/dev/null || return 1
  done
  # the grids' query tables, once every seed's field data is in
  psql -h 127.0.0.1 -p "$DB_PORT" -U postgres -d surfaces -q -c "SELECT surfaceQueryRebuild(recId) FROM pal_surface" >/dev/null
}

build() {
  (cd "$ROOT" && dotnet build Surfaces.slnx -nologo -v q -clp:ErrorsOnly "$@")
}

start_site() {
  mkdir -p "$DATA/nginx"
  cat > "$DATA/nginx.conf" <<CONF
daemon off;
pid $DATA/nginx/nginx.pid;
error_log $DATA/nginx/error.log;
events { worker_connections 256; }
http {
  include /etc/nginx/mime.types;
  access_log off;
  client_body_temp_path $DATA/nginx/body; fastcgi_temp_path $DATA/nginx/fcgi;
  proxy_temp_path $DATA/nginx/proxy; uwsgi_temp_path $DATA/nginx/uwsgi; scgi_temp_path $DATA/nginx/scgi;
  client_max_body_size 50m;
  fastcgi_read_timeout 600s;
  server {
    listen 127.0.0.1:$SITE_PORT;
    root $ROOT/web;
    # jQuery and Bootstrap from Debian's packages (libjs-jquery, libjs-bootstrap)
    location /javascript/ { alias /usr/share/javascript/; }
    location / {
      fastcgi_pass 127.0.0.1:$FCGI_PORT;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
CONF
  fastcgi-mono-server4 /applications=/:"$ROOT/web" /socket=tcp:127.0.0.1:$FCGI_PORT >"$DATA/fastcgi.log" 2>&1 &
  echo $! > "$DATA/fastcgi.pid"
  nginx -c "$DATA/nginx.conf" >"$DATA/nginx.log" 2>&1 &
  echo $! > "$DATA/nginx.pid"
  # the first request compiles the site's markup: wait for it
  for i in $(seq 1 120); do
    curl -s -o /dev/null -m 120 "http://127.0.0.1:$SITE_PORT/signin" && return 0
    sleep 1
  done
  echo "the site did not answer" >&2; return 1
}

stop_all() {
  for p in nginx fastcgi; do
    [ -f "$DATA/$p.pid" ] && kill "$(cat "$DATA/$p.pid")" 2>/dev/null; rm -f "$DATA/$p.pid"
  done
  pkill -f "fastcgi-mono-server4.*$ROOT/web" 2>/dev/null
  [ -f "$DATA/pg/postmaster.pid" ] && pg "$PGBIN/pg_ctl" -D "$DATA/pg" -m fast stop >/dev/null 2>&1
  true
}

case "${1:-start}" in
  start)
    stop_all
    trap 'stop_all; exit 0' INT TERM
    build || exit 1
    start_db || { stop_all; exit 1; }
    start_site || { stop_all; exit 1; }
    echo "Site: http://127.0.0.1:$SITE_PORT/signin   (Ctrl-C or ./run.sh stop ends it)"
    wait
    ;;
  test)
    stop_all
    trap 'stop_all' EXIT
    build || exit 1
    start_db || exit 1
    start_site || exit 1
    # the runner reads the site's own settings (its connection string) as its config file
    mkdir -p "$DATA/runner"
    cp "$(ls -d ~/.nuget/packages/xunit.runner.console/*/tools/net48 | sort -V | tail -1)"/* "$DATA/runner/"
    cp "$ROOT/web/web.config" "$DATA/runner/xunit.console.exe.config"
    SITE_URL="http://127.0.0.1:$SITE_PORT" mono "$DATA/runner/xunit.console.exe" "$ROOT/tests/bin/Tests.dll" -xml "$DATA/results.xml" -noshadow -appdomains denied "${@:2}"
    rc=$?
    python3 - "$DATA/results.xml" <<'PY'
import sys, xml.etree.ElementTree as ET
try:
    r = ET.parse(sys.argv[1]).getroot().find('assembly')
    print(f"{int(r.get('passed'))} passed, {int(r.get('failed')) + int(r.get('errors', 0))} failed")
except Exception as e:
    print("0 passed, 1 failed")
PY
    exit $rc
    ;;
  stop) stop_all ;;
  *) echo "usage: ./run.sh start|test|stop" >&2; exit 2 ;;
esac

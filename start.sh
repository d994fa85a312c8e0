#!/bin/bash
# Builds and serves the site at http://127.0.0.1:8080/ (mono-fastcgi-server4 behind nginx);
# "bash start.sh stop" ends what it started. WEB, PORT, FCGI_PORT and RUN may be set to serve
# another copy of web/ (test.sh does).
set -e
cd "$(dirname "$0")"
ROOT=$PWD
WEB=${WEB:-$ROOT/web}
PORT=${PORT:-8080}
FCGI_PORT=${FCGI_PORT:-9000}
RUN=${RUN:-$ROOT/.run}

if [ "$1" = stop ]; then
  if [ -f "$RUN/pids" ]; then
    pids=$(cat "$RUN/pids")
    kill $pids 2>/dev/null || true
    for i in $(seq 1 50); do kill -0 $pids 2>/dev/null || break; sleep 0.2; done
    kill -9 $pids 2>/dev/null || true
    rm -f "$RUN/pids"
  fi
  exit 0
fi

missing=""
for p in mono-runtime libmono-system-web4.0-cil libmono-sqlite4.0-cil mono-fastcgi-server4 nginx-light sqlite3; do
  dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"
done
if [ -n "$missing" ]; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing >/dev/null
fi

dotnet build "$ROOT/stubs/Stubs.csproj" -nologo -v q -clp:ErrorsOnly
if [ "$WEB" != "$ROOT/web" ]; then cp "$ROOT"/web/bin/*.dll "$WEB/bin/"; fi

DB="$WEB/App_Data/elderel.db"
if [ ! -f "$DB" ]; then
  sqlite3 "$DB" < "$WEB/App_Data/schema.sql"
  sqlite3 "$DB" < "$WEB/App_Data/seed.sql"
fi

mkdir -p "$RUN/tmp"
chmod 777 "$RUN/tmp"
cat > "$RUN/nginx.conf" <<CONF
worker_processes 1;
daemon off;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events { worker_connections 64; }
http {
  access_log off;
  client_max_body_size 20m;
  client_body_temp_path $RUN/tmp/body;
  fastcgi_temp_path $RUN/tmp/fastcgi;
  proxy_temp_path $RUN/tmp/proxy;
  uwsgi_temp_path $RUN/tmp/uwsgi;
  scgi_temp_path $RUN/tmp/scgi;
  server {
    listen 127.0.0.1:$PORT;
    root $WEB;
    location / {
      fastcgi_pass 127.0.0.1:$FCGI_PORT;
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
    }
  }
}
CONF

bash "$ROOT/start.sh" stop
nohup fastcgi-mono-server4 /applications=/:"$WEB" /socket=tcp:127.0.0.1:$FCGI_PORT > "$RUN/fastcgi.log" 2>&1 &
echo $! > "$RUN/pids"
nohup nginx -c "$RUN/nginx.conf" -p "$RUN" > "$RUN/nginx.log" 2>&1 &
echo $! >> "$RUN/pids"

for i in $(seq 1 120); do
  code=$(curl -s -o /dev/null -w '%{http_code}' "http://127.0.0.1:$PORT/SignIn.axd?UserID=0" || true)
  [ "$code" = 403 ] && { echo "serving http://127.0.0.1:$PORT/"; exit 0; }
  sleep 1
done
echo "the site did not start; see $RUN" >&2
exit 1

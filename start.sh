#!/usr/bin/env bash
# Starts GestioHospitalaria on http://127.0.0.1:${PORT:-8080}/ (fastcgi-mono-server4 behind nginx).
# "bash start.sh stop" stops it. Build first (see README).
set -eu
here=$(cd "$(dirname "$0")" && pwd)
web="$here/GestioHospitalaria"
run="$here/.run"
port=${PORT:-8080}
stop() {
  for f in "$run/nginx.pid" "$run/fastcgi.pid"; do
    [ -f "$f" ] || continue
    pid=$(cat "$f")
    kill "$pid" 2>/dev/null || true
    while kill -0 "$pid" 2>/dev/null; do sleep 0.2; done
    rm -f "$f"
  done
}
if [ "${1:-}" = stop ]; then stop; exit 0; fi
stop
mkdir -p "$run"
db="$web/App_Data/BD_GestioHospitalaria.db"
[ -f "$db" ] || sqlite3 "$db" < "$web/App_Data/BD_GestioHospitalaria.sql" > /dev/null
cat > "$run/nginx.conf" <<CONF
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events {}
http {
  access_log $run/nginx-access.log;
  client_body_temp_path $run;
  fastcgi_temp_path $run;
  server {
    listen 127.0.0.1:$port;
    root $web;
    location / {
      fastcgi_pass 127.0.0.1:9000;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
CONF
MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/:"$web" /socket=tcp:127.0.0.1:9000 > "$run/fastcgi.log" 2>&1 &
echo $! > "$run/fastcgi.pid"
nginx -c "$run/nginx.conf"
for _ in $(seq 1 60); do
  case $(curl -s -o /dev/null -w '%{http_code}' "http://127.0.0.1:$port/") in 000|502) sleep 1 ;; *) break ;; esac
done
echo "GestioHospitalaria: http://127.0.0.1:$port/"

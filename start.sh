#!/usr/bin/env bash
# Builds the solution and starts the site with everything it needs: MariaDB behind the SQL Server
# stand-in, the HTTP stand-ins, fastcgi-mono-server4 on 127.0.0.1:9000 and nginx on 127.0.0.1:8080.
# Safe to run again: the site's server is restarted so that it picks up a new build.
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$PWD
dotnet build Coonda.sln -nologo -v q
bash stubs/SqlServer/start.sh
bash stubs/HttpStandins/start.sh

[ -f /tmp/coonda-fastcgi.pid ] && kill "$(cat /tmp/coonda-fastcgi.pid)" 2>/dev/null && sleep 1
mkdir -p /tmp/coonda-eventlog
MONO_EVENTLOG_TYPE=local:/tmp/coonda-eventlog setsid nohup fastcgi-mono-server4 \
  /applications=/:$ROOT/site/ /socket=tcp:127.0.0.1:9000 </dev/null >/tmp/coonda-fastcgi.log 2>&1 &
echo $! > /tmp/coonda-fastcgi.pid

cat > /tmp/coonda-nginx.conf <<CONF
daemon on;
pid /tmp/coonda-nginx.pid;
error_log /tmp/coonda-nginx-error.log;
events {}
http {
  access_log off;
  client_body_temp_path /tmp/coonda-nginx-body;
  fastcgi_temp_path /tmp/coonda-nginx-fastcgi;
  server {
    listen 127.0.0.1:8080;
    root $ROOT/site;
    index index.aspx;
    location / {
      fastcgi_pass 127.0.0.1:9000;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
CONF
if [ -f /tmp/coonda-nginx.pid ] && kill -0 "$(cat /tmp/coonda-nginx.pid)" 2>/dev/null; then
  nginx -c /tmp/coonda-nginx.conf -s reload
else
  nginx -c /tmp/coonda-nginx.conf
fi
for i in $(seq 1 60); do
  curl -sf -o /dev/null -m 30 http://127.0.0.1:8080/index.aspx && break
  sleep 1
done
curl -sf -o /dev/null -m 30 http://127.0.0.1:8080/index.aspx || { echo "the site does not answer: see /tmp/coonda-fastcgi.log"; exit 1; }
echo "Coonda runs: open http://127.0.0.1:8080/index.aspx?www=mainpage"

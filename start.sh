#!/bin/bash
# Builds and starts the service with its database on 127.0.0.1:$PORT (8080 when unset).
set -e
cd "$(dirname "$0")"
PORT=${PORT:-8080} run=/tmp/difftool
dotnet build src -nologo -v q
pg_ctlcluster 15 main start &>/dev/null || true
sql() { su postgres -c "psql -qtAc \"$1\""; }
if [ -z "$(sql "SELECT 1 FROM pg_database WHERE datname='difftool'")" ]; then
  sql "CREATE ROLE difftool LOGIN PASSWORD 'difftool'" || true
  sql "CREATE DATABASE difftool OWNER difftool"
  PGPASSWORD=difftool psql -qh 127.0.0.1 -U difftool difftool -f src/schema.sql
fi
mkdir -p $run
pkill -f "$run/nginx.conf|tcp:127.0.0.1:9000" && sleep 1 || true
echo "events {} http { server { listen 127.0.0.1:$PORT; root $PWD/src; location / {
  include /etc/nginx/fastcgi_params; fastcgi_param PATH_INFO \"\";
  fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name; fastcgi_pass 127.0.0.1:9000; } } }" > $run/nginx.conf
nginx -c $run/nginx.conf -g "pid $run/nginx.pid; error_log $run/error.log;"
fastcgi-mono-server4 /applications=/:$PWD/src /socket=tcp:127.0.0.1:9000 &> $run/mono.log &
for i in {1..60}; do
  [ $(curl -so /dev/null -w %{http_code} "127.0.0.1:$PORT/api/Report/DiffSelection?jobGuid=x") = 400 ] && exit
  sleep 1
done
exit 1

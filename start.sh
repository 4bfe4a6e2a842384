#!/usr/bin/env bash
# Builds and starts DorreVan on 127.0.0.1: the SQL Server stand-in (stubs/SqlServer),
# fastcgi-mono-server4 with the web root src/DorreVan, and nginx in front of it.
# Settings: PORT (site, 8080), FASTCGI_PORT (9000), SQL_PORT (14330, as in web.config),
# RUN_DIR (logs, nginx files and the database, ./.run). Ctrl-C stops everything.
set -euo pipefail
root=$(cd "$(dirname "$0")" && pwd)
PORT=${PORT:-8080}
FASTCGI_PORT=${FASTCGI_PORT:-9000}
SQL_PORT=${SQL_PORT:-14330}
RUN_DIR=${RUN_DIR:-$root/.run}
webroot=$root/src/DorreVan
mkdir -p "$RUN_DIR/tmp"

dotnet build "$root/src/DorreVan.csproj" -nologo -v q
dotnet build "$root/stubs/SqlServer/SqlServer.csproj" -nologo -v q

trap 'kill $(jobs -p) 2>/dev/null; wait' EXIT
trap 'exit 0' INT TERM

dotnet "$root/stubs/SqlServer/bin/SqlServer.dll" "$SQL_PORT" "$RUN_DIR/DorreVan.sqlite" "$webroot/App_Data/schema.sql" > "$RUN_DIR/sqlserver.log" 2>&1 &
fastcgi-mono-server4 /applications=/:"$webroot"/ /socket=tcp:127.0.0.1:"$FASTCGI_PORT" > "$RUN_DIR/fastcgi.log" 2>&1 &

cat > "$RUN_DIR/nginx.conf" <<CONF
daemon off;
$( [ "$(id -u)" = 0 ] && echo "user root;" )
worker_processes 1;
pid $RUN_DIR/nginx.pid;
error_log $RUN_DIR/nginx-error.log;
events {}
http {
    access_log off;
    client_body_temp_path $RUN_DIR/tmp/body;
    fastcgi_temp_path $RUN_DIR/tmp/fastcgi;
    proxy_temp_path $RUN_DIR/tmp/proxy;
    uwsgi_temp_path $RUN_DIR/tmp/uwsgi;
    scgi_temp_path $RUN_DIR/tmp/scgi;
    server {
        listen 127.0.0.1:$PORT;
        root $webroot;
        index Login.aspx;
        location = / {
        }
        location / {
            fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
CONF
nginx -c "$RUN_DIR/nginx.conf" &

echo "DorreVan: http://127.0.0.1:$PORT/"
wait

#!/usr/bin/env bash
# Starts the BELDAVIKScript Centralized Services site at http://127.0.0.1:8088/ with its hosts:
# PostgreSQL on 127.0.0.1:5433 (the site's schema, loaded on the first start), slapd on
# 127.0.0.1:3890 (stubs/ldap), the mail stand-in on 127.0.0.1:2525 (stubs/smtp),
# fastcgi-mono-server4 on 127.0.0.1:9009 and nginx. What is already running is left as it is.
# Run state (databases, logs, the mail pickup folder) is kept in /tmp/beldavik-site. Build the
# site first (dotnet build BeldavikScript.sln).
#
#   start-site.sh [user]   gives the Unix account user FullControl of the site (default: you)
set -euo pipefail

here=$(cd "$(dirname "$0")" && pwd)
site=$here/site
ldap=$here/../stubs/ldap
run=/tmp/beldavik-site
admin=${1:-$(id -un)}
pgbin=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -n 1)

mkdir -p "$run/mail" "$run/tmp" "$run/ldap"
# One start at a time (tests start the site from several processes); the servers don't hold the lock.
[ -n "${BELDAVIK_SITE_LOCK:-}" ] || BELDAVIK_SITE_LOCK=1 exec flock -o "$run/start.lock" bash "$0" "$@"

# PostgreSQL refuses to run as root: root runs it as the postgres account.
as_pg() {
    if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi
}
psql_site() {
    "$pgbin/psql" -q -X -v ON_ERROR_STOP=1 -h 127.0.0.1 -p 5433 -U beldavik "$@"
}

if [ ! -f "$run/pgdata/PG_VERSION" ]; then
    mkdir -p "$run/pgdata"
    [ "$(id -u)" = 0 ] && chown postgres "$run/pgdata"
    as_pg "$pgbin/initdb" -D "$run/pgdata" -U beldavik --auth=trust >/dev/null
fi
if ! as_pg "$pgbin/pg_ctl" -D "$run/pgdata" status >/dev/null 2>&1; then
    as_pg "$pgbin/pg_ctl" -D "$run/pgdata" -l "$run/pgdata/postgres.log" -w \
        -o "-p 5433 -k $run/pgdata -c listen_addresses=127.0.0.1" start >/dev/null
fi
if [ -z "$(psql_site -d postgres -tAc "SELECT 1 FROM pg_database WHERE datname = 'beldavik'")" ]; then
    psql_site -d postgres -c "CREATE DATABASE beldavik"
    psql_site -d beldavik -f "$site/App_Data/beldavik-schema.sql"
fi
psql_site -d beldavik -v user="$admin" -o /dev/null <<'SQL'
SELECT beldavik."sp_BELDAVIK_SetPermissions"(:'user', 1);
SQL

if [ ! -f "$run/slapd.pid" ] || ! kill -0 "$(cat "$run/slapd.pid")" 2>/dev/null; then
    if [ ! -f "$run/ldap/data.mdb" ]; then
        (cd "$ldap" && slapadd -q -f slapd.conf -l directory.ldif)
    fi
    (cd "$ldap" && slapd -f slapd.conf -h ldap://127.0.0.1:3890/)
fi

if [ ! -f "$run/smtp.pid" ] || ! kill -0 "$(cat "$run/smtp.pid")" 2>/dev/null; then
    nohup python3 "$here/../stubs/smtp/smtp-pickup.py" "$run/mail" >"$run/smtp.log" 2>&1 &
    echo $! >"$run/smtp.pid"
fi

if [ ! -f "$run/fastcgi.pid" ] || ! kill -0 "$(cat "$run/fastcgi.pid")" 2>/dev/null; then
    HOME=$run TMPDIR=$run/tmp nohup fastcgi-mono-server4 --applications=/:"$site" \
        --socket=tcp:127.0.0.1:9009 >"$run/fastcgi.log" 2>&1 &
    echo $! >"$run/fastcgi.pid"
fi

cat >"$run/nginx.conf" <<NGINX
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events {}
http {
    access_log $run/nginx-access.log;
    client_body_temp_path $run/tmp;
    fastcgi_temp_path $run/tmp;
    proxy_temp_path $run/tmp;
    uwsgi_temp_path $run/tmp;
    scgi_temp_path $run/tmp;
    server {
        listen 127.0.0.1:8088;
        root $site;
        location ~* ^/(bin|obj|app_data)(/|\$) { return 404; }
        location / {
            fastcgi_index Default.aspx;
            fastcgi_pass 127.0.0.1:9009;
            include /etc/nginx/fastcgi.conf;
            fastcgi_param PATH_INFO "";
        }
    }
}
NGINX
if [ ! -f "$run/nginx.pid" ] || ! kill -0 "$(cat "$run/nginx.pid")" 2>/dev/null; then
    nginx -p "$run" -c "$run/nginx.conf"
fi

# The first answer takes a while: ASP.NET compiles the site.
for _ in $(seq 1 120); do
    code=$(curl -s -o /dev/null -w '%{http_code}' http://127.0.0.1:8088/Default.aspx || true)
    if [ "$code" = 401 ] || [ "$code" = 200 ]; then
        echo "BELDAVIKScript Centralized Services: http://127.0.0.1:8088/ ($admin has FullControl)"
        exit 0
    fi
    sleep 1
done
echo "The site did not answer; see $run/fastcgi.log and $run/nginx-error.log" >&2
exit 1

#!/usr/bin/env bash
# ./run.sh build | start | stop | test  (see README.md)
set -eo pipefail
cd "$(dirname "$0")"
ROOT=$(pwd)
RUN=$ROOT/.run
PACKAGES="mono-fastcgi-server4 mono-devel libmono-microsoft-web-infrastructure1.0-cil nginx-light mariadb-server wkhtmltopdf poppler-utils python3-aiosmtpd"

install() {
    for p in $PACKAGES; do dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"; done
    if [ -n "$missing" ]; then
        apt-get update -qq
        DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing >/dev/null
    fi
}

build() {
    install
    dotnet build src/IUMS.csproj -nologo -v q
}

wait_port() {
    for i in $(seq 1 120); do
        (exec 3<>/dev/tcp/127.0.0.1/$1) 2>/dev/null && return 0
        sleep 0.5
    done
    echo "port $1 did not open" >&2; return 1
}

start() {
    install
    mkdir -p "$RUN"
    if [ ! -d "$RUN/db/mysql" ]; then
        mariadb-install-db --user=root --datadir="$RUN/db" --auth-root-authentication-method=normal >/dev/null
    fi
    mariadbd --user=root --datadir="$RUN/db" --socket="$RUN/mysql.sock" --pid-file="$RUN/mariadb.pid" \
        --port=3316 --bind-address=127.0.0.1 --log-error="$RUN/mariadb.log" >/dev/null 2>&1 &
    wait_port 3316
    if ! mariadb -uroot --socket="$RUN/mysql.sock" -e "use iums" 2>/dev/null; then
        mariadb -uroot --socket="$RUN/mysql.sock" -e "CREATE DATABASE iums CHARACTER SET utf8mb4; CREATE USER IF NOT EXISTS 'iums'@'127.0.0.1' IDENTIFIED BY 'iums'; GRANT ALL ON iums.* TO 'iums'@'127.0.0.1';"
        mariadb -uroot --socket="$RUN/mysql.sock" iums < src/App_Data/schema.sql
    fi
    nohup /usr/bin/python3 -u -m aiosmtpd -n -l 127.0.0.1:2525 > "$RUN/mail.log" 2>&1 &
    echo $! > "$RUN/smtp.pid"
    nohup fastcgi-mono-server4 /applications=/:"$ROOT/src" /socket=tcp:127.0.0.1:9000 > "$RUN/mono.log" 2>&1 &
    echo $! > "$RUN/mono.pid"
    nginx -p "$ROOT/" -c "$ROOT/conf/nginx.conf"
    wait_port 9000
    wait_port 8080
    echo "IUMS is running at http://127.0.0.1:8080/ (log in as admin / admin123)"
}

stop() {
    [ -f "$RUN/nginx.pid" ] && nginx -p "$ROOT/" -c "$ROOT/conf/nginx.conf" -s stop 2>/dev/null || true
    for f in mono smtp mariadb; do
        [ -f "$RUN/$f.pid" ] && kill "$(cat "$RUN/$f.pid")" 2>/dev/null || true
        rm -f "$RUN/$f.pid"
    done
    sleep 1
}

case "$1" in
    build) build ;;
    start) build; start ;;
    stop) stop ;;
    test)
        build; stop; start; trap stop EXIT
        status=0
        dotnet test tests -nologo | tee "$RUN/test.log" || status=$?
        sed -n 's/.*Failed: *\([0-9]*\), Passed: *\([0-9]*\).*/\2 passed, \1 failed/p' "$RUN/test.log"
        exit $status ;;
    *) echo "usage: $0 build|start|stop|test"; exit 2 ;;
esac

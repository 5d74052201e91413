#!/usr/bin/env bash
# Installs what is missing, starts a private MariaDB on 127.0.0.1, builds everything and runs
# the tests under Mono. Usage: bash build.sh [test|example|db]
set -eu
cd "$(dirname "$0")"
ROOT=$PWD
# Outside the checkout, so the mysql user can reach it wherever the checkout lies.
DATA=/tmp/classlibrary-mariadb-$(echo "$ROOT" | md5sum | cut -c1-8)
SOCK=$DATA/mysqld.sock
PORT=3306
export MONO_IOMAP=all

need=""
command -v mono >/dev/null || need="$need mono-complete"
command -v mysqld >/dev/null || [ -x /usr/sbin/mysqld ] || need="$need mariadb-server"
if [ -n "$need" ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $need >/dev/null
fi

start_db() {
    if [ ! -d "$DATA/mysql" ]; then
        mkdir -p "$DATA"
        chown mysql:mysql "$DATA"
        mysql_install_db --user=mysql --datadir="$DATA" >/dev/null
    fi
    if ! mariadb-admin --socket="$SOCK" ping >/dev/null 2>&1; then
        STARTED=1
        /usr/sbin/mysqld --user=mysql --datadir="$DATA" --socket="$SOCK" --port=$PORT \
            --bind-address=127.0.0.1 --pid-file="$DATA/mysqld.pid" --log-error="$DATA/error.log" &
        for i in $(seq 60); do
            mariadb-admin --socket="$SOCK" ping >/dev/null 2>&1 && break
            sleep 1
        done
    fi
    mariadb --socket="$SOCK" -uroot <<SQL
CREATE USER IF NOT EXISTS 'feeapp'@'127.0.0.1' IDENTIFIED BY 'feeapp';
CREATE USER IF NOT EXISTS 'feeapp'@'localhost' IDENTIFIED BY 'feeapp';
GRANT ALL PRIVILEGES ON *.* TO 'feeapp'@'127.0.0.1';
GRANT ALL PRIVILEGES ON *.* TO 'feeapp'@'localhost';
FLUSH PRIVILEGES;
SQL
}

STARTED=0
# Stops the server only when this run started it.
stop_db() {
    [ "$STARTED" = 1 ] || return 0
    mariadb-admin --socket="$SOCK" -uroot shutdown >/dev/null 2>&1 || true
}

case "${1:-test}" in
    db)
        start_db
        ;;
    test)
        start_db
        trap stop_db EXIT
        dotnet build tests/ClassLibrary.Service.Tests.csproj -c Release -nologo -v q
        mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" tests/bin/Release/net48/ClassLibrary.Service.Tests.dll -parallel none
        ;;
    example)
        start_db
        trap stop_db EXIT
        # The example enters its data anew on every run.
        mariadb --socket="$SOCK" -uroot -e "DROP DATABASE IF EXISTS fee_license_example; DROP DATABASE IF EXISTS fee_school_example"
        dotnet build example/Example.csproj -c Release -nologo -v q
        mono example/bin/Release/net48/Example.exe
        ;;
esac

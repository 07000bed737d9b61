#!/usr/bin/env bash
# Installs Debian's mariadb-server when it is missing, starts it on localhost and creates the
# user the DataTransfer tests log in with: FTM_DB_USER / FTM_DB_PASSWORD, by default
# filetomysql / filetomysql. Run it as root.
set -euo pipefail
user="${FTM_DB_USER:-filetomysql}"
password="${FTM_DB_PASSWORD:-filetomysql}"

if [ ! -x /usr/sbin/mariadbd ]; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y mariadb-server
fi

if ! mariadb-admin ping --silent >/dev/null 2>&1; then
  service mariadb start
fi

mariadb <<SQL
CREATE USER IF NOT EXISTS '$user'@'localhost' IDENTIFIED BY '$password';
CREATE USER IF NOT EXISTS '$user'@'127.0.0.1' IDENTIFIED BY '$password';
GRANT ALL PRIVILEGES ON *.* TO '$user'@'localhost';
GRANT ALL PRIVILEGES ON *.* TO '$user'@'127.0.0.1';
SQL
echo "MariaDB is running on localhost; user $user can log in."

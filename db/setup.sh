#!/usr/bin/env bash
# Sets up the RSVP database: installs MariaDB from Debian's packages when it is missing, starts it when it
# is not running, creates database rsvp and user rsvp (password rsvp), and loads schema.sql and sample.sql
# afresh. Run as root.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)

if ! dpkg -s mariadb-server >/dev/null 2>&1; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y mariadb-server
fi
if ! mariadb-admin ping >/dev/null 2>&1; then
  service mariadb start
fi

mariadb <<'SQL'
CREATE DATABASE IF NOT EXISTS rsvp;
CREATE USER IF NOT EXISTS 'rsvp'@'localhost' IDENTIFIED BY 'rsvp';
GRANT ALL PRIVILEGES ON rsvp.* TO 'rsvp'@'localhost';
SQL
mariadb rsvp < "$here/schema.sql"
mariadb rsvp < "$here/sample.sql"

#!/bin/bash
# Starts MariaDB where it isn't running, then (re)creates the ralvora database and its user
# and loads db/schema.sql, db/procedures/*.sql and db/seed.sql.
set -e
cd "$(dirname "$0")"
if ! mysqladmin ping >/dev/null 2>&1; then
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld 2>/dev/null || true
  (service mariadb start || service mysql start) >/dev/null 2>&1 || (mysqld_safe >/dev/null 2>&1 &)
  for i in $(seq 1 60); do mysqladmin ping >/dev/null 2>&1 && break; sleep 1; done
fi
# --if-missing: keep an existing database (the start command), else load a fresh one (the tests)
if [ "$1" = "--if-missing" ] && mysql -uroot -e "USE ralvora" 2>/dev/null; then exit 0; fi
mysql -uroot <<SQL
DROP DATABASE IF EXISTS ralvora;
CREATE DATABASE ralvora CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'ralvora'@'localhost' IDENTIFIED BY 'ralvora';
CREATE USER IF NOT EXISTS 'ralvora'@'127.0.0.1' IDENTIFIED BY 'ralvora';
GRANT ALL PRIVILEGES ON ralvora.* TO 'ralvora'@'localhost';
GRANT ALL PRIVILEGES ON ralvora.* TO 'ralvora'@'127.0.0.1';
GRANT SELECT ON mysql.proc TO 'ralvora'@'localhost';
GRANT SELECT ON mysql.proc TO 'ralvora'@'127.0.0.1';
SQL
{ cat schema.sql; cat procedures/*.sql; cat seed.sql; } | mysql -uroot ralvora

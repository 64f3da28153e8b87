#!/usr/bin/env bash
# Creates the timecheck database and user on the local MariaDB and loads the schema and procedures.
set -e
cd "$(dirname "$0")"
mysql -e "DROP DATABASE IF EXISTS timecheck; CREATE DATABASE timecheck;
  CREATE USER IF NOT EXISTS 'timecheck'@'localhost' IDENTIFIED BY 'timecheck';
  GRANT ALL ON timecheck.* TO 'timecheck'@'localhost';"
mysql timecheck < schema.sql
mysql timecheck < procedures.sql

#!/usr/bin/env bash
# Installs, with Debian's apt-get, every package the project needs to build, run and test here
# (the .NET SDK that builds it is on the machine already).
packages="mono-complete mono-fastcgi-server4 nginx libgdiplus unixodbc odbc-postgresql postgresql
  dovecot-pop3d python3-aiosmtpd python3-pyftpdlib ca-certificates-mono openssl curl file"
dpkg -s $packages >/dev/null 2>&1 && exit 0
apt-get update -q && DEBIAN_FRONTEND=noninteractive apt-get install -y -q --no-install-recommends $packages

#!/usr/bin/env bash
# Starts all that the programs need here, each only when its port is not open yet:
# the host names of the code pointed at 127.0.0.1, PostgreSQL with deptdb, the SQL front,
# SMTP (mail kept in /var/tmp/backend/sent), POP3, FTP, the sign-on stand-in, and the web host
# (nginx + fastcgi-mono-server4): 003_MobileGrid on 127.0.0.1:8080, the sign-on example on :8081.
set -e
repo=$(cd "$(dirname "$0")/.." && pwd)
stubs=$repo/stubs
run=/var/tmp/backend
mkdir -p $run
up() { (exec 3<>/dev/tcp/127.0.0.1/$1) 2>/dev/null; }
start() { port=$1; shift; up $port || { setsid "$@" >> $run/$port.log 2>&1 < /dev/null & }; }

grep -q login.landenor.edu /etc/hosts ||
  echo "127.0.0.1 mail.university.example mail.campus.example ftp.campus.example login.landenor.edu" >> /etc/hosts

up 5432 || pg_ctlcluster $(ls /etc/postgresql | tail -1) main start
su postgres -c "psql -lqt" | grep -qw deptdb ||
  { su postgres -c "createdb deptdb"; su postgres -c "psql -q -d deptdb" < $repo/003_MobileGrid/db/schema.sql; }
start 1433 /usr/bin/python3 $stubs/sqlfront.py 1433 5432

start 25 /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:25 -c aiosmtpd.handlers.Mailbox $run/sent
mkdir -p $run/pop3/Maildir/new $run/pop3/Maildir/cur $run/pop3/Maildir/tmp
chown -R nobody:nogroup $run/pop3
up 110 || dovecot -c $stubs/dovecot.conf
start 21 /usr/bin/python3 $stubs/ftpd.py $run

if [ ! -f $run/cert.pem ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN=login.landenor.edu \
    -addext subjectAltName=DNS:login.landenor.edu -keyout $run/key.pem -out $run/cert.pem 2>/dev/null
  cert-sync --user $run/cert.pem > /dev/null
fi
start 443 /usr/bin/python3 $stubs/signon.py $run/cert.pem $run/key.pem

export ODBCINI=$stubs/odbc.ini
for site in "8080 $repo/003_MobileGrid/src/MobileGrid 9000" "8081 $repo/002_cuTokenAuthLib/example 9001"; do
  set -- $site
  start $3 fastcgi-mono-server4 /applications=/:$2 /socket=tcp:127.0.0.1:$3
  echo "server { listen 127.0.0.1:$1; root $2; location / { fastcgi_pass 127.0.0.1:$3;
    include /etc/nginx/fastcgi_params; fastcgi_param PATH_INFO \"\";
    fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name; } }"
done > $run/sites.conf
echo "pid $run/nginx.pid; error_log $run/nginx.log; events {} http { access_log off; include $run/sites.conf; }" > $run/nginx.conf
up 8080 || nginx -c $run/nginx.conf

for port in 1433 25 110 21 443 9000 9001 8080 8081; do
  for i in $(seq 60); do up $port && continue 2; sleep 1; done
  echo "nothing answers on port $port; see $run/$port.log" >&2; exit 1
done

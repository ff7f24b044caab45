#!/usr/bin/env bash
# The README's test command: installs, builds, starts what the programs need (stubs/start.sh), then
# tries each job the way its user would: curl against the web host, the uploader run under mono.
set -u
repo=$(cd "$(dirname "$0")/.." && pwd)
cd "$repo"
bash install.sh && dotnet build Backend.slnx -nologo -v q && bash stubs/start.sh || exit 1
run=/var/tmp/backend
passed=0 failed=0
check() { # name expected actual
  if [ "$2" == "$3" ]; then passed=$((passed + 1)); echo "ok   $1"
  else failed=$((failed + 1)); echo "FAIL $1: expected [$2], got [$3]"; fi
}
sql() { su postgres -c "psql -qAt -d deptdb" <<< "set search_path = zenladex; $1"; }
page() { curl -s "http://127.0.0.1:8080/$1"; }
signon() { curl -s -o /dev/null -w '%{http_code} %{redirect_url}' -D $run/headers -c $run/cookies -b $run/cookies -b "$1" http://127.0.0.1:8081/Default.aspx; }
sent() { # the one mail sent since the last call: recipients, sender, subject, body
  set -- $run/sent/new/*
  [ $# == 1 ] && grep -h -e '^X-RcptTo:' -e '^X-MailFrom:' -e '^Subject:' "$1" | sort && tail -1 "$1" || echo "$# mails"
  rm -f $run/sent/new/*
}

sql "truncate MessageGridInfo, MessageGridDefs, MessageGridUsers, MessageGridPermissions, MessageGridData;
  insert into MessageGridInfo values ('g1', 'WEEK'), ('g2', 'MONTH');
  insert into MessageGridDefs values ('c1', 'g1', 'col', 'DAY1'), ('c2', 'g1', 'col', 'DAY2'), ('c3', 'g2', 'col', 'JAN'),
    ('r1', 'g1', 'row', 'alice'), ('r2', 'g1', 'row', 'bob'), ('r3', 'g2', 'row', 'alice');
  insert into MessageGridUsers values ('alice', '5551234567', 'renvidor.example'), ('bob', '5559876543', 'other.example');
  insert into MessageGridPermissions values ('alice', 'g1'), ('bob', 'g1'), ('alice', 'g2');
  insert into MessageGridData (LinkText, PictureLink, BodyText, AltText, GridName, RowName, ColName) values
    ('link1', 'pic1', 'hello', 'alt1', 'g1', 'r1', 'c1'), ('link2', 'pic2', 'again', 'alt2', 'g1', 'r1', 'c1'),
    ('link3', 'pic3', 'hi', 'alt3', 'g1', 'r2', 'c1'), ('link4', 'pic4', 'later', 'alt4', 'g1', 'r1', 'c2');"
rm -f $run/sent/new/* $run/cookies

# Web application
check "getGrids: only the grids the user has permission on" "WEEK|" "$(page 'MessageGridMail.aspx?menu=getGrids&username=bob')"
check "getGridColUsr" "alice,bob;DAY1,DAY2" "$(page 'GridMessages.aspx?menu=getGridColUsr&gridname=WEEK')"
check "getMessages: the user's cell only" "hello|again" "$(page 'GridMessages.aspx?menu=getMessages&username=alice&gridname=WEEK&colname=DAY1')"
check "getMessages: concurrent sessions each get an answer" "40 200" "$(seq 40 | xargs -P 8 -I{} curl -s -o /dev/null -w '%{http_code}\n' \
  'http://127.0.0.1:8080/GridMessages.aspx?menu=getMessages&username=alice&gridname=WEEK&colname=DAY1' | sort | uniq -c | sed 's/^ *//')"
check "getGridRowCol: only permitted grids" "WEEK-DAY1,DAY2" "$(page 'MessageGridGetImages.aspx?menu=getGridRowCol&username=bob')"
check "getMyImgDet" "link1,pic1,hello,alt1;link2,pic2,again,alt2" "$(page 'MessageGridGetImages.aspx?menu=getMyImgDet&username=alice&gridname=WEEK&colname=DAY1')"
check "getAllImgDet: the whole column" "alt1,pic1,hello;alt2,pic2,again;alt3,pic3,hi" "$(page 'MessageGridGetImages.aspx?menu=getAllImgDet&username=alice&gridname=WEEK&colname=DAY1')"
check "no menu" "No input specified" "$(page MessageGridMail.aspx)"
check "login: students account" "Success" "$(page 'MessageGridLogin.aspx?username=alice&password=alicepass')"
check "login: employee fallback" "Success" "$(page 'MessageGridLogin.aspx?username=bob&password=bobpass')"
check "login: wrong password" "Invalid Credentials: Please try again." "$(page 'MessageGridLogin.aspx?username=alice&password=wrong')"
check "mailGrid answer" "Mail has been sent" "$(page 'MessageGridMail.aspx?menu=mailGrid&username=carol&gridname=WEEK&subject=Meeting&body=At%20noon')"
check "mailGrid: only renvidor/zenladex addresses" "Subject: Meeting
X-MailFrom: carol@campus.example
X-RcptTo: 5551234567@renvidor.example
At noon" "$(sent)"
page 'MessageGridMail.aspx?menu=generalMail&username=carol&to=a@renvidor.example;b@other.example&subject=Hello&body=Hi' > /dev/null
check "generalMail: only renvidor/zenladex addresses" "Subject: Hello
X-MailFrom: carol@campus.example
X-RcptTo: a@renvidor.example
Hi" "$(sent)"

# Sign-on library example
check "sign-on: no token redirects to LoginURL" "302 https://login.landenor.edu/login" "$(signon '')"
check "sign-on: AUTHURL and AUTHREASON cookies" "Set-Cookie: AUTHURL=http://127.0.0.1:8081/Default.aspx; domain=.landenor.edu; path=/
Set-Cookie: AUTHREASON=Please Login...; domain=.landenor.edu; path=/" "$(grep -o 'Set-Cookie: AUTH.*/' $run/headers)"
user() { curl -s -c $run/cookies -b $run/cookies -b "$1" http://127.0.0.1:8081/Default.aspx | tr -d '\n'; }
check "sign-on: a known token shows its user" "alice" "$(user CUTOKENTNG=demo-token-alice)"
check "sign-on: the session user stands without a new check" "alice" "$(user CUTOKENTNG=unknown)"
rm -f $run/cookies
check "sign-on: an unknown token redirects with the service's message" "302 https://login.landenor.edu/login" "$(signon CUTOKENTNG=unknown)"
check "sign-on: AUTHREASON holds the service's message" "Set-Cookie: AUTHREASON=Invalid or expired token; domain=.landenor.edu; path=/" "$(grep -o 'Set-Cookie: AUTHREASON.*/' $run/headers)"

# Mail uploader: a permitted sender's picture, a sender without permission on the grid, then mails it passes over:
# a sender that is no mobile number, a subject without column and alt text, an unknown number, an unknown grid
rm -rf $run/pop3/Maildir/new/* $run/pop3/Maildir/cur/* $run/upload && mkdir $run/upload
/usr/bin/python3 - $run/pop3/Maildir/new <<'PY'
import base64, email.message, sys
gif = base64.b64decode('R0lGODlhAQABAIAAAP///wAAACH5BAEAAAAALAAAAAABAAEAAAICRAEAOw==')
for n, sender, subject in (1, '5551234567@renvidor.example', 'week,day1,a picture'), (2, '5559876543@other.example', 'month,jan,x'), \
    (3, 'carol@campus.example', 'week,day1,x'), (4, '5551234567@renvidor.example', 'week'), \
    (5, '5550000000@renvidor.example', 'week,day1,x'), (6, '5551234567@renvidor.example', 'year,day1,x'):
    m = email.message.EmailMessage()
    m['From'], m['To'], m['Subject'] = sender, 'mailuser@university.example', subject
    m.set_content('Look at this\n----------\nSent from my phone')
    m.add_attachment(gif, maintype='image', subtype='gif', filename='pic.gif')
    m.add_attachment('notes', filename='notes.txt')
    open('%s/%d.mail' % (sys.argv[1], n), 'wb').write(bytes(m))
PY
chown nobody:nogroup $run/pop3/Maildir/new/*
output=$(cd $run/upload && ODBCINI=$repo/stubs/odbc.ini mono $repo/001_mailupload/bin/Debug/net48/mailupload.exe 2>&1)
check "uploader: count and connection" "6 Successfuly connected." "$(sed -n '1p;$p' <<< "$output" | tr -d '\n')"
check "uploader: picture and 105x105 JPEG thumbnail, no text file" 'c:\mailupload\\DeskImage\1.pic.gif: GIF image data
c:\mailupload\\WapImage\1.pic.gif: JPEG image data 105x105' "$(cd $run/upload && file -N * | sed -E 's/(data).*( [0-9]+x[0-9]+).*/\1\2/; s/(GIF image data).*/\1/')"
check "uploader: the row, body cut at the footer" 'a picture|c:\mailupload\\WapImage\1.pic.gif|alice|g1|r1|c1|Look at this' \
  "$(sql "select AltText, PictureLink, PosterUID, GridName, RowName, ColName, BodyText from MessageGridData where PostDate is not null")"
check "uploader: permission error mail" "Subject: Permission Error
X-MailFrom: mailuser@university.example
X-RcptTo: bob@university.example
You are not registered to grid - MONTH" "$(sent)"

echo "$passed passed, $failed failed"
[ $failed == 0 ]

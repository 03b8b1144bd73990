#!/bin/bash
# Starts the HTTP stand-ins (SPARQL endpoint over db/factic/joboffers.ttl, geocoder over
# db/geocoder/gazetteer.txt, SOAP HelloWorld) on 127.0.0.1:8890 unless something answers there
# already, and waits until they answer. Log: /tmp/coonda-http.log
set -e
here="$(cd "$(dirname "$0")" && pwd)"
root="$(cd "$here/../.." && pwd)"
port=8890

answers() {
    timeout 2 bash -c "exec 3<>/dev/tcp/127.0.0.1/$port && printf 'GET / HTTP/1.0\r\n\r\n' >&3 && head -c 15 <&3 | grep -q ' 200'" 2>/dev/null
}

if answers; then
    echo "HTTP stand-ins already answer on 127.0.0.1:$port"
    exit 0
fi

dotnet build "$here/HttpStandins.csproj" -c Release -v q -nologo >>/tmp/coonda-http.log 2>&1 \
    || { tail -20 /tmp/coonda-http.log >&2; exit 1; }
setsid nohup dotnet "$here/bin/Release/net10.0/HttpStandins.dll" \
    "$root/db/factic/joboffers.ttl" "$root/db/geocoder/gazetteer.txt" "$port" \
    >>/tmp/coonda-http.log 2>&1 < /dev/null &

for i in $(seq 1 60); do
    if answers; then
        echo "HTTP stand-ins answer on 127.0.0.1:$port"
        exit 0
    fi
    sleep 0.5
done
echo "HTTP stand-ins did not start; see /tmp/coonda-http.log" >&2
exit 1

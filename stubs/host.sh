#!/usr/bin/env bash
# Points dpu08d18e88xq.cloudfront.net at this machine and serves stubs/Server there, then runs the tests
# (`host.sh test`) or the app on stubs/Device (`host.sh start [--link URL]`, --link going to the server),
# trusting the server's self-signed certificate, and stops the server by its pid when they end.
set -e
cd "$(dirname "$0")/.."
mode=$1
shift
name=dpu08d18e88xq.cloudfront.net
command -v openssl curl > /dev/null || (apt-get update && apt-get install -y openssl curl)
grep -q " $name\$" /etc/hosts || echo "127.0.0.1 $name" >> /etc/hosts
[ -f stubs/cert.pem ] || openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=$name" \
    -addext "subjectAltName=DNS:$name" -keyout stubs/key.pem -out stubs/cert.pem 2> /dev/null
cat /etc/ssl/certs/ca-certificates.crt stubs/cert.pem > stubs/trust.pem
dotnet build FlipFlix.slnx --disable-build-servers -v q -nologo > stubs/build.log || { cat stubs/build.log; exit 1; }
(cd stubs/Server && exec dotnet bin/Debug/net10.0/Server.dll --urls https://127.0.0.1:443 \
    --Kestrel:Certificates:Default:Path=../cert.pem --Kestrel:Certificates:Default:KeyPath=../key.pem "$@") > stubs/server.log 2>&1 &
server=$!
trap 'kill $server; wait $server 2> /dev/null' EXIT
until curl -s --cacert stubs/cert.pem https://$name/videos.html > /dev/null; do
    kill -0 $server || { cat stubs/server.log; exit 1; }
    sleep 0.3
done
export SSL_CERT_FILE=$PWD/stubs/trust.pem SERVER_LOG=$PWD/stubs/server.log
if [ "$mode" = test ]; then
    dotnet test FlipFlix.slnx --no-build
else
    dotnet stubs/Device/bin/Debug/net10.0/Device.dll
fi

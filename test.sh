#!/usr/bin/env bash
# Builds, starts the stand-in service on localhost:8089 with a fresh database, runs the tests
# and stops the stand-in whatever their result.
set -e
cd "$(dirname "$0")"
dotnet build stubs/AdoxcService
dotnet build tests/Test.AdoxcWCF.Tests
tmp=$(mktemp -d)
dotnet stubs/AdoxcService/bin/Debug/net10.0/AdoxcService.dll http://localhost:8089/JaldeFenAdox/AdoxcService.svc/ "$tmp/adoxc.db" &
pid=$!
trap 'kill $pid; rm -rf "$tmp"' EXIT
for i in $(seq 30); do
    (echo > /dev/tcp/localhost/8089) 2>/dev/null && break
    sleep 1
done
dotnet test tests/Test.AdoxcWCF.Tests --no-build

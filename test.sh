#!/usr/bin/env bash
# Installs what the build and the tests need (Debian packages; NuGet packages come with the
# build), builds everything and runs the tests under Xvfb beside the stand-in services
# (stubs/standins.sh). Prints "N passed, N failed" last.
set -euo pipefail
cd "$(dirname "$0")"
packages="mono-complete xvfb xauth openvpn ca-certificates-mono tinyproxy iproute2 openssl python3"
missing=$(for p in $packages; do dpkg -s "$p" >/dev/null 2>&1 || echo "$p"; done)
if [ -n "$missing" ]; then
	apt-get update -q
	DEBIAN_FRONTEND=noninteractive apt-get install -y -q $missing
fi
dotnet build tests/ConnectionChecker.Tests -nologo -v q
log=$(mktemp)
status=0
stubs/standins.sh xvfb-run -a dotnet test tests/ConnectionChecker.Tests --no-build -nologo 2>&1 | tee "$log" || status=$?
passed=$(grep -oP 'Passed:\s+\K\d+' "$log" | tail -1)
failed=$(grep -oP 'Failed:\s+\K\d+' "$log" | tail -1)
echo "${passed:-0} passed, ${failed:-0} failed"
exit $status

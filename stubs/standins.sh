#!/usr/bin/env bash
# Runs a command beside the stand-ins of the services that the Connection Checker reaches, in a
# network namespace of its own (loopback only) whose hosts file maps the service names to
# 127.0.0.1: services.py (web and XML-RPC), two openvpn servers (UDP and TCP 1194) and tinyproxy
# (3128). Mono trusts the stand-in public CA through a user store of this run's own
# (XDG_CONFIG_HOME). Everything is stopped and removed when the command ends.
# Usage (as root): stubs/standins.sh COMMAND [ARGS...]
set -euo pipefail
stubs=$(cd "$(dirname "$0")" && pwd)
ns=misalio-cc-$$
run=$(mktemp -d)

cleanup() {
	# Everything still running in the namespace: the stand-ins and what the command left.
	ip netns pids "$ns" 2>/dev/null | xargs -r kill 2>/dev/null || true
	for _ in $(seq 50); do
		[ -z "$(ip netns pids "$ns" 2>/dev/null)" ] && break
		sleep 0.1
	done
	wait 2>/dev/null || true
	ip netns del "$ns" 2>/dev/null || true
	rm -rf "/etc/netns/$ns" "$run"
}
trap cleanup EXIT

ip netns add "$ns"
ip netns exec "$ns" ip link set lo up
mkdir -p "/etc/netns/$ns"
{
	echo "127.0.0.1 localhost"
	echo "127.0.0.1 www.gstatic.com ipinfo.io ipv4.icanhazip.com"
	echo "127.0.0.1 device.api.service.example as.pro.service.example client.api.service.example"
	echo "127.0.0.1 client.api.misalio.com"
	# The VPN servers that are up; the others do not resolve.
	python3 -c 'import json,sys; [print("127.0.0.1 device.vpn%d.vpnservice.example" % s["id"]) for s in json.load(open(sys.argv[1]))["servers"] if s.get("up", True)]' "$stubs/api-data.json"
} > "/etc/netns/$ns/hosts"
echo "nameserver 127.0.0.1" > "/etc/netns/$ns/resolv.conf"

export XDG_CONFIG_HOME=$run/config
cert-sync --quiet --user "$stubs/certs/public-ca.crt"

in_ns() { ip netns exec "$ns" "$@"; }
in_ns python3 "$stubs/services.py" > "$run/services.log" 2>&1 &
in_ns openvpn --cd "$stubs/certs" --config "$stubs/openvpn-server.conf" --proto udp --dev tun-udp \
	--server 198.18.0.0 255.255.255.0 > "$run/openvpn-udp.log" 2>&1 &
in_ns openvpn --cd "$stubs/certs" --config "$stubs/openvpn-server.conf" --proto tcp-server --dev tun-tcp \
	--server 198.18.1.0 255.255.255.0 > "$run/openvpn-tcp.log" 2>&1 &
in_ns tinyproxy -d -c "$stubs/tinyproxy.conf" > "$run/tinyproxy.log" 2>&1 &

for port in 80 443 1194 3128; do
	for _ in $(seq 50); do
		in_ns bash -c "echo > /dev/tcp/127.0.0.1/$port" 2>/dev/null && break
		sleep 0.2
	done
done

status=0
in_ns env XDG_CONFIG_HOME="$XDG_CONFIG_HOME" "$@" || status=$?
if [ "$status" != 0 ]; then tail -n 20 "$run"/*.log; fi
exit $status

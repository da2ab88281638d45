#!/usr/bin/env python3
"""Stand-in for the public and MisaLio web services that the Connection Checker reaches.

Serves HTTP on 127.0.0.1:80 and HTTPS on 127.0.0.1:443, the certificate chosen by SNI (stubs/certs):
- www.gstatic.com/generate_204: 204 No Content;
- ipv4.icanhazip.com and ipinfo.io/json, and /whatismyip on device.api.service.example,
  as.pro.service.example (which also accepts TLS 1.0) and client.api.service.example: the caller's
  address;
- client.api.misalio.com/xmlrpc: the MisaLio XML-RPC methods that the checker calls, answered from
  a data file (stubs/api-data.json by default), with fault 1050 for a bad login.
Usage: services.py [DATA_FILE]
"""
import ipaddress
import json
import os
import secrets
import ssl
import sys
import threading
import xmlrpc.client
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from xmlrpc.server import SimpleXMLRPCDispatcher

HERE = os.path.dirname(os.path.abspath(__file__))
DATA = json.load(open(sys.argv[1] if len(sys.argv) > 1 else os.path.join(HERE, 'api-data.json')))
SESSIONS = {}
WHATISMYIP = {'device.api.service.example', 'as.pro.service.example', 'client.api.service.example'}


def server_info(server_id):
    server = next(s for s in DATA['servers'] if s['id'] == server_id)
    return {k: v for k, v in server.items() if k != 'up'}


def location_struct(location):
    struct = {k: location[k] for k in ('id', 'name', 'latitude', 'longitude')}
    struct['defaultVPNServer'] = server_info(location['defaultVPNServer'])
    if 'otherServers' in location:
        struct['otherServers'] = [server_info(i) for i in location['otherServers']]
    return struct


def make_dispatcher(caller):
    """The API as one caller sees it: getMyLocation depends on the caller's address."""
    dispatcher = SimpleXMLRPCDispatcher(allow_none=False, encoding='utf-8')

    def session_start(username, password, account_name, client_info):
        account = DATA['accounts'].get(account_name)
        if account is None or account['user'] != username or account['password'] != password:
            raise xmlrpc.client.Fault(1050, 'Invalid login')
        token = secrets.token_hex(16)
        SESSIONS[token] = account
        return token

    def session_stop(token):
        SESSIONS.pop(token, None)
        return True

    def account_servers(token):
        if token not in SESSIONS:
            raise xmlrpc.client.Fault(1051, 'Invalid session')
        ids = SESSIONS[token]['servers']
        return {'defaultServer': server_info(ids[0]), 'otherServers': [server_info(i) for i in ids[1:]]}

    def my_location():
        address = ipaddress.ip_address(caller)
        return location_struct(next(l for l in DATA['locations']
                                    if any(address in ipaddress.ip_network(n) for n in l['clients'])))

    for name, function in {
        'Session.start': session_start,
        'Session.stop': session_stop,
        'Servers.getVpnServerList': lambda: [s['id'] for s in DATA['servers']],
        'Servers.getVpnServerListInAccount': account_servers,
        'Servers.getLocations': lambda all_servers: [location_struct(l) for l in DATA['locations']],
        'Servers.getMyLocation': my_location,
        'Servers.getConnectionCheckerVersion': lambda: DATA['versions'],
    }.items():
        dispatcher.register_function(function, name)
    return dispatcher


class Handler(BaseHTTPRequestHandler):
    protocol_version = 'HTTP/1.1'

    def answer(self, status, body=b'', content_type='text/plain'):
        self.send_response(status)
        self.send_header('Content-Type', content_type)
        self.send_header('Content-Length', str(len(body)))
        # A new connection for every request, so that every request checks the certificate.
        self.send_header('Connection', 'close')
        self.close_connection = True
        self.end_headers()
        self.wfile.write(body)

    def do_GET(self):
        host = (self.headers.get('Host') or '').split(':')[0]
        caller = self.client_address[0]
        if host == 'www.gstatic.com' and self.path == '/generate_204':
            self.answer(204)
        elif host == 'ipv4.icanhazip.com' or (host in WHATISMYIP and self.path == '/whatismyip'):
            self.answer(200, (caller + '\n').encode())
        elif host == 'ipinfo.io' and self.path == '/json':
            self.answer(200, json.dumps({'ip': caller}).encode(), 'application/json')
        else:
            self.answer(404)

    def do_POST(self):
        host = (self.headers.get('Host') or '').split(':')[0]
        if host != 'client.api.misalio.com' or self.path != '/xmlrpc':
            self.answer(404)
            return
        request = self.rfile.read(int(self.headers['Content-Length']))
        self.answer(200, make_dispatcher(self.client_address[0])._marshaled_dispatch(request), 'text/xml')


def tls_context(name):
    context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    # as.pro.service.example is reached over TLS 1.0.
    context.minimum_version = ssl.TLSVersion.TLSv1
    context.set_ciphers('DEFAULT:@SECLEVEL=0')
    context.load_cert_chain(os.path.join(HERE, 'certs', name + '.crt'), os.path.join(HERE, 'certs', name + '.key'))
    return context


def main():
    device = tls_context('device')
    public = tls_context('public')

    def choose(ssl_socket, server_name, _):
        if server_name == 'device.api.service.example':
            ssl_socket.context = device

    public.sni_callback = choose
    http = ThreadingHTTPServer(('127.0.0.1', 80), Handler)
    https = ThreadingHTTPServer(('127.0.0.1', 443), Handler)
    https.socket = public.wrap_socket(https.socket, server_side=True, do_handshake_on_connect=False)
    threading.Thread(target=http.serve_forever, daemon=True).start()
    https.serve_forever()


if __name__ == '__main__':
    main()

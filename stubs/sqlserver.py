#!/usr/bin/env python3
"""Stand-in for Microsoft SQL Server, which can't be had on these machines.

A TDS 7.4 server on 127.0.0.1 that lets SqlConnection log in and run commands. Every command is
answered as done ("use [db]" with the change of database), and each statement received is appended
to the log file: a batch's text; for an RPC, sp_executesql's statement and each parameter's
name = value. Usage: python3 sqlserver.py PORT LOGFILE
"""
import re
import socketserver
import struct
import sys
import threading

COLLATION = bytes.fromhex('0904d00034')
lock = threading.Lock()


def b_varchar(text):
    return bytes([len(text)]) + text.encode('utf-16-le')


def envchange(kind, new, old=b'\0'):
    body = bytes([kind]) + new + old
    return b'\xe3' + struct.pack('<H', len(body)) + body


def done(token=0xfd):
    return struct.pack('<BHHQ', token, 0, 0, 0)


class Handler(socketserver.BaseRequestHandler):
    def read(self, n):
        data = b''
        while len(data) < n:
            chunk = self.request.recv(n - len(data))
            if not chunk:
                raise EOFError
            data += chunk
        return data

    def message(self):
        data = b''
        while True:
            kind, status, length = struct.unpack('>BBH', self.read(8)[:4])
            data += self.read(length - 8)
            if status & 1:
                return kind, data

    def send(self, body):
        self.request.sendall(struct.pack('>BBHHBB', 4, 1, len(body) + 8, 0, 1, 0) + body)

    def log(self, lines):
        with lock, open(sys.argv[2], 'a', encoding='utf-8') as f:
            f.write('\n'.join(lines) + '\n')

    def handle(self):
        try:
            while True:
                kind, data = self.message()
                if kind == 0x12:    # PRELOGIN: version 15.0, encryption not supported
                    self.send(b'\x00\x00\x0b\x00\x06\x01\x00\x11\x00\x01\xff' + bytes([15, 0, 0, 0, 0, 0, 2]))
                elif kind == 0x10:  # LOGIN7
                    offset, count = struct.unpack_from('<HH', data, 68)
                    database = data[offset:offset + 2 * count].decode('utf-16-le') or 'master'
                    ack = b'\x01\x74\x00\x00\x04' + b_varchar('sqlserver.py') + bytes([15, 0, 0, 0])
                    self.send(b'\xad' + struct.pack('<H', len(ack)) + ack + envchange(1, b_varchar(database))
                              + envchange(7, bytes([len(COLLATION)]) + COLLATION) + done())
                elif kind == 0x01:  # SQL batch
                    text = data[struct.unpack_from('<I', data)[0]:].decode('utf-16-le')
                    self.log([text])
                    use = re.match(r'\s*use\s+\[(.*)\]\s*$', text, re.I | re.S)
                    self.send((envchange(1, b_varchar(use.group(1).replace(']]', ']'))) if use else b'') + done())
                elif kind == 0x03:  # RPC
                    self.log(self.rpc(data))
                    self.send(b'\x79\0\0\0\0' + done(0xfe))
                else:
                    self.send(done())
        except (EOFError, ConnectionError):
            pass

    def rpc(self, data):
        """sp_executesql's statement, then name = value for each named parameter."""
        pos = struct.unpack_from('<I', data)[0]
        length = struct.unpack_from('<H', data, pos)[0]
        pos += 2 + (2 if length == 0xffff else 2 * length) + 2
        lines = []
        while pos < len(data):
            count = data[pos]
            name = data[pos + 1:pos + 1 + 2 * count].decode('utf-16-le')
            pos += 1 + 2 * count + 1
            kind = data[pos]
            if kind == 0x26:    # INTN
                size = data[pos + 2]
                value = int.from_bytes(data[pos + 3:pos + 3 + size], 'little', signed=True) if size else None
                pos += 3 + size
            elif kind in (0xe7, 0xef, 0xa7, 0xaf):  # NVARCHAR, NCHAR, VARCHAR, CHAR
                maxlen = struct.unpack_from('<H', data, pos + 1)[0]
                pos += 8
                raw = b''
                if maxlen == 0xffff:    # PLP: total length, then chunks up to a zero chunk
                    total = struct.unpack_from('<Q', data, pos)[0]
                    pos += 8
                    while total != 0xffffffffffffffff:
                        size = struct.unpack_from('<I', data, pos)[0]
                        raw += data[pos + 4:pos + 4 + size]
                        pos += 4 + size
                        if size == 0:
                            break
                else:
                    size = struct.unpack_from('<H', data, pos)[0]
                    raw = data[pos + 2:pos + 2 + size] if size != 0xffff else b''
                    pos += 2 + (size if size != 0xffff else 0)
                value = raw.decode('utf-16-le' if kind in (0xe7, 0xef) else 'latin-1')
            else:
                lines.append('(type 0x%02x not read)' % kind)
                break
            if not lines:
                lines.append(value)
            elif name:
                lines.append('%s = %s' % (name, value))
        return lines


class Server(socketserver.ThreadingTCPServer):
    daemon_threads = True
    allow_reuse_address = True


if __name__ == '__main__':
    Server(('127.0.0.1', int(sys.argv[1])), Handler).serve_forever()

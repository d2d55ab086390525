#!/usr/bin/env python3
# Заглушка (stand-in) весового терминала для WeightTools (002 BravaTro) на 127.0.0.1:ПОРТ (по умолчанию 5001):
# записи Weighters с ComParity = "TCPIP~127.0.0.1~5001" читают вес отсюда. Вес и стабильность берутся из файла
# $SCALE_FILE (по умолчанию /home/scale.txt, внутри stubs/device.sh): "1.234" - стабильно, "1.234 U" - нестабильно;
# нет файла - 0 кг. Отвечает как терминалы протоколов WeightTools: 1 - CAS (ENQ -> ACK, DC1 -> кадр SOH STX S/U знак
# вес kg BCC ETX EOT), 2 - MT-SICS ("SI" -> "S S/S D  вес kg"), 16 - Ohaus ("IP" -> "вес kg [?]"), с --stream
# ещё и непрерывно строками CAS "ST,GS,+  1.234kg" (протоколы без запроса).
import os, socket, sys, threading, time

port = int(next((a for a in sys.argv[1:] if a.isdigit()), 5001))
stream = '--stream' in sys.argv

def weight():
    try:
        parts = open(os.environ.get('SCALE_FILE', '/home/scale.txt')).read().split()
        return float(parts[0]), not (len(parts) > 1 and parts[1].upper() == 'U')
    except (OSError, IndexError, ValueError):
        return 0.0, True

def serve(conn):
    with conn:
        conn.settimeout(0.2)
        buf = b''
        while True:
            try:
                data = conn.recv(64)
                if not data:
                    return
                buf += data
            except socket.timeout:
                if stream:
                    w, stable = weight()
                    conn.sendall(('%s,GS,%s%7.3fkg\r\n' % ('ST' if stable else 'US', '-' if w < 0 else '+', abs(w))).encode())
                continue
            while buf:
                w, stable = weight()
                if buf[0] == 0x05:  # ENQ
                    conn.sendall(b'\x06')
                    buf = buf[1:]
                elif buf[0] == 0x11:  # DC1
                    body = ('S' if stable else 'U') + ('-' if w < 0 else ' ') + ('%6.3f' % abs(w))[:6] + 'kg'
                    bcc = 0
                    for c in body.encode():
                        bcc ^= c
                    conn.sendall(b'\x01\x02' + body.encode() + bytes([bcc]) + b'\x03\x04')
                    buf = buf[1:]
                elif b'\n' in buf:
                    line, buf = buf.split(b'\n', 1)
                    cmd = line.strip().upper()
                    if cmd == b'SI':
                        conn.sendall(('S %s %10.3f kg\r\n' % ('S' if stable else 'D', w)).encode())
                    elif cmd == b'IP':
                        conn.sendall(('%10.3f kg %s\r\n' % (w, '' if stable else '?')).encode())
                    else:
                        conn.sendall(b'ES\r\n')
                else:
                    break

server = socket.socket()
server.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
server.bind(('127.0.0.1', port))
server.listen(5)
while True:
    conn, _ = server.accept()
    threading.Thread(target=serve, args=(conn,), daemon=True).start()

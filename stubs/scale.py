#!/usr/bin/env python3
# Заглушка (stand-in) весового терминала, с которого WeightTools (002 BravaTro) читает вес.
#   scale.py /dev/ttyAMA0 5001  - псевдотерминал, видный как /dev/ttyAMA0 (порт весов RS-232 на устройстве;
#                                 stubs/device.sh кладёт ссылку в свой /dev поверх настоящего), и TCP 127.0.0.1:5001
#                                 для весов с ComParity = "TCPIP~127.0.0.1~5001".
# Вес и стабильность - из файла $SCALE_FILE (по умолчанию /home/scale.txt): "1.234" - стабильно, "1.234 U" - нет;
# нет файла - 0 кг. Отвечает как терминалы протоколов WeightTools: 1 - CAS (ENQ -> ACK, DC1 -> кадр SOH STX S/U знак
# вес kg BCC ETX EOT), 2 - MT-SICS ("SI" -> "S S/S D  вес kg"), 16 - Ohaus ("IP" -> "вес kg [?]"); с --stream ещё и
# непрерывно строками CAS "ST,GS,+  1.234kg" (протоколы без запроса).
import os, select, socket, sys, threading, tty

stream = '--stream' in sys.argv

def weight():
    try:
        parts = open(os.environ.get('SCALE_FILE', '/home/scale.txt')).read().split()
        return float(parts[0]), not (len(parts) > 1 and parts[1].upper() == 'U')
    except (OSError, IndexError, ValueError):
        return 0.0, True

def answer(buf, send):
    """разбирает запросы в buf, отвечает через send, возвращает неразобранный остаток"""
    while buf:
        w, stable = weight()
        if buf[0] == 0x05:  # ENQ
            send(b'\x06')
            buf = buf[1:]
        elif buf[0] == 0x11:  # DC1
            body = (('S' if stable else 'U') + ('-' if w < 0 else ' ') + ('%6.3f' % abs(w))[:6] + 'kg').encode()
            bcc = 0
            for c in body:
                bcc ^= c
            send(b'\x01\x02' + body + bytes([bcc]) + b'\x03\x04')
            buf = buf[1:]
        elif b'\n' in buf:
            line, buf = buf.split(b'\n', 1)
            cmd = line.strip().upper()
            if cmd == b'SI':
                send(('S %s %10.3f kg\r\n' % ('S' if stable else 'D', w)).encode())
            elif cmd == b'IP':
                send(('%10.3f kg %s\r\n' % (w, '' if stable else '?')).encode())
            else:
                send(b'ES\r\n')
        elif buf[0] in b'\r\x00\x06':
            buf = buf[1:]
        else:
            break
    return buf

def serve(recv, send):
    buf = b''
    while True:
        data = recv()
        if data is None:  # тишина 0.2 с
            if stream:
                w, stable = weight()
                send(('%s,GS,%s%7.3fkg\r\n' % ('ST' if stable else 'US', '-' if w < 0 else '+', abs(w))).encode())
            continue
        if not data:
            return
        buf = answer(buf + data, send)

def serve_tcp(port):
    server = socket.socket()
    server.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
    try:
        server.bind(('127.0.0.1', port))
    except OSError as e:  # порт занят другим запуском
        sys.stderr.write('scale.py: 127.0.0.1:%d: %s\n' % (port, e.strerror))
        return
    server.listen(5)
    while True:
        conn, _ = server.accept()
        def recv(conn=conn):
            return conn.recv(64) if select.select([conn], [], [], 0.2)[0] else None
        threading.Thread(target=lambda c=conn, r=recv: serve(r, c.sendall), daemon=True).start()

def serve_pty(path):
    master, slave = os.openpty()
    tty.setraw(slave)
    if os.path.lexists(path):
        os.remove(path)
    os.symlink(os.ttyname(slave), path)
    def recv():
        try:
            return os.read(master, 64) if select.select([master], [], [], 0.2)[0] else None
        except OSError:  # порт никто не держит открытым
            return None
    serve(recv, lambda b: os.write(master, b))

for arg in sys.argv[1:]:
    if arg.isdigit():
        threading.Thread(target=serve_tcp, args=(int(arg),), daemon=True).start()
    elif arg.startswith('/'):
        threading.Thread(target=serve_pty, args=(arg,), daemon=True).start()
threading.Event().wait()

#!/usr/bin/env python3
# Заглушка (stand-in) камеры COGNEX на последовательном порту устройства (режим COGNEX BravaTro, SerialPortReader).
#   serial_peer.py /dev/ttyAMA0 [ПАУЗА] - псевдотерминал, видный как /dev/ttyAMA0 (на заглушке устройства эта ссылка в её /dev
#                                  заменяет ссылку весов stubs/scale.py); когда порт готов, пишет "ready", затем передаёт
#                                  в порт каждую строку своего stdin как код, прочитанный камерой, с CR LF
#                                  (с ПАУЗОЙ - по байту через ПАУЗУ секунд, как медленная линия).
import os, sys, time, tty

master, slave = os.openpty()
tty.setraw(slave)
if os.path.lexists(sys.argv[1]):
    os.remove(sys.argv[1])
os.symlink(os.ttyname(slave), sys.argv[1])
print('ready', flush=True)
for line in sys.stdin:
    data = line.rstrip('\r\n').encode() + b'\r\n'
    if len(sys.argv) < 3:
        os.write(master, data)
    else:
        for b in data:
            os.write(master, bytes([b]))
            time.sleep(float(sys.argv[2]))

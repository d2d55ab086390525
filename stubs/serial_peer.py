#!/usr/bin/env python3
# Заглушка (stand-in) камеры COGNEX на последовательном порту устройства (режим COGNEX BravaTro, SerialPortReader).
#   serial_peer.py /dev/ttyAMA0  - псевдотерминал, видный как /dev/ttyAMA0 (на заглушке устройства эта ссылка в её /dev
#                                  заменяет ссылку весов stubs/scale.py); когда порт готов, пишет "ready", затем передаёт
#                                  в порт каждую строку своего stdin как код, прочитанный камерой, с CR LF.
import os, sys, tty

master, slave = os.openpty()
tty.setraw(slave)
if os.path.lexists(sys.argv[1]):
    os.remove(sys.argv[1])
os.symlink(os.ttyname(slave), sys.argv[1])
print('ready', flush=True)
for line in sys.stdin:
    os.write(master, line.rstrip('\r\n').encode() + b'\r\n')

#!/bin/bash
# Заглушка (stand-in) USB-принтера этикеток для BravaTro.exe; идёт внутри заглушки устройства:
#   stubs/device.sh ... -- stubs/printer.sh команда [аргументы...]
# PrinterCheck ищет принтер в /sys/bus/usb/devices/1-1.N (N-1 - номер USB-порта): здесь это tmpfs поверх /sys/bus
# с принтером Zebra на порту 1 (1-1.2, idVendor 0a5f, устройство usbmisc/lp0). Задание принтера (sudo cp /home/pi/temp.txt
# /dev/usb/lp0) остаётся файлом /dev/usb/lp0 в /dev заглушки устройства: его содержимое - то, что дошло до принтера.
set -u
mount -t tmpfs tmpfs /sys/bus || exit 1
d=/sys/bus/usb/devices/1-1.2
mkdir -p "$d/1-1.2:1.0/usbmisc/lp0" /dev/usb || exit 1
echo 0a5f > "$d/idVendor"; echo 0001 > "$d/idProduct"; echo "Zebra Technologies" > "$d/manufacturer"
: > /dev/usb/lp0
exec "$@"

#!/bin/bash
# Заглушка устройства (device stand-in): запускает команду так, как она идёт на Raspberry Pi, не меняя ничего вне себя.
# Запуск от root:  stubs/device.sh [--pty] [--flash КАТАЛОГ] [КАТАЛОГ_СБОРКИ ...] -- команда [аргументы...]
# Внутри частного пространства имён монтирования (unshare -m, свой PID и /proc):
#   /home            - tmpfs: /home/pi, /home/pi/apps (содержимое КАТАЛОГОВ_СБОРКИ, пустой log.txt для логгера
#                      BravaTro_update), /home/pi/Flash (флешка: пустая или КАТАЛОГ из --flash), журнал /home/sudo.log;
#   /etc             - копия /etc (NetConfig пишет hosts, hostname, network/interfaces);
#   /sys/class/gpio  - tmpfs с простыми файлами gpioN/value, gpioN/direction, export, unexport;
#   /dev             - overlay поверх настоящего (записи в /dev остаются внутри), /dev/ttyAMA0 - весы stubs/scale.py;
#   PATH             - первой идёт эта папка stubs/ с заглушкой sudo;
#   --pty            - команда идёт под псевдотерминалом (script -qc), Console.ReadKey работает.
# Файл лицензии не создаётся никогда. Когда команда завершается, завершается всё, что запущено внутри.
set -u
STUBS=$(cd "$(dirname "$0")" && pwd)
if [ "${1:-}" != "--inside" ]; then
	exec unshare -m -p --fork --kill-child --mount-proc --propagation private bash "$STUBS/device.sh" --inside "$@"
fi
shift
PTY= ; FLASH= ; DIRS=()
while [ $# -gt 0 ]; do
	case "$1" in
		--pty) PTY=1 ;;
		--flash) FLASH=$(readlink -f "$2"); shift ;;
		--) shift; break ;;
		*) [ -d "$1" ] || { echo "device.sh: нет каталога $1" >&2; exit 2; }; DIRS+=("$(readlink -f "$1")") ;;
	esac
	shift
done
for d in "$STUBS" "${DIRS[@]}" $FLASH; do
	case "$d/" in /home/*) echo "device.sh: $d лежит под /home, который заглушка закрывает tmpfs" >&2; exit 2 ;; esac
done
# первый tmpfs на /home - место для копий /etc и /sys/class, потом его закрывает второй, чистый
mount -t tmpfs tmpfs /home || exit 1
cp -a /etc /home/etc && mount --bind /home/etc /etc || exit 1
if [ ! -d /sys/class/gpio ]; then
	mkdir /home/class && cp -a /sys/class/. /home/class/ 2>/dev/null
	mkdir -p /home/class/gpio && mount --bind /home/class /sys/class || exit 1
fi
mount -t tmpfs tmpfs /sys/class/gpio || exit 1
for n in $(seq 0 27); do
	mkdir /sys/class/gpio/gpio$n && echo 0 > /sys/class/gpio/gpio$n/value && echo in > /sys/class/gpio/gpio$n/direction
done
touch /sys/class/gpio/export /sys/class/gpio/unexport
# /dev - overlay поверх настоящего: что программа пишет в /dev (/dev/pi-blaster, /dev/ttyAMA0 весов), остаётся здесь
mkdir -p /home/dev/up /home/dev/work /home/dev/pts /home/dev/shm
mount --bind /dev/pts /home/dev/pts && mount --bind /dev/shm /home/dev/shm &&
	mount -t overlay overlay -o lowerdir=/dev,upperdir=/home/dev/up,workdir=/home/dev/work /dev &&
	mount --move /home/dev/pts /dev/pts && mount --move /home/dev/shm /dev/shm || exit 1
mount -t tmpfs tmpfs /home || exit 1
mkdir -p /home/pi/apps /home/pi/Flash
for d in "${DIRS[@]}"; do cp -a "$d/." /home/pi/apps/ || exit 1; done
rm -f /home/pi/apps/license
touch /home/pi/apps/log.txt /home/sudo.log
# BravaTro: драйвер печати, шрифт дисплея, весы на /dev/ttyAMA0 и 127.0.0.1:5001 (hexagon_driver.c, alphabet.py, scale.py, uart_lines.c)
gcc -shared -fPIC -o /home/pi/apps/libHexagonLabelPrinterDriver.so.3.3.1 "$STUBS/hexagon_driver.c" || exit 1
[ -f /home/pi/apps/alphabet.txt ] || python3 "$STUBS/alphabet.py" > /home/pi/apps/alphabet.txt || exit 1
gcc -shared -fPIC -o /home/uart_lines.so "$STUBS/uart_lines.c" -ldl || exit 1
python3 "$STUBS/scale.py" /dev/ttyAMA0 5001 2>>/home/scale.log &
# файлы Raspbian, которые читает NetConfig (dhcpcd.conf - когда есть /dev/ttyS0), если их нет в копии /etc
[ -e /etc/dhcpcd.conf ] || printf '%s\n' '# dhcpcd.conf Raspbian (заглушка устройства)' hostname clientid persistent \
	'option rapid_commit' 'option domain_name_servers, domain_name, domain_search, host_name' \
	'option classless_static_routes' 'require dhcp_server_identifier' 'slaac private' > /etc/dhcpcd.conf
mkdir -p /etc/network && [ -e /etc/network/interfaces ] || printf '%s\n' '# interfaces(5) file used by ifup(8) and ifdown(8)' \
	'source-directory /etc/network/interfaces.d' > /etc/network/interfaces
if [ -n "$FLASH" ]; then mount --bind "$FLASH" /home/pi/Flash || exit 1; fi
export LD_PRELOAD=/home/uart_lines.so PATH="$STUBS:$PATH" HOME=/home/pi SUDO_STUB_LOG=/home/sudo.log
cd /home/pi/apps
if [ -n "$PTY" ]; then
	script -qec "$(printf '%q ' "$@")" /dev/null
else
	"$@"
fi

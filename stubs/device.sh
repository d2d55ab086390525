#!/bin/bash
# Заглушка устройства (device stand-in): запускает команду так, как она идёт на Raspberry Pi, не меняя ничего вне себя.
# Запуск от root:  stubs/device.sh [--pty] [--flash КАТАЛОГ] [КАТАЛОГ_СБОРКИ ...] -- команда [аргументы...]
# Внутри частного пространства имён монтирования (unshare -m, свой PID и /proc):
#   /home            - tmpfs: /home/pi, /home/pi/apps (содержимое КАТАЛОГОВ_СБОРКИ, пустой log.txt для логгера
#                      BravaTro_update), /home/pi/Flash (флешка: пустая или КАТАЛОГ из --flash), журнал /home/sudo.log;
#   /etc             - копия /etc (NetConfig пишет hosts, hostname, network/interfaces);
#   /sys/class/gpio  - tmpfs с простыми файлами gpioN/value, gpioN/direction, export, unexport;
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
		*) DIRS+=("$(readlink -f "$1")") ;;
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
mount -t tmpfs tmpfs /home || exit 1
mkdir -p /home/pi/apps /home/pi/Flash
for d in "${DIRS[@]}"; do cp -a "$d/." /home/pi/apps/ || exit 1; done
rm -f /home/pi/apps/license
touch /home/pi/apps/log.txt /home/sudo.log
if [ -n "$FLASH" ]; then mount --bind "$FLASH" /home/pi/Flash || exit 1; fi
export PATH="$STUBS:$PATH" HOME=/home/pi SUDO_STUB_LOG=/home/sudo.log
cd /home/pi/apps
if [ -n "$PTY" ]; then
	script -qec "$(printf '%q ' "$@")" /dev/null
else
	"$@"
fi

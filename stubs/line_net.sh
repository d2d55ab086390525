#!/bin/bash
# Заглушка (stand-in) сети производственной линии для режимов линии BravaTro; идёт внутри заглушки устройства:
#   stubs/device.sh ... -- stubs/line_net.sh команда [аргументы...]
# Команда идёт в своём сетевом пространстве имён (unshare -n): lo и Ethernet устройства eth0 (пара veth с MAC, 10.99.0.1/24).
# Порты линии (сетевые сканеры ЕГАИС 6099, HttpServer 6010, ZenreNex 6011, получатель веса 6012) здесь свои, на 127.0.0.1;
# страница состояния WebServer (порт 9999) слушает адреса интерфейсов с MAC (у lo его нет): http://10.99.0.1:9999/.
# Наружу из этого пространства имён ничего не выходит.
set -u
if [ "${1:-}" != "--inside" ]; then exec unshare -n bash "$0" --inside "$@"; fi
shift
ip link set lo up && ip link add v0 type veth peer name eth0 && ip addr add 10.99.0.1/24 dev eth0 &&
	ip link set v0 up && ip link set eth0 up || exit 1
exec "$@"

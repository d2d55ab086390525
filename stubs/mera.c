/*
 * Заглушка (stand-in) библиотеки /home/pi/apps/libMera.so - родной библиотеки изготовителя, которая поставляется
 * с программой устройства. Ничто в проекте её не загружает (нет DllImport "libMera"); нужна она только как файл:
 * "Обновить ПО" NewControl (ControlControl.UpdateSoftware) не берёт папку обновления, в которой нет libMera.so,
 * и передаёт её на устройство вместе с остальными файлами. Функций у заглушки нет.
 * Сборка, как у hexagon_driver.c: gcc -shared -fPIC -o libMera.so stubs/mera.c
 */

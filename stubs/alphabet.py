#!/usr/bin/env python3
# Заглушка (stand-in) шрифта дисплея устройства /home/pi/apps/alphabet.txt, который читает Display.readAlphabet().
# Строит его из растрового шрифта 5x8 ISO8859-5 пакета Debian xfonts-base: первая строка - пары "символ, ширина",
# затем 8 строк точек (по одной на ряд пикселей), столбцы через табуляцию. stubs/device.sh пишет вывод в /home/pi/apps.
import gzip, struct, sys

data = gzip.open(sys.argv[1] if len(sys.argv) > 1 else '/usr/share/fonts/X11/misc/5x8-ISO8859-5.pcf.gz').read()
assert data[:4] == b'\x01fcp'
tables = {}
for i in range(struct.unpack('<I', data[4:8])[0]):
    t, fmt, size, off = struct.unpack('<IIII', data[8 + 16 * i:24 + 16 * i])
    tables[t] = off

def header(off):
    fmt = struct.unpack('<I', data[off:off + 4])[0]
    return fmt, '>' if fmt & 4 else '<'

off = tables[4]  # PCF_METRICS
fmt, be = header(off)
metrics = []
if fmt & 0x100:
    for i in range(struct.unpack(be + 'H', data[off + 4:off + 6])[0]):
        metrics.append([x - 0x80 for x in data[off + 6 + 5 * i:off + 11 + 5 * i]])
else:
    for i in range(struct.unpack(be + 'I', data[off + 4:off + 8])[0]):
        metrics.append(struct.unpack(be + 'hhhhh', data[off + 8 + 12 * i:off + 18 + 12 * i]))
off = tables[8]  # PCF_BITMAPS
fmt, be = header(off)
cnt = struct.unpack(be + 'I', data[off + 4:off + 8])[0]
offsets = struct.unpack(be + '%dI' % cnt, data[off + 8:off + 8 + 4 * cnt])
pad, msb, bits = [1, 2, 4, 8][fmt & 3], bool(fmt & 8), off + 24 + 4 * cnt
off = tables[32]  # PCF_BDF_ENCODINGS
fmt, be = header(off)
minc, maxc, minb, maxb, dflt = struct.unpack(be + 'hhhhh', data[off + 4:off + 14])
index = struct.unpack(be + '%dH' % (maxc - minc + 1), data[off + 14:off + 14 + 2 * (maxc - minc + 1)])

chars = ' !"#$%&\'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[]_|~' + ''.join(map(chr, range(0x410, 0x430))) + 'Ё№'
head, columns = '', []
for ch in chars:
    g = index[ch.encode('iso8859-5')[0] - minc]
    left, right, width, ascent, descent = metrics[g]
    rowbytes = ((right - left) + pad * 8 - 1) // (pad * 8) * pad
    glyph = [[0] * 8 for _ in range(3 if ch == ' ' else width)]
    for y in range(ascent + descent):
        for x in range(right - left):
            b = data[bits + offsets[g] + y * rowbytes + x // 8]
            if (b >> (7 - x % 8) if msb else b >> (x % 8)) & 1 and 0 <= x + left < len(glyph) and 0 <= y + 7 - ascent < 8:
                glyph[x + left][y + 7 - ascent] = 1
    while ch != ' ' and len(glyph) > 1 and not any(glyph[-1]) and not any(glyph[-2]):
        glyph.pop()  # один пустой столбец между символами
    if any(glyph[-1]):
        glyph.append([0] * 8)
    head += ch + str(len(glyph))
    columns += glyph
sys.stdout.buffer.write((head + '\n' + ''.join('\t'.join(str(c[p]) for c in columns) + '\n' for p in range(8))).encode('utf-8'))

/*
 * Заглушка (stand-in) драйвера печати /home/pi/apps/libHexagonLabelPrinterDriver.so.3.3.1 для BravaTro.exe.
 * stubs/device.sh собирает её gcc при каждом запуске. Настоящий драйвер изготовителя переводит XML этикетки
 * в язык принтера; заглушка делает то, на что опираются вызывающие (Print.cs, RePrint.cs, MainClass.cs):
 *   Init(), Close()  - загрузка/выгрузка, возвращают true;
 *   Render(...)      - читает Count байт UTF-16LE из /home/pi/xml.txt (<Data><Formatting>...<Labels><Label Quantity>),
 *                      пишет задание принтера /home/pi/temp.txt (ZPL: поля text/barcode/Record по порядку, ^PQ - копии)
 *                      и возвращает 1; при ошибке пишет текст ошибки UTF-16LE в /home/pi/error.txt и возвращает 0.
 * Print.cs и RePrint.cs вызывают Render с 11 аргументами (последний - disableForwardWait, заглушке он не нужен).
 * Та же библиотека - заглушка дизайнера этикеток HexagonLabelPrinterDriver.dll для NewControl (ValroDor LabelDesigner.ShowDesigner;
 * Mono находит её как libHexagonLabelPrinterDriver.so рядом с ValroDor.dll). Настоящий дизайнер - окно изготовителя, в котором
 * правят этикетку; заглушка ничего не правит:
 *   Init(locale, len)     - тот же Init, возвращает true;
 *   OpenDesigner(...)     - возвращает в OutXml (UTF-16) XML этикетки, который ей передали, без того, что ShowDesigner добавил
 *                           для дизайнера (атрибут BravaTro="<DRIVER_KEY>" и список полей UserField); пустой XML - ошибка;
 *   Get_Last_Error(...)   - текст последней ошибки (UTF-16) и её код.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static int fail(const char *msg) /* msg в UTF-8, кириллица из двух байт */
{
	FILE *f = fopen("/home/pi/error.txt", "wb");
	if (!f) return 0;
	for (const unsigned char *p = (const unsigned char *)msg; *p; ) {
		unsigned int c = *p++;
		if (c >= 0xC0 && *p) c = ((c & 0x1F) << 6) | (*p++ & 0x3F);
		fputc(c & 0xFF, f); fputc(c >> 8, f);
	}
	fclose(f);
	return 0;
}

int Init(void) { return 1; }
int Close(void) { return 1; }

/* значение атрибута name="..." начиная с p, в out (UTF-8) */
static const char *attr(const char *p, const char *end, const char *name, char *out, size_t outlen)
{
	size_t n = strlen(name);
	for (; p && p + n + 2 < end; p++) {
		if (strncmp(p, name, n) == 0 && p[n] == '=' && p[n + 1] == '"' && (p[-1] == ' ' || p[-1] == '\t' || p[-1] == '\n')) {
			const char *v = p + n + 2, *q = memchr(v, '"', end - v);
			if (!q) return NULL;
			size_t l = (size_t)(q - v) < outlen - 1 ? (size_t)(q - v) : outlen - 1;
			memcpy(out, v, l); out[l] = 0;
			return q;
		}
	}
	return NULL;
}

int Render(int count, int useSeparator, int useKnife, int dpi, int vid, int thermalTransfer,
	int speed, int density, int xOffset, int yOffset, int disableForwardWait)
{
	if (count <= 0) return fail("Пустой шаблон этикетки");
	FILE *f = fopen("/home/pi/xml.txt", "rb");
	if (!f) return fail("Нет файла шаблона этикетки");
	unsigned char *u16 = malloc(count);
	size_t got = fread(u16, 1, count, f);
	fclose(f);
	char *xml = malloc(got * 2 + 1), *w = xml;
	for (size_t i = 0; i + 1 < got; i += 2) { /* UTF-16LE -> UTF-8 (BMP) */
		unsigned int c = u16[i] | (u16[i + 1] << 8);
		if (c < 0x80) *w++ = c;
		else if (c < 0x800) { *w++ = 0xC0 | (c >> 6); *w++ = 0x80 | (c & 0x3F); }
		else { *w++ = 0xE0 | (c >> 12); *w++ = 0x80 | ((c >> 6) & 0x3F); *w++ = 0x80 | (c & 0x3F); }
	}
	*w = 0;
	free(u16);
	const char *end = w, *labels = strstr(xml, "<Labels");
	if (!strstr(xml, "<Data") || !labels) { free(xml); return fail("Ошибка разбора шаблона этикетки"); }
	char value[4096];
	int quantity = 1;
	if (attr(labels, end, "Quantity", value, sizeof value)) quantity = atoi(value);
	if (quantity < 1) { free(xml); return fail("Неверное количество этикеток"); }

	FILE *out = fopen("/home/pi/temp.txt", "wb");
	if (!out) { free(xml); return fail("Не удалось записать задание принтера"); }
	fprintf(out, "^XA\n^PR%d^MD%d^LH%d,%d\n", speed, density, xOffset, yOffset);
	fprintf(out, "^FX dpi=%d vid=%d thermal=%d separator=%d knife=%d\n", dpi, vid, thermalTransfer, useSeparator, useKnife);
	int y = 20;
	for (const char *p = xml; p && (p = strchr(p, '<')); p++) {
		int barcode = strncmp(p, "<barcode", 8) == 0 || strncmp(p, "<Barcode", 8) == 0;
		if (!barcode && strncmp(p, "<text", 5) != 0 && strncmp(p, "<Record", 7) != 0) continue;
		const char *tagEnd = strchr(p, '>');
		if (!tagEnd) break;
		if (attr(p, tagEnd, "value", value, sizeof value) || attr(p, tagEnd, "Value", value, sizeof value)) {
			fprintf(out, barcode ? "^FO20,%d^BCN,60^FD%s^FS\n" : "^FO20,%d^A0N,30,30^FD%s^FS\n", y, value);
			y += barcode ? 90 : 40;
		}
	}
	fprintf(out, "^PQ%d\n^XZ\n", quantity);
	fclose(out);
	free(xml);
	return 1;
}

/* дизайнер этикеток NewControl (строки UTF-16) */
static unsigned short last_error[256];
static int last_error_code;

static int starts(const unsigned short *p, const unsigned short *end, const char *ascii)
{
	for (; *ascii; ascii++, p++)
		if (p >= end || *p != (unsigned char)*ascii) return 0;
	return 1;
}

int OpenDesigner(const unsigned short *xml, int xmlLength, const unsigned short *dpi, int dpiLength,
	unsigned short *outXml, int *outLength)
{
	const unsigned short *p = xml, *end = xml + (xmlLength > 0 ? xmlLength : 0);
	unsigned short *w = outXml;
	if (!xml || xmlLength <= 0) {
		const unsigned char *m = (const unsigned char *)"Пустой XML этикетки"; /* UTF-8, кириллица из двух байт */
		int n = 0;
		while (*m) { unsigned int c = *m++; if (c >= 0xC0 && *m) c = ((c & 0x1F) << 6) | (*m++ & 0x3F); last_error[n++] = c; }
		last_error[n] = 0;
		last_error_code = 1;
		return 0;
	}
	while (p < end) {
		if (starts(p, end, " BravaTro=\"")) { /* ключ драйвера */
			for (p += 11; p < end && *p != '"'; p++) ;
			p++;
		} else if (starts(p, end, "<UserField")) { /* поля для списка дизайнера */
			while (w > outXml && (w[-1] == ' ' || w[-1] == '\t' || w[-1] == '\n' || w[-1] == '\r')) w--;
			for (; p < end && !starts(p, end, "/>"); p++) ;
			p += 2;
		} else
			*w++ = *p++;
	}
	*w = 0;
	*outLength = (int)(w - outXml);
	return 1;
}

int Get_Last_Error(unsigned short *errorString, int *errorLength)
{
	int n = 0;
	while ((errorString[n] = last_error[n])) n++;
	*errorLength = n;
	return last_error_code;
}

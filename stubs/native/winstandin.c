/*
 * Stand-in for the Windows libraries the snap-in calls through P/Invoke (see README): the print
 * spooler (winspool.drv: EnumPrinters, DeviceCapabilities) over the printers of a machine kept in
 * $STANDIN_ROOT/<machine>/printers, one printer a line:
 *   name<TAB>share<TAB>port(s)<TAB>driver<TAB>comment<TAB>location<TAB>colour 0/1<TAB>duplex 0/1
 * The group-policy helper (TPACGPExt.dll: GetRegistryPolicy, SetRegistryPolicy) keeps the policies
 * of the object with handle N in $STANDIN_ROOT/policies/N, one a line:
 *   subkey<TAB>value name<TAB>type<TAB>status<TAB>value   (%STANDIN_ROOT% in a value is expanded)
 * advapi32's LookupAccountSid names the accounts of $STANDIN_ROOT/accounts, one a line:
 *   SID (S-1-...)<TAB>domain<TAB>name<TAB>SID_NAME_USE
 * Mono maps the library names to this file with the dllmap lines of QUAVINIX.dll.config. Strings
 * of CharSet.Auto imports are UTF-8 here, of CharSet.Unicode ones UTF-16; SetLastError reads errno.
 */
#include <ctype.h>
#include <dirent.h>
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>

#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_INVALID_NAME 123
#define PRINTER_ATTRIBUTE_SHARED 0x8
#define DC_DUPLEX 7
#define DC_COLORDEVICE 32

typedef struct {
	char *name, *share, *port, *driver, *comment, *location;
	int color, duplex;
} printer_t;

/* The folder of a machine: null, "", "." and "localhost" name this one; case does not matter. */
static int machine_folder(const char *machine, char *out, size_t size)
{
	const char *root = getenv("STANDIN_ROOT");
	char host[256];
	if (!root)
		return 0;
	while (machine && *machine == '\\')
		machine++;
	if (!machine || !*machine || !strcmp(machine, ".") || !strcasecmp(machine, "localhost")) {
		gethostname(host, sizeof host);
		machine = host;
	}
	DIR *dir = opendir(root);
	struct dirent *entry;
	snprintf(out, size, "%s/%s", root, machine);
	while (dir && (entry = readdir(dir)))
		if (!strcasecmp(entry->d_name, machine))
			snprintf(out, size, "%s/%s", root, entry->d_name);
	if (dir)
		closedir(dir);
	return 1;
}

static char *field(char **line)
{
	char *start = *line, *tab = strchr(start, '\t');
	if (tab) {
		*tab = 0;
		*line = tab + 1;
	} else {
		start[strcspn(start, "\r\n")] = 0;
		*line = start + strlen(start);
	}
	return strdup(start);
}

/* The printers of a machine; the count, or -1 when the machine has none on record. */
static int read_printers(const char *machine, printer_t **printers)
{
	char path[4096], line[4096];
	if (!machine_folder(machine, path, sizeof path - 16))
		return -1;
	strcat(path, "/printers");
	FILE *file = fopen(path, "r");
	if (!file)
		return -1;
	int count = 0;
	*printers = NULL;
	while (fgets(line, sizeof line, file)) {
		if (!line[0] || line[0] == '\n' || line[0] == '#')
			continue;
		char *rest = line;
		*printers = realloc(*printers, (count + 1) * sizeof(printer_t));
		printer_t *p = &(*printers)[count++];
		p->name = field(&rest); p->share = field(&rest); p->port = field(&rest);
		p->driver = field(&rest); p->comment = field(&rest); p->location = field(&rest);
		char *color = field(&rest), *duplex = field(&rest);
		p->color = atoi(color); p->duplex = atoi(duplex);
		free(color); free(duplex);
	}
	fclose(file);
	return count;
}

static void free_printers(printer_t *printers, int count)
{
	for (int i = 0; i < count; i++) {
		printer_t *p = &printers[i];
		free(p->name); free(p->share); free(p->port); free(p->driver); free(p->comment); free(p->location);
	}
	free(printers);
}

typedef struct {
	char *pServerName, *pPrinterName, *pShareName, *pPortName, *pDriverName, *pComment, *pLocation;
	void *pDevMode;
	char *pSepFile, *pPrintProcessor, *pDatatype, *pParameters;
	void *pSecurityDescriptor;
	uint32_t Attributes, Priority, DefaultPriority, StartTime, UntilTime, Status, cJobs, AveragePPM;
} PRINTER_INFO_2;

typedef struct {
	char *pPrinterName, *pPortName;
	uint32_t Attributes, DeviceNotSelectedTimeout, TransmissionRetryTimeout;
} PRINTER_INFO_5;

/* Copies a string behind the records; returns where it went. */
static char *put(char **strings, const char *text)
{
	char *at = *strings;
	strcpy(at, text);
	*strings += strlen(text) + 1;
	return at;
}

/*
 * Levels 2 and 5. Asked with a buffer too small it reports the size needed and fails with
 * ERROR_INSUFFICIENT_BUFFER, as the spooler does. PRINTER_ENUM_NAME (8) names the server, whose
 * printer names then read \\server\name.
 */
int EnumPrinters(uint32_t flags, const char *name, uint32_t level, unsigned char *buffer, uint32_t size, uint32_t *needed, uint32_t *returned)
{
	printer_t *printers;
	char server[512] = "";
	if (name && (flags & 8))
		snprintf(server, sizeof server, "%s", name[0] == '\\' ? name + 2 : name);
	int count = read_printers((flags & 8) ? server : NULL, &printers);
	*returned = 0;
	if (count < 0 || (level != 2 && level != 5)) {
		*needed = 0;
		errno = ERROR_INVALID_NAME;
		return 0;
	}
	size_t record = level == 2 ? sizeof(PRINTER_INFO_2) : sizeof(PRINTER_INFO_5), total = count * record;
	for (int i = 0; i < count; i++) {
		printer_t *p = &printers[i];
		total += strlen(server) + strlen(p->name) + 4 + strlen(p->share) + strlen(p->port) + strlen(p->driver) + strlen(p->comment) + strlen(p->location) + strlen(server) + 8;
	}
	*needed = (uint32_t)total;
	if (!buffer || size < total) {
		free_printers(printers, count);
		errno = ERROR_INSUFFICIENT_BUFFER;
		return 0;
	}
	memset(buffer, 0, total);
	char *strings = (char *)buffer + count * record, full[1024];
	for (int i = 0; i < count; i++) {
		printer_t *p = &printers[i];
		if (*server)
			snprintf(full, sizeof full, "\\\\%s\\%s", server, p->name);
		else
			snprintf(full, sizeof full, "%s", p->name);
		if (level == 2) {
			PRINTER_INFO_2 *info = (PRINTER_INFO_2 *)buffer + i;
			info->pServerName = put(&strings, server);
			info->pPrinterName = put(&strings, full);
			info->pShareName = put(&strings, p->share);
			info->pPortName = put(&strings, p->port);
			info->pDriverName = put(&strings, p->driver);
			info->pComment = put(&strings, p->comment);
			info->pLocation = put(&strings, p->location);
			info->Attributes = *p->share ? PRINTER_ATTRIBUTE_SHARED : 0;
		} else {
			PRINTER_INFO_5 *info = (PRINTER_INFO_5 *)buffer + i;
			info->pPrinterName = put(&strings, full);
			info->pPortName = put(&strings, p->port);
			info->Attributes = *p->share ? PRINTER_ATTRIBUTE_SHARED : 0;
		}
	}
	*returned = count;
	free_printers(printers, count);
	return 1;
}

/* DC_COLORDEVICE and DC_DUPLEX of \\server\printer: 1 or 0; -1 for an unknown printer or capability. */
int DeviceCapabilities(const char *device, const char *port, short capability, void *output, void *devmode)
{
	char server[512];
	const char *slash;
	if (!device || strncmp(device, "\\\\", 2) || !(slash = strchr(device + 2, '\\')))
		return -1;
	snprintf(server, sizeof server, "%.*s", (int)(slash - device - 2), device + 2);
	printer_t *printers;
	int count = read_printers(server, &printers), result = -1;
	for (int i = 0; i < count; i++)
		if (!strcasecmp(printers[i].name, slash + 1) || !strcasecmp(printers[i].share, slash + 1))
			result = capability == DC_COLORDEVICE ? printers[i].color : capability == DC_DUPLEX ? printers[i].duplex : -1;
	if (count >= 0)
		free_printers(printers, count);
	return result;
}

#define ERROR_FILE_NOT_FOUND 2
#define POLICY_NOT_CONFIGURED 2

static void from_utf16(const uint16_t *in, char *out, size_t size)
{
	size_t n = 0;
	for (; in && *in && n + 4 < size; in++) {
		if (*in < 0x80)
			out[n++] = (char)*in;
		else if (*in < 0x800) {
			out[n++] = (char)(0xC0 | (*in >> 6));
			out[n++] = (char)(0x80 | (*in & 0x3F));
		} else {
			out[n++] = (char)(0xE0 | (*in >> 12));
			out[n++] = (char)(0x80 | ((*in >> 6) & 0x3F));
			out[n++] = (char)(0x80 | (*in & 0x3F));
		}
	}
	out[n] = 0;
}

/* The UTF-16 length of a UTF-8 text, writing it to out when out is given. */
static int to_utf16(const char *in, uint16_t *out)
{
	int n = 0;
	for (const unsigned char *c = (const unsigned char *)in; *c; n++) {
		uint16_t ch;
		if (*c < 0x80)
			ch = *c++;
		else if (*c < 0xE0 && c[1]) {
			ch = (uint16_t)(((*c & 0x1F) << 6) | (c[1] & 0x3F));
			c += 2;
		} else if (c[1] && c[2]) {
			ch = (uint16_t)(((*c & 0x0F) << 12) | ((c[1] & 0x3F) << 6) | (c[2] & 0x3F));
			c += 3;
		} else
			break;
		if (out)
			out[n] = ch;
	}
	if (out)
		out[n] = 0;
	return n;
}

static void policy_file(int64_t gpo, char *out, size_t size)
{
	const char *root = getenv("STANDIN_ROOT");
	snprintf(out, size, "%s/policies/%lld", root ? root : ".", (long long)gpo);
}

int GetRegistryPolicy(int64_t gpo, const uint16_t *subkey16, const uint16_t *name16, int32_t *type, int32_t *status, int32_t *needed, uint16_t *value)
{
	char path[1024], subkey[512], name[256], line[4096], expanded[4096];
	policy_file(gpo, path, sizeof path);
	from_utf16(subkey16, subkey, sizeof subkey);
	from_utf16(name16, name, sizeof name);
	*type = 0;
	*status = POLICY_NOT_CONFIGURED;
	FILE *file = fopen(path, "r");
	while (file && fgets(line, sizeof line, file)) {
		line[strcspn(line, "\r\n")] = 0;
		char *rest = line, *key = field(&rest), *value_name = field(&rest), *kind = field(&rest), *state = field(&rest);
		int found = !strcasecmp(key, subkey) && !strcasecmp(value_name, name), kind_value = atoi(kind), state_value = atoi(state);
		free(key); free(value_name); free(kind); free(state);
		if (!found)
			continue;
		fclose(file);
		const char *root = getenv("STANDIN_ROOT");
		if (!strncmp(rest, "%STANDIN_ROOT%", 14))
			snprintf(expanded, sizeof expanded, "%s%s", root ? root : "", rest + 14);
		else
			snprintf(expanded, sizeof expanded, "%s", rest);
		*type = kind_value;
		*status = state_value;
		int length = to_utf16(expanded, NULL) + 1;
		if (!value || *needed < length) {
			*needed = length;
			return ERROR_INSUFFICIENT_BUFFER;
		}
		to_utf16(expanded, value);
		return 0;
	}
	if (file)
		fclose(file);
	return ERROR_FILE_NOT_FOUND;
}

/* Replaces the line of subkey and value name, or adds one; the change event is not raised here. */
int SetRegistryPolicy(int64_t gpo, const uint16_t *subkey16, const uint16_t *name16, const uint16_t *value16, int32_t type, int32_t status, int raise)
{
	char path[1024], subkey[512], name[256], value[2048], line[4096], *kept = calloc(1, 1);
	size_t size = 1;
	policy_file(gpo, path, sizeof path);
	from_utf16(subkey16, subkey, sizeof subkey);
	from_utf16(name16, name, sizeof name);
	from_utf16(value16, value, sizeof value);
	FILE *file = fopen(path, "r");
	while (file && fgets(line, sizeof line, file)) {
		char copy[4096], *rest = copy;
		snprintf(copy, sizeof copy, "%s", line);
		char *key = field(&rest), *value_name = field(&rest);
		int found = !strcasecmp(key, subkey) && !strcasecmp(value_name, name);
		free(key); free(value_name);
		if (found)
			continue;
		kept = realloc(kept, size += strlen(line));
		strcat(kept, line);
	}
	if (file)
		fclose(file);
	file = fopen(path, "w");
	if (file) {
		fprintf(file, "%s%s\t%s\t%d\t%d\t%s\n", kept, subkey, name, type, status, value);
		fclose(file);
	}
	free(kept);
	return file ? 0 : ERROR_FILE_NOT_FOUND;
}

/* The account of a binary SID, as DOMAIN and name; the sizes are in and out, as in Windows. */
int LookupAccountSid(const char *system, const unsigned char *sid, char *name, uint32_t *name_size, char *domain, uint32_t *domain_size, int32_t *use)
{
	char text[256], path[1024], line[1024];
	const char *root = getenv("STANDIN_ROOT");
	unsigned long long authority = 0;
	for (int i = 2; i < 8; i++)
		authority = (authority << 8) | sid[i];
	int n = snprintf(text, sizeof text, "S-%d-%llu", sid[0], authority);
	for (int i = 0; i < sid[1]; i++) {
		const unsigned char *sub = sid + 8 + 4 * i;
		n += snprintf(text + n, sizeof text - n, "-%u", sub[0] | sub[1] << 8 | sub[2] << 16 | (uint32_t)sub[3] << 24);
	}
	snprintf(path, sizeof path, "%s/accounts", root ? root : ".");
	FILE *file = fopen(path, "r");
	while (file && fgets(line, sizeof line, file)) {
		char *rest = line, *key = field(&rest), *dom = field(&rest), *account = field(&rest), *kind = field(&rest);
		int found = !strcasecmp(key, text), fits = *name_size > strlen(account) && *domain_size > strlen(dom);
		if (found) {
			if (fits) {
				strcpy(name, account);
				strcpy(domain, dom);
				*use = atoi(kind);
			}
			*name_size = (uint32_t)strlen(account) + (fits ? 0 : 1);
			*domain_size = (uint32_t)strlen(dom) + (fits ? 0 : 1);
		}
		free(key); free(dom); free(account); free(kind);
		if (found) {
			fclose(file);
			errno = fits ? 0 : ERROR_INSUFFICIENT_BUFFER;
			return fits;
		}
	}
	if (file)
		fclose(file);
	errno = 1332; /* ERROR_NONE_MAPPED */
	return 0;
}

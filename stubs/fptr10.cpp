// Stand-in for the native driver library fptr10 and the register behind it. It talks to no
// device: settings, parameters and the connection flag are kept per handle in memory.
#include <algorithm>
#include <codecvt>
#include <cstdio>
#include <cstring>
#include <cwchar>
#include <locale>
#include <map>
#include <string>
#include <vector>

typedef std::vector<unsigned char> Bytes;

struct Fptr
{
	std::wstring settings, label = L"fptr";
	std::map<std::wstring, std::wstring> single;
	std::map<int, Bytes> params;
	bool opened = false;
	int error = 0;
};

struct DateTime
{
	int year = 1970, month = 1, day = 1, hour = 0, minute = 0, second = 0;
};

static std::string utf8(const std::wstring &text) { return std::wstring_convert<std::codecvt_utf8<wchar_t>>().to_bytes(text); }

// Writes the text when it has no more than size characters; value holds size + 1 of them.
static int text(const std::wstring &text, wchar_t *value, int size)
{
	if ((int)text.size() <= size)
		wcscpy(value, text.c_str());
	return text.size();
}

static void keep(Fptr *f, int paramID, const void *value, size_t size) { f->params[paramID].assign((const unsigned char *)value, (const unsigned char *)value + size); }

static Bytes kept(Fptr *f, int paramID)
{
	auto found = f->params.find(paramID);
	return found == f->params.end() ? Bytes() : found->second;
}

template <class T> static T kept(Fptr *f, int paramID)
{
	T value{};
	auto bytes = kept(f, paramID);
	memcpy(&value, bytes.data(), std::min(sizeof value, bytes.size()));
	return value;
}

static int command(Fptr *f, const char *name)
{
	if (!strcmp(name, "open"))
		f->opened = true;
	else if (!strcmp(name, "close"))
		f->opened = false;
	else if (!strcmp(name, "reset_params"))
		f->params.clear();
	else if (!f->opened)
		return f->error = 1, -1;
	return f->error = 0;
}

#define COMMAND(name) extern "C" int fptr_##name(Fptr *f) { return command(f, #name); }
#include "commands.h"

extern "C"
{
int fptr_create(Fptr **handle) { *handle = new Fptr; return 0; }
void fptr_destroy(Fptr **handle) { delete *handle; *handle = nullptr; }
const char *fptr_get_version_string() { return "fptr10 stand-in, no device"; }
int fptr_change_label(Fptr *f, const wchar_t *label) { f->label = label; return 0; }

int fptr_log_write(Fptr *f, const wchar_t *tag, int level, const wchar_t *message)
{
	fprintf(stderr, "%s [%d] %s: %s\n", utf8(f->label).c_str(), level, utf8(tag).c_str(), utf8(message).c_str());
	return 0;
}

int fptr_show_properties(Fptr *f, int parentType, void *)
{
	fprintf(stderr, "%s: no properties window, parent type %d\n", utf8(f->label).c_str(), parentType);
	return 0;
}

int fptr_is_opened(Fptr *f) { return f->opened; }
int fptr_error_code(Fptr *f) { return f->error; }
void fptr_reset_error(Fptr *f) { f->error = 0; }
int fptr_error_description(Fptr *f, wchar_t *value, int size) { return text(f->error ? L"Connection is not open" : L"No errors", value, size); }
int fptr_error_recommendation(Fptr *f, wchar_t *value, int size) { return text(f->error ? L"Call open() first" : L"", value, size); }

int fptr_set_settings(Fptr *f, const wchar_t *settings) { f->settings = settings; return 0; }
int fptr_get_settings(Fptr *f, wchar_t *value, int size) { return text(f->settings, value, size); }
void fptr_set_single_setting(Fptr *f, const wchar_t *key, const wchar_t *setting) { f->single[key] = setting; }
int fptr_get_single_setting(Fptr *f, const wchar_t *key, wchar_t *value, int size) { return text(f->single.count(key) ? f->single[key] : L"", value, size); }
int fptr_apply_single_settings(Fptr *) { return 0; }

void fptr_set_param_int(Fptr *f, int, int paramID, unsigned int value) { keep(f, paramID, &value, sizeof value); }
void fptr_set_param_double(Fptr *f, int, int paramID, double value) { keep(f, paramID, &value, sizeof value); }
void fptr_set_param_bytearray(Fptr *f, int, int paramID, const unsigned char *value, int size) { keep(f, paramID, value, size); }
void fptr_set_param_str(Fptr *f, int, int paramID, const wchar_t *value) { keep(f, paramID, value, wcslen(value) * sizeof *value); }

void fptr_set_param_datetime(Fptr *f, int, int paramID, int year, int month, int day, int hour, int minute, int second)
{
	DateTime value{year, month, day, hour, minute, second};
	keep(f, paramID, &value, sizeof value);
}

unsigned int fptr_get_param_int(Fptr *f, int paramID) { return kept<unsigned int>(f, paramID); }
double fptr_get_param_double(Fptr *f, int paramID) { return kept<double>(f, paramID); }
int fptr_is_param_available(Fptr *f, int paramID) { return f->params.count(paramID); }

int fptr_get_param_bytearray(Fptr *f, int paramID, unsigned char *value, int size)
{
	auto bytes = kept(f, paramID);
	if ((int)bytes.size() <= size)
		memcpy(value, bytes.data(), bytes.size());
	return bytes.size();
}

int fptr_get_param_str(Fptr *f, int paramID, wchar_t *value, int size)
{
	auto bytes = kept(f, paramID);
	return text(std::wstring((const wchar_t *)bytes.data(), bytes.size() / sizeof(wchar_t)), value, size);
}

void fptr_get_param_datetime(Fptr *f, int paramID, int *year, int *month, int *day, int *hour, int *minute, int *second)
{
	auto value = kept<DateTime>(f, paramID);
	*year = value.year, *month = value.month, *day = value.day, *hour = value.hour, *minute = value.minute, *second = value.second;
}
}

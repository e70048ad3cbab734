/*
 * Stand-in for kernel32.dll off Windows: a small working replacement of the three file calls
 * that FileSystemPathEx makes (MoveFileW, DeleteFileW, SetFileAttributesW). Paths come as the
 * P/Invoke passes them (UTF-16) and are turned into UTF-8; the extended-length prefix \\?\ is
 * taken off, as Windows does. Each call returns nonzero on success, else 0 with errno set, which
 * the runtime hands on to Marshal.GetLastWin32Error.
 */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <sys/stat.h>
#include <unistd.h>

static char *to_utf8(const uint16_t *path)
{
	size_t length = 0;
	char *result, *out;

	if (path[0] == '\\' && path[1] == '\\' && path[2] == '?' && path[3] == '\\')
		path += 4;
	while (path[length])
		length++;
	result = out = malloc(length * 3 + 1);
	if (!result)
		return NULL;

	for (size_t i = 0; i < length; i++)
	{
		uint32_t c = path[i];
		if (c >= 0xD800 && c < 0xDC00 && path[i + 1] >= 0xDC00 && path[i + 1] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (path[++i] - 0xDC00);

		if (c < 0x80)
			*out++ = (char) c;
		else if (c < 0x800)
		{
			*out++ = (char) (0xC0 | c >> 6);
			*out++ = (char) (0x80 | (c & 0x3F));
		}
		else if (c < 0x10000)
		{
			*out++ = (char) (0xE0 | c >> 12);
			*out++ = (char) (0x80 | (c >> 6 & 0x3F));
			*out++ = (char) (0x80 | (c & 0x3F));
		}
		else
		{
			*out++ = (char) (0xF0 | c >> 18);
			*out++ = (char) (0x80 | (c >> 12 & 0x3F));
			*out++ = (char) (0x80 | (c >> 6 & 0x3F));
			*out++ = (char) (0x80 | (c & 0x3F));
		}
	}
	*out = 0;
	return result;
}

/* Fails when the destination already exists, as the Win32 call does. */
int MoveFileW(const uint16_t *existing, const uint16_t *target)
{
	char *from = to_utf8(existing), *to = to_utf8(target);
	struct stat st;
	int ok = 0;

	if (!from || !to)
		errno = ENOMEM;
	else if (lstat(to, &st) == 0)
		errno = EEXIST;
	else
		ok = rename(from, to) == 0;
	free(from);
	free(to);
	return ok;
}

/* Fails on a missing path and on a directory. */
int DeleteFileW(const uint16_t *file)
{
	char *path = to_utf8(file);
	int ok = 0;

	if (!path)
		errno = ENOMEM;
	else
		ok = unlink(path) == 0;
	free(path);
	return ok;
}

/* Linux has no hidden or temporary bit: succeeds on an existing path, fails on a missing one. */
int SetFileAttributesW(const uint16_t *file, uint32_t attributes)
{
	char *path = to_utf8(file);
	struct stat st;
	int ok = 0;

	(void) attributes;
	if (!path)
		errno = ENOMEM;
	else
		ok = lstat(path, &st) == 0;
	free(path);
	return ok;
}

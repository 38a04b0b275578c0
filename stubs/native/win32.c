/*
 * Native stand-in for the Windows DLLs that the connector core calls (KERNEL32.dll,
 * vcruntime140.dll, ucrtbase.dll) and for the connector's own native byte buffer, so that
 * the module runs under Mono on Linux. Only what the module calls is here; memmove comes
 * from the C library that this one links. fxcc-connector-core.dll.config maps the DLL
 * names to this library.
 *
 * The native side is 32-bit: the module keeps pointers in 4-byte slots, so every block
 * that `new` hands out comes from one arena mapped below 2 GiB. Freed blocks are not reused.
 */
#define _GNU_SOURCE
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/mman.h>
#include <time.h>
#include <unistd.h>

#define ARENA_BASE ((void *)0x10000000)
#define ARENA_SIZE ((size_t)512 << 20)

static unsigned char *arena;
static size_t arena_used;
static uintptr_t pointer_cookie;

__attribute__((constructor)) static void start(void)
{
    void *mapped = mmap(ARENA_BASE, ARENA_SIZE, PROT_READ | PROT_WRITE,
                        MAP_PRIVATE | MAP_ANONYMOUS | MAP_FIXED_NOREPLACE, -1, 0);
    if (mapped == MAP_FAILED || mapped != ARENA_BASE)
        fprintf(stderr, "libwin32: no native arena below 2 GiB: %s\n", strerror(errno));
    else
        arena = mapped;
    pointer_cookie = ((uintptr_t)getpid() << 16) ^ (uintptr_t)time(NULL) ^ (uintptr_t)&pointer_cookie;
}

/* operator new / delete */
void *new(unsigned int size)
{
    size_t rounded = ((size_t)size + 15) & ~(size_t)15;
    size_t offset = __atomic_fetch_add(&arena_used, rounded, __ATOMIC_RELAXED);
    if (arena == NULL || offset + rounded > ARENA_SIZE)
        return NULL;
    return arena + offset;
}

void delete(void *block, unsigned int size)
{
    (void)block;
    (void)size;
}

void deleteObject(void *block)
{
    (void)block;
}

/* KERNEL32.dll */
void *EncodePointer(void *pointer)
{
    return (void *)((uintptr_t)pointer ^ pointer_cookie);
}

void *DecodePointer(void *pointer)
{
    return (void *)((uintptr_t)pointer ^ pointer_cookie);
}

void *FindResourceW(void *module, const uint16_t *name, const uint16_t *type)
{
    (void)module;
    (void)name;
    (void)type;
    return NULL; /* modules on this host hold no Win32 resources */
}

/* ucrtbase.dll */
int *_errno(void)
{
    return &errno;
}

void _invalid_parameter_noinfo(void)
{
    fprintf(stderr, "libwin32: invalid parameter passed to a C runtime function\n");
}

void _invalid_parameter_noinfo_noreturn(void)
{
    _invalid_parameter_noinfo();
    abort();
}

void _cexit(void)
{
    fflush(NULL);
}

int wmemcpy_s(uint16_t *destination, unsigned int destination_size, const uint16_t *source, unsigned int count)
{
    if (count == 0)
        return 0;
    if (destination == NULL || source == NULL)
        return EINVAL;
    if (destination_size < count)
        return ERANGE;
    memmove(destination, source, (size_t)count * sizeof(uint16_t));
    return 0;
}

/* the connector's native byte buffer: {data pointer, length, owns}, 16 bytes */
struct byte_buffer {
    uint32_t data;
    uint32_t length;
    uint32_t owns;
    uint32_t reserved;
};

struct byte_buffer *createByteBuffer(struct byte_buffer *buffer, unsigned char *data, unsigned int length, unsigned char copy)
{
    if (copy) {
        unsigned char *owned = new(length);
        if (owned == NULL && length != 0)
            return NULL;
        memcpy(owned, data, length);
        data = owned;
    }
    buffer->data = (uint32_t)(uintptr_t)data;
    buffer->length = length;
    buffer->owns = copy;
    return buffer;
}

unsigned char *getByteBufferData(struct byte_buffer *buffer)
{
    return (unsigned char *)(uintptr_t)buffer->data;
}

unsigned int getByteBufferLength(struct byte_buffer *buffer)
{
    return buffer->length;
}

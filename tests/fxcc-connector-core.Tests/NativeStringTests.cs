/*
 * Exercises Module1's native string and vector helpers on memory built by Native. The tests cover
 * sharing versus copying on push and assign, buffer forking and growth, vector teardown, and the
 * argument checks in memmove_s, copyChars, getBuffer and loadStringFromResource. Slots are read as
 * raw 32-bit ints so that addresses and header fields can be checked directly.
 */
using System;
using Xunit;

public unsafe class NativeStringTests
{
    private static int* slots(void* m)
    {
        return (int*)m;
    }

    [Fact]
    public void pushing_strings_grows_the_vector_and_shares_each_string()
    {
        // The 12 zeroed bytes give three null slots: begin, end and capacity end.
        CStringVector* vector = Native.zeroed<CStringVector>(12);
        cstring*[] strings = { Native.cstring("one"), Native.cstring("two"), Native.cstring("three") };
        int[] firsts = new int[3];

        for (int i = 0; i < 3; i++)
        {
            Module1.pushBackCString(vector, strings[i]);
            // The first slot is recorded after each push, which shows that the storage moved on
            // the second and third pushes.
            firsts[i] = slots(vector)[0];
        }

        Assert.Equal(3 * 4, slots(vector)[1] - slots(vector)[0]);
        Assert.Equal(3 * 4, slots(vector)[2] - slots(vector)[0]);
        Assert.NotEqual(firsts[0], firsts[1]);
        Assert.NotEqual(firsts[1], firsts[2]);
        for (int i = 0; i < 3; i++)
        {
            cstring* element = (cstring*)(slots(vector)[0] + 4 * i);
            Assert.Equal(*(int*)strings[i], *(int*)element);
            // Each element shares the source's char pointer, so the source's reference count rises
            // from 1 to 2.
            Assert.Equal(2, Native.header(strings[i])[3]);
        }
        Assert.Equal("three", Native.text((cstring*)(slots(vector)[0] + 8)));
    }

    [Fact]
    public void a_locked_string_is_copied_not_shared()
    {
        // A count of -1 marks the string as locked, so pushing it must make a fresh copy with
        // count 1 and leave the original's -1 as it was.
        cstring* locked = Native.cstring("locked", -1);
        CStringVector* vector = Native.zeroed<CStringVector>(12);

        Module1.pushBackCString(vector, locked);

        cstring* element = (cstring*)slots(vector)[0];
        Assert.NotEqual(*(int*)locked, *(int*)element);
        Assert.Equal("locked", Native.text(element));
        Assert.Equal(1, Native.header(element)[3]);
        Assert.Equal(-1, Native.header(locked)[3]);
    }

    [Fact]
    public void assign_shares_and_destroy_releases()
    {
        cstring* source = Native.cstring("shared");
        cstring* target = Native.zeroed<cstring>(4);

        Module1.assignCString(target, source);
        Assert.Equal(*(int*)source, *(int*)target);
        Assert.Equal(2, Native.header(source)[3]);

        Module1.destroyCString(target);
        Assert.Equal(1, Native.header(source)[3]);
        Module1.destroyCString(source);
        Assert.Equal(0, Native.header(source)[3]);
    }

    [Fact]
    public void get_buffer_forks_a_shared_string_and_grows_a_short_one()
    {
        cstring* shared = Native.cstring("abcde", 2);
        int* oldData = Native.header(shared);

        // With two references, asking for a buffer detaches the string: the old block drops to
        // count 1, and the string gets a new block of its own that still reads abcde.
        char* buffer = Module1.getBuffer((SimpleString*)shared, 3);

        Assert.Equal(1, oldData[3]);
        Assert.Equal(1, Native.header(shared)[3]);
        Assert.True(buffer == (char*)*(int*)shared && (int*)buffer - 4 != oldData);
        Assert.Equal("abcde", Native.text(shared));

        // Asking for 20 chars, more than the 5 allocated, grows the allocation to exactly 20 and
        // leaves the text unchanged.
        Module1.getBuffer((SimpleString*)shared, 20);
        Assert.Equal(20, Native.header(shared)[2]);
        Assert.Equal("abcde", Native.text(shared));
    }

    [Fact]
    public void destroying_a_vector_frees_its_storage_and_zeroes_it()
    {
        JTokenVector* vector = Native.zeroed<JTokenVector>(12);
        // 2000 four-byte slots are allocated and wired in as begin, end and capacity end, so that
        // destroy has a full vector to free.
        FxCCJToken** storage = Module1.allocateJTokens((JTokenAllocator*)vector, 2000);
        slots(vector)[0] = (int)storage;
        slots(vector)[1] = (int)storage;
        slots(vector)[2] = (int)storage + 2000 * 4;

        Module1.destroyJTokenVector(vector);

        Assert.Equal(new[] { 0, 0, 0 }, new[] { slots(vector)[0], slots(vector)[1], slots(vector)[2] });
    }

    [Fact]
    public void memmove_s_refuses_bad_arguments_with_errno()
    {
        byte* source = stackalloc byte[] { 1, 2, 3, 4 };
        byte* destination = stackalloc byte[4];

        // A null destination returns 22 and a 2-byte destination for a 4-byte copy returns 34, and
        // each failure also stores its code in errno.
        Assert.Equal(22, Module1.memmove_s(null, 4, source, 4));
        Assert.Equal(22, *Module1._errno());
        Assert.Equal(34, Module1.memmove_s(destination, 2, source, 4));
        Assert.Equal(34, *Module1._errno());
        Assert.Equal(0, Module1.memmove_s(destination, 4, source, 4));
        Assert.Equal(4, destination[3]);
    }

    [Fact]
    public void copy_chars_and_get_buffer_throw_on_bad_lengths()
    {
        char* source = stackalloc char[] { 'a', 'b', 'c', '\0' };
        char* destination = stackalloc char[2];

        Assert.Throws<ArgumentException>(() => Module1.copyChars(destination, 2, source, -1));
        Assert.Throws<ArgumentException>(() => Module1.getBuffer((SimpleString*)Native.cstring("x"), -1));
    }

    [Fact]
    public void load_string_from_resource_takes_only_ids_and_finds_no_string_table_here()
    {
        cstring* s = Native.cstring("unchanged");

        // 101 is accepted as an id and returns true but leaves the text unchanged, while 0x10000
        // and null are refused with false.
        Assert.True(Module1.loadStringFromResource(s, (void*)101));
        Assert.Equal("unchanged", Native.text(s));
        Assert.False(Module1.loadStringFromResource(s, (void*)0x10000));
        Assert.False(Module1.loadStringFromResource(s, null));
    }
}

// Stand-in for Java.Lang (Mono.Android): the Java base types the app names (boxed values, Runnable,
// char sequences, the runtime and system calls). Plain managed objects; no Java VM.
using System;
using System.Collections.Generic;

namespace Java.Lang
{
    public partial class Object
    {
        /// <summary>
        /// Defers to the managed base instead of calling Java's toString() on the peer, as
        /// Mono.Android does.
        /// </summary>
        public override string ToString() => base.ToString();

        // Boxes a managed value as a Java peer, as the implicit conversions of Mono.Android do.
        public static implicit operator Object(string value) => value == null ? null : new JavaString(value);
        public static implicit operator Object(int value) => new Integer(value);
        public static implicit operator Object(bool value) => new Boolean(value);

        public static explicit operator int(Object o) => Convert.ToInt32(Unwrap(o));
        public static explicit operator long(Object o) => Convert.ToInt64(Unwrap(o));
        public static explicit operator float(Object o) => Convert.ToSingle(Unwrap(o));
        public static explicit operator double(Object o) => Convert.ToDouble(Unwrap(o));
        public static explicit operator bool(Object o) => Convert.ToBoolean(Unwrap(o));
        public static explicit operator string(Object o) => o?.ToString();
        public static implicit operator Object(long value) => new Boxed(value);
        public static implicit operator Object(int[] value) => value == null ? null : new Boxed(value);
        public static explicit operator int[](Object o) => (int[])Unwrap(o);

        // The identity hash code of the peer (here: of the managed object).
        public int JniIdentityHashCode => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public static implicit operator Object(float value) => new Boxed(value);
        public static implicit operator Object(double value) => new Boxed(value);

        internal static object Unwrap(Object o) => o is IValue v ? v.Value : o;
    }

    internal interface IValue { object Value { get; } }

    // A boxed long, float or double.
    internal sealed class Boxed : Object, IValue
    {
        public Boxed(object value) { Value = value; }
        public object Value { get; }
        public override string ToString() => Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture);
        public override bool Equals(object obj) => obj is Boxed b && Equals(b.Value, Value);
        public override int GetHashCode() => Value.GetHashCode();
    }

    public interface ICharSequence : IEnumerable<char>
    {
        int Length();
        char CharAt(int index);
    }

    internal sealed class JavaString : Object, ICharSequence, IValue
    {
        readonly string _value;
        public JavaString(string value) { _value = value ?? ""; }
        public int Length() => _value.Length;
        public char CharAt(int index) => _value[index];
        public IEnumerator<char> GetEnumerator() => _value.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
        public override string ToString() => _value;
        public override bool Equals(object obj) => obj is JavaString s && s._value == _value;
        public override int GetHashCode() => _value.GetHashCode();
        object IValue.Value => _value;
    }

    public sealed class Boolean : Object, IValue
    {
        public Boolean(bool value) { Value = value; }
        public bool Value { get; }
        public bool BooleanValue() => Value;
        /// <summary>
        /// Makes a new box on each call, where Java's Boolean.valueOf hands back shared instances;
        /// compare with Equals, not by reference.
        /// </summary>
        public static Boolean ValueOf(bool value) => new Boolean(value);
        public static explicit operator bool(Boolean b) => b.Value;
        public static implicit operator Boolean(bool b) => new Boolean(b);
        public override string ToString() => Value ? "true" : "false";
        public override bool Equals(object obj) => obj is Boolean b && b.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        object IValue.Value => Value;
    }

    public sealed class Integer : Object, IValue
    {
        public Integer(int value) { Value = value; }
        public int Value { get; }
        public int IntValue() => Value;
        public static Integer ValueOf(int value) => new Integer(value);
        public static explicit operator int(Integer i) => i.Value;
        public static implicit operator Integer(int i) => new Integer(i);
        public override string ToString() => Value.ToString();
        public override bool Equals(object obj) => obj is Integer i && i.Value == Value;
        public override int GetHashCode() => Value;
        object IValue.Value => Value;
    }

    public interface IRunnable : Android.Runtime.IJavaObject
    {
        void Run();
    }

    public class Runnable : Object, IRunnable
    {
        readonly Action _action;
        public Runnable(Action action) { _action = action; }
        public virtual void Run() => _action?.Invoke();
    }

    public class IllegalStateException : System.Exception
    {
        public IllegalStateException() { }
        public IllegalStateException(string message) : base(message) { }
    }

    public class Runtime : Object
    {
        static readonly Runtime _runtime = new Runtime();
        public static Runtime GetRuntime() => _runtime;
        public long TotalMemory() => GC.GetTotalMemory(false);
        /// <summary>
        /// Always 0 in this stub, unlike Java's Runtime.freeMemory(); TotalMemory and MaxMemory
        /// report the managed GC's figures, not the Java heap's.
        /// </summary>
        public long FreeMemory() => 0;
        public long MaxMemory() => GC.GetGCMemoryInfo().TotalAvailableMemoryBytes;
        public void Gc() => GC.Collect();
    }

    public static class JavaSystem
    {
        /// <summary>
        /// Collects the managed heap only; no Java System.gc() is requested, unlike Mono.Android.
        /// </summary>
        public static void Gc() => GC.Collect();
        public static void RunFinalization() => GC.WaitForPendingFinalizers();
        public static long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }
}

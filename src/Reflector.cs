/*
 * Pairs a reflection handle with the object it acts on, so a non-public member can be read,
 * written or invoked later without repeating the lookup. The Find methods search only non-public
 * instance members reachable from the object's runtime type, which excludes private members
 * declared on base classes, and throw a plain Exception when the name isn't found.
 */
using System;
using System.Reflection;

namespace MiteVo
{
    public class Reflector
    {
        public abstract class BaseReflection<T>
        {
            protected T info;
            protected object obj;
            protected BaseReflection(T info, object obj)
            {
                this.info = info;
                this.obj = obj;
            }
        }
        public class Field<T> : BaseReflection<FieldInfo>
        {
            public Field(FieldInfo info, object obj) : base(info, obj)
            {
            }
            public T Get()
            {
                // The cast is checked only at runtime, so a wrong T throws InvalidCastException,
                // as does a null value with a value-type T. Set passes its argument through
                // unchanged.
                return (T)this.info.GetValue(this.obj);
            }
            public void Set(object val)
            {
                this.info.SetValue(this.obj, val);
            }
        }
        public class Method : BaseReflection<MethodInfo>
        {
            public Method(MethodInfo info, object obj) : base(info, obj)
            {
            }
            /// <summary>
            /// Null arguments become an empty array, so parameterless methods can be called with no
            /// arguments. The untyped overload discards the result.
            /// </summary>
            public T Call<T>(object[] aParams = null)
            {
                aParams = (aParams ?? new object[0]);
                return (T)this.info.Invoke(this.obj, aParams);
            }
            public void Call(object[] aParams = null)
            {
                Call<object>(aParams);
            }
        }
        public class Property<T> : BaseReflection<PropertyInfo>
        {
            public Property(PropertyInfo info, object obj) : base(info, obj)
            {
            }
            public T Get()
            {
                return (T)this.info.GetValue(this.obj, null);
            }
        }
        public static Field<T> FindField<T>(object obj, string name)
        {
            FieldInfo field = obj.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
            if (field == null)
            {
                throw new Exception("Field not found");
            }
            return new Field<T>(field, obj);
        }
        public static Method FindMethod(object obj, string name)
        {
            // A method name with several non-public instance overloads makes GetMethod throw
            // AmbiguousMatchException instead of returning null.
            MethodInfo method = obj.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic);
            if (method == null)
            {
                throw new Exception("Method not found");
            }
            return new Method(method, obj);
        }
        public static Property<T> FindProperty<T>(object obj, string name)
        {
            PropertyInfo property = obj.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic);
            if (property == null)
            {
                throw new Exception("Property not found");
            }
            return new Property<T>(property, obj);
        }
    }
}
